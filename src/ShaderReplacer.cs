/*
 * Serialized choice between Renderer and Particles modes, defaulting to Renderer, with no logic.
 */
using UnityEngine;

public class ShaderReplacer : MonoBehaviour {

    public enum FixType
    {
        Renderer,
        Particles
    }

    public FixType type = FixType.Renderer;
}
