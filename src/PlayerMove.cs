/*
 * Component holding a position, an axis transform and left and right travel distances, both
 * defaulting to 3.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class PlayerMove : MonoBehaviour
{
    public float currentPosition;
    public Transform axisObject;

    public float distanceLeft = 3f;
    public float distanceRight = 3f;

    public PlayerMove()
    {
        distanceLeft = distanceRight = 3f;
    }
}
