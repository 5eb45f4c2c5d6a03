/*
 * Holds a font, its texture and a size factor. SwapMatsToCurrent assigns fontTexture as the main
 * texture of each listed material. FontGroup pairs a font with a texture for inspector lists.
 */
using UnityEngine;
using System;

public class FontSwapper : MonoBehaviour 
{
    public Material[] mats;
    public Font font;
    public Texture2D fontTexture;

    public float sizeOverride = 1;

    public void SwapMatsToCurrent()
    {
        foreach (Material mat in mats)
        {
            mat.mainTexture = fontTexture;
        }
    }

    [Serializable]
    public class FontGroup
    {
        public Font font;
        public Texture2D texture;
    }
}
