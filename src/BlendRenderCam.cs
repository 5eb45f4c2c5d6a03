/*
 * Passes the camera image through unchanged and, when a static onPostRender handler is set, hands
 * it the source frame.
 */
using HutongGames.PlayMaker.Actions;
using UnityEngine;

public class BlendRenderCam : MonoBehaviour
{
    public static BlendRenderCam instance;
    public static System.Action<RenderTexture> onPostRender;

    public bool render;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        Graphics.Blit(src, dest);

        if (onPostRender != null)
        {
             onPostRender(src);

            // Disabling stops further OnRenderImage calls, so the handler receives one frame.
            this.enabled = false;
        }
    }
}
