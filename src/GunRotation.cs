/*
 * Spins the object about its own Y axis at speed degrees per second while rotateEnabled is set.
 */
using UnityEngine;

public class GunRotation : MonoBehaviour 
{
	public float speed = 1;
	public bool rotateEnabled = true;

	void Update () 
	{
		if (rotateEnabled)
		{
			transform.Rotate(0, speed * Time.deltaTime, 0);
		}
	}
}
