/*
 * Returns this object's world position when asked.
 */
using UnityEngine;

public class TutorialPositioner : MonoBehaviour
{
    public Vector3 GetPosition()
    {
        return transform.position;
    }
}
