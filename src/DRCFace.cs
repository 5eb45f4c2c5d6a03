/*
 * Plain data holder for a surface sample: a point, a normal and three further positions p0, p1,
 * p2. Fields that are not passed stay at Vector3.zero.
 */
using UnityEngine;

public class DRCFace
{
    public Vector3 point;
    public Vector3 normal;
    public Vector3 p0;
    public Vector3 p1;
    public Vector3 p2;

    public DRCFace() { }
    public DRCFace(Vector3 point, Vector3 normal)
    {
        this.point = point;
        this.normal = normal;
    }
    public DRCFace(Vector3 point, Vector3 normal, Vector3 p0, Vector3 p1, Vector3 p2)
    {
        this.point = point;
        this.normal = normal;
        this.p0 = p0;
        this.p1 = p1;
        this.p2 = p2;
    }
}
