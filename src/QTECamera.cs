/*
 * Wraps the QTE rig: an environment camera and a gun camera, with setters for their field of view,
 * pose and near clip plane. Moves of the whole rig through SetPosition, SetRotation and Follow are
 * dropped, not stored, while the object is inactive in the hierarchy.
 */
using LUTSystem;
using UnityEngine;

public class QTECamera : MonoBehaviour
{
    public AmplifyColorManager qteCameraAmplify;
    public Camera qteEnviCam;
    public Camera qteMainCam;
    public float rotationSpeed = 1;

    /// <summary>
    /// Changes both cameras together; each SetQte* method changes only one.
    /// </summary>
    public void SetFov(float fov)
    {
        qteEnviCam.fieldOfView = fov;
        qteMainCam.fieldOfView = fov;
    }

    public void SetQteFpsFov(float fov)
    {
        qteEnviCam.fieldOfView = fov;
    }

    public void SetQteGunFov(float fov)
    {
        qteMainCam.fieldOfView = fov;
    }


    public void SetQteFpsRot(Quaternion rot)
    {
        qteEnviCam.transform.rotation = rot;
    }

    public void SetQteGunRot(Quaternion rot)
    {
        qteMainCam.transform.rotation = rot;
    }

    public void SetQteFpsPosition(Vector3 pos)
    {
        qteEnviCam.transform.position = pos;
    }

    public void SetQteGunPosition(Vector3 pos)
    {
        qteMainCam.transform.position = pos;
    }

    public Vector3 GetPosition()
    {
        return transform.position;
    }

    public void SetPosition(Vector3 pos)
    {
        if (gameObject.activeInHierarchy)
        {
            transform.position = pos;
        }
    }

    internal void Init()
    {
        // Publishes this rig's colour manager through SceneLUT's static field.
        SceneLUT.qteCameraAmplify = qteCameraAmplify;
    }

    public void SetRotation(Quaternion rot)
    {
        if (gameObject.activeInHierarchy)
        {
            transform.rotation = rot;
        }
    }

    internal void Enable()
    {
        gameObject.SetActive(true);
    }

    internal void Disable()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Each frame covers a deltaTime × rotationSpeed share of the remaining angle, about 1.6% at
    /// speed 1 and 60 fps. Slerp clamps t to 1, so a large product snaps straight to lookRot.
    /// </summary>
    internal void Follow(Quaternion lookRot)
    {
        if (gameObject.activeInHierarchy)
        {
            transform.rotation = Quaternion.Slerp(transform.rotation, lookRot, Time.deltaTime * rotationSpeed);
        }
    }

    internal void SetNearClip(float nearClip)
    {
        qteMainCam.nearClipPlane = nearClip;
    }
}
