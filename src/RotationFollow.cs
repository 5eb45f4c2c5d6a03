/*
 * Each frame, passes the Euler angle components selected by x, y and z from target's rotation to
 * this transform.
 */
using UnityEngine;

public class RotationFollow : MonoBehaviour
{
    public Transform target;
    public bool x, y, z;
    Transform tr;

    void Awake()
    {
        tr = transform;
    }
    void Update()
    {
        if (x)
            tr.SetRotX(target.rotation.eulerAngles.x);
        if (y)
            tr.SetRotY(target.rotation.eulerAngles.y);
        if (z)
            tr.SetRotZ(target.rotation.eulerAngles.z);
    }
}
