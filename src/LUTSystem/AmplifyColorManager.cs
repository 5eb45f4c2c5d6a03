/*
 * Wraps one camera's AmplifyColorEffect, which shows LutTexture blended toward LutBlendTexture by
 * BlendAmount. A blend is prepared with SetBlendLutSetup, driven by Blend along the setup's curve,
 * and committed by EndBlendAnim or SwitchLUT, which make a texture the base and clear the blend
 * texture.
 */
using AmplifyColor;
using UnityEngine;

namespace LUTSystem
{
	public class AmplifyColorManager : MonoBehaviour
	{
		public AmplifyColorEffect amplifyColor;
		private LutBlendSetup currentBlendAnim;


		public LutBlendSetup GetCurrentSetup ()
		{
			return currentBlendAnim;
		}

		public void SetBlendLutSetup (LutBlendSetup currentBlendAnim)
		{
			this.currentBlendAnim = currentBlendAnim;
			SetBlendLutTexture (currentBlendAnim.lutTex);
		}
	
		public void SetBlendLutTexture (Texture tex)
		{
			amplifyColor.LutBlendTexture = tex;
		}

		public void SetLutTexture (Texture tex)
		{
			amplifyColor.LutTexture = tex;
		}

		internal void EndBlendAnim (Texture endTex, float currentAmount)
		{
			amplifyColor.LutTexture = endTex;
			SetBlendAmount (currentAmount);
			SetBlendLutTexture (null);
		}

		internal void SetBlendAmount (float amount)
		{
			amplifyColor.BlendAmount = amount;
		}

		/// <summary>
		/// Copies the blend setup and all three effect values so another camera can continue the
		/// same look.
		/// </summary>
		internal void InitFrom (AmplifyColorManager old)
		{
			currentBlendAnim = old.GetCurrentSetup();
			amplifyColor.LutTexture = old.amplifyColor.LutTexture;
			amplifyColor.LutBlendTexture = old.amplifyColor.LutBlendTexture;
			amplifyColor.BlendAmount = old.amplifyColor.BlendAmount;
		}

		/// <summary>
		/// Leaves the component's enabled flag alone; it sets baseLUT as the blend target at amount
		/// 0.
		/// </summary>
		internal void Enable (Texture baseLUT)
		{
			SetBlendLutTexture(baseLUT);
			amplifyColor.LutBlendTexture = baseLUT;
			SetBlendAmount(0f);
		}

		internal void Enable ()
		{
			amplifyColor.enabled = true;
		}

		internal void Disable ()
		{
			amplifyColor.enabled = false;
		}

		/// <summary>
		/// Requires a setup stored earlier by SetBlendLutSetup or InitFrom.
		/// </summary>
		internal void Blend (float normalizedTime)
		{
			amplifyColor.BlendAmount = currentBlendAnim.blendCurve.Evaluate (normalizedTime);
		}

		internal void SwitchLUT (Texture tex)
		{
			amplifyColor.LutTexture = tex;
			SetBlendAmount(0f);
			SetBlendLutTexture(null);
		}
	}
}
