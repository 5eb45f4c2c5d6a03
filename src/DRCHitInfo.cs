using UnityEngine;

/// <summary>
/// This class will store all the information about a hit from a DRCRaycast().
/// </summary>
public class DRCHitInfo
{
    public DRCHitInfo()
    {
        // Starts at float.MaxValue so any real hit distance compares as closer.
        hitDistance = float.MaxValue;
    }
    public DRCHitInfo(GameObject hitObject, Renderer hitObjectRenderer, Transform shapeTransform, Vector3 hitPoint, Vector3 hitNormal, float hitDistance, Vector3 barycentricCoordinate, Vector2 textureCoordinates, int triangleIndex, string drcTag, ObjectType hitObjectType, DRCM drcmObject)
    {
        this.hitObject = hitObject;
        this.hitObjectRenderer = hitObjectRenderer;
        this.shapeTransform = shapeTransform;
        this.hitPoint = hitPoint;
        this.hitNormal = hitNormal;
        this.hitDistance = hitDistance;
        this.barycentricCoordinate = barycentricCoordinate;
        this.textureCoordinates = textureCoordinates;
        this.triangleIndex = triangleIndex;
        this.drcTag = drcTag;
        this.hitObjectType = hitObjectType;
        this.drcmObject = drcmObject;
    }

    /// <summary>
    ///  Reference of the hit object.
    /// </summary>
    public GameObject hitObject;

    /// <summary>
    ///  Reference of the object renderer
    /// </summary>
    public Renderer hitObjectRenderer;

    /// <summary>
    ///  Reference of the shape transform.
    /// </summary>
    public Transform shapeTransform;

    /// <summary>
    ///  The exact point of impact in the world space. Use this point if you wish to spawn your object like a bullet hole on the surface.
    /// </summary>
    public Vector3 hitPoint;

    /// <summary>
    ///  The normal of the surface at the point of impact.
    /// </summary>
    public Vector3 hitNormal;

    /// <summary>
    ///  The distance from the ray cast origin to the point of impact.
    /// </summary>
    public float hitDistance;

    /// <summary>
    ///  The barycentric coordinate of the point of impact.
    /// </summary>
    public Vector3 barycentricCoordinate;

    /// <summary>
    ///  The texture coordinates of the point of impact
    /// </summary>
    public Vector2 textureCoordinates;

    /// <summary>
    ///  The triangle index of the point of impact, useful if you wish to store a modified vertex.
    /// </summary>
    public int triangleIndex;

    /// <summary>
    /// Pass app defined tag.
    /// </summary>
    public string drcTag = string.Empty;

    /// <summary>
    /// DRC object type
    /// This is used to distinguish SkinnedMesh and Mesh.
    /// </summary>
    public ObjectType hitObjectType;

    /// <summary>
    /// Reference to the original mesh class.
    /// </summary>
    public DRCM drcmObject;

    /// <summary>
    /// Neither copy method carries textureCoordinates; the copy keeps its default of zero.
    /// </summary>
    public DRCHitInfo CopyTo()
    {
        DRCHitInfo _info = new DRCHitInfo();
        _info.hitObject = hitObject;
        _info.hitObjectRenderer = hitObjectRenderer;
        _info.shapeTransform = shapeTransform;
        _info.hitPoint = hitPoint;
        _info.hitNormal = hitNormal;
        _info.hitDistance = hitDistance;
        _info.barycentricCoordinate = barycentricCoordinate;
        _info.triangleIndex = triangleIndex;
        _info.drcTag = drcTag;
        _info.hitObjectType = hitObjectType;
        _info.drcmObject = drcmObject;

        return _info;
    }
    /// <summary>
    /// Overwrites every field of _info except textureCoordinates.
    /// </summary>
    public void CopyTo(DRCHitInfo _info)
    {
        _info.hitObject = hitObject;
        _info.hitObjectRenderer = hitObjectRenderer;
        _info.shapeTransform = shapeTransform;
        _info.hitPoint = hitPoint;
        _info.hitNormal = hitNormal;
        _info.hitDistance = hitDistance;
        _info.barycentricCoordinate = barycentricCoordinate;
        _info.triangleIndex = triangleIndex;
        _info.drcTag = drcTag;
        _info.hitObjectType = hitObjectType;
        _info.drcmObject = drcmObject;
    }

    /// <summary>
    /// Resets to the same state as a new instance, apart from textureCoordinates and hitObjectType,
    /// which returns to SkinnedMesh.
    /// </summary>
    public void Clear()
    {
        hitObject = null;
        hitObjectRenderer = null;
        shapeTransform = null;
        hitPoint = Vector3.zero;
        hitNormal = Vector3.zero;
        hitDistance = float.MaxValue;
        barycentricCoordinate = Vector3.zero;
        triangleIndex = 0;
        drcTag = string.Empty;
        hitObjectType = ObjectType.SkinnedMesh;
        drcmObject = null;
    }

}
