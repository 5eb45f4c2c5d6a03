/*
 * Holds inspector references for one extra popup row: amount and price labels, item icon, button
 * and its action.
 */
using UnityEngine;

public class AdditionalWindowDataController : MonoBehaviour {
	public StringIconLabel amountTextMesh;
	public StringIconLabel priceTextMesh;
	public SpriteRenderer itemIcon;
	public bool isEnabled;
	public BasicButton buttonScript;
	public BasicPopupController.PopupButtonAction action;
}
