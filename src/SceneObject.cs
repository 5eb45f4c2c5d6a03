/*
 * A component that also runs in edit mode and caches its Renderer and MeshFilter. Setup fills only
 * references left unassigned, and the mesh and material setters do nothing while their reference
 * is null.
 */
using UnityEngine;


[System.Serializable]
[ExecuteInEditMode]
public class SceneObject : MonoBehaviour 
{  
	public Renderer _renderer;
	public MeshFilter _meshFilter;

	void ChangeMesh(Mesh mesh)
	{
		if (_meshFilter != null)
		{
			_meshFilter.mesh = mesh;
		}
	}

	void ChangeMaterial(Material mat)
	{
		if (_renderer != null)
		{
			_renderer.material = mat;
		}
	}
	public virtual void  Setup()
	{
		if (_renderer == null)
		{
			_renderer = GetComponent<Renderer>();
		}

		if (_meshFilter == null)
		{
			_meshFilter = GetComponent<MeshFilter>();
		}
	}
}
