/*
 * Spins circles forever by stepRotation degrees every frequency seconds; with 30 and 0.1 that is
 * 300 degrees per second.
 */
using UnityEngine;
using System.Collections;

public class LoadingAnimation : MonoBehaviour
{
	public Transform circles;
	public float frequency;
	public int stepRotation;
	private float angle = 0;

	private void Start()
	{
		StartCoroutine(Loading());
	}

	IEnumerator Loading()
	{
		while (true)
		{
			angle += stepRotation;
			circles.SetRotZLocal(angle);
			yield return new WaitForSeconds(frequency);
		}
	}
}
