using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//The object memory class
public class ObjectMemory
{
	//Hit Info structs
	public DRCHitInfo tempHit, multiHitInfo, hitInfo;
	public Ray unityRay;

	//Ray structures
	public DRCRay ray;
    public Vector3 pt0, pt1, pt2, n, w0, I;
	public Matrix4x4 objectMatrix;

	public int nextTrIndex;

	//Barycentric Coordinates floats public
	public float a, b, r;

	public float hitDistance, aabbDist;

	//hitpoints to modify
	public double rOx, rOy, rOz, rDx, rDy, rDz;
	//edges
	public double edge0x, edge0y, edge0z,
	edge1x, edge1y, edge1z,
	edge2x, edge2y, edge2z;
	//cross product matrix
	public double cross11, cross12, cross13,
	cross21, cross22, cross23,
	cross31, cross32, cross33;
	//new ray / hitpoint 
	public double rayOx, rayOy, rayOz,
	rayDx, rayDy, rayDz;
	//Angle sum test variables
	public double angle1, angle2, angle3;
	
	//CONSTRUCTOR
	public ObjectMemory()
	{
		//Create the new hit infos
		hitInfo = new DRCHitInfo();
		tempHit = new DRCHitInfo();
		multiHitInfo = new DRCHitInfo();

		//Create the matrix
		objectMatrix = new Matrix4x4();

		//Create the ray structs
		unityRay = new Ray();
		ray = new DRCRay();
		
		//Set inital magnitude
		hitDistance = float.MaxValue;
        aabbDist = float.MaxValue;


	}
}

[System.Serializable]
[DisallowMultipleComponent]
public class DRCM : MonoBehaviour
{
	//determines if this object processed by the game object culling
    [Tooltip("When set to true the object is ignored. Set to false to be able to test it for intersections.")]
    public bool excludeFromSystem = false;

    [SerializeField]
    [Tooltip("You can choose whether to transform the object into world space or the ray into object's local space. Transforming the ray is much faster than transforming the object. Transforming the object's mesh also depends on the vertex count. If transforming the ray gives precise results it is recommended to use because is faster! \n\nNOTE: transforming the Ray is RECOMMENDED!. In case you have problems with precision use Mesh transforming.")]
	protected WhatToTransform transformThe;

    /// <summary>
    /// Checks whether the object has transformed or not (performance reasons)
    /// </summary>
	protected bool bTransformed = false;

    [System.NonSerialized]
	public ObjectType objectType;

	[Tooltip("If set to true, you have to specify a custom mesh which will be used for testing for intersection. For Skinned Objects the mesh has to be skinned with the same bone hierarchy as the original. For Rigid meshes there is no matter what mesh you will use. DO NOT CHANGE between Original and LODMesh at Runtime.")]
	public bool useLODMesh;
    [Tooltip("Load custom mesh ( with less vertices :) ) for optimization. If you want to use texture coordinates the mesh must have uvs.")]
	public Mesh LODMesh;

	//! The Renderer component of the original mesh. It is cached because it's transform is used for transforming the vertices and for optimization, as well in case you want to have quick access to it instead of searching it in the hierarchy.
    [Tooltip("The Renderer component of the original mesh. It is cached because it's transform is used for transforming the vertices and for optimization, as well in case you want to have quick access to it instead of searching it in the hierarchy.")]
	public Renderer renderComponent;

    [Tooltip("For the Root Transform you can load whatever tranform you want but the idea is to represent the actual root of the Character. Basicly because you attach most of the controlling scripts on the root object. This way you will have quick access to it.")]
	public Transform rootTransform;

    [HideInInspector]
    public bool initialized;

	private bool toProcess;
	protected bool bHasUVs = false;
	protected ObjectMemory objectMem;
	protected ObjectMemory oM;
	protected int CPU_CORES;
	private Vector3 v0, v1, v2;
	private float d00, d01, d11, d20, d21, denom;

    public HitBoxType hitboxType;

    public NavPointEnemyController enemyController;

    [SerializeField]
    [Tooltip("Most of the time you will keep this turned on. Basically, when on, it does not allow the vertices to be transformed more than once if for example multiple players call Raycast() in the same frame. Turn off only if you need to move an object in space and test for intersection multiple times per frame.\n\nOn - object is transformed only once per frame.\nOff - object is transformed on every Raycast() call in a given frame.\n")]
	protected bool bTransformOnce = true;

    [Tooltip("The tag variable is used withing the DRCMesh and SRCMesh objects. The tag variable is defined by the intersected triangle. Every object of both mesh types have a tag assigned to every triangle. You can use the Mesh Grouping Tool to define(assign) mesh tags.")]
	[HideInInspector]
    public string drcTag = string.Empty;

    [Tooltip("Default is \"default\". Usually you will not want to change this value. It is suitable for some custom objects grouping.\nLet's say you have some type of objects logically grouped, and you want to be able to raycast against that group only.\nYou just set their GroupID to the same value and use the RayCast variant which takes an array of string values same as the groupIDs you want to raycast against. This array should contain all the group values you want to test against.")]
    public string DRCGroupID = "default";

    [SerializeField]
	protected List<int> trianglesTags = new List<int>();

    [SerializeField]
    [Tooltip("In general this option should stay enabled. Disable only if you need which will test the object no matter if the ray intersects the AABB or not!")]
    protected bool aabbIntersectionTest = true;

    private bool bActiveAndEnabled = true;	//! Can't use isActiveAndEnabled cuz it's not supported in Unity 5.2 and below

    // Virtual
	#region FUNCTIONS

    #region MAIN FUNCTIONS

    private static WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

    void Awake()
    {
        // rootTransform must be assigned in the inspector. If it is null, this GetComponent call
        // throws when the object wakes.
        enemyController = rootTransform.GetComponent<NavPointEnemyController>();
    }

    void OnEnable()
    {
        bActiveAndEnabled = true;
    }

    void OnDisable()
    {
        bActiveAndEnabled = false;
    }

    /// <summary>
    /// The base versions of the cast and overlap methods below do nothing or report no hit.
    /// Mesh-specific subclasses override them.
    /// </summary>
    public virtual void PreProcessRCMT(DRCRay _ray, float distance)
    {

    }

    public virtual void RayCastRCMT(DRCRay _ray, float distance)
    {
        
    }

    public virtual bool PostProcessRCMT(ref DRCHitInfo hitInfo)
    {
        return false;
    }

    public virtual void PreProcessSCMT(float radius, Vector3 oldPosition, Vector3 currentPosition)
    {

    }

    public virtual void SphereCastMT(float radius, Vector3 oldPosition, Vector3 currentPosition)
    {

    }

    public virtual bool PostProcessSCMT(ref DRCHitInfo hitInfo)
    {
        return false;
    }

    public virtual bool RayCast(DRCRay ray, float distance, ref DRCHitInfo hitInfo)
    {
        return false;
    }

    public virtual bool RayCastMultiHit(DRCRay ray, float distance, ref Dictionary<int, DRCHitInfo> hitInfo)
    {
        return false;
    }

    public virtual bool SphereCast(float radius, Vector3 oldPosition, Vector3 currentPosition, ref DRCHitInfo hitInfo)
    {
        return false;
    }

    public virtual void OverlapSphere(Vector3 sphereCenter, float sphereRadius, ref List<DRCM> overlappedObjects, bool includeExcludedObjects, bool testTriangleMesh)
    {

    }

    public virtual void OverlapBox(ref OBB obb, Quaternion boxOrientation, ref List<DRCM> overlappedObject, bool includeExcludedObjects, bool testTriangleMesh)
    {

    }

    // Math & Intersections
    #endregion

    #region INTERSECTION FUNCTIONS

    public static bool OverlapOBBOBB(ref OBB a, ref OBB b)
    {
        // Mathf.Epsilon is the smallest positive float, so it only keeps near-zero absolute terms
        // from being exactly zero.
        float EPSILON = Mathf.Epsilon;
        float ra, rb;
        Matrix4x4 R = new Matrix4x4();
        Matrix4x4 AbsR = new Matrix4x4();

        // Compute rotation matrix expressing b in a’s coordinate frame
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                R[i,j] = Vector3.Dot(a.d[i], b.d[j]);
            }
        }

        // Compute translation vector t
        Vector3 t = b.c - a.c;
        // Bring translation into a’s coordinate frame
        t = new Vector3(Vector3.Dot(t, a.d[0]), Vector3.Dot(t, a.d[1]), Vector3.Dot(t, a.d[2]));
        // Compute common subexpressions. Add in an epsilon term to
        // counteract arithmetic errors when two edges are parallel and
        // their cross product is (near) null (see text for details)
        for (int i = 0; i < 3; i++)
            for (int j = 0; j < 3; j++)
                AbsR[i,j] = Mathf.Abs(R[i,j]) + EPSILON;
        // Test axes L = A0, L = A1, L = A2
        for (int i = 0; i < 3; i++)
        {
            // Compares the centre distance projected on the axis with the sum of both boxes'
            // projected radii along that axis.
            float ra2 = a.e[i];
            float rb2 = b.e[0] * AbsR[i,0] + b.e[1] * AbsR[i,1] + b.e[2] * AbsR[i,2];
            if (Mathf.Abs(t[i]) > ra2 + rb2) return false;
        }

        // Test axes L = B0, L = B1, L = B2
        for (int i = 0; i < 3; i++)
        {
            float ra2 = a.e[0] * AbsR[0, i] + a.e[1] * AbsR[1, i] + a.e[2] * AbsR[2, i];
            float rb2 = b.e[i];
            if (Mathf.Abs(t[0] * R[0, i] + t[1] * R[1, i] + t[2] * R[2, i]) > ra2 + rb2) return false;
        }

        // Test axis L = A0 x B0
        ra = a.e[1] * AbsR[2, 0] + a.e[2] * AbsR[1, 0]; rb = b.e[1] * AbsR[0, 2] + b.e[2] * AbsR[0, 1];
        if (Mathf.Abs(t[2] * R[1, 0] - t[1] * R[2, 0]) > ra + rb) return false;

        // Test axis L = A0 x B1
        ra = a.e[1] * AbsR[2, 1] + a.e[2] * AbsR[1, 1]; rb = b.e[0] * AbsR[0, 2] + b.e[2] * AbsR[0, 0];
        if (Mathf.Abs(t[2] * R[1, 1] - t[1] * R[2, 1]) > ra + rb) return false;
        // Test axis L = A0 x B2
        ra = a.e[1] * AbsR[2, 2] + a.e[2] * AbsR[1, 2]; rb = b.e[0] * AbsR[0, 1] + b.e[1] * AbsR[0, 0];
        if (Mathf.Abs(t[2] * R[1, 2] - t[1] * R[2, 2]) > ra + rb) return false;

        // Test axis L = A1 x B0
        ra = a.e[0] * AbsR[2, 0] + a.e[2] * AbsR[0, 0]; rb = b.e[1] * AbsR[1, 2] + b.e[2] * AbsR[1, 1];
        if (Mathf.Abs(t[0] * R[2, 0] - t[2] * R[0, 0]) > ra + rb) return false;
        // Test axis L = A1 x B1
        ra = a.e[0] * AbsR[2, 1] + a.e[2] * AbsR[0, 1]; rb = b.e[0] * AbsR[1, 2] + b.e[2] * AbsR[1, 0];
        if (Mathf.Abs(t[0] * R[2, 1] - t[2] * R[0, 1]) > ra + rb) return false;
        // Test axis L = A1 x B2
        ra = a.e[0] * AbsR[2, 2] + a.e[2] * AbsR[0, 2]; rb = b.e[0] * AbsR[1, 1] + b.e[1] * AbsR[1, 0];
        if (Mathf.Abs(t[0] * R[2, 2] - t[2] * R[0, 2]) > ra + rb) return false;

        // Test axis L = A2 x B0
        ra = a.e[0] * AbsR[1, 0] + a.e[1] * AbsR[0, 0]; rb = b.e[1] * AbsR[2, 2] + b.e[2] * AbsR[2, 1];
        if (Mathf.Abs(t[1] * R[0, 0] - t[0] * R[1, 0]) > ra + rb) return false;
        // Test axis L = A2 x B1
        ra = a.e[0] * AbsR[1, 1] + a.e[1] * AbsR[0, 1]; rb = b.e[0] * AbsR[2, 2] + b.e[2] * AbsR[2, 0];
        if (Mathf.Abs(t[1] * R[0, 1] - t[0] * R[1, 1]) > ra + rb) return false;
        // Test axis L = A2 x B2
        ra = a.e[0] * AbsR[1, 2] + a.e[1] * AbsR[0, 2]; rb = b.e[0] * AbsR[2, 1] + b.e[1] * AbsR[2, 0];
        if (Mathf.Abs(t[1] * R[0, 2] - t[0] * R[1, 2]) > ra + rb) return false;
        // Since no separating axis is found, the OBBs must be intersecting
        return true;
    }

    /// <summary>
    /// Only reports whether a hit happened; the computed hit point is never returned.
    /// </summary>
    public static bool RaySphereIntersect(DRCRay ray, Vector3 center, float radius, float distance)
	{
        bool hitTest = false;
        Vector3 m = ray.P0 - center;
        float r2 = radius * radius;
        Vector3 hit = new Vector3();
        // If ray.P0 is already inside the sphere, the result is true whatever the distance
        // argument is.
        if (Vector3.Dot(m, m) <= r2){		//! Ray Origin is inside sphere
            hit = ray.P0;
            hitTest = true;
        }else if (Vector3.Dot(m, ray.P1) <= 0){	//! Ray origin is before the sphere
            Vector3 perpendiculaR1 = m - Vector3.Project(m, ray.P1);
            float mDist = Vector3.Dot(perpendiculaR1, perpendiculaR1);
			
			//! Ray intersect sphere, now calculate intercept point
            if (mDist <= r2){
				hit = center + perpendiculaR1 - ray.P1 * (Mathf.Sqrt(r2-mDist));
				
				//! Check if the hit point is in range
                if ((hit - ray.P0).magnitude <= distance)
                    hitTest = true;
                else
                    hitTest = false;

            }
        }
		
        return hitTest;
	}
	
	/// <summary>
	/// The three triple products must all be non-positive for the line to pass inside all three
	/// edges. Only one winding order of v0, v1, v2 passes this test.
	/// </summary>
	public static bool RayTriangleIntersect(DRCRay ray, Vector3 v0, Vector3 v1, Vector3 v2, float distance)
	{
		Vector3 tV0 = v0 - ray.P0;
        Vector3 tV1 = v1 - ray.P0;
        Vector3 tV2 = v2 - ray.P0;

        // Compute the three plane normals
        Vector3 planeV2 = Vector3.Cross(tV0, tV1);
        Vector3 planeV0 = Vector3.Cross(tV1, tV2);
        Vector3 planeV1 = Vector3.Cross(tV2, tV0);
        // Compute the cosines of the angles between the ray and the plane normals
        float V0len = Vector3.Dot(ray.P1, planeV2);
        float V1len = Vector3.Dot(ray.P1, planeV0);
        float V2len = Vector3.Dot(ray.P1, planeV1);
        // If all cosines are negative, the ray is on the correct side
        // All cosines would be positive if ray direction is opposite
        // or coplanar with any plane
        if (V0len <= 0 && V1len <= 0 && V2len <= 0){
            // normal vector of triangle
            Vector3 n = new Vector3();
            n = Vector3.Cross((v1 - v0).normalized, (v2 - v0).normalized).normalized;
            // distance between ray origin and triangle
            float s, t, d;
			
            // (t/d) = distance between ray origin and triangle
            Vector3 split = ray.P0 - v0;
            t = -Vector3.Dot(n, split);
            d = Vector3.Dot(n, ray.P1);
            // distance between ray origin and triangle
            s = t / d;
            // the ray's intersection point
            Vector3 intersectpoint = ray.P0 + ray.P1 * s;
            // check whether hit point is on the right side (not on antinormal side)
            // hitpoint is closer target's position
            if (t < 0 && Vector3.Distance(ray.P0, intersectpoint) <= distance){
                return true;
            }
        }
        return false;
    }
	
	/// <summary>
	/// The box grows by the radius on every side and the centre's path is then tested as a ray. The
	/// inflated box includes square corners, so it can report a hit near an edge where the rounded
	/// swept shape would miss.
	/// </summary>
	public static bool AABBSweptSphereIntersect(float radius, Vector3 C0, Vector3 C1, Bounds b, out Vector3 hitPoint)
	{
		// Add sphere radius to AABB sides
        Vector3 extents = b.extents;
		
        for (int i = 0; i < 3; i++)
            extents[i] += radius;
		
        // Bounds is a struct, so this change stays inside the method and the caller's box is
        // untouched.
        b.extents = extents;
        Vector3 AABBMin = b.min;
        Vector3 AABBMax = b.max;
		
        // Cast ray from sphere start towards end
        Ray r = new Ray();
        r.origin = C0;
        r.direction = (C1 - C0).normalized;
		
        // Calculate inverse direction
        Vector3 rayInvDir = new Vector3(1 / r.direction.x, 1 / r.direction.y, 1 / r.direction.z);
		
        // Get min t for each axis
        float tmin_x = (AABBMin.x - r.origin.x) * rayInvDir.x;
        float tmax_x = (AABBMax.x - r.origin.x) * rayInvDir.x;
        float tmin_y = (AABBMin.y - r.origin.y) * rayInvDir.y;
        float tmax_y = (AABBMax.y - r.origin.y) * rayInvDir.y;
        float tmin_z = (AABBMin.z - r.origin.z) * rayInvDir.z;
        float tmax_z = (AABBMax.z - r.origin.z) * rayInvDir.z;

        float tmin = Mathf.Max(Mathf.Max(Mathf.Min(tmin_x, tmax_x), Mathf.Min(tmin_y, tmax_y)), Mathf.Min(tmin_z, tmax_z));
        float tmax = Mathf.Min(Mathf.Min(Mathf.Max(tmin_x, tmax_x), Mathf.Max(tmin_y, tmax_y)), Mathf.Max(tmin_z, tmax_z));
		
        // Left as zero on every miss.
        hitPoint = Vector3.zero;
        // if tmax < 0, ray (line) is intersecting AABB, but whole AABB is behind us
        if (tmax < 0)
            return false;
        // if tmin > tmax, ray doesn't intersect AABB
        if (tmin > tmax)
            return false;
        // If C0 starts inside the inflated box, tmin is negative and the point lies behind C0. The
        // test below still returns true in that case, because that distance is shorter than the
        // move length.
        hitPoint = r.origin + r.direction * tmin;
        // if hit distance > sphere move lenght, AABB does not intersect sphere swept movement
        if ((hitPoint - r.origin).sqrMagnitude < (C1 - C0).sqrMagnitude)
            return true;

        return false;
    }
	
	/// <summary>
	/// Tests in three stages, cheapest first: a vertex inside the box, then a triangle edge
	/// crossing the box, then a box edge crossing the triangle.
	/// </summary>
	public static bool AABBIntersectTriangle(Bounds bounds, Vector3 p0, Vector3 p1, Vector3 p2)
	{
        // Test if any triangle points are in the AABBS
        if (bounds.Contains(p0)) return true;
        if (bounds.Contains(p1)) return true;
        if (bounds.Contains(p2)) return true;

        // Test if any sides intersect the AABB
        Ray ray;
        float hitDistance = float.MaxValue; 
        Vector3 direction = p1 - p0;
        ray = new Ray(p0, direction.normalized);
        if (bounds.IntersectRay(ray, out hitDistance)){
            // The edge direction is normalized, so the hit distance is in world units and is
            // compared with the edge length.
            if (hitDistance <= direction.magnitude)
                return true;
        }

        hitDistance = float.MaxValue;
        direction = p2 - p1;
        ray = new Ray(p1, direction.normalized);
        if (bounds.IntersectRay(ray, out hitDistance)){
            if (hitDistance <= direction.magnitude)
                return true;
        }

        hitDistance = float.MaxValue;
        direction = p0 - p2;
        ray = new Ray(p2, direction.normalized);
 
        if (bounds.IntersectRay(ray, out hitDistance)){
            if (hitDistance <= direction.magnitude)
                return true;
        }

        //Find the normal vector n
        Vector3 pa = p1 - p0;
        Vector3 pb = p2 - p0;
        Vector3 n = Vector3.Cross(pa, pb); // it's also possible to precalculate this value for every polygon at level up
        float d = Vector3.Dot(p0, n); // it's also possible to precalculate this value for every polygon at level up

        // 2^3 = 8 aabb corners
        for (byte i = 0; i < 7; i++){

            // Loop for corners of an edge
            for (byte k = 0; k < 3; k++){

                // If corner of edge, continue
                if ((i & (1 << k)) > 0) continue;

                // Find edges
                Vector3 edgepoint1 = new Vector3((i & 1) == 1 ? bounds.max.x : bounds.min.x, (i & 2) == 2 ? bounds.max.y : bounds.min.y, (i & 4) == 4 ? bounds.max.z : bounds.min.z);
                Vector3 edgepoint2 = edgepoint1; edgepoint2[k] = bounds.max[k];

                // If points are not same sign (result of DistancePointFromPlane)
                if (Mathf.Sign(Vector3.Dot(edgepoint1, n) - d) != Mathf.Sign(Vector3.Dot(edgepoint2, n) - d)) {

                    // Edge AABB intersection test from aabb corner to other corner
                    // Edge Triangle intersection test
                    Vector3 direction2 = edgepoint2 - edgepoint1;
                    ray = new Ray(edgepoint1, direction2.normalized);
                    if (RayTriangleIntersect(new DRCRay(ray), p0, p1, p2, direction2.magnitude) || RayTriangleIntersect(new DRCRay(ray), p0, p2, p1, direction2.magnitude)) {
                        return true;
                    }
                }
            }
        }
        return false;

    }
	
	/// <summary>
	/// Finds the point p0 + s*q1 + t*q2 on the triangle nearest to sourcePoint, sorting the
	/// unclamped (s, t) into the seven regions around the triangle. Outside the face, each region
	/// clamps s and t into [0, 1] on the nearest edge or vertex.
	/// </summary>
	public static void ClosestPointToTriangle(Vector3 sourcePoint, Vector3 p0, Vector3 p1, Vector3 p2, ref Vector3 hitPoint)
	{
        Vector3 q1 = p1 - p0;
        Vector3 q2 = p2 - p0;
        Vector3 r = p0 - sourcePoint;

        float ak = q1.x * q1.x + q1.y * q1.y + q1.z * q1.z;
        float bk = q1.x * q2.x + q1.y * q2.y + q1.z * q2.z;
        float ck = q2.x * q2.x + q2.y * q2.y + q2.z * q2.z;
        float dk = q1.x * r.x + q1.y * r.y + q1.z * r.z;
        float ek = q2.x * r.x + q2.y * r.y + q2.z * r.z;
        float denom = ak * ck - bk * bk;

        float s = bk * ek - ck * dk;
        float t = bk * dk - ak * ek;
        // Below the line s + t = denom, the unscaled point lies on the near side of edge p1-p2.
        if (s + t < denom){
            if (s < 0.0f){
                if (t < 0.0f){
                    // region 4
                    if (dk < 0){
                        t = 0;

                        s = -dk / ak;
                        s = s < 0 ? 0 : s;
                        s = s > 1 ? 1 : s;

                    }
                    else{
                        s = 0.0f;
                        t = -ek / ck;
                        t = t < 0 ? 0 : t;
                        t = t > 1 ? 1 : t;
                    }
                }
                else{
                    // region 3
                    s = 0;
                    t = -ek / ck;
                    t = t < 0 ? 0 : t;
                    t = t > 1 ? 1 : t;
                }
            }
            else if (t < 0.0f){
                // region 5
                t = 0;

                s = -dk / ak;
                s = s < 0 ? 0 : s;
                s = s > 1 ? 1 : s;

            }
            else{
                // region 0
                float invDenom = 1 / denom;
                s *= invDenom;
                t *= invDenom;
            }
        }
        else{
            if (s < 0.0f){
                // region 2
                float tmp0 = bk + dk;
                float tmp1 = ck + ek;
                if (tmp1 > tmp0){
                    float numer = tmp1 - tmp0;
                    float denom2 = ak - 2 * bk + ck;
                    s = numer / denom2;
                    s = s < 0 ? 0 : s;
                    s = s > 1 ? 1 : s;

                    t = 1 - s;
                }
                else{
                    t = -ek / ck;
                    t = t < 0 ? 0 : t;
                    t = t > 1 ? 1 : t;
                    s = 0;
                }
            }
            else if (t < 0){
                // region 6
                if (ak + dk > bk + ek){
                    float numer = ck + ek - bk - dk;
                    float denom2 = ak - 2 * bk + ck;
                    s = numer / denom2;
                    s = s < 0 ? 0 : s;
                    s = s > 1 ? 1 : s;
                    t = 1 - s;
                }
                else{
                    s = -dk / ak;
                    s = s < 0 ? 0 : s;
                    s = s > 1 ? 1 : s;
                    t = 0;
                }
            }
            else{
                // region 1
                float numer = ck + ek - bk - dk;
                float denom2 = ak - 2 * bk + ck;
                s = numer / denom2;
                s = s < 0 ? 0 : s;
                s = s > 1 ? 1 : s;
                t = 1 - s;
            }
        }

        hitPoint = p0 + q1 * s + q2 * t;
        
    }
	
	/// <summary>
	/// Same result by checking vertex regions, then edge regions, then the face, and returning at
	/// the first match. For a point inside the face, v3 and w3 are the weights of b and c.
	/// </summary>
	public static void ClosestPointToTriangle2(Vector3 p, Vector3 a, Vector3 b, Vector3 c, ref Vector3 hitPoint)
	{
		// Check if P is in vertex region outside A
        Vector3 ab = b - a;
        Vector3 ac = c - a;
        Vector3 ap = p - a;

        float d1 = ab.x * ap.x + ab.y * ap.y + ab.z * ap.z;
        float d2 = ac.x * ap.x + ac.y * ap.y + ac.z * ap.z;
        if (d1 <= 0.0f && d2 <= 0.0f){
            hitPoint = a;
            return;
        }

        // Check if P is in vertex region outside B
        Vector3 bp = p - b;
        float d3 = ab.x * bp.x + ab.y * bp.y + ab.z * bp.z;
        float d4 = ac.x * bp.x + ac.y * bp.y + ac.z * bp.z;
        if (d3 >= 0.0f && (d4 <= d3)){
            hitPoint = b;
            return;
        }

        // Check if P is in edge region of AB, if so return projection of P onto AB
        float vc = d1 * d4 - d3 * d2;
        if (vc <= 0.0f && d1 >= 0.0f && d3 <= 0.0f){
            float v = d1 / (d1 - d3);
            hitPoint = a + v * ab;
            return;
        }
        // Check if P is in vertex region outside C
        Vector3 cp = p - c;
        float d5 = ab.x * cp.x + ab.y * cp.y + ab.z * cp.z;
        float d6 = ac.x * cp.x + ac.y * cp.y + ac.z * cp.z;
        if (d6 >= 0.0f && d5 <= d6){
            hitPoint = c;
            return;
        }

        // Check if P is in edge region of AC, if so return projection of P onto AC
        float vb = d5 * d2 - d1 * d6;
        if (vb <= 0.0f && d2 >= 0.0f && d6 <= 0.0f){
            float w = d2 / (d2 - d6);
            hitPoint = a + w * ac;
            return;
        }

        // Check if P is in edge region of BC, if so return projection of P onto BC
        float va = d3 * d6 - d5 * d4;
        if (va <= 0.0f && (d4 - d3) >= 0.0f && (d5 - d6) >= 0.0f){
            float w = (d4 - d3) / ((d4 - d3) + (d5 - d6));
            hitPoint = b + w * (c - b);
            return;
        }

        // P inside face region. Compute Q through its barycentric coordinates (u, v, w)
        float denom = 1.0f / (va + vb + vc);
        float v3 = vb * denom;
        float w3 = vc * denom;
        hitPoint = a + ab * v3 + ac * w3;
    }
	
	/// <summary>
	/// Projects hitPoint onto the line through the ray. A negative dot product gives a point behind
	/// the origin, because the result is not clamped.
	/// </summary>
	public static  Vector3 ClosestPointToRay(Vector3 hitPoint, Ray ray)
	{
        Vector3 point = hitPoint - ray.origin;
        float v = Vector3.Dot(point, ray.direction);
        Vector3 u = ray.direction * v;

        Vector3 p = ray.origin + u;
        return p;
		
	}
	
	/// <summary>
	/// Clears the flag once the frame ends, so the transform-once-per-frame option lets the next
	/// frame transform again.
	/// </summary>
	private IEnumerator ResetTransform(){
		yield return waitForEndOfFrame;
		bTransformed = false;
	}

    public virtual bool GetClosestBone(int triangleID, Vector3 baryCentriCoords, out Transform bone)
    {
        bone = null;
        return false;
    }

    public virtual bool GetPointOnSkinnedMesh(int triangleID, Vector3 baryCentriCoords, out DRCFace face)
    {
        face = null;
        return false;
    }

    public bool IsActiveAndEnabled
    {
        get { return bActiveAndEnabled; }
		set { bActiveAndEnabled = value; }
    }

	public bool ToProcess
	{
		get { return toProcess; }
		set { toProcess = value; }
	}
	
	public bool TestAABB{
		get{return aabbIntersectionTest;}
		set{aabbIntersectionTest = value;}
	}
	
	public bool TransformOnce{
		get{return bTransformOnce;}
		set{bTransformOnce = value;}
	}
	
	public WhatToTransform whatToTransform{
		get{return transformThe;}
		set{transformThe = value;}
	}
	
	public void ExcludeObject(bool exclude)
	{
        excludeFromSystem = exclude;
    }

    public void RemoveComponent()
    {
        Destroy(this);
    }

	public void OnDestroy()
	{
		DRCS.Remove(this);
	}

    #endregion

    #region INTERSECTION TESTS

    /// <summary>
    /// Writes its intermediate values into instance fields, so two calls on the same object must
    /// not run at once. Example: I == a gives (1, 0, 0), and I == b gives (0, 1, 0).
    /// </summary>
    public void Barycentric(Vector3 a, Vector3 b, Vector3 c, Vector3 I, out Vector3 barycentric)
	{
        v0 = b - a; v1 = c - a; v2 = I - a;

        d00 = Vector3.Dot(v0, v0);
        d01 = Vector3.Dot(v0, v1);
        d11 = Vector3.Dot(v1, v1);
        d20 = Vector3.Dot(v2, v0);
        d21 = Vector3.Dot(v2, v1);

        denom = d00 * d11 - d01 * d01;

        barycentric.y = (d11 * d20 - d01 * d21) / denom;
        barycentric.z = (d00 * d21 - d01 * d20) / denom;
        // x is computed last because it is the remainder after y and z, so the three weights
        // always sum to 1.
        barycentric.x = 1.0f - barycentric.z - barycentric.y;
    }

    #endregion

    #region TAG FUNCTIONS + AABB Intersectoin Test

	public List<int> TrianglesTags
    {
        get { return trianglesTags; }
        set
        {
            // Only RigidMesh and SkinnedMesh accept new tags; for any other type the assignment is
            // ignored.
            if (objectType == ObjectType.RigidMesh || objectType == ObjectType.SkinnedMesh)
            {
                // The old list is cleared before it is replaced by a different list; assigning
                // the list this property already holds keeps its contents.
                if (!ReferenceEquals(trianglesTags, value))
                    trianglesTags.Clear();
                trianglesTags = value;
            }
            else
                return;
        }
    }

	public virtual void GetTrianglesFromTag(int tagID, out Vector3[] vertices, out int[] triangles, out Vector2[] uvs, out Vector3[] normals)
	{
        vertices = null;
        triangles = null;
        uvs = null;
        normals = null;
    }

    /// <summary>
    /// A multiplier of 1 leaves damage unchanged for every hit zone unless a subclass overrides it.
    /// </summary>
    public virtual float GetHitMod(HitBoxType hitType)
    {
        return 1f;
    }

    /// <summary>
    /// No bonus gold for any hit zone unless a subclass overrides it.
    /// </summary>
    public virtual int GetBonusGold(HitBoxType hitType)
    {
        return 0;
    }

    #endregion
}
    	
#endregion
