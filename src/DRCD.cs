/*
 * Static helpers that spawn debug scene objects: a collider-free sphere marker, and a mesh object
 * built from raw vertex and triangle arrays with a randomly tinted, half-transparent Standard
 * material. Both CreateMeshSnapshot overloads use the same material setup. The shorter one
 * generates random UVs and computes normals. The longer one takes UVs and normals from the caller
 * and returns the created object.
 */
using UnityEngine;

public class DRCD
{
    public static void CreateSphere(Vector3 pos, float scale, string Name)
    {
        GameObject go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        // The collider is disabled so the marker cannot be hit by physics queries or block other
        // objects.
        go.GetComponent<Collider>().enabled = false;
        // This multiplies the primitive's default unit size, so a scale of 0.5 gives a sphere of
        // diameter 0.5.
        go.transform.localScale *= scale;
        go.transform.position = pos;
        go.name = Name;
    }

    public static void CreateMeshSnapshot(Vector3[] _vertices, int[] _triangles)
    {
        Mesh _mesh = new Mesh();
        _mesh.hideFlags = HideFlags.HideAndDontSave;
        _mesh.Clear();
        _mesh.vertices = _vertices;
        // Vertices are assigned before triangles because Unity rejects triangle indices that point
        // past the current vertex count.
        _mesh.triangles = _triangles;

        Vector2[] _uvs = new Vector2[_mesh.vertices.Length];
        for (int i = 0; i < _uvs.Length; i++)
        {
            _uvs[i] = new Vector2(Random.value, Random.value);
        }
        _mesh.uv = _uvs;
        // No normals are supplied in this overload, so they are derived from the triangles for
        // lighting.
        _mesh.RecalculateNormals();

        GameObject go = new GameObject();
        go.AddComponent<MeshFilter>().mesh = _mesh;
        go.AddComponent<MeshRenderer>();


        Material m_SnapshotMat = new Material(Shader.Find("Standard"));
        m_SnapshotMat.SetFloat("_Mode", 3);
        m_SnapshotMat.color = new Color(Random.value, Random.value, Random.value, 0.5f);
        // Source-alpha blending, with depth writes off and render queue 3000 (Unity's transparent
        // queue), lets the 0.5-alpha color show objects behind the snapshot.
        m_SnapshotMat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
        m_SnapshotMat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
        m_SnapshotMat.SetInt("_ZWrite", 0);
        m_SnapshotMat.DisableKeyword("_ALPHATEST_ON");
        m_SnapshotMat.EnableKeyword("_ALPHABLEND_ON");
        m_SnapshotMat.DisableKeyword("_ALPHAPREMULTIPLY_ON");
        m_SnapshotMat.renderQueue = 3000;
        go.GetComponent<Renderer>().sharedMaterial = m_SnapshotMat;
        go.name = "Snapshot";
    }

    public static GameObject CreateMeshSnapshot(Vector3[] _vertices, int[] _triangles, Vector2[] _uvs, Vector3[] _normals)
    {
        Mesh _mesh = new Mesh();
        _mesh.hideFlags = HideFlags.HideAndDontSave;
        _mesh.Clear();
        _mesh.vertices = _vertices;
        // Normals and UVs each need one entry per vertex, so they must match the length of
        // _vertices.
        _mesh.normals = _normals;
        _mesh.triangles = _triangles;
        _mesh.uv = _uvs;

        GameObject go = new GameObject();
        go.AddComponent<MeshFilter>().mesh = _mesh;
        go.AddComponent<MeshRenderer>();


        Material m_SnapshotMat = new Material(Shader.Find("Standard"));
        m_SnapshotMat.SetFloat("_Mode", 3);
        m_SnapshotMat.color = new Color(Random.value, Random.value, Random.value, 0.5f);
        m_SnapshotMat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
        m_SnapshotMat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
        m_SnapshotMat.SetInt("_ZWrite", 0);
        m_SnapshotMat.DisableKeyword("_ALPHATEST_ON");
        m_SnapshotMat.EnableKeyword("_ALPHABLEND_ON");
        m_SnapshotMat.DisableKeyword("_ALPHAPREMULTIPLY_ON");
        m_SnapshotMat.renderQueue = 3000;
        go.GetComponent<Renderer>().sharedMaterial = m_SnapshotMat;
        go.name = "_Obj";
        return go;
    }
}
