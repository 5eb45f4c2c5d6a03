/*
 * Boots a mission scene and runs its restarts. Awake readies data when the scene starts without an
 * earlier loader. It then sets the static instance, initialises every scene component and takes
 * the selected mission from PlayerData. The Start coroutine loads the enemy spawner, the gun and
 * the enemy bundles, spawns the player, sets up the spawners and kill conditions, and enters
 * pregame or the tutorial. It raises OnEnd once at the end. The static helpers read
 * instance.thisMission, so they need Awake to have run. SwitchToPreGame and SwitchToPreGameRestart
 * rebuild the same state for another run.
 */
using System.Collections;
using System.Collections.Generic;
using MIVEFEN.AssetBundles;
using MIVEFEN.Profiling;
using MIVEFEN.ProjectModificators;
using MIVEFEN.StandardTutorial;
using UnityEngine;
using UnityEngine.Profiling;

public class MissionInitializer : MonoBehaviour
{
	/// <summary>
	/// Signature of OnEnd: the target enemy's prefab and the target enemy ID.
	/// </summary>
	public delegate void GameObjectDelegate(GameObject prefab, int index);

	public SceneShaders sceneShaders;
	public FPSController fpsController;
	public GameMissionData thisMission;
	public GameController inGameController;
	
	public GUIController guiController;
	public LUTSystem.SceneLUT sceneLUT;
	public GunController gunController;
	public InfraVisionHelper infraVisionHelper;
	public MissionProgressController progressController;
	public PlayerMoveController playerMoveController;
	public PlayerSpawnHelper playerSpawner;
	public SpawnController enemySpawner;
	public ZoomKnob zoomKnob;
	public CameraHolder cameraHolder;
	public GameMissionData defaultMission;
	public GameGUI gameGUI;
	public FPSInputController fpsInputController;
	public Bonuses bonuses;
	public QTEManager qteManager;
	public SpawnHolder spawnHolder;
	public EnemyDetect enemyDetect;
	public MissionEnemyBundles missionEnemyBundles;
	public TutorialPositionersHolder tutorialPositioner;
	
	[Header("DEBUG")]
	public int mapNo;

	/// <summary>
	/// Used only in the debug branch of Awake to build PlayerData.equippedGunID as (startGun - 1) *
	/// Constants.gunUpgradeCount + upgradeLvl. If gunUpgradeCount were 15, gun 2 at level 3 would
	/// give 18.
	/// </summary>
	[Range(1, 14)]
	public int startGun = 1;
	[Range(1, 15)]
	public int upgradeLvl = 1;

	public int defaultMissionNo = 1;

	public TutorialStep tutStep;
	public bool testTutorial;
	public bool tutorialRecharger;
	public bool tutorialQTE;
	public bool tutorialBoosts;
	public bool tutorialInfra;

	public MissionModes modeToRun;
	
	public bool forceEnemy;
	public int forcedEnemyID;

	/// <summary>
	/// Assigned in Awake. Until then the static accessors below dereference null.
	/// </summary>
	public static MissionInitializer instance = null;
	/// <summary>
	/// Raised once at the end of Start and then cleared, so each subscriber is called at most once.
	/// </summary>
	public static event GameObjectDelegate OnEnd;

	public static bool isUnderwater { get { return instance.thisMission.IsUnderwater(); } }

	public static MissionModes MissionType { get { return instance.thisMission.type; } }

	public static bool IsMode(MissionModes mode) { return instance.thisMission.type == mode; }
	public static StringData GetMissionObjectiveData() { return instance.thisMission.GetLevelDescriptionData(GameMissionData.DescriptionOccurence.Ingame); }

	internal HitBoxType GetBossMissionHitType()
	{
        return thisMission.killType;
	}

	internal bool IsBossMission()
	{
		return thisMission.type == MissionModes.Boss;
	}

	internal bool IsFreelance()
	{
        return (thisMission.type == MissionModes.FreelancePrey || thisMission.type == MissionModes.FreelanceHunter || thisMission.isFreelanceMechanic);
	}

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, this is true for FreelanceHunter missions, or for
    /// DailyHunting missions whose target enemy has type Hunter.
    /// </summary>
    internal bool IsFreelanceHunter()
    {
        return (thisMission.type == MissionModes.FreelanceHunter || thisMission.type == MissionModes.DailyHunting && GameDataHolder.enemies[thisMission.targetEnemy.enemyID].type == TypesOfEnemies.Hunter);
    }

    /// <summary>
    /// True for plain Mission types and for DailyHunting missions whose targetEnemySpawnID is below
    /// 3.
    /// </summary>
    internal bool IsMission()
	{
        return (instance.thisMission.type == MissionModes.Mission || (thisMission.type == MissionModes.DailyHunting && thisMission.targetEnemySpawnID < 3));
	}

    private void Awake()
	{
		// Falls back to any SceneLUT in the scene when none is assigned in the inspector.
		if (sceneLUT == null)
		{
			sceneLUT = GameObject.FindObjectOfType<LUTSystem.SceneLUT>();
		}

		PersistentSingleton<SoundManager>.Instance.Init();
		// Runs only when GameDataHolder is not initialised. It loads local prefs, marks the
		// tutorial as finished, initialises the data and builds a mission from the inspector's
		// debug fields.
		if (!GameDataHolder.initialized)
		{
			MainLoader.debugStart = true;
			PersistentSingleton<PlayerPrefsController>.Instance.Init();
			PersistentSingleton<PlayerPrefsController>.Instance.LoadPrefsLocal(true);
			
			TutorialManager.step = TutorialStep.TutorialFinished;

			GameDataHolder.Init();

			// defaultMissionNo indexes the list that matches modeToRun, while None uses the
			// inspector's defaultMission. Modes not listed leave the selected mission unchanged.
			switch (modeToRun)
			{
				case MissionModes.Mission:
					PlayerData.selectedMissionGameData = new GameMissionData(GameDataHolder.missions[defaultMissionNo], MissionModes.Mission);
					break;
				case MissionModes.Boss:
					PlayerData.selectedMissionGameData = new GameMissionData(GameDataHolder.bosses[defaultMissionNo], MissionModes.Boss);
					break;
				case MissionModes.FreelancePrey:
					PlayerData.selectedMissionGameData = new GameMissionData(GameDataHolder.freelancePreyMissions[defaultMissionNo], MissionModes.FreelancePrey);
					break;
				case MissionModes.FreelanceHunter:
					PlayerData.selectedMissionGameData = new GameMissionData(GameDataHolder.freelanceHunterMissions[defaultMissionNo], MissionModes.FreelanceHunter);
					break;
                case MissionModes.DailyHunting:
                    PlayerData.selectedMissionGameData = new GameMissionData(GameDataHolder.dailyHuntingMissions[defaultMissionNo], MissionModes.DailyHunting);
                    break;
				case MissionModes.None:
					PlayerData.selectedMissionGameData = defaultMission;
					break;
			}

			PlayerData.equippedGunID = (startGun - 1) * Constants.gunUpgradeCount + upgradeLvl;

			// Replaces the mission with a tutorial mission for None, FreelanceHunter or
			// FreelancePrey. For None, debugStart is cleared so Start does not start the game. It
			// then sets the tutorial step and the QTE and infravision steps, and forces a save.
			if (testTutorial)
			{
				MainLoader.debugStart = true; //disable showcase

				if (this.modeToRun == MissionModes.None)
				{
					PlayerData.selectedMissionGameData = new GameMissionData(GameDataHolder.tutorialMissions["basic"], MissionModes.Mission);
					MainLoader.debugStart = false; //enable showcase, because it will be handled by Start method
				}
				else if (this.modeToRun == MissionModes.FreelanceHunter)
				{
					PlayerData.selectedMissionGameData = new GameMissionData(GameDataHolder.tutorialMissions["predator"], MissionModes.FreelanceHunter);
				}
				else if (this.modeToRun == MissionModes.FreelancePrey)
				{
					PlayerData.selectedMissionGameData = new GameMissionData(GameDataHolder.tutorialMissions["prey"], MissionModes.FreelancePrey);
				}

				TutorialManager.ChangeStep(this.tutStep);
				TutorialManager.completedEvents.Clear();

				if (!tutorialBoosts)
				{
					TutorialManager.ChangeQTEStep(QTETutStep.NotTrigerred);
					TutorialManager.ChangeInfravisionStep(InfravisionTutStep.NotTrigerred);
				}
				else
				{
					TutorialManager.TutorialEventCompleted(TutorialEvent.InfraTutorialComplete);
					TutorialManager.ChangeQTEStep(QTETutStep.QTETutorialComplete);
					TutorialManager.ChangeInfravisionStep(InfravisionTutStep.InfravisionTutorialComplete);
				}

				PlayerPrefsController.forceSave = true;
				TutorialManager.Save();
			}

			FlowManager.Create();
			
			Global.Init();
			ShopController.Init();
			MultiPadController.Instance.Init();
			Global.ActivePage = Global.MenuPages.Ingame;
			GameController.inGameControlActive = true;

			// Points the selected mission at the forced enemy with any hit type allowed and at
			// most one target in the mission.
			if (forceEnemy)
			{
				PlayerData.selectedMissionGameData.targetEnemy.enemyID = forcedEnemyID;
				PlayerData.selectedMissionGameData.killType = HitBoxType.Any;
				PlayerData.selectedMissionGameData.targetEnemy.maximumInMission = 1;
			}
		}

		// instance is set before the component Init calls. thisMission is only assigned
		// afterwards, so during those calls instance.thisMission still holds its serialized value.
		instance = this;
		
		sceneShaders.Init();
		playerMoveController.Init();
		tutorialPositioner.Init();
		qteManager.Init(sceneLUT);
		bonuses.Init();
		gameGUI.Init();
		fpsController.Init();
		fpsInputController.LoadInputAxis();
		cameraHolder.Init();
		sceneLUT.Init();
		enemyDetect.Init();
		guiController.Init();
		inGameController.Init();
		infraVisionHelper.Init();
		
		Shader.WarmupAllShaders();
		
		// HitBoxes.Init runs after thisMission is set.
		thisMission = PlayerData.selectedMissionGameData;
		HitBoxes.Init();

		// Each scene load counts as one mission play. Tutorial elements are set up only while some
		// tutorial is unfinished.
		SwrveUserAttributesManager.totalMissionPlays++;
		if (!TutorialManager.IsAllDone())
		{
			TutorialElementsHolder.Instance.InitIngame();
		}
	}

	/// <summary>
	/// Returns the Coroutine so that Start can wait on it. The coroutine loads the equipped gun
	/// with the zoom knob and then hides the game cameras.
	/// </summary>
	public Coroutine InitGun()
	{
		return StartCoroutine(InitGunC());
	}
	IEnumerator InitGunC()
	{
		yield return StartCoroutine(gunController.LoadGun(PlayerData.equippedGunID, zoomKnob));
		CameraHolder.HideGameCameras();
	}

	/// <summary>
	/// Order matters: the gun must be loaded before LateInit and before the infravision timer reads
	/// CurrentGun. Enemy bundles must be loaded before OnEnd asks for the target prefab.
	/// </summary>
	IEnumerator Start()
	{
		ResetHandler.ResetAll();

		// An existing SpawnController is reused. Otherwise the spawner is loaded from a bundle by
		// levelID: level 4 uses bundle "enemyspawns/spawn4" and asset "MyEnemySpawners_map4". A
		// null asset ends Start here, which skips gun loading, spawning and OnEnd.
		if (SpawnController.instance == null)
		{
			string assetBundleName = "enemyspawns/spawn" + thisMission.levelID;
			yield return AssetBundleManager.LoadAssetBundle(assetBundleName);

			CoroutineWithData coro = new CoroutineWithData(CoroutineManager.Instance, AssetBundleManager.GetAssetFromBundle(assetBundleName, "MyEnemySpawners_map" + thisMission.levelID, delegate
				{ 
				}, delegate
				{
				},
				true));

			yield return coro.coroutine;
			if (coro.result != null)
			{
				GameObject goPrefab = coro.result as GameObject;
				GameObject go = Instantiate(goPrefab);
				enemySpawner = go.GetComponent<SpawnController>();
				enemySpawner.Init();
			}
			else
			{
				yield break;
			}
		}
		else
		{
			enemySpawner = SpawnController.instance;
		}

		yield return InitGun();
		gameGUI.LateInit();

		yield return StartCoroutine(missionEnemyBundles.LoadMissionEnemyBundles(thisMission));

		InfraVisionHelper.SetInfravisionTimer(gunController.CurrentGun.gun.infraVisionTime);
		GameStatusHolder.loseReason = GameStatusHolder.LoseReason.NotDefined;
		playerSpawner.SpawnPlayer(thisMission.playerSpawnID);
		enemySpawner.PrepareMissionSpawners(thisMission);
        progressController.InitializeMissionConditions(
            thisMission.GetTargetEnemyID(),
            thisMission.targetsToKill,
            thisMission.killType,
            thisMission.timeForKill,
            thisMission.GetTargetEnemyQuantity());

		// Until the ShootAndKill tutorial step is done, the tutorial game starts in place of the
		// pregame page.
		if (TutorialManager.StepIsDone(TutorialStep.ShootAndKill))
		{
			inGameController.PreGamePage();
		}
		else
		{
			TutorialElementsHolder.Instance.Activate();
			inGameController.StartTutorialGame();
		}

		yield return StartCoroutine(gameGUI.PreRender());

		// In a debug start the game begins at once with the showcase disabled.
		if (MainLoader.debugStart)
		{
			inGameController.StartGame();
			GameController.inGameControlActive = true;
			SpawnController.instance.DisableShowcase();
		}

		if (OnEnd != null)
		{
			OnEnd(missionEnemyBundles.GetEnemy(thisMission.GetTargetPrefabID()), thisMission.GetTargetEnemyID());
			OnEnd = null;
		}
	}

	public void DebugFreelanceStart()
	{
		if (IsFreelance())
		{
		}
	}

	void ClosePopup()
	{
	}
	private void PlayLevel()
	{
	}
	private void WatchMovieAndPlay()
	{
	}
	private void SocialActionAndPlay()
	{
	}

	/// <summary>
	/// Resets the run, respawns the player, reinitialises the game controller, spawners and kill
	/// conditions, then opens BaseLoader after StoneLoader finishes. It relies on enemySpawner
	/// having been set by Start.
	/// </summary>
	public void SwitchToPreGame()
	{
		ResetHandler.ResetAll();
		InfraVisionHelper.ResetInfravision();
		GameStatusHolder.loseReason = GameStatusHolder.LoseReason.NotDefined;
		playerSpawner.SpawnPlayer(thisMission.playerSpawnID);
		inGameController.Init();
		SpawnEnemies();
        progressController.InitializeMissionConditions(
            thisMission.GetTargetEnemyID(),
            thisMission.targetsToKill,
            thisMission.killType,
            thisMission.timeForKill,
            thisMission.GetTargetEnemyQuantity());
		
		if (TutorialManager.StepIsDone(TutorialStep.ShootAndKill))
		{
			inGameController.PreGamePage();
		}

		StoneLoader.Load(Vector3.zero, false, new System.Action(() => { BaseLoader.instance.Open(); }), null);
	}

	/// <summary>
	/// Same as SwitchToPreGame, except that it counts a new mission play and does not reinitialise
	/// the kill conditions or run StoneLoader.
	/// </summary>
	public void SwitchToPreGameRestart()
	{
		ResetHandler.ResetAll();
		InfraVisionHelper.ResetInfravision();
		GameStatusHolder.loseReason = GameStatusHolder.LoseReason.NotDefined;
		playerSpawner.SpawnPlayer(thisMission.playerSpawnID);

		inGameController.Init();
		SpawnEnemies();

		SwrveUserAttributesManager.totalMissionPlays++;
		if (TutorialManager.StepIsDone(TutorialStep.ShootAndKill))
		{
			inGameController.PreGamePage();
		}
	}

	/// <summary>
	/// Uses enemySpawner, which is set only in Start, so it needs Start to have reached that point.
	/// </summary>
	public void SpawnEnemies()
	{
		enemySpawner.PrepareMissionSpawners(thisMission);
	}
}
