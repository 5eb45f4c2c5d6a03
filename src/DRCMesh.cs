/*
 * Runs ray casts, sphere casts and sphere or box overlap tests against the triangles of a skinned
 * mesh, using vertex positions re-baked from the SkinnedMeshRenderer before each test. Initialize
 * stores the renderer, the root transform and an optional LOD mesh, and reads the vertex,
 * triangle, UV, bone-weight and bind-pose arrays; Start creates the bake target and adds the
 * object to DRCS once it is initialized. Each cast first rejects by the renderer's world bounds
 * and then calls TransformVertices to refresh verticesTr. Depending on transformThe, it then
 * either moves the baked vertices into world space or moves the query into mesh space. The RCMT
 * and SCMT methods split a cast into pre-process, triangle-loop and post-process stages that share
 * data through the fields of oM and through ToProcess, and they must be called in that order.
 * Other methods skin vertices by hand from bone weights to find a bone or surface point, extract
 * triangles by tag, and return per-hitbox damage and gold values.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class DRCMesh : DRCM
{
    /// <summary>
    /// Set in Initialization only when renderComponent is a SkinnedMeshRenderer with a sharedMesh;
    /// every bake, and the bounds tests of most casts, go through it.
    /// </summary>
    private SkinnedMeshRenderer skinRenderer;
    /// <summary>
    /// Unskinned vertex positions of the mesh in use (LOD mesh or sharedMesh). GetClosestBone and
    /// GetPointOnSkinnedMesh skin these by hand, and no bake ever replaces them.
    /// </summary>
    private Vector3[] vertices;
    /// <summary>
    /// Vertex positions that every triangle test reads. After Initialization it refers to the same
    /// array as vertices; each TransformVertices call replaces it with the bake output, which in
    /// mesh mode is then moved into world space in place.
    /// </summary>
    private Vector3[] verticesTr;
    /// <summary>
    /// Indices in groups of three: triangle k uses entries 3k to 3k+2, and TrianglesTags holds one
    /// entry per group, so index / 3 looks up a triangle's tag.
    /// </summary>
    private int[] triangles;
    /// <summary>
    /// One UV per vertex; GetTrianglesFromTag reads it only when bHasUVs confirms that its length
    /// matches vertices.
    /// </summary>
    private Vector2[] uvs;
    /// <summary>
    /// Left null when the renderer has no bones, which makes CanStickObjectToMesh, GetClosestBone
    /// and GetPointOnSkinnedMesh return false.
    /// </summary>
    private Transform[] bones;
    /// <summary>
    /// Per-vertex weights, indexed like vertices; each one names up to four bone indices into
    /// bones.
    /// </summary>
    private BoneWeight[] boneWeights;
    /// <summary>
    /// One bind pose per bone, indexed like bones; each maps a bind-space vertex into that bone's
    /// local space before the bone's localToWorldMatrix is applied.
    /// </summary>
    private Matrix4x4[] bindposes;
    /// <summary>
    /// Created in Start with HideAndDontSave, so it is neither shown nor saved. BakeMesh writes
    /// into it on every TransformVertices call, so Start must have run before any cast.
    /// </summary>
    private Mesh bakedMesh;
    /// <summary>
    /// Holds the renderer's own sharedMesh while the LOD mesh is swapped in for baking, so that it
    /// can be put back right afterwards.
    /// </summary>
    private Mesh origMesh;
    /// <summary>
    /// Matrix that TransformVertices applies to the baked vertices in mesh mode; it is rebuilt on
    /// every call.
    /// </summary>
    private Matrix4x4 transfomMatrix = default(Matrix4x4);

    /// <summary>
    /// Besides the baking note in the tooltip, this flag picks the matrix for every transform path.
    /// When set, the paths use localToWorldMatrix, which carries the renderer's scale; when clear,
    /// they use a position-and-rotation TRS with unit scale. OverlapSphere uses lossyScale in its
    /// place.
    /// </summary>
    [Tooltip("Temporary variable which should be enabled in case a skinned object uses blend shapes. This tells the script to transform the object a bit differently. So enable this option if your skinned object uses blend shaped. There seems to be a bug within Unity, where Skinned meshes which are using BlendShapes are not properly baked. In future update, when the bug gets fixed, the variable should be removed.")]
    public bool usesBlendShapes;

    /// <summary>
    /// Non-skinned renderers are ignored and leave the object uninitialized. trianglesTags is first
    /// filled with one zero per sharedMesh triangle, because Initialization refuses to finish when
    /// the tag count differs from the triangle count. Example: 1200 indices give 400 tags.
    /// </summary>
    public void Initialize(Renderer renderComponent, Transform rootTransform)
    {
        if (!(renderComponent as SkinnedMeshRenderer))
        {
            return;
        }
        // Every triangle starts with tag 0, so none is skipped by the tag-1 checks in the casts
        // until tags are assigned elsewhere.
        trianglesTags = new List<int>(new int[(renderComponent as SkinnedMeshRenderer).sharedMesh.triangles.Length / 3]);

        if (renderComponent as SkinnedMeshRenderer)
        {
            this.renderComponent = renderComponent;
        }
        this.rootTransform = rootTransform;
        Initialization();
    }

    /// <summary>
    /// Works like the overload above, but sizes the tags from LODMesh and sets useLODMesh, so
    /// Initialization reads its arrays from LODMesh and TransformVertices bakes it in place of the
    /// renderer's sharedMesh.
    /// </summary>
    public void Initialize(Renderer renderComponent, Transform rootTransform, Mesh LODMesh)
    {
        if (!(renderComponent as SkinnedMeshRenderer))
        {
            return;
        }
        // The tag count must match the LOD mesh here, not the renderer's sharedMesh, since the
        // triangle loops walk the LOD triangles.
        trianglesTags = new List<int>(new int[LODMesh.triangles.Length / 3]);

        if (renderComponent as SkinnedMeshRenderer)
        {
            this.renderComponent = renderComponent;
        }
        this.rootTransform = rootTransform;
        this.LODMesh = LODMesh;
        useLODMesh = true;
        Initialization();
    }

    /// <summary>
    /// Each early return leaves initialized false, which lets Start call this once more. Only after
    /// every check passes are bone weights, bind poses and objectType set and the object marked
    /// ready.
    /// </summary>
    private void Initialization()
    {
        if (renderComponent == null)
        {
            return;
        }

        if ((renderComponent as SkinnedMeshRenderer))
        {
            skinRenderer = (renderComponent as SkinnedMeshRenderer);
            if (!skinRenderer.sharedMesh)
            {
                return;
            }
        }
        else
        {
            return;
        }

        // bones stays null for a renderer without bones; the bone-based methods check for exactly
        // that.
        if (skinRenderer.bones.Length > 0)
        {
            bones = skinRenderer.bones;
        }

        if (renderComponent == null || rootTransform == null)
        {
            return;
        }

        Mesh mesh;
        // A LOD mesh that is missing or has no bind poses stops initialization here, because the
        // bone methods index bindposes by bone index.
        if (useLODMesh)
        {
            if (LODMesh == null)
            {
                return;
            }
            if (LODMesh.bindposes.Length == 0)
            {
                return;
            }
            mesh = LODMesh;
        }
        else
        {
            mesh = skinRenderer.sharedMesh;
        }

        vertices = mesh.vertices;
        triangles = mesh.triangles;
        // Array assignment shares the reference, so until the first bake verticesTr and vertices
        // are the same array.
        verticesTr = vertices;
        uvs = mesh.uv;

        // UVs count as present only when there is exactly one per vertex; a mesh without UVs gives
        // an empty array and false here.
        if (uvs.Length == vertices.Length)
        {
            bHasUVs = true;
        }
        else
        {
            bHasUVs = false;
        }

        // Keeps the invariant that TrianglesTags has exactly one entry per triangle, which every
        // loop below relies on when it indexes tags by triangle number.
        if (TrianglesTags.Count != triangles.Length / 3)
        {
            return; 
        }
        // Bone weights and bind poses come from the same mesh as the vertices, so their indices
        // line up with vertices and bones.
        boneWeights = mesh.boneWeights;
        bindposes = mesh.bindposes;
        objectType = ObjectType.SkinnedMesh;

        // A new ObjectMemory is assigned here, and again at the start of each non-threaded cast
        // and each pre-process step.
        oM = new ObjectMemory();

        initialized = true;
    }

    /// <summary>
    /// Creates the bake target first, since TransformVertices bakes into it. An object that was not
    /// initialized through Initialize gets one more attempt here with whatever renderComponent and
    /// rootTransform were set beforehand; only initialized objects are added to DRCS.
    /// </summary>
    private void Start()
    {
        bakedMesh = new Mesh();
        bakedMesh.hideFlags = HideFlags.HideAndDontSave;

        if (!initialized)
        {
            Initialization();
        }
        if (initialized)
        {
            DRCS.Add(this);
        }
    }

    /// <summary>
    /// Refreshes verticesTr from the renderer's current pose. With a LOD mesh, the renderer's
    /// sharedMesh is swapped to LODMesh just long enough to bake and is then restored, so the
    /// renderer ends the call with its own mesh. In mesh mode the baked positions are moved to
    /// world space; in ray mode they stay in the bake's space and each query is moved instead.
    /// </summary>
    private void TransformVertices()
    {
        if (useLODMesh)
        {
            origMesh = skinRenderer.sharedMesh;
            skinRenderer.sharedMesh = LODMesh;
            skinRenderer.BakeMesh(bakedMesh);
            verticesTr = bakedMesh.vertices;
            skinRenderer.sharedMesh = origMesh;
        }
        else
        {
            skinRenderer.BakeMesh(bakedMesh);
            verticesTr = bakedMesh.vertices;
        }

        // Only mesh mode changes the baked positions; in ray mode the casts build the same matrix
        // themselves and apply its inverse to the query.
        if (transformThe == WhatToTransform.mesh)
        {
            if (usesBlendShapes)
            {
                transfomMatrix = renderComponent.localToWorldMatrix;
            }
            else
            {
                transfomMatrix = Matrix4x4.TRS(renderComponent.transform.position, renderComponent.transform.rotation, Vector3.one);
            }

            // The loop works in place on the array returned by bakedMesh.vertices, which is a
            // fresh copy for each bake, so vertices itself is never changed.
            for (int i = 0; i < verticesTr.Length; i++)
            {
                verticesTr[i] = transfomMatrix.MultiplyPoint3x4(verticesTr[i]);
            }
        }

        // Callers set bTransformed before they bake in transform-once mode. When the object is
        // active, this starts the coroutine named ResetTransform. When it is inactive, a coroutine
        // cannot be started, so the flag is cleared right away and the next cast bakes again.
        if (bTransformed)
        {
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine("ResetTransform");
            }
            else
            {
                bTransformed = false;
            }
        }
    }

    /// <summary>
    /// Tests the bounds only. P0 is the ray origin and P1 its direction, the meaning every cast
    /// here gives them. The ray has no length limit.
    /// </summary>
    public bool AABBTest(DRCRay _ray)
    {
        Ray ray = new Ray(_ray.P0, _ray.P1);
        return skinRenderer.bounds.IntersectRay(ray);
    }

    /// <summary>
    /// Collects the nearest hit per tag value into hitInfos, which may already hold hits from other
    /// objects. For a tag already present, the entry is replaced only by a closer hit, and an
    /// existing DRCS.HEAD_TAG entry is never replaced. distance limits only the bounds test.
    /// Returns true when hitInfos holds any entry at all, including entries from before this call.
    /// </summary>
    public sealed override bool RayCastMultiHit(DRCRay _ray, float distance, ref Dictionary<int, DRCHitInfo> hitInfos)
    {
        if (!excludeFromSystem)
        {
            oM = new ObjectMemory();
            // Bounds rejection: a miss of the renderer's world bounds, or an entry point farther
            // than distance along the ray, ends the cast before any bake.
            if (TestAABB)
            {
                oM.aabbDist = float.MaxValue;
                oM.unityRay.origin = _ray.P0;
                oM.unityRay.direction = _ray.P1;

                if (!skinRenderer.bounds.IntersectRay(oM.unityRay, out oM.aabbDist))
                {
                    return false;
                }

                if (oM.aabbDist > distance)
                {
                    return false;
                }
            }

            // In transform-once mode the mesh is baked only while bTransformed is false; otherwise
            // every cast re-bakes, so hits follow the current animation pose.
            if (bTransformOnce)
            {
                if (!this.bTransformed)
                {
                    this.bTransformed = true;
                    TransformVertices();
                }
            }
            else
            {
                TransformVertices();
            }

            _ray.CopyTo(oM.ray);

            // Each accepted triangle below gets its own new DRCHitInfo, so the entries stored in
            // hitInfos are separate objects.
            oM.multiHitInfo = oM.hitInfo;
            oM.multiHitInfo.Clear();

            oM.tempHit.Clear();

            // In ray mode the vertices stay in baked space. The origin is mapped with the inverse
            // object matrix and the direction with its linear part, then renormalized, so that r
            // below remains a length along a unit direction.
            if (transformThe == WhatToTransform.ray)
            {
                if (usesBlendShapes)
                {
                    oM.objectMatrix = skinRenderer.localToWorldMatrix;
                }
                else
                {
                    oM.objectMatrix = Matrix4x4.TRS(renderComponent.transform.position, renderComponent.transform.rotation, Vector3.one);
                }

                oM.ray.P0 = oM.objectMatrix.inverse.MultiplyPoint3x4(oM.ray.P0);
                oM.ray.P1 = oM.objectMatrix.inverse.MultiplyVector(oM.ray.P1).normalized;
            }

            // nextTrIndex counts triangles in step with triangleIndex / 3; triangles tagged 1 are
            // skipped before any math is done.
            oM.nextTrIndex = 0;
            for (int triangleIndex = 0; triangleIndex < triangles.Length; triangleIndex += 3)
            {
                if (TrianglesTags[oM.nextTrIndex] == 1)
                {
                    oM.nextTrIndex++;
                    continue;
                }
                oM.nextTrIndex++;

                oM.pt0 = verticesTr[triangles[triangleIndex]];
                oM.pt1 = verticesTr[triangles[triangleIndex + 1]];
                oM.pt2 = verticesTr[triangles[triangleIndex + 2]];

                // The three edges here run from the ray origin to each vertex, not between the
                // vertices.
                oM.rOx = oM.ray.P0.x;
                oM.rOy = oM.ray.P0.y;
                oM.rOz = oM.ray.P0.z;

                oM.edge0x = oM.pt0.x - oM.rOx;
                oM.edge0y = oM.pt0.y - oM.rOy;
                oM.edge0z = oM.pt0.z - oM.rOz;

                oM.edge1x = oM.pt1.x - oM.rOx;
                oM.edge1y = oM.pt1.y - oM.rOy;
                oM.edge1z = oM.pt1.z - oM.rOz;

                oM.edge2x = oM.pt2.x - oM.rOx;
                oM.edge2y = oM.pt2.y - oM.rOy;
                oM.edge2z = oM.pt2.z - oM.rOz;

                // Each group of three is the cross product of two consecutive origin-to-vertex
                // edges; its dot product with the direction, below, is a signed volume that tells
                // which side of that triangle edge the ray line passes.
                oM.cross11 = oM.edge0y * oM.edge1z - oM.edge0z * oM.edge1y;
                oM.cross12 = oM.edge0z * oM.edge1x - oM.edge0x * oM.edge1z;
                oM.cross13 = oM.edge0x * oM.edge1y - oM.edge0y * oM.edge1x;

                oM.cross21 = oM.edge1y * oM.edge2z - oM.edge1z * oM.edge2y;
                oM.cross22 = oM.edge1z * oM.edge2x - oM.edge1x * oM.edge2z;
                oM.cross23 = oM.edge1x * oM.edge2y - oM.edge1y * oM.edge2x;

                oM.cross31 = oM.edge2y * oM.edge0z - oM.edge2z * oM.edge0y;
                oM.cross32 = oM.edge2z * oM.edge0x - oM.edge2x * oM.edge0z;
                oM.cross33 = oM.edge2x * oM.edge0y - oM.edge2y * oM.edge0x;
                
                oM.rayDx = oM.ray.P1.x;
                oM.rayDy = oM.ray.P1.y;
                oM.rayDz = oM.ray.P1.z;

                // All three values at or below zero mean the ray line passes inside the triangle
                // with this vertex order; the opposite facing gives positive values and is
                // rejected. Example: origin (0.2,0.2,0), direction (0,0,1) and vertices (0,0,1),
                // (0,1,1), (1,0,1) give -0.2, -0.6 and -0.2, so the triangle is accepted.
                oM.angle1 = oM.rayDx * oM.cross11 + oM.rayDy * oM.cross12 + oM.rayDz * oM.cross13;
                oM.angle2 = oM.rayDx * oM.cross21 + oM.rayDy * oM.cross22 + oM.rayDz * oM.cross23;
                oM.angle3 = oM.rayDx * oM.cross31 + oM.rayDy * oM.cross32 + oM.rayDz * oM.cross33;

                if (oM.angle1 <= 0 && oM.angle2 <= 0 && oM.angle3 <= 0)
                {
                    // n is the unit normal from the vertex order, and a = -n·(origin - pt0) is
                    // negative when the origin lies on the side n points to. In the example n =
                    // (0,0,-1) and a = -1, so the test passes.
                    oM.n = Vector3.Cross((oM.pt1 - oM.pt0).normalized, (oM.pt2 - oM.pt0).normalized).normalized;
                    oM.w0 = oM.ray.P0 - oM.pt0;
                    oM.a = -Vector3.Dot(oM.n, oM.w0);

                    if (oM.a < 0)
                    {
                        oM.multiHitInfo = new DRCHitInfo();

                        // Whether this tag already has an entry decides if the new hit must
                        // compete with it or is added fresh.
                        if (hitInfos.TryGetValue(TrianglesTags[triangleIndex / 3], out oM.tempHit))
                        {
                            // An existing head-tag entry is kept however close the new hit is.
                            if (TrianglesTags[triangleIndex / 3] == DRCS.HEAD_TAG)
                            {
                                continue;
                            }

                            // b = n·direction, and r = a / b is the distance along the unit
                            // direction to the plane. In the example b = -1 and r = 1, which gives
                            // I = (0.2,0.2,1).
                            oM.b = Vector3.Dot(oM.n, oM.ray.P1);

                            oM.r = oM.a / oM.b;
                            oM.I = oM.ray.P0 + oM.ray.P1 * oM.r;

                            oM.hitDistance = (oM.I - oM.ray.P0).magnitude;

                            // In ray mode the point is mapped back to world space and the distance
                            // is measured there, since a scaled object matrix makes mesh-space
                            // lengths differ; the normal goes through the inverse transpose.
                            if (transformThe == WhatToTransform.ray)
                            {
                                oM.I = oM.objectMatrix.MultiplyPoint3x4(oM.I);
                                oM.hitDistance = (oM.I - oM.objectMatrix.MultiplyPoint3x4(oM.ray.P0)).magnitude;

                                oM.n = oM.objectMatrix.transpose.inverse.MultiplyPoint3x4(oM.n).normalized;
                            }

                            // Of two hits with the same tag, only the closer one is kept.
                            if (oM.hitDistance < oM.tempHit.hitDistance)
                            {
                                oM.multiHitInfo.hitObject = rootTransform.gameObject;
                                oM.multiHitInfo.shapeTransform = rootTransform;
                                oM.multiHitInfo.hitPoint = oM.I;
                                oM.multiHitInfo.hitNormal = oM.n;
                                oM.multiHitInfo.hitDistance = oM.hitDistance;
                                oM.multiHitInfo.triangleIndex = triangleIndex / 3;
                                oM.multiHitInfo.drcTag = DRCS.GetTag(TrianglesTags[triangleIndex / 3]);
                                oM.multiHitInfo.hitObjectType = objectType;
                                oM.multiHitInfo.drcmObject = this;

                                hitInfos[TrianglesTags[triangleIndex / 3]] = oM.multiHitInfo;
                            }
                        }
                        else
                        {
                            // Same plane intersection as the branch above; a tag that is not yet
                            // in hitInfos is added without any distance comparison.
                            oM.b = Vector3.Dot(oM.n, oM.ray.P1);

                            oM.r = oM.a / oM.b;
                            oM.I = oM.ray.P0 + oM.ray.P1 * oM.r;

                            oM.hitDistance = (oM.I - oM.ray.P0).magnitude;

                            if (transformThe == WhatToTransform.ray)
                            {
                                oM.I = oM.objectMatrix.MultiplyPoint3x4(oM.I);
                                oM.hitDistance = (oM.I - oM.objectMatrix.MultiplyPoint3x4(oM.ray.P0)).magnitude;

                                oM.n = oM.objectMatrix.transpose.inverse.MultiplyPoint3x4(oM.n).normalized;
                            }

                            oM.multiHitInfo.hitObject = rootTransform.gameObject;
                            oM.multiHitInfo.shapeTransform = rootTransform;
                            oM.multiHitInfo.hitPoint = oM.I;
                            oM.multiHitInfo.hitNormal = oM.n;
                            oM.multiHitInfo.hitDistance = oM.hitDistance;
                            oM.multiHitInfo.triangleIndex = triangleIndex / 3;
                            oM.multiHitInfo.drcTag = DRCS.GetTag(TrianglesTags[triangleIndex / 3]);
                            oM.multiHitInfo.hitObjectType = objectType;
                            oM.multiHitInfo.drcmObject = this;

                            hitInfos.Add(TrianglesTags[triangleIndex / 3], oM.multiHitInfo);
                        }
                    }
                }
            }
            return hitInfos.Count > 0;
        }
        return false;
    }

    /// <summary>
    /// Single nearest-hit version of the multi-hit cast. It writes into hitInfo only when a
    /// triangle is closer than the hitDistance that hitInfo holds after Clear, and returns true
    /// when that distance ends below float.MaxValue. Apart from skipping tag 1, tags are not used
    /// for filtering, and distance limits only the bounds test.
    /// </summary>
    public sealed override bool RayCast(DRCRay _ray, float distance, ref DRCHitInfo hitInfo)
    {
        if (!excludeFromSystem)
        {
            oM = new ObjectMemory();
            if (TestAABB)
            {
                oM.aabbDist = float.MaxValue;
                oM.unityRay.origin = _ray.P0;
                oM.unityRay.direction = _ray.P1;

                if (!skinRenderer.bounds.IntersectRay(oM.unityRay, out oM.aabbDist))
                {
                    return false;
                }

                if (oM.aabbDist > distance)
                {
                    return false;
                }
            }

            if (bTransformOnce)
            {
                if (!this.bTransformed)
                {
                    this.bTransformed = true;
                    TransformVertices();
                }
            }
            else
            {
                TransformVertices();
            }

            _ray.CopyTo(oM.ray);

            hitInfo = oM.hitInfo;
            hitInfo.Clear();

            if (transformThe == WhatToTransform.ray)
            {
                if (usesBlendShapes)
                {
                    oM.objectMatrix = skinRenderer.localToWorldMatrix;
                }
                else
                {
                    oM.objectMatrix = Matrix4x4.TRS(renderComponent.transform.position, renderComponent.transform.rotation, Vector3.one);
                }

                oM.ray.P0 = oM.objectMatrix.inverse.MultiplyPoint3x4(oM.ray.P0);
                oM.ray.P1 = oM.objectMatrix.inverse.MultiplyVector(oM.ray.P1).normalized;
            }

            oM.nextTrIndex = 0;
            for (int triangleIndex = 0; triangleIndex < triangles.Length; triangleIndex += 3)
            {
                if (TrianglesTags[oM.nextTrIndex] == 1)
                {
                    oM.nextTrIndex++;
                    continue;
                }
                oM.nextTrIndex++;

                oM.pt0 = verticesTr[triangles[triangleIndex]];
                oM.pt1 = verticesTr[triangles[triangleIndex + 1]];
                oM.pt2 = verticesTr[triangles[triangleIndex + 2]];

                oM.rOx = oM.ray.P0.x;
                oM.rOy = oM.ray.P0.y;
                oM.rOz = oM.ray.P0.z;

                oM.edge0x = oM.pt0.x - oM.rOx;
                oM.edge0y = oM.pt0.y - oM.rOy;
                oM.edge0z = oM.pt0.z - oM.rOz;

                oM.edge1x = oM.pt1.x - oM.rOx;
                oM.edge1y = oM.pt1.y - oM.rOy;
                oM.edge1z = oM.pt1.z - oM.rOz;

                oM.edge2x = oM.pt2.x - oM.rOx;
                oM.edge2y = oM.pt2.y - oM.rOy;
                oM.edge2z = oM.pt2.z - oM.rOz;

                oM.cross11 = oM.edge0y * oM.edge1z - oM.edge0z * oM.edge1y;
                oM.cross12 = oM.edge0z * oM.edge1x - oM.edge0x * oM.edge1z;
                oM.cross13 = oM.edge0x * oM.edge1y - oM.edge0y * oM.edge1x;

                oM.cross21 = oM.edge1y * oM.edge2z - oM.edge1z * oM.edge2y;
                oM.cross22 = oM.edge1z * oM.edge2x - oM.edge1x * oM.edge2z;
                oM.cross23 = oM.edge1x * oM.edge2y - oM.edge1y * oM.edge2x;

                oM.cross31 = oM.edge2y * oM.edge0z - oM.edge2z * oM.edge0y;
                oM.cross32 = oM.edge2z * oM.edge0x - oM.edge2x * oM.edge0z;
                oM.cross33 = oM.edge2x * oM.edge0y - oM.edge2y * oM.edge0x;
                
                oM.rayDx = oM.ray.P1.x;
                oM.rayDy = oM.ray.P1.y;
                oM.rayDz = oM.ray.P1.z;

                oM.angle1 = oM.rayDx * oM.cross11 + oM.rayDy * oM.cross12 + oM.rayDz * oM.cross13;
                oM.angle2 = oM.rayDx * oM.cross21 + oM.rayDy * oM.cross22 + oM.rayDz * oM.cross23;
                oM.angle3 = oM.rayDx * oM.cross31 + oM.rayDy * oM.cross32 + oM.rayDz * oM.cross33;

                if (oM.angle1 <= 0 && oM.angle2 <= 0 && oM.angle3 <= 0)
                {
                    oM.n = Vector3.Cross((oM.pt1 - oM.pt0).normalized, (oM.pt2 - oM.pt0).normalized).normalized;
                    oM.w0 = oM.ray.P0 - oM.pt0;
                    oM.a = -Vector3.Dot(oM.n, oM.w0);
                    oM.b = Vector3.Dot(oM.n, oM.ray.P1);

                    oM.r = oM.a / oM.b;

                    oM.I = oM.ray.P0 + oM.ray.P1 * oM.r;

                    if (oM.a < 0)
                    {
                        oM.hitDistance = (oM.I - oM.ray.P0).magnitude;

                        if (transformThe == WhatToTransform.ray)
                        {
                            oM.I = oM.objectMatrix.MultiplyPoint3x4(oM.I);
                            oM.hitDistance = (oM.I - oM.objectMatrix.MultiplyPoint3x4(oM.ray.P0)).magnitude;

                            oM.n = oM.objectMatrix.transpose.inverse.MultiplyPoint3x4(oM.n).normalized;
                        }

                        // Keeps the nearest accepted triangle across the whole loop.
                        if (oM.hitDistance < hitInfo.hitDistance)
                        {
                            hitInfo.hitObject = rootTransform.gameObject;
                            hitInfo.shapeTransform = rootTransform;
                            hitInfo.hitPoint = oM.I;
                            hitInfo.hitNormal = oM.n;
                            hitInfo.hitDistance = oM.hitDistance;
                            hitInfo.triangleIndex = triangleIndex / 3;
                            hitInfo.drcTag = DRCS.GetTag(TrianglesTags[triangleIndex / 3]);
                            hitInfo.hitObjectType = objectType;
                            hitInfo.drcmObject = this;
                        }
                    }
                }
            }
            if (hitInfo.hitDistance < float.MaxValue)
            {
                return true;
            }
            return false;
        }
        return false;
    }

    #region Real Time Multi Threading Memory Efficient task
    /// <summary>
    /// First of three stages that must run in order: pre-process, RayCastRCMT, then
    /// PostProcessRCMT. This stage does the bounds test, the bake and the ray conversion, and
    /// leaves the converted ray in oM for the next stage. ToProcess ends true only when all of
    /// these steps ran.
    /// </summary>
    public sealed override void PreProcessRCMT(DRCRay _ray, float distance)
    {
        ToProcess = false;
        // Inactive, disabled or excluded objects stop here with ToProcess false.
        if (excludeFromSystem || !IsActiveAndEnabled)
        {
            return;
        }

        oM = new ObjectMemory();
        if (TestAABB)
        {
            oM.aabbDist = float.MaxValue;
            oM.unityRay.origin = _ray.P0;
            oM.unityRay.direction = _ray.P1;

            if (!skinRenderer.bounds.IntersectRay(oM.unityRay, out oM.aabbDist))
            {
                return;
            }

            if (oM.aabbDist > distance)
            {
                return;
            }
        }

        if (bTransformOnce)
        {
            if (!this.bTransformed)
            {
                this.bTransformed = true;
                TransformVertices();
            }
        }
        else
        {
            TransformVertices();
        }

        _ray.CopyTo(oM.ray);

        // Same mesh-space conversion of the ray as in RayCast; RayCastRCMT reads the result from
        // oM.ray.
        if (transformThe == WhatToTransform.ray)
        {
            if (usesBlendShapes)
            {
                oM.objectMatrix = skinRenderer.localToWorldMatrix;
            }
            else
            {
                oM.objectMatrix = Matrix4x4.TRS(renderComponent.transform.position, renderComponent.transform.rotation, Vector3.one);
            }

            oM.ray.P0 = oM.objectMatrix.inverse.MultiplyPoint3x4(oM.ray.P0);
            oM.ray.P1 = oM.objectMatrix.inverse.MultiplyVector(oM.ray.P1).normalized;
        }
        ToProcess = true;
    }

    /// <summary>
    /// Second stage. It reads only the ray and arrays prepared earlier and writes the nearest hit
    /// into oM.hitInfo, without touching rootTransform or DRCS; those are filled in by
    /// PostProcessRCMT. ToProcess is reset and set true only when some triangle is hit.
    /// </summary>
    public sealed override void RayCastRCMT(DRCRay _ray, float distance)
    {
        ToProcess = false;
        oM.hitInfo.Clear();

        oM.nextTrIndex = 0;
        // Starting at float.MaxValue makes the first accepted triangle win the comparison below.
        oM.hitInfo.hitDistance = float.MaxValue;

        // The origin and direction components are read once here, not once per triangle as in
        // RayCast.
        oM.rayOx = oM.ray.P0.x;
        oM.rayOy = oM.ray.P0.y;
        oM.rayOz = oM.ray.P0.z;

        oM.rayDx = oM.ray.P1.x;
        oM.rayDy = oM.ray.P1.y;
        oM.rayDz = oM.ray.P1.z;

        for (int triangleIndex = 0; triangleIndex < triangles.Length; triangleIndex += 3)
        {
            if (TrianglesTags[oM.nextTrIndex] == 1)
            {
                oM.nextTrIndex++;
                continue;
            }
            oM.nextTrIndex++;

            oM.pt0 = verticesTr[triangles[triangleIndex]];
            oM.pt1 = verticesTr[triangles[triangleIndex + 1]];
            oM.pt2 = verticesTr[triangles[triangleIndex + 2]];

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

            if (oM.angle1 <= 0 && oM.angle2 <= 0 && oM.angle3 <= 0)
            {
                oM.n = Vector3.Cross((oM.pt1 - oM.pt0).normalized, (oM.pt2 - oM.pt0).normalized).normalized;
                oM.w0 = oM.ray.P0 - oM.pt0;
                oM.a = -Vector3.Dot(oM.n, oM.w0);
                oM.b = Vector3.Dot(oM.n, oM.ray.P1);

                oM.r = oM.a / oM.b;

                oM.I = oM.ray.P0 + oM.ray.P1 * oM.r;

                if (oM.a < 0)
                {
                    oM.hitDistance = (oM.I - oM.ray.P0).magnitude;

                    Vector3 barycentric;
                    // Barycentric coordinates are taken in the triangle's own space, before the
                    // hit point is mapped back to world space.
                    Barycentric(oM.pt0, oM.pt1, oM.pt2, oM.I, out barycentric);

                    if (transformThe == WhatToTransform.ray)
                    {
                        oM.I = oM.objectMatrix.MultiplyPoint3x4(oM.I);
                        oM.hitDistance = (oM.I - oM.objectMatrix.MultiplyPoint3x4(oM.ray.P0)).magnitude;

                        oM.n = oM.objectMatrix.transpose.inverse.MultiplyPoint3x4(oM.n).normalized;
                    }


                    // Keeps the nearest accepted triangle; barycentricCoordinate is stored with it
                    // for later use, for example by GetClosestBone.
                    if (oM.hitDistance < oM.hitInfo.hitDistance)
                    {
                        oM.hitInfo.hitPoint = oM.I;
                        oM.hitInfo.hitNormal = oM.n;
                        oM.hitInfo.hitDistance = oM.hitDistance;
                        oM.hitInfo.barycentricCoordinate = barycentric;
                        oM.hitInfo.triangleIndex = triangleIndex / 3;
                        oM.hitInfo.hitObjectType = objectType;
                        oM.hitInfo.drcmObject = this;

                        ToProcess = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Third stage: returns false unless RayCastRCMT found a hit. Otherwise it adds the game
    /// object, renderer, transform and tag, which the loop stage leaves unset, and hands the record
    /// to the caller.
    /// </summary>
    public sealed override bool PostProcessRCMT(ref DRCHitInfo hitInfo)
    {
        if (!ToProcess)
        {
            return false;
        }

        oM.hitInfo.hitObject = rootTransform.gameObject;
        oM.hitInfo.hitObjectRenderer = renderComponent as SkinnedMeshRenderer;
        oM.hitInfo.shapeTransform = rootTransform;
        oM.hitInfo.drcTag = DRCS.GetTag(TrianglesTags[oM.hitInfo.triangleIndex]);
        hitInfo = oM.hitInfo;
        return true;
    }
    #endregion

    /// <summary>
    /// Moves a sphere of the given radius from oldPosition to currentPosition and reports contact
    /// with the first triangle, in index order, that it touches at the start or reaches during the
    /// move.
    /// </summary>
    public override bool SphereCast(float radius, Vector3 oldPosition, Vector3 currentPosition, ref DRCHitInfo hitInfo)
    {
        if (excludeFromSystem || !IsActiveAndEnabled)
        {
            return false;
        }

        // The world bounds are grown by radius on each axis so that the sphere centre can be
        // tested as a ray; an entry point farther than the move length rejects. Example: extents
        // (1,1,1) with radius 0.5 become (1.5,1.5,1.5).
        if (TestAABB)
        {
            Bounds boundsAABB = skinRenderer.bounds;
            Vector3 size = boundsAABB.extents;
            size = size + Vector3.one * radius;
            boundsAABB.extents = size;

            float distance = float.MaxValue;
            if (!boundsAABB.IntersectRay(new Ray(oldPosition, (currentPosition - oldPosition).normalized), out distance))
            {
                return false;
            }
            if (distance > (currentPosition - oldPosition).magnitude)
            {
                return false;
            }
        }

        if (bTransformOnce)
        {
            if (!this.bTransformed)
            {
                this.bTransformed = true;
                TransformVertices();
            }
        }
        else
        {
            TransformVertices();
        }


        // ov and cv are the start and end centres in the space of verticesTr: mesh space in ray
        // mode, world space otherwise.
        Vector3 ov;
        Vector3 cv;
        Matrix4x4 matrix = new Matrix4x4();
        if (transformThe == WhatToTransform.ray)
        {
            if (usesBlendShapes)
            {
                matrix = skinRenderer.localToWorldMatrix;
            }
            else
            {
                matrix = Matrix4x4.TRS(renderComponent.transform.position, renderComponent.transform.rotation, Vector3.one);
            }

            ov = matrix.inverse.MultiplyPoint3x4(oldPosition);
            cv = matrix.inverse.MultiplyPoint3x4(currentPosition);
        }
        else
        {
            ov = oldPosition;
            cv = currentPosition;
        }

        // iTri counts triangles so that tag-1 triangles can be skipped, as in the ray casts.
        int iTri = 0;
        List<DRCHitInfo> list = new List<DRCHitInfo>();
        for (int i = 0; i < triangles.Length; i += 3)
        {
            if (TrianglesTags[iTri] == 1)
            {
                iTri++;
                continue;
            }

            iTri++;
            Vector3 p0 = verticesTr[triangles[i]];
            Vector3 p1 = verticesTr[triangles[i + 1]];
            Vector3 p2 = verticesTr[triangles[i + 2]];

            Vector3 S = p1 - p0;
            Vector3 T = p2 - p0;

            // N is the normalized cross product of two edges, and d2 = -N·p0 makes N·x + d2 the
            // signed distance of point x from the triangle's plane.
            Vector3 N = new Vector3(S.y * T.z - S.z * T.y, S.z * T.x - S.x * T.z, S.x * T.y - S.y * T.x).normalized;

            Vector3 N2 = N * -1;
            float d2 = N2.x * p0.x + N2.y * p0.y + N2.z * p0.z;


            float distPlane = N.x * ov.x + N.y * ov.y + N.z * ov.z + d2;
            float distPlane2 = N.x * cv.x + N.y * cv.y + N.z * cv.z + d2;

            Vector3 pointOnTriangle = new Vector3();

            // The start centre is already within radius of the plane, so the triangle point
            // closest to it is accepted if its squared distance is at most r² + 0.1r. Example:
            // radius 0.5 gives 0.25 + 0.05 = 0.30. Such a hit is recorded with distance 0.
            if (Mathf.Abs(distPlane) <= radius)
            {
                ClosestPointToTriangle(ov, p0, p1, p2, ref pointOnTriangle);

                if ((pointOnTriangle - ov).sqrMagnitude <= ((radius * radius) + (radius * 0.1f)))
                {
                    if (transformThe == WhatToTransform.ray)
                    {
                        pointOnTriangle = matrix.MultiplyPoint(pointOnTriangle);
                        N = matrix.transpose.inverse.MultiplyPoint3x4(N).normalized;
                    }
                    list.Add(new DRCHitInfo(rootTransform.gameObject, renderComponent, rootTransform, pointOnTriangle, N, 0, Vector3.zero, Vector2.zero, i / 3, DRCS.GetTag(TrianglesTags[i / 3]), objectType, this));
                    break;
                }
            }

            // Swept case: the centre starts more than radius in front of the plane and ends less
            // than radius in front of it, and t marks where it is exactly radius away. Example:
            // distances 2 and -1 with radius 0.5 give t = 1.5 / 3 = 0.5, the midpoint of the move.
            if (distPlane > radius && distPlane2 < radius)
            {
                float t = (distPlane - radius) / (distPlane - distPlane2);
                Vector3 intersecPoint = (1.0f - t) * ov + t * cv;

                ClosestPointToTriangle(intersecPoint, p0, p1, p2, ref pointOnTriangle);

                if ((pointOnTriangle - intersecPoint).sqrMagnitude <= ((radius * radius) + (radius * 0.1f)))
                {
                    if (transformThe == WhatToTransform.ray)
                    {
                        pointOnTriangle = matrix.MultiplyPoint(pointOnTriangle);
                        N = matrix.transpose.inverse.MultiplyPoint3x4(N).normalized;
                    }

                    // hitDistance is the length from the start centre to the contact centre,
                    // measured in the space of ov.
                    float distanceToCenter = Vector3.Distance(ov, intersecPoint);

                    list.Add(new DRCHitInfo(rootTransform.gameObject, renderComponent, rootTransform, pointOnTriangle, N, distanceToCenter, Vector3.zero, Vector2.zero, i / 3, DRCS.GetTag(TrianglesTags[i / 3]), objectType, this));
                    break;
                }
            }
        }

        // Both accepting branches break out of the loop, so at most one hit reaches this point.
        if (list.Count > 0)
        {
            list = list.OrderBy(x => x.hitDistance).ToList();
            hitInfo = list[0];
            return true;
        }

        return false;
    }

    #region Real Time Multi Threading Memory Efficient task
    /// <summary>
    /// First sphere-cast stage: a bounds test against the renderer's bounds grown by radius, then
    /// the bake. The object matrix is stored in every mode, although SphereCastMT uses it only in
    /// ray mode. oM is replaced before the activity check, so a skipped object still hands a fresh
    /// record to the next stage.
    /// </summary>
    public sealed override void PreProcessSCMT(float radius, Vector3 oldPosition, Vector3 currentPosition)
    {
        ToProcess = false;
        oM = new ObjectMemory();
        if (excludeFromSystem || !IsActiveAndEnabled)
        {
            return;
        }

        if (TestAABB)
        {
            Bounds boundsAABB = renderComponent.bounds;
            boundsAABB.extents += Vector3.one * radius;

            float distance = float.MaxValue;
            Ray ray = new Ray(oldPosition, (currentPosition - oldPosition).normalized);
            if (!boundsAABB.IntersectRay(ray, out distance))
            {
                ToProcess = false;
                return;
            }

            if (distance > (currentPosition - oldPosition).magnitude)
            {
                ToProcess = false;
                return;
            }
        }

        if (bTransformOnce)
        {
            if (!this.bTransformed)
            {
                this.bTransformed = true;
                TransformVertices();
            }
        }
        else
        {
            TransformVertices();
        }

        if (usesBlendShapes)
        {
            oM.objectMatrix = skinRenderer.localToWorldMatrix;
        }
        else
        {
            oM.objectMatrix = Matrix4x4.TRS(renderComponent.transform.position, renderComponent.transform.rotation, Vector3.one);
        }
        ToProcess = true;
    }

    /// <summary>
    /// Second stage, with the same plane and closest-point tests as SphereCast but writing into
    /// oM.hitInfo. A start contact is stored with distance 0 and ends the scan. A swept contact
    /// within tolerance is stored only if its centre distance is below the stored hitDistance, and
    /// it ends the scan either way.
    /// </summary>
    public sealed override void SphereCastMT(float radius, Vector3 oldPosition, Vector3 currentPosition)
    {
        ToProcess = false;
        Vector3 ov;
        Vector3 cv;

        if (transformThe == WhatToTransform.ray)
        {
            ov = oM.objectMatrix.inverse.MultiplyPoint3x4(oldPosition);
            cv = oM.objectMatrix.inverse.MultiplyPoint3x4(currentPosition);
        }
        else
        {
            ov = oldPosition;
            cv = currentPosition;
        }

        int iTri = 0;
        for (int i = 0; i < triangles.Length; i += 3)
        {
            if (TrianglesTags[iTri] == 1)
            {
                iTri++;
                continue;
            }

            iTri++;
            Vector3 p0 = verticesTr[triangles[i]];
            Vector3 p1 = verticesTr[triangles[i + 1]];
            Vector3 p2 = verticesTr[triangles[i + 2]];

            Vector3 S = p1 - p0;
            Vector3 T = p2 - p0;

            Vector3 N = new Vector3(S.y * T.z - S.z * T.y, S.z * T.x - S.x * T.z, S.x * T.y - S.y * T.x).normalized;

            Vector3 N2 = N * -1;
            float d2 = N2.x * p0.x + N2.y * p0.y + N2.z * p0.z;

            float distPlane = N.x * ov.x + N.y * ov.y + N.z * ov.z + d2;
            float distPlane2 = N.x * cv.x + N.y * cv.y + N.z * cv.z + d2;

            Vector3 pointOnTriangle = new Vector3();

            if (Mathf.Abs(distPlane) <= radius)
            {
                ClosestPointToTriangle(ov, p0, p1, p2, ref pointOnTriangle);

                if ((pointOnTriangle - ov).sqrMagnitude <= ((radius * radius) + (radius * 0.1f)))
                {
                    if (transformThe == WhatToTransform.ray)
                    {
                        // The normal is mapped back with the object matrix itself, not with its
                        // inverse transpose as in SphereCast.
                        pointOnTriangle = oM.objectMatrix.MultiplyPoint(pointOnTriangle);
                        N = oM.objectMatrix.MultiplyVector(N).normalized;
                    }

                    oM.hitInfo.hitPoint = pointOnTriangle;
                    oM.hitInfo.hitNormal = N;
                    oM.hitInfo.hitDistance = 0;
                    oM.hitInfo.barycentricCoordinate = Vector3.zero;
                    oM.hitInfo.triangleIndex = i / 3;
                    oM.hitInfo.hitObjectType = objectType;
                    oM.hitInfo.drcmObject = this;

                    ToProcess = true;
                    break;
                }
            }

            if (distPlane > radius && distPlane2 < radius)
            {
                float t = (distPlane - radius) / (distPlane - distPlane2);
                Vector3 intersecPoint = (1.0f - t) * ov + t * cv;

                ClosestPointToTriangle(intersecPoint, p0, p1, p2, ref pointOnTriangle);

                if ((pointOnTriangle - intersecPoint).sqrMagnitude <= ((radius * radius) + (radius * 0.1f)))
                {
                    if (transformThe == WhatToTransform.ray)
                    {
                        pointOnTriangle = oM.objectMatrix.MultiplyPoint(pointOnTriangle);
                        N = oM.objectMatrix.MultiplyVector(N).normalized;
                    }

                    float distanceToCenter = Vector3.Distance(ov, intersecPoint);

                    if (distanceToCenter < oM.hitInfo.hitDistance)
                    {
                        oM.hitInfo.hitPoint = pointOnTriangle;
                        oM.hitInfo.hitNormal = N;
                        oM.hitInfo.hitDistance = distanceToCenter;
                        oM.hitInfo.barycentricCoordinate = Vector3.zero;
                        oM.hitInfo.textureCoordinates = Vector2.zero;
                        oM.hitInfo.triangleIndex = i / 3;
                        oM.hitInfo.hitObjectType = objectType;
                        oM.hitInfo.drcmObject = this;

                        ToProcess = true;
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Third sphere-cast stage: returns false unless SphereCastMT stored a hit, then adds the game
    /// object, renderer, transform and tag before handing the record over.
    /// </summary>
    public sealed override bool PostProcessSCMT(ref DRCHitInfo hitInfo)
    {
        if (!ToProcess)
        {
            return false;
        }

        oM.hitInfo.hitObject = rootTransform.gameObject;
        oM.hitInfo.hitObjectRenderer = renderComponent as SkinnedMeshRenderer;
        oM.hitInfo.shapeTransform = rootTransform;
        oM.hitInfo.drcTag = DRCS.GetTag(TrianglesTags[oM.hitInfo.triangleIndex]);
        hitInfo = oM.hitInfo;
        return true;
    }
    #endregion


    /// <summary>
    /// Adds this object to overlappedObjects at most once. The sphere is first tested against the
    /// world bounds by clamping its centre into the box; then, if testTriangleMesh is set, it is
    /// tested against each triangle of a fresh bake. Example: centre (3,0,0), bounds from
    /// (-1,-1,-1) to (1,1,1) and radius 2 give the closest point (1,0,0) at squared distance 4,
    /// which equals 4 and passes.
    /// </summary>
    public sealed override void OverlapSphere(Vector3 sphereCenter, float sphereRadius, ref List<DRCM> overlappedObjects, bool includeExcludedObjects, bool testTriangleMesh)
    {
        if (!IsActiveAndEnabled)
        {
            return;
        }

        // Excluded objects take part only when the caller asks for them.
        if (!includeExcludedObjects && excludeFromSystem)
        {
            return;
        }

        float sphereRadius2 = (sphereRadius * sphereRadius);

        Vector3 minAABB = renderComponent.bounds.min;
        Vector3 maxAABB = renderComponent.bounds.max;

        Vector3 closestPointOnAABB = Vector3.Min(Vector3.Max(sphereCenter, minAABB), maxAABB);
        float sqrDistanceToClosestPoint = (closestPointOnAABB - sphereCenter).sqrMagnitude;
        if (sqrDistanceToClosestPoint <= sphereRadius2)
        {
            if (testTriangleMesh)
            {
                // Bakes on every call, whatever bTransformOnce says.
                TransformVertices();

                Vector3 p0;
                Vector3 p1;
                Vector3 p2;
                Vector3 pointOnTriangle = new Vector3();
                // wm brings baked vertices into world space when whatToTransform is not mesh; with
                // usesBlendShapes it carries lossyScale, otherwise unit scale.
                Matrix4x4 wm = Matrix4x4.TRS(renderComponent.transform.position, renderComponent.transform.rotation, usesBlendShapes ? renderComponent.transform.lossyScale : Vector3.one);

                // Unlike the casts, this loop does not skip triangles tagged 1; the first triangle
                // within the radius ends the test.
                for (int i = 0; i < triangles.Length; i += 3)
                {
                    p0 = (whatToTransform == WhatToTransform.mesh) ? verticesTr[triangles[i]] : wm.MultiplyPoint3x4(verticesTr[triangles[i]]);
                    p1 = (whatToTransform == WhatToTransform.mesh) ? verticesTr[triangles[i + 1]] : wm.MultiplyPoint3x4(verticesTr[triangles[i + 1]]);
                    p2 = (whatToTransform == WhatToTransform.mesh) ? verticesTr[triangles[i + 2]] : wm.MultiplyPoint3x4(verticesTr[triangles[i + 2]]);

                    ClosestPointToTriangle(sphereCenter, p0, p1, p2, ref pointOnTriangle);

                    if ((pointOnTriangle - sphereCenter).sqrMagnitude <= sphereRadius2)
                    {
                        overlappedObjects.Add(this);
                        return;
                    }
                }
            }
            else
            {
                overlappedObjects.Add(this);
            }
        }
    }

    /// <summary>
    /// The world bounds are wrapped as an axis-aligned OBB for the coarse test. For the triangle
    /// test, the inverse of a TRS built from the box centre, its orientation and its full size
    /// (twice the extents) maps the box onto the unit cube around the origin, which is what boxOne
    /// describes, so every triangle is tested against one fixed box.
    /// </summary>
    public sealed override void OverlapBox(ref OBB obb, Quaternion boxOrientation, ref List<DRCM> overlappedObjects, bool includeExcludedObjects, bool testTriangleMesh)
    {
        if (!IsActiveAndEnabled)
        {
            return;
        }

        if (!includeExcludedObjects && excludeFromSystem)
        {
            return;
        }

        OBB obbAABB = new OBB(renderComponent.bounds.center, Vector3.right, Vector3.up, Vector3.forward, renderComponent.bounds.extents);

        if (OverlapOBBOBB(ref obb, ref obbAABB))
        {
            if (testTriangleMesh)
            {
                Matrix4x4 rotationMatrix = Matrix4x4.TRS(obb.c, boxOrientation, obb.e * 2f);
                TransformVertices();

                if (transformThe == WhatToTransform.mesh)
                {
                    rotationMatrix = rotationMatrix.inverse;
                }
                else
                {
                    // In ray mode the baked vertices are in mesh space, so the object TRS is
                    // applied first and the inverse box transform after it.
                    rotationMatrix = rotationMatrix.inverse * Matrix4x4.TRS(renderComponent.transform.position, renderComponent.transform.rotation, Vector3.one);
                }

                Vector3 p0;
                Vector3 p1;
                Vector3 p2;

                Bounds boxOne = new Bounds(Vector3.zero, Vector3.one);
                for (int i = 0; i < triangles.Length; i += 3)
                {
                    p0 = rotationMatrix.MultiplyPoint3x4(verticesTr[triangles[i]]);
                    p1 = rotationMatrix.MultiplyPoint3x4(verticesTr[triangles[i + 1]]);
                    p2 = rotationMatrix.MultiplyPoint3x4(verticesTr[triangles[i + 2]]);

                    // The first triangle that touches the unit box adds the object and ends the
                    // test.
                    if (AABBIntersectTriangle(boxOne, p0, p1, p2))
                    {
                        overlappedObjects.Add(this);
                        return;
                    }
                }
            }
            else
            {
                overlappedObjects.Add(this);
            }
        }
    }

    /// <summary>
    /// True only when Initialization found at least one bone; the bone-based methods below need
    /// that.
    /// </summary>
    public bool CanStickObjectToMesh()
    {
        if (bones == null)
        {
            return false;
        }

        if (bones.Length == 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Skins the three vertices of triangleID by hand from the unbaked vertices, the bone weights,
    /// the bind poses and the current bone transforms. It then picks, among the bones with weight
    /// above 0.00001 on those vertices, the one nearest the barycentric point. If no weight passes
    /// the threshold, the list is empty and bones[0] is returned.
    /// </summary>
    public override bool GetClosestBone(int triangleID, Vector3 baryCentriCoords, out Transform bone)
    {
        if (bones == null)
        {
            bone = null;
            return false;
        }

        if (bones.Length == 0)
        {
            bone = null;
            return false;
        }

        // triangleID is a triangle number, so its indices start at triangleID * 3.
        int vertIndex = triangleID * 3;
        Vector3[] verts = new Vector3[]{
            vertices[triangles[vertIndex]],
            vertices[triangles[vertIndex + 1]],
            vertices[triangles[vertIndex + 2]]
        };

        List<int> influenceBoneIDList = new List<int>();
        for (int vid = 0; vid < verts.Length; vid++)
        {
            Vector3 temp = Vector3.zero;
            BoneWeight bw = boneWeights[triangles[vertIndex + vid]];

            // Each of the four weights adds bone.localToWorld · bindpose · vertex, scaled by that
            // weight; weights at or below 0.00001 are skipped, and their bones are not counted as
            // influences.
            if (bw.weight0 > 0.00001f)
            {
                if (!influenceBoneIDList.Contains(bw.boneIndex0))
                {
                    influenceBoneIDList.Add(bw.boneIndex0);
                }
                temp += bones[bw.boneIndex0].localToWorldMatrix.MultiplyPoint3x4(bindposes[bw.boneIndex0].MultiplyPoint3x4(verts[vid])) * bw.weight0;
            }
            if (bw.weight1 > 0.00001f)
            {
                if (!influenceBoneIDList.Contains(bw.boneIndex1))
                {
                    influenceBoneIDList.Add(bw.boneIndex1);
                }
                temp += bones[bw.boneIndex1].localToWorldMatrix.MultiplyPoint3x4(bindposes[bw.boneIndex1].MultiplyPoint3x4(verts[vid])) * bw.weight1;
            }
            if (bw.weight2 > 0.00001f)
            {
                if (!influenceBoneIDList.Contains(bw.boneIndex2))
                {
                    influenceBoneIDList.Add(bw.boneIndex2);
                }
                temp += bones[bw.boneIndex2].localToWorldMatrix.MultiplyPoint3x4(bindposes[bw.boneIndex2].MultiplyPoint3x4(verts[vid])) * bw.weight2;
            }
            if (bw.weight3 > 0.00001f)
            {
                if (!influenceBoneIDList.Contains(bw.boneIndex3))
                {
                    influenceBoneIDList.Add(bw.boneIndex3);
                }
                temp += bones[bw.boneIndex3].localToWorldMatrix.MultiplyPoint3x4(bindposes[bw.boneIndex3].MultiplyPoint3x4(verts[vid])) * bw.weight3;
            }
            // verts now holds world-space positions, because the bone matrices are world
            // transforms.
            verts[vid] = temp;
        }

        Vector3[] transformedVertices = new Vector3[] { verts[0], verts[1], verts[2] };

        transformedVertices[0] *= baryCentriCoords.x;
        transformedVertices[1] *= baryCentriCoords.y;
        transformedVertices[2] *= baryCentriCoords.z;

        // Weighted sum of the skinned vertices: coordinates (1,0,0) give the first vertex, and
        // (1/3,1/3,1/3) give the centroid.
        Vector3 center = transformedVertices[0] + transformedVertices[1] + transformedVertices[2];

        int bestBoneID = 0;
        float bestDist = float.MaxValue;

        foreach (int boneID in influenceBoneIDList)
        {
            // Squared distances are enough for picking the minimum.
            float dist = (center - bones[boneID].position).sqrMagnitude;
            if (dist < bestDist)
            {
                bestBoneID = boneID;
                bestDist = dist;
            }
        }

        bone = bones[bestBoneID];
        return true;
    }

    /// <summary>
    /// Same hand skinning as GetClosestBone, but it returns the barycentric point and the unit
    /// normal of the skinned triangle as a DRCFace in place of a bone.
    /// </summary>
    public override bool GetPointOnSkinnedMesh(int triangleID, Vector3 baryCentriCoords, out DRCFace face)
    {
        if (bones == null)
        {
            face = null;
            return false;
        }

        if (bones.Length == 0)
        {
            face = null;
            return false;
        }

        int vertIndex = triangleID * 3;
        Vector3[] verts = new Vector3[]{
            vertices[triangles[vertIndex]],
            vertices[triangles[vertIndex + 1]],
            vertices[triangles[vertIndex + 2]]
        };

        for (int vid = 0; vid < verts.Length; vid++)
        {
            Vector3 temp = Vector3.zero;
            BoneWeight bw = boneWeights[triangles[vertIndex + vid]];

            if (bw.weight0 > 0.00001f)
            {
                temp += bones[bw.boneIndex0].localToWorldMatrix.MultiplyPoint3x4(bindposes[bw.boneIndex0].MultiplyPoint3x4(verts[vid])) * bw.weight0;
            }
            if (bw.weight1 > 0.00001f)
            {
                temp += bones[bw.boneIndex1].localToWorldMatrix.MultiplyPoint3x4(bindposes[bw.boneIndex1].MultiplyPoint3x4(verts[vid])) * bw.weight1;
            }
            if (bw.weight2 > 0.00001f)
            {
                temp += bones[bw.boneIndex2].localToWorldMatrix.MultiplyPoint3x4(bindposes[bw.boneIndex2].MultiplyPoint3x4(verts[vid])) * bw.weight2;
            }
            if (bw.weight3 > 0.00001f)
            {
                temp += bones[bw.boneIndex3].localToWorldMatrix.MultiplyPoint3x4(bindposes[bw.boneIndex3].MultiplyPoint3x4(verts[vid])) * bw.weight3;
            }
            verts[vid] = temp;
        }

        // The normal is taken before the vertices are scaled by the barycentric weights, since
        // that scaling would change it.
        Vector3 triangleNormal = Vector3.Cross((verts[1] - verts[0]), (verts[2] - verts[0])).normalized;

        verts[0] *= baryCentriCoords.x;
        verts[1] *= baryCentriCoords.y;
        verts[2] *= baryCentriCoords.z;

        face = new DRCFace(verts[0] + verts[1] + verts[2], triangleNormal);
        return true;
    }

    /// <summary>
    /// Builds an unindexed mesh of all triangles whose tag equals tagID. An unknown tag yields four
    /// empty arrays, and UVs stay empty whenever bHasUVs is false.
    /// </summary>
    public override void GetTrianglesFromTag(int tagID, out Vector3[] _vertices, out int[] _triangles, out Vector2[] _uvs, out Vector3[] _normals)
    {
        int iTri = 0;
        List<int> triIDS = new List<int>();
        foreach (int tag in trianglesTags)
        {
            if (tag == tagID)
            {
                triIDS.Add(iTri);
            }
            iTri++;
        }

        List<Vector3> verticesTemp = new List<Vector3>();
        List<Vector3> normalsTemp = new List<Vector3>();
        List<int> trianglesTemp = new List<int>();
        List<Vector2> uvsTemp = new List<Vector2>();

        // Normals come from the LOD mesh when it is in use, else from sharedMesh. Vertices come from the
        // last bake, so they are current only after a cast or overlap has run TransformVertices.
        Vector3[] normals = useLODMesh ? LODMesh.normals : (renderComponent as SkinnedMeshRenderer).sharedMesh.normals;

        for (int i = 0; i < triIDS.Count; i++)
        {
            int v0Index = triIDS[i] * 3;
            int v1Index = triIDS[i] * 3 + 1;
            int v2Index = triIDS[i] * 3 + 2;

            // Output indices refer to the copied vertices, not to the source mesh, so source
            // vertices shared by several triangles are duplicated.
            trianglesTemp.Add(i * 3);
            trianglesTemp.Add(i * 3 + 1);
            trianglesTemp.Add(i * 3 + 2);

            verticesTemp.Add(verticesTr[triangles[v0Index]]);
            verticesTemp.Add(verticesTr[triangles[v1Index]]);
            verticesTemp.Add(verticesTr[triangles[v2Index]]);

            if (bHasUVs)
            {
                uvsTemp.Add(uvs[triangles[v0Index]]);
                uvsTemp.Add(uvs[triangles[v1Index]]);
                uvsTemp.Add(uvs[triangles[v2Index]]);
            }

            normalsTemp.Add(normals[triangles[v0Index]]);
            normalsTemp.Add(normals[triangles[v1Index]]);
            normalsTemp.Add(normals[triangles[v2Index]]);
        }

        _vertices = verticesTemp.ToArray();
        _triangles = trianglesTemp.ToArray();
        _uvs = uvsTemp.ToArray();
        _normals = normalsTemp.ToArray();
    }

	/// <summary>
	/// Any and BodyShot share the body modifier, HeadShot uses the head one, and any other value
	/// gives 1. Both modifiers stay 0 until Init runs.
	/// </summary>
	public sealed override float GetHitMod(HitBoxType hitType) {
		switch (hitType) {
    		case HitBoxType.Any:
    		case HitBoxType.BodyShot:
    			return bodyDamageModifier;

    		case HitBoxType.HeadShot:
    			return headDamageModifier;
		}
		return 1.0f;
	}
	
	/// <summary>
	/// Any and BodyShot share the body bonus and HeadShot uses the head one; any other value gives
	/// no gold.
	/// </summary>
	public sealed override int GetBonusGold(HitBoxType hitType) {
		switch (hitType) {
    		case HitBoxType.Any:
    		case HitBoxType.BodyShot:
    			return bodyGoldBonus;

    		case HitBoxType.HeadShot:
    			return headGoldBonus;
		}
		return 0;
	}

    /// <summary>
    /// Public fields, so they can also be set in the inspector; Init overwrites all four.
    /// </summary>
    public float headDamageModifier = 0;
    public int headGoldBonus = 0;

    public float bodyDamageModifier = 0;
    public int bodyGoldBonus = 0;

    /// <summary>
    /// Reads the modifier and the gold bonus from each hitbox for the given isZombie case; the same
    /// flag applies to both hitboxes.
    /// </summary>
    public void Init(HitBoxes.HitBox bodyHitbox, HitBoxes.HitBox headHitbox, bool isZombie) {
        bodyDamageModifier = bodyHitbox.GetModifier(isZombie);
        bodyGoldBonus = bodyHitbox.GetGoldBonus(isZombie);
        headDamageModifier = headHitbox.GetModifier(isZombie);
        headGoldBonus = headHitbox.GetGoldBonus(isZombie);
    }
}
