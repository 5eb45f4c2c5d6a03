/*
 * Runs one mission in the scene from start to finish. It starts play and takes control away for
 * QTEs and the kill cam. When the level ends it goes through loaders to the post-game screen, a
 * respawn offer or the main menu. Player input is gated by static flags that the methods switch on
 * and off: the static inGameControlActive, plus fields in GameStatusHolder and Global. The end of
 * a level runs TryGoToPostGame, then a delayed GoToPostGame, then a win or fail loader, then
 * either LoadPostGame or the respawn popup. The controller also picks tutorial steps when gameplay
 * starts and sends player attributes to Swrve after the post-game animations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MIVEFEN.ProjectModificators;
using MIVEFEN.MoPubLib;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;

public class GameController : MonoBehaviour, IReset
{
	/// <summary>
	/// Set only when null in Init, so the first GameController to run Init keeps the slot.
	/// LaunchQTE, CheckMissionProgress and DebugStart all dereference it.
	/// </summary>
	public static GameController instance;

	public PostGameController postGameController;

	public PlayerMoveController playerMoveController;

	private bool _gameEnded;

	/// <summary>
	/// Fired at the end of GoToPostGame, after the win or fail loader has been started.
	/// </summary>
	public static EventExtensions.EventDelegate PostGame;

	public GUIController guiController;

	public Camera ActionCam;

	public Vector3 cameraOffSet;

	public MissionTimer missionTimer;

	public SpecialItemControl powerRechargerControl;

	public SpecialItemControl crystalBulletControl;

	public SpecialItemControl stunGrenadeControl;

	public InGamePopupFactory popupFactory;

	public KillCamManager killCamManager;

	public RenderCubemap renderCubemap;

	public BlurOptimized zoomBlur;

	public BokehManager bokehManager;

	private Transform cameraTransform;

	public HeroAim inGameHeroModel;

	public static Action onGameStart;

	public Loader loader;

	public QTEManager qteManager;

	public bool canRunAction = true;

	/// <summary>
	/// Static, so keys from earlier games stay in the dictionary and are sent again by later games
	/// unless a new value overwrites them.
	/// </summary>
	public static Dictionary<string, string> additionalAttributes = new Dictionary<string, string>();

	private bool _backActionEnabled;

	/// <summary>
	/// Static backing field, so the in-game control state is shared by every instance and can be
	/// read without one.
	/// </summary>
	private static bool _inGameControlActive = false;

	public static EventExtensions.EventDelegate onKillCam;

	public static EventExtensions.EventDelegate RestartGame;

	public static bool canShowSprayPopup = true;

	/// <summary>
	/// Setting true also disables spawning. Setting false leaves GameStatusHolder.spawningDisabled
	/// unchanged, so re-enabling spawning has to happen elsewhere.
	/// </summary>
	public bool gameEnded
	{
		get
		{
			return _gameEnded;
		}
		set
		{
			_gameEnded = value;
			if (value)
			{
				GameStatusHolder.spawningDisabled = true;
			}
		}
	}

	/// <summary>
	/// Only the first call while waitingForLevelEnd is false does anything and returns true; later
	/// calls return false. invokeTime is a delay in seconds before the post-game flow starts.
	/// </summary>
	internal bool TryGoToPostGame(bool levelCompleted, float invokeTime = 0f)
	{
		if (!MissionProgressController.instance.waitingForLevelEnd)
		{
			gameEnded = true;
			GameStatusHolder.levelCompleted = levelCompleted;
			MissionProgressController.instance.waitingForLevelEnd = true;
			inGameControlActive = false;
			// Unity's Invoke finds the method by its string name, so renaming GoToPostGame breaks
			// this call without any compile error.
			Invoke("GoToPostGame", invokeTime);
			return true;
		}
		return false;
	}

	public static bool inGameControlActive
	{
		get
		{
			return _inGameControlActive;
		}
		set
		{
			_inGameControlActive = value;
		}
	}

	public bool backActionEnabled
	{
		get
		{
			return _backActionEnabled;
		}
		set
		{
			_backActionEnabled = value;
		}
	}

	public GameMissionData thisMission
	{
		get
		{
			return MissionInitializer.instance.thisMission;
		}
	}

	/// <summary>
	/// Called through ResetHandler, which registers this object in OnEnable. It clears the back
	/// handler, resets the time manager's timelines, re-enables the crosshair and resets the shared
	/// status holder.
	/// </summary>
	public void ResetToDefault()
	{
		gameEnded = false;
		canRunAction = true;
		Global.onBackAction = null;
		PersistentSingleton<TimeManager>.Instance.ResetTimelines();
		GameGUI.instance.EnableCrosshair();
		GameStatusHolder.Reset();
	}

	/// <summary>
	/// Clearing Global.onBackAction on both enable and disable stops a handler left over from a
	/// previous state from firing on the next Back press.
	/// </summary>
	public void OnEnable()
	{
		Global.onBackAction = null;
		ResetHandler.Register(this);
	}

	/// <summary>
	/// Opens the in-game pause whenever the application regains focus, not when it loses focus.
	/// </summary>
	private void OnApplicationFocus(bool regainedFocus)
	{
		if ( regainedFocus )
		{
			PopupHelper.InGamePause();
		}
	}

	public void OnDisable()
	{
		Global.onBackAction = null;
		ResetHandler.Unregister(this);
	}

	/// <summary>
	/// Must run before any static entry point that uses instance. onGameStart is cleared here, so
	/// StartGame only invokes subscribers added after Init. cameraOffSet is always overwritten with
	/// a fixed value, so any value set in the inspector is discarded.
	/// </summary>
	public void Init()
	{
		zoomBlur.Init();
		postGameController.Init();
		killCamManager.Init();
		onGameStart = null;
		if (instance == null)
		{
			instance = this;
		}
		cameraOffSet = new Vector3(-10f, 5f, 12f);
	}

	public static void LaunchQTE(NavPointEnemyController enemyController)
	{
		instance.StartQTE(enemyController);
	}

	/// <summary>
	/// Ignored once the game has ended. Otherwise it turns off actions, Back handling and in-game
	/// control before the QTE manager takes over. CheckMissionProgress turns them back on if the
	/// level is not complete.
	/// </summary>
	public void StartQTE(NavPointEnemyController enemyController)
	{
		if (gameEnded)
		{
			return;
		}
		canRunAction = false;
		backActionEnabled = false;
		inGameControlActive = false;
		qteManager.PreStart(enemyController);
	}

	/// <summary>
	/// On completion, a debug start waits 1 second before going to post-game; a normal start goes
	/// at once. Otherwise actions, Back handling and control are all restored.
	/// </summary>
	public void CheckMissionProgress()
	{
		if (MissionProgressController.instance.IsLevelCompleted())
		{
			if (MainLoader.debugStart)
			{
				instance.TryGoToPostGame(true, 1f);
			}
			else
			{
				instance.TryGoToPostGame(true, 0f);
			}
		}
		else
		{
			canRunAction = true;
			backActionEnabled = true;
			inGameControlActive = true;
		}
	}

	/// <summary>
	/// Returns the coroutine so a caller can yield on it until the gun has spawned.
	/// </summary>
	public Coroutine InitHero(Transform gameplayGunHolder)
	{
		return StartCoroutine(inGameHeroModel.SpawnGun(gameplayGunHolder));
	}

	/// <summary>
	/// Needs BulletHelper.bestHit to be populated, since its enemy controller is read without a
	/// check. The enemy timeline drops to 0.05, which is 5% speed. Setting gameEnded also disables
	/// spawning before the kill cam starts.
	/// </summary>
	public void StartKillCam()
	{
		if ( TutorialManager.StepIsDone(TutorialStep.GoToMainMenu) == false )
		{
			SwrveEventsController.SendEventOnce( "tutorial.gameplay_basics.step11_shoot_tap" );
			TutorialManager.ChangeStep( TutorialStep.GoToMainMenu );
		}

		inGameControlActive = false;
		backActionEnabled = false;
		BulletHelper.bestHit.drcmObject.enemyController.UnsetShootEvent();
		PersistentSingleton<TimeManager>.Instance.SetTimeScale(TimeManager.Timelines.Enemy, 0.05f);
		InfraVisionHelper.TurnOffInravision(true);
		gameEnded = true;
		killCamManager.StartKillCam();
	}

	/// <summary>
	/// Back handling is checked in priority order: disabled does nothing; drag mode is switched
	/// off; an animating popup runs its custom close; a registered back action runs; otherwise a
	/// click plays and the pause opens.
	/// </summary>
	public void BackButtonAction()
	{
		if (!backActionEnabled)
		{
			return;
		}
		if (FlowManager.IsDragEnabled())
		{
			FlowManager.DragSwitch();
			return;
		}
		if (PersistentSingleton<PopupHelper>.Instance.activeAnimationHelper != null)
		{
			PersistentSingleton<PopupHelper>.Instance.activePopupController.RunCustomCloseAction();
		}
		else if (Global.onBackAction != null)
		{
			Global.onBackAction();
		}
		else
		{
			PersistentSingleton<SoundManager>.Instance.PlayButtonClick();
			PopupHelper.InGamePause();
		}
	}

	/// <summary>
	/// When Back and another key go down in the same frame, Back wins and the any-key action is
	/// skipped.
	/// </summary>
	private void Update()
	{
		if (Global.inputEnabled)
		{
			if (FlowManager.GetKeyDown(Options.GetKeys(GameInputKey.Back)))
			{
				BackButtonAction();
			}
			else if (Moga_Input.anyKeyDown && Global.anyKeyAction != null)
			{
				Global.anyKeyAction();
			}
		}
	}

	public void StartPostGameAnimation()
	{
		GameGUI.instance.ShowTopBar();
		postGameController.RunPostGameAnimation();
	}

	/// <summary>
	/// Tears gameplay down for the post-game screen: resets the weapon, clears enemies and
	/// infravision, hides any active popup and the player mover, and turns the kill cam off.
	/// gameEnded is set back to false, but spawning stays disabled.
	/// </summary>
	private void LoadPostGame()
	{
		Weapon.instance.ResetToDefault();
		Global.ActivePage = Global.MenuPages.PostGame;
		GameStatusHolder.gameStatus = GameStatus.Postgame;
		CameraHolder.instance.guiCamera.enabled = true;
		InfraVisionHelper.ResetInfravision();
		SpawnController.instance.DestroyEnemies();
		inGameControlActive = false;
		if (PersistentSingleton<PopupHelper>.Instance.activePopup != null)
		{
			PersistentSingleton<PopupHelper>.Instance.activePopup.SetActive(false);
			PersistentSingleton<PopupHelper>.Instance.activePopup = null;
		}
		playerMoveController.gameObject.SetActive(false);
		killCamManager.TryDisableKillCam();
		guiController.EnablePostGame();
		gameEnded = false;
		// Detaches the sound manager from the FPS controller it was parented to in
		// SwitchToGameGUI.
		PersistentSingleton<SoundManager>.Instance.transform.parent = PersistentAnchor.Get();
		PersistentSingleton<SoundManager>.Instance.transform.ResetAll();
		if (TutorialManager.StepIsDone(TutorialStep.GoToMainMenu) && !TutorialManager.IsMainDone())
		{
			TutorialElementsHolder.Instance.HideCurrentElement();
		}
		// OpenLoader runs as the callback once the post-game controller has done its pre-animation
		// setup.
		PostGameController.instance.PreAnimationInit(OpenLoader);
	}

	private void OpenLoader()
	{
		// The loader's continue action is also chosen by string name.
		BaseLoader.instance.SetContinueAction("GoToPostGame");
		BaseLoader.instance.Continue();
	}

	private void ShowWinPostLoader()
	{
		// On a win, LoadPostGame and StartPostGameAnimation are passed as the loader's two
		// callbacks.
		StoneLoader.Load(Vector3.zero, false, LoadPostGame, StartPostGameAnimation);
	}

	private void ShowFailPostLoader()
	{
		// On a loss, only the first callback is used. It clears infravision and enemies, then
		// TryShowingRespawnPopup chooses between a respawn offer and the post-game screen.
		StoneLoader.Load(Vector3.zero, false, delegate
		{
			InfraVisionHelper.ResetInfravision();
			SpawnController.instance.DestroyEnemies();
			TryShowingRespawnPopup();
		}, null);
	}

	private void PlayDebug()
	{
		DebugStart();
	}

	/// <summary>
	/// Reached by name through Invoke from TryGoToPostGame. The increment of animationCounter is
	/// undone by TryShowingRespawnPopup on the no-kill path; GoToMenu refuses to run while the
	/// counter is above zero.
	/// </summary>
	public void GoToPostGame()
	{
		GameStatusHolder.gameStatus = GameStatus.Loader;
		PersistentSingleton<TimeManager>.Instance.canUnfreeze = true;
		TutorialManager.boostTutControlEnabled = false;
		Global.animationCounter++;
		if (GameStatusHolder.levelCompleted)
		{
			ShowWinPostLoader();
		}
		else
		{
			ShowFailPostLoader();
		}
		EventExtensions.EventExtensions.Fire(PostGame);
	}

	private void CreateRespawnPopup(int restartCost)
	{
		popupFactory.CreateRespawnPopup(restartCost, UseRespawnItem);
	}

	private void CreateRespawnPopupWithIAP(int restartCost)
	{
		// Assigning null before subscribing leaves ShowRespawnPopup as the only purchase handler,
		// so repeated calls do not stack handlers. After a purchase, ShowRespawnPopup recomputes
		// the cost and can then offer the normal popup.
		ShopController.PurchaseCompleted = null;
		ShopController.PurchaseCompleted += ShowRespawnPopup;
		popupFactory.CreateRespawnPopupWithIAP(restartCost);
	}

	private void ShowRespawnPopup()
	{
		GameGUI.instance.ShowTopBarLoader();
		// Each kill beyond the first adds a surcharge. For example, restartCost 10,
		// AdditionalCostPerDino 5 and 3 kills gives 10 + 5 * 2 = 20. TryShowingRespawnPopup calls
		// this only when kills are above 0, so the multiplier is never negative on that path.
		int num = thisMission.restartCost + ModificatorsManager.Instance.GetInt("AdditionalCostPerDino") * (MissionProgressController.instance.currentKills - 1);
		// A balance exactly equal to the cost counts as affordable.
		if (PlayerData.diamonds - num >= 0)
		{
			PopupHelper.ClosePopup(false, "SlideOutBottomPopup", false);
			CreateRespawnPopup(num);
		}
		else
		{
			CreateRespawnPopupWithIAP(num);
		}
		backActionEnabled = true;
		Global.inputEnabled = true;
	}

	/// <summary>
	/// With no kills there is nothing to keep, so it skips the offer and goes straight to
	/// post-game. The decrement balances the increment made in GoToPostGame so that GoToMenu can
	/// later proceed.
	/// </summary>
	private void TryShowingRespawnPopup()
	{
		inGameControlActive = false;
		if (MissionProgressController.instance.currentKills > 0)
		{
			ShowRespawnPopup();
			return;
		}
		Global.animationCounter--;
		BaseLoader.instance.onLoaderOpen += StartPostGameAnimation;
		Weapon.instance.ResetToDefault();
		LoadPostGame();
	}

	/// <summary>
	/// The animation helper is detached before closing. CheckAnimCnt waits for popup animations to
	/// finish before OpenLoaderStone runs.
	/// </summary>
	public void CloseRespawnPopup()
	{
		PersistentSingleton<PopupHelper>.Instance.activeAnimationHelper.transform.parent = null;
		GUIController.ClosePopup(true, null, false);
		CoroutineManager.LaunchSafe(PopupHelper.CheckAnimCnt, OpenLoaderStone);
	}

	private void OpenLoaderStone()
	{
		BaseLoader.instance.onLoaderOpen += StartPostGameAnimation;
		LoadPostGame();
	}

	/// <summary>
	/// After the attributes are sent, Back is routed to GoToMenu. It is added with += rather than
	/// replacing the existing handler.
	/// </summary>
	public void PostGameAnimationsCompleted()
	{
		GatherAttributes();
		SwrveUserAttributesManager.SendPostGameUserProperties(additionalAttributes);
		Global.onBackAction += GoToMenu;
	}

	/// <summary>
	/// Works as an upsert: a key that already exists has its value overwritten, so it is never
	/// added twice.
	/// </summary>
	public static void TryAddAttribute(string key, string value)
	{
		if (additionalAttributes.ContainsKey(key))
		{
			additionalAttributes[key] = value;
		}
		else
		{
			additionalAttributes.Add(key, value);
		}
	}

	/// <summary>
	/// The four balance and weapon attributes are added for every mode. Each mode then adds its own
	/// set. A mode not listed adds only the common four.
	/// </summary>
	private void GatherAttributes()
	{
		TryAddAttribute("monetization_soft_balance", VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Gold).ToString());
		TryAddAttribute("monetization_hard_balance", VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Diamond).ToString());
		TryAddAttribute("can_afford_next_unlocked_weapon", SwrveUserAttributesManager.canAffordNextGun);
		TryAddAttribute("missing_X_money_for_next_unlocked_weapon", SwrveUserAttributesManager.nextWeaponRemainingMoney.ToString());
		switch (MissionInitializer.instance.thisMission.type)
		{
		case MissionModes.Mission:
			TryAddAttribute("highest_main_contracts_completed", SwrveUserAttributesManager.highestMainContractCompleted.ToString());
			TryAddAttribute("qte_success_rate", SwrveUserAttributesManager.qteSuccessCount.ToString());
			TryAddAttribute("qte_point1_success_rate", SwrveUserAttributesManager.qteFirstSectionRate.ToString());
			TryAddAttribute("qte_point2_success_rate", SwrveUserAttributesManager.qteSecondSectionRate.ToString());
			TryAddAttribute("qte_point3_success_rate", SwrveUserAttributesManager.qteThirdSectionRate.ToString());
			TryAddAttribute("main_contracts_success_rate", SwrveUserAttributesManager.mainContractsTotalRate.ToString());
			TryAddAttribute("main_contracts_predator_success_rate", SwrveUserAttributesManager.mainContractsPredatorRate.ToString());
			TryAddAttribute("main_contracts_prey_success_rate", SwrveUserAttributesManager.mainContractsPreyRate.ToString());
			TryAddAttribute("highest_unlocked_main_contract_tries", SwrveUserAttributesManager.mainContractTries.ToString());
			break;
		case MissionModes.Boss:
			TryAddAttribute("highest_mutant_contracts_completed", SwrveUserAttributesManager.highestBossCompleted.ToString());
			TryAddAttribute("qte_success_rate", SwrveUserAttributesManager.qteSuccessCount.ToString());
			TryAddAttribute("qte_point1_success_rate", SwrveUserAttributesManager.qteFirstSectionRate.ToString());
			TryAddAttribute("qte_point2_success_rate", SwrveUserAttributesManager.qteSecondSectionRate.ToString());
			TryAddAttribute("qte_point3_success_rate", SwrveUserAttributesManager.qteThirdSectionRate.ToString());
			TryAddAttribute("highest_unlocked_boss_tries", SwrveUserAttributesManager.bossTries.ToString());
			break;
		case MissionModes.FreelancePrey:
			TryAddAttribute("freelance_prey_success_rate", SwrveUserAttributesManager.freelancePreyTotalRate.ToString());
			break;
		case MissionModes.FreelanceHunter:
			TryAddAttribute("freelance_predator_success_rate", SwrveUserAttributesManager.freelancePredatorTotalRate.ToString());
			TryAddAttribute("qte_success_rate", SwrveUserAttributesManager.qteSuccessCount.ToString());
			TryAddAttribute("qte_point1_success_rate", SwrveUserAttributesManager.qteFirstSectionRate.ToString());
			TryAddAttribute("qte_point2_success_rate", SwrveUserAttributesManager.qteSecondSectionRate.ToString());
			TryAddAttribute("qte_point3_success_rate", SwrveUserAttributesManager.qteThirdSectionRate.ToString());
			break;
		case MissionModes.DailyHunting:
			TryAddAttribute("daily_hunting_success_rate", SwrveUserAttributesManager.dailyHuntingTotalRate.ToString());
			TryAddAttribute("qte_success_rate", SwrveUserAttributesManager.qteSuccessCount.ToString());
			TryAddAttribute("qte_point1_success_rate", SwrveUserAttributesManager.qteFirstSectionRate.ToString());
			TryAddAttribute("qte_point2_success_rate", SwrveUserAttributesManager.qteSecondSectionRate.ToString());
			TryAddAttribute("qte_point3_success_rate", SwrveUserAttributesManager.qteThirdSectionRate.ToString());
			break;
		}
	}

	/// <summary>
	/// Uses the same cost formula as ShowRespawnPopup and deducts it as a negative diamond change.
	/// saveProgress set to true makes CheckEnergyAmount and LoadGameWithoutEnergyChange skip the
	/// energy charge on a restart.
	/// </summary>
	private void UseRespawnItem()
	{
		int num = thisMission.restartCost + ModificatorsManager.Instance.GetInt("AdditionalCostPerDino") * (MissionProgressController.instance.currentKills - 1);
		ShopController.ChangeDiamondBalance(-num, true, true);
		BountyHelper.AddBountyProgress("keep_progress", 1);
		GameStatusHolder.saveProgress = true;
		MissionInitializer.instance.SwitchToPreGameRestart();
		GameGUI.instance.HideTopBar();
		inGameControlActive = false;
		PersistentSingleton<PopupHelper>.Instance.activeAnimationHelper.transform.parent = null;
		GUIController.ClosePopup(true, null, false);
		// Waits for popup animations to finish before the loader continues into gameplay.
		CoroutineManager.LaunchSafe(PopupHelper.CheckAnimCnt, ContinueGame);
	}

	private void ContinueGame()
	{
		BaseLoader.instance.SetContinueAction("GoToGamePlay");
		BaseLoader.instance.Continue();
	}

	internal static void RenderCubemap()
	{
	}

	/// <summary>
	/// Does nothing while animations are pending or the post-game controller cannot proceed, and
	/// does not retry. Music, the loader continue action and the interstitial all run in the first
	/// loader callback. The game counter is reset only if an ad was actually shown. Input is
	/// re-enabled in the second callback.
	/// </summary>
	public void GoToMenu()
	{
		if (Global.animationCounter <= 0 && postGameController.CanProceed)
		{
			if (TutorialManager.CurrentStep(TutorialStep.ClaimReward))
			{
				SwrveEventsController.SendEventOnce("tutorial.menu.step12_summary_next_tap");
			}
			Global.levelToLoad = "MenuNEW";
			GameStatusHolder.gameStatus = GameStatus.Menu;
			StoneLoader.Load(Vector3.zero, true, delegate
			{
				PersistentSingleton<SoundManager>.Instance.PlayMenuMusic();
				BaseLoader.instance.SetContinueAction("GoToMenu");
				BaseLoader.instance.Continue();
				if (AdManager.AdsAvailable && AdManagerBase<AdManager>.TryShowInGameInterstitial())
				{
					AdManagerBase<AdManager>.ResetGameCounter();
				}
			}, delegate
			{
				Global.inputEnabled = true;
			});
		}
	}

	/// <summary>
	/// Hides both the in-game and post-game GUIs and resets the weapon before the pre-game page.
	/// </summary>
	public void PreGamePage()
	{
		inGameControlActive = false;
		GameStatusHolder.gameStatus = GameStatus.Pregame;
		guiController.gameGUI.SetActive(false);
		guiController.postGameGUI.SetActive(false);
		Weapon.instance.Reset();
	}

	/// <summary>
	/// The RestartGame subscribers run first. CheckEnergyAmount then either loads the game or shows
	/// the not-enough-energy popup.
	/// </summary>
	public void Restart()
	{
		EventExtensions.EventExtensions.Fire(RestartGame);
		CheckEnergyAmount();
	}

	public void RestoreGameGUI()
	{
		GameGUI.EnableGameGUIButtons();
	}

	/// <summary>
	/// Mirrors the start of SwitchToGameGUI, but hides every button and reveals only a subset for
	/// the movement tutorial step.
	/// </summary>
	public void StartTutorialGame()
	{
		GameStatusHolder.gameStatus = GameStatus.Ingame;
		Weapon.instance.Reset();
		GameStatusHolder.levelCompleted = false;
		GameStatusHolder.saveProgress = false;
		playerMoveController.gameObject.SetActive(true);
		Bonuses.Reset();
		Bonuses.StartTimeBonusTimer();
		guiController.EnableGameGUI();
		GameGUI.SetAllButtonsHidden();
		GameGUI.SetButtonsVisible(true, 1f, 9);
		TutorialManager.ChangeStep(TutorialStep.TouchMoveButtons);
		backActionEnabled = true;
	}

	/// <summary>
	/// Only freelance prey, freelance hunter and daily hunting missions with a positive timeForKill
	/// get a timer; main and boss missions never do.
	/// </summary>
	private bool HaveMissionTimer()
	{
		if ((thisMission.type == MissionModes.FreelancePrey || thisMission.type == MissionModes.FreelanceHunter || thisMission.type == MissionModes.DailyHunting) && thisMission.timeForKill > 0)
		{
			return true;
		}
		return false;
	}

	internal void CheckTutorialOnLoader()
	{
		if (!TutorialManager.StepIsDone(TutorialStep.CompletedMainContract) && (TutorialManager.step == TutorialStep.PlayMainContract || TutorialManager.step == TutorialStep.MainContractsFails))
		{
			TutorialManager.ChangeStep(TutorialStep.ShowMissionObjective);
		}
	}

	/// <summary>
	/// Resets the per-level flags and attaches the sound manager to the FPS controller. Setting
	/// animationCounter to 0 clears any leftover increments from earlier flows. BaseLoader is
	/// null-checked because it may be absent, for example on a debug start.
	/// </summary>
	public void SwitchToGameGUI()
	{
		GameStatusHolder.gameStatus = GameStatus.Ingame;
		GameStatusHolder.levelCompleted = false;
		GameStatusHolder.saveProgress = false;
		playerMoveController.gameObject.SetActive(true);
		RenderSettings.fog = false;
		if (HaveMissionTimer())
		{
			missionTimer.time = 0f;
			missionTimer.gameObject.SetActive(true);
			missionTimer.missionTime = thisMission.timeForKill;
		}
		Bonuses.Reset();
		Bonuses.StartTimeBonusTimer();
		PersistentSingleton<SoundManager>.Instance.transform.parent = FPSController.instance.transform;
		PersistentSingleton<SoundManager>.Instance.transform.ResetAll();
		PersistentSingleton<SoundManager>.Instance.TryPlayIngameMusic();
		SpawnController.instance.EnableShadows();
		guiController.EnableGameGUI();
		CheckTutorialProgress();
		CameraHolder.RestoreGameCamera();
		if (BaseLoader.instance != null)
		{
			BaseLoader.instance.Open();
		}
		Global.animationCounter = 0;
		backActionEnabled = true;
	}

	/// <summary>
	/// resetStep is cleared first, so it keeps a value only if a branch below sets one.
	/// </summary>
	private void CheckTutorialProgress()
	{
		if (TutorialManager.IsAllDone())
		{
			return;
		}
		TutorialManager.Instance.resetStep = TutorialStep.NotStarted;
		if (TutorialManager.infravisionStep == InfravisionTutStep.InfravisionTutorialDone)
		{
			TutorialManager.ChangeInfravisionStep(InfravisionTutStep.InfravisionTutorialComplete);
		}
		// This check stands apart from the else-if chain below, so the main contract step and one
		// of the later branches can both apply in a single call.
		if (MainContract1MainTutConditions())
		{
			TutorialManager.ChangeStep(TutorialStep.ShowMissionObjectiveIngame);
			TutorialManager.Instance.resetStep = TutorialStep.MainContractsFails;
		}
		// Within this chain only the first matching condition acts. For example, if freelance 1
		// applies, the infravision and boost checks are skipped.
		if (Freelance1MainTutConditions())
		{
			if (TutorialManager.step == TutorialStep.PlayFreelance1Mode)
			{
				TutorialManager.ChangeStep(TutorialStep.ReadFreelance1Info);
			}
			else
			{
				TutorialManager.ChangeStep(TutorialStep.ShowFreelanceTimer);
			}
			TutorialManager.Instance.resetStep = TutorialStep.Freelance1Fails;
		}
		else if (Freelance2MainTutConditions())
		{
			TutorialManager.ChangeStep(TutorialStep.ReadFreelance2Info);
			TutorialManager.Instance.resetStep = TutorialStep.Freelance2Fails;
		}
		else if (InfraTutConditions())
		{
			TutorialManager.ChangeInfravisionStep(InfravisionTutStep.ShowInfoPopup);
		}
		else if (BossMainTutConditions())
		{
			TutorialManager.ChangeStep(TutorialStep.ReadBossInfo);
			TutorialManager.Instance.resetStep = TutorialStep.BossFails;
		}
		else if (DailyHuntMainTutConditions())
		{
			// The daily hunt step is marked complete as soon as play starts, and then saved.
			TutorialManager.ChangeStep(TutorialStep.CompletedDailyHunt);
			TutorialManager.Save(false);
		}
		else if (BoostTutConditions())
		{
			TutorialManager.ChangeBoostStep(BoostTutStep.ShowInfo);
		}
	}

	internal void SetBokehSize(float size, float alpha)
	{
		bokehManager.SetSize(size, alpha);
	}

	internal void DisableBokeh()
	{
		bokehManager.DisableBokeh();
	}

	internal void EnableBokeh()
	{
		bokehManager.EnableBokeh();
	}

	private bool MainContract1MainTutConditions()
	{
		if (!TutorialManager.StepIsDone(TutorialStep.CompletedMainContract) && (TutorialManager.step == TutorialStep.ShowMissionObjective || TutorialManager.step == TutorialStep.MainContractsFails))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Acts only on the first call; later calls do not restart the music.
	/// </summary>
	internal static void StartCombat()
	{
		if (!GameStatusHolder.ingameCombatEnabled)
		{
			GameStatusHolder.ingameCombatEnabled = true;
			PersistentSingleton<SoundManager>.Instance.TryPlayIngameMusic();
		}
	}

	private bool Freelance1MainTutConditions()
	{
		if (!TutorialManager.StepIsDone(TutorialStep.CompletedFreelance1) && (TutorialManager.step == TutorialStep.PlayFreelance1Mode || TutorialManager.step == TutorialStep.Freelance1Fails))
		{
			return true;
		}
		return false;
	}

	private bool Freelance2MainTutConditions()
	{
		if (!TutorialManager.StepIsDone(TutorialStep.CompletedFreelance2) && TutorialManager.step == TutorialStep.PlayFreelance2Mode)
		{
			return true;
		}
		return false;
	}

	private bool InfraTutConditions()
	{
		if (!TutorialManager.completedEvents.Contains(TutorialEvent.InfraTutorialComplete) && thisMission.killType != HitBoxType.Any)
		{
			return true;
		}
		return false;
	}

	private bool BossMainTutConditions()
	{
		if (!TutorialManager.StepIsDone(TutorialStep.CompletedBoss) && (TutorialManager.step == TutorialStep.PlayBossMode || TutorialManager.step == TutorialStep.BossFails))
		{
			return true;
		}
		return false;
	}

	private bool DailyHuntMainTutConditions()
	{
		if (!TutorialManager.StepIsDone(TutorialStep.CompletedDailyHunt) && TutorialManager.step == TutorialStep.PlayDailyHuntMode)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The last test compares the underlying integer of the step enum, so it depends on how
	/// TutorialStep values are numbered.
	/// </summary>
	private bool BoostTutConditions()
	{
		if (PlayerData.loseCnt > 0 && TutorialManager.boostStep < BoostTutStep.TapToRed && (thisMission.type == MissionModes.Mission || thisMission.type == MissionModes.Boss) && (int)TutorialManager.step >= 300)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Sends at most one event per call: the first tutorial step that matches. SendEventOnce is
	/// used for each.
	/// </summary>
	private void SendSwrveTutorialEvents()
	{
		if (!TutorialManager.IsMainDone())
		{
			if (!TutorialManager.StepIsDone(TutorialStep.CompletedMainContract) && TutorialManager.step == TutorialStep.PlayMainContract)
			{
				SwrveEventsController.SendEventOnce("tutorial.menu.step20_main_contracts_loading_play_tap");
			}
			else if (!TutorialManager.StepIsDone(TutorialStep.CompletedFreelance1) && TutorialManager.step == TutorialStep.PlayFreelance1Mode)
			{
				SwrveEventsController.SendEventOnce("tutorial.gameplay_gamemodes.step25_prey_hunting_loading_play_tap");
			}
			else if (!TutorialManager.StepIsDone(TutorialStep.CompletedFreelance2) && TutorialManager.step == TutorialStep.PlayFreelance2Mode)
			{
				SwrveEventsController.SendEventOnce("tutorial.gameplay_gamemodes.step30_predator_hunting_loading_play_tap");
			}
			else if (!TutorialManager.StepIsDone(TutorialStep.CompletedBoss) && TutorialManager.step == TutorialStep.PlayBossMode)
			{
				SwrveEventsController.SendEventOnce("tutorial.gameplay_gamemodes.step35_boss_loading_play_tap");
			}
		}
	}

	/// <summary>
	/// Order matters: the game count and analytics go first, then onGameStart subscribers, then the
	/// GUI switch that opens the loader.
	/// </summary>
	public void StartGame()
	{
		PlayerData.gameCount++;
		SendSwrveTutorialEvents();
		SendSwrveGameplayBeginEvent();
		if (onGameStart != null)
		{
			onGameStart();
		}
		SwitchToGameGUI();
	}

	/// <summary>
	/// Polls every 0.1 seconds through Invoke until no popup is animating or active and the boost
	/// tutorial is not between ShowInfo and TapToRed inclusive. It keeps retrying for as long as
	/// those conditions hold. During ShowInfo it allows the boost tutorial's own control.
	/// </summary>
	public void EnableControl()
	{
		if (PopupHelper.popupAnimationCount <= 0 && PersistentSingleton<PopupHelper>.Instance.activePopupController == null && (TutorialManager.boostStep < BoostTutStep.ShowInfo || TutorialManager.boostStep > BoostTutStep.TapToRed))
		{
			inGameControlActive = true;
		}
		else
		{
			if (TutorialManager.boostStep == BoostTutStep.ShowInfo)
			{
				TutorialManager.boostTutControlEnabled = true;
			}
			Invoke("EnableControl", 0.1f);
		}
	}

	private void SendSwrveGameplayBeginEvent()
	{
		// Only these five mission types send a begin event; any other type sends nothing.
		switch (MissionInitializer.instance.thisMission.type)
		{
		case MissionModes.Mission:
			SwrveEventsController.SendEvent("gameplay.main." + MissionInitializer.instance.thisMission.id + ".begin");
			break;
		case MissionModes.Boss:
			SwrveEventsController.SendEvent("gameplay.boss." + MissionInitializer.instance.thisMission.id + ".begin");
			break;
		case MissionModes.FreelancePrey:
			SwrveEventsController.SendEvent("gameplay.prey." + MissionInitializer.instance.thisMission.id + ".begin");
			break;
		case MissionModes.FreelanceHunter:
			SwrveEventsController.SendEvent("gameplay.predator." + MissionInitializer.instance.thisMission.id + ".begin");
			break;
		case MissionModes.DailyHunting:
			SwrveEventsController.SendEvent("gameplay.daily." + MissionInitializer.instance.thisMission.id + ".begin");
			break;
		}
	}

	/// <summary>
	/// Both conditions must clear: the save must be finished and at least saveWaitTime seconds must
	/// have passed. For example, with a 0.5 s wait and a save that ends at 0.2 s, the loop exits
	/// after about 0.5 s.
	/// </summary>
	private IEnumerator RestartMissionC()
	{
		float time = Constants.saveWaitTime;
		while (PlayerPrefsController.saveInProgress || time > 0f)
		{
			yield return null;
			time -= Time.deltaTime;
		}
		playerMoveController.gameObject.SetActive(true);
		// Waits for the gun to be initialised before switching to the pre-game restart state.
		yield return MissionInitializer.instance.InitGun();
		MissionInitializer.instance.SwitchToPreGameRestart();
		// Defers the showcase and loader steps by one frame after the restart switch.
		yield return null;
		SpawnController.instance.DisableShowcase();
		BaseLoader.instance.SetContinueAction("GoToGamePlay");
		BaseLoader.instance.Continue();
	}

	private void ShowRestartMissionLoader()
	{
		StoneLoader.Load(Vector3.zero, false, delegate
		{
			StartCoroutine(RestartMissionC());
		}, null);
	}

	internal static void RaiseKillCam()
	{
		EventExtensions.EventExtensions.Fire(onKillCam);
	}

	/// <summary>
	/// The label shows cost minus energy. For example, energy 3 and cost 5 shows 2 and returns
	/// false. Energy exactly equal to the cost returns true.
	/// </summary>
	public bool CheckEnergyCost(StringIconLabel needLabel)
	{
		if (needLabel != null)
		{
			needLabel.ReplaceIconTagInString(StringManager.Get("popup_you_need", (MissionInitializer.instance.thisMission.energyCost - PlayerData.energy).ToString()));
		}
		return PlayerData.energy - MissionInitializer.instance.thisMission.energyCost >= 0;
	}

	/// <summary>
	/// Charges energy only when saveProgress is false. CheckEnergyAmount also sends the
	/// unlimited-energy case here, and that case still reaches SpentEnergy when saveProgress is
	/// false.
	/// </summary>
	private void LoadGameWithoutEnergyChange()
	{
		PopupHelper.FadeOut();
		if (!GameStatusHolder.saveProgress)
		{
			PlayerData.SpentEnergy(MissionInitializer.instance.thisMission.energyCost, MissionInitializer.instance.thisMission.mapGroupID, MissionInitializer.instance.thisMission.type);
		}
		ShowGameLoader();
	}

	private void ShowGameLoader()
	{
		ShowRestartMissionLoader();
	}

	/// <summary>
	/// When energy is short, CheckEnergyCost is passed to the popup so it can re-test and label the
	/// deficit.
	/// </summary>
	private void LoadGameWithEnergyChange()
	{
		if (PlayerData.energy - thisMission.energyCost < 0)
		{
			ShowNotEnoughEnergyPopup(CheckEnergyCost);
		}
		else
		{
			LoadGame();
		}
	}

	/// <summary>
	/// Sets the bar as a fraction of maximum. For example, 3 energy with a maximum of 10 gives 0.3.
	/// LoadGame calls it before charging energy.
	/// </summary>
	private void UpdateEnergy()
	{
		if (TopBarController.instance != null)
		{
			TopBarController.instance.energyBar.actualValue = (float)PlayerData.energy / (float)Global.maximumEnergy;
		}
	}

	private void LoadGame()
	{
		PopupHelper.FadeOut();
		UpdateEnergy();
		PlayerData.SpentEnergy(MissionInitializer.instance.thisMission.energyCost, MissionInitializer.instance.thisMission.mapGroupID, MissionInitializer.instance.thisMission.type);
		TopBarController.instance.QuickUpdateTopBar();
		ShowGameLoader();
	}

	/// <summary>
	/// Unlimited energy or a kept-progress respawn takes the path that skips the affordability
	/// check.
	/// </summary>
	private void CheckEnergyAmount()
	{
		if (PlayerData.unlimitedEnergy || GameStatusHolder.saveProgress)
		{
			LoadGameWithoutEnergyChange();
		}
		else
		{
			LoadGameWithEnergyChange();
		}
	}

	private void ShowNotEnoughEnergyPopup(Func<StringIconLabel, bool> CheckEnergy)
	{
		popupFactory.ShowNotEnoughEnergyPopup(CheckEnergy);
	}

	/// <summary>
	/// If the mission's map is not the active scene, it requests that scene and returns at once;
	/// the rest runs only on a call made while the right scene is active. An empty map name falls
	/// back to the underwater map.
	/// </summary>
	public static void DebugStart()
	{
		string mapName = Global.GetMapName(MissionInitializer.instance.thisMission.mapGroupID);
		if (mapName != SceneManager.GetActiveScene().name)
		{
			if (string.IsNullOrEmpty(mapName))
			{
				SceneManager.LoadScene("MapUnderwater");
			}
			else
			{
				SceneManager.LoadScene(mapName);
			}
			return;
		}
		MissionInitializer.instance.SwitchToPreGameRestart();
		instance.EnableControl();
		instance.SwitchToGameGUI();
		// Sets control on directly, whatever EnableControl's popup and tutorial checks decided.
		inGameControlActive = true;
		instance.killCamManager.inGameHero.HideHero();
		instance.killCamManager.TryDisableKillCam();
		GUIController.instance.gameObject.SetActive(true);
		Weapon.instance.gameObject.SetActive(true);
		SpawnController.instance.DisableShowcase();
		MissionInitializer.instance.DebugFreelanceStart();
	}
}
