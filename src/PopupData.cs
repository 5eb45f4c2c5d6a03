/*
 * Holds a popup's texts, icons, buttons and extra window. It can be copied, or adjusted through
 * Override, which writes Vector3 values into positions and scales picked by dot-separated
 * Hashtable keys.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public struct PopupData {
	public TextData[] texts;
	public SpriteData[] icons;
	public ButtonData[] buttons;
	public AdditionalWindowData additionalWindow;


	/// <summary>
	/// copy constructor
	/// </summary>
	/// <param name="clone">original PopupData</param>
	public PopupData(PopupData clone)
	{
		// The element copies are shallow: struct fields are copied, but dictionaries and sprites
		// inside them stay shared with clone.
		texts = new TextData[clone.texts.Length];
		clone.texts.CopyTo(texts, 0);
		icons = new SpriteData[clone.icons.Length];
		clone.icons.CopyTo(icons, 0);
		buttons = new ButtonData[clone.buttons.Length];
		clone.buttons.CopyTo(buttons, 0);
		additionalWindow = new AdditionalWindowData(clone.additionalWindow);
	}

	public void Override(Hashtable overrideParameters)
	{
		foreach (System.String key in overrideParameters.Keys) {
			// Key "ButtonPos.1.Add" shifts buttons[1].buttonPosition by the value, and
			// "PopupIconScale.0" sets icons[0].scale. Keys with fewer than two parts, or with an
			// unknown category, are skipped.
			var t = key.Split('.');
			if(t.Length >= 2){
			  switch (t[0]) {
				case "ButtonPos":
					if(t.Length < 3) break;
					if(t[2] == "Add") {
						// Array elements are variables, so += updates the stored struct in place.
						buttons[int.Parse(t[1])].buttonPosition += (Vector3)overrideParameters[key];
					}
					else if (t[2] == "Set") {
						buttons[int.Parse(t[1])].buttonPosition = (Vector3)overrideParameters[key];
						buttons[int.Parse(t[1])].buttonPosition = (Vector3)overrideParameters[key];
					}					
					break;
				case "PopupTextPos":
				  texts[int.Parse(t[1])].position = (Vector3)overrideParameters[key];

					break;
				case "ButtonTextPos":
				  buttons[int.Parse(t[1])].buttonText.position = (Vector3)overrideParameters[key];
					break;
				case "SignTextPos":
				  buttons[int.Parse(t[1])].sign.text.position = (Vector3)overrideParameters[key];
					break;
				case "PopupIconPos":
				  icons[int.Parse(t[1])].position = (Vector3)overrideParameters[key];
					break;
				
				case "PopupIconScale":
				  icons[int.Parse(t[1])].scale = (Vector3)overrideParameters[key];
					break;

				default:
					break;
				}
			} 
		}
	}
}
