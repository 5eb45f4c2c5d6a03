/*
 * Toggles a camera between normal rendering and an infravision replacement shader. Click flips
 * infravisionActive and applies the matching state, and Init pushes the luminance colour to the
 * global shader property _Luminance.
 */
using UnityEngine;

public class InfravisionTester : MonoBehaviour
{
    public Shader infravisionShader;

    public Color luminance;

    public bool infravisionActive;

    public Camera cam;


    public void Init()
    {
        // This is a global shader property, so every shader that reads _Luminance receives it, and
        // nothing in this class calls Init.
        Shader.SetGlobalColor("_Luminance", luminance);
    }

    public void Click()
    {
        if (infravisionActive)
        {
            infravisionActive = false;
            TurnOffInravision();
        }
        else
        {
            infravisionActive = true;
            TurnOnInfravision();
        }
    }

    public void TurnOnInfravision()
    {
        // With a replacement tag set, only objects whose shader has an "InfravisionOn" tag are
        // drawn while the replacement is active.
        cam.SetReplacementShader(infravisionShader, "InfravisionOn");
    }

    public void TurnOffInravision()
    {
        cam.ResetReplacementShader();
    }
}
