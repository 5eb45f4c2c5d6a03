/*
 * Produces a blurred, half-resolution copy of one camera frame for menu backgrounds. RenderBlurBG
 * enables BlendRenderCam and hooks Post to its post-render event. Post unhooks itself, so each
 * request blurs one frame into blendRT and assigns it to blendMaterial. HideBlurBG and OnDestroy
 * discard or release that texture.
 */
using UnityEngine;

public class MenuBlur : MonoBehaviour
{
	// Blur (Radial) --------------------------------------------
	public Shader blurShader;
	private Material blurMaterial;

	public int iterations = 1;
	public float radius = 1f;
	//-------------------------------------------------------------

	[RenderTextureTooltip]
	public RenderTexture blendRT;

	RenderTextureFormat format;

	public Material blendMaterial;

	void OnDestroy()
	{
		if (blendRT != null)
		{ 
			blendRT.DiscardContents();
			blendRT.Release();
			blendRT = null;
		}
	}

	private bool CheckResources()
	{
		// The blur material is created once from blurShader and then reused; false is returned if
		// the shader is missing or unsupported.
		if (blurMaterial == null)
		{
			if (blurShader != null)
			{
				if (blurShader.isSupported)
				{
					blurMaterial = new Material(blurShader);
					blurMaterial.hideFlags = (HideFlags.DontSave);
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}
		return true;
	}

	public void HideBlurBG()
	{
		if (blendRT != null)
		{ 
			blendRT.DiscardContents();
		}
	}

	private void CheckOutput(int rtW, int rtH, RenderTextureFormat format)
	{
		if (blendRT == null)
		{
			CreateOutput(rtW, rtH, format);
		}
		else if (blendRT.width != rtW || blendRT.height != rtH || blendRT.format != format)
		{
			blendRT.Release();
			CreateOutput(rtW, rtH, format);
		}
		else
		{
			blendRT.DiscardContents();
		}
	}

	public void CreateOutput(int width, int height, RenderTextureFormat format)
	{
		// Does nothing when blendRT already exists, so an existing texture keeps its size and
		// format.
		if (blendRT == null)
		{
			blendRT = new RenderTexture(width, height, 16, format);
			blendRT.generateMips = false;
			blendRT.filterMode = FilterMode.Bilinear;
			blendRT.Create();
		}
	}

	public void RenderBlurBG()
	{
		CheckResources();

		BlendRenderCam.instance.enabled = true;
		BlendRenderCam.onPostRender += Post;
	}

	void Post(RenderTexture inputRT)
	{
		// Output is half the input size in each dimension.
		int width = inputRT.width / 2;
		int height = inputRT.height / 2;

		BlendRenderCam.instance.enabled = false;
		BlendRenderCam.onPostRender -= Post;

		CreateOutput(width, height, (RenderTextureFormat.ARGB32));

		int maxSize = width > height ? width : height;

		if (iterations > 0 && radius > 0f)
		{
			RenderTexture tempRT = RenderTexture.GetTemporary(width, width, blendRT.depth, blendRT.format);
			tempRT.filterMode = FilterMode.Bilinear;

			for (int i = 0; i < iterations; i++)
			{
				// Each pass radius is three times the one before, and the last pass uses radius /
				// 300 scaled by 100 / maxSize; radius 1, iterations 1 and a 540-pixel side give
				// about 0.00062.
				float passRadius = ((radius / 300f) * Mathf.Pow(3.0f, i) / Mathf.Pow(3.0f, iterations - 1f));
				passRadius *= 100f / maxSize;

				// The pass direction turns by less than a quarter of pi across the iterations, and
				// ratio scales it by the aspect so offsets match in both axes.
				float angle = ((i * 0.7853982f) / iterations);
				Vector2 passDir = new Vector2(Mathf.Sin(angle), Mathf.Cos(angle)) * passRadius;
				Vector2 ratio = width > height ? new Vector2(1, (1f / height) * width) : new Vector2((1f / width) * height, 1);

				Vector4 blurOffsets = new Vector4(passDir.x * ratio.x, passDir.y * ratio.y, 0, 0);

				// z and w hold the negated offsets, so the shader samples on both sides of each
				// pixel.
				blurOffsets.z = -blurOffsets.x;
				blurOffsets.w = -blurOffsets.y;
				blurMaterial.SetVector("_Parameter", blurOffsets);
				// The first pass reads the camera frame and later passes reblur blendRT; the
				// second blit then blurs along the perpendicular direction.
				Graphics.Blit(i == 0 ? inputRT : blendRT, (tempRT), blurMaterial, 0);

				blurOffsets = new Vector4(passDir.y * ratio.x, -passDir.x * ratio.y, 0, 0);
				blurOffsets.z = -blurOffsets.x;
				blurOffsets.w = -blurOffsets.y;
				blurMaterial.SetVector("_Parameter", blurOffsets);
				Graphics.Blit((tempRT), blendRT, blurMaterial, 0);
			}

			blendMaterial.mainTexture = blendRT;
			RenderTexture.ReleaseTemporary(tempRT);
		}
		else
		{
			// With no iterations or a zero radius the frame is only copied at half size.
			Graphics.Blit(inputRT, blendRT);
			blendMaterial.mainTexture = blendRT;
		}
	}
}
