/*
 * Sets a shine overlay's color through a lazily created property block. The renderer is hidden
 * whenever the color's RGB is all zero.
 */
using UnityEngine;

public class ButtonShine : MonoBehaviour
{
	public MeshRenderer shineRenderer;

	private MaterialPropertyBlock propertyBlock;

	private bool initialized;

	private void GetPropertyBlock()
	{
		if (!initialized)
		{
			initialized = true;
			propertyBlock = new MaterialPropertyBlock();
			shineRenderer.GetPropertyBlock(propertyBlock);
		}
	}

	private void OnDisable()
	{
		shineRenderer.enabled = false;
	}

	public void SetColorPropertyBlock(string name, Color value)
	{
		GetPropertyBlock();
		// maxColorComponent looks only at RGB, so black with full alpha still hides the renderer.
		if (value.maxColorComponent > 0f)
		{
			shineRenderer.enabled = true;
			propertyBlock.SetColor(name, value);
			shineRenderer.SetPropertyBlock(propertyBlock);
		}
		else
		{
			shineRenderer.enabled = false;
		}
	}
}
