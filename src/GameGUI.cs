/*
 * Runs the in-game HUD and the in-game tutorials for the shooter view. It is a singleton
 * MonoBehaviour: it toggles the crosshair, scope and top bar, spawns hit-info clouds and animates
 * the scope's scale. It also reacts to TutorialManager step events by dimming, enabling or hiding
 * entries of the `elements` array by index and by placing hint bubbles. Init must set the static
 * instance before LateInit, since LateInit subscribes the tutorial handlers and every static
 * helper reaches the array through that instance. OnDestroy removes those handlers and clears the
 * instance. Several tutorial steps start coroutines by string name, so later steps can stop them
 * by the same name; each of these waits for player input with a 10-second timeout and falls back
 * to an earlier step.
 */
using System.Collections;
using System.Collections.Generic;
using MIVEFEN.ProjectModificators;
using UnityEngine;
using Cinemachine;
using Object = UnityEngine.Object;

public class GameGUI : MonoBehaviour, IReset
{
	/// <summary>
	/// Assigned in Init and set to null in OnDestroy. Every static helper below dereferences it, so
	/// they only work between those two calls.
	/// </summary>
	public static GameGUI instance;

	public bool isScopeActive = true;

	public EnemyDetect enemyDetect;

	/// <summary>
	/// Indexed by fixed integers throughout the tutorial code (0, 2, 3, 4, 5, 6, 8, 9, 10 appear
	/// below). Each index used must exist in the inspector array, or the call throws
	/// IndexOutOfRangeException.
	/// </summary>
	public GUIElement[] elements;

	public GameObject scope;

	public GameObject moveButtons;

	public RenderTexture rt;

	public Crosshair crossHair;

	public TopBarController topBarController;

	public ItemUsageTutorial rechargerFake;

	public ItemUsageTutorial crystalBulletFake;

	public HitInfoCloud cloudPrefab;

	public GUIElementZoomBtn zoomBtn;

	public Transform scopeGUI;

	public AnimationCurve scopeScaleInCurve;

	public AnimationCurve scopeScaleOutCurve;

	public float animTime = 0.2f;

	/// <summary>
	/// Holds the scope scale coroutine that is currently running. GUIScopeZoomIn and
	/// GUIScopeZoomOut stop it before starting a new one, so two animations never write the scale
	/// at once.
	/// </summary>
	[HideInInspector] public IEnumerator scopeAnimIEnumerator;

	public GameObject Buttons;

	public GameObject Scope;

	/// <summary>
	/// Set by MoveJoystickValueChanged and cleared when the TouchMoveButtons and UseMoveButtons
	/// steps begin. WaitForMoveJoystickMove reads it.
	/// </summary>
	private bool movedLeft;

	private bool movedRight;

	/// <summary>
	/// Sums zoom knob deltas in the direction the current tutorial step asks for. ZoomKnobTut
	/// resets it to 0 on any delta of the opposite sign. WaitForZoomIn and WaitForZoomOut end early
	/// once it passes +300 or -300.
	/// </summary>
	public float zoomVal;

	public Transform preRenderPos;

	private bool canShowCrosshair;

	public void DisableCrosshair()
	{
		crossHair.DisableCrosshair();
	}

	public void EnableCrosshair()
	{
		crossHair.EnableCrosshair();
	}

	public void HideCrosshair()
	{
		crossHair.HideCrosshair();
	}

	public void ShowCrosshair()
	{
		crossHair.ShowCrosshair();
	}

	/// <summary>
	/// Subscribes to Weapon's static scope events while enabled, and OnDisable removes the same
	/// handlers. This pairing keeps enable/disable cycles from stacking duplicate handlers on the
	/// static events.
	/// </summary>
	private void OnEnable()
	{
		Weapon.onScopeEnabledStart += ScopeOn;
		Weapon.onScopeDisabled += ScopeOff;
	}

	private void OnDisable()
	{
		Weapon.onScopeEnabledStart -= ScopeOn;
		Weapon.onScopeDisabled -= ScopeOff;
	}

	/// <summary>
	/// Both top bar methods activate the bar. They differ only in its local z: -7 here and 10 in
	/// ShowTopBar.
	/// </summary>
	public void ShowTopBarLoader()
	{
		topBarController.gameObject.SetActive(true);
		topBarController.transform.localPosition = new Vector3(0f, 1f, -7f);
	}

	public void ShowTopBar()
	{
		topBarController.gameObject.SetActive(true);
		topBarController.transform.localPosition = new Vector3(0f, 1f, 10f);
	}

	public void HideTopBar()
	{
		topBarController.gameObject.SetActive(false);
	}

	/// <summary>
	/// Goes through the static instance rather than `this`, so it acts on whichever GameGUI Init
	/// registered last.
	/// </summary>
	private void ScopeOn()
	{
		instance.HideCrosshair();
	}

	private void ScopeOff()
	{
		instance.ShowCrosshair();
	}

	/// <summary>
	/// Instantiates a fresh cloud from the prefab on every call. The cloud places and fills itself
	/// through Show; this class keeps no reference to it.
	/// </summary>
	internal void CreateHitCloud(Transform transform, HitBox hit)
	{
		HitInfoCloud hitInfoCloud = Object.Instantiate<HitInfoCloud>(cloudPrefab);
		hitInfoCloud.Show(transform, hit);
	}

	internal void CreateHitCloud(Vector3 hitPos, HitBoxType hitType, int bonusGold)
	{
		HitInfoCloud hitInfoCloud = Object.Instantiate<HitInfoCloud>(cloudPrefab);
		hitInfoCloud.Show(hitPos, hitType, bonusGold);
	}

	/// <summary>
	/// Brings the scope into view by moving it to local (0, 0, 0.5); HideScope parks it at (1000,
	/// 1000, 1000) instead of deactivating it. The move buttons and the zoom camera are switched in
	/// the opposite sense to the scope. Needs both GameGUI.instance and CameraHolder.instance to be
	/// set.
	/// </summary>
	public static void ShowScope()
	{
		instance.isScopeActive = false;
		instance.scope.transform.localPosition = new Vector3(0f, 0f, 0.5f);
		instance.moveButtons.SetActive(false);
		CameraHolder.instance.zoomCamera.enabled = true;
	}

	public static void HideScope()
	{
		instance.isScopeActive = false;
		instance.scope.transform.localPosition = new Vector3(1000f, 1000f, 1000f);
		instance.moveButtons.SetActive(true);
		instance.ShowCrosshair();
		CameraHolder.instance.zoomCamera.enabled = false;
	}

	/// <summary>
	/// StartCoroutine cannot run on an inactive GameObject, so the animation only starts when this
	/// object is active in the hierarchy. When it is inactive, nothing starts and OnComplete is
	/// never called.
	/// </summary>
	internal void GUIScopeZoomOut(System.Action OnComplete)
	{
		if (gameObject.activeInHierarchy)
		{
			if (scopeAnimIEnumerator != null)
			{
				StopCoroutine(scopeAnimIEnumerator);
			}
			scopeAnimIEnumerator = ScopeZoomOutC(OnComplete);
			StartCoroutine(scopeAnimIEnumerator);
		}
	}

	internal void GUIScopeZoomIn()
	{
		if (gameObject.activeInHierarchy)
		{
			if (scopeAnimIEnumerator != null)
			{
				StopCoroutine(scopeAnimIEnumerator);
			}
			scopeAnimIEnumerator = ScopeZoomInC();
			StartCoroutine(scopeAnimIEnumerator);
		}
	}

	/// <summary>
	/// Recovers progress from the current scale, t = (scale - 0.9) * 10. For example, a scale of
	/// 0.95 gives t = 0.5, so a zoom that was interrupted halfway resumes from there. Each frame t
	/// grows by deltaTime / animTime, so a full sweep from 0.9 to 1 takes animTime seconds (0.2 by
	/// default). The scale is 1 - 0.1 * curve(t); it matches the starting scale only where the
	/// curve is near 1 - t. If the scale is already 1 or more, t starts at 1 or above, the loop is
	/// skipped and the scale snaps to 1.
	/// </summary>
	private IEnumerator ScopeZoomInC()
	{
		float minimalScale = 0.9f;
		var num = scopeGUI.localScale.x - minimalScale;
		var t = num*10f;
		var scaleAmount = 1f - minimalScale;
		while (t < 1f)
		{
			num = scaleAmount*scopeScaleInCurve.Evaluate(t);
			scopeGUI.transform.localScale = Vector3.one*(1f - num);
			t += Time.deltaTime/animTime;
			yield return null;
		}
		scopeGUI.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Mirror of ScopeZoomInC, running t down toward 0 with the out curve. It finishes at scale 0.9
	/// and then calls OnComplete, which must not be null. A scope already at 0.9 gives t = 0, skips
	/// the loop and calls OnComplete in the same frame.
	/// </summary>
	private IEnumerator ScopeZoomOutC(System.Action OnComplete)
	{
		float minimalScale = 0.9f;
		var num = scopeGUI.localScale.x - minimalScale;
		var t = num*10f;
		var scaleAmount = 1f - minimalScale;
		while (t > 0f)
		{
			num = scaleAmount*scopeScaleOutCurve.Evaluate(t);
			scopeGUI.transform.localScale = Vector3.one*(1f - num);
			t -= Time.deltaTime/animTime;
			yield return null;
		}
		scopeGUI.transform.localScale = Vector3.one*minimalScale;
		OnComplete();
	}

	/// <summary>
	/// Must run before LateInit and before any static helper, because all of them read `instance`.
	/// </summary>
	public void Init()
	{
		instance = this;
	}

	/// <summary>
	/// The crosshair is initialised in every case. The tutorial subscriptions are skipped entirely
	/// once every tutorial is done. The main step handler is added only while the main tutorial is
	/// unfinished, but the four triggered-tutorial handlers are added whenever any tutorial
	/// remains. These use +=, so a second LateInit call would register every handler twice.
	/// </summary>
	public void LateInit()
	{
		crossHair.Init();
		if (TutorialManager.IsAllDone())
		{
			return;
		}
		if (!TutorialManager.IsMainDone())
		{
			TutorialManager.StepChangedEvent += TutorialStepChanged;
		}
		TutorialManager.RechargerStepChangedEvent += RechargerTutorialChanged;
		TutorialManager.InfravisionStepChangedEvent += InfravisionTutorialChanged;
		TutorialManager.QTEStepChangedEvent += QTETutorialChanged;
		TutorialManager.BoostStepChangedEvent += BoostTutorialChanged;
	}

	/// <summary>
	/// In C#, removing a delegate that was never added does nothing. Because of that, all five
	/// tutorial handlers can be removed here whatever LateInit subscribed. The ResetHandler
	/// registration made in Awake is undone here as well.
	/// </summary>
	private void OnDestroy()
	{
		TutorialManager.RechargerStepChangedEvent -= RechargerTutorialChanged;
		TutorialManager.StepChangedEvent -= TutorialStepChanged;
		TutorialManager.InfravisionStepChangedEvent -= InfravisionTutorialChanged;
		TutorialManager.QTEStepChangedEvent -= QTETutorialChanged;
		TutorialManager.BoostStepChangedEvent -= BoostTutorialChanged;
		ResetHandler.Unregister(this);
		instance = null;
	}

	/// <summary>
	/// Started by name, so a string-based StopCoroutine in TutorialStepChanged can stop it. Loops
	/// until both directions have been used or 10 seconds pass.
	/// </summary>
	private IEnumerator WaitForMoveJoystickMove()
	{
		float timer = 0f;
		while ((!movedLeft || !movedRight) && timer < 10f)
		{
			// XOR is true while exactly one direction has been used, so the first-direction event
			// is sent on each of those frames until the second direction arrives.
			if (movedLeft ^ movedRight)
			{
				SwrveEventsController.SendEventOnce("tutorial.gameplay_basics.step02_move_joystick_1stDirection");
			}
			timer += Time.deltaTime;

			yield return null;
		}
		// If both directions were used within 10 seconds, the tutorial moves on to the zoom
		// button. Otherwise it returns to TouchMoveButtons, which clears both flags and rebuilds
		// the hints for another attempt.
		if (timer < 10f)
		{
			TutorialManager.ChangeStep(TutorialStep.TouchZoomBtn);
			SwrveEventsController.SendEventOnce("tutorial.gameplay_basics.step03_move_joystick_2ndDirection");
		}
		else
		{
			TutorialManager.ChangeStep(TutorialStep.TouchMoveButtons);
		}
	}

	/// <summary>
	/// Only the sign matters. Negative marks left and positive marks right; zero changes nothing.
	/// The flags are only ever set to true here; clearing happens in the step handler.
	/// </summary>
	private void MoveJoystickValueChanged(float val)
	{
		if (val < 0f)
		{
			movedLeft = true;
		}
		else if (val > 0f)
		{
			movedRight = true;
		}
	}

	/// <summary>
	/// Finishes when the weapon reaches its gun's maxZoom, when the knob sum reaches 300, or after
	/// 10 seconds. The yield comes before the timer update, so the first check always happens in
	/// the starting frame.
	/// </summary>
	private IEnumerator WaitForZoomIn()
	{
		float timer = 0f;
		while (Weapon.instance.CurrentZoom != Weapon.instance.gun.maxZoom && zoomVal < 300f && timer < 10f)
		{
			yield return null;
			timer += Time.deltaTime;
		}
		// On success it records zoomInCompleted, so a later knob touch in TouchZoomKnob goes
		// straight to ZoomOut. On timeout it returns to TouchZoomKnob and waits for the player to
		// touch the knob again.
		if (timer < 10f)
		{
			TutorialManager.zoomInCompleted = true;
			TutorialManager.ChangeStep(TutorialStep.ZoomOut);
		}
		else
		{
			TutorialManager.ChangeStep(TutorialStep.TouchZoomKnob);
		}
	}

	/// <summary>
	/// Same pattern in reverse. It succeeds when zoom reaches the weapon's minimalZoom or the knob
	/// sum falls to -300, and then moves to TouchToAim.
	/// </summary>
	private IEnumerator WaitForZoomOut()
	{
		float timer = 0f;
		while (Weapon.instance.CurrentZoom != Weapon.instance.minimalZoom && zoomVal > -300f && timer < 10f)
		{
			timer += Time.deltaTime;
			yield return null;
		}
		if (timer < 10f)
		{
			TutorialManager.ChangeStep(TutorialStep.TouchToAim);
		}
		else
		{
			TutorialManager.ChangeStep(TutorialStep.TouchZoomKnob);
		}
	}

	/// <summary>
	/// While the step is TouchZoomKnob, the first knob change only advances the tutorial and its
	/// value is dropped. Otherwise deltas add up in the wanted direction, and any delta of the
	/// wrong sign resets the sum. Example during ZoomIn with deltas 150, 120, -5, 200: the sum goes
	/// 150, 270, 0, 200, so the 300 threshold is not met.
	/// </summary>
	public void ZoomKnobTut(float val)
	{
		if (TutorialManager.CurrentStep(TutorialStep.TouchZoomKnob))
		{
			if (TutorialManager.zoomInCompleted)
			{
				TutorialManager.ChangeStep(TutorialStep.ZoomOut);
			}
			else
			{
				TutorialManager.ChangeStep(TutorialStep.ZoomIn);
			}
			return;
		}
		if (TutorialManager.CurrentStep(TutorialStep.ZoomOut))
		{
			if (val > 0f)
			{
				zoomVal = 0f;
			}
			else
			{
				zoomVal += val;
			}
		}
		else
		{
			if (val < 0f)
			{
				zoomVal = 0f;
			}
			else
			{
				zoomVal += val;
			}
		}
	}

	/// <summary>
	/// Subscribed to the zoom knob's onValueChange in the TouchZoomKnob step and removed in
	/// TouchToAim.
	/// </summary>
	private void ZoomValueChanged(float val)
	{
		ZoomKnobTut(val);
	}

	/// <summary>
	/// Together with MainTutOnFocusLost, this toggles between AimAtTarget and ShootAndKill as the
	/// detector gains or loses a target. TutorialAimAtTarget adds both handlers and
	/// TutorialGoToMenu removes them.
	/// </summary>
	private void MainTutOnDetected()
	{
		if (TutorialManager.step == TutorialStep.AimAtTarget)
		{
			SwrveEventsController.SendEventOnce("tutorial.gameplay_basics.step10_aim_target");
			TutorialManager.ChangeStep(TutorialStep.ShootAndKill);
		}
	}

	private void MainTutOnFocusLost()
	{
		if (TutorialManager.step == TutorialStep.ShootAndKill)
		{
			TutorialManager.ChangeStep(TutorialStep.AimAtTarget);
		}
	}

	public void TutorialGoToMenu()
	{
		EnemyDetect.onDetected -= MainTutOnDetected;
		EnemyDetect.onFocusLost -= MainTutOnFocusLost;
		SwrveEventsController.SendEventOnce("tutorial.gameplay_basics.step11_shoot_tap");
		TutorialManager.ChangeStep(TutorialStep.GoToMainMenu);
	}

	/// <summary>
	/// Clears the detector's flag before subscribing, so the handlers begin from a not-detected
	/// state.
	/// </summary>
	public void TutorialAimAtTarget()
	{
		enemyDetect.detected = false;
		EnemyDetect.onDetected += MainTutOnDetected;
		EnemyDetect.onFocusLost += MainTutOnFocusLost;
		SwrveEventsController.SendEventOnce("tutorial.gameplay_basics.step08_aim_tap");
		SwrveEventsController.SendEventOnce("tutorial.gameplay_basics.step09_aim_swipe");
		TutorialManager.ChangeStep(TutorialStep.AimAtTarget);
	}

	/// <summary>
	/// Infravision counterpart of the main aim handlers. It toggles between AimAtTarget and
	/// TouchZoomButton. The info popup's callbacks add these handlers, and the TurnOnInfravision
	/// step removes them.
	/// </summary>
	private void InfraTutOnDetected()
	{
		if (TutorialManager.infravisionStep == InfravisionTutStep.AimAtTarget)
		{
			SwrveEventsController.SendEventOnce("tutorial.triggered.life_detection.aim_target");
			TutorialManager.ChangeInfravisionStep(InfravisionTutStep.TouchZoomButton);
		}
	}

	private void InfraTutOnFocusLost()
	{
		if (TutorialManager.infravisionStep == InfravisionTutStep.TouchZoomButton)
		{
			TutorialManager.ChangeInfravisionStep(InfravisionTutStep.AimAtTarget);
		}
	}


	public void SetGoToMenuCloud()
	{
		TutorialManager.ChangeStep(TutorialStep.GoToMainMenu);
	}

	private void CloseAndSendEvent(string eventName)
	{
		GUIController.ClosePopup();
		SwrveEventsController.SendEventOnce(eventName);
	}

	/// <summary>
	/// Builds the popup from a key/value Hashtable. The BtnAction, ButtonText and ButtonActive
	/// arrays are matched by index, so button 0 saves PlayerPrefs and quits and button 1 only
	/// closes the popup. In-game control is turned off before the popup opens. The second table
	/// moves the first popup text by the given offset.
	/// </summary>
	private void ShowTutorialExitPopup()
	{
		GameController.inGameControlActive = false;
		var hashtable = new Hashtable();
		hashtable.Add("BtnAction",
			new[]
			{
				new BasicPopupController.PopupButtonAction(
					delegate
					{
						PlayerPrefs.Save();
						Application.Quit();
					}),
				new BasicPopupController.PopupButtonAction(
					delegate
					{
						PopupHelper.ClosePopup();
					})
			});
		hashtable.Add("PopupText", new []{StringManager.GetData("tutorial_28")});
		hashtable.Add("ButtonText", new []{StringManager.GetData("button_quit"), StringManager.GetData("button_continue")});
		hashtable.Add("ButtonActive", new[]{true, true});
		hashtable.Add("IapActive", false);
		var hashtable2 = new Hashtable();
		hashtable2.Add("PopupTextPos.0", new Vector3(0f, -0.05f, -0.01f));
		PopupHelper.CreatePopup(14, hashtable, true, hashtable2);
	}

	/// <summary>
	/// A coroutine that the caller must start. It briefly turns on the scope, hero model and bokeh
	/// so that AssetGPULoader pre-loads the scene with them visible. This is done from two poses,
	/// one frame apart, and then everything is turned back off.
	/// </summary>
	internal IEnumerator PreRender()
	{
		ShowScope();
		GameController.instance.inGameHeroModel.ShowHero();
		GameController.instance.EnableBokeh();
		AssetGPULoader assetLoader = GlobalHelper.SpawnScriptInstance<AssetGPULoader>(PersistentAnchor.Get());
		assetLoader.PreLoadScene(preRenderPos.position, preRenderPos.rotation.eulerAngles);
		yield return null;
		// Subtracting Vector3.back (0, 0, -1) times 10 adds 10 to world z. For example, a position
		// of (2, 0, 5) becomes (2, 0, 15).
		assetLoader.PreLoadScene(transform.position - Vector3.back*10f, transform.rotation.eulerAngles);
		yield return null;
		GameController.instance.inGameHeroModel.HideHero();
		GameController.instance.DisableBokeh();
		HideScope();
	}

	/// <summary>
	/// Waits until the left move button's positioner is active in the hierarchy; if it never
	/// activates, this coroutine never gets further. It then shows elements 3 and 4 at full alpha
	/// and lays out three hints: a general text (0) and left and right arrows (1 and 2) anchored on
	/// the move buttons. The bodies of hints 1 and 2 are hidden, so only their arrows show until
	/// UseMoveButtons reveals one.
	/// </summary>
	private IEnumerator DelayedTouchMoveButtons()
	{
		Transform leftMoveBtn = TutorialPositionersHolder.GetPositionerTr("moveLeftBtn");
		while (!leftMoveBtn.gameObject.activeInHierarchy)
		{
			yield return null;
		}
		GameGUI.SetButtonsVisible(true, 1f, new[] { 3, 4 });
		TutorialElementsHolder.Instance.SetElementIngame(0, "tutorial_0", false, null, UIFloatingElement.UIFloatSide.Left, UIFloatingElement.UIFloatType.Relative, 0, Global.MenuPages.Ingame, new ArrowAnimator.ArrowSetup());
		ArrowAnimator.ArrowSetup arrowSetup = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Left, 1f, 0.08f, false, 0f);
		arrowSetup.targetTR = TutorialElementsHolder.Instance.GetElement(1).arrowMaxLeft;
		TutorialElementsHolder.Instance.SetElementIngame(11, "tutorial_1", false, leftMoveBtn, UIFloatingElement.UIFloatSide.Left, UIFloatingElement.UIFloatType.Relative, 1, Global.MenuPages.Ingame, arrowSetup);
		TutorialElementsHolder.Instance.ResetElementTransform(1);
		arrowSetup = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Right, 1f, 0.08f, false, 0f);
		arrowSetup.targetTR = TutorialElementsHolder.Instance.GetElement(2).arrowMaxRight;
		TutorialElementsHolder.Instance.SetElementIngame(15, "tutorial_1", false, TutorialPositionersHolder.GetPositionerTr("moveRightBtn"), UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.Relative, 2, Global.MenuPages.Ingame, arrowSetup);
		TutorialElementsHolder.Instance.ResetElementTransform(2);
		TutorialElementsHolder.Instance.HideElementBody(1);
		TutorialElementsHolder.Instance.HideElementBody(2);
	}

	/// <summary>
	/// NotStarted and unknown steps return, and the handled steps break; both exits have the same
	/// effect. Many cases reuse the single `arrowSetup` local that is declared in the TouchZoomBtn
	/// case.
	/// </summary>
	private void TutorialStepChanged(TutorialStep step)
	{
		switch (step)
		{
		case TutorialStep.NotStarted:
			return;
		case TutorialStep.TouchMoveButtons:
			// Hides the energy element at alpha 0 and replaces the back action with an empty
			// delegate. Removing before adding the joystick handler keeps exactly one subscription
			// when this step is entered again after a timeout.
			DisableGUIElement(GUIManager.ElementType.energy, 0f);
			Global.onBackAction = delegate
			{
			};
			base.StopCoroutine("WaitForMoveJoystickMove");
			movedLeft = movedRight = false;
			PlayerMoveController.instance.onPlayerMove -= MoveJoystickValueChanged;
			PlayerMoveController.instance.onPlayerMove += MoveJoystickValueChanged;
			StartCoroutine(DelayedTouchMoveButtons());
			break;
		case TutorialStep.UseMoveButtons:
			// StartCoroutine runs the coroutine up to its first yield right away. Its first check
			// therefore sees the flags as they were before the reset below; if both were already
			// set, it advances the step within this call.
			StartCoroutine("WaitForMoveJoystickMove");
			TutorialElementsHolder.Instance.HideElement(0);
			// Whichever direction was already used, its hint is hidden and the body of the other
			// direction's hint is shown, so the player is pointed at the remaining button.
			if (movedRight)
			{
				TutorialElementsHolder.Instance.ShowElementBody(2);
				TutorialElementsHolder.Instance.HideElement(2);
				TutorialElementsHolder.Instance.ShowElementBody(1);
			}
			else if (movedLeft)
			{
				TutorialElementsHolder.Instance.ShowElementBody(1);
				TutorialElementsHolder.Instance.HideElement(1);
				TutorialElementsHolder.Instance.ShowElementBody(2);
			}
			movedLeft = (movedRight = false);
			break;
		// Ends the movement phase by stopping the joystick wait and removing its handler. The
		// enable, disable, enable sequence on element 5 leaves the zoom button enabled.
		case TutorialStep.TouchZoomBtn:
			TutorialElementsHolder.Instance.HideAllElements();
			base.StopCoroutine("WaitForMoveJoystickMove");
			PlayerMoveController.instance.onPlayerMove -= MoveJoystickValueChanged;
			base.StopCoroutine("WaitForZoomJoystickMove");
			TutorialEnableButton(5);
			TutorialDisableButton(5);
			TutorialEnableButton(5);
			ArrowAnimator.ArrowSetup arrowSetup = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Right, 1f, 0.06f, false, 0f);
			arrowSetup.targetTR = TutorialElementsHolder.Instance.GetElement(0).arrowMaxRight;
			TutorialElementsHolder.Instance.SetElementIngame(1, "tutorial_2", true, null, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.Relative, 0, Global.MenuPages.Ingame, arrowSetup);
			break;
		case TutorialStep.TouchZoomKnob:
			// Resets the knob sum and again uses remove-then-add, so returning here after a
			// timeout does not stack ZoomValueChanged.
			zoomVal = (zoomVal = 0f);
			base.StopCoroutine("WaitForZoomIn");
			base.StopCoroutine("WaitForZoomOut");
			TutorialEnableButton(10);
			MissionInitializer.instance.zoomKnob.onValueChange -= ZoomValueChanged;
			MissionInitializer.instance.zoomKnob.onValueChange += ZoomValueChanged;
			arrowSetup = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Right, 1f, 0.1f, false, 0f);
			arrowSetup.targetTR = TutorialElementsHolder.Instance.GetElement(0).arrowMaxRight;
			TutorialElementsHolder.Instance.ShowZoomBlend();
			TutorialElementsHolder.Instance.SetElementIngame(2, "tutorial_3", false, null, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.Relative, 0, Global.MenuPages.Ingame, arrowSetup);
			break;
		case TutorialStep.ZoomIn:
			SwrveEventsController.SendEventOnce("tutorial.gameplay_basics.step04_zoom_tap");
			// Started by name so that the TouchZoomKnob, ZoomOut and TouchToAim steps can stop it
			// with StopCoroutine("WaitForZoomIn").
			base.StartCoroutine("WaitForZoomIn");
			arrowSetup = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Top, 1.2f, 0.7f, false, 0f);
			arrowSetup.holderEndPos = new Vector3(0.6f, -0.7f, 0f);
			arrowSetup.animType = ArrowAnimator.ArrowAnimType.Drag;
			TutorialElementsHolder.Instance.SetElementIngame(12, "tutorial_4", false, null, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.Relative, 0, Global.MenuPages.Ingame, arrowSetup);
			break;
		case TutorialStep.ZoomOut:
			// The sum is cleared because zooming out counts negative deltas, and a positive total
			// left over from zooming in would be meaningless here.
			zoomVal = 0f;
			base.StopCoroutine("WaitForZoomIn");
			base.StartCoroutine("WaitForZoomOut");
			arrowSetup = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Bottom, 1.2f, 0.7f, false, 0f);
			arrowSetup.holderEndPos = new Vector3(0.6f, 0.7f, 0f);
			arrowSetup.animType = ArrowAnimator.ArrowAnimType.Drag;
			TutorialElementsHolder.Instance.SetElementIngame(13, "tutorial_35", false, null, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.Relative, 0, Global.MenuPages.Ingame, arrowSetup);
			break;
		// Stops both zoom waits, removes the knob handler and disables the zoom button (5), which
		// ends zoom tracking for the tutorial.
		case TutorialStep.TouchToAim:
			base.StopCoroutine("WaitForZoomIn");
			base.StopCoroutine("WaitForZoomOut");
			TutorialElementsHolder.Instance.ShowAimBlend();
			MissionInitializer.instance.zoomKnob.onValueChange -= ZoomValueChanged;
			TutorialDisableButton(5);
			TutorialElementsHolder.Instance.SetElementIngame(3, "tutorial_5", true, null, UIFloatingElement.UIFloatSide.Left, UIFloatingElement.UIFloatType.Relative, 0, Global.MenuPages.Ingame, default(ArrowAnimator.ArrowSetup));
			break;
		case TutorialStep.AimAtTarget:
			TutorialDisableButton(6);
			TutorialElementsHolder.Instance.SetElementIngame(3, "tutorial_6", true, null, UIFloatingElement.UIFloatSide.Left, UIFloatingElement.UIFloatType.Relative, 0, Global.MenuPages.Ingame, new ArrowAnimator.ArrowSetup());
			break;
		case TutorialStep.ShootAndKill:
			TutorialElementsHolder.Instance.HideBlend();
			TutorialEnableButton(6);
			TutorialEnableButton(5);
			arrowSetup = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Right, 1f, 0.06f, false, 0f);
			arrowSetup.targetTR = TutorialElementsHolder.Instance.GetElement(0).arrowMaxRight;
			TutorialElementsHolder.Instance.SetElementIngame(14, "tutorial_7", true, null, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.Relative, 0, Global.MenuPages.Ingame, arrowSetup);
			break;
		case TutorialStep.GoToMainMenu:
			break;
		case TutorialStep.ShowMissionObjective:
			arrowSetup = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Bottom, 1f, 0.06f, true, 0f);
			arrowSetup.holderEndPos = new Vector3(0f, -0.12f, 0f);
			// Both objective hints are anchored to BaseLoader's transform. The second is created
			// with an empty text key and then gets its text from SetText, formatted with the prey
			// and hunter colour constants.
			TutorialElementsHolder.Instance.SetElementIngame(17, "tutorial_11", false, BaseLoader.instance.transform, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.Relative, 0, Global.MenuPages.Ingame, arrowSetup);
			arrowSetup = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Bottom, 1f, 0.06f, true, 0f);
			arrowSetup.holderEndPos = new Vector3(0f, -0.12f, 0f);
			TutorialElementsHolder.Instance.SetElementIngame(18, string.Empty, false, BaseLoader.instance.transform, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.Relative, 1, Global.MenuPages.Ingame, arrowSetup);
			TutorialElementsHolder.Instance.SetText(1, StringManager.GetData("tutorial_38", new string[]{Constants.preyColor, Constants.hunterColor}));
			break;
		case TutorialStep.ShowMissionObjectiveIngame:
			TutorialElementsHolder.Instance.HideElement(0);
			TutorialElementsHolder.Instance.HideElement(1);
			arrowSetup = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Top, 1f, 0.06f, true, 0f);
			arrowSetup.holderEndPos = new Vector3(0f, 0.12f, 0f);
			TutorialElementsHolder.Instance.SetElementIngame(19, "tutorial_39", true, null, UIFloatingElement.UIFloatSide.Left, UIFloatingElement.UIFloatType.Relative, 4, Global.MenuPages.Ingame, arrowSetup);
			TutorialElementsHolder.Instance.DelayedFadeOut(4, 5f);
			break;
		case TutorialStep.ReadFreelance1Info:
			// canUnfreeze is set false before the popup opens. Both popup callbacks advance to
			// ShowFreelanceTimer, send the same event and unfreeze time; only the first also
			// closes the popup itself.
			TimeManager.Instance.canUnfreeze = false;
			CreateInfoPopup(string.Empty, "tutorial_14", "button_ok", delegate
			{
				CloseAndSendEvent("tutorial.gameplay_gamemodes.step26_prey_hunting_popup_tap");
				TutorialManager.ChangeStep(TutorialStep.ShowFreelanceTimer);
				PopupHelper.QuickClosePopup();
				TimeManager.UnFreezeTime();
			}, delegate
			{
				TutorialManager.ChangeStep(TutorialStep.ShowFreelanceTimer);
				SwrveEventsController.SendEventOnce("tutorial.gameplay_gamemodes.step26_prey_hunting_popup_tap");
				TimeManager.UnFreezeTime();
			});
			break;
		case TutorialStep.ShowFreelanceTimer:
			arrowSetup = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Top, 1f, 0.06f, true, 0f);
			arrowSetup.holderEndPos = new Vector3(0f, 0.12f, 0f);
			TutorialElementsHolder.Instance.SetElementIngame(20, "tutorial_14", true, null, UIFloatingElement.UIFloatSide.Left, UIFloatingElement.UIFloatType.Relative, 4, Global.MenuPages.Ingame, arrowSetup);
			TutorialElementsHolder.Instance.DelayedFadeOut(4, 5f);
			break;
		case TutorialStep.ReadFreelance2Info:
			TimeManager.Instance.canUnfreeze = false;
			CreateInfoPopup(string.Empty, "tutorial_15", "button_ok", delegate
			{
				CloseAndSendEvent("tutorial.gameplay_gamemodes.step31_predator_hunting_popup_tap");
				PopupHelper.QuickClosePopup();
				TimeManager.UnFreezeTime();
			}, delegate
			{
				SwrveEventsController.SendEventOnce("tutorial.gameplay_gamemodes.step31_predator_hunting_popup_tap");
				TimeManager.UnFreezeTime();
			});
			break;
		case TutorialStep.ReadBossInfo:
			arrowSetup = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Top, 1f, 0.06f, true, 0f);
			arrowSetup.holderEndPos = new Vector3(0f, 0.12f, 0f);
			TutorialElementsHolder.Instance.SetElementIngame(20, "tutorial_16", true, null, UIFloatingElement.UIFloatSide.Left, UIFloatingElement.UIFloatType.Relative, 4, Global.MenuPages.Ingame, arrowSetup);
			TutorialElementsHolder.Instance.DelayedFadeOut(4, 5f);
			break;
		case TutorialStep.CompletedBoss:
			// Reaching the end of the boss step is the only point in this handler that tries to
			// activate the starter pack.
			SpecialOfferManager.TryActivateStarterPack();
			break;
		default:
			return;
		}
	}

	private void RechargerTutorialChanged(PowerRechargerTutStep step)
	{
		switch (step)
		{
		case PowerRechargerTutStep.ShowInfoPopup:
		{
			// Freezes time, turns off in-game control and dims every element except index 9 while
			// the info popup is up.
			TimeManager.Instance.canUnfreeze = false;
			TimeManager.FreezeTime();
			GameController.inGameControlActive = false;
			TutorialDisableButtons(9);
			SwrveEventsController.SendEventOnce("tutorial.triggered.power_recharger.triggered");
			// A PlayerPrefs flag makes the gift of two of item 0 happen only once. The flag is
			// read before it is written. On the first run the popup therefore shows only
			// tutorial_32; later runs join tutorial_32 and tutorial_33 with a newline and keep the
			// first string's sizeMod.
			bool flag = PlayerPrefs.GetInt("PowerRecharger.Tutorial.gift", 0) != 0;
			if (!flag)
			{
				PlayerData.AddToItem(0, 2);
				PlayerPrefs.SetInt("PowerRecharger.Tutorial.gift", 1);
				GameController.instance.powerRechargerControl.UpdateAmount();
			}
			TimeManager.Instance.canUnfreeze = false;
			StringData descriptionText;
			if (flag)
			{
				StringData data = StringManager.GetData("tutorial_32");
				StringData data2 = StringManager.GetData("tutorial_33");
				descriptionText = new StringData(string.Format("{0}\n{1}", data.text, data2.text), data.sizeMod);
			}
			else
			{
				descriptionText = StringManager.GetData("tutorial_32");
			}
			// The button action and the close action both move to UsePowerRecharger, so the
			// tutorial continues however the popup is dismissed.
			CreateInfoPopupWithDescription(new StringData(string.Empty), descriptionText, "button_ok", delegate
			{
				PopupHelper.ClosePopup();
				TutorialManager.ChangePowerRechargerStep(PowerRechargerTutStep.UsePowerRecharger);
			}, delegate
			{
				TutorialManager.ChangePowerRechargerStep(PowerRechargerTutStep.UsePowerRecharger);
			});
			break;
		}
		case PowerRechargerTutStep.UsePowerRecharger:
			// Element 2 is marked as the tutorial target and enabled, and a right-pointing arrow
			// is anchored on the battery button.
			SetEnableForTutorial(2);
			TutorialEnableButton(2);
			SwrveEventsController.SendEventOnce("tutorial.triggered.power_recharger.popup_ok_tap");
			ArrowAnimator.ArrowSetup arrowSetup = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Right, 1f, 0.1f, false, 0f);
			arrowSetup.targetTR = TutorialElementsHolder.Instance.GetElement(2).arrowMaxRight;
			TutorialElementsHolder.Instance.SetElementIngame(7, "tutorial_29", false, TutorialPositionersHolder.GetPositionerTr("batteryBtn"), UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.Relative, 2, Global.MenuPages.Ingame, arrowSetup);
			TutorialElementsHolder.Instance.ResetElementTransform(2);
			break;
		case PowerRechargerTutStep.RechargerTutorialComplete:
			SwrveEventsController.SendEventOnce("tutorial.triggered.power_recharger.power_recharger_activate");
			TutorialManager.TutorialEventCompleted(TutorialEvent.CompletedPowerRechargerTut);
			TutorialElementsHolder.Instance.HideElement(2);
			// Undoes the ShowInfoPopup restrictions: all buttons shown and enabled, control
			// restored, unfreezing allowed again and time unfrozen.
			GameGUI.EnableGameGUIButtons();
			GameController.inGameControlActive = true;
			TimeManager.Instance.canUnfreeze = true;
			TimeManager.UnFreezeTime();
			break;
		}
	}

	private void DisableRechargerAnim()
	{
		// Invoke and CancelInvoke find the method by its name string. The names must match
		// EnableRechargerAnim exactly, and cancelling stops a restart that is still pending from
		// RestartRechargerTutAnim's 2-second delay.
		CancelInvoke("EnableRechargerAnim");
		rechargerFake.Disable();
	}

	private void RestartRechargerTutAnim()
	{
		Invoke("EnableRechargerAnim", 2f);
	}

	private void EnableRechargerAnim()
	{
		rechargerFake.Enable();
	}

	private void BoostTutorialChanged(BoostTutStep step)
	{
		switch (step)
		{
		// Freezes the game as the recharger tutorial does, then places three arrow hints on the
		// stun grenade, crystal bullet and battery buttons, plus a text panel in slot 3. The same
		// arrowSetup is reused, with only targetTR changed between calls. Hint 0's label is
		// replaced by tutorial_18 formatted with the StunTime modificator value.
		case BoostTutStep.ShowInfo:
			TimeManager.Instance.canUnfreeze = false;
			TimeManager.FreezeTime();
			GameController.inGameControlActive = false;
			TutorialDisableButtons(9);
			SwrveEventsController.SendEventOnce("tutorial.triggered.boosts.triggered");
			ArrowAnimator.ArrowSetup arrowSetup = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Right, 1f, 0.1f, false, 0f);
			arrowSetup.targetTR = TutorialElementsHolder.Instance.GetElement(0).arrowMaxRight;
			TutorialElementsHolder.Instance.SetElementIngame(7, string.Empty, false, TutorialPositionersHolder.GetPositionerTr("stunGrenadeBtn"), UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.Relative, 0, Global.MenuPages.Ingame, arrowSetup);
			TutorialElementsHolder.Instance.ResetElementTransform(0);
			TutorialElementsHolder.Instance.GetElement(0).UpdateLabelText(StringManager.GetData("tutorial_18", new string[]{ModificatorsManager.Instance.GetInt("StunTime").ToString()}));
			arrowSetup.targetTR = TutorialElementsHolder.Instance.GetElement(1).arrowMaxRight;
			TutorialElementsHolder.Instance.SetElementIngame(7, "tutorial_17", false, TutorialPositionersHolder.GetPositionerTr("crystalBulletBtn"), UIFloatingElement.UIFloatSide.Left, UIFloatingElement.UIFloatType.Relative, 1, Global.MenuPages.Ingame, arrowSetup);
			TutorialElementsHolder.Instance.ResetElementTransform(1);
			arrowSetup.targetTR = TutorialElementsHolder.Instance.GetElement(2).arrowMaxRight;
			TutorialElementsHolder.Instance.SetElementIngame(7, "tutorial_19", false, TutorialPositionersHolder.GetPositionerTr("batteryBtn"), UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.Relative, 2, Global.MenuPages.Ingame, arrowSetup);
			TutorialElementsHolder.Instance.ResetElementTransform(2);
			TutorialElementsHolder.Instance.SetElement(10, "tutorial_20", true, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.Relative, 3, Global.MenuPages.Ingame, null, null, default(ArrowAnimator.ArrowSetup), 0f, 0f);
			break;
		case BoostTutStep.ChooseBoost:
			// Grants two of item 2 and refreshes the crystal bullet count before asking the player
			// to pick it. Only hint 1 stays visible, with its text switched to tutorial_21, and
			// only element 0 is enabled for the tutorial.
			TutorialManager.boostTutControlEnabled = false;
			PlayerData.AddToItem(2, 2);
			GameController.instance.crystalBulletControl.UpdateAmount();
			SwrveEventsController.SendEventOnce("tutorial.triggered.boosts.to_continue_tap");
			TutorialElementsHolder.Instance.HideElement(0);
			TutorialElementsHolder.Instance.HideElement(2);
			TutorialElementsHolder.Instance.HideElement(3);
			SetEnableForTutorial(0);
			TutorialEnableButton(0);
			arrowSetup = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Right, 1f, 0.1f, false, 0f);
			arrowSetup.targetTR = TutorialElementsHolder.Instance.GetElement(1).arrowMaxRight;
			TutorialElementsHolder.Instance.UpdateText(1, "tutorial_21");
			break;
		case BoostTutStep.GoToItemsPage:
			// Restores buttons, control and time, in the same way the recharger tutorial's
			// completion step does.
			TutorialElementsHolder.Instance.HideElement(1);
			EnableGameGUIButtons();
			GameController.inGameControlActive = true;
			TimeManager.Instance.canUnfreeze = true;
			TimeManager.UnFreezeTime();
			break;
		case BoostTutStep.BoostTutorialComplete:
			break;
		}
	}

	/// <summary>
	/// Reads the element at the given index through the singleton, so the index must exist in
	/// `elements`.
	/// </summary>
	internal static bool GetElementState(int buttonNo)
	{
		return instance.elements[buttonNo].IsEnabled();
	}

	private void DisableBoostAnim()
	{
		CancelInvoke("EnableBoostAnim");
		crystalBulletFake.Disable();
	}

	private void RestartBoostTutAnim()
	{
		Invoke("EnableBoostAnim", 2f);
	}

	private void EnableBoostAnim()
	{
		crystalBulletFake.Enable();
	}

	private void InfravisionTutorialChanged(InfravisionTutStep step)
	{
		switch (step)
		{
		// Both popup callbacks move to AimAtTarget and add the detection handlers.
		// TutorialDisableButtons(9) runs as soon as the popup has been created, not after it
		// closes.
		case InfravisionTutStep.ShowInfoPopup:
			TimeManager.Instance.canUnfreeze = false;
			CreateInfoPopup(string.Empty, "tutorial_26", "button_ok", delegate
			{
				TimeManager.UnFreezeTime();
				PopupHelper.QuickClosePopup();
				SwrveEventsController.SendEventOnce("tutorial.triggered.life_detection.popup_ok_tap");
				TutorialManager.ChangeInfravisionStep(InfravisionTutStep.AimAtTarget);
				EnemyDetect.onDetected += InfraTutOnDetected;
				EnemyDetect.onFocusLost += InfraTutOnFocusLost;
			}, delegate
			{
				TimeManager.UnFreezeTime();
				SwrveEventsController.SendEventOnce("tutorial.triggered.life_detection.popup_ok_tap");
				TutorialManager.ChangeInfravisionStep(InfravisionTutStep.AimAtTarget);
				EnemyDetect.onDetected += InfraTutOnDetected;
				EnemyDetect.onFocusLost += InfraTutOnFocusLost;
			});
			TutorialDisableButtons(9);
			break;
		case InfravisionTutStep.AimAtTarget:
			TutorialDisableButton(5);
			TutorialElementsHolder.Instance.SetElementIngame(3, "tutorial_6", true, null, UIFloatingElement.UIFloatSide.Left, UIFloatingElement.UIFloatType.Relative, 0, Global.MenuPages.Ingame, new ArrowAnimator.ArrowSetup());
			break;
		case InfravisionTutStep.TouchZoomButton:
			TutorialEnableButton(5);
			ArrowAnimator.ArrowSetup arrowSetup = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Right, 1f, 0.1f, false, 0f);
			arrowSetup.targetTR = TutorialElementsHolder.Instance.GetElement(0).arrowMaxRight;
			TutorialElementsHolder.Instance.SetElementIngame(1, "tutorial_9", true, null, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.Relative, 0, Global.MenuPages.Ingame, arrowSetup);
			break;
		// The detection handlers are removed once the zoom button is pressed. Zoom (5) is
		// disabled, element 8 is enabled, and 8 and 9 are marked for the tutorial.
		case InfravisionTutStep.TurnOnInfravision:
			EnemyDetect.onDetected -= InfraTutOnDetected;
			EnemyDetect.onFocusLost -= InfraTutOnFocusLost;
			SwrveEventsController.SendEventOnce("tutorial.triggered.life_detection.zoom_tap");
			TutorialDisableButton(5);
			TutorialEnableButton(8);
			SetEnableForTutorial(8);
			SetEnableForTutorial(9);
			arrowSetup = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Bottom, 1.2f, 0.05f, false, 0f);
			arrowSetup.holderEndPos = new Vector3(0.3f, -0.13f, 0f);
			TutorialElementsHolder.Instance.SetElementIngame(5, "tutorial_9", true, null, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.Relative, 0, Global.MenuPages.Ingame, arrowSetup);
			break;
		case InfravisionTutStep.InfravisionTutorialDone:
			// Releases the freeze, restores aim and control, clears the tutorial mark on element 8
			// and re-enables every button. It then shows the closing hint and reports completion
			// to TutorialManager.
			TimeManager.Instance.canUnfreeze = true;
			SwrveEventsController.SendEventOnce("tutorial.triggered.life_detection.life_detection_tap");
			TimeManager.UnFreezeTime();
			GameController.inGameControlActive = true;
			FPSController.instance.EnableAim();
			SetDisableForTutorial(8);
			EnableGameGUIButtons();
			TutorialElementsHolder.Instance.SetElementIngame(3, "tutorial_27", true, null, UIFloatingElement.UIFloatSide.Left, UIFloatingElement.UIFloatType.Relative, 0, Global.MenuPages.Ingame, new ArrowAnimator.ArrowSetup());
			TutorialManager.TutorialEventCompleted(TutorialEvent.InfraTutorialComplete);
			break;
		case InfravisionTutStep.InfravisionTutorialComplete:
			TutorialManager.Save();
			break;
		}
	}

	private void QTETutorialChanged(QTETutStep step)
	{
		switch (step)
		{
		case QTETutStep.ShowInfoPopup:
			TimeManager.Instance.canUnfreeze = false;
			CreateInfoPopup(string.Empty, "tutorial_30", "button_ok", delegate
			{
				PopupHelper.QuickClosePopup();
				TimeManager.UnFreezeTime();
			}, delegate
			{
				TimeManager.UnFreezeTime();
			});
			break;
		case QTETutStep.TapPhase:
			TutorialElementsHolder.Instance.SetElementIngame(5, "tutorial_31", true, null, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.Relative, 4, Global.MenuPages.Ingame, new ArrowAnimator.ArrowSetup());
			break;
		case QTETutStep.TapPhaseDontStop:
			TutorialElementsHolder.Instance.SetElementIngame(5, "tutorial_37", true, null, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.Relative, 4, Global.MenuPages.Ingame, new ArrowAnimator.ArrowSetup());
			break;
		case QTETutStep.SingleTapPhase:
			TutorialElementsHolder.Instance.SetElementIngame(5, "tutorial_22", true, null, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.Relative, 4, Global.MenuPages.Ingame, new ArrowAnimator.ArrowSetup());
			break;
		// The success popup and the not-enough-damage popup both lead to QTETutorialComplete
		// whichever way they are closed. They differ only in the text key.
		case QTETutStep.QTEWellDone:
			TutorialElementsHolder.Instance.HideElement(4);
			TimeManager.Instance.canUnfreeze = false;
			CreateInfoPopup(string.Empty, "tutorial_36", "button_ok", delegate
			{
				TutorialManager.ChangeQTEStep(QTETutStep.QTETutorialComplete);
				PopupHelper.QuickClosePopup();
				TimeManager.UnFreezeTime();
			}, delegate
			{
				TutorialManager.ChangeQTEStep(QTETutStep.QTETutorialComplete);
				TimeManager.UnFreezeTime();
			});
			break;
		case QTETutStep.QTENotEnoughDamage:
			TutorialElementsHolder.Instance.HideElement(4);
			TimeManager.Instance.canUnfreeze = false;
			CreateInfoPopup(string.Empty, "tutorial_40", "button_ok", delegate
			{
				TutorialManager.ChangeQTEStep(QTETutStep.QTETutorialComplete);
				PopupHelper.QuickClosePopup();
				TimeManager.UnFreezeTime();
			}, delegate
			{
				TutorialManager.ChangeQTEStep(QTETutStep.QTETutorialComplete);
				TimeManager.UnFreezeTime();
			});
			break;
		case QTETutStep.QTETutorialComplete:
			TutorialManager.TutorialEventCompleted(TutorialEvent.QTETut);
			break;
		}
	}

	/// <summary>
	/// Passes straight through to PopupHelper. Note the argument order: the first action is the
	/// close callback and the second is the OK callback.
	/// </summary>
	public static void CreateInfoPopup(string titleID, string descriptionID, string buttonTextID, System.Action onClose = null, System.Action okAction = null)
	{
		PopupHelper.CreateInfoPopupInGame(titleID, descriptionID, buttonTextID, onClose, okAction);
	}

	/// <summary>
	/// The single button closes the popup and then runs okAction if one was given. onClose is
	/// stored under "CloseAction" even when it is null. Title and description are passed as ready
	/// StringData, unlike CreateInfoPopup, which takes string IDs.
	/// </summary>
	public static void CreateInfoPopupWithDescription(StringData title, StringData description, string buttonTextID, System.Action onClose = null, System.Action okAction = null)
	{
		var hashtable = new Hashtable();
		hashtable.Add("BtnAction",
			new[]
			{
				new BasicPopupController.PopupButtonAction(
					delegate
					{
						GUIController.ClosePopup();
						if (okAction != null)
						{
							okAction();
						}
					})
			});
		hashtable.Add("PopupText", new[] {title, description});
		hashtable.Add("ButtonText", new []{StringManager.GetData(buttonTextID)});
		hashtable.Add("ButtonActive", new[]{true});
		hashtable.Add("CloseAction", onClose);
		PopupHelper.CreatePopup(18, hashtable, true);
	}

	/// <summary>
	/// For each element, sets it disabled at alpha 0, hides it and turns off its tutorial state.
	/// EnableGameGUIButtons undoes these in reverse order.
	/// </summary>
	public static void SetAllButtonsHidden()
	{
		for (int i = 0; i < instance.elements.Length; i++)
		{
			instance.elements[i].UpdateElement(false, 0f);
			instance.elements[i].Hide();
			instance.elements[i].DisableTutorial();
		}
	}

	public static void EnableGameGUIButtons()
	{
		for (int i = 0; i < instance.elements.Length; i++)
		{
			instance.elements[i].Show();
			instance.elements[i].EnableTutorial();
			instance.elements[i].UpdateElement(true, 1f);
		}
	}

	/// <summary>
	/// Acts only on the listed indices. It uses TryUpdateElement rather than UpdateElement for the
	/// state change.
	/// </summary>
	public static void SetButtonsVisible(bool state, float alpha, params int[] numbers)
	{
		for (int i = 0; i < numbers.Length; i++)
		{
			int num = numbers[i];
			instance.elements[num].Show();
			instance.elements[num].EnableTutorial();
			instance.elements[num].TryUpdateElement(state, alpha);
		}
	}

	/// <summary>
	/// Dims each element not named in the exceptions to alpha 0.5 and clears its tutorial state.
	/// For example, TutorialDisableButtons(9) dims every element except index 9 and leaves 9
	/// untouched. With null or no exceptions, all elements are dimmed.
	/// </summary>
	public static void TutorialDisableButtons(params int[] exceptions)
	{
		bool flag = false;
		for (int i = 0; i < instance.elements.Length; i++)
		{
			if (exceptions != null)
			{
				flag = false;
				for (int j = 0; j < exceptions.Length; j++)
				{
					if (exceptions[j] == i)
					{
						flag = true;
						break;
					}
				}
				if (flag)
				{
					continue;
				}
			}
			instance.elements[i].UpdateElement(false, 0.5f);
			instance.elements[i].DisableTutorial();
		}
	}

	public static void TutorialDisableButton(int i)
	{
		instance.elements[i].UpdateElement(false, 0.5f);
		instance.elements[i].DisableTutorial();
	}

	public static void TutorialEnableButton(int i)
	{
		instance.elements[i].Show();
		instance.elements[i].EnableTutorial();
		instance.elements[i].TryUpdateElement(true, 1f);
	}

	public static void SetEnableForTutorial(int i)
	{
		instance.elements[i].SetStateForTutorial(true);
	}

	public static void SetDisableForTutorial(int i)
	{
		instance.elements[i].SetStateForTutorial(false);
	}

	public static void TutorialEnableButton(int i, float alpha)
	{
	}

	/// <summary>
	/// Changes only the state and alpha. Unlike TutorialDisableButton, it leaves the element's
	/// tutorial state alone.
	/// </summary>
	public static void DisableGUIElement(int elementID, float alpha)
	{
		instance.elements[elementID].UpdateElement(false, alpha);
	}

	public static void DisableGUIElements(params int[] exceptions)
	{
		bool flag = false;
		for (int i = 0; i < instance.elements.Length; i++)
		{
			if (exceptions != null)
			{
				flag = false;
				for (int j = 0; j < exceptions.Length; j++)
				{
					if (exceptions[j] == i)
					{
						flag = true;
						break;
					}
				}
				if (flag)
				{
					continue;
				}
			}
			DisableGUIElement(i, 0.5f);
		}
	}

	/// <summary>
	/// Uses TryUpdateElement on each element and does not call Show, so hidden elements stay
	/// hidden.
	/// </summary>
	public static void EnableAllGUIElements()
	{
		for (int i = 0; i < instance.elements.Length; i++)
		{
			instance.elements[i].TryUpdateElement(true, 1f);
		}
	}

	/// <summary>
	/// Same exception scan as DisableGUIElements, but it enables the remaining elements at full
	/// alpha.
	/// </summary>
	public static void EnableGUIElements(params int[] exceptions)
	{
		bool flag = false;
		for (int i = 0; i < instance.elements.Length; i++)
		{
			if (exceptions != null)
			{
				flag = false;
				for (int j = 0; j < exceptions.Length; j++)
				{
					if (exceptions[j] == i)
					{
						flag = true;
						break;
					}
				}
				if (flag)
				{
					continue;
				}
			}
			instance.elements[i].TryUpdateElement(true, 1f);
		}
	}

	public static void EnableGUIElement(int buttoNo)
	{
		instance.elements[buttoNo].TryUpdateElement(true, 1f);
	}

	/// <summary>
	/// IReset entry point. It parks the scope, turns the zoom camera off and lets each element
	/// restore its own defaults.
	/// </summary>
	public void ResetToDefault()
	{
		HideScope();
		for (int i = 0; i < elements.Length; i++)
		{
			elements[i].ResetToDefault();
		}
	}

	/// <summary>
	/// The ResetHandler registration happens in Awake, earlier than Init, and is undone in
	/// OnDestroy.
	/// </summary>
	public void Awake()
	{
		ResetHandler.Register(this);
	}
}
