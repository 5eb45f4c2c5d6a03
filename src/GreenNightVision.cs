/*
 * Renders the camera image through a night-vision material that Start builds from a shader it
 * finds by name.
 */
using UnityEngine;
 
[ExecuteInEditMode]
[AddComponentMenu ("Image Effects/Night Vision")]

public class GreenNightVision : MonoBehaviour
{
	public Shader shader;
	public Color luminence;
	private Material mat;
	public float noiseFactor = 0.005f;

	void Start()
	{
		shader = Shader.Find("Image Effects/Night Vision");
		mat = new Material(shader);
	}

	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		// This is the sine of elapsed time times frame duration, so it always lies between -1 and
		// 1.
		mat.SetFloat("time", Mathf.Sin(Time.time * Time.deltaTime));
		Graphics.Blit(source, destination, mat);
	}
}
