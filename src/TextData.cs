using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct TextData {
	public string text;
	/// <summary>
	/// Local position, taken from transform.localPosition in the constructors.
	/// </summary>
	public Vector3 position; //position of textmesh on the scren
	public TextAnchor textAnchor;
	public int fontSize;
	public Color color;
	public TextAlignment aligment;
	/// <summary>
	/// The FontLabel constructors copy altFontSizeOverride here; the explicit-value constructors
	/// fall back to fontSize.
	/// </summary>
	public int fontLabelOverride;
	public DictionaryStringFloat languageAltFontSizeOverrides;
	
	/// <summary>
	/// Sets this struct parameters using FontLabel
	/// </summary>
	/// <param name="label">FontLabel</param>
	public TextData (FontLabel label) {
		text = label.display.text;
		position = label.transform.localPosition;
		textAnchor = label.display.anchor;
		fontSize = label.display.fontSize;
		color = label.display.color;
		aligment = label.display.alignment;
		fontLabelOverride = label.altFontSizeOverride;

		// A fresh dictionary per TextData, so later edits to the label's overrides do not reach
		// this data.
		languageAltFontSizeOverrides = new DictionaryStringFloat();
		foreach (KeyValuePair<string, float> altFont in label.languageAltFontSizeOvverides) {
			languageAltFontSizeOverrides.Add(altFont.Key, altFont.Value);
		}

	}
	
	/// <summary>
	/// copy constructor copy the state of clone to new TextData
	/// </summary>
	/// <param name="clone">original textData</param>
	public TextData(TextData clone)
	{
		text = clone.text;
		position = clone.position;
		textAnchor = clone.textAnchor;
		fontSize = clone.fontSize;
		color = clone.color;
		aligment = clone.aligment;
		fontLabelOverride = clone.fontLabelOverride;

		// Rebuilt rather than assigned, so the copy and the clone can change their overrides
		// independently. Throws if the clone's dictionary is null, as with a default struct.
		languageAltFontSizeOverrides = new DictionaryStringFloat();
		foreach (KeyValuePair<string, float> altFont in clone.languageAltFontSizeOverrides) {
			languageAltFontSizeOverrides.Add(altFont.Key, altFont.Value);
		}
		
	}

	/// <summary>
	/// Sets this TextData using a TextMesh and a FontLabel
	/// </summary>
	/// <param name="textMesh">source textMesh</param>
	/// <param name="label">source of font size overrides</param>
	public TextData (TextMesh textMesh, FontLabel label) {
		text = textMesh.text;
		position = textMesh.transform.localPosition;
		textAnchor = textMesh.anchor;
		fontSize = textMesh.fontSize;
		color = textMesh.color;
		aligment = textMesh.alignment;
		fontLabelOverride = label.altFontSizeOverride;

		languageAltFontSizeOverrides = new DictionaryStringFloat();
		foreach (KeyValuePair<string, float> altFont in label.languageAltFontSizeOvverides) {
			languageAltFontSizeOverrides.Add(altFont.Key, altFont.Value);
		}

	}
	
	/// <summary>
	/// Sets this TextData using explicit field values
	/// </summary>
	/// <param name="_text">Text.</param>
	/// <param name="_position">Position.</param>
	/// <param name="_textAligment">Anchor.</param>
	/// <param name="_font">Font.</param>
	/// <param name="_color">Color.</param>
	/// <param name="_aligment">Alignment.</param>
	public TextData (string _text, Vector3 _position, TextAnchor _textAligment,
	                 int _font, Color _color,
	                 TextAlignment _aligment = TextAlignment.Left) {
		text = _text;
		position = _position;
		textAnchor = _textAligment;
		fontSize = _font;
		color = _color;
		aligment = _aligment;
		// No alternate size is given here, so the normal size is used as the override.
		fontLabelOverride = fontSize;
		languageAltFontSizeOverrides = new DictionaryStringFloat();
	}
	
	/// <summary>
	/// Sets this TextData using explicit field values
	/// </summary>
	/// <param name="_position">Position.</param>
	/// <param name="_textAligment">Anchor.</param>
	/// <param name="_font">Font.</param>
	/// <param name="_color">Color.</param>
	/// <param name="_aligment">Alignment.</param>
	public TextData (Vector3 _position, TextAnchor _textAligment, int _font,
	                 Color _color, TextAlignment _aligment = TextAlignment.Left) {
		// Text left empty for callers that fill it in later.
		text = String.Empty;
		position = _position;
		textAnchor = _textAligment;
		fontSize = _font;
		color = _color;
		aligment = _aligment;
		fontLabelOverride = fontSize;
		languageAltFontSizeOverrides = new DictionaryStringFloat();
	}
}
