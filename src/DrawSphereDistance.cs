/*
 * Only while the object is selected in the editor, draws three wire spheres around it at the close
 * (white), medium (red) and high (blue) radii.
 */
using UnityEngine;

public class DrawSphereDistance : MonoBehaviour
{
    public float closeDistance = 60;
    public float mediumDistance = 95;
    public float highDistance = 140;

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawWireSphere(transform.position, closeDistance);

        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, mediumDistance);

        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, highDistance);
    }
}
