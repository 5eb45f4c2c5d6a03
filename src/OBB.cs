/*
 * Oriented bounding box stored as center c, three axis direction vectors d and extents e, all set
 * by the five-argument constructor.
 */
using UnityEngine;

public class OBB
{
    public Vector3 c;// オリエンテッドバウンディングボックスの中心
    public Vector3[] d = new Vector3[3];// 座標軸方向ベクトル
    public Vector3 e;

    public OBB() { }
    public OBB(Vector3 center, Vector3 dX, Vector3 dY, Vector3 dZ, Vector3 extents)
    {
        this.c = center;
        this.d[0] = dX;
        this.d[1] = dY;
        this.d[2] = dZ;
        this.e = extents;
    }
}
