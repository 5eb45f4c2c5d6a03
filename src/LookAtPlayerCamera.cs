/*
 * Each frame turns this object toward CameraHolder's FPS camera and rescales it so its on-screen
 * size stays about constant once it is at least 20 units away.
 */
using UnityEngine;

public class LookAtPlayerCamera : MonoBehaviour
{
    private Transform tr;
    private Vector3 barStartScale;


	public float multiplier;


    public float multiplier2;

    void Awake()
    {
        tr = transform;
        // The start scale is captured once so each frame scales from it instead of compounding.
        barStartScale = tr.localScale;
    }

    void Update()
    {
		tr.LookAt (CameraHolder.instance.GetFPSCamTransform());

        ResizeSpriteToScreen();
    }



    /// <summary>
    /// Scale follows the view height at the object's distance, 2·d·tan(fov·multiplier2/2), with d
    /// held to at least 20. For example, d 20, fov 60 and multiplier2 1 give about 23.1, so scale
    /// is the start scale × 23.1 × multiplier.
    /// </summary>
    void ResizeSpriteToScreen()
    {
        var dist = Vector3.Distance(tr.position, CameraHolder.instance.GetFPSCamTransform().transform.position);

		if (dist < 20)
			dist = 20;

        float height = 2f * dist * Mathf.Tan(CameraHolder.instance.GetFPSCam().fieldOfView * multiplier2 * 0.5f * Mathf.Deg2Rad);

        tr.localScale = barStartScale * height * multiplier;
    }
}
