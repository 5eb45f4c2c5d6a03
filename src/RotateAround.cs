/*
 * Each frame, moves the object forward and orbits it around point about its own forward axis,
 * scaled by frame time.
 */
using UnityEngine;

public class RotateAround : MonoBehaviour 
{
	public Transform point;

	public float moveSpeed=20f;
	public float rotSpeed=20f;
	
	private Transform tr;
	
	private void Start()
	{
		tr = transform;
	}
	
	private void Update()
	{
		tr.localPosition += (Time.deltaTime*tr.forward*moveSpeed);
		tr.RotateAround(point.position, tr.forward, rotSpeed*Time.deltaTime);
	}
}
