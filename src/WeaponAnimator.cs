/*
 * Drives weapon zoom animations through animator triggers and lets animator states call methods on
 * a WeaponEventReceiver by name. WeaponAnimator caches trigger hashes and sets them through
 * BaseAnimator. WeaponBehaviour sits on animator states, finds the receiver on the animator's
 * object and, on each state entry, invokes the method named by actionEnter.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class WeaponAnimator : BaseAnimator {
	/// <summary>
	/// Hashes are computed once per instance, so setting a trigger needs no string hashing.
	/// </summary>
	int zoomInHash = Animator.StringToHash("ZoomIn");
	int zoomInHashHelper = Animator.StringToHash("ZoomInHelper");
	int zoomOutHash = Animator.StringToHash("ZoomOut");
	int zoomOutHashHelper = Animator.StringToHash("ZoomOutHelper");

//Methods

	internal void SetZoomTrigger(int scopeNo){
		// ZoomOut is cleared while ZoomIn is set, so a pending unzoom trigger cannot fire after
		// the zoom.
		SetTrigger(zoomInHash);
		ResetTrigger(zoomOutHash);
	}

	internal void SetUnzoomTrigger(int scopeNo){
		SetTrigger(zoomOutHash);
	}
}

/*=====================================================================================*/

public class WeaponBehaviour : StateMachineBehaviour {

	public WeaponEventReceiver receiver;

	/// <summary>
	/// Keeps values that were serialized under the field name actionName.
	/// </summary>
	[FormerlySerializedAs("actionName")]
	public string actionEnter;
	public string actionExit;
	public bool updateStateEnabled;

	/// <summary>
	/// The receiver is looked up lazily and cached. The method named actionEnter is then called
	/// through MonoBehaviour.Invoke with no delay.
	/// </summary>
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		if(receiver == null)
			receiver = animator.transform.GetComponent<WeaponEventReceiver>();
		receiver.Invoke(actionEnter, 0.0f);
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){}

	public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){}

	public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){}

	/// <summary>
	/// Looks up the receiver on entering the state machine, so it is already cached when a state is
	/// entered.
	/// </summary>
	public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash){
		if(receiver == null)
			receiver = animator.transform.GetComponent<WeaponEventReceiver>();
	}
	
	
	public override void OnStateMachineExit(Animator animator, int stateMachinePathHash){
	}
}
