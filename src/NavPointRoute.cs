/*
 * Holds one route as arrays of NavPoint and AttackPoint components and pushes rebuild steps out to
 * them. A static helper grows, shrinks and clears arrays passed by ref. The route's actions reach
 * each point in both arrays. SetPoints has every point register itself as a previous point of its
 * next points, and calls SetNaviPoint on nav points. UpdateData then asks each point to rebuild
 * its curves, and CheckData runs UpdateData before each point's own check. The min/max fields are
 * the ranges that points read when they build default turn data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class NavPointHelper
{
    /// <summary>
    /// Appends element only when Array.IndexOf finds no equal entry, so adding the same item twice
    /// leaves the array unchanged. Otherwise the array grows by one and the element goes into the
    /// new last slot. The resize goes through ref, so callers see the new array instance.
    /// </summary>
    public static void AddElelmentToArray<T>(ref T[] array, T element)
    {
        if (Array.IndexOf(array, element) < 0)
        {
            Array.Resize(ref array, array.Length + 1);
            array[array.Length - 1] = element;
        }
    }

    /// <summary>
    /// Destroys the GameObject of each non-null entry immediately, then shrinks the array to length
    /// zero so no destroyed references stay in it.
    /// </summary>
    public static void ClearArray<T>(ref T[] array) where T : MonoBehaviour
    {
        for (int i = 0; i < array.Length; i++)
        {
            if (array[i] != null && array[i].gameObject != null)
                MonoBehaviour.DestroyImmediate(array[i].gameObject);
        }

        Array.Resize(ref array, 0);
    }

    /// <summary>
    /// temp keeps the old array while the ref is resized one shorter, and entries not equal to
    /// element are copied forward in order. Example: [A, B, C] minus B gives [A, C]. An absent
    /// element leaves the array untouched.
    /// </summary>
    public static void RemoveElelmentFromArray<T>(ref T[] array, T element)
    {
        if (Array.IndexOf(array, element) >= 0)
        {
            T[] temp = array;
            Array.Resize(ref array, array.Length - 1);
            int index = 0;
            for (int i = 0; i < temp.Length; i++)
            {
                if (!temp[i].Equals(element))
                {
                    array[index++] = temp[i];
                }
            }
        }
    }

    /// <summary>
    /// Walks the children from the last index down, so destroying one does not shift the indices
    /// still to be visited.
    /// </summary>
    public static void ClearChilderean(GameObject go)
    {
        for (int i = go.transform.childCount - 1; i >= 0; i--)
        {
            GameObject.DestroyImmediate(go.transform.GetChild(i).gameObject);
        }
    }
}

[Serializable]
public class NavPointRoute : MonoBehaviour
{
    public NavPoint[] points;
    public AttackPoint[] attackPoints;
    public Color lineColor;

    public bool forceStartIndex;
    public int statrtIndex;

    /// <summary>
    /// Read by Point.CreateTurnData. The P0/P3 and P1/P2 distances go from max at a 0-degree angle
    /// (a reversal) to min at 180 degrees (straight through). The speed multiplier goes the other
    /// way, from min at 0 to max at 180. Example with these defaults at 90 degrees: 4 + 11 * 0.5 =
    /// 9.5 and 1 + 4 * 0.5 = 3.
    /// </summary>
    [Header("Default Values")]
    [Space]
    public float minP0 = 4f;
    public float maxP0 = 15f;
    public float minP1 = 1f;
    public float maxP1 = 5f;

    public float minSpeedMultiplier = 5f;
    public float maxSpeedMultiplier = 5f;

    [ContextMenu("Set To Ground Level")]
    void SetToGroundLevel()
    {
        for (int i = 0; i < points.Length; i++)
        {
            points[i].SetToGroundLevel();
        }

        for (int i = 0; i < attackPoints.Length; i++)
        {
            attackPoints[i].SetToGroundLevel();
        }
    }

    [ContextMenu("Load Default Values")]
    public void LoadDefault()
    {
        SetPoints();
    }

    [ContextMenu("Update")]
    public void UpdateData()
    {
        // SetPoints runs first so that previousPoints are filled before each point rebuilds its
        // curves from its previous and next neighbours.
        SetPoints();

        for (int i = 0; i < points.Length; i++)
        {
            points[i].UpdateData();
        }

        for (int i = 0; i < attackPoints.Length; i++)
        {
            attackPoints[i].UpdateData();
        }
    }

    [ContextMenu("Check")]
    public void CheckData()
    {
        // Runs UpdateData first, so the checks below see freshly linked and rebuilt data.
        UpdateData();

        for (int i = 0; i < points.Length; i++)
        {
            points[i].CheckData();
        }

        for (int i = 0; i < attackPoints.Length; i++)
        {
            attackPoints[i].CheckData();
        }
    }

    /// <summary>
    /// Each point pushes itself into the previousPoints of its next points. The helper skips
    /// duplicates, so repeated runs add no repeated links. Attack points get the same back-linking,
    /// but not SetNaviPoint.
    /// </summary>
    void SetPoints()
    {
        for (int i = 0; i < points.Length; i++)
        {
            points[i].SetPreviousPoint();
            points[i].SetNaviPoint();
        }

        for (int i = 0; i < attackPoints.Length; i++)
        {
            attackPoints[i].SetPreviousPoint();
        }
    }

    /// <summary>
    /// CheckData calls UpdateData, which runs SetPoints again after LoadDefault. The second pass
    /// adds nothing, because duplicates are skipped.
    /// </summary>
    public virtual void PrepareRoute()
    {
        LoadDefault();
        CheckData();
    }

    /// <summary>
    /// An index outside 0 to points.Length - 1 returns Vector3.zero instead of throwing.
    /// </summary>
    public Vector3 GetNavPointPosition(int index)
    {
        if (index >= 0 && index < points.Length)
        {
            return points[index].transform.position;
        }

        return Vector3.zero;
    }

    public void AddNavPoint(NavPoint point)
    {
        NavPointHelper.AddElelmentToArray(ref points, point);
    }

    public void AddAttackPoint(AttackPoint point)
    {
        NavPointHelper.AddElelmentToArray(ref attackPoints, point);
    }

    /// <summary>
    /// Builds a one-shorter array without the first matching slot and keeps the order of the rest.
    /// A point not in the array changes nothing.
    /// </summary>
    public void RemoveNavPoint(NavPoint point)
    {
        int index = Array.IndexOf(points, point);
        if (index >= 0)
        {
            NavPoint[] temp = new NavPoint[points.Length - 1];
            int tempIndex = 0;
            for (int i = 0; i < points.Length; i++)
            {
                if (i != index)
                {
                    temp[tempIndex++] = points[i];
                }
            }

            points = temp;
        }
    }

    /// <summary>
    /// Same removal as RemoveNavPoint, applied to attackPoints.
    /// </summary>
    public void RemoveAttackPoint(AttackPoint point)
    {
        int index = Array.IndexOf(attackPoints, point);
        if (index >= 0)
        {
            AttackPoint[] temp = new AttackPoint[attackPoints.Length - 1];
            int tempIndex = 0;
            for (int i = 0; i < attackPoints.Length; i++)
            {
                if (i != index)
                {
                    temp[tempIndex++] = attackPoints[i];
                }
            }

            attackPoints = temp;
        }
    }

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset. Both arrays are
    /// emptied and every child is destroyed, last child first so the indices stay valid.
    /// </summary>
    public void Reset()
    {
        points = new NavPoint[0];
        attackPoints = new AttackPoint[0];

        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            GameObject.DestroyImmediate(transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Reverses travel by swapping each collected point's previous and next links. When
    /// changeIdleOnly is false, all points are collected, and first and last are handed to
    /// ArrayExtensions.Swap. When it is true, only idle points are collected. A link to an idle
    /// neighbour flips side, and a link to a non-idle neighbour stays where it was.
    /// </summary>
    public void ChangeDirection(bool changeIdleOnly)
    {
        if (!changeIdleOnly)
            ArrayExtensions.Swap(points, 0, points.Length - 1);

        List<NavPoint> navPoints = new List<NavPoint>();
        for (int i = 0; i < points.Length; i++)
        {
            if(!changeIdleOnly || points[i].idle)
                navPoints.Add(points[i]);
        }

        // Sized by points.Length, but only the first navPoints.Count entries are filled and read;
        // entry i belongs to navPoints[i].
        ConnectionData[] data = new ConnectionData[points.Length];
        for (int i = 0; i < navPoints.Count; i++)
        {
            data[i].nextPoints = new List<Point>();
            data[i].previousPoints = new List<Point>();
            for (int j = 0; j < navPoints[i].previousPoints.Length; j++)
            {
                // Example with changeIdleOnly true: an idle point with previous links to idle C
                // and non-idle A gets C in its new next list and keeps A as previous.
                NavPoint point = (NavPoint)navPoints[i].previousPoints[j];
                if (!changeIdleOnly || point.idle)
                    data[i].nextPoints.Add(point);
                else
                    data[i].previousPoints.Add(point);
            }
            for (int j = 0; j < navPoints[i].nextPoints.Length; j++)
            {
                NavPoint point = (NavPoint)navPoints[i].nextPoints[j];
                if (!changeIdleOnly || point.idle)
                    data[i].previousPoints.Add(point);
                else
                    data[i].nextPoints.Add(point);
            }
        }

        // Replaces each collected point's link arrays with new arrays copied from its lists.
        for (int i = 0; i < navPoints.Count; i++)
        {
            navPoints[i].previousPoints = new Point[data[i].previousPoints.Count];
            for (int j = 0; j < data[i].previousPoints.Count; j++)
            {
                navPoints[i].previousPoints[j] = data[i].previousPoints[j];
            }

            navPoints[i].nextPoints = new Point[data[i].nextPoints.Count];
            for (int j = 0; j < data[i].nextPoints.Count; j++)
            {
                navPoints[i].nextPoints[j] = data[i].nextPoints[j];
            }
        }


    }

    /// <summary>
    /// Scratch lists holding one point's rewired links until they are copied back.
    /// </summary>
    private struct ConnectionData
    {
        public List<Point> nextPoints;
        public List<Point> previousPoints;
    }
}
