/*
 * Makes this object's camera draw InfravisionOn-tagged objects with replacementShader.
 */
using UnityEngine;

public class ReplacementShaderHandler : MonoBehaviour
{
    public Shader replacementShader;

    public void ReplaceShader()
    {
        gameObject.GetComponent<Camera>().SetReplacementShader(replacementShader, "InfravisionOn");
    }
}
