/*
 * MonoBehaviour that pins its GameObject to a fixed spot on a skinned mesh, given as a triangle
 * index plus a barycentric coordinate, and re-places it as the mesh deforms. Load stores the
 * anchor and places the object once. Update then repositions and rotates it every frame, so Load
 * must run before the first Update. A positive destroyAfter removes the object after that many
 * seconds.
 */
using UnityEngine;
using System.Collections;

public class DRCSticker : MonoBehaviour
{
    public enum StickerOrientation
    {
        triangleNormal,
        customOrientation
    }

    /// <summary>
    /// Defaults to world up. It is used for rotation by the first Load overload and by
    /// customOrientation.
    /// </summary>
    private Vector3 lookDirection = new Vector3(0, 1, 0);
    public StickerOrientation lookDir;
    public float destroyAfter;


    DRCMesh DRCMeshObject;
    Vector3 barycentricCoordinate;
    int triangleIndex;

    void Start()
    {
        // A zero or negative destroyAfter leaves the sticker in place indefinitely.
        if (destroyAfter > 0.0f)
        {
            StartCoroutine("DestroyAfter");
        }
    }

    IEnumerator DestroyAfter()
    {
        yield return new WaitForSeconds(destroyAfter);
        GameObject.Destroy(gameObject);
    }

    public void Load(DRCMesh DRCMeshObject, int triangleIndex, Vector3 barycentricCoordinate)
    {
        this.DRCMeshObject = DRCMeshObject;
        this.triangleIndex = triangleIndex;
        this.barycentricCoordinate = barycentricCoordinate;

        DRCFace face;
        if (DRCMeshObject.GetPointOnSkinnedMesh(triangleIndex, barycentricCoordinate, out face))
        {
            transform.position = face.point;
            // The Load overloads ignore lookDir; the face-normal rotation is applied only from
            // Update.
            transform.transform.rotation = Quaternion.LookRotation(lookDirection);
        }
    }

    public void Load(DRCMesh DRCMeshObject, int triangleIndex, Vector3 barycentricCoordinate, Vector3 lookDirection)
    {
        this.DRCMeshObject = DRCMeshObject;
        this.triangleIndex = triangleIndex;
        this.barycentricCoordinate = barycentricCoordinate;
        this.lookDirection = lookDirection;

        DRCFace DRCFace;
        if (DRCMeshObject.GetPointOnSkinnedMesh(triangleIndex, barycentricCoordinate, out DRCFace))
        {
            transform.position = DRCFace.point;
            transform.transform.rotation = Quaternion.LookRotation(lookDirection);
        }
    }

    void Update()
    {
        DRCFace face;
        if (DRCMeshObject.GetPointOnSkinnedMesh(triangleIndex, barycentricCoordinate, out face))
        {
            transform.position = face.point;
            switch (lookDir)
            {
                case StickerOrientation.triangleNormal:
                    // Facing against the surface normal points the sticker's forward axis into the
                    // mesh.
                    transform.transform.rotation = Quaternion.LookRotation(-face.normal);
                    break;
                case StickerOrientation.customOrientation:
                    transform.transform.rotation = Quaternion.LookRotation(lookDirection);
                    break;
            }
        }
    }
}
