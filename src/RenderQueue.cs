/*
 * Applies the configured render queue to this object's material when enabled.
 */
using UnityEngine;


public class RenderQueue : MonoBehaviour
{
    public int queue = 3002;


    private void OnEnable() {
        // Renderer.material gives a per-object copy, so the shared material is unchanged.
        GetComponent<Renderer>().material.renderQueue = queue;
    }
}
