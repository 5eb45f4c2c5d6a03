using UnityEngine;

/// <summary>
/// OnDrawGizmos has an empty body, so nothing is drawn.
/// </summary>
public class PointHelper : MonoBehaviour
{
    void OnDrawGizmos()
    {
    }
}
