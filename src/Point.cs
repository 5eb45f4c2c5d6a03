/*
 * Base component for a route point, linked to neighbours through nextPoints and previousPoints.
 * Turn data sits in a grid indexed as turnDataArray[previous index].data[next index]. Each cell is
 * a cubic Bezier that bends through this point from one incoming neighbour to one outgoing
 * neighbour, with a speed curve and a speed multiplier. CreateTurnData derives default distances
 * from the route's ranges and the turn angle. UpdateDataValues rebuilds curves from stored
 * distances, and CheckDataValues matches the grid's shape to the link counts. The removal methods
 * cut links on both sides and drop the matching grid rows and columns. A dictionary also keeps one
 * float time per enemy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Point : MonoBehaviour
{
    public NavPointRoute navPointRoute;

    protected Color lineColor;
    protected Color bezierColor;

    public List<NavPointEnemyController> enemyList = new List<NavPointEnemyController>();

    /// <summary>
    /// Maps each enemy to the latest time passed to AddEnemy; it is separate from the public
    /// enemyList.
    /// </summary>
    Dictionary<NavPointEnemyController, float> enemyData = new Dictionary<NavPointEnemyController, float>();

    /// <summary>
    /// Inserts or overwrites, so one enemy keeps only its latest time.
    /// </summary>
    public void AddEnemy(NavPointEnemyController enemy, float time)
    {
        if (enemyData.ContainsKey(enemy))
        {
            enemyData[enemy] = time;
        }
        else
            enemyData.Add(enemy, time);
    }

    public bool ContainsEnemy(NavPointEnemyController enemy)
    {
        return enemyData.ContainsKey(enemy);
    }

    /// <summary>
    /// Returns 0 for an unknown enemy; ContainsEnemy tells that apart from a stored 0.
    /// </summary>
    public float GetEnemyTime(NavPointEnemyController enemy)
    {
        if (enemyData.ContainsKey(enemy))
            return enemyData[enemy];
        return 0f;
    }

    public enum PointType { Move, Attack }

    /// <summary>
    /// Remove and RemoveNextPoint use this value to choose which route array to update and which
    /// type to cast to.
    /// </summary>
    public virtual PointType Type
    {
        get { return PointType.Move; }
    }

    [Serializable]
    public class TurnDataArray
    {
        public TurnData[] data = new TurnData[0];
    }

    /// <summary>
    /// One turn. p0 and p1 lie toward the previous neighbour and p2 and p3 toward the next, and
    /// distP0 to distP3 are each control point's distance from this point.
    /// </summary>
    [Serializable]
    public class TurnData
    {
        public BezierCurve3D bezierCurve;
        public AnimationCurve speedCurve;
        public float turnSpeedMuliplier;

        /// <summary>
        /// The two halves split the curve length in the ratio distP0 : distP3. Example: length 10
        /// with distP0 4 and distP3 6 gives 4 and 6.
        /// </summary>
        public float DistFirstHalf
        {
            get { return bezierCurve.Length * (distP0 / (distP0 + distP3)); }
        }

        public float DistSecondHalf
        {
            get { return bezierCurve.Length * (distP3 / (distP0 + distP3)); }
        }

        public float distP0 = 4f;
        public float distP1 = 2f;
        public float distP2 = 2f;
        public float distP3 = 4f;
    }

    /// <summary>
    /// The line y = a * x + b in the x/z plane, with z stored as y.
    /// </summary>
    protected struct Line
    {
        public float a;
        public float b;
    }

    /// <summary>
    /// Projects the control points to x/z and intersects the diagonals p0-p2 and p1-p3. A line from
    /// that crossing through this point is then intersected with the chord p0-p3. The hit's share
    /// of the chord's length places the speed peak: the curve goes 0 at t = 0, 1 at that share and
    /// 0 at t = 1, with flat tangents at the peak.
    /// </summary>
    protected AnimationCurve GetSpeedCurve(Vector3 point0, Vector3 point1, Vector3 point2, Vector3 point3)
    {
        Vector2 p0 = new Vector2(point0.x, point0.z);
        Vector2 p1 = new Vector2(point1.x, point1.z);
        Vector2 p2 = new Vector2(point2.x, point2.z);
        Vector2 p3 = new Vector2(point3.x, point3.z);

        Line l1 = GetLine(p0, p2);
        Line l2 = GetLine(p1, p3);
        Line l3 = GetLine(p0, p3);

        Vector2 cross = GetCrossPoint(l1, l2);

        Line l4 = GetLine(cross, Position2D);
        Vector2 maxPoint = GetCrossPoint(l4, l3);

        // Example: with distP0 = distP3 and distP1 = distP2 the figure is mirror-symmetric about
        // the axis through this point. The diagonals then cross on that axis, the hit is the
        // chord's midpoint, and dist is 0.5.
        float dist = Vector2.Distance(p0, maxPoint) / Vector2.Distance(p0, p3);
        // A straight stretch puts the four points on one line, and a line along z has no finite
        // slope; both give 0 / 0 above. p0 and p3 are as far from this point, so the peak is
        // halfway.
        if (float.IsNaN(dist)) dist = 0.5f;

        Keyframe inKey = new Keyframe(0f, 0f);
        Keyframe maxKey = new Keyframe(dist, 1f);
        Keyframe outKey = new Keyframe(1f, 0f);

        maxKey.inTangent = 0f;
        maxKey.outTangent = 0f;

        AnimationCurve speedCurve = new AnimationCurve();
        speedCurve.AddKey(inKey);
        speedCurve.AddKey(maxKey);
        speedCurve.AddKey(outKey);

        return speedCurve;
    }

    /// <summary>
    /// Rebuilds only the Bezier, from the stored distances and the current positions; the speed
    /// curve and multiplier keep their values. Each direction points from a neighbour toward this
    /// point, so subtracting it moves a control point back toward that neighbour.
    /// </summary>
    protected void CreateBezier(ref TurnData turnData, Vector3 posIn, Vector3 posOut)
    {
        Vector3 directionIn = (this.transform.position - posIn).normalized;
        Vector3 directionOut = (this.transform.position - posOut).normalized;


        Vector3 p0 = transform.position - directionIn * turnData.distP0;
        Vector3 p1 = transform.position - directionIn * turnData.distP1;
        Vector3 p2 = transform.position - directionOut * turnData.distP2;
        Vector3 p3 = transform.position - directionOut * turnData.distP3;

        turnData.bezierCurve = new BezierCurve3D(p0, p1, p2, p3);
    }

    /// <summary>
    /// The x/z projection stores z in y; Position2DTo3D reverses it at this point's height.
    /// </summary>
    protected Vector2 Position2D
    {
        get { return new Vector2() { x = transform.position.x, y = transform.position.z }; }
    }

    protected Vector3 Position2DTo3D(Vector2 pos)
    {
        return new Vector3() { x = pos.x, y = transform.position.y, z = pos.y };
    }

    /// <summary>
    /// These context-menu entries forward to virtual methods, so an override also changes what the
    /// menu runs.
    /// </summary>
    [ContextMenu("Load Default Values")]
    public void LoadDefault()
    {
        LoadDefaultValues();
    }

    [ContextMenu("Update")]
    public void UpdateData()
    {
        UpdateDataValues();
    }

    [ContextMenu("Check")]
    public void CheckData()
    {
        CheckDataValues();
    }

    [ContextMenu("Clear Distances")]
    public void ClearDistances()
    {
        ClearTurnDistances();
    }

    /// <summary>
    /// Expects every TurnData slot to be filled, as CheckDataValues and LoadDefaultValues leave it.
    /// </summary>
    public virtual void ClearTurnDistances()
    {
        for (int i = 0; i < turnDataArray.Length; i++)
        {
            TurnData[] data = turnDataArray[i].data;
            for (int j = 0; j < data.Length; j++)
            {
                data[j].bezierCurve.ClearDistance();
            }
        }
    }

    /// <summary>
    /// Makes the grid exactly previousPoints.Length rows by nextPoints.Length cells. Missing rows
    /// become empty TurnDataArray objects and null cells get default turn data; filled cells are
    /// kept.
    /// </summary>
    protected virtual void CheckDataValues()
    {
        if (turnDataArray.Length != previousPoints.Length)
        {
            // Array.Resize keeps entries by index, cutting off the tail or padding it with null.
            Array.Resize<TurnDataArray>(ref turnDataArray, previousPoints.Length);
        }

        for (int i = 0; i < turnDataArray.Length; i++)
        {
            if (turnDataArray[i] == null)
                turnDataArray[i] = new TurnDataArray();

            if (turnDataArray[i].data.Length != nextPoints.Length)
            {
                Array.Resize<TurnData>(ref turnDataArray[i].data, nextPoints.Length);
            }

            for (int j = 0; j < turnDataArray[i].data.Length; j++)
            {
                if (turnDataArray[i].data[j] == null)
                {
                    turnDataArray[i].data[j] = CreateTurnData(previousPoints[i].transform.position, nextPoints[j].transform.position);
                }
                else
                {
                    // dist and dist2 are the x/z distances from this point to the previous and to
                    // the next neighbour, compared with the cell's control distances.
                    float dist = Vector2.Distance(new Vector2(previousPoints[i].transform.position.x, previousPoints[i].transform.position.z), new Vector2(transform.position.x, transform.position.z));
                    if (dist < turnDataArray[i].data[j].distP0)
                    {
                    }
                    if (dist < turnDataArray[i].data[j].distP1)
                    {
                    }

                    float dist2 = Vector2.Distance(new Vector2(nextPoints[j].transform.position.x, nextPoints[j].transform.position.z), new Vector2(transform.position.x, transform.position.z));
                    if (dist2 < turnDataArray[i].data[j].distP2)
                    {
                    }
                    if (dist2 < turnDataArray[i].data[j].distP3)
                    {
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds each curve from its stored distances against the neighbours' current positions. The
    /// bounds check skips cells outside the current link counts when the grid is larger.
    /// </summary>
    protected virtual void UpdateDataValues()
    {
        for (int i = 0; i < turnDataArray.Length; i++)
        {
            for (int j = 0; j < turnDataArray[i].data.Length; j++)
            {
                if (i >= 0 && i < previousPoints.Length && j >= 0 && j < nextPoints.Length)
                {
                    CreateBezier(
                        ref turnDataArray[i].data[j], 
                        previousPoints[i].transform.position,
                        nextPoints[j].transform.position);
                }
            }
        }
    }

    /// <summary>
    /// Regenerates default data only in nextPoint's column, for each row, and grows the grid (never
    /// shrinks it) when needed. It does nothing when nextPoint is not linked or there are no
    /// previous points.
    /// </summary>
    public virtual void LoadDefaultValues(Point nextPoint)
    {
        int nextIndex = Array.IndexOf(nextPoints, nextPoint);
        if (nextIndex >= 0 && previousPoints.Length > 0)
        {
            if (turnDataArray.Length < previousPoints.Length)
            {
                Array.Resize<TurnDataArray>(ref turnDataArray, previousPoints.Length);
            }

            for (int i = 0; i < turnDataArray.Length; i++)
            {
                if (turnDataArray[i] == null)
                    turnDataArray[i] = new TurnDataArray();

                if (turnDataArray[i].data.Length < nextPoints.Length)
                {
                    Array.Resize<TurnData>(ref turnDataArray[i].data, nextPoints.Length);
                }

                turnDataArray[i].data[nextIndex] = CreateTurnData(previousPoints[i].transform.position, nextPoints[nextIndex].transform.position);
            }
        }
    }

    /// <summary>
    /// Replaces the whole grid with fresh defaults; with no previous or no next points the old grid
    /// stays as it is.
    /// </summary>
    protected virtual void LoadDefaultValues()
    {
        if (previousPoints.Length > 0 && nextPoints.Length > 0)
        {
            turnDataArray = new TurnDataArray[previousPoints.Length];
            for (int i = 0; i < turnDataArray.Length; i++)
            {
                turnDataArray[i] = new TurnDataArray();
                turnDataArray[i].data = new TurnData[nextPoints.Length];
                for (int j = 0; j < turnDataArray[i].data.Length; j++)
                {
                    turnDataArray[i].data[j] = CreateTurnData(previousPoints[i].transform.position, nextPoints[j].transform.position);
                }
            }
        }
    }

    /// <summary>
    /// The angle is measured in x/z between the two directions pointing from each neighbour into
    /// this point. A straight pass gives 180 degrees and a reversal gives 0, so sharper turns get
    /// longer control distances.
    /// </summary>
    public TurnData CreateTurnData(Vector3 posIn, Vector3 posOut)
    {
        Vector3 previousDir = (this.transform.position - posIn).normalized;
        Vector3 nextDir = (this.transform.position - posOut).normalized;

        float angle = Vector2.Angle(new Vector2(previousDir.x, previousDir.z), new Vector2(nextDir.x, nextDir.z));

        TurnData data = new TurnData();
        data.distP0 = data.distP3 = navPointRoute.minP0 + (navPointRoute.maxP0 - navPointRoute.minP0) * (1f - angle / 180f);
        data.distP1 = data.distP2 = navPointRoute.minP1 + (navPointRoute.maxP1 - navPointRoute.minP1) * (1f - angle / 180f);

        Vector3 p0 = transform.position - previousDir * data.distP0;
        Vector3 p1 = transform.position - previousDir * data.distP1;
        Vector3 p2 = transform.position - nextDir * data.distP2;
        Vector3 p3 = transform.position - nextDir * data.distP3;

        data.bezierCurve = new BezierCurve3D(p0, p1, p2, p3);  
        data.speedCurve = GetSpeedCurve(p0, p1, p2, p3);
        // Grows with the angle, from min at 0 degrees to max at 180; with both defaults at 5 it
        // stays 5.
        data.turnSpeedMuliplier =
            navPointRoute.minSpeedMultiplier +
            (navPointRoute.maxSpeedMultiplier - navPointRoute.minSpeedMultiplier) * (angle / 180f);

        return data;
    }

    /// <summary>
    /// Slope and intercept from two points. Example: (0, 0) and (2, 4) give a = 2, b = 0.
    /// </summary>
    protected Line GetLine(Vector2 p1, Vector2 p2)
    {
        float a = (p2.y - p1.y) / (p2.x - p1.x);
        float b = p1.y - a * p1.x;

        return new Line() { a = a, b = b };
    }

    /// <summary>
    /// Solves a1 * x + b1 = a2 * x + b2. Example: y = 2x and y = -x + 3 meet at x = 3 / 3 = 1, y =
    /// 2.
    /// </summary>
    protected Vector2 GetCrossPoint(Line l1, Line l2)
    {
        float x = (l2.b - l1.b) / (l1.a - l2.a);
        float y = l1.a * x + l1.b;
        return new Vector2() { x = x, y = y };
    }

    /// <summary>
    /// Registers this point in each next point's previousPoints, skipping points already there.
    /// </summary>
    public void SetPreviousPoint()
    {
        for (int i = 0; i < nextPoints.Length; i++)
        {
            nextPoints[i].AddPreviousPoint(this);
        }
    }

    void AddPreviousPoint(Point point)
    {
        NavPointHelper.AddElelmentToArray(ref previousPoints, point);
    }

    public void AddNextPoint(Point point)
    {
        NavPointHelper.AddElelmentToArray(ref nextPoints, point);
    }

    /// <summary>
    /// False when any next point has at most one previous point, since removing this point could
    /// leave that point with none.
    /// </summary>
    public virtual bool IsRemovable()
    {
        for (int i = 0; i < nextPoints.Length; i++)
        {
            if (nextPoints[i].previousPoints.Length <= 1)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Applies the same test as IsRemovable.
    /// </summary>
    public virtual bool BrakeConnectionAvailable()
    {
        for (int i = 0; i < nextPoints.Length; i++)
        {
            if (nextPoints[i].previousPoints.Length <= 1)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Unlinks from the previous points, then from the next points. Both loops run backwards
    /// because RemoveConnection shrinks the very arrays being walked. The point then leaves the
    /// route array matching its Type and destroys its GameObject.
    /// </summary>
    public virtual void Remove()
    {
        if (IsRemovable())
        {
            for (int i = previousPoints.Length - 1; i >= 0; i--)
            {
                previousPoints[i].RemoveConnection(this);
            }

            for (int i = nextPoints.Length - 1; i >= 0; i--)
            {
                RemoveConnection(nextPoints[i]);
            }

            if (Type == PointType.Move)
            {
                navPointRoute.RemoveNavPoint((NavPoint)this);
            }
            else if (Type == PointType.Attack)
            {
                navPointRoute.RemoveAttackPoint((AttackPoint)this);
            }

            DestroyImmediate(this.gameObject);
        }
    }

    /// <summary>
    /// Cuts the link from this point to connectedPoint on both sides, with its turn data. That
    /// means this point's row in connectedPoint's grid, and connectedPoint's column in every row of
    /// this grid, where rows left empty are dropped. Both indices are read before the link arrays
    /// change, which is why those arrays are cut last.
    /// </summary>
    public void RemoveConnection(Point connectedPoint)
    {
        int index = Array.IndexOf(connectedPoint.previousPoints, this);
        if (index < connectedPoint.turnDataArray.Length)
        {
            NavPointHelper.RemoveElelmentFromArray(ref connectedPoint.turnDataArray, connectedPoint.turnDataArray[index]);
        }

        index = Array.IndexOf(nextPoints, connectedPoint);
        // Walks the rows backwards so dropping an emptied row does not skip the one after it.
        for (int i = turnDataArray.Length - 1; i >= 0; i--)
        {
            NavPointHelper.RemoveElelmentFromArray(ref turnDataArray[i].data, turnDataArray[i].data[index]);
            if (turnDataArray[i].data.Length == 0)
            {
                NavPointHelper.RemoveElelmentFromArray(ref turnDataArray, turnDataArray[i]);
            }
        }

        NavPointHelper.RemoveElelmentFromArray(ref nextPoints, connectedPoint);
        NavPointHelper.RemoveElelmentFromArray(ref connectedPoint.previousPoints, this);
    }

    /// <summary>
    /// Cuts the link at index only if the target passes IsRemovable. If the target is then left
    /// with no previous points, it unlinks its own next points, leaves the route and is destroyed.
    /// </summary>
    public void RemoveNextPoint(int index)
    {
        if (index >= 0 && index < nextPoints.Length)
        {
            Point connectedPoint = nextPoints[index];
            if (connectedPoint.IsRemovable())
            {
                RemoveConnection(connectedPoint);

                if (connectedPoint.previousPoints.Length == 0)
                {
                    for (int i = connectedPoint.nextPoints.Length - 1; i >= 0; i--)
                    {
                        connectedPoint.RemoveConnection(connectedPoint.nextPoints[i]);
                    }

                    if (connectedPoint.Type == PointType.Move)
                    {
                        navPointRoute.RemoveNavPoint((NavPoint)connectedPoint);
                    }
                    else
                    {
                        navPointRoute.RemoveAttackPoint((AttackPoint)connectedPoint);
                    }

                    DestroyImmediate(connectedPoint.gameObject);                    
                }
            }            
        }
    }

    /// <summary>
    /// Links in travel order; the shape of turnDataArray follows these two arrays.
    /// </summary>
    public Point[] nextPoints = new Point[0];
    public Point[] previousPoints = new Point[0];
    public TurnDataArray[] turnDataArray = new TurnDataArray[0];

    protected bool showGizmo = true;

    /// <summary>
    /// showGizmo starts true and Awake clears it, so it stays true only on components Unity has not
    /// awakened.
    /// </summary>
    void Awake()
    {
        showGizmo = false;
    }
}
