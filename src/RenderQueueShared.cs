/*
 * On enable, writes queue into the renderer's shared material render queue.
 */
using UnityEngine;

public class RenderQueueShared : MonoBehaviour
{
    public int queue = 3002;
    void OnEnable()
    {
        GetComponent<Renderer>().sharedMaterial.renderQueue = queue;
    }
}
