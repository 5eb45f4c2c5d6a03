/*
 * Lazily created singleton that, once armed by TakeScreenShot, captures the next source passed to
 * SetTexture through a material into a CPU-readable Texture2D at half resolution; canGo stays
 * false from arming until that capture finishes.
 */
using UnityEngine;


public class BlurTexture
{
	private static BlurTexture instance;

	private BlurTexture()
	{
	}

	public static BlurTexture Instance
	{
		get
		{
			if (instance == null) {
				instance = new BlurTexture();
			}
			return instance;
		}
	}

	public RenderTexture blendRT;

	public int h;

	public int w;

	public bool canGo = false;

	public Texture2D mrt;

	private bool takeScreenShot = false;

	public void TakeScreenShot()
	{
		takeScreenShot = true;

		canGo = false;
	}

	private byte[] copy;

	public void SetTexture(RenderTexture src, Material mat)
	{
		if (takeScreenShot)
		{
			if (blendRT == null)
			{
				// Created once from the first source, e.g. 1920x1080 gives 960x540; later sources
				// of other sizes reuse it.
				blendRT = new RenderTexture(src.width/2, src.height/2, 0, src.format);

				blendRT.Create();
			}

			var param = new Vector4(1f/Instance.blendRT.width, 1f/Instance.blendRT.height, 7f, 0f);

			mat.SetVector("paramiters", param);



			Graphics.Blit(src, blendRT, mat);

			if (mrt == null)
			{
				mrt = new Texture2D(blendRT.width, blendRT.height);
			}

			// Blit leaves blendRT as the active render target, which ReadPixels copies from.
			mrt.ReadPixels(new Rect(0f, 0f, mrt.width, mrt.height), 0, 0);
			mrt.Apply();

			takeScreenShot = false;

			canGo = true;
		}
	}
}
