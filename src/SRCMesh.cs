/*
 * Gives a rigid mesh renderer triangle-level collision queries: single-hit and multi-hit ray
 * casts, swept-sphere casts, sphere and box overlaps, and extraction of triangles by tag.
 * Initialize copies the vertex, index and UV arrays from the MeshFilter's shared mesh or a
 * supplied LOD mesh, and sizes a list with one tag per triangle; Start registers the object with
 * DRCS once initialization succeeds. Ray and sphere casts test the renderer's world bounds first
 * when TestAABB is set. They then move the query into mesh-local space, walk the triangles while
 * skipping any whose tag value is 1, and convert hit points and normals back to world space. The
 * RCMT and SCMT methods split a cast into three calls that share state through oM and ToProcess:
 * PreProcess does the bounds test and matrix setup, the middle call walks the triangles, and
 * PostProcess fills in the object references and tag and reports the hit.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Holds copies of the mesh arrays, plus a damage modifier and a gold bonus that GetHitMod and
/// GetBonusGold return for every hit type.
/// </summary>
[Serializable]
public class SRCMesh : DRCM
{
    /// <summary>
    /// Mesh-local vertex positions copied in Initialization; the entries of triangles index into
    /// this array.
    /// </summary>
    Vector3[] vertices;
    Vector3[] normals;
    /// <summary>
    /// Flat index list with three entries per triangle: triangle k uses entries 3k, 3k+1 and 3k+2,
    /// and trianglesTags holds one entry per triangle.
    /// </summary>
    int[] triangles;
    /// <summary>
    /// Per-vertex UVs, read only when bHasUVs is set, which means their count matches the vertex
    /// count.
    /// </summary>
    Vector2[] uvs;
    public float damageModifier;
    public int bonusGold;
    
    /// <summary>
    /// Fields stay at their defaults until Initialize supplies the renderer and root transform.
    /// </summary>
    public SRCMesh()
    {
        
    }

    public void Initialize( Renderer renderComponent,  Transform rootTransform)
    {
        // Only MeshRenderer components are accepted; for any other renderer nothing is set and the
        // object stays uninitialized.
        if (!(renderComponent as MeshRenderer))
            return;
        // One tag per triangle, all starting at 0; for example 36 indices give 12 tags.
        // Initialization refuses to finish if this count disagrees with the mesh it copies.
        trianglesTags = new List<int>(new int[renderComponent.GetComponent<MeshFilter>().sharedMesh.triangles.Length / 3]);
        this.renderComponent = renderComponent;
        this.rootTransform = rootTransform;
        Initialization();
    }

    public void Initialize( Renderer renderComponent,  Transform rootTransform,  Mesh LODMesh)
    {
        if (!(renderComponent as MeshRenderer))
            return;

        // Sized from the LOD mesh rather than the renderer's own mesh, because the casts walk the
        // LOD triangles.
        trianglesTags = new List<int>(new int[LODMesh.triangles.Length / 3]);

        this.renderComponent = renderComponent;
        this.rootTransform = rootTransform;
        this.LODMesh = LODMesh;
        // Makes Initialization and GetTrianglesFromTag read the LOD mesh instead of the
        // MeshFilter's mesh.
        this.useLODMesh = true;
        Initialization();
    }

    /// <summary>
    /// Copies mesh data and sets initialized. It returns early, leaving initialized false, when a
    /// reference is missing, the chosen mesh is absent, or the tag count does not match the
    /// triangle count.
    /// </summary>
    void Initialization()
    {
        if (renderComponent == null)
            return;

        if (rootTransform == null)
            return;

        Mesh mesh;
        // The LOD mesh wins when useLODMesh is set; if it is null, no fallback to the MeshFilter
        // is tried.
        if (useLODMesh)
            if (LODMesh != null)
                mesh = LODMesh;
            else return;
        else if (renderComponent.transform.GetComponent<MeshFilter>())
            mesh = renderComponent.transform.GetComponent<MeshFilter>().sharedMesh;
        else
            return;

        // Unity's Mesh array properties return new arrays, so later edits to the mesh are not seen
        // here until Initialization runs again.
        vertices = mesh.vertices;
        triangles = mesh.triangles;
        uvs = mesh.uv;
        // A mesh without UVs yields an empty array, which fails this length check; casts then
        // report zero texture coordinates.
        if (uvs.Length != vertices.Length)
            bHasUVs = false;
		else 
            bHasUVs = true;

        objectType = ObjectType.RigidMesh;
        // Stops before initialized is set when trianglesTags was sized for a different triangle
        // count, since every query indexes tags by triangle number.
        if (trianglesTags.Count != triangles.Length / 3)
            return;

        mesh = null;
        oM = new ObjectMemory();

        initialized = true;
    }

    /// <summary>
    /// Retries Initialization in case Initialize ran before its references were ready. It registers
    /// with DRCS only once that succeeds, so an object that never initializes is never added.
    /// </summary>
    void Start()
    {
        if (!initialized)
            Initialization();

        if (initialized)
            DRCS.Add(this);
    }

    /// <summary>
    /// Returns the closest accepted triangle hit along the ray in hitInfo. _ray.P0 is the world
    /// origin and P1 the direction; distance only bounds the AABB pre-test, not the triangle hits.
    /// </summary>
    public sealed override bool RayCast(DRCRay _ray, float distance, ref DRCHitInfo hitInfo)
    {
        if (excludeFromSystem)
            return false;

        // A fresh ObjectMemory for each call, so no scratch values carry over from a previous
        // cast.
        oM = new ObjectMemory();

        if (TestAABB)
        {
            oM.aabbDist = float.MaxValue;
            oM.unityRay.origin = _ray.P0;
            oM.unityRay.direction = _ray.P1;
            // The bounds are in world space, so this test runs on the untransformed ray; a miss,
            // or an entry point farther than distance, ends the cast.
            if (renderComponent.bounds.IntersectRay(oM.unityRay, out oM.aabbDist))
            {
                if (oM.aabbDist > distance)
                    return false;
            }
            else return false;
        }

        _ray.CopyTo(oM.ray);
        oM.hitInfo.Clear();
        // The renderer's local-to-world matrix is kept in oM so hit points and normals can be
        // mapped back to world space.
        oM.objectMatrix = renderComponent.localToWorldMatrix;
        // The origin goes through the full inverse matrix and the direction through
        // MultiplyVector, so translation is ignored; triangles can then be tested against
        // mesh-local vertices without transforming each one.
        oM.ray.P0 = oM.objectMatrix.inverse.MultiplyPoint3x4(oM.ray.P0);
        oM.ray.P1 = oM.objectMatrix.inverse.MultiplyVector(oM.ray.P1);
        
        oM.unityRay.origin = oM.ray.P0;
        oM.unityRay.direction = oM.ray.P1;
        
        oM.nextTrIndex = 0;
        // Starting at float.MaxValue lets the first accepted triangle win the nearest-hit
        // comparison, and makes the final check report no hit if nothing replaced it.
        oM.hitInfo.hitDistance = float.MaxValue;
        
        oM.rayOx = oM.ray.P0.x;
        oM.rayOy = oM.ray.P0.y;
        oM.rayOz = oM.ray.P0.z;
        oM.rayDx = oM.ray.P1.x;
        oM.rayDy = oM.ray.P1.y;
        oM.rayDz = oM.ray.P1.z;

        for (int index = 0; index < triangles.Length; index += 3)
        {
            // A tag value of 1 excludes the triangle from casts; nextTrIndex must still advance so
            // that it stays equal to index / 3.
            if (TrianglesTags[oM.nextTrIndex] == 1)
            {
                oM.nextTrIndex++;
                continue;
            }
            oM.nextTrIndex++;

            oM.pt0 = vertices[triangles[index]];
            oM.pt1 = vertices[triangles[index + 1]];
            oM.pt2 = vertices[triangles[index + 2]];

            // Vectors from the ray origin to each of the three corners.
            oM.edge0x = oM.pt0.x - oM.rayOx;
            oM.edge0y = oM.pt0.y - oM.rayOy;
            oM.edge0z = oM.pt0.z - oM.rayOz;
            oM.edge1x = oM.pt1.x - oM.rayOx;
            oM.edge1y = oM.pt1.y - oM.rayOy;
            oM.edge1z = oM.pt1.z - oM.rayOz;
            oM.edge2x = oM.pt2.x - oM.rayOx;
            oM.edge2y = oM.pt2.y - oM.rayOy;
            oM.edge2z = oM.pt2.z - oM.rayOz;

            // Cross products of consecutive corner vectors (e0×e1, e1×e2, e2×e0); each one dotted
            // with the ray direction below gives the sign of a scalar triple product.
            oM.cross11 = oM.edge0y * oM.edge1z - oM.edge0z * oM.edge1y;
            oM.cross12 = oM.edge0z * oM.edge1x - oM.edge0x * oM.edge1z;
            oM.cross13 = oM.edge0x * oM.edge1y - oM.edge0y * oM.edge1x;

            oM.cross21 = oM.edge1y * oM.edge2z - oM.edge1z * oM.edge2y;
            oM.cross22 = oM.edge1z * oM.edge2x - oM.edge1x * oM.edge2z;
            oM.cross23 = oM.edge1x * oM.edge2y - oM.edge1y * oM.edge2x;

            oM.cross31 = oM.edge2y * oM.edge0z - oM.edge2z * oM.edge0y;
            oM.cross32 = oM.edge2z * oM.edge0x - oM.edge2x * oM.edge0z;
            oM.cross33 = oM.edge2x * oM.edge0y - oM.edge2y * oM.edge0x;

            oM.angle1 = oM.rayDx * oM.cross11 + oM.rayDy * oM.cross12 + oM.rayDz * oM.cross13;
            oM.angle2 = oM.rayDx * oM.cross21 + oM.rayDy * oM.cross22 + oM.rayDz * oM.cross23;
            oM.angle3 = oM.rayDx * oM.cross31 + oM.rayDy * oM.cross32 + oM.rayDz * oM.cross33;

            // The line through the origin passes inside the triangle only when the three triple
            // products share a sign. Requiring all of them to be non-positive accepts a single
            // winding order as seen along the ray, and a zero lets a ray that passes through an
            // edge count.
            if (oM.angle1 <= 0.0 && oM.angle2 <= 0.0 && oM.angle3 <= 0.0)
            {
                // Unit face normal (p1−p0)×(p2−p0), used for the plane intersection and, for the
                // winning hit, as the reported normal.
                oM.n = Vector3.Cross((oM.pt1 - oM.pt0).normalized, (oM.pt2 - oM.pt0).normalized).normalized;

                // Plane intersection: with w0 = P0 − pt0, a = −n·w0 and b = n·D, the hit lies at
                // ray parameter r = a / b. Example: an origin 1 unit in front of the plane along n
                // (a = −1) and direction −n (b = −1) gives r = 1.
                oM.w0 = oM.ray.P0 - oM.pt0;
                oM.a = -Vector3.Dot(oM.n, oM.w0);
                oM.b = Vector3.Dot(oM.n, oM.ray.P1);

                oM.r = oM.a / oM.b;
                oM.I = oM.ray.P0 + oM.ray.P1 * oM.r;

                Vector3 barycentric;
                // The weights that Barycentric writes are used below to blend the corners' UVs.
                Barycentric(oM.pt0, oM.pt1, oM.pt2, oM.I, out barycentric);

                // Back to world space so the distance is measured in world units from the caller's
                // original origin.
                oM.I = oM.objectMatrix.MultiplyPoint3x4(oM.I);

                oM.hitDistance = Vector3.Distance(oM.I, _ray.P0);
                // a < 0 means the origin lies on the side n points to. The sign test above also
                // passes matching triangles behind the origin; their planes give a ≥ 0, so this
                // check rejects them. Only a hit nearer than the current best replaces it.
                if (oM.a < 0 && oM.hitDistance < oM.hitInfo.hitDistance)
                {
                    // The normal goes through the inverse-transpose of the object matrix and is
                    // renormalised.
                    oM.n = oM.objectMatrix.transpose.inverse.MultiplyPoint3x4(oM.n).normalized;
                    oM.hitInfo.barycentricCoordinate = barycentric;
                    // UV = uv0·w.x + uv1·w.y + uv2·w.z; for example, weights (1, 0, 0) give
                    // exactly the first corner's UV.
                    oM.hitInfo.textureCoordinates = bHasUVs ? uvs[triangles[index]] * oM.hitInfo.barycentricCoordinate.x + uvs[triangles[index + 1]] * oM.hitInfo.barycentricCoordinate.y + uvs[triangles[index + 2]] * oM.hitInfo.barycentricCoordinate.z : Vector2.zero;
                    oM.hitInfo.hitObject = rootTransform.gameObject;
                    oM.hitInfo.hitObjectRenderer = renderComponent as MeshRenderer;
                    oM.hitInfo.shapeTransform = rootTransform;
                    oM.hitInfo.hitPoint = oM.I;
                    oM.hitInfo.hitNormal = oM.n;
                    oM.hitInfo.hitDistance = oM.hitDistance;
                    oM.hitInfo.triangleIndex = index / 3;
                    // The triangle's tag value is turned into the reported tag through
                    // DRCS.GetTag.
                    oM.hitInfo.drcTag = DRCS.GetTag(TrianglesTags[index / 3]);
                    oM.hitInfo.hitObjectType = objectType;
                    oM.hitInfo.drcmObject = this;
                }
            }
        }
        // Once the bounds test passes, hitInfo is overwritten even on a miss, with the cleared
        // record whose hitDistance is float.MaxValue.
        hitInfo = oM.hitInfo;
        if (oM.hitInfo.hitDistance < float.MaxValue)
            return true;
        return false;
    }

    /// <summary>
    /// Uses the same intersection steps as RayCast, but adds to the dictionary the first triangle
    /// in index order that passes the tests, keyed by that triangle's tag value; this is not
    /// necessarily the nearest triangle. At most one entry is added per call.
    /// </summary>
    public sealed override bool RayCastMultiHit(DRCRay _ray, float distance, ref Dictionary<int, DRCHitInfo> hitInfo)
    {
        if (excludeFromSystem)
            return false;

        oM = new ObjectMemory();

        if (TestAABB)
        {
            oM.aabbDist = float.MaxValue;
            oM.unityRay.origin = _ray.P0;
            oM.unityRay.direction = _ray.P1;
            if (renderComponent.bounds.IntersectRay(oM.unityRay,out oM.aabbDist))
            {
                if (oM.aabbDist > distance)
                    return false;
            }
            else return false;
        }

        _ray.CopyTo(oM.ray);
        oM.hitInfo.Clear();
        oM.objectMatrix = renderComponent.localToWorldMatrix;
        oM.ray.P0 = oM.objectMatrix.inverse.MultiplyPoint3x4(oM.ray.P0);
        oM.ray.P1 = oM.objectMatrix.inverse.MultiplyVector(oM.ray.P1);

        oM.unityRay.origin = oM.ray.P0;
        oM.unityRay.direction = oM.ray.P1;

        oM.nextTrIndex = 0;
        oM.hitInfo.hitDistance = float.MaxValue;

        oM.rayOx = oM.ray.P0.x;
        oM.rayOy = oM.ray.P0.y;
        oM.rayOz = oM.ray.P0.z;
        oM.rayDx = oM.ray.P1.x;
        oM.rayDy = oM.ray.P1.y;
        oM.rayDz = oM.ray.P1.z;

        for (int index = 0; index < triangles.Length; index += 3)
        {
            if (TrianglesTags[oM.nextTrIndex] == 1)
            {
                oM.nextTrIndex++;
                continue;
            }
            oM.nextTrIndex++;

            oM.pt0 = vertices[triangles[index]];
            oM.pt1 = vertices[triangles[index + 1]];
            oM.pt2 = vertices[triangles[index + 2]];

            oM.edge0x = oM.pt0.x - oM.rayOx;
            oM.edge0y = oM.pt0.y - oM.rayOy;
            oM.edge0z = oM.pt0.z - oM.rayOz;
            oM.edge1x = oM.pt1.x - oM.rayOx;
            oM.edge1y = oM.pt1.y - oM.rayOy;
            oM.edge1z = oM.pt1.z - oM.rayOz;
            oM.edge2x = oM.pt2.x - oM.rayOx;
            oM.edge2y = oM.pt2.y - oM.rayOy;
            oM.edge2z = oM.pt2.z - oM.rayOz;

            oM.cross11 = oM.edge0y * oM.edge1z - oM.edge0z * oM.edge1y;
            oM.cross12 = oM.edge0z * oM.edge1x - oM.edge0x * oM.edge1z;
            oM.cross13 = oM.edge0x * oM.edge1y - oM.edge0y * oM.edge1x;

            oM.cross21 = oM.edge1y * oM.edge2z - oM.edge1z * oM.edge2y;
            oM.cross22 = oM.edge1z * oM.edge2x - oM.edge1x * oM.edge2z;
            oM.cross23 = oM.edge1x * oM.edge2y - oM.edge1y * oM.edge2x;

            oM.cross31 = oM.edge2y * oM.edge0z - oM.edge2z * oM.edge0y;
            oM.cross32 = oM.edge2z * oM.edge0x - oM.edge2x * oM.edge0z;
            oM.cross33 = oM.edge2x * oM.edge0y - oM.edge2y * oM.edge0x;

            oM.angle1 = oM.rayDx * oM.cross11 + oM.rayDy * oM.cross12 + oM.rayDz * oM.cross13;
            oM.angle2 = oM.rayDx * oM.cross21 + oM.rayDy * oM.cross22 + oM.rayDz * oM.cross23;
            oM.angle3 = oM.rayDx * oM.cross31 + oM.rayDy * oM.cross32 + oM.rayDz * oM.cross33;

            if (oM.angle1 <= 0.0 && oM.angle2 <= 0.0 && oM.angle3 <= 0.0)
            {
                oM.n = Vector3.Cross((oM.pt1 - oM.pt0).normalized, (oM.pt2 - oM.pt0).normalized).normalized;

                oM.w0 = oM.ray.P0 - oM.pt0;
                oM.a = -Vector3.Dot(oM.n, oM.w0);
                oM.b = Vector3.Dot(oM.n, oM.ray.P1);

                oM.r = oM.a / oM.b;
                oM.I = oM.ray.P0 + oM.ray.P1 * oM.r;

                Barycentric(oM.pt0, oM.pt1, oM.pt2, oM.I, out oM.hitInfo.barycentricCoordinate);

                oM.I = oM.objectMatrix.MultiplyPoint3x4(oM.I);

                oM.hitDistance = Vector3.Distance(oM.I, _ray.P0);
                if (oM.a < 0 && oM.hitDistance < oM.hitInfo.hitDistance)
                {
                    oM.n = oM.objectMatrix.transpose.inverse.MultiplyPoint3x4(oM.n).normalized;
                    oM.hitInfo.textureCoordinates = bHasUVs ? uvs[triangles[index]] * oM.hitInfo.barycentricCoordinate.x + uvs[triangles[index + 1]] * oM.hitInfo.barycentricCoordinate.y + uvs[triangles[index + 2]] * oM.hitInfo.barycentricCoordinate.z : Vector2.zero;
                    oM.hitInfo.hitObject = rootTransform.gameObject;
                    oM.hitInfo.hitObjectRenderer = renderComponent as MeshRenderer;
                    oM.hitInfo.shapeTransform = rootTransform;
                    oM.hitInfo.hitPoint = oM.I;
                    oM.hitInfo.hitNormal = oM.n;
                    oM.hitInfo.hitDistance = oM.hitDistance;
                    oM.hitInfo.triangleIndex = index / 3;
                    oM.hitInfo.drcTag = DRCS.GetTag(TrianglesTags[index / 3]);
                    oM.hitInfo.hitObjectType = objectType;
                    oM.hitInfo.drcmObject = this;
                    // Dictionary.Add throws if an entry with this tag value is already present.
                    hitInfo.Add(TrianglesTags[index / 3], oM.hitInfo);
                    // Because hitDistance starts at float.MaxValue, the first triangle that passes
                    // the sign and side tests is accepted, and this break ends the search there.
                    break;
                }
            }
        }

        // Counts every entry in the dictionary, so this returns true when entries added before
        // this call exist, even if this object added none.
        if (hitInfo.Count > 0)
            return true;
        return false;
    }

    /// <summary>
    /// First of three calls for a split ray cast: it performs the bounds test, builds the
    /// mesh-local ray, and sets ToProcess only when RayCastRCMT has work to do. On any early
    /// return, oM keeps its earlier contents.
    /// </summary>
    public sealed override void PreProcessRCMT(DRCRay _ray, float distance)
    {
        ToProcess = false;

        if (excludeFromSystem || !IsActiveAndEnabled)
            return;

        // tempObj is replaced immediately by a fresh ObjectMemory. Once the transformed ray is
        // built below, it is stored in oM for RayCastRCMT.
        var tempObj = objectMem;

        tempObj = new ObjectMemory();

        if (TestAABB)
        {
            tempObj.aabbDist = float.MaxValue;
            tempObj.unityRay.origin = _ray.P0;
            tempObj.unityRay.direction = _ray.P1;
            if (renderComponent.bounds.IntersectRay(tempObj.unityRay, out tempObj.aabbDist))
            {
                if (tempObj.aabbDist > distance)
                    return;
            }
            else return;
        }

        _ray.CopyTo(tempObj.ray);
        tempObj.objectMatrix = renderComponent.localToWorldMatrix;
        tempObj.ray.P0 = tempObj.objectMatrix.inverse.MultiplyPoint3x4(tempObj.ray.P0);
        tempObj.ray.P1 = tempObj.objectMatrix.inverse.MultiplyVector(tempObj.ray.P1);

        tempObj.unityRay.origin = tempObj.ray.P0;
        tempObj.unityRay.direction = tempObj.ray.P1;

        oM = tempObj;
        ToProcess = true;
    }

    /// <summary>
    /// Walks the triangles using the ray and matrix that PreProcessRCMT stored in oM, so that call
    /// must come first; this method does not check ToProcess itself. ToProcess ends true only if
    /// some triangle is hit, and the fields that need rootTransform, renderComponent and the tag
    /// lookup are left to PostProcessRCMT.
    /// </summary>
    public sealed override void RayCastRCMT(DRCRay _ray, float distance)
    {
        ToProcess = false;

        oM.hitInfo.Clear();
        oM.nextTrIndex = 0;
        oM.hitInfo.hitDistance = float.MaxValue;

        oM.rayOx = oM.ray.P0.x;
        oM.rayOy = oM.ray.P0.y;
        oM.rayOz = oM.ray.P0.z;
        oM.rayDx = oM.ray.P1.x;
        oM.rayDy = oM.ray.P1.y;
        oM.rayDz = oM.ray.P1.z;

        for (int index = 0; index < triangles.Length; index += 3)
        {
            if (TrianglesTags[oM.nextTrIndex] == 1)
            {
                oM.nextTrIndex++;
                continue;
            }
            oM.nextTrIndex++;

            oM.pt0 = vertices[triangles[index]];
            oM.pt1 = vertices[triangles[index + 1]];
            oM.pt2 = vertices[triangles[index + 2]];

            oM.edge0x = oM.pt0.x - oM.rayOx;
            oM.edge0y = oM.pt0.y - oM.rayOy;
            oM.edge0z = oM.pt0.z - oM.rayOz;
            oM.edge1x = oM.pt1.x - oM.rayOx;
            oM.edge1y = oM.pt1.y - oM.rayOy;
            oM.edge1z = oM.pt1.z - oM.rayOz;
            oM.edge2x = oM.pt2.x - oM.rayOx;
            oM.edge2y = oM.pt2.y - oM.rayOy;
            oM.edge2z = oM.pt2.z - oM.rayOz;

            oM.cross11 = oM.edge0y * oM.edge1z - oM.edge0z * oM.edge1y;
            oM.cross12 = oM.edge0z * oM.edge1x - oM.edge0x * oM.edge1z;
            oM.cross13 = oM.edge0x * oM.edge1y - oM.edge0y * oM.edge1x;

            oM.cross21 = oM.edge1y * oM.edge2z - oM.edge1z * oM.edge2y;
            oM.cross22 = oM.edge1z * oM.edge2x - oM.edge1x * oM.edge2z;
            oM.cross23 = oM.edge1x * oM.edge2y - oM.edge1y * oM.edge2x;

            oM.cross31 = oM.edge2y * oM.edge0z - oM.edge2z * oM.edge0y;
            oM.cross32 = oM.edge2z * oM.edge0x - oM.edge2x * oM.edge0z;
            oM.cross33 = oM.edge2x * oM.edge0y - oM.edge2y * oM.edge0x;

            oM.angle1 = oM.rayDx * oM.cross11 + oM.rayDy * oM.cross12 + oM.rayDz * oM.cross13;
            oM.angle2 = oM.rayDx * oM.cross21 + oM.rayDy * oM.cross22 + oM.rayDz * oM.cross23;
            oM.angle3 = oM.rayDx * oM.cross31 + oM.rayDy * oM.cross32 + oM.rayDz * oM.cross33;

            if (oM.angle1 <= 0.0 && oM.angle2 <= 0.0 && oM.angle3 <= 0.0)
            {
                oM.n = Vector3.Cross((oM.pt1 - oM.pt0).normalized, (oM.pt2 - oM.pt0).normalized).normalized;

                oM.w0 = oM.ray.P0 - oM.pt0;
                oM.a = -Vector3.Dot(oM.n, oM.w0);
                oM.b = Vector3.Dot(oM.n, oM.ray.P1);

                oM.r = oM.a / oM.b;
                oM.I = oM.ray.P0 + oM.ray.P1 * oM.r;

                Vector3 barycentric;
                Barycentric(oM.pt0, oM.pt1, oM.pt2, oM.I, out barycentric);

                oM.I = oM.objectMatrix.MultiplyPoint3x4(oM.I);

                // _ray.P0 must be the same world origin that was passed to PreProcessRCMT, since
                // oM.ray was derived from it.
                oM.hitDistance = Vector3.Distance(oM.I, _ray.P0);
                if (oM.a < 0 && oM.hitDistance < oM.hitInfo.hitDistance)
                {
                    oM.n = oM.objectMatrix.transpose.inverse.MultiplyPoint3x4(oM.n).normalized;
                    oM.hitInfo.barycentricCoordinate = barycentric;
                    oM.hitInfo.textureCoordinates = bHasUVs ? uvs[triangles[index]] * oM.hitInfo.barycentricCoordinate.x + uvs[triangles[index + 1]] * oM.hitInfo.barycentricCoordinate.y + uvs[triangles[index + 2]] * oM.hitInfo.barycentricCoordinate.z : Vector2.zero;
                    oM.hitInfo.hitPoint = oM.I;
                    oM.hitInfo.hitNormal = oM.n;
                    oM.hitInfo.hitDistance = oM.hitDistance;
                    oM.hitInfo.triangleIndex = index / 3;
                    oM.hitInfo.hitObjectType = objectType;
                    oM.hitInfo.drcmObject = this;
                    ToProcess = true;
                }
            }
        }
    }

    /// <summary>
    /// Completes the record from RayCastRCMT with the game object, renderer, transform and tag,
    /// then copies it out. It returns false and leaves hitInfo alone when no triangle was hit.
    /// </summary>
    public sealed override bool PostProcessRCMT(ref DRCHitInfo hitInfo)
    {
        if (!ToProcess)
            return false;

        oM.hitInfo.hitObject = rootTransform.gameObject;
        oM.hitInfo.hitObjectRenderer = renderComponent as MeshRenderer;
        oM.hitInfo.shapeTransform = rootTransform;
        // triangleIndex was set together with the winning hit, so the tag is looked up for that
        // triangle.
        oM.hitInfo.drcTag = DRCS.GetTag(TrianglesTags[oM.hitInfo.triangleIndex]);
        hitInfo = oM.hitInfo;
        return true;
    }

    /// <summary>
    /// Sweeps a sphere of the given radius from oldPosition to currentPosition and returns the
    /// earliest contact in hitInfo. Tests run in mesh-local space, and contact points and normals
    /// are converted back to world space for the result.
    /// </summary>
    public sealed override bool SphereCast(float radius, Vector3 oldPosition, Vector3 currentPosition, ref DRCHitInfo hitInfo)
    {
        if (excludeFromSystem || !IsActiveAndEnabled)
            return false;

        if (TestAABB)
        {
            // Bounds is a struct, so widening this copy by radius on every side leaves the
            // renderer untouched. The sweep then becomes a ray test against the widened box, which
            // fails when the box is missed or first reached beyond the segment length.
            var bound = renderComponent.bounds;
            bound.extents += Vector3.one * radius;
            float dist;
            if (bound.IntersectRay(new Ray(oldPosition, (currentPosition - oldPosition).normalized), out dist))
            {
                if (dist > (currentPosition - oldPosition).magnitude)
                    return false;
            }
            else return false;
        }

        // Both sphere centres go into mesh-local space so that triangle corners can be used as
        // stored.
        var objectMatrix = renderComponent.localToWorldMatrix;
        var objectSpacePos = objectMatrix.inverse.MultiplyPoint3x4(oldPosition);
        var objectSpaceNewPos = objectMatrix.inverse.MultiplyPoint3x4(currentPosition);
        var tempInfoList =new List<DRCHitInfo>();

        int nextTrIndex = 0;
        for (int index = 0; index < triangles.Length; index += 3)
        {
            if (TrianglesTags[nextTrIndex] == 1)
            {
                nextTrIndex++;
                continue;
            }
            nextTrIndex++;

            var pt0 = vertices[triangles[index]];
            var pt1 = vertices[triangles[index + 1]];
            var pt2 = vertices[triangles[index + 2]];

            // With n a unit normal and distSigned = −n·pt0, dist0 and dist1 are the signed
            // distances of the start and end centres from the triangle's plane, positive on the
            // side n points to.
            var n = Vector3.Cross((pt1 - pt0).normalized, (pt2 - pt0).normalized).normalized;
            var d = n* -1;
            var distSigned = d.x*pt0.x + d.y*pt0.y + d.z*pt0.z; 

            float dist0 = n.x*objectSpacePos.x + n.y*objectSpacePos.y + n.z*objectSpacePos.z + distSigned;
            float dist1 = n.x*objectSpaceNewPos.x + n.y*objectSpaceNewPos.y + n.z*objectSpaceNewPos.z + distSigned;
            var normPoint = new Vector3();
            // Case one: the sphere already touches the plane at the start. It counts only if the
            // closest point on the triangle is within the radius plus a small allowance; for
            // radius 1 the squared limit is 1 + 0.1 = 1.1, about 1.049 units.
            if (Mathf.Abs(dist0) <= radius)
            {
                ClosestPointToTriangle(objectSpacePos, pt0, pt1, pt2, ref normPoint);
                if ((normPoint - objectSpacePos).sqrMagnitude <= radius * radius + radius * 0.1f) //gap covering
                {
                    normPoint = objectMatrix.MultiplyPoint3x4(normPoint);
                    n = objectMatrix.transpose.inverse.MultiplyPoint3x4(n).normalized;
                    // A contact at the start reports hitDistance 0, so after sorting it comes
                    // before any swept contact.
                    tempInfoList.Add(new DRCHitInfo(rootTransform.gameObject, renderComponent as MeshRenderer, rootTransform, normPoint, n, 0, Vector3.zero, Vector2.zero, index / 3, DRCS.GetTag(TrianglesTags[index / 3]), objectType,this));
                }
            }
            // Case two, exclusive of the first because it needs dist0 > radius: the sphere starts
            // clear on the normal side and ends within radius of the plane, so it meets the plane
            // mid-sweep. Approaches from the back side are not detected here.
            if (dist0 > radius && dist1 < radius)
            {
                // t is the fraction of the move at which the centre is exactly radius from the
                // plane. Example: dist0 = 3, dist1 = −1 and radius 1 give t = (3 − 1) / (3 + 1) =
                // 0.5, the midpoint.
                var t = (dist0 - radius) / (dist0 - dist1);
                var tempSpherePos = (1.0f - t) * objectSpacePos + t * objectSpaceNewPos;
                ClosestPointToTriangle(tempSpherePos, pt0, pt1, pt2, ref normPoint);
                if ((normPoint - tempSpherePos).sqrMagnitude <= radius * radius + radius * 0.1f) //gap covering
                {
                    // Measured between mesh-local positions, so the value is in mesh units and
                    // differs from world distance when the renderer is scaled.
                    var itDist = Vector3.Distance(objectSpacePos, tempSpherePos);
                    normPoint = objectMatrix.MultiplyPoint3x4(normPoint);
                    n = objectMatrix.transpose.inverse.MultiplyPoint3x4(n).normalized;
                    tempInfoList.Add(new DRCHitInfo(rootTransform.gameObject, renderComponent as MeshRenderer, rootTransform, normPoint, n, itDist, Vector3.zero, Vector2.zero, index / 3, DRCS.GetTag(TrianglesTags[index / 3]), objectType,this));
                }
            }
        }

        if (tempInfoList.Count > 0)
        {
            // Sorting by hitDistance picks the earliest contact; ties keep list order because
            // OrderBy is stable.
            tempInfoList = tempInfoList.OrderBy(x => x.hitDistance).ToList();
            hitInfo = tempInfoList[0];
            return true;

        }

        return false;


    }
    /// <summary>
    /// Resets oM with hitDistance at float.MaxValue before any early return, so SphereCastMT's
    /// nearest-contact comparison starts clean even when ToProcess stays false.
    /// </summary>
    public sealed override void PreProcessSCMT(float radius, Vector3 oldPosition, Vector3 currentPosition)
    {
        ToProcess = false;
        oM = new ObjectMemory();
        oM.hitInfo.hitDistance = float.MaxValue;

        if (excludeFromSystem || !IsActiveAndEnabled)
            return;

        if (TestAABB)
        {
            var bound = renderComponent.bounds;
            bound.extents += Vector3.one * radius;
            float dist;
            if (bound.IntersectRay(new Ray(oldPosition, (currentPosition - oldPosition).normalized), out dist))
            {
                if (dist > (currentPosition - oldPosition).magnitude)
                    return;
            }
            else return;
        }

        // Unlike the ray version, this stores worldToLocalMatrix, so SphereCastMT uses the matrix
        // directly to go into mesh space and its inverse to come back.
        oM.objectMatrix = renderComponent.worldToLocalMatrix;
        ToProcess = true;

    }
    /// <summary>
    /// Middle call of the split sphere cast. It needs the matrix that PreProcessSCMT stored in oM,
    /// and it keeps a single contact there instead of building a list.
    /// </summary>
    public sealed override void SphereCastMT(float radius, Vector3 oldPosition, Vector3 curPosition)
    {
        ToProcess = false;

        var objectMatrix = oM.objectMatrix;
        var objectSpacePos = objectMatrix.MultiplyPoint3x4(oldPosition);
        var objectSpaceNewPos = objectMatrix.MultiplyPoint3x4(curPosition);

        int nextTrIndex = 0;
        for (int index = 0; index < triangles.Length; index += 3)
        {
            if (TrianglesTags[nextTrIndex] == 1)
            {
                nextTrIndex++;
                continue;
            }
            nextTrIndex++;

            var pt0 = vertices[triangles[index]];
            var pt1 = vertices[triangles[index + 1]];
            var pt2 = vertices[triangles[index + 2]];

            var n = Vector3.Cross((pt1 - pt0).normalized, (pt2 - pt0).normalized).normalized;
            var d = n * -1;
            var distSigned = d.x * pt0.x + d.y * pt0.y + d.z * pt0.z;

            float dist0 = n.x * objectSpacePos.x + n.y * objectSpacePos.y + n.z * objectSpacePos.z + distSigned;
            float dist1 = n.x * objectSpaceNewPos.x + n.y * objectSpaceNewPos.y + n.z * objectSpaceNewPos.z + distSigned;
            var normPoint = new Vector3();
            // A starting contact is written without any comparison, so a later touching triangle
            // replaces an earlier one, and it also replaces any swept contact found so far.
            if (Mathf.Abs(dist0) <= radius)
            {
                ClosestPointToTriangle(objectSpacePos, pt0, pt1, pt2, ref normPoint);
                if ((normPoint - objectSpacePos).sqrMagnitude <= radius * radius + radius * 0.1f) //gap covering
                {
                    normPoint = objectMatrix.inverse.MultiplyPoint3x4(normPoint);
                    // The normal is brought to world space with MultiplyVector on the
                    // local-to-world matrix and renormalised.
                    n = objectMatrix.inverse.MultiplyVector(n).normalized;

                    oM.hitInfo.hitPoint = normPoint;
                    oM.hitInfo.hitNormal = n;
                    oM.hitInfo.hitDistance = 0;
                    oM.hitInfo.barycentricCoordinate = Vector3.zero;
                    oM.hitInfo.textureCoordinates = Vector2.zero;
                    oM.hitInfo.triangleIndex = index / 3;
                    oM.hitInfo.hitObjectType = objectType;
                    oM.hitInfo.drcmObject = this;
                    ToProcess = true;
                }
            }
            if (dist0 > radius && dist1 < radius)
            {
                // t lies strictly between 0 and 1 because dist0 > radius > dist1. The itDist below
                // scales t by the world length of the move, so it is in world units, unlike
                // SphereCast. Being positive, it can never replace a starting contact's
                // hitDistance of 0.
                var t = (dist0 - radius) / (dist0 - dist1);
                var tempSpherePos = (1.0f - t) * objectSpacePos + t * objectSpaceNewPos;
                ClosestPointToTriangle(tempSpherePos, pt0, pt1, pt2, ref normPoint);
                if ((normPoint - tempSpherePos).sqrMagnitude <= radius * radius + radius * 0.1f) //gap covering
                {
                    normPoint = objectMatrix.inverse.MultiplyPoint3x4(normPoint);
                    n = objectMatrix.inverse.MultiplyVector(n).normalized;

                    // This compares the travel distance to contact against the stored hitDistance.
                    // oM was reset in PreProcessSCMT, which starts hitDistance at float.MaxValue.
                    var itDist = t * Vector3.Distance(oldPosition, curPosition);
                    if (itDist < oM.hitInfo.hitDistance)
                    {
                        oM.hitInfo.hitPoint = normPoint;
                        oM.hitInfo.hitNormal = n;
                        oM.hitInfo.hitDistance = itDist;
                        oM.hitInfo.barycentricCoordinate = Vector3.zero;
                        oM.hitInfo.textureCoordinates = Vector2.zero;
                        oM.hitInfo.triangleIndex = index / 3;
                        oM.hitInfo.hitObjectType = objectType;
                        oM.hitInfo.drcmObject = this;
                        ToProcess = true;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Same completion step as PostProcessRCMT, applied to the sphere-cast record.
    /// </summary>
    public sealed override bool PostProcessSCMT(ref DRCHitInfo hitInfo)
    {
        if (!ToProcess)
            return false;

        oM.hitInfo.hitObject = rootTransform.gameObject;
        oM.hitInfo.hitObjectRenderer = renderComponent as MeshRenderer;
        oM.hitInfo.shapeTransform = rootTransform;
        oM.hitInfo.drcTag = DRCS.GetTag(TrianglesTags[oM.hitInfo.triangleIndex]);
        hitInfo = oM.hitInfo;
        return true;
        
    }

    /// <summary>
    /// Adds this object to overlappedObjects when the sphere reaches its world bounds and, if
    /// testTriangleMesh is set, at least one triangle. The object is added at most once per call.
    /// </summary>
    public sealed override void OverlapSphere(Vector3 sphereCenter, float sphereRadius, ref List<DRCM> overlappedObjects, bool includeExcludedObjects, bool testTriangleMesh)
    {
        if (!IsActiveAndEnabled)
            return;
        if (!includeExcludedObjects && excludeFromSystem)
            return;

        float rSq = sphereRadius * sphereRadius;
        Vector3 c = renderComponent.bounds.min;
        Vector3 d = renderComponent.bounds.max;

        // Clamping the centre into the box gives the box's nearest point. Example: bounds (0,0,0)
        // to (2,2,2) and centre (3,1,1) give p = (2,1,1) and distSq 1, so a radius of 1 still
        // overlaps.
        Vector3 p = Vector3.Min(Vector3.Max(sphereCenter, c), d);
        float distSq = (p - sphereCenter).sqrMagnitude;

        if (distSq <= rSq)
        {
            if (testTriangleMesh)
            {
                Vector3 a, b, cc;
                p = new Vector3();
                // Triangle corners are moved to world space one by one through the transform. Tag
                // values are not checked here, so triangles that the casts skip still count.
                for (int index = 0; index < triangles.Length; index += 3)
                {
                    a = renderComponent.transform.TransformPoint(vertices[triangles[index]]);
                    b = renderComponent.transform.TransformPoint(vertices[triangles[index + 1]]);
                    cc = renderComponent.transform.TransformPoint(vertices[triangles[index + 2]]);
                    ClosestPointToTriangle(sphereCenter,a,b,cc,ref p);
                    if ((p-sphereCenter).sqrMagnitude <= rSq)
                    {
                        overlappedObjects.Add(this);
                        break;
                    }
                    
                    
                }

            }
            else overlappedObjects.Add(this);
        }




    }

    /// <summary>
    /// Tests the caller's box against the renderer's world bounds, treated as an axis-aligned OBB,
    /// then optionally against the triangles. This object is added at most once.
    /// </summary>
    public sealed override void OverlapBox(ref OBB obb, Quaternion boxOrientation, ref List<DRCM> overlappedObjects, bool includeExcludedObjects,bool testTriangleMesh)
    {
        if (!IsActiveAndEnabled)
            return;
        if (!includeExcludedObjects && excludeFromSystem)
            return;
        OBB oriented = new OBB(renderComponent.bounds.center, Vector3.right, Vector3.up, Vector3.forward,renderComponent.bounds.extents);

        if (OverlapOBBOBB(ref obb,ref oriented))
        {
            if (testTriangleMesh)
            {
                // TRS with scale obb.e·2 maps a unit cube centred at the origin onto the query
                // box, so its inverse times localToWorld takes mesh-local vertices into that
                // cube's space. The rotation comes from boxOrientation, the centre and extents
                // from obb. Example: extents (2,1,1) give scale (4,2,2), and a world corner at the
                // centre plus the rotated (2,1,1) maps to (0.5, 0.5, 0.5).
                var toLocalMat = Matrix4x4.TRS(obb.c,boxOrientation,obb.e*2);
                toLocalMat = toLocalMat.inverse * renderComponent.localToWorldMatrix;
                Vector3 a, b, cc;
                // Size one means extents of 0.5, matching the cube that the matrix maps the query
                // box onto.
                Bounds box = new Bounds(Vector3.zero,Vector3.one);
                for (int index = 0; index < triangles.Length; index += 3)
                {
                    a = toLocalMat.MultiplyPoint3x4(vertices[triangles[index]]);
                    b = toLocalMat.MultiplyPoint3x4(vertices[triangles[index + 1]]);
                    cc = toLocalMat.MultiplyPoint3x4(vertices[triangles[index + 2]]);
                    if (AABBIntersectTriangle(box, a,b,cc))
                    {
                        overlappedObjects.Add(this);
                        break;
                    }

                }

            }
            else overlappedObjects.Add(this);
        }
        

    }

    /// <summary>
    /// Builds a standalone triangle list from every triangle whose tag equals tagID. Each selected
    /// triangle gets three fresh vertices, so shared corners are duplicated and the new indices
    /// simply count up from 0.
    /// </summary>
    public override void GetTrianglesFromTag(int tagID, out Vector3[] _vertices, out int[] _triangles, out Vector2[] _uvs, out Vector3[] _normals)
    {
        int i = 0;
        var temp = new List<int>();
        // Reads the trianglesTags field in order, so i is the triangle number; with no match,
        // every output array comes back empty.
        foreach (var tag in trianglesTags)
        {
            if (tag == tagID)
                temp.Add(i);
            i++;
        }

        var ver = new List<Vector3>();
        var norm = new List<Vector3>();
        var tri = new List<int>();
        var uv = new List<Vector2>();

        // Normals are read from the same mesh used for vertices, so the index sets line up.
        var normal = useLODMesh ? LODMesh.normals : renderComponent.GetComponent<MeshFilter>().sharedMesh.normals;

        for (int t = 0; t < temp.Count; t++)
        {
            // Example: if triangles 2 and 5 match, then for t = 1 triangle 5 reads index entries
            // 15 to 17 and becomes new indices 3, 4 and 5.
            int i1 = temp[t] * 3;
            int i2 = temp[t] * 3 + 1;
            int i3 = temp[t] * 3 + 2;
            tri.Add(t * 3);
            tri.Add(t * 3 + 1);
            tri.Add(t * 3 + 2);

            ver.Add(vertices[triangles[i1]]);
            ver.Add(vertices[triangles[i2]]);
            ver.Add(vertices[triangles[i3]]);

            norm.Add(normal[triangles[i1]]);
            norm.Add(normal[triangles[i2]]);
            norm.Add(normal[triangles[i3]]);

            // When bHasUVs is false, _uvs comes back empty rather than holding one entry per
            // vertex.
            if (bHasUVs)
            {
                uv.Add(uvs[triangles[i1]]);
                uv.Add(uvs[triangles[i2]]);
                uv.Add(uvs[triangles[i3]]);
            }

        }
        _vertices = ver.ToArray();
        _triangles = tri.ToArray();
        _uvs = uv.ToArray();
        _normals = norm.ToArray();
    }

    /// <summary>
    /// Returns damageModifier whatever hitType is passed.
    /// </summary>
    public sealed override float GetHitMod(HitBoxType hitType)
    {
        return damageModifier;
    }

    /// <summary>
    /// Returns bonusGold whatever hitType is passed.
    /// </summary>
    public sealed override int GetBonusGold(HitBoxType hitType)
    {
        return bonusGold;
    }

    /// <summary>
    /// Sets the values that GetHitMod and GetBonusGold return.
    /// </summary>
    public void Init(float damage, int gold)
    {
        damageModifier = damage;
        bonusGold = gold;
    }
}
