/*
 * Groups an offer window's scene objects with a flag for a gun item.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PopupOfferData {
	public bool haveGunItem;
	public GameObject window;
	public TextMesh itemName;
	public SpriteRenderer itemSprite;
	public SpriteRenderer amountSprite;

}
