/*
 * Test component that keeps four control points p0 to p3 in the x/z plane and builds a speed curve
 * from them in the same way as Point. It draws the points, the sampled curve and the construction
 * lines as gizmos. CreateBezier and LoadDefaultValues are empty virtual methods called from Start
 * and from the context menu. Nothing in this class assigns bezierCurve or the points.
 */
using UnityEngine;

public class PointTestOld : MonoBehaviour
{
    public float turnSpeedMuliplier;

    protected Vector2 p0;
    protected Vector2 p1;
    protected Vector2 p2;
    protected Vector2 p3;
    protected Vector2 maxPoint;

    protected struct Line
    {
        public float a;
        public float b;
    }

    public float distP0 = 4f;
    public float distP1 = 2f;
    public float distP2 = 2f;
    public float distP3 = 4f;

    public AnimationCurve speedCurve = new AnimationCurve();

    protected BezierCurve bezierCurve;
    public BezierCurve BezierCurve { get { return bezierCurve; } }

    void Start()
    {
        CreateBezier();
    }

    protected virtual void CreateBezier()
    {

    }

    protected Vector2 Position2D
    {
        get { return new Vector2() { x = transform.position.x, y = transform.position.z }; }
    }

    protected Vector3 Position2DTo3D(Vector2 pos)
    {
        return new Vector3() { x = pos.x, y = transform.position.y, z = pos.y };
    }

    [ContextMenu("Load Default Values")]
    public void LoadDefault()
    {
        LoadDefaultValues();
    }

    [ContextMenu("Update")]
    public void UpdateData()
    {
        CreateBezier();
    }

    protected virtual void LoadDefaultValues()
    {

    }

    protected Line GetLine(Vector2 p1, Vector2 p2)
    {
        float a = (p2.y - p1.y) / (p2.x - p1.x);
        float b = p1.y - a * p1.x;

        return new Line() { a = a, b = b };
    }

    protected Vector2 GetCrossPoint(Line l1, Line l2)
    {
        float x = (l2.b - l1.b) / (l1.a - l2.a);
        float y = l1.a * x + l1.b;
        return new Vector2() { x = x, y = y };
    }

    /// <summary>
    /// Same construction as Point.GetSpeedCurve. The chord hit is kept in maxPoint for drawing, and
    /// the result goes to speedCurve.
    /// </summary>
    protected void CalculateSpeedCurve()
    {
        Line l1 = GetLine(p0, p2);
        Line l2 = GetLine(p1, p3);
        Line l3 = GetLine(p0, p3);

        Vector2 cross = GetCrossPoint(l1, l2);

        Line l4 = GetLine(cross, Position2D);
        maxPoint = GetCrossPoint(l4, l3);

        float dist = Vector2.Distance(p0, maxPoint) / Vector2.Distance(p0, p3);

        Keyframe inKey = new Keyframe(0f, 0f);
        Keyframe maxKey = new Keyframe(dist, 1f);
        Keyframe outKey = new Keyframe(1f, 0f);

        maxKey.inTangent = 0f;
        maxKey.outTangent = 0f;

        speedCurve = new AnimationCurve();
        speedCurve.AddKey(inKey);
        speedCurve.AddKey(maxKey);
        speedCurve.AddKey(outKey);
    }

    /// <summary>
    /// Each 2D point is lifted back to 3D at this object's height. The curve is sampled at t =
    /// 0.001 to 0.999, giving 999 small spheres. The yellow lines are the two diagonals and the
    /// chord used by CalculateSpeedCurve.
    /// </summary>
    void OnDrawGizmos()
    {
        float sphereRadius = 0.2f;
        float curveRadius = 0.05f;

        Gizmos.color = Color.green;

        Gizmos.DrawSphere(Position2DTo3D(p0), sphereRadius);
        Gizmos.DrawSphere(Position2DTo3D(p1), sphereRadius);
        Gizmos.DrawSphere(Position2DTo3D(p2), sphereRadius);
        Gizmos.DrawSphere(Position2DTo3D(p3), sphereRadius);


        if (bezierCurve != null)
        {
            Gizmos.color = Color.red;
            for (int i = 1; i < 1000; i++)
            {
                Gizmos.DrawSphere(Position2DTo3D(bezierCurve.GetPoint(i * 0.001f)), curveRadius);
            }

            Gizmos.color = Color.yellow;

            Gizmos.DrawLine(Position2DTo3D(p0), Position2DTo3D(p2));
            Gizmos.DrawLine(Position2DTo3D(p1), Position2DTo3D(p3));
            Gizmos.DrawLine(Position2DTo3D(p0), Position2DTo3D(p3));
        }


        // maxPoint stays zero until CalculateSpeedCurve runs, so the blue marker and its line only
        // appear after that; a peak exactly at the origin is also hidden.
        if (maxPoint != Vector2.zero)
        {
            Gizmos.color = Color.blue;

            Gizmos.DrawSphere(Position2DTo3D(maxPoint), sphereRadius);

            Gizmos.DrawLine(transform.position, Position2DTo3D(maxPoint));
        }
    }
}
