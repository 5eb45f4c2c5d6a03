/*
 * Lowers the material's _DissolvePower each frame, starting from 0.65, and stops once it drops
 * below -0.5.
 */
using UnityEngine;

public class DissolveOnSceneLoad: MonoBehaviour {

	private float sliceAmount;
	private bool dissolve;
	public float dissolveSpeed = 0.1f;

	
	void Start () {
		dissolve = true;
	}
	
	
	void Update ()
	{

		if (dissolve)
		{
			sliceAmount -= Time.deltaTime * dissolveSpeed;
			// sliceAmount starts at 0 and falls, so at dissolveSpeed 0.1 the stop comes after
			// about 14.7 seconds.
			transform.GetComponent<Renderer>().material.SetFloat("_DissolvePower", 0.65f + Mathf.Sin(0.9f) * sliceAmount);
			
			if (GetComponent<Renderer>().material.GetFloat("_DissolvePower") < -0.5f) {
				dissolve = false;
			}
		}
	}
}
