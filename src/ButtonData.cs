/*
 * Serializable value for one popup button: background sprite, text, sign, type, local position,
 * action and animation type.
 */
using System;
using UnityEngine;



[System.Serializable]
public struct ButtonData {
	public SpriteData buttonBG;
	public TextData buttonText;
	public SignData sign;
	public Button.ButtonType type;
	public Vector3 buttonPosition;
	public BasicPopupController.PopupButtonAction btnAction;
	public BasicButton.AnimationType animationType;

	/// <summary>
	/// Parameter order differs from field order: position, type and animation type come last.
	/// </summary>
	public ButtonData(SpriteData _buttonBG, TextData _buttonText, SignData _sign, BasicPopupController.PopupButtonAction _btnAction, Vector3 _buttonPosition, Button.ButtonType _type, BasicButton.AnimationType _animType) {
		buttonBG = _buttonBG;
		buttonText = _buttonText;
		sign = _sign;
		type = _type;
		btnAction = _btnAction;
		buttonPosition = _buttonPosition;
		animationType = _animType;
	}
}
