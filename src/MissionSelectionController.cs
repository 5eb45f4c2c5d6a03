/*
 * Runs the map page where the player picks a map (1 to 5) and a game mode, then starts a level. On
 * enable and on each page turn it reads player progress to work out the next mission and boss on
 * the selected map, and pushes their status and info to the stats panel. Pressing play runs a
 * chain: wait for the rater window, check the recommended gun, check energy, maybe show the item
 * help popup, then LoadLevel spends energy, picks a loader and saves. Static helpers pick random
 * freelance missions per tier and schedule a notification for the daily hunt unlock date that
 * LoadLevel writes. The shared Global.animationCounter blocks play and paging while it is above
 * zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionSelectionController : MonoBehaviour, ILangUpdatable
{
	/// <summary>
	/// Set by Awake, and also by Init, which calls Awake directly so the reference exists before
	/// Unity ever activates this object.
	/// </summary>
	public static MissionSelectionController instance;
	public TopBarController topBarController;
	public MainMenuController mainMenuController;
	public GunSelectionController gunSelectionController;
	public DamageChecker damageChecker;
	public MissionPagePopups missionPagePopups;
	public MissionPageStats missionStats;
	public DailyItemController dailyItemController;
	public MapBG mapBGManager;
	public PaginationButton prevBtn;
	public PaginationButton nextBtn;
	public MapPaginationHandler paginationHandler;
	/// <summary>
	/// Read by the gun checks, the energy checks and LoadLevel. Nothing in this class assigns it,
	/// so it must hold the mission to play before PlayLevel runs.
	/// </summary>
	public GameMissionData selectedMission;
	public Button playBtn;
	public SpriteData dailyLockData;

	/// <summary>
	/// Set once by Init. Until then OnEnable stops after registering for language changes, and
	/// SetActiveMode does nothing.
	/// </summary>
	public bool initialized;
	public bool isChallenge;
	/// <summary>
	/// While true, PlayLevel returns without doing anything.
	/// </summary>
	public bool missionCompleted;

	/// <summary>
	/// One-based map number from 1 to 5. Arrays and name keys use selectedMap - 1, so map 1 reads
	/// "mapName_0".
	/// </summary>
	public int selectedMap;
	/// <summary>
	/// Global level id with 30 levels per map. FindMission adds (selectedMap - 1) * 30 to the
	/// per-map value, so map 2 with a per-map value of 7 gives 37.
	/// </summary>
	public int selectedLevelID;

	/// <summary>
	/// Cached by GetRecommendedDamage. It is stale until that method runs, and the three
	/// RecommendedGunCheck methods and GoToGunSelectionPage read it as it stands.
	/// </summary>
	GunRecommendData gunRecommended;
	/// <summary>
	/// Global boss id with 6 bosses per map. FindBoss and FindMission both overwrite it from
	/// PlayerData.GetLastBossUnlocked.
	/// </summary>
	int selectedBossID;

	public TierBundles tierBundles;

	#region notifications
	/// <summary>
	/// Hooks notification scheduling to the app losing focus and quitting. Each call adds the
	/// handlers again, and a C# event invokes a handler once per subscription.
	/// </summary>
	public static void SetupNotif()
	{
		AppStateEventDispatcher.WillLoseFocus += GameLoseFocus;
		AppStateEventDispatcher.WillQuit += SetNotification;
	}
	static void GameLoseFocus()
	{
		SetNotification();
	}
	/// <summary>
	/// Schedules a notification only when the daily hunt is locked (flag 1), the lock reason is 1
	/// and the stored date string parses. An empty or unparsable date schedules nothing. The string
	/// is the one LoadLevel builds with DateTime.ToString, and it is read back with
	/// DateTime.TryParse in the current culture.
	/// </summary>
	static void SetNotification()
	{
		bool dailyIsLocked = (PlayerData.dailyHuntLocked == 1);
		if (dailyIsLocked)
		{
			int lockReason = PlayerData.dailyHuntLockReason;
			string unlockDate = PlayerData.dailyHuntUnlockDate;
			if (lockReason == 1)
			{
				if (!string.IsNullOrEmpty(unlockDate))
				{
					DateTime unlockTime = new DateTime();
					if (DateTime.TryParse(unlockDate, out unlockTime))
					{
						NotificationMain.Instance.CreateNotification(unlockTime, StringManager.Get("notificationTitle_daily"), StringManager.Get("notificationDesc_daily"), 7);
					}
				}
			}
		}
	}
	#endregion /*notifications*/

	public void Awake()
	{
		MissionSelectionController.instance = this;
	}

	public void StopIconShining()
	{
		missionStats.StopShine();
	}

	public void ShowMapNameAndPagination()
	{
		paginationHandler.ShowMapNameAndPagination(StringManager.GetData("mapName_" + (selectedMap - 1)), selectedMap);
	}

	public void SaveGameMissionData(GameMissionData mission)
	{
		PlayerData.selectedMissionGameData = mission;
	}

	/// <summary>
	/// Grays only the end stops: prev on map 1 and next on map 5. A button already gray is left as
	/// it is, and no button is un-grayed here.
	/// </summary>
	void InitPaginationButtons()
	{
		if (selectedMap == 1 && !prevBtn.isGray)
		{
			prevBtn.isGray = true;
			prevBtn.SetGrayscale(1);
		}
		if (selectedMap == 5 && !nextBtn.isGray)
		{
			nextBtn.isGray = true;
			nextBtn.SetGrayscale(1);
		}
	}

	/// <summary>
	/// Activates the object only long enough to seed selectedMap from the last played tier and set
	/// up pagination. OnEnable runs during SetActive(true) while initialized is still false, so it
	/// only registers for language changes. SetActive(false) then fires OnDisable, which
	/// unregisters again and disables tierBundles.
	/// </summary>
	public void Init()
	{
		if (!initialized)
		{
			Awake();
			gameObject.SetActive(true);
			selectedMap = PlayerData.latestPlayedTier;
			paginationHandler.Init(selectedMap);
			initialized = true;
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Has two branches. While the main tutorial is unfinished and the desired mode matches the
	/// tapped mode, it checks completed steps and runs DoStep with the same step twice after 0.3 s.
	/// Otherwise it compares the current step, pairs each Play step with its Choose step and waits
	/// 0.4 s. The second switch keys on desiredMode, not on the mode argument, so a non-matching
	/// tap can still launch the desired mode's step.
	/// </summary>
	public void CheckDesiredTutMode(MissionModes mode)
	{
		if (!TutorialManager.IsMainDone() && MenuTutorialController.Instance.desiredMode == mode)
		{
			switch (MenuTutorialController.Instance.desiredMode)
			{
				case MissionModes.Mission:
					if (!TutorialManager.StepIsDone(TutorialStep.PlayMainContract))
					{
						TutorialElementsHolder.Instance.HideElement(0); //working on mode change, being initialized, it wants to show infinity again, this compensates for that
		
						SwrveEventsController.SendEventOnce("tutorial.menu.step18_main_contracts_choose_tap");
						CoroutineManager.LaunchCoroutine(MenuTutorialController.DoStep(TutorialStep.PlayMainContract, TutorialStep.PlayMainContract), 0.3f);
					}
					else if (!TutorialManager.StepIsDone(TutorialStep.Play2ndMainContract) && TutorialManager.StepIsDone(TutorialStep.CompletedFreelance2))
					{
						TutorialElementsHolder.Instance.HideElement(0); //working on mode change, being initialized, it wants to show infinity again, this compensates for that
						CoroutineManager.LaunchCoroutine(MenuTutorialController.DoStep(TutorialStep.Play2ndMainContract, TutorialStep.Play2ndMainContract), 0.3f);
					}
					break;
				case MissionModes.Boss:
					if (!TutorialManager.StepIsDone(TutorialStep.PlayBossMode))
					{
						TutorialElementsHolder.Instance.HideElement(0); //working on mode change, being initialized, it wants to show infinity again, this compensates for that
						SwrveEventsController.SendEventOnce("tutorial.gameplay_gamemodes.step34_boss_play_tap");
						CoroutineManager.LaunchCoroutine(MenuTutorialController.DoStep(TutorialStep.PlayBossMode, TutorialStep.PlayBossMode), 0.3f);
					}
					break;
				case MissionModes.FreelancePrey:
					if (!TutorialManager.StepIsDone(TutorialStep.PlayFreelance1Mode))
					{
						TutorialElementsHolder.Instance.HideElement(0); //working on mode change, being initialized, it wants to show infinity again, this compensates for that
						SwrveEventsController.SendEventOnce("tutorial.gameplay_gamemodes.step23_prey_hunting_choose_tap");
						CoroutineManager.LaunchCoroutine(MenuTutorialController.DoStep(TutorialStep.PlayFreelance1Mode, TutorialStep.PlayFreelance1Mode), 0.3f);
					}
					break;
				case MissionModes.FreelanceHunter:
					if (!TutorialManager.StepIsDone(TutorialStep.PlayFreelance2Mode))
					{
						TutorialElementsHolder.Instance.HideElement(0); //working on mode change, being initialized, it wants to show infinity again, this compensates for that
						SwrveEventsController.SendEventOnce("tutorial.gameplay_gamemodes.step29_predator_hunting_play_tap");
						CoroutineManager.LaunchCoroutine(MenuTutorialController.DoStep(TutorialStep.PlayFreelance2Mode, TutorialStep.PlayFreelance2Mode), 0.3f);
					}
					break;
				case MissionModes.DailyHunting:
					if (!TutorialManager.StepIsDone(TutorialStep.PlayDailyHuntMode))
					{
						TutorialElementsHolder.Instance.HideElement(0); //working on mode change, being initialized, it wants to show infinity again, this compensates for that
						SwrveEventsController.SendEventOnce("tutorial.gameplay_gamemodes.step39_daily_play_tap");
						CoroutineManager.LaunchCoroutine(MenuTutorialController.DoStep(TutorialStep.PlayDailyHuntMode, TutorialStep.PlayDailyHuntMode), 0.3f);
					}
					break;
				case MissionModes.None:
					break;
			}
		}
		else
		{
			switch (MenuTutorialController.Instance.desiredMode)
			{
				case MissionModes.Mission:
					// The step is cast to int, so this test depends on the numeric order of the
					// TutorialStep values.
					if (TutorialManager.step != TutorialStep.ChooseMainContractMode && (int)TutorialManager.step < 149)
					{
						TutorialElementsHolder.Instance.HideElement(0); //working on mode change, being initialized, it wants to show infinity again, this compensates for that
						SwrveEventsController.SendEventOnce("tutorial.menu.step18_main_contracts_choose_tap");
						CoroutineManager.LaunchCoroutine(MenuTutorialController.DoStep(TutorialStep.PlayMainContract, TutorialStep.ChooseMainContractMode), 0.4f);

					}
					else if (TutorialManager.step != TutorialStep.Choose2ndMainContract && TutorialManager.StepIsDone(TutorialStep.CompletedFreelance2))
					{
						TutorialElementsHolder.Instance.HideElement(0); //working on mode change, being initialized, it wants to show infinity again, this compensates for that
						CoroutineManager.LaunchCoroutine(MenuTutorialController.DoStep(TutorialStep.Play2ndMainContract, TutorialStep.Choose2ndMainContract), 0.4f);
					}
					break;
				case MissionModes.Boss:
					if (TutorialManager.step != TutorialStep.ChooseBossMode)
					{
						TutorialElementsHolder.Instance.HideElement(0); //working on mode change, being initialized, it wants to show infinity again, this compensates for that
						SwrveEventsController.SendEventOnce("tutorial.gameplay_gamemodes.step34_boss_play_tap");
						CoroutineManager.LaunchCoroutine(MenuTutorialController.DoStep(TutorialStep.PlayBossMode, TutorialStep.ChooseBossMode), 0.4f);
					}
					break;
				case MissionModes.FreelancePrey:
					if (TutorialManager.step != TutorialStep.ChooseFreelance1Mode)
					{
						TutorialElementsHolder.Instance.HideElement(0); //working on mode change, being initialized, it wants to show infinity again, this compensates for that
						SwrveEventsController.SendEventOnce("tutorial.gameplay_gamemodes.step23_prey_hunting_choose_tap");
						CoroutineManager.LaunchCoroutine(MenuTutorialController.DoStep(TutorialStep.PlayFreelance1Mode, TutorialStep.ChooseFreelance1Mode), 0.4f);
					}
					break;
				case MissionModes.FreelanceHunter:
					if (TutorialManager.step != TutorialStep.ChooseFreelance2Mode)
					{
						TutorialElementsHolder.Instance.HideElement(0); //working on mode change, being initialized, it wants to show infinity again, this compensates for that
						SwrveEventsController.SendEventOnce("tutorial.gameplay_gamemodes.step29_predator_hunting_play_tap");
						CoroutineManager.LaunchCoroutine(MenuTutorialController.DoStep(TutorialStep.PlayFreelance2Mode, TutorialStep.ChooseFreelance2Mode), 0.4f);
					}
					break;
				case MissionModes.DailyHunting:
					if (TutorialManager.step != TutorialStep.ChooseDailyHuntMode)
					{
						TutorialElementsHolder.Instance.HideElement(0); //working on mode change, being initialized, it wants to show infinity again, this compensates for that
						SwrveEventsController.SendEventOnce("tutorial.gameplay_gamemodes.step39_daily_play_tap");
						CoroutineManager.LaunchCoroutine(MenuTutorialController.DoStep(TutorialStep.PlayDailyHuntMode, TutorialStep.ChooseDailyHuntMode), 0.4f);
					}
					break;
				case MissionModes.None:
					break;
			}
		}
	}

	/// <summary>
	/// Stores the mode first, because the tutorial check and the stats panel read
	/// PlayerData.activeMode.
	/// </summary>
	public void ChangeMode(MissionModes mode)
	{
		PlayerData.activeMode = mode;

		if (!TutorialManager.IsAllDone())
		{
			CheckDesiredTutMode(mode);
		}

		// Only Boss and Mission recompute status here. The other modes keep the ids already
		// computed, and UpdateMissionInfo then shows whatever selectedLevelID and selectedBossID
		// hold.
		switch (mode)
		{
			case MissionModes.FreelancePrey:
				break;
			case MissionModes.Boss:
				FindBoss();
				break;
			case MissionModes.Mission:
				FindMission();
				break;
		}
		UpdateMissionInfo();
	}

	/// <summary>
	/// Tier is one-based from 1 to 5, and each tier owns 18 consecutive prey ids: tier 2 scans 19
	/// to 36. An existing pick for the tier makes this return at once, so a caller must null the
	/// slot to reroll. With no candidates, the tier's played list is cleared and the scan runs
	/// again. If that still finds none, the slot is set to null.
	/// </summary>
	public static void RandomFreelancePreyInTier(int tier)
	{
		if (PlayerData.freelancePreyMapsRandom[tier - 1] != null)
		{
			return;
		}

		List<int> freelancePreysOfTier = new List<int>();

		for (int a = (tier - 1) * 18 + 1; a <= tier * 18; ++a)
		{
			if (GameDataHolder.freelancePreyMissions[a].CanRandom(tier))
			{
				freelancePreysOfTier.Add(a);
			}
		}

		if (freelancePreysOfTier.Count == 0) // if all freelance preys in tier were played, remove played freelance preys from prefs
		{
			PlayerPrefsController.prefsContainer.freelancePreyPlayedMissions[tier - 1].Clear();

			for (int a = (tier - 1) * 18 + 1; a <= tier * 18; ++a)
			{
				if (GameDataHolder.freelancePreyMissions[a].CanRandom(tier))
				{
					freelancePreysOfTier.Add(a);
				}
			}
		}

		if (freelancePreysOfTier.Count != 0)
		{
			// The chosen id goes into the tier's played list, the latest-randomed array and a new
			// GameMissionData in the tier slot.
			int randomedId = freelancePreysOfTier.PopRandom();
			PlayerPrefsController.prefsContainer.freelancePreyPlayedMissions[tier - 1].Add(randomedId); // add played freelance prey to prefs
			PlayerData.latestRandomedFreelancePrey[tier - 1] = randomedId;
			PlayerData.freelancePreyMapsRandom[tier - 1] = new GameMissionData(GameDataHolder.freelancePreyMissions[randomedId], MissionModes.FreelancePrey);
		}
		else
		{
			PlayerData.freelancePreyMapsRandom[tier - 1] = null;
		}
	}

	/// <summary>
	/// Same flow as the prey version but with 21 ids per tier: tier 3 scans 43 to 63.
	/// </summary>
	public static void RandomFreelanceHunterInTier(int tier)
	{
		if (PlayerData.freelanceHunterMapsRandom[tier - 1] != null)
		{
			return;
		}

		List<int> freelanceHuntersOfTier = new List<int>();

		for (int a = (tier - 1) * 21 + 1; a <= tier * 21; ++a)
		{
			if (GameDataHolder.freelanceHunterMissions[a].CanRandom(tier))
			{
				freelanceHuntersOfTier.Add(a);
			}
		}

		if (freelanceHuntersOfTier.Count == 0) // if all freelance hunters in tier were played, remove played freelance hunters from prefs
		{
			PlayerPrefsController.prefsContainer.freelanceHunterPlayedMissions[tier - 1].Clear();

			for (int a = (tier - 1) * 21 + 1; a <= tier * 21; ++a)
			{
				if (GameDataHolder.freelanceHunterMissions[a].CanRandom(tier))
				{
					freelanceHuntersOfTier.Add(a);
				}
			}
		}

		if (freelanceHuntersOfTier.Count != 0)
		{
			int randomedId = freelanceHuntersOfTier.PopRandom();
			PlayerPrefsController.prefsContainer.freelanceHunterPlayedMissions[tier - 1].Add(randomedId); // add played freelance hunter to prefs
			PlayerData.latestRandomedFreelanceHunter[tier - 1] = randomedId;
			PlayerData.freelanceHunterMapsRandom[tier - 1] = new GameMissionData(GameDataHolder.freelanceHunterMissions[randomedId], MissionModes.FreelanceHunter);
		}
		else
		{
			PlayerData.freelanceHunterMapsRandom[tier - 1] = null;
		}
	}

	/// <summary>
	/// Each slot is nulled first because RandomFreelancePreyInTier returns early when its tier
	/// already has a pick. Tiers 1 to 5 fill indices 0 to 4.
	/// </summary>
	public static void RandomPrey()
	{
		for (int a = 1; a <= 5; ++a)
		{
			PlayerData.freelancePreyMapsRandom[a - 1] = null;
			RandomFreelancePreyInTier(a);
		}
	}

	public static void RandomHunter()
	{
		for (int a = 1; a <= 5; ++a)
		{
			PlayerData.freelanceHunterMapsRandom[a - 1] = null;
			RandomFreelanceHunterInTier(a);
		}
	}

	/// <summary>
	/// Because the played lists are cleared first, the rerolls start from the whole pool of each
	/// tier, unless CanRandom itself excludes ids.
	/// </summary>
	public static void RandomFreelanceMission()
	{
		// clear prefs with played freelance preys and played freelance hunters
		PlayerPrefsController.prefsContainer.ClearPlayedFreelance();

		RandomPrey();
		RandomHunter();

		// save values to prefs
		PlayerData.Save();
	}

	/// <summary>
	/// On maps above 3 the play button is disabled and the icon shine stops. During the main
	/// tutorial, any map other than 1 hides the current tutorial element and disables play. On map
	/// 1 it shows element 0 and disables play while the active mode differs from the desired one.
	/// SelectMode runs in every initialized case.
	/// </summary>
	private void SetActiveMode()
	{
		if (!initialized)
		{
			return;
		}
		if (selectedMap > 3)
		{
			playBtn.script.ChangeState(false);
			StopIconShining();
		}
		if (!TutorialManager.IsMainDone())
		{
			if (selectedMap != 1)
			{
				TutorialElementsHolder.Instance.HideCurrentElement();
				playBtn.script.ChangeState(false);
			}
			else
			{
				if (MenuTutorialController.Instance.desiredMode != PlayerData.activeMode)
				{
					TutorialElementsHolder.Instance.ShowElement(0);
					playBtn.script.ChangeState(false);
				}
			}
		}
		missionStats.SelectMode();
	}

	/// <summary>
	/// Called through ILangUpdatable while registered, between OnEnable and OnDisable. It rebuilds
	/// the mission info, the bars and the map name in the new language.
	/// </summary>
	public void RefreshText()
	{
		UpdateMissionInfo();
		UpdateBars();
		UpdateMapName();
	}

	public void UpdateMapName()
	{
		paginationHandler.UpdateMapName(StringManager.GetData("mapName_" + (selectedMap - 1)));
	}

	public void OnDisable()
	{
		tierBundles.Disable();
		LangChangeHandler.Unregister(this);
	}

	/// <summary>
	/// Registration comes before the initialized check so that OnDisable's Unregister is always
	/// matched, even on the early return Init causes.
	/// </summary>
	public void OnEnable()
	{
		LangChangeHandler.Register(this);
		//Actual setup happens after this method execution
		if (!initialized)
		{
			return;
		}
		selectedMap = PlayerData.latestPlayedTier;
		// The main tutorial always starts on map 1 with no mode. The play button is disabled, and
		// the shared animation counter is lowered by one.
		if (!TutorialManager.IsMainDone())
		{
			selectedMap = 1;
			PlayerData.activeMode = MissionModes.None;
			playBtn.script.ChangeState(false);
			Global.animationCounter--;
			StopIconShining();
		}
		// FindMission runs after FindBoss and rereads the last unlocked boss, so both statuses use
		// the same boss id.
		FindBoss();
		FindMission();
		UpdateMissionInfo();
		// Once the step value reaches 300, a page opened with no mode defaults to Mission. This
		// happens after UpdateMissionInfo has already run.
		if ((int)TutorialManager.step >= 300 && PlayerData.activeMode == MissionModes.None)
		{
			PlayerData.activeMode = MissionModes.Mission;
		}
		ShowMapNameAndPagination();
		SetActiveMode();
		UpdateBars();
		InitPaginationButtons();
		// Tutorial for a newly unlocked map: shows element 2 with an arrow pointing at the next
		// button and starts its pulse. NextMap marks this event completed on the first forward
		// page turn.
		if (!TutorialManager.IsAllDone() && TutorialManager.completedEvents.Contains(TutorialEvent.UnlockedNewMap) && !TutorialManager.completedEvents.Contains(TutorialEvent.CompletedNewMapTut))
		{
			ArrowAnimator.ArrowSetup targetArrow = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Right, 1.0f, 0.1f, true, 0.2f);
			targetArrow.targetTR = TutorialElementsHolder.Instance.GetElement(0).arrowMaxRight;
			TutorialElementsHolder.Instance.SetElement(2, "tutorial_24", true, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.Relative, 0, Global.MenuPages.Map, "TutorialSlideInLeft", "TutorialSlideOutRight", targetArrow);
			nextBtn.pulse.enabled = true;
		}

		// Enabled here and disabled in OnDisable. CheckStatus is repeated on every page turn with
		// the new map.
		tierBundles.Enable();
		tierBundles.CheckStatus(selectedMap);

		// The event name carries the map number, for example "navigation.map3".
		SwrveEventsController.SendEvent("navigation.map" + selectedMap.ToString());
	}

	/// <summary>
	/// With energy above zero it goes straight on to the daily item. Otherwise the popup receives
	/// CheckEnergyCost as its condition and TryShowDailyItemMap as a further callback.
	/// </summary>
	public void TryShowingNotEnoughEnergyPopup()
	{
		if (PlayerData.energy > 0)
		{
			MainMenuController.instance.TryShowDailyItem(Global.MenuPages.Map);
		}
		else
		{
			missionPagePopups.ShowNotEnoughEnergyPopup(new StringData[3]{StringManager.GetData("popup_zero_energy"), StringManager.GetData("popup_wait_x_to_refill" , Constants.greenTextColorHash , GunLockUpdater.FormatTime ( EnergyManager.timeLeft ) ), StringManager.GetData("other_or") } , CheckEnergyCost ,false, MainMenuController.instance.TryShowDailyItemMap);
		}
	}

	private void UpdateBars()
	{
		int dayIndex = dailyItemController.rewardDay;
		missionStats.UpdateBars(dayIndex, selectedLevelID, selectedBossID);
	}

	private void UpdateMissionInfo()
	{
		missionStats.UpdateMissionInfo(selectedLevelID, selectedBossID, selectedMap);
	}

	/// <summary>
	/// Ignored while an animation runs, after completion or off the map page. Raising the counter
	/// blocks repeat taps until PlayLevelIE lowers it. isChallenge is reset here and only
	/// PlayAnyway sets it. The coroutine is started by its name string, so renaming PlayLevelIE
	/// stops this call from finding it.
	/// </summary>
	public void PlayLevel()
	{
		if ( Global.animationCounter > 0 || missionCompleted || Global.ActivePage != Global.MenuPages.Map )
		{
			return;
		}
		Global.animationCounter++;
		SwrveEvents();
		isChallenge=false;
		StartCoroutine("PlayLevelIE");
	}
	
	/// <summary>
	/// Asks the rater to show, waits 0.1 s, then polls every 0.5 s while its window is open. After
	/// that it releases the counter and continues with the mission checks.
	/// </summary>
	IEnumerator PlayLevelIE()
	{
		SniperAppRater.Instance.Show("show_apprater_3");
		
		yield return new WaitForSeconds(0.1f);
		
		while (RaterWindow.show)
		{
			yield return new WaitForSeconds(0.5f);
		}
		
		Global.DecreaseAnimationCounter (string.Empty);
		CheckMissionRequirements();
	}

	private void SwrveEvents()
	{
		if (!TutorialManager.IsMainDone())
		{
			if (TutorialManager.CurrentStep(TutorialStep.PlayMainContract))
				SwrveEventsController.SendEventOnce ("tutorial.menu.step19_main_contracts_play_tap");
			else if (TutorialManager.CurrentStep(TutorialStep.PlayFreelance1Mode))
				SwrveEventsController.SendEventOnce ("tutorial.gameplay_gamemodes.step24_prey_hunting_play_tap");
			else if (TutorialManager.CurrentStep(TutorialStep.PlayFreelance2Mode))
				SwrveEventsController.SendEventOnce ("tutorial.gameplay_gamemodes.step28_predator_hunting_choose_tap");
			else if (TutorialManager.CurrentStep(TutorialStep.PlayBossMode))
				SwrveEventsController.SendEventOnce ("tutorial.gameplay_gamemodes.step33_boss_choose_tap");
			else if (TutorialManager.CurrentStep(TutorialStep.PlayDailyHuntMode))
				SwrveEventsController.SendEventOnce ("tutorial.gameplay_gamemodes.step38_daily_choose_tap");
		}
	}

	/// <summary>
	/// The recommendation is refreshed first because each check reads gunRecommended. Only
	/// freelance missions on the underwater level use the underwater variant, which passes true to
	/// the popups.
	/// </summary>
	private void CheckMissionRequirements()
	{
		GetRecommendedDamage();
		switch (selectedMission.type)
		{
			case MissionModes.Mission:
			case MissionModes.DailyHunting:
				RecommendedGunCheckMission();
				break;
			case MissionModes.FreelancePrey:
			case MissionModes.FreelanceHunter:
				if (selectedMission.levelID == Constants.underwaterLevelID)
					RecommendedGunCheckUnderwater();
				else
					RecommendedGunCheckMission();
				break;
			case MissionModes.Boss:
				RecommendedGunCheckBoss();
				break;
		}
	}

	public GunRecommendData GetRecommendedDamage()
	{
		return gunRecommended = damageChecker.CheckGunRecommendedDamage(selectedMission);
	}

	/// <summary>
	/// Selected continues toward loading. Owned, Upgrade and Buy each show a boss popup with the
	/// recommended damage. ErrorInContent and any other status do nothing, and since the counter is
	/// already released, the player can tap play again.
	/// </summary>
	public void RecommendedGunCheckBoss()
	{
		switch (gunRecommended.status)
		{
			case RecommendDamageStatus.Selected:
				//play
				CheckEnergyAmount();
				break;
			case RecommendDamageStatus.Owned:
				missionPagePopups.ShowGunOwnedBossPopup(selectedMission.recommendedDamage);
				break;
			case RecommendDamageStatus.Upgrade:
				missionPagePopups.ShowGunUpgradeBossPopup(selectedMission.recommendedDamage);
				break;
			case RecommendDamageStatus.Buy:
				missionPagePopups.ShowGunBuyBossPopup(selectedMission.recommendedDamage);
				break;
			case RecommendDamageStatus.ErrorInContent:
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Same as the boss check but with mission popups and the flag false.
	/// RecommendedGunCheckUnderwater differs only by passing true.
	/// </summary>
	public void RecommendedGunCheckMission()
	{
		switch (gunRecommended.status)
		{
			case RecommendDamageStatus.Selected:
				//play
				CheckEnergyAmount();
				break;
			case RecommendDamageStatus.Owned:
				missionPagePopups.ShowGunOwnedMissionPopup(selectedMission.recommendedDamage, false);
				break;
			case RecommendDamageStatus.Upgrade:
				missionPagePopups.ShowGunUpgradeMissionPopup(selectedMission.recommendedDamage, false);
				break;
			case RecommendDamageStatus.Buy:
				missionPagePopups.ShowGunBuyMissionPopup(selectedMission.recommendedDamage, false);
				break;
			case RecommendDamageStatus.ErrorInContent:
				break;
			default:
				break;
		}
	}

	public void RecommendedGunCheckUnderwater()
	{
		switch (gunRecommended.status)
		{
			case RecommendDamageStatus.Selected:
				//play
				CheckEnergyAmount();
				break;
			case RecommendDamageStatus.Owned:
				missionPagePopups.ShowGunOwnedMissionPopup(selectedMission.recommendedDamage, true);
				break;
			case RecommendDamageStatus.Upgrade:
				missionPagePopups.ShowGunUpgradeMissionPopup(selectedMission.recommendedDamage, true);
				break;
			case RecommendDamageStatus.Buy:
				missionPagePopups.ShowGunBuyMissionPopup(selectedMission.recommendedDamage, true);
				break;
			case RecommendDamageStatus.ErrorInContent:
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Skips the gun recommendation entirely and goes to the energy check with isChallenge set.
	/// </summary>
	public void PlayAnyway()
	{
		isChallenge = true;
		CheckEnergyAmount();
	}

	/// <summary>
	/// The page switch waits until the popup close animation finishes. The back button is pointed
	/// at the map page. ChangeGun takes a zero-based index, so gunID 4 selects index 3.
	/// </summary>
	public void GoToGunSelectionPage()
	{
		gunSelectionController.gunSelectOverride = true; //because we opened gun selection from map page

		PopupHelper.ClosePopup();
		CoroutineManager.LaunchSafe( PopupHelper.CheckAnimCnt, () =>
			{
				mainMenuController.OpenGunPage();
				mainMenuController.backButtonAction = null;
				mainMenuController.backButtonAction = mainMenuController.OpenMapPage;
				gunSelectionController.ChangeGun(GameDataHolder.GetGun(gunRecommended.gunID).gunID - 1);
			}
		);
	}
	
	#region ItemHelpPopups

	public void GoToItemsPage()
	{
		PopupHelper.ClosePopup(true, "SlideOutBottomPopup");
		mainMenuController.OpenItemsPage();
	}
	/// <summary>
	/// While the help counter is zero or below, the item help popup is shown instead of loading.
	/// Otherwise any active blend fades out and the level loads.
	/// </summary>
	private void CheckItemHelpPopup()
	{
		if (PopupHelper.itemHelperPopupCnt <= 0)
		{
			missionPagePopups.ShowItemHelpPopup();
		}
		else
		{
			if (PersistentSingleton<PopupHelper>.Instance.blendActive)
			{
				PopupHelper.FadeOut();
			}
			LoadLevel();
		}
	}

	#endregion

	#region EnergyPopups

	/// <summary>
	/// Unlimited energy skips the cost check. With energy 3 and cost 5, 3 - 5 = -2, so the popup
	/// says 2 more are needed. Energy exactly equal to the cost proceeds.
	/// </summary>
	private void CheckEnergyAmount()
	{
		if (PlayerData.unlimitedEnergy)
		{
			CheckItemHelpPopup();
		}
		else if ((PlayerData.energy - selectedMission.energyCost) < 0)
		{
			missionPagePopups.ShowNotEnoughEnergyPopup(new StringData[3]{StringManager.GetData("popup_insufficient_energy"), StringManager.GetData("popup_wait_x_to_refill" , Constants.greenTextColorHash ,GunLockUpdater.FormatTime ( EnergyManager.timeLeft ) ), StringManager.GetData ( "popup_you_need", (selectedMission.energyCost - PlayerData.energy).ToString() )}, CheckEnergyCost) ;
		}
		else
		{
			CheckItemHelpPopup();
		}
	}

	/// <summary>
	/// Returns true when energy covers the cost: energy 5 with cost 5 gives 0 &gt;= 0, which is
	/// true.
	/// </summary>
	public bool CheckEnergyCost(StringIconLabel needLabel)
	{
		//	If this method gets called without any StringIconLabel (i.e. is null), we are within TryShowNotEnoughEnergyPopup()
		//	which only wants the boolean return. Therefore, we don't need that replacement call.
		if (needLabel != null)
		{
			needLabel.ReplaceIconTagInString ( StringManager.Get ( "popup_you_need", (selectedMission.energyCost - PlayerData.energy).ToString() ) ); //reasoning for this being here is we need to update the content during refresh as well
		}

		return ( (PlayerData.energy - selectedMission.energyCost) >= 0 );
	}

	/// <summary>
	/// Clears any PurchaseCompleted handler before opening the gold shop.
	/// </summary>
	public void GoToShop()
	{
		PopupHelper.ClosePopup();
		ShopController.PurchaseCompleted = null;
		mainMenuController.OpenShopGoldPage();
	}

	public void GoToEnergyShop() // Redundant, but needed for the StringManager
	{
		PopupHelper.ClosePopup();
		ShopController.PurchaseCompleted = null;
		mainMenuController.OpenShopEnergyPage();
	}

	#endregion

	/// <summary>
	/// Records the tier so that the next OnEnable reopens this map. With limited energy, the bar is
	/// first set to the energy fraction before spending (energy 8 of max 20 gives 0.4), then the
	/// energy is spent and the top bar refreshed.
	/// </summary>
	public void LoadLevel()
	{
		PlayerData.latestPlayedTier = selectedMap;

		if (!PlayerData.unlimitedEnergy)
		{
			if (topBarController != null)
			{
				topBarController.energyBar.actualValue = ((float)PlayerData.energy) / ((float)Global.maximumEnergy);
			}
			PlayerData.SpentEnergy(selectedMission.energyCost, selectedMission.mapGroupID, selectedMission.type);

			topBarController.QuickUpdateTopBar();
		}
		else
		{
			PlayerData.SpentEnergy(selectedMission.energyCost, selectedMission.mapGroupID, selectedMission.type);
		}
		// Starting a daily hunt advances its tutorial step if that step is current. The hunt is
		// then locked with reason 1 and an unlock time, which SetNotification later reads back.
		if (selectedMission.type == MissionModes.DailyHunting)
		{
			if (!TutorialManager.StepIsDone(TutorialStep.CompletedDailyHunt) && TutorialManager.step == TutorialStep.PlayDailyHuntMode)
			{
				TutorialManager.ChangeStep(TutorialStep.CompletedDailyHunt);
				TutorialManager.Save();
			}
			MissionPageStats.playDailyHunting();
			DailyHuntingMissionHelper.SetNewHuntWaiting(false);
			PlayerData.dailyHuntLocked = 1;
			// The unlock time is local now plus a configured whole number of hours, stored as a
			// culture-formatted string.
			PlayerData.dailyHuntUnlockDate = DateTime.Now.AddHours(MIVEFEN.ProjectModificators.ModificatorsManager.Instance.GetInt("DailyHuntFailDelay")).ToString();
			PlayerData.dailyHuntLockReason = 1;
		}

		if (selectedMission.IsUnderwater())
			Global.levelToLoad = "MapUnderwater";
		else
			Global.levelToLoad = Global.GetMapName(selectedMission.mapGroupID);	

		// Loader choice follows PlayerData.activeMode for bosses but the mission's own data for
		// underwater maps. The boss index is zero-based, selectedMission.mission - 1.
		if (PlayerData.activeMode == MissionModes.Boss)
			BossLoader.Load(new Vector3(0, -100f, 0), true, GetMapBossesIDs(selectedMap), selectedMission.mission - 1, PlayerData.selectedMissionGameData.GetLevelDescriptionData(GameMissionData.DescriptionOccurence.Loader), true, () => { }, () => { }, () => { }, () => { });
		else if (selectedMission.IsUnderwater())
			UnderwaterMissionLoader.Load(Vector3.zero, true, selectedMission.GetLevelDescriptionData(GameMissionData.DescriptionOccurence.Loader), true, () => { }, () => { }, () => { }, () => { });
		else
			MissionLoader.Load(Vector3.zero, true, selectedMission.GetLevelDescriptionData(GameMissionData.DescriptionOccurence.Loader), true, () => { }, () => { }, () => { }, () => { });
		// Prefs are saved before saveLock is raised.
		PersistentSingleton<PlayerPrefsController>.Instance.QuickSavePrefs();
		PlayerPrefsController.saveLock = true;

		Global.ActivePage = Global.MenuPages.Ingame;
	}

	/// <summary>
	/// Each map owns 6 consecutive boss ids, so map 2 reads bosses 7 to 12. The result holds their
	/// target enemy ids in that order.
	/// </summary>
	public static int[] GetMapBossesIDs(int mapNo)
	{
		int[] bossIDs = new int[6];

		for (int i = 0; i < 6; i++)
		{
			bossIDs[i] = GameDataHolder.bosses[((mapNo - 1) * 6) + i + 1].GetTargetEnemyID();
		}

		return bossIDs;
	}

	/// <summary>
	/// Ignored while an animation runs or on map 5. After stepping forward it grays next on
	/// reaching map 5, updates prev, completes the new-map tutorial on its first use, then
	/// recomputes statuses before animating.
	/// </summary>
	private void NextMap()
	{
		if (Global.animationCounter > 0)
		{
			return;
		}
		if (selectedMap < 5)
		{
			selectedMap++;
			SwrveEventsController.SendEvent("navigation.map" + selectedMap.ToString());
			if (selectedMap == 5 && !nextBtn.isGray)
			{
				nextBtn.isGray = true;
				nextBtn.SetGrayscale(true);
			}
			if (prevBtn.isGray)
			{
				prevBtn.SetGrayscale(false);
			}

			tierBundles.CheckStatus(selectedMap);
			if (!TutorialManager.IsAllDone() && TutorialManager.completedEvents.Contains(TutorialEvent.UnlockedNewMap) && !TutorialManager.completedEvents.Contains(TutorialEvent.CompletedNewMapTut))
			{
				var param = new Dictionary< string , string >();
				param.Add("actionsCounterSinceTriggered" , SwrveEventsController.actionsCounterSinceTriggered.ToString() );
				SwrveEventsController.SendEventOnce("tutorial.triggered.map2_unlocked.arrow_tap" , param );
				PageChangedHelper.Deregister ( "actionsCounterSinceTriggered" );
				TutorialManager.TutorialEventCompleted(TutorialEvent.CompletedNewMapTut);
				TutorialElementsHolder.Instance.HideCurrentElement();
				nextBtn.pulse.enabled = false;
				nextBtn.pulse.StopAnimation();
			}
			FindBoss();
			FindMission();
			UpdateMissionInfo();
			SetActiveMode();
			UpdateBars();
			Global.animationCounter++;
			// Passes zero-based old and new indexes: going from map 2 to map 3 passes 1 and 2.
			CoroutineManager.LaunchCoroutine( mapBGManager.FadeBeetweenNext(selectedMap - 2, selectedMap - 1, 0.0f));
			paginationHandler.MapChangeAnimation(StringManager.GetData("mapName_" + (selectedMap - 1) ) , "ChangeMapName" , selectedMap , "ChangePagination");

			PersistentSingleton<SoundManager>.Instance.PlayChangeMap();
			Global.DecreaseAnimationCounter(string.Empty);
		}
	}

	/// <summary>
	/// Mirror of NextMap. Going from map 3 to map 2 passes 2 and 1 to the fade, that is, old then
	/// new, zero-based.
	/// </summary>
	private void PreviousMap()
	{
		if (Global.animationCounter > 0)
		{
			return;
		}
		if (selectedMap > 1)
		{
			selectedMap--;
			SwrveEventsController.SendEvent("navigation.map" + selectedMap.ToString());
			if (selectedMap == 1 && !prevBtn.isGray)
			{
				prevBtn.isGray = true;
				prevBtn.SetGrayscale(true);
			}
			if (nextBtn.isGray)
			{
				nextBtn.SetGrayscale(false);
			}

			tierBundles.CheckStatus(selectedMap);
			FindBoss();
			FindMission();
			UpdateMissionInfo();
			SetActiveMode();
			UpdateBars();
			Global.animationCounter++;
			CoroutineManager.LaunchCoroutine( mapBGManager.FadeBeetweenPrev(selectedMap, selectedMap - 1, 0.0f));
			paginationHandler.MapChangeAnimation(StringManager.GetData("mapName_" + (selectedMap - 1) ) , "ChangeMapName" , selectedMap , "ChangePagination");

			PersistentSingleton<SoundManager>.Instance.PlayChangeMap();
			Global.DecreaseAnimationCounter(string.Empty);
		}
	}

	/// <summary>
	/// Map m covers levels (m - 1) * 30 + 1 to m * 30. The map is Available when a level is left
	/// and the last unlocked boss is past the previous map's 6. Map 2 needs selectedLevelID at most
	/// 60 and a boss id above 6. At 61 the map is Completed. A tutorial lock overrides all of
	/// these.
	/// </summary>
	private void FindMission()
	{
		selectedBossID = PlayerData.GetLastBossUnlocked();
		selectedLevelID = (30 * (selectedMap - 1)) + PlayerData.GetLastMissionsUnlocked(selectedMap - 1);
		if (missionStats.IsModeTutorialLocked(MissionModes.Mission))
		{
			missionStats.SetMissionModeStatus(MissionModeHandler.MissionModeStatus.TutorialInactive);
		}
		else
		{
			if (selectedLevelID <= (selectedMap * 30) && selectedBossID > (((selectedMap - 1) * 6)))
			{
				missionStats.SetMissionModeStatus(MissionModeHandler.MissionModeStatus.Available);
			}
			else if (selectedLevelID > (selectedMap * 30))
			{
				missionStats.SetMissionModeStatus(MissionModeHandler.MissionModeStatus.Completed);
			}
			else
			{
				missionStats.SetMissionModeStatus(MissionModeHandler.MissionModeStatus.Locked);
			}
		}
	}

	/// <summary>
	/// Map m covers bosses (m - 1) * 6 + 1 to m * 6. On map 2, boss id 6 or less is Locked, 13 or
	/// more is Completed and 7 to 12 is Available. A tutorial lock takes precedence.
	/// </summary>
	private void FindBoss()
	{
		selectedBossID = PlayerData.GetLastBossUnlocked();
		if (missionStats.IsModeTutorialLocked(MissionModes.Boss))
		{
			missionStats.SetBossModeStatus(MissionModeHandler.MissionModeStatus.TutorialInactive);
		}
		else
		{
			if (selectedBossID <= ((selectedMap - 1) * 6))
			{
				missionStats.SetBossModeStatus(MissionModeHandler.MissionModeStatus.Locked);
			}
			else if (selectedBossID > (selectedMap * 6))
			{
				missionStats.SetBossModeStatus(MissionModeHandler.MissionModeStatus.Completed);
			}
			else
			{
				missionStats.SetBossModeStatus(MissionModeHandler.MissionModeStatus.Available);
			}
		}
	}

	/// <summary>
	/// These daily hunt and tutorial methods only forward to the stats panel.
	/// </summary>
	public void UnlockDailyHunt()
	{
		missionStats.UnlockDailyHunt();
	}

	public void EndDailyHuntLock()
	{
		missionStats.EndDailyHunt();
	}

	public void LockDailyHunt()
	{
		missionStats.LockDailyHunt();
	}

	public void Set2ndMissionTutorial()
	{
		missionStats.Set2ndMissionTutorial();
	}
}
