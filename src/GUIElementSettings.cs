/*
 * Serializable record of one GUI element's saved world position, inverted flag and floating side.
 */
using UnityEngine;

[System.Serializable]
public class GUIElementSettings
{
    public Vector3 worldPos;

    public bool inverted;

    public UIFloatingElement.UIFloatSide side;
}
