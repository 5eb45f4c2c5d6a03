/*
 * Draws an editor gizmo zone from a PlayerMove's left and right distances. It is a blue wire box
 * as wide as both distances together and minimalDistance deep, with a wire sphere of radius
 * minimalDistance at each side.
 */
using UnityEngine;


public class DrawRestrictedPlayerZone : MonoBehaviour
{
    public PlayerMove playerMove;

	public Transform targetTr;

	public Transform rotTarget;



    public float minimalDistance = 14F;


    /// <summary>
    /// Unity calls Reset when the component is added or reset in the inspector, and both references
    /// are filled from this GameObject.
    /// </summary>
    void Reset()
    {
        playerMove = GetComponent<PlayerMove>();

        targetTr = transform;
    }

	void OnDrawGizmos()
	{
		// Gizmo colour and matrix are saved here and restored at the end, so gizmos drawn
		// afterwards are unaffected.
		Color temp = Gizmos.color;

		Matrix4x4 temp2 = Gizmos.matrix;


		float distLeft = playerMove.distanceLeft;
		float distRight = playerMove.distanceRight;

        float distFull = distLeft + distRight;
        
        // This is the offset from the transform to the box centre along its right axis. For
        // example, left 4 and right 10 give 14/2 − 4 = 3, so the box is centred 3 units to the
        // right.
        float distanceSHIT = (distLeft + distRight) / 2F - distLeft;

		Gizmos.color = Color.blue;

		Gizmos.matrix = Matrix4x4.TRS(transform.position+transform.right* distanceSHIT, transform.localRotation, Vector3.one);
        Gizmos.DrawWireCube(new Vector3(0, 0, minimalDistance / 2F), new Vector3(distFull, 2, minimalDistance));

        Gizmos.DrawWireSphere(new Vector3((distLeft + distRight) / 2F, 0, 0), minimalDistance);
        Gizmos.DrawWireSphere(new Vector3(-(distLeft + distRight) / 2F, 0, 0), minimalDistance);


		Gizmos.matrix = temp2;

		Gizmos.color = temp;
	}
}
