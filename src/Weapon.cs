/*
 * Runs a first-person scoped rifle: zooming through the scope, reloading, shooting and bolt
 * cycling, all paced by a local time scale. The weaponState field gates the player actions: Zoom
 * and Reload proceed only in Idle or Zoomed, and TryShoot also checks animator state and bolt
 * time. Entry points such as ReloadState, BoltState, ZoomedState and IdleState advance that state,
 * while coroutines poll it to re-enable GUI or replay a queued zoom. Zooming in and out runs blur
 * coroutines that lerp blur, bokeh, FPS camera FOV and scope alpha over about 0.45 seconds. Init
 * must run first, since Update does nothing until it has.
 */
using System;
using System.Collections;
using MIVEFEN.ProjectModificators;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class Weapon : MonoBehaviour, IReset, ITime
{
	/// <summary>
	/// Zoom and Reload accept only Idle or Zoomed, and the wait coroutines poll for Idle and
	/// Zoomed.
	/// </summary>
	public enum WeaponState
	{
		Idle,
		ZoomIn,
		ZoomOut,
		Zoomed,
		Reload,
		Bolt,
		Shot
	}

	/// <summary>
	/// The setter of weaponState raises this on every assignment, even when the value does not
	/// change.
	/// </summary>
	public delegate void WeaponStateChanged(WeaponState state);

	public static Weapon instance;

	public static EventExtensions.EventDelegate InitEvent;

	public static EventExtensions.EventDelegate ShootAlertEvent;

	public static EventExtensions.EventDelegate PostShoot;

	public static EventExtensions.EventDelegate onScopeEnabled;

	public static EventExtensions.EventDelegate onScopeDisabled;

	public static EventExtensions.EventDelegate onScopeEnabledStart;

	public static EventExtensions.EventDelegate onScopeDisabledStart;

	public Camera gunViewCamera;

	public BlurOptimized zoomBlur;

	public float maxBlur = 3.5f;

	public float minBlur = 1.5f;

	/// <summary>
	/// Set while a blur coroutine runs; DisableBlur and ZoomedState clear it. While it is set,
	/// Update skips HandleZoom so the per-frame zoom setup does not overwrite the transition's
	/// values.
	/// </summary>
	private bool isZooming;

	private WeaponState _weaponState;

	public WeaponAnimator weaponAnimator;

	public LUTSystem.AmplifyColorManager gunColorManager;

	public WeaponEffects weaponEffects;

	public GunController gunController;

	[HideInInspector]
	public FPSController fpsController;

	public WeaponShootHelper weaponShootHelper;

	/// <summary>
	/// Set when a zoom must wait for Idle; the zoom button stays active while it is set, and
	/// ResetQueuedZoom clears both.
	/// </summary>
	public bool queuedZoom;
	public AnimationCurve bulletTimeSlowCurve;
	/// <summary>
	/// The WeaponBase.* values are full-path state hashes compared with
	/// AnimatorStateInfo.fullPathHash; the others are animator parameter hashes.
	/// </summary>
	private int idleState = Animator.StringToHash("WeaponBase.Idle");

	private int zoomInState = Animator.StringToHash("WeaponBase.ZoomIn");

	private int zoomInHash = Animator.StringToHash("ZoomIn");

	private int zoomedState = Animator.StringToHash("WeaponBase.Zoomed");

	private int reloadZState = Animator.StringToHash("WeaponBase.ReloadZoomed");

	private int reloadUZState = Animator.StringToHash("WeaponBase.ReloadUnzoomed");

	private int ammoLeftHash = Animator.StringToHash("AmmoLeft");

	private int forceIdleHash = Animator.StringToHash("ForceIdle");

	private int qteActiveHash = Animator.StringToHash("QTEActive");

	private int boltSpeedHash = Animator.StringToHash("BoltSpeed");

	private int shootSpeedHash = Animator.StringToHash("ShootSpeed");

	private int shootTriggerHash = Animator.StringToHash("Shoot");

	private int reloadSpeedHash = Animator.StringToHash("ReloadSpeedZoomed");

	private int reloadTriggerhash = Animator.StringToHash("Reload");

	/// <summary>
	/// When false, StopTime, StartTime and SetTime are ignored. ZoomIn clears it during the
	/// infravision tutorial so the weapon keeps animating while time is frozen, and ZoomOut sets it
	/// again.
	/// </summary>
	private bool timeManipulationEnabled = true;

	/// <summary>
	/// Seconds on the Global timeline between a zoomed shot and its shot animation.
	/// </summary>
	private float zoomDelay = 0.4f;

	private float currentZoom;

	private ZoomKnob zoomController;

	private Transform _transform;

	[SerializeField]
	public ZoomStatus _zoomStatus = ZoomStatus.UnZoomed;

	/// <summary>
	/// FPS camera FOV endpoints for the blur transitions. Zoomed FOV runs from zoomInFov - 3 (27)
	/// at maximum zoom to zoomInFov (30) at minimal zoom.
	/// </summary>
	private float zoomOutFov = 40f;

	private float zoomInFov = 30f;

	/// <summary>
	/// Scales timeElapsed and blur progress; 0 freezes both.
	/// </summary>
	private float timeScale = 1f;

	/// <summary>
	/// Scaled time since the last Shoot; CanShoot requires it to exceed gun.boltTime.
	/// </summary>
	private float timeElapsed;

	/// <summary>
	/// Lower clamp for CurrentZoom. Together with gun.maxZoom it sets the range of zoomNormalized.
	/// </summary>
	public float minimalZoom = 2f;

	[HideInInspector]
	public float baseFOV;

	private float KickPower = 3f;

	[RXDivider("GunStats")]
	private int ClipSize;

	private int AmmoLeftInMagazine;

	[HideInInspector]
	public Gun gun;

	/// <summary>
	/// Smoothed toward the zoom curve each frame; it also scales zoomed aim sensitivity.
	/// </summary>
	private float desiredFOV = 20f;

	public float MouseSensitive = 1f;

	private float desiredZoom = 2f;

	public Transform qteDesiredStartTr;

	private Vector3 gunCamUnzoomedPos = Vector3.zero;

	public float weaponScale = 1f;

	private bool initialized;

	public bool autoZoomIn;

	public bool zoomed;

	public string[] killCamZoomedHelperClips;

	public string[] killCamUnzoomedHelperClips;

	public string zoomedAnimationClip;

	public string unzoomedAnimationClip;

	public float zoomDamp = 0.2f;

	/// <summary>
	/// Derived from the gun's upgrade level in Init and passed to the zoom and unzoom triggers.
	/// </summary>
	private int scopeNo;

	/// <summary>
	/// SmoothDamp velocity state; it must persist between frames for the damping to work.
	/// </summary>
	private float fovVelocity;

	private float fpsCamZoomVelocity;

	public float gunCamBaseFov;

	public float fov4_3;

	public float fov16_9;

	public int qteCurveSetup;

	public float boltActionSoundSample;

	private bool isQuiting;

	/// <summary>
	/// Holds the running blur coroutine so it can be stopped before the opposite one starts;
	/// zoom-in and zoom-out blur never overlap.
	/// </summary>
	private IEnumerator blurCoro;

	public WeaponState weaponState
	{
		get
		{
			return _weaponState;
		}
		set
		{
			_weaponState = value;
			if (this.onWeaponStateChanged != null)
			{
				this.onWeaponStateChanged(_weaponState);
			}
		}
	}

	/// <summary>
	/// Re-enables all GUI elements once the state returns to Idle.
	/// </summary>
	internal void WaitForIdle()
	{
		this.WaitForIdleState(delegate
		{
			GameGUI.EnableAllGUIElements();
		});
	}

	public void ResetQueuedZoom()
	{
		this.queuedZoom = false;
		GameGUI.instance.zoomBtn.Deactivate();
	}

	/// <summary>
	/// Reactivates the weapon and takes the given particles back into its effects; it optionally
	/// plays the post-shot animation and spends ammo.
	/// </summary>
	internal void RestoreAfterQTE(GameObject particles, bool playShotAnim)
	{
		base.gameObject.SetActive(true);
		this.weaponEffects.ReparentParticles(particles);
		if (playShotAnim)
		{
			this.QTEAfterShot();
		}
	}

	public event WeaponStateChanged onWeaponStateChanged;

	/// <summary>
	/// Maps zoom to 0 at maxZoom and 1 at minimalZoom. For example, with maxZoom 10, minimal 2 and
	/// desired 4: (10-4)/(10-2) = 0.75.
	/// </summary>
	private float zoomNormalized
	{
		get
		{
			return (this.gun.maxZoom - this.desiredZoom) / (this.gun.maxZoom - this.minimalZoom);
		}
	}

	/// <summary>
	/// Stronger zoom gives more blur. At zoomNormalized 0.75: Lerp(3.5, 1.5, 0.75) = 2.0; at
	/// maximum zoom it is 3.5.
	/// </summary>
	private float blurStrenght
	{
		get
		{
			return Mathf.Lerp(maxBlur, minBlur, this.zoomNormalized);
		}
	}

	/// <summary>
	/// Every assignment fires a scope event, repeats included. Zoomed turns on camera noise; any
	/// other value turns it off and restores the unzoomed mouse sensitivity that SetupZoomCamera
	/// overrides.
	/// </summary>
	public ZoomStatus zoomStatus
	{
		get
		{
			return this._zoomStatus;
		}
		set
		{
			this._zoomStatus = value;
			if (this._zoomStatus == ZoomStatus.Zoomed)
			{
				EventExtensions.EventExtensions.Fire(onScopeEnabled);
			}
			else
			{
				EventExtensions.EventExtensions.Fire(onScopeDisabled);
			}
			if (fpsController)
			{
				if (value == ZoomStatus.Zoomed)
				{
					fpsController.Noise = true;
				}
				else
				{
					fpsController.Noise = false;
					fpsController.sensitivityXMult = fpsController.sensitivityYMult = MouseSensitive;
				}
			}
		}
	}

	/// <summary>
	/// Pushes the value to the zoom knob only while the knob is active in the hierarchy. Init
	/// assigns zoomController before the first set because this setter dereferences it.
	/// </summary>
	public float CurrentZoom
	{
		get
		{
			return this.currentZoom;
		}
		set
		{
			this.currentZoom = value;
			if (this.zoomController.gameObject.activeInHierarchy)
			{
				this.zoomController.SetZoomValue(value);
			}
		}
	}

	public int clipSize
	{
		get
		{
			return this.ClipSize;
		}
		set
		{
			this.ClipSize = value;
		}
	}

	/// <summary>
	/// Mirrors the count into the animator's AmmoLeft parameter and, when a GUI controller exists,
	/// into the ammo text.
	/// </summary>
	public int ammoLeftInMagazine
	{
		get
		{
			return this.AmmoLeftInMagazine;
		}
		set
		{
			this.AmmoLeftInMagazine = value;
			this.weaponAnimator.SetInt(this.ammoLeftHash, this.AmmoLeftInMagazine);
			if (GUIController.instance)
			{
				GUIController.instance.currentAmmo.UpdateText(value.ToString());
			}
		}
	}

	/// <summary>
	/// Lets OnDisable skip unregistering from the TimeManager while the application is quitting.
	/// </summary>
	private void OnApplicationQuit()
	{
		this.isQuiting = true;
	}

	/// <summary>
	/// Underwater missions use the gun's separate underwater damage value.
	/// </summary>
	internal int GetDamage()
	{
        if (MissionInitializer.instance.thisMission.IsUnderwater())
        {
            return this.gun.damageUnderwater;
        }
        else
        {
            return this.gun.damage;
        }
    }
    
    internal int GetStability()
	{
		return this.gun.stability;
	}

	/// <summary>
	/// A reload cut short still refills the magazine before the animator is forced back to idle.
	/// </summary>
	internal void ForceIdle()
	{
		if (this.weaponState == WeaponState.Reload)
		{
			SetAmmo();
		}
		this.weaponAnimator.SetTrigger(this.forceIdleHash);
	}

	internal void ResetForQTE()
	{
		this.weaponAnimator.Play(this.idleState, 0, 0f);
		this.ResetWeaponState();
	}

	/// <summary>
	/// Stopping all coroutines also cancels pending blur transitions, queued zoom waits and GUI
	/// waits. The blur and scope are then forced straight to their unzoomed end state.
	/// </summary>
	public void ResetWeaponState()
	{
		this.StopAllCoroutines();
		DisableBlur();
		DeactivateScope();
		this.zoomed = false;
		this.weaponAnimator.SetState(true);
	}

	public bool IsReloadState(int stateNo)
	{
		if (stateNo == this.reloadZState || stateNo == this.reloadUZState)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Order matters: the knob is set before CurrentZoom, whose setter uses it. LoadGunData runs
	/// before SetAmmo and GetScopeNr, which read gun. The init events fire last, so listeners see a
	/// ready weapon.
	/// </summary>
	public void Init(ZoomKnob zoomKnob, GunController gunController, FPSController _fpsController)
	{
		this.gunController = gunController;
		Weapon.instance = this;
		this._transform = base.transform;
		this.weaponState = WeaponState.Idle;
		this.zoomController = zoomKnob;
		// Kept so Reset can return the gun camera to its unzoomed position.
		this.gunCamUnzoomedPos = this.gunViewCamera.transform.localPosition;
		this.LoadGunData();
		this.fpsController = _fpsController;
		this.CurrentZoom = 2f;
		this.SetAmmo();
		this.ResetQueuedZoom();
		this.zoomed = false;
		this.scopeNo = GunController.GetScopeNr(this.gun.upgradeLevel);
		
		// The gun camera FOV interpolates by screen aspect. For example, aspect 1.555 gives t of
		// about 0.5, halfway between fov4_3 and fov16_9. Mathf.Lerp clamps t, so wider screens use
		// fov16_9.
		this.gunCamBaseFov = Mathf.Lerp(fov4_3, fov16_9, (Device.ScreenAspectRaw - 1.333f) / (1.777f - 1.333f)) ;
		this.baseFOV = Global.fpsCameraFOV;
		CameraHolder.instance.SetFPSCamFov(this.baseFOV);
		this.gunViewCamera.fieldOfView = this.gunCamBaseFov;
		CameraHolder.SetupGunCamera(this.gunViewCamera);
		this.zoomBlur = GameController.instance.zoomBlur;
		this.weaponEffects.Init();
		this.initialized = true;
		EventExtensions.EventExtensions.Fire(InitEvent);
		EventExtensions.EventExtensions.Fire(SoundKillCamManager.InitEvent);
		EventExtensions.EventExtensions.Fire(SoundMixerGroup.Init);
		EventExtensions.EventExtensions.Fire(InfravisionManager.Init);
	}

	private void QTEStarted()
	{
	}

	/// <summary>
	/// Subscribed in OnEnable. It drops any queued zoom, clears the QTE flag on the animator and
	/// re-enables GUI once Idle.
	/// </summary>
	private void QTEEnded()
	{
		this.ResetQueuedZoom();
		this.weaponAnimator.SetBool(this.qteActiveHash, false);
		this.WaitForIdle();
	}

	/// <summary>
	/// Returns the weapon to an unzoomed, full, idle state at normal animation speed. The final
	/// Play with normalized time 1 puts the animator at the end of the idle state.
	/// </summary>
	public void Reset()
	{
		this.gunViewCamera.enabled = true;
		this.CurrentZoom = 2f;
		this.weaponAnimator.SetSpeed(1f);
		this.gunViewCamera.transform.localPosition = this.gunCamUnzoomedPos;
		this.ZoomOutGun();
		this.SetAmmo();
		this.ResetQueuedZoom();
		this.ResetWeaponState();
		this.weaponAnimator.ResetState();
		this.weaponAnimator.Play(this.idleState, 0, 1f);
	}

	/// <summary>
	/// Sway shrinks as stability grows. For example, stability 60 with a swayAmount modifier of 20
	/// gives (100-60)/20 = 2.
	/// </summary>
	public void LoadGunData()
	{
		float swayAmount =
			ModificatorsManager.Instance.GetFloat("swayAmount");

		this.gun = GameDataHolder.guns[PlayerData.equippedGunID];
		
		FPSController.instance.swayController.m_BaseSwayAmount =
			(100 - this.gun.stability) / swayAmount;
		
		this.weaponAnimator.SetFloat(this.boltSpeedHash, this.gun.boltSpeed);
		this.weaponAnimator.SetFloat(this.shootSpeedHash, this.gun.shootSpeed);
	}

	internal Vector3 GetBarrelEnd()
	{
		return this.weaponEffects.barrelEnd.position;
	}

	/// <summary>
	/// Sets both the clip size and the current count to the gun's clip size.
	/// </summary>
	public void SetAmmo()
	{
		this.clipSize = this.ammoLeftInMagazine = this.gun.clipSize;
	}

	/// <summary>
	/// Does nothing before Init. A zero timeScale stops the bolt timer. Zoom camera setup runs only
	/// when no blur transition is active.
	/// </summary>
	private void Update()
	{
		var proceed = this.initialized;
		if (!proceed)
		{
			return;
		}
		if (timeScale != 0f)
		{
			this.timeElapsed += this.timeScale * Time.deltaTime;
		}
		if (!this.isZooming)
		{
			this.HandleZoom();
		}
	}

	/// <summary>
	/// Eases the zoom camera FOV toward the curve value for CurrentZoom over zoomDamp seconds.
	/// </summary>
	public void SetZoomCameraFov()
	{
		this.desiredZoom = this.CurrentZoom;
		this.desiredFOV = Mathf.SmoothDamp(this.desiredFOV, MissionInitializer.instance.gunController.zoomFovCurve.Evaluate(this.desiredZoom), ref fovVelocity
		    	, this.zoomDamp);
		CameraHolder.instance.SetZoomCamFov(this.desiredFOV);
	}

	/// <summary>
	/// Aim sensitivity is the modifier times desiredFOV, so a narrower FOV gives slower aiming.
	/// </summary>
	private void SetupZoomCamera()
	{
		this.SetZoomCameraFov();
		this.zoomBlur.blurSize = this.blurStrenght;
		GameController.instance.SetBokehSize(Mathf.Lerp(1.3f, 1f, this.zoomNormalized), 1f);
		CameraHolder.instance.SetFPSCamFov(Mathf.Lerp(zoomInFov - 3f, zoomInFov, this.zoomNormalized));
		this.fpsController.sensitivityXMult = this.fpsController.sensitivityYMult = ModificatorsManager.Instance.GetFloat("ZoomedAimSensitivityMult") * desiredFOV;
	}

	private void HandleZoom()
	{
		if (!(this.zoomStatus == ZoomStatus.Zoomed))
		{
			return;
		}
		this.SetupZoomCamera();
	}

	/// <summary>
	/// Returns true when input is blocked or the zoom hit a limit, and false while it stays inside
	/// the range. For example, with max 10, current 9.5 and delta 1, the zoom clamps to 10 and the
	/// method returns true.
	/// </summary>
	public bool ZoomWithJoystick(float delta)
	{
		var proceed = GameController.inGameControlActive && TutorialManager.StepIsDone(TutorialStep.TouchZoomBtn);
		if (!proceed)
		{
			return true;
		}
		this.CurrentZoom += delta;
		if (this.CurrentZoom > this.gun.maxZoom)
		{
			this.CurrentZoom = this.gun.maxZoom;
			return true;
		}
		if (this.CurrentZoom < this.minimalZoom)
		{
			this.CurrentZoom = this.minimalZoom;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Same clamping as ZoomWithJoystick, gated on the knob tutorial step instead, with no result.
	/// </summary>
	public void ZoomDelta(float value)
	{
		var proceed = GameController.inGameControlActive && TutorialManager.StepIsDone(TutorialStep.TouchZoomKnob);
		if (!proceed)
		{
			return;
		}
		this.CurrentZoom += value;
		if (this.CurrentZoom < this.minimalZoom)
		{
			this.CurrentZoom = this.minimalZoom;
		}
		if (this.CurrentZoom > this.gun.maxZoom)
		{
			this.CurrentZoom = this.gun.maxZoom;
		}
	}

	/// <summary>
	/// Steps zoom by 2 in the sign's direction, and only while the current zoom is inside the
	/// range. Unlike the float overload, this one has no tutorial gate.
	/// </summary>
	public void ZoomDelta(int plus)
	{
		var proceed = GameController.inGameControlActive;
		if (!proceed)
		{
			return;
		}
		if (plus > 0)
		{
			if (this.CurrentZoom < this.gun.maxZoom)
			{
				this.CurrentZoom += 2f;
			}
		}
		else if (this.CurrentZoom > this.minimalZoom)
		{
			this.CurrentZoom -= 2f;
		}
	}

	public void ZoomOutGun()
	{
		this.ZoomOut();
	}

	/// <summary>
	/// Restarts the zoom-in blur from zero, replacing any blur already running.
	/// </summary>
	internal void GunViewPlayZoomIn()
	{
		PlayerMoveController.instance.ResetToDefault();
		if (this.blurCoro != null)
		{
			StopCoroutine(this.blurCoro);
		}
		
		blurCoro = this.BlurInZoom();
		StartCoroutine(blurCoro);
		this.weaponEffects.PlayZoomSound();
	}

	internal void GunViewPlayZoomOut()
	{
		if (this.blurCoro != null)
		{
			StopCoroutine(this.blurCoro);
		}
		blurCoro = this.BlurOutZoom();
		StartCoroutine(blurCoro);
		this.weaponEffects.PlayZoomSound();
	}

	/// <summary>
	/// Reads the state before ReloadState overwrites it. Idle or Shot means the reload began
	/// unzoomed; anything else uses the zoomed speed.
	/// </summary>
	private float GetReloadSpeed()
	{
		if (this.weaponState == WeaponState.Idle || this.weaponState == WeaponState.Shot)
		{
			return this.gun.reloadUnzoomedSpeed;
		}
		return this.gun.reloadZoomedSpeed;
	}

	/// <summary>
	/// The speed must be read before the state becomes Reload. It drives both the animator and the
	/// reload sound.
	/// </summary>
	internal void ReloadState()
	{
		var reloadSpeed = GetReloadSpeed();
		this.weaponAnimator.SetFloat(this.reloadSpeedHash, reloadSpeed);
		this.weaponState = WeaponState.Reload;
		GameGUI.EnableGUIElements();
		GameGUI.EnableGUIElement(GUIManager.ElementType.crosshair);
		this.weaponEffects.PlayReloadSound(reloadSpeed);
	}

	internal void ShootState()
	{
		this.weaponState = WeaponState.Shot;
	}

	internal void BoltState()
	{
		this.weaponEffects.PlayReloadSound(this.gun.boltSpeed, boltActionSoundSample);
		GameGUI.EnableGUIElements();
		this.weaponState = WeaponState.Bolt;
	}

	/// <summary>
	/// Re-enables time control, then lets the GUI run its scope zoom-out and call DeactivateScope
	/// when it finishes.
	/// </summary>
	public void ZoomOut()
	{
		this.timeManipulationEnabled = true;
		GameGUI.instance.GUIScopeZoomOut(DeactivateScope);
	}

	/// <summary>
	/// Marks the weapon unzoomed, which fires onScopeDisabled, and triggers the unzoom animation
	/// for this scope. It also shows the gun model again and turns infravision off.
	/// </summary>
	private void DeactivateScope()
    {
        zoomStatus = ZoomStatus.UnZoomed;
        weaponAnimator.SetUnzoomTrigger(scopeNo);
        GameGUI.HideScope();
        fpsController.SetGunVisible(true);
        InfraVisionHelper.TurnOffInravision(false);
    }
    
    /// <summary>
    /// During a QTE the scope is not shown; the weapon is only marked unzoomed.
    /// </summary>
    public void ActiveZoom()
    {
		if(QTEManager.IsActive())
		{
			zoomStatus = ZoomStatus.UnZoomed;
			
			return;

		}
        GameGUI.ShowScope();
        InfraVisionHelper.TryTurnOnInfravision();
        fpsController.SetGunVisible(false);
        zoomStatus = ZoomStatus.Zoomed;
        GameGUI.instance.GUIScopeZoomIn();
		// In the infravision tutorial, the first zoom-in freezes time, stops it from unfreezing
		// and moves the tutorial to its next step.
		if (TutorialManager.infravisionStep == InfravisionTutStep.WaitForZoomIn)
		{
			PersistentSingleton<TimeManager>.Instance.canUnfreeze = false;
			TimeManager.FreezeTime();
			TutorialManager.ChangeInfravisionStep(InfravisionTutStep.TurnOnInfravision);
		}
		
		if (TutorialManager.infravisionStep == InfravisionTutStep.InfravisionTutorialDone)	
			TutorialElementsHolder.Instance.SetElement(3, "tutorial_27", true,
			    UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.Relative, 0, Global.MenuPages.Ingame);
    }

	public void ForceZoomOut()
	{
		this.zoomed = false;
		this.ZoomOut();
	}

	/// <summary>
	/// Blur rises in three phases with a shrinking multiplier. With strength 2: at progress 0.25,
	/// Lerp(0,8,0.25) = 2; at 0.75, Lerp(0,4,0.75) = 3; at 0.95 or more, downsample becomes 2 and
	/// blur is about 1.9. FOV moves from zoomOutFov to the zoomed FOV along zoomCurve.
	/// </summary>
	private void BlurIn(float progress)
	{
		if (progress >= 0.95f)
		{
			CameraHolder.instance.DisableFpsCamTransparentLayer();
			this.zoomBlur.downsample = 2;
			this.zoomBlur.blurSize = Mathf.Lerp(0f, this.blurStrenght, progress);
		}
		else if (progress > 0.5f)
		{
			this.zoomBlur.downsample = 1;
			this.zoomBlur.blurSize = Mathf.Lerp(0f, this.blurStrenght * 2f, progress);
		}
		else
		{
			this.zoomBlur.blurSize = Mathf.Lerp(0f, this.blurStrenght * 4f, progress);
		}
		weaponEffects.SetBlendAmount(progress);
		// The bokeh amount runs from -0.4 at progress 0 to 1 at progress 1.
		GameController.instance.SetBokehSize(Mathf.Lerp(1.3f, 1f, this.zoomNormalized), progress - 0.4f * (1f - progress));
		CameraHolder.instance.SetFPSCamFov(Mathf.Lerp(zoomOutFov, Mathf.Lerp(zoomInFov - 3f, zoomInFov, zoomNormalized), zoomBlur.zoomCurve.Evaluate(progress)));
	}

	/// <summary>
	/// Mirrors BlurIn. The transparent layer comes back in the first half, and at progress 1 the
	/// blur is 0 with downsample 0. The bokeh amount falls from 1.4 to 0.
	/// </summary>
	private void BlurOut(float progress)
	{
		if (progress >= 0.95f) {
			this.zoomBlur.downsample = 0;
			this.zoomBlur.blurSize = Mathf.Lerp(this.blurStrenght * 4f, 0f, progress);
		} else if (progress > 0.5f) {
			this.zoomBlur.downsample = 1;
			this.zoomBlur.blurSize = Mathf.Lerp(this.blurStrenght * 2f, 0f, progress);
		} else {
			CameraHolder.instance.EnableFpsCamTransparentLayer();
			this.zoomBlur.blurSize = Mathf.Lerp(this.blurStrenght, 0f, progress);
		}
		weaponEffects.SetBlendAmount(progress);
		GameController.instance.SetBokehSize(Mathf.Lerp(1.3f, 1f, this.zoomNormalized), (1f - progress) * 1.4f);
		CameraHolder.instance.SetFPSCamFov(Mathf.Lerp(Mathf.Lerp(zoomInFov - 3f, zoomInFov, this.zoomNormalized), zoomOutFov, zoomBlur.zoomCurve.Evaluate(progress)));
	}

	/// <summary>
	/// Progress advances by timeScale * deltaTime / 0.45, so the effect lasts about 0.45 seconds at
	/// timeScale 1 and stalls while timeScale is 0. It ends with DisableBlur.
	/// </summary>
	public IEnumerator BlurOutZoom()
	{
		this.isZooming = true;
		float t = 0f;
		this.weaponEffects.PrepareZoomOutLutAnim();
		while (t < 1f) 
		{
			this.BlurOut(Mathf.Clamp01(t));
			this.weaponShootHelper.scope.alphaManager.SetRendererAlpha(1f - t);
			t += this.timeScale * Time.deltaTime / 0.45f;
			yield return null;
		}
		DisableBlur();
		yield break;
	}
 
	/// <summary>
	/// BlurOut(1) snaps every blended value to its unzoomed end, so calling this mid-transition
	/// leaves nothing halfway. It also clears isZooming.
	/// </summary>
	public void DisableBlur()
	{
		GameController.instance.DisableBokeh();
		this.BlurOut(1f);
		this.weaponEffects.EndZoomOutLutAnim();
		CameraHolder.instance.DisableBlur();
		this.weaponShootHelper.ChangeScopeState(false);
		this.zoomBlur.enabled = false;
		this.isZooming = false;
	}

	/// <summary>
	/// Snapshots the zoom and enables the bokeh, camera blur and scope, then blends in. isZooming
	/// stays set at the end; ZoomedState or DisableBlur clears it.
	/// </summary>
	public IEnumerator BlurInZoom()
	{
		zoomBlur.enabled = true;
		isZooming = true;
		this.desiredZoom = CurrentZoom;
		GameController.instance.SetBokehSize(0f, 0f);
		GameController.instance.EnableBokeh();
		CameraHolder.instance.EnableBlur();
		this.weaponShootHelper.ChangeScopeState(true);
		float t = 0f;
		this.weaponEffects.PrepareZoomInLutAnim();
		while (t < 1f)
		{
			this.BlurIn(Mathf.Clamp01(t));
			this.weaponShootHelper.scope.alphaManager.SetRendererAlpha(t);
			t += this.timeScale * Time.deltaTime / 0.45f;
			yield return null;
		}
		this.BlurIn(1f);
		this.weaponEffects.EndZoomInLutAnim();
		yield break;
	}

	/// <summary>
	/// Toggles the scope when the state allows a transition. Otherwise it tries to queue the zoom
	/// until Idle. Tutorial locks and disabled control make it a no-op.
	/// </summary>
	public void Zoom()
    {
		var canTransition = CanZoom();
		if (!canTransition)
			return;

		if (TutorialManager.infravisionStep == InfravisionTutStep.TouchZoomButton)
		{
			GameController.inGameControlActive = false;
			TutorialManager.ChangeInfravisionStep(InfravisionTutStep.WaitForZoomIn);
		}
		
		if (this.CanTransition())
        {
            GameGUI.instance.zoomBtn.Deactivate();
            // zoomed records the requested side of the toggle, so a second call zooms out.
            zoomed = !zoomed;
            if (zoomed)
            {
                ResetQueuedZoom();
                ZoomIn();
                EventExtensions.EventExtensions.Fire(onScopeEnabledStart);
            }
            else
            {
                HandleZoomOutTutorial();
                ZoomOutGun();
                EventExtensions.EventExtensions.Fire(onScopeDisabledStart);
                weaponState = WeaponState.ZoomOut;
                GameGUI.DisableGUIElements(GUIManager.ElementType.energy, GUIManager.ElementType.life,
                    GUIManager.ElementType.fastMoveButton, GUIManager.ElementType.knob);
                WaitForIdle();
            }
        }
        else
        {
            TryQueueZoom();
        }
    }

    /// <summary>
    /// Queues only while the crosshair is shown. The queued call re-runs Zoom, passing its checks
    /// again, once the state is Idle.
    /// </summary>
    private void TryQueueZoom()
    {
		var guiElement = GameGUI.GetElementState(GUIManager.ElementType.crosshair);
		if (guiElement) {
            queuedZoom = true;
            GameGUI.instance.zoomBtn.Activate();
            WaitForIdleState(Zoom);
        }
    }

    /// <summary>
    /// Zooms out without the tutorial, GUI or event handling that Zoom performs.
    /// </summary>
    public void ZoomRestart()
    {
        GameGUI.instance.zoomBtn.Deactivate();
        ZoomOutGun();
        weaponState = WeaponState.ZoomOut;
    }

	/// <summary>
	/// Sets the ZoomIn state, then fires the scope-specific zoom trigger and hides HUD elements.
	/// The HUD returns when the state reaches Zoomed.
	/// </summary>
	private void ZoomIn()
    {
        weaponState = WeaponState.ZoomIn;
        if (TutorialManager.CurrentStep(TutorialStep.TouchZoomBtn))
        {
            TutorialManager.ChangeStep(TutorialStep.TouchZoomKnob);
            SwrveEventsController.SendEventOnce("tutorial.gameplay_basics.step04_zoom_tap");
        }
        
        weaponAnimator.SetZoomTrigger(scopeNo);
        
        SwrveUserAttributesManager.zoomUsed++;
        if (TutorialManager.infravisionStep == InfravisionTutStep.TouchZoomButton) 
		{
			FPSController.instance.DisableAim();
			timeManipulationEnabled = false;
			TimeManager.FreezeTime();
		}
        GameGUI.DisableGUIElements(GUIManager.ElementType.energy, GUIManager.ElementType.life,
            GUIManager.ElementType.fastMoveButton, GUIManager.ElementType.knob);
        WaitForZoomedState();
    }

    /// <summary>
    /// Blocked while in-game control is off or either tutorial holds zoom.
    /// </summary>
    private bool CanZoom()
    {
		return GameController.inGameControlActive && !IsMainTutorialLock() && !IsInfravisionTutorialLock();
    }

    /// <summary>
    /// Holds zoom from the start of the infravision tutorial until its AimAtTarget step, unless the
    /// tutorial was already completed.
    /// </summary>
    private bool IsInfravisionTutorialLock()
	{
		return TutorialManager.InfraStepIsDone(InfravisionTutStep.NotTrigerred)
			   && !TutorialManager.InfraStepIsDone(InfravisionTutStep.AimAtTarget)
			   && !TutorialManager.completedEvents.Contains(TutorialEvent.InfraTutorialComplete);
	}

    /// <summary>
    /// Before the main tutorial is done, zoom is held until the move buttons are used, and again
    /// after the zoom-out step.
    /// </summary>
    private bool IsMainTutorialLock()
	{
		return !TutorialManager.StepIsDone(TutorialStep.GoToMainMenu) &&
		       (!TutorialManager.StepIsDone(TutorialStep.UseMoveButtons) ||
		        TutorialManager.StepIsDone(TutorialStep.ZoomOut));
	}

    public bool CanTransition()
    {
        return this.weaponState == WeaponState.Idle || weaponState == WeaponState.Zoomed;
    }

    private void HandleZoomOutTutorial()
    {
        if (!TutorialManager.StepIsDone(TutorialStep.ZoomOut) && TutorialManager.StepIsDone(TutorialStep.TouchMoveButtons))
        {
            TutorialManager.ChangeStep(TutorialStep.TouchZoomBtn);
        }

        if (TutorialManager.infravisionStep == InfravisionTutStep.InfravisionTutorialDone)
        {
            TutorialElementsHolder.Instance.HideCurrentElement();
        }
    }

	/// <summary>
	/// Only from Idle or Zoomed. A zoomed reload zooms out first and, with autoZoomIn, queues a
	/// zoom back in after the reload. Control and GUI return once the state reaches Idle.
	/// </summary>
	public void Reload()
	{
		var canReload = CanReload();
		if (canReload)
		{
            SwrveUserAttributesManager.userTrigeredReloads++;
            if (this.zoomStatus == ZoomStatus.Zoomed)
			{
				this.ForceZoomOut();
				
				this.weaponAnimator.SetTrigger(this.reloadTriggerhash);
				if (this.autoZoomIn)
				{
					this.queuedZoom = true;
					GameGUI.instance.zoomBtn.Activate();
					this.WaitForIdleState(Zoom);
				}
			}
			else
			{
				this.weaponAnimator.SetTrigger(this.reloadTriggerhash);
			}
			this.weaponState = WeaponState.Reload;
			GameGUI.DisableGUIElements(GUIManager.ElementType.energy, GUIManager.ElementType.life,
				GUIManager.ElementType.crosshair, GUIManager.ElementType.fastMoveButton,
				GUIManager.ElementType.knob);
			this.WaitForIdle();
		}
	}

	private bool CanReload()
	{
		return this.weaponState == WeaponState.Idle || this.weaponState == WeaponState.Zoomed;
	}

	/// <summary>
	/// Counts the reload and refills the magazine.
	/// </summary>
	public void ReloadComplete()
	{
        SwrveUserAttributesManager.totalReloads++;
		SetAmmo();
	}

	/// <summary>
	/// Idle is set only after the animator's base layer leaves its transition, so actions are not
	/// accepted mid-blend.
	/// </summary>
	public void IdleState()
	{
		this.StartCoroutine(IdleStateC());
	}

	private IEnumerator IdleStateC()
	{
		while (!this.IsNotTransition())
		{
			yield return null;
		}
		this.SetIdleState();
		yield break;
	}

	private void SetIdleState()
	{
		this.weaponState = WeaponState.Idle;
	}

	private bool IsNotTransition()
	{
		return !this.weaponAnimator.animator.IsInTransition(0);
	}

	/// <summary>
	/// Clearing isZooming lets Update start the per-frame zoom setup; ActiveZoom then shows the
	/// scope.
	/// </summary>
	public void ZoomedState()
	{
		this.weaponState = WeaponState.Zoomed;
		this.isZooming = false;
		ActiveZoom();
	}

	public bool IsInState(WeaponState state)
	{
		return weaponState == state;
	}

	private void WaitForZoomedState()
	{
		this.StartCoroutine(WaitForZoomedC());
	}

	/// <summary>
	/// Polls each frame until Zoomed, then restores GUI. ResetWeaponState cancels it by stopping
	/// all coroutines.
	/// </summary>
	private IEnumerator WaitForZoomedC()
	{
		while (this.weaponState != WeaponState.Zoomed)
		{
			yield return null;
		}
		GameGUI.EnableGUIElements();
		yield break;
	}

	private void WaitForIdleState(Action OnComplete)
	{
		this.StartCoroutine(WaitForIdleStateC(OnComplete));
	}

	/// <summary>
	/// Several waits can stack, and each runs its own callback once the state is Idle.
	/// </summary>
	private IEnumerator WaitForIdleStateC(Action OnComplete)
	{
		while (this.weaponState != WeaponState.Idle)
		{
			yield return null;
		}
		OnComplete();
		yield break;
	}

	/// <summary>
	/// A shot raises an alert unless silent shot is active, in which case the buff is consumed
	/// instead. PostShoot fires either way.
	/// </summary>
	internal void QTEShoot()
	{
		if (!GameStatusHolder.silentShotActive)
		{
			AlertManager.Instance.Alert();
			if (ShootAlertEvent != null)
			{
				EventExtensions.EventExtensions.Fire(ShootAlertEvent);
			}
		}
		else
		{
			ItemsActivateHelper.DisableSilentShotBuff();
		}
		EventExtensions.EventExtensions.Fire(PostShoot);
	}

	/// <summary>
	/// Unlike Shoot, this never lowers the count below zero.
	/// </summary>
	public void QTEAfterShot()
	{
		this.weaponAnimator.SetTrigger(this.shootTriggerHash);
		PlayerData.totalShots++;
		if (this.ammoLeftInMagazine > 0)
		{
			this.ammoLeftInMagazine--;
		}
	}

	public void TryShoot()
	{
		if (IsLocked())
		{
			return;
		}
		if (CanShoot())
		{
			Shoot();
		}
	}

	/// <summary>
	/// Zoomed shots come from the zoom camera; all others come from the FPS camera.
	/// </summary>
	private Camera GetCamera()
    {
        if (zoomStatus == ZoomStatus.Zoomed)
        {
            return CameraHolder.instance.zoomCamera;
        }
        
        return CameraHolder.instance.GetFPSCam();
    }
    
	/// <summary>
	/// Resetting timeElapsed starts the bolt cooldown. Zoomed shots test a straight ray from the
	/// zoom camera; unzoomed shots cast a spread ray through the crosshair's screen position. On a
	/// hit, the kill cam takes over and HandleShot is skipped.
	/// </summary>
	private void Shoot()
	{
		this.timeElapsed = 0f;
		this.ammoLeftInMagazine--;
		PlayerData.totalShots++;
        SwrveUserAttributesManager.nonQTEShoots++;
		var shootsCollision = false;
		var currentCam = GetCamera();

        if (this.zoomStatus == ZoomStatus.Zoomed)
        {
            shootsCollision = BulletHelper.DetectCollision(currentCam.transform, false);    
        }
        else
        {
	        var ray = currentCam.ScreenPointToRay(
		        this.gunController.GetShootPosition(CameraHolder.instance.guiCamera, zoomStatus));
	        shootsCollision = BulletHelper.DetectCollisionWithSpread(new DRCRay(ray), false);
        }
        
        if (shootsCollision)
        {
            GameController.RaiseKillCam();
            var dist = Vector3.Distance(BulletHelper.bestHit.hitPoint, PlayerMoveController.instance.tr.position);
            KillCamShot();
        }
        else
        {
            BulletHelper.DoQuickShot(CameraHolder.instance.GetFPSCamTransform());
            ShowShootEfect(1f);
        }
        if (!shootsCollision)
        {
            HandleShot();
        }
	}

	/// <summary>
	/// Zoomed shots delay the animation so the shot shows through the scope first. The state
	/// becomes Bolt and most HUD elements hide until Idle. Alert and PostShoot then fire as in
	/// QTEShoot.
	/// </summary>
	private void HandleShot()
	{
		if (this.zoomStatus == ZoomStatus.Zoomed)
		{
			StartCoroutine(DelayedShootAnim(zoomDelay));
		}
		else
		{
			ShootAnim();
		}
		
        this.weaponState = WeaponState.Bolt;
		GameGUI.DisableGUIElements(GUIManager.ElementType.energy, GUIManager.ElementType.life,
			GUIManager.ElementType.fastMoveButton, GUIManager.ElementType.reloadButton,
			GUIManager.ElementType.zoomButton, GUIManager.ElementType.crosshair,
			GUIManager.ElementType.knob);
		this.WaitForIdle();
		if (!GameStatusHolder.silentShotActive)
		{
			AlertManager.Instance.Alert();
			if (ShootAlertEvent != null)
			{
				EventExtensions.EventExtensions.Fire(ShootAlertEvent);
			}
		}
		else
		{
			ItemsActivateHelper.DisableSilentShotBuff();
		}
		EventExtensions.EventExtensions.Fire(PostShoot);
	}

	/// <summary>
	/// Waits on the Global timeline, so the delay follows time scaling.
	/// </summary>
	private IEnumerator DelayedShootAnim(float delay)
	{
		yield return new TimeWait(TimeManager.Timelines.Global, delay);

		ShootAnim();
	}

	/// <summary>
	/// A zoomed shot leaves the scope before the shot animation, and with autoZoomIn it re-zooms
	/// once the state is Idle.
	/// </summary>
	private void ShootAnim()
	{
		if (this.zoomStatus == ZoomStatus.Zoomed)
		{
			this.ForceZoomOut();
			
			this.weaponAnimator.SetTrigger(this.shootTriggerHash);
			if (this.autoZoomIn)
			{
				this.queuedZoom = true;
				GameGUI.instance.zoomBtn.Activate();
				this.WaitForIdleState(Zoom);
			}
		}
		else
		{
			this.weaponAnimator.SetTrigger(this.shootTriggerHash);
		}
	}

	public void KillCamShot(bool test = false, float dist = 0)
	{
		GameController.instance.StartKillCam();
	}

	/// <summary>
	/// Locked when control is off, or the main tutorial is unfinished and not on its shoot step. It
	/// is also locked during the infravision tutorial until infravision is turned on, unless that
	/// tutorial was already completed.
	/// </summary>
	private bool IsLocked()
	{
		bool compareResult;
		
		if (!GameController.inGameControlActive || (!TutorialManager.StepIsDone(TutorialStep.GoToMainMenu) && !TutorialManager.CurrentStep(TutorialStep.ShootAndKill)) ||
			TutorialManager.InfraStepIsDone(InfravisionTutStep.NotTrigerred) && !TutorialManager.InfraStepIsDone(InfravisionTutStep.TurnOnInfravision) && !TutorialManager.completedEvents.Contains(TutorialEvent.InfraTutorialComplete))
		{
			compareResult = true;
		}
		else
		{
			compareResult = false;
		}
		
		return compareResult;
	}

	/// <summary>
	/// Needs the bolt time elapsed, no base-layer transition and no pending ZoomIn. The animator
	/// must also be in Idle, or in Zoomed while zoomStatus is Zoomed. For example, with boltTime
	/// 1.2 at timeScale 0.5, that takes 2.4 real seconds.
	/// </summary>
	private bool CanShoot()
	{
		AnimatorStateInfo animatorStateInfo = this.weaponAnimator.animator.GetCurrentAnimatorStateInfo(0);
		bool compareResult;
		if (this.timeElapsed > this.gun.boltTime && !this.weaponAnimator.animator.IsInTransition(0) && !this.weaponAnimator.animator.GetBool(this.zoomInHash))
		{
			if (animatorStateInfo.fullPathHash == this.idleState || (animatorStateInfo.fullPathHash == this.zoomedState && this.zoomStatus == ZoomStatus.Zoomed))
			{
				compareResult = true;
				return compareResult;
			}
		}
		compareResult = false;
		return compareResult;
	}

	/// <summary>
	/// The second argument tells the effect whether the weapon is in the Zoomed state.
	/// </summary>
	public void ShowShootEfect(float playbackSpeed = 0.1f)
	{
		this.weaponEffects.ShootEffect(playbackSpeed, this.weaponState == WeaponState.Zoomed);
	}

	public void SetTimeEvents()
	{
		PersistentSingleton<TimeManager>.Instance.RegisterItem(TimeManager.Timelines.Global, this, false);
	}

	public void UnSetTimeEvents()
	{
		PersistentSingleton<TimeManager>.Instance.UnregisterItem(TimeManager.Timelines.Global, this);
	}

	/// <summary>
	/// StopTime, StartTime and SetTime apply the timeline speed to both the animator and timeScale,
	/// unless time control is disabled.
	/// </summary>
	public void StopTime(TimeManager.Timelines from)
	{
		if (timeManipulationEnabled)
		{
			this.weaponAnimator.SetSpeed(0f);
			this.timeScale = 0f;
		}
	}

	public void StartTime(TimeManager.Timelines from, float time)
	{
		if (timeManipulationEnabled)
		{
			this.weaponAnimator.SetSpeed(time);
			this.timeScale = time;
		}
	}

	public void SetTime(TimeManager.Timelines from, float time)
	{
		if (timeManipulationEnabled)
		{
			this.weaponAnimator.SetSpeed(time);
			this.timeScale = time;
		}
	}

	public void ResetToDefault()
	{
		Reset();
	}

	/// <summary>
	/// Registers for resets now and again on every game restart.
	/// </summary>
	private void Awake()
	{
		Register();
		GameController.RestartGame += Register;
	}

	private void OnDestroy()
	{
		Unregister();
		GameController.RestartGame -= Register;
	}

	/// <summary>
	/// Unregistering first keeps repeated Register calls from adding duplicate entries.
	/// </summary>
	private void Register()
	{
		Unregister();
		ResetHandler.Register(this);
	}

	private void Unregister()
	{
		ResetHandler.Unregister(this);
	}

	/// <summary>
	/// Time events and the QTE-end handler follow the enabled state of the component.
	/// </summary>
	public void OnEnable()
	{
		SetTimeEvents();
		QTEManager.onQTEEnded += QTEEnded;
	}

	public void OnDisable()
	{
		if (!this.isQuiting)
		{
			UnSetTimeEvents();
		}
		QTEManager.onQTEEnded -= QTEEnded;
	}
}
