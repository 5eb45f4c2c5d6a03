/*
 * Data for an optional extra window with an amount text, a sprite, a price text and a button
 * action. Its copy constructor duplicates the text and sprite parts separately.
 */
using UnityEngine;


[System.Serializable]
public class AdditionalWindowData{

	public bool isEnabled;

	public TextData amount;

	public SpriteData sprite;

	public TextData price;

	public BasicPopupController.PopupButtonAction btnAction;
	
	public AdditionalWindowData(TextData _amount, SpriteData _sprite, TextData _price ,BasicPopupController.PopupButtonAction _btnAction,bool _isEnabled)
	{
		isEnabled = _isEnabled;
		amount = _amount;
		sprite = _sprite;
		price = _price;
		btnAction = _btnAction;
	}

	/// <summary>
	/// Copies through the TextData and SpriteData copy constructors, so both texts get their own
	/// override dictionaries. btnAction is assigned as is.
	/// </summary>
	public AdditionalWindowData(AdditionalWindowData additionalWindow)
	{
		isEnabled = additionalWindow.isEnabled;
		amount = new TextData(additionalWindow.amount);
		sprite = new SpriteData(additionalWindow.sprite);
		price = new TextData(additionalWindow.price);
		btnAction  = additionalWindow.btnAction;
	}


}
