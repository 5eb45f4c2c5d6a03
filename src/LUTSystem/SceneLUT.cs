/*
 * Holds a scene's LUT setups per LutAnimTypes and routes each LUT operation to the
 * AmplifyColorManager of the camera the current type belongs to: the gun camera for normal play,
 * zoom and shots, the static QTE manager for QTE states and the death camera for death states.
 * currentLUT drives both GetCurrentAmplify and GetCurrentLut, and ChangeCurrentLut copies state
 * across when that moves to another camera. Init or ResetToDefault fill missing manager references
 * from CameraHolder, and most operations do nothing when the current manager is null.
 */
using UnityEngine;


namespace LUTSystem
{
	public class SceneLUT: MonoBehaviour
	{
		public LutBlendSetup defaultLutSettings;
		public LutBlendSetup zoomLutSettings;

		[Header ("Strzał niecelny")]
		[Header ("")]
		public LutBlendSetup shootLutSettings;

		[Header ("Strzał celny")]
		public LutBlendSetup customsShootLutSettings;

		[Header ("")]
		[Header ("")]
		public LutBlendSetup qteLutSettings;

		public LutBlendSetup qtePart1SuccessLutSettings;

		public LutBlendSetup qteFailLutSettings;
		public LutBlendSetup qteDeathLutSettings;
		
		public LutBlendSetup qtePart2SuccessLutSettings;

		/// <summary>
		/// Static, so shared by every SceneLUT and possibly null; each use checks it.
		/// </summary>
		public static AmplifyColorManager qteCameraAmplify;
		public  AmplifyColorManager gunCameraAmplify;
		public AmplifyColorManager zoomedCameraAmplify;
		public AmplifyColorManager deathCameraAmplify;

		private LutAnimTypes currentLUT;

		/// <summary>
		/// Texture of defaultLutSettings, returned by GetCurrentLut for types without a LUT of
		/// their own and used by Enable.
		/// </summary>
		public Texture baseLUT {
			get {
				return defaultLutSettings.lutTex;
			}
		}

		private bool amplifyEnabled = true;


		internal void Init ()
		{
			if(gunCameraAmplify == null)
			{
				gunCameraAmplify = CameraHolder.instance.fpsCloseDistanceCamera.GetComponent<AmplifyColorManager>();
			}
			if(zoomedCameraAmplify == null)
			{
				zoomedCameraAmplify = CameraHolder.instance.zoomCamera.GetComponent<AmplifyColorManager>();
			}
			if(deathCameraAmplify == null)
			{
				deathCameraAmplify = CameraHolder.instance.deathCamera.GetComponent<AmplifyColorManager>();
			}
		}

		/// <summary>
		/// The old manager is looked up before currentLUT changes; if both exist the new one copies
		/// its textures, amount and setup, e.g. Normal to QTE hands the gun camera's state to the
		/// QTE camera. A type on the same camera makes the manager copy from itself.
		/// </summary>
		internal void ChangeCurrentLut (LutAnimTypes newLUT)
		{
			var oldAmplify = GetCurrentAmplify();

			currentLUT = newLUT;

			var currAmplify = GetCurrentAmplify();

			if(currAmplify != null && oldAmplify != null)
			{
				currAmplify.InitFrom (oldAmplify);
			}
		}

		/// <summary>
		/// Toggles all four managers; the three instance references must already be filled by Init.
		/// </summary>
		public void SwitchAmplify ()
		{
			amplifyEnabled = !amplifyEnabled;
			if(amplifyEnabled)
			{
				if (qteCameraAmplify != null)
				{
					qteCameraAmplify.Enable();
				}
				gunCameraAmplify.Enable();
				zoomedCameraAmplify.Enable();
				deathCameraAmplify.Enable();
			}
			else
			{
				if (qteCameraAmplify != null)
				{
					qteCameraAmplify.Disable();
				}
				gunCameraAmplify.Disable();
				zoomedCameraAmplify.Disable();
				deathCameraAmplify.Disable();
			}
		}

		internal void Enable ()
		{
			var amplify = GetCurrentAmplify();
			if (amplify != null) amplify.Enable(baseLUT);
		}

		internal void Disable ()
		{
			var amplify = GetCurrentAmplify();
			if (amplify != null) amplify.Disable();
		}

		/// <summary>
		/// amount is an int, so only whole blend amounts such as 0 or 1 reach the effect.
		/// </summary>
		internal void EndBlendAnim (LutAnimTypes type, int amount)
		{
			var amplify = GetCurrentAmplify();
			if (amplify != null) amplify.EndBlendAnim (GetSetup(type).lutTex, amount);
		}

		/// <summary>
		/// Evaluates the curve of the given type, not of the setup stored in the manager.
		/// </summary>
		internal void SetBlendTime (LutAnimTypes type, float time)
		{
			var amplify = GetCurrentAmplify();
			if (amplify != null) amplify.SetBlendAmount (GetSetup(type).blendCurve.Evaluate (time));
		}

		internal void SetBlendAmount (float amount)
		{
			var amplify = GetCurrentAmplify();
			if (amplify != null) amplify.SetBlendAmount (amount);
		}

		internal void EndBlendAnimCurrent (int amount)
		{
			var amplify = GetCurrentAmplify();
			if (amplify != null) amplify.EndBlendAnim (GetCurrentLut(), amount);
		}

		internal void SetBlendLutTexture ()
		{
			var amplify = GetCurrentAmplify();
			if (amplify != null) amplify.SetBlendLutTexture (GetCurrentLut());
		}

		internal void SetLutTexture ()
		{
			var amplify = GetCurrentAmplify();
			if (amplify != null) amplify.SetLutTexture (GetCurrentLut());
		}

		/// <summary>
		/// Both QTEPart2Success variants share one setup, as do QTEFailDeathCam and QTEDeath;
		/// Normal and unlisted types get the default setup.
		/// </summary>
		private LutBlendSetup GetSetup (LutAnimTypes type)
		{
			switch (type) {
				case LutAnimTypes.Zoom:
					return zoomLutSettings;
				case LutAnimTypes.CustomsShoot:
					return customsShootLutSettings;
				case LutAnimTypes.Shoot:
					return shootLutSettings;
				case LutAnimTypes.QTE:
					return qteLutSettings;
				case LutAnimTypes.QTEPart2SuccessQteCam:
				case LutAnimTypes.QTEPart2SuccessGameCam:
					return qtePart2SuccessLutSettings;
				case LutAnimTypes.QTEPart1Success:
					return qtePart1SuccessLutSettings;
				case LutAnimTypes.QTEFailQteCam:
					return qteFailLutSettings;
				case LutAnimTypes.QTEFailDeathCam:
				case LutAnimTypes.QTEDeath:
					return qteDeathLutSettings;
				default:
					return defaultLutSettings;
			}
		}

		internal void PrepareLut (LutAnimTypes type)
		{
			var amplify = GetCurrentAmplify();
			if (amplify != null) amplify.SetBlendLutSetup (GetSetup(type));
		}

		/// <summary>
		/// Unlike GetSetup, Zoom, Shoot and CustomsShoot resolve to baseLUT here, and so does
		/// QTEPart2SuccessGameCam.
		/// </summary>
		public Texture GetCurrentLut ()
		{
			switch (currentLUT) {
				case LutAnimTypes.Normal:
				case LutAnimTypes.Zoom:
				case LutAnimTypes.Shoot:
					return baseLUT;
				case LutAnimTypes.QTE:
					return qteLutSettings.lutTex;
				case LutAnimTypes.QTEFailQteCam:
					return qteFailLutSettings.lutTex;
				case LutAnimTypes.QTEFailDeathCam:
				case LutAnimTypes.QTEDeath:
					return qteDeathLutSettings.lutTex;
				case LutAnimTypes.QTEPart2SuccessQteCam:
					return qtePart2SuccessLutSettings.lutTex;
				case LutAnimTypes.QTEPart1Success:
					return qtePart1SuccessLutSettings.lutTex;
				default:
					return baseLUT;
			}
		}

		/// <summary>
		/// Unlisted types fall back to the gun camera's manager.
		/// </summary>
		public AmplifyColorManager GetCurrentAmplify ()
		{
			switch (currentLUT) {
				case LutAnimTypes.Normal:
				case LutAnimTypes.Zoom:
				case LutAnimTypes.Shoot:
				case LutAnimTypes.CustomsShoot:
				case LutAnimTypes.QTEPart2SuccessGameCam:
					return gunCameraAmplify;
				case LutAnimTypes.QTE:
				case LutAnimTypes.QTEPart1Success:
				case LutAnimTypes.QTEPart2SuccessQteCam:
				case LutAnimTypes.QTEFailQteCam:
					return qteCameraAmplify;
				case LutAnimTypes.QTEFailDeathCam:
				case LutAnimTypes.QTEDeath:
					return deathCameraAmplify;
				default:
					return gunCameraAmplify;
			}
		}

		/// <summary>
		/// Fills the zoom and death references as Init does, then returns to Normal, which hands
		/// the current manager's state to the gun camera's manager.
		/// </summary>
		internal void ResetToDefault ()
		{
			if(zoomedCameraAmplify == null)
			{
				zoomedCameraAmplify = CameraHolder.instance.zoomCamera.GetComponent<AmplifyColorManager>();
			}
			if(deathCameraAmplify == null)
			{
				deathCameraAmplify = CameraHolder.instance.deathCamera.GetComponent<AmplifyColorManager>();
			}

			ChangeCurrentLut(LutAnimTypes.Normal);
		}
	}
}
