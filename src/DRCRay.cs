/*
 * A ray stored as origin P0 and direction P1. It can be built from two vectors, a Unity Ray, a
 * Transform's forward axis, or a screen position cast through a camera. GetPoint walks along P1
 * and ToUnityRay converts back. One CopyTo overload allocates a new ray; the other overwrites an
 * existing one.
 */
using UnityEngine;

public class DRCRay {

    public Vector3 P0;
    public Vector3 P1;

    /// <summary>
    /// Scratch fields used only by RayFromMouseClick; the static builders use their own locals.
    /// </summary>
    Vector3 mouseScreenPos = new Vector3();
    Vector3 screenRayDir = new Vector3();

    public DRCRay() { }
    public DRCRay(Vector3 p0, Vector3 p1)
    {
        this.P0 = p0;
        this.P1 = p1;
    }
    public DRCRay(Ray unityRay)
    {
        this.P0 = unityRay.origin;
        this.P1 = unityRay.direction;
    }
    public DRCRay(Transform t) {
        this.P0 = t.position;
        this.P1 = t.forward;
    }

    public static DRCRay RayCastMouseClick()
    {
        // At depth nearClipPlane the screen point lands on the camera's near plane. The direction
        // then runs from the camera position through that point, normalized.
        Vector3 mouseScreenPos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Camera.main.nearClipPlane));
        Vector3 screenRayDir = (mouseScreenPos - Camera.main.transform.position).normalized;
        DRCRay r = new DRCRay(mouseScreenPos, screenRayDir);
        return r;
    }

    public void RayFromMouseClick()
    {
        // Overwrites this instance's P0 and P1 in place instead of allocating a new DRCRay.
        mouseScreenPos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Camera.main.nearClipPlane));
        screenRayDir = (mouseScreenPos - Camera.main.transform.position).normalized;

        P0 = mouseScreenPos;
        P1 = screenRayDir;
    }

    public static DRCRay RayCastMouseClick(Vector2 mousePos)
    {
        Vector3 mouseScreenPos = Camera.main.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, Camera.main.nearClipPlane));
        return new DRCRay(mouseScreenPos, (mouseScreenPos - Camera.main.transform.position).normalized);
    }

    public static DRCRay RayCastMouseClick(Camera cam, Vector2 mousePos)
    {
        Vector3 mouseScreenPos = cam.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, cam.nearClipPlane));
        // Direction runs from cam's position through that point.
        return new DRCRay(mouseScreenPos, (mouseScreenPos - cam.transform.position).normalized);
    }

    public static DRCRay RayCastMainCam()
    {
        Transform t = Camera.main.transform;
        return new DRCRay(t.position, t.forward);
    }

    // Computes a point on a ray
    public Vector3 GetPoint(float distance)
    {
        // P1 is used as given, not normalized, so distance is measured in multiples of its length:
        // P0 (1,0,0), P1 (0,0,2) and distance 3 give (1,0,6).
        return P0 + P1 * distance;
    }

    public Ray ToUnityRay()
    {
        return new Ray(this.P0, this.P1);
    }

    public DRCRay CopyTo() { return new DRCRay(P0, P1); }
    public void CopyTo(DRCRay r) { r.P0 = P0; r.P1 = P1; }
    /// <summary>
    /// Unity's Vector3 == compares approximately, so nearly equal rays also count as equal.
    /// </summary>
    public bool Equals(DRCRay r) { return P0 == r.P0 && P1 == r.P1; }
}
