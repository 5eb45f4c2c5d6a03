/*
 * Exposes this object's Camera as static cam, falling back to Camera.main when none is registered.
 */
using UnityEngine;

public class OrthoCam : MonoBehaviour
{
    private static Camera mainCam;
    public static Camera cam
    {
        get { return (mainCam == null) ? Camera.main : mainCam; }
    }

    private void Awake()
    {
        mainCam = GetComponent<Camera>();
    }

    private void OnDestroy()
    {
        mainCam = null;
    }
}
