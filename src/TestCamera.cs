/*
 * Each frame, sets or clears a replacement shader on cam depending on useReplacement.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class TestCamera : MonoBehaviour 
{
	public Camera cam;
	public bool layerCullSpherical = false;
	public OpaqueSortMode sortMode = OpaqueSortMode.Default;
	public TransparencySortMode transparentSort = TransparencySortMode.Default;
	public bool useOcclusionCulling = false;

	public Material depthMat;
	public Material colorMat;
	
	[RenderTextureTooltip]
	public RenderTexture target;
	
	[RenderTextureTooltip]
	public RenderTexture targetDepth;
	
	public bool start;

	public Shader shader;

	public bool useReplacement;
	
	void Start ()
	{
		int w = Screen.width;
		int h = Screen.height;
	}
	
	void Update()
	{
		if(useReplacement)
		{
			// Objects whose shaders carry an InfraType tag are drawn with the subshader of shader
			// that has the matching tag value, and untagged objects are not drawn.
			cam.SetReplacementShader(shader, "InfraType");
		}else{
			// Restores each object's own shaders.
			cam.ResetReplacementShader();
		}
	}
}
