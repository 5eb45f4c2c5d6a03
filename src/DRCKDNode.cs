using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class DRCKDNode
{
    
	[SerializeField]
	public int MAX_TRIANGLES_PER_LEAF;
	[SerializeField]
	public int MAX_TREE_DEPTH;

    [SerializeField]
    public DRCBBox bbox;
	[SerializeField]
    public DRCKDNode left;
	[SerializeField]
    public DRCKDNode right;

	[SerializeField]
    public List<KDTriangle> triangles = new List<KDTriangle>();
	[SerializeField]
    public string nodeType = "child";	//! Determines wether this tree node is leaf, root or just child

    public DRCKDNode() {}
	
    /// <summary>
    /// Must run before Build on every node, because Build reads both limits to decide when to stop
    /// splitting.
    /// </summary>
    public void Init(int depth, int maxTrianglePerLeaf)
    {
		MAX_TREE_DEPTH = depth;
		MAX_TRIANGLES_PER_LEAF = maxTrianglePerLeaf;
    }
	
    //**************************************************
    // Build recursive KD-Tree
    //**************************************************
    public void Build(List<KDTriangle> trianglesSent, int depth)
    {
        //A) Init current node triangle list
        triangles = trianglesSent;
	
		//B) Determine node type
		//-> Node is root
		if(depth == 0)
        {
            bbox = new DRCBBox();
            nodeType = "root";
	
            //i) Create new BBox fot the current node
            bbox.CalculateBBox(trianglesSent);
        }
		
		//-> Node is leaf
        if (depth == MAX_TREE_DEPTH || trianglesSent.Count < MAX_TRIANGLES_PER_LEAF )
        {
            nodeType = "leaf";
            return;
        }//-> Node is child
        else
            nodeType = "child";
		
			
		
        //C) Create children
        left = new DRCKDNode();
        right = new DRCKDNode();
        List<KDTriangle> l_triangles = new List<KDTriangle>();
        List<KDTriangle> r_triangles = new List<KDTriangle>();
		
        //D)Split triangles
        //i) Get BBox longest Axis
        int bbox_Axis = bbox.BBoxLongestAxis();
		
        // Left child spans min to centre on the chosen axis and right spans centre to max, so the
        // two boxes share the split plane.
        switch(bbox_Axis)
        {	
        //-> Split along X
        case 0: {
        
                Vector3 tempMinL = bbox.bounds.min;
                Vector3 tempMaxL = bbox.bounds.max;
                tempMaxL.x = bbox.bounds.center.x;
                
                Vector3 tempMinR = bbox.bounds.min;
                tempMinR.x = bbox.bounds.center.x;
                Vector3 tempMaxR = bbox.bounds.max;

                left.bbox = new DRCBBox(tempMinL, tempMaxL);
                right.bbox = new DRCBBox(tempMinR, tempMaxR);
                break;
        }
            //-> Split along Y
        case 1: {
                Vector3 tempMinL = bbox.bounds.min;
                Vector3 tempMaxL = bbox.bounds.max;
                tempMaxL.y = bbox.bounds.center.y;
 
                Vector3 tempMinR = bbox.bounds.min;
                tempMinR.y = bbox.bounds.center.y;
                Vector3 tempMaxR = bbox.bounds.max;

                left.bbox = new DRCBBox(tempMinL, tempMaxL);
                right.bbox = new DRCBBox(tempMinR, tempMaxR);
                break;
            }
            //-> Split along Z
        case 2: {
 
                Vector3 tempMinL = bbox.bounds.min;
                Vector3 tempMaxL = bbox.bounds.max;
                tempMaxL.z = bbox.bounds.center.z;

                Vector3 tempMinR = bbox.bounds.min;
                tempMinR.z = bbox.bounds.center.z;
                Vector3 tempMaxR = bbox.bounds.max;
                
                left.bbox = new DRCBBox(tempMinL, tempMaxL);
                right.bbox = new DRCBBox(tempMinR, tempMaxR);
                 break;
            }
        }
        //v)Assign corresponding triangles to the new children

        for (int i = 0; i < triangles.Count; i++)
        {
            // Both tests can pass, so a triangle that crosses or touches the split plane is stored
            // in both children.
            if (left.bbox.BBoxIntersectTriangle(triangles[i]))
            {
                l_triangles.Add(triangles[i]);
            }
            if (right.bbox.BBoxIntersectTriangle(triangles[i]))
            {
                r_triangles.Add(triangles[i]);
            }
        }
        //vi)Clear curent node list, because now we have the triangles in its children
        triangles.Clear();

        //E) Build child nodes
        left.Init(this.MAX_TREE_DEPTH, this.MAX_TRIANGLES_PER_LEAF);
        left.Build(l_triangles, depth + 1);
        right.Init(this.MAX_TREE_DEPTH, this.MAX_TRIANGLES_PER_LEAF);
        right.Build(r_triangles, depth + 1);
    }
	
    /// <summary>
    /// Returns true as soon as any child subtree reports a hit. hitInfo is filled by the triangle
    /// test.
    /// </summary>
    public bool KDIntersectRay(Ray ray, ref DRCHitInfo hitInfo)
    {
        if (nodeType == "leaf")
        {
            bool bool_test = false;
            for (int i = 0; i < triangles.Count; i++)
            {
                // Every triangle in the leaf is tested along the whole ray, as the boxes are, and
                // the result is true if any one hits.
                if (KDTriangle.TriangleIntersectRay(triangles[i], ray, Mathf.Infinity, ref hitInfo))
                {
                    bool_test = true;
                }
            }
            return bool_test;
        }
        else
        {//! Check hit with children
            float[] hitDist = new float[2];
            hitDist[0] = float.MaxValue;
            hitDist[1] = float.MaxValue;

            left.bbox.bounds.IntersectRay(ray, out hitDist[0]);
            
            right.bbox.bounds.IntersectRay(ray, out hitDist[1]);

            ///! Test closer object first! And check if it contains the object
            if (hitDist[0] != float.MaxValue && hitDist[0] < hitDist[1])
            {
                if (left.KDIntersectRay(ray, ref hitInfo)) return true;
                if (right.KDIntersectRay(ray, ref hitInfo)) return true;
            }
            
            if (hitDist[1] != float.MaxValue && hitDist[0] >= hitDist[1])
            {
                if (right.KDIntersectRay(ray, ref hitInfo)) return true;
                if (left.KDIntersectRay(ray, ref hitInfo)) return true;
            }
        }
        return false;
    }
}
