using System;
using MIVEFEN.ProjectPluginParameters;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The map page: its mode locks from the player's progress, and the play chain (gun check, energy
// check, boost hint) to the mission's scene, loaded through the mission loader.
public class MissionStartTests : IDisposable
{
	readonly GameObject scene;
	readonly TutorialStep step = TutorialManager.step;
	readonly Global.MenuPages page;
	readonly int energy, gun, tier, latestTier, boostHints, boss, map2Missions;

	public MissionStartTests()
	{
		TestGame.Start();
		scene = new GameObject("TestScene");
		page = Global.ActivePage;
		energy = PlayerData.energy;
		gun = PlayerData.equippedGunID;
		tier = PlayerData.latestPlayedTier;
		latestTier = PlayerPrefsController.prefsContainer.latestTier;
		boostHints = PopupHelper.itemHelperPopupCnt;
		boss = PlayerPrefsController.prefsContainer.latestBossUnlockedID;
		map2Missions = PlayerPrefsController.prefsContainer.latestMissionsUnlocked[1];
		TutorialManager.step = TutorialStep.TutorialFinished;
		MapPageObjects.AddPopups();
	}

	public void Dispose()
	{
		if (BaseLoader.instance != null)
		{
			BaseLoader.instance.ResetEvents();
			UnityEngine.Object.DestroyImmediate(BaseLoader.instance.gameObject);
		}
		MenuScene.ClosePopups();
		PopupHelper.itemHelperPopupCnt = boostHints;
		UnityEngine.Object.DestroyImmediate(scene);
		PlayerPrefsController.saveLock = false;
		TutorialManager.step = step;
		Global.ActivePage = page;
		Global.animationCounter = 0;
		PlayerData.energy = energy;
		PlayerData.equippedGunID = gun;
		PlayerData.latestPlayedTier = tier;
		PlayerPrefsController.prefsContainer.latestBossUnlockedID = boss;
		PlayerPrefsController.prefsContainer.latestMissionsUnlocked[1] = map2Missions;
		PlayerPrefsController.prefsContainer.latestTier = latestTier;
	}

	MissionSelectionController OpenMap(int map, MissionModes mode)
	{
		return MapPageObjects.OpenMap(scene.transform, map, mode);
	}

	static PopupGenericController ActivePopup()
	{
		return PopupHelper.Instance.activePopupController as PopupGenericController;
	}

	// Map 2's missions wait for map 1's six bosses: the mode shows locked, refuses the tap and
	// Play starts nothing.
	[Fact]
	public void LockedMissionWontStart()
	{
		PlayerData.energy = 10;
		MissionSelectionController map = OpenMap(2, MissionModes.Mission);
		Assert.Equal(MissionModeHandler.MissionModeStatus.Locked, map.missionStats.missionHandler.missionStatus);

		map.missionStats.missionHandler.OnClick(Vector2.zero);
		map.PlayLevel();
		EngineHost.Run(10);

		Assert.False(map.missionStats.missionHandler.selected);
		Assert.Equal(10, PlayerData.energy);
		Assert.Null(BaseLoader.instance);
	}

	// Each mode of map 1 selects its own mission: the next boss, a random prey or hunter hunt of
	// the map's own rows, today's daily hunt; the page hands it to the player data to play.
	[Fact]
	public void EachModeSelectsItsOwnMissionOfTheMap()
	{
		PlayerData.dailyHuntLocked = 0;
		MissionSelectionController map = OpenMap(1, MissionModes.Mission);
		MissionPageStats stats = map.missionStats;

		stats.bossHandler.OnClick(Vector2.zero);
		Assert.Equal(MissionModes.Boss, map.selectedMission.type);
		Assert.Equal(PlayerData.GetLastBossUnlocked(), map.selectedMission.id);
		stats.freelancePreyHandler.OnClick(Vector2.zero);
		Assert.Equal(MissionModes.FreelancePrey, map.selectedMission.type);
		Assert.InRange(map.selectedMission.id, 1, 18);
		stats.freelanceHunterHandler.OnClick(Vector2.zero);
		Assert.Equal(MissionModes.FreelanceHunter, map.selectedMission.type);
		Assert.InRange(map.selectedMission.id, 1, 21);
		stats.dailyMissionHandler.OnClick(Vector2.zero);
		Assert.Equal(MissionModes.DailyHunting, map.selectedMission.type);
		Assert.Equal(PlayerData.GetCurrentDailyHuntingMission(), map.selectedMission.id);
		Assert.Same(map.selectedMission, PlayerData.selectedMissionGameData);
		Assert.Equal(MissionModes.DailyHunting, PlayerData.activeMode);
	}

	// The starting gun is below mission 1's recommended damage: the gun popup offers to play
	// anyway; then the boost hint, and its close starts the mission: energy spent, the loader
	// shown, and the map's scene loaded after the blank one.
	[Fact]
	public void UnlockedMissionSpendsItsEnergyAndLoadsItsMapThroughTheLoader()
	{
		Resources.AddAsset(MissionLoader.prefabName, MissionLoaderPrefab());
		PlayerData.energy = 10;
		PlayerData.equippedGunID = 1;
		PopupHelper.itemHelperPopupCnt = 0;
		MissionSelectionController map = OpenMap(1, MissionModes.Mission);
		Assert.Equal(1, map.selectedMission.id);

		map.PlayLevel();
		EngineHost.Run(5);
		Assert.Equal(StringManager.Get("popup_warning_challenge"), ActivePopup().labels[0].display.text);
		ActivePopup().DoAction1();
		Assert.Equal(StringManager.Get("other_game_easier_boots"), ActivePopup().labels[0].display.text);
		Assert.Equal(10, PlayerData.energy);

		ActivePopup().ClosePopup();
		Assert.Equal(9, PlayerData.energy);
		Assert.Equal("Map1Harbor", Global.levelToLoad);
		MissionLoader loader = Assert.IsType<MissionLoader>(BaseLoader.instance);

		EngineHost.Run(10);
		loader.SendMessage("OnClosed"); // the event at the end of the loader's close clip
		EngineHost.Run(2);
		Assert.Equal("Blank", SceneManager.GetActiveScene().name);
		new GameObject("LoadNextMap").AddComponent<LoadNextMap>(); // the blank scene's object
		EngineHost.Run(3);
		Assert.Equal("Map1Harbor", SceneManager.GetActiveScene().name);
	}

	// With too little energy the chain stops at the not-enough-energy popup, which closes itself
	// once the energy covers the mission; its video pays the energy that its sign promises (2 on
	// tier 4).
	[Fact]
	public void TooLittleEnergyOpensTheNotEnoughEnergyPopup()
	{
		PlayerData.energy = 0;
		PlayerData.equippedGunID = 15;
		MissionSelectionController map = OpenMap(1, MissionModes.Mission);

		map.PlayLevel();
		EngineHost.Run(5);
		Assert.Equal(StringManager.Get("popup_insufficient_energy"), ActivePopup().labels[0].display.text);
		Assert.Null(BaseLoader.instance);

		EngineHost.Run(150);
		PlayerData.energy = 1;
		Assert.Null(ActivePopup());

		PlayerData.energy = 0;
		PlayerPrefsController.prefsContainer.latestTier = 4;
		MoPub.FillRewardedVideo(ParameterManager.Instance.Get("ads_mopub_fs_video"));
		map.PlayLevel();
		EngineHost.Run(150);
		map.topBarController.gameObject.SetActive(true); // shown with the page, as the menu shows it
		MenuScene.Tap(ActivePopup().buttons[0].button.script);
		EngineHost.Run(30);
		Assert.Equal(2, PlayerData.energy);
	}

	// The page's arrows page on from map 1 to map 2: its name and page mark, its missions locked
	// until map 1's six bosses are beaten; back shows map 1, and on again with the bosses beaten
	// map 2's missions are open.
	[Fact]
	public void PagingShowsTheNextMapWithItsLockAndBack()
	{
		PrefsContainer prefs = PlayerPrefsController.prefsContainer;
		prefs.latestBossUnlockedID = 6;
		prefs.latestMissionsUnlocked[1] = 0;
		MissionSelectionController map = OpenMap(1, MissionModes.Mission);
		MapPaginationHandler pages = map.paginationHandler;
		pages.paginationBlocks = new GameObject[5];
		pages.fadeText.textMesh = pages.fadeText.gameObject.AddComponent<TextMesh>(); // the name's fade reads its own object's
		pages.fadeText._renderer = pages.fadeText.gameObject.AddComponent<MeshRenderer>();
		map.mapBGManager = MapPageObjects.Add<MapBG>(map.transform);
		map.mapBGManager.missionSelectionController = map;
		map.mapBGManager.maps = new AnimationHelper[5];
		map.mapBGManager.mapsSprites = new SpriteRenderer[5];
		for (int i = 0; i < 5; i++)
		{
			pages.paginationBlocks[i] = new GameObject("Page" + i);
			pages.paginationBlocks[i].transform.SetParent(pages.transform, false);
			pages.paginationBlocks[i].SetActive(i == 0); // as the page's opening left them
			map.mapBGManager.maps[i] = MapPageObjects.Add<AnimationHelper>(map.mapBGManager.transform);
			map.mapBGManager.mapsSprites[i] = map.mapBGManager.maps[i].gameObject.AddComponent<SpriteRenderer>();
		}
		map.nextBtn.control = map.prevBtn.control = map;
		map.nextBtn.methodToCall = "NextMap";
		map.prevBtn.methodToCall = "PreviousMap";

		Page(map.nextBtn, 2, "mapName_1");
		Assert.Equal(MissionModeHandler.MissionModeStatus.Locked, map.missionStats.missionHandler.missionStatus);
		Page(map.prevBtn, 1, "mapName_0");
		prefs.latestBossUnlockedID = 7; // boss 6 beaten opens map 2's first mission (PlayerData.latestTier)
		prefs.latestMissionsUnlocked[1] = 1;
		Page(map.nextBtn, 2, "mapName_1");
		Assert.Equal(MissionModeHandler.MissionModeStatus.Available, map.missionStats.missionHandler.missionStatus);
		Assert.Equal(31, map.selectedMission.id);
	}

	// A tap on a page arrow once its 0.6 s between taps is past, and the frames until the map's
	// fades are over.
	static void Page(PaginationButton button, int mapNo, string name)
	{
		MissionSelectionController map = MissionSelectionController.instance;
		EngineHost.Run(20);
		MenuScene.Tap(button);
		EngineHost.Run(20);
		Assert.Equal(mapNo, map.selectedMap);
		Assert.Equal(StringManager.Get(name), map.paginationHandler.mapNameLabel.display.text);
		for (int i = 0; i < 5; i++) Assert.Equal(i == mapNo - 1, map.paginationHandler.paginationBlocks[i].activeSelf);
	}

	internal static GameObject MissionLoaderPrefab()
	{
		GameObject prefab = GameObject.CreatePrefab(MissionLoader.prefabName);
		MapPageObjects.Fill(prefab.AddComponent<MissionLoader>(), 0);
		return prefab;
	}
}
