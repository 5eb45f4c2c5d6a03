using System;
using UnityEngine;


[System.Serializable]
public struct SpriteData {
	public bool enabled;
	public Sprite sprite;
	public Vector3 position;
	public Vector3 scale;

	/// <summary>
	/// copy constructor
	/// </summary>
	/// <param name="clone">original state</param>
	public SpriteData(SpriteData clone)
	{
		enabled = clone.enabled;
		// Sprite is a Unity object, so the copy refers to the same asset.
		sprite = clone.sprite;
		position = clone.position;
		scale = clone.scale;
	}
	
	/// <summary>
	/// Sets this SpriteData using the state of a sprite renderer
	/// </summary>
	/// <param name="_sprite">source sprite renderer</param>

	public SpriteData(SpriteRenderer _sprite) {
		enabled = true;
		sprite = _sprite.sprite;
		position = _sprite.transform.localPosition;
		scale = _sprite.transform.localScale;
	}

	public SpriteData(Sprite _sprite, Vector3 _position, Vector3 _scale) {
		enabled = true;
		sprite = _sprite;
		position = _position;
		scale = _scale;
	}

	/// <summary>
	/// Sets given sprite renderer to values in SpriteData
	/// </summary>
	/// <param name="r">Spriterende to be set</param>
	public void SetSprite(SpriteRenderer r){
		r.enabled = true;
		r.sprite = sprite;
		r.transform.localPosition = position;
		r.transform.localScale = scale;
	}
}
