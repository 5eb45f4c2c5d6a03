/*
 * Drives the first-person rendering through a singleton whose static helpers all reach the cameras
 * through instance. Init must run first: it publishes the instance and builds two render textures,
 * one for the world cameras and one for the zoom camera. Blur mode turns on downsampleCam, renders
 * the zoom camera once and redirects both world cameras into the reduced-size texture. DisableBlur
 * undoes the redirect. While the component is enabled it is registered with ResetHandler, whose
 * ResetToDefault restores the transparent layer.
 */
using UnityEngine;

//CameraHolder class is responsible for rendering user view into frame buffer - most of the function of this class
//is to setup all cameras correctly and create render textures.
public class CameraHolder: MonoBehaviour, IReset {
    /// <summary>
    /// Set only by Init and cleared in OnDestroy, so static calls made before Init or after
    /// destruction dereference null.
    /// </summary>
    public static CameraHolder instance;
    public Camera fpsCloseDistanceCamera;
    public Camera fpsLongDistanceCamera;
    public Camera guiCamera;
	public Camera gunViewCamera;
    public Camera deathCamera;
    public Camera downsampleCam;
    public Camera actionCamera;
    public Camera preGameCamera;
    public Camera qteCamera;
    public Camera newQTECam;
    Vector3 gunViewCameraPos;
    public Camera zoomCamera;
    [RenderTextureTooltip]
    public RenderTexture fpsCamRT;
    [RenderTextureTooltip]
    public RenderTexture zoomCamRT;
    public Material fpsCamRTMat;
    public Material zoomCamRTMat;
    public Material fakeGlassRTMat;
    /// <summary>
    /// Integer divisor of the screen size for fpsCamRT: 1920x1080 with size 3 gives a 640x360
    /// texture. It must not be zero.
    /// </summary>
    public int size = 3;
    public bool force;
    public Camera killCamCamera;

    /// <summary>
    /// Records whether bit value 2 is currently set in the world cameras' culling masks, so the XOR
    /// toggles below act only on a real state change.
    /// </summary>
    bool transparentLayerEnabled = true;

    internal Camera GetFPSCam() {
        return fpsCloseDistanceCamera;
    }

    /// <summary>
    /// KillEnded turns the world cameras back on but leaves the zoom camera off and hands
    /// downsampleCam to Weapon.DisableBlur.
    /// </summary>
    public void KillCamStarted() {
        fpsCloseDistanceCamera.enabled = false;
        fpsLongDistanceCamera.enabled = false;
        zoomCamera.enabled = false;
        downsampleCam.enabled = false;
    }

    public void KillEnded() {
        fpsLongDistanceCamera.enabled = true;
        fpsCloseDistanceCamera.enabled = true;
        Weapon.instance.DisableBlur();
    }

    /// <summary>
    /// Bound only to fpsCamRTMat here. The cameras render into it only after EnableBlur assigns it
    /// as their target.
    /// </summary>
    internal void CreateFPSCamRT() {
        fpsCamRT = new RenderTexture(Screen.width / size, Screen.height / size, 16, RenderTextureFormat.ARGB32);
        fpsCamRT.generateMips = false;

        fpsCamRT.filterMode = FilterMode.Bilinear;

        fpsCamRT.Create();

        fpsCamRTMat.mainTexture = fpsCamRT;
    }

    /// <summary>
    /// With a tag given, Unity skips objects whose shaders lack an InfraType tag, and only these
    /// two cameras are affected.
    /// </summary>
    internal static void EnableReplacementShader(Shader infraReplacementShader) {
        instance.fpsCloseDistanceCamera.SetReplacementShader(infraReplacementShader, "InfraType");
        instance.zoomCamera.SetReplacementShader(infraReplacementShader, "InfraType");
    }

    internal static void DisableReplacementShader() {
        instance.fpsCloseDistanceCamera.ResetReplacementShader();
        instance.zoomCamera.ResetReplacementShader();
    }

    /// <summary>
    /// The camera is enabled only around the manual Render, so it draws one frame into zoomCamRT
    /// instead of every frame. The FOV is refreshed first.
    /// </summary>
    void PreRenderZoomCam() {
        zoomCamera.enabled = true;
        Weapon.instance.SetZoomCameraFov();
        zoomCamera.Render();
        zoomCamera.enabled = false;
    }

    internal static void ShowDeathCam() {
        instance.deathCamera.enabled = true;
    }

    internal static void HideDeathCam() {
        instance.deathCamera.enabled = false;
    }

    internal void CreateZoomCamRT() {
        // The square side is the screen height capped at 2048: 1080 gives 1080x1080, 2160 gives
        // 2048x2048.
        int zoomCamRTSize = Screen.height > 2048 ? 2048 : Screen.height;
        zoomCamRT = new RenderTexture(zoomCamRTSize, zoomCamRTSize, 16, RenderTextureFormat.ARGB32);
        zoomCamRT.generateMips = false;

        zoomCamRT.filterMode = FilterMode.Bilinear;
        zoomCamRT.Create();

        zoomCamera.targetTexture = zoomCamRT;
        zoomCamRTMat.mainTexture = zoomCamRT;
        fakeGlassRTMat.mainTexture = zoomCamRT;
    }

    public void SetFPSCamFov(float f) {
        // While qteForcing is set, FOV requests are dropped and the current values stay.
        if (GameStatusHolder.qteForcing)
            return;

        fpsLongDistanceCamera.fieldOfView = fpsCloseDistanceCamera.fieldOfView = f;
    }

    public void SetZoomCamFov(float f) {
        if (GameStatusHolder.qteForcing)
            return;

        zoomCamera.fieldOfView = f;

        // Exposes the zoom FOV to every shader as _CameraFOV.
        Shader.SetGlobalFloat("_CameraFOV", f);
    }

    public void Init() {
        instance = this;
        CreateFPSCamRT();
        CreateZoomCamRT();
    }

    void OnDestroy() {
        instance = null;

        fpsCamRT.DiscardContents();
        fpsCamRT.Release();
        fpsCamRT = null;

        zoomCamRT.DiscardContents();
        zoomCamRT.Release();
        zoomCamRT = null;
    }

    /// <summary>
    /// Until this stores a gun camera, RestoreGameCamera and ResetGameCamera return without doing
    /// anything.
    /// </summary>
    public static void SetupGunCamera(Camera cam) {
        instance.gunViewCamera = cam;
        instance.fpsLongDistanceCamera.opaqueSortMode = UnityEngine.Rendering.OpaqueSortMode.NoDistanceSort;
        instance.zoomCamera.opaqueSortMode = UnityEngine.Rendering.OpaqueSortMode.NoDistanceSort;
        instance.fpsCloseDistanceCamera.opaqueSortMode = UnityEngine.Rendering.OpaqueSortMode.NoDistanceSort;
        instance.gunViewCamera.opaqueSortMode = UnityEngine.Rendering.OpaqueSortMode.NoDistanceSort;
    }

    public static void SetQTECamera(Camera cam) {
        instance.qteCamera = cam;
    }

    /// <summary>
    /// Leaves guiCamera untouched; ShowGUICamera turns it on separately.
    /// </summary>
    public static void HideGameCameras() {
        instance.fpsLongDistanceCamera.enabled = instance.fpsCloseDistanceCamera.enabled = false;
        instance.gunViewCamera.enabled = false;
    }

    public static void ShowGUICamera() {
        instance.guiCamera.enabled = true;
    }

    public static void RestoreGameCamera() {
        if (instance.gunViewCamera == null)
            return;

        instance.fpsLongDistanceCamera.enabled = true;
        instance.fpsCloseDistanceCamera.enabled = true;
        instance.gunViewCamera.enabled = true;
        instance.gunViewCamera.transform.ResetLocal ();
        instance.fpsCloseDistanceCamera.transform.ResetLocal ();
        instance.fpsLongDistanceCamera.transform.ResetLocal ();
    }

	internal static void ResetGameCamera() {
		if (instance.gunViewCamera == null)
			return;

        instance.fpsLongDistanceCamera.transform.ResetLocal ();
        instance.fpsCloseDistanceCamera.transform.ResetLocal ();
        instance.gunViewCamera.transform.ResetLocal ();
	}

    /// <summary>
    /// Order matters: the zoom texture is filled before the world cameras are moved off the screen
    /// and into fpsCamRT.
    /// </summary>
    internal void EnableBlur() {
        downsampleCam.enabled = true;
        PreRenderZoomCam();
        fpsLongDistanceCamera.targetTexture = fpsCamRT;
        fpsCloseDistanceCamera.targetTexture = fpsCamRT;
    }

    public void DisableFpsCamTransparentLayer() {
        if (transparentLayerEnabled) {
            transparentLayerEnabled = false;
            // The XOR flips bit value 2 in the close camera's mask. The long camera then receives
            // that whole mask, losing its own other bits: a close mask of 7 gives 5 on both.
            fpsLongDistanceCamera.cullingMask = fpsCloseDistanceCamera.cullingMask ^= 2;
        }
    }

    public void EnableFpsCamTransparentLayer() {
        if (!transparentLayerEnabled) {
            transparentLayerEnabled = true;
            fpsLongDistanceCamera.cullingMask = fpsCloseDistanceCamera.cullingMask ^= 2;
        }
    }

    internal void DisableBlur() {
        downsampleCam.enabled = false;
        fpsLongDistanceCamera.targetTexture = null;
        fpsCloseDistanceCamera.targetTexture = null;
    }

    void OnDisable() {
        // Paired with OnEnable, so resets reach this object only while it is enabled.
        ResetHandler.Unregister(this);
    }

    void OnEnable() {
        ResetHandler.Register(this);
    }

    public void ResetToDefault() {
        EnableFpsCamTransparentLayer();
    }

    internal Transform GetFPSCamTransform() {
        return fpsCloseDistanceCamera.transform;
    }

    /// <summary>
    /// Toggles whether both world cameras render.
    /// </summary>
    internal void SetFPSCamsEnabled(bool state) {
        fpsLongDistanceCamera.enabled = fpsCloseDistanceCamera.enabled = state;
    }
}
