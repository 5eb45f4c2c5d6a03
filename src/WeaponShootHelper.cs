/*
 * Positions weapon parts: shifts the gun root by the barrel-to-camera offset and restores it
 * later, reads reload timing from an animation event, and attaches scope models to pivot
 * transforms.
 */
using UnityEngine;
using System.Linq;

public class WeaponShootHelper : MonoBehaviour {

	public Transform gunRoot;
	public Transform gunBarrel;
	Vector3 barrelRootTransform;

	public Transform[] scopePivot;
	private GameObject currentScope;
	[RXDivider("DEBUG")]
	public float reloadClipLenght;
	public float reloadJamMoment;
	public AnimationClip reloadClip;

	public Scope scope;

	private int currentScopeID;
	Vector3 basePos;

	public void ChangeScopeState(bool state)
	{
		if (scope != null && scope.fakeGlass != null)
			scope.fakeGlass.SetActive(state);
	}

	/// <summary>
	/// Saves the root position for ResetGunPos, then moves the root by cam minus barrel position.
	/// With the barrel at (0,1,0) and cam at (0,1.5,0.2), the root moves by (0,0.5,0.2).
	/// </summary>
	public void MoveGunToPos(Vector3 cam){
		basePos = gunRoot.transform.position;
		barrelRootTransform = cam - gunBarrel.position;
		gunRoot.position += new Vector3(barrelRootTransform.x,barrelRootTransform.y,barrelRootTransform.z);
	}

	public void ResetGunPos(){
		// Restores the position saved by the latest MoveGunToPos; before any call, basePos is the
		// zero vector.
		gunRoot.transform.position = basePos;
	}
	public void CalculateJamPos(){
		// First throws InvalidOperationException when the clip has no event named
		// ReceiverQTEReloadDisable.
		AnimationEvent ev = reloadClip.events.First(e => e.functionName == "ReceiverQTEReloadDisable");
		reloadClipLenght = reloadClip.length;
		reloadJamMoment = ev.time;
	}

	/// <summary>
	/// Loading scope model from resources
	/// </summary>
	/// <param name="scopeSlot">Index of the pivot the scope is attached to</param>
	/// <param name="scopeID">"Scope<<scopeID>>/Scope" in resources gives the right scope</param>
	public void SetScope(int scopeSlot, int scopeID)
	{
		// A scopeID of 2 loads "Scope2/Scope". scopeSlot must be a valid index into scopePivot.
		// The model is placed at the pivot's origin, turned -90 degrees about X, at unit scale.
		currentScope = Instantiate(Resources.Load("Scope" + scopeID + "/Scope")) as GameObject;
		currentScope.transform.parent = scopePivot[scopeSlot];
		currentScope.transform.localPosition = Vector3.zero;
		currentScope.transform.localRotation = Quaternion.Euler(-90, 0, 0);
		currentScope.transform.localScale = Vector3.one;
		currentScopeID = scopeID;
		scope = currentScope.GetComponent<Scope>();
	}
}
