using UnityEngine;
using System.Collections;

public class Shake : MonoBehaviour {

	Vector3 newPos;                     // The new position to move the camera to
	
	Transform shakedObject;             // The object we are going to shake
	
	float shakeTime;                    // How long we are going to shake the camera
	Vector3 shakeAmount;                // The amount we are going to shake the camera for
	Vector3 startAmount;                // The amount we started to shake the camera for
	
	private bool isShaking;           // Is the coroutine running
	private float percentage;           // Used for keeping track of the amount to shake during the shake coroutine

	float diminishingControl;
	
	void Awake()
	{
		// if no ref to object, use this object's transform
		if (shakedObject == null)
			Init(this.transform);
	}
	
	public void Init(Transform tr)
	{
		shakedObject = tr;
	}
	
	
	public void StartShake(float _shakeTime, Vector3 amount)
	{
		// A running shake is replaced only by one stronger than its current offset.
		if(isShaking == false || amount.magnitude > newPos.magnitude * diminishingControl)
		{
			// Cleared so the block below restarts the coroutine with the new values.
			isShaking = false;
			
			shakeAmount = amount;
			shakeTime = _shakeTime;
			
			// The starting percentage reflects the current offset relative to the new amount.
			startAmount = newPos * diminishingControl;
			
			//start amount is between 0 and 1
			percentage = Mathf.Clamp(startAmount.magnitude / shakeAmount.magnitude, 0.0f, 1.0f);
			
		}
		
		if (isShaking == false)
		{
			
			isShaking = true;
			
			// Stop the old coroutine
			StopCoroutine("ShakeObject");
			
			// Start new shake coroutine
			StartCoroutine("ShakeObject");
			
		}
		
	}
	
	IEnumerator ShakeObject()
	{
		// While percentage is below 1, continue shaking
		while(percentage < 1.0f)
		{
			
			// Update percentage over time
			percentage += Time.deltaTime / shakeTime;
			
			// Apply the shake
			ApplyShakePositionTargets(Vector3.zero, shakeAmount);
			
			yield return null;
		}
		
		// Percentage 1 gives zero strength, so the object ends at its local origin.
		percentage = 1;
		// Make sure we exited the while loop with associated percentage = 1
		ApplyShakePositionTargets(Vector3.zero, shakeAmount);
		
		isShaking = false;
	}
	
	void ApplyShakePositionTargets(Vector3 from, Vector3 to)
	{
		
		// Every call then sets localPosition to from, which is zero here, before adding new
		// jitter.
		if (percentage == 0)
			shakedObject.Translate(from);

		//restablish the unshaked position
		shakedObject.localPosition = from;

		//Compute the influence of the shake with a parabole reaching 1.0 in the middle of the shake, and beeing 0.0 at the end of the shaking
		if (percentage < 0.5f)
		{
			// Triangle curve: percentage 0.25 gives 0.5, 0.5 gives 1, and 0.75 gives 0.5.
			diminishingControl = percentage * 2.0f;
		}
		else {
			diminishingControl = -2.0f * percentage + 2.0f;
		}
		
		newPos.x = Random.Range(-to.x * diminishingControl, to.x * diminishingControl);
		newPos.y = Random.Range(-to.y * diminishingControl, to.y * diminishingControl);
		newPos.z = Random.Range(-to.z * diminishingControl, to.z * diminishingControl);

		shakedObject.localPosition += newPos;
		
	}
}
