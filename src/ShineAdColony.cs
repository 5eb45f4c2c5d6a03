using UnityEngine;
using System.Collections;

public class ShineAdColony : MonoBehaviour {

	public float shineTime;
	public bool stop;
	public bool started;

	public void StartShining()
	{
		StartCoroutine ("StartShiningCoroutine");
		if (!started)
		started = true;
	}

	public void StopShining()
	{
		// This cancels only a pending restart; a sweep that is already running goes on to the end.
		CancelInvoke ("StartShining");
	}

	private float val;

	IEnumerator StartShiningCoroutine()
	{
		float timePassed = 0.0f;
		while (timePassed < shineTime)
		{
			// Progress sweeps from 1.4 down toward 0 over shineTime and then parks at -0.4, out of
			// range, until the next run 3 seconds later.
			val = (1.4f - (timePassed / shineTime) * 1.4f);
			GetComponent<Renderer>().material.SetFloat("_Progress", val);
			timePassed += Time.deltaTime;
			yield return null;
		}
		GetComponent<Renderer>().material.SetFloat("_Progress", -0.4f);
		if (!stop)
		{
			Invoke("StartShining",3);
		}
	}
}
