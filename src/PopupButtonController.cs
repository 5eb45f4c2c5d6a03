/*
 * Links a scene button and its sign controller to the popup action it triggers.
 */
using UnityEngine;

public class PopupButtonController : MonoBehaviour {

	public Button button;
	[SerializeField]
	public SignController sign;
	public BasicPopupController.PopupButtonAction action;
	
}
