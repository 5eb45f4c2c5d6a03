using System;
using System.Collections.Generic;
using System.Reflection;
using MIVEFEN.AssetBundles;
using MIVEFEN.MoPubLib;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The game scene's controllers as the scene holds them: each object is built inactive, the
// references the scene would have set are filled with objects carrying the component they name,
// then it is switched on, so Awake and OnEnable see a wired object as in the editor.
public static class GameScene
{
	public static readonly List<GameObject> built = new List<GameObject>();

	public static T Build<T>(bool active = true, Action<T> setup = null) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		built.Add(go);
		T c = go.AddComponent<T>();
		Wire(c, 3);
		if (setup != null) setup(c);
		go.SetActive(active);
		return c;
	}

	// The mission the scene was loaded for; its initializer's start is not run.
	public static MissionInitializer Mission(BasicMission row, MissionModes mode)
	{
		MissionInitializer init = Build<MissionInitializer>(false);
		init.thisMission = new GameMissionData(row, mode);
		MissionInitializer.instance = init;
		return init;
	}

	// Fills the null references of a component with new children holding the component the field
	// names, as the scene's references would point at objects of its own.
	public static void Wire(Component c, int depth)
	{
		for (Type type = c.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
		foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
		{
			if (f.IsInitOnly || f.GetValue(c) as Object != null) continue;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
			Type t = f.FieldType;
			if (f.GetValue(c) == null && (t.IsArray || (t.IsSerializable && t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)))
			{
				// The editor keeps serialized arrays and classes as empty ones, never null.
				f.SetValue(c, t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t));
				continue;
			}
			if (t == typeof(GameObject) || t == typeof(Transform))
			{
				GameObject child = Child(c, f.Name);
				f.SetValue(c, t == typeof(Transform) ? (object)child.transform : child);
			}
			else if (Live(t) != null)
			{
				f.SetValue(c, Live(t));
			}
			else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !typeof(MonoBehaviour).IsAssignableFrom(t))
			{
				// An engine component sits on the object of the script that uses it.
				Component e = c.GetComponent(t) ?? c.gameObject.AddComponent(t);
				Renderer r = e as Renderer;
				if (r != null && r.sharedMaterial == null) r.sharedMaterial = new Material((Shader)null);
				f.SetValue(c, e);
			}
			else if (typeof(Component).IsAssignableFrom(t) && Above(c, t) != null)
			{
				// A part's reference to the controller that holds it points at that controller.
				f.SetValue(c, Above(c, t));
			}
			else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && depth > 0)
			{
				GameObject child = Child(c, f.Name);
				Component sub = child.AddComponent(t);
				f.SetValue(c, sub);
				Wire(sub, depth - 1);
			}
		}
	}

	// A scene controller that the game reaches through its static instance is the one object of
	// its kind, so references to its type point at it.
	static Object Live(Type t)
	{
		FieldInfo f = t.GetField("instance", BindingFlags.Public | BindingFlags.Static) ?? t.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
		Object live = f != null && f.FieldType == t ? f.GetValue(null) as Object : null;
		return live != null ? live : null;
	}

	static Component Above(Component c, Type t)
	{
		for (Transform p = c.transform.parent; p != null; p = p.parent)
		{
			if (p.GetComponent(t) != null) return p.GetComponent(t);
		}
		return null;
	}

	static GameObject Child(Component parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	// The persistent managers' prefabs are not in the source: their references are filled once.
	public static void WirePersistent()
	{
		// The popup helper's own objects first, so they stay on their children; what it shows at
		// run time (the active popup) is no reference of the prefab's.
		MenuScene.Popups();
		PopupHelper popups = PersistentSingleton<PopupHelper>.Instance;
		bool idle = popups.activeAnimationHelper == null, none = popups.activePopup == null;
		Wire(popups, 1);
		if (idle) popups.activeAnimationHelper = null;
		if (none) popups.activePopup = null;
		Wire(PersistentSingleton<SoundManager>.Instance, 1);
		if (Resources.Load(StoneLoader.prefabName) == null)
		{
			GameObject prefab = GameObject.CreatePrefab(StoneLoader.prefabName);
			prefab.AddComponent<StoneLoader>().loaderAnimation = prefab.AddComponent<Animation>();
			Resources.AddAsset(StoneLoader.prefabName, prefab);
		}
		// The item icons' map: each item's icon on the first sheet, under its own id.
		SpriteManager sprites = PersistentSingleton<SpriteManager>.Instance;
		if (sprites.itemHashMap == null || sprites.itemHashMap.Length == 0)
		{
			sprites.itemHashMap = new SpriteManager.IDMap[100];
			for (int i = 0; i < 100; i++) sprites.itemHashMap[i] = new SpriteManager.IDMap { spriteNo = 1, id = i };
		}
		foreach (string name in new[] { "ShotParticle", "ShotParticleZoom" })
		{
			if (Resources.Load(name) != null) continue;
			GameObject prefab = GameObject.CreatePrefab(name);
			prefab.AddComponent<ParticleSystem>();
			Resources.AddAsset(name, prefab);
		}
	}

	// The loader's close and open animations end in these events.
	public static void LoaderClosed()
	{
		BaseLoader.instance.SendMessage("OnClosed");
	}

	public static void LoaderOpened()
	{
		BaseLoader.instance.SendMessage("OnOpened");
	}

	public static void DestroyAll()
	{
		foreach (GameObject go in built) Object.Destroy(go);
		if (BaseLoader.instance != null) Object.Destroy(BaseLoader.instance.gameObject);
		built.Clear();
		EngineHost.Run(1);
	}
}

public class MissionEndTests : IDisposable
{
	readonly int energy, xp, rank;

	public MissionEndTests()
	{
		TestGame.Start();
		GameScene.WirePersistent();
		energy = PlayerData.energy;
		xp = PlayerData.xp;
		rank = PlayerData.rank;
	}

	public void Dispose()
	{
		MenuScene.ClosePopups();
		GameScene.DestroyAll();
		PlayerData.energy = energy;
		PlayerData.xp = xp;
		PlayerData.rank = rank;
		GameStatusHolder.gameStatus = GameStatus.Menu;
		Global.inputEnabled = true;
	}

	static GameController Game(Mission row)
	{
		GameScene.Mission(row, MissionModes.Mission);
		GameController game = GameScene.Build<GameController>(true, g => g.missionTimer.gameObject.SetActive(false));
		GameController.instance = game;
		return game;
	}

	// The scene's singletons that the mission's end reaches, each registered as its Init would.
	public static GameController Scene(BasicMission row, MissionModes mode = MissionModes.Mission)
	{
		GameScene.Mission(row, mode);
		// The menu the mission was started from stays its instance.
		MainMenuController.instance = GameScene.Build<MainMenuController>(false);
		MissionProgressController progress = GameScene.Build<MissionProgressController>();
		progress.InitializeMissionConditions(row.targetEnemy.enemyID, 1, HitBoxType.Any, 0, 1);
		// The HUD's buttons in their order in the scene.
		GameGUI.instance = GameScene.Build<GameGUI>(true, gui =>
		{
			gui.elements = new GUIElement[12];
			for (int i = 0; i < gui.elements.Length; i++) gui.elements[i] = GameScene.Build<GUIElementBtn>();
		});
		FPSController.instance = GameScene.Build<FPSController>();
		CameraHolder.instance = GameScene.Build<CameraHolder>();
		SpawnController.instance = GameScene.Build<SpawnController>();
		Bonuses.instance = GameScene.Build<Bonuses>();
		InfraVisionHelper.instance = GameScene.Build<InfraVisionHelper>();
		GameScene.Build<SpriteOneManager>().usableItems = new Sprite[100];
		GameScene.Build<SpriteFourManager>().usableItems = new Sprite[100];
		ItemBar.instance = GameScene.Build<ItemBar>();
		ItemBar.instance.itemBarAnimationHelper.anim.AddClip(new AnimationClip { name = "SlideOutBarTop" }, "SlideOutBarTop");
		GUIController.instance = GameScene.Build<GUIController>();
		GameScene.Build<CurtainResize>(true, c =>
		{
			c.gameObject.AddComponent<SpriteRenderer>();
			c.gameObject.AddComponent<MeshRenderer>();
			c.TimerMesh.AddComponent<MeshRenderer>();
			c.PauseO.AddComponent<BoxCollider2D>();
		});
		// The mission's timer is off until a timed mission's game starts it.
		GameController game = GameScene.Build<GameController>(true, g => g.missionTimer.gameObject.SetActive(false));
		GameController.instance = game;
		QTEManager.instance = game.qteManager;
		// The rifle as GunController hands it its knob; its effects' sounds and particles are the
		// rifle's own set-up, past what the mission's end reads.
		try { GameScene.Build<Weapon>().Init(GameScene.Build<ZoomKnob>(), GameScene.Build<GunController>(), FPSController.instance); }
		catch (NullReferenceException) { }
		game.postGameController.animHelper.anim.AddClip(new AnimationClip { name = "PostGameAnim" }, "PostGameAnim");
		game.postGameController.Init();
		return game;
	}

	// A kill of the row's target wins: the stone loader closes and opens on the post-game, whose
	// counting animation is skipped.
	static void WinToThePostGame(GameController game, Mission row)
	{
		MissionProgressController.instance.UpdateMissionProgress(row.targetEnemy.enemyID, HitBoxType.BodyShot, 1);
		EngineHost.Run(70);
		GameScene.LoaderClosed();
		// The post-game hero's gun bundle, once the hero gets that far, is fetched on a thread of
		// its own: the frames leave it some time.
		AssetBundleInfo gunBundle = AssetBundleManager.GetBundleInfo("guns/gun" + GameDataHolder.GetGun(PlayerData.equippedGunID).gunID + "asset");
		for (int i = 0; i < 3000 && gunBundle != null && gunBundle.isBeingDownloaded; i++)
		{
			EngineHost.Step();
			System.Threading.Thread.Sleep(1);
		}
		EngineHost.Run(5);
		GameScene.LoaderOpened();
		EngineHost.Run(5);
		game.postGameController.SkipAnimation();
		EngineHost.Run(60);
	}

	// The hero's gun, the bundle asset "PostGameWeapon<id>", is not there: the hero stands without
	// it, and the win still unlocks the next mission, with nothing thrown.
	[Fact]
	public void KillingTheTargetWinsAndPaysTheRowsGoldAndXPIntoTheSavedPlayer()
	{
		Mission row = GameDataHolder.missions[1];
		GameController game = Scene(row);
		game.postGameController.postGameHero.heroWinPrefab = GameObject.CreatePrefab("HeroWin").AddComponent<Hero>().gameObject;
		Assert.Null(Resources.Load("PostGameWeapon" + GameDataHolder.GetGun(PlayerData.equippedGunID).gunID));
		List<string> errors = new List<string>();
		Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception || type == LogType.Error) errors.Add(text); };
		TutorialManager.ChangeStep(TutorialStep.CompletedDailyHunt);
		PlayerData.SetGold(100);
		int xp = PlayerData.xp;

		Application.logMessageReceived += log;
		WinToThePostGame(game, row);
		Application.logMessageReceived -= log;

		Assert.Equal(100 + row.goldSuccess, PlayerData.gold);
		Assert.True(PlayerData.xp > xp);
		Assert.Equal(row.mission + 1, PlayerData.GetLastMissionsUnlocked(row.mapGroupID - 1));
		Assert.Empty(errors);
	}

	// The post-game's way back: the stone loader closes, the blank scene loads the menu, and the
	// ad stand-in's ready interstitial is shown on the second game counted.
	[Fact]
	public void BackToTheMenuAfterAMissionShowsTheInterstitialAndLoadsTheMenu()
	{
		Mission row = GameDataHolder.missions[1];
		GameController game = Scene(row);
		bool ads = AdManager.AdsAvailable;
		AdManager.AdsAvailable = true;
		AdManagerBase<AdManager>.ResetGameCounter();
		AdManagerBase<AdManager>.TryShowInGameInterstitial();
		MoPub.FillInterstitial("interstitial-ingame");
		int shown = 0;
		Action count = () => shown++;
		AdManagerBase<AdManager>.InterstitialDismissedEvent += count;
		TutorialManager.ChangeStep(TutorialStep.CompletedDailyHunt);
		WinToThePostGame(game, row);

		game.postGameController.TryGoToMenu();
		EngineHost.Run(10);
		GameScene.LoaderClosed();
		EngineHost.Run(2);
		new GameObject("LoadNextMap").AddComponent<LoadNextMap>();
		EngineHost.Run(3);
		AdManagerBase<AdManager>.InterstitialDismissedEvent -= count;
		AdManager.AdsAvailable = ads;

		Assert.Equal(1, shown);
		Assert.Equal("MenuNEW", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Equal(GameStatus.Menu, GameStatusHolder.gameStatus);
	}

	// The pause menu: the back key's action in play opens the exit popup, which stops time and
	// control; its resume button closes it, and time and control go on.
	[Fact]
	public void TheBackKeyInPlayPausesAndResumeGoesOn()
	{
		GameController game = Scene(GameDataHolder.missions[1]);
		PopupHelper popups = PopupHelper.Instance;
		GameObject exit = popups.exitPopup;
		popups.exitPopup = MenuScene.Prefab<PopupController>("ExitPopup", p =>
		{
			p.animationHelper = MenuScene.Add<AnimationHelper>(p.transform, "Anim");
			p.labels.Add(MenuScene.Add<StringLabel>(p.transform, "Objective"));
			for (int i = 0; i < 2; i++) p.popupButtons.Add(MenuScene.Add<Button>(p.transform, "Button" + i));
			MenuScene.Fill(p.gameObject.AddComponent<IngamePause>());
		}).gameObject;
		TimeManager time = TimeManager.Instance;
		bool unfreeze = time.canUnfreeze;
		// As the tutorials' popups, closed at once, have left it.
		time.canUnfreeze = true;
		Global.MenuPages page = Global.ActivePage;
		Global.ActivePage = Global.MenuPages.Ingame;
		GameStatusHolder.gameStatus = GameStatus.Ingame;
		GameController.inGameControlActive = true;
		game.backActionEnabled = true;

		GameScene.Build<Camera>().gameObject.AddComponent<BlendRenderCam>();
		game.BackButtonAction();
		EngineHost.Run(30);
		PopupController pause = Assert.IsType<PopupController>(popups.activePopupController);
		Assert.False(time.IsGlobalTimeActive());
		Assert.False(GameController.inGameControlActive);

		pause.DoAction2();
		EngineHost.Run(60);
		Assert.True(time.IsGlobalTimeActive());
		Assert.True(GameController.inGameControlActive);
		Assert.Null(popups.activePopupController);
		popups.exitPopup = exit;
		time.canUnfreeze = unfreeze;
		Global.ActivePage = page;
		GameController.inGameControlActive = false;
	}

	// A timed mission's clock (freelance prey 4, 90 s) starts with the game and runs out with no
	// kill: the fail goes straight to the post-game, which pays the row's fail gold.
	[Fact]
	public void ATimeOutFailsAndPaysTheRowsFailGold()
	{
		FreelancePrey row = GameDataHolder.freelancePreyMissions[4];
		GameController game = Scene(row, MissionModes.FreelancePrey);
		TutorialManager.ChangeStep(TutorialStep.CompletedDailyHunt);
		PlayerData.SetGold(100);

		game.SwitchToGameGUI();
		EngineHost.Run((int)(89.9f / EngineHost.frameTime));
		Assert.NotEqual(GameStatusHolder.LoseReason.TimeEnded, GameStatusHolder.loseReason);
		EngineHost.Run(30);
		Assert.Equal(GameStatusHolder.LoseReason.TimeEnded, GameStatusHolder.loseReason);
		GameScene.LoaderClosed();
		EngineHost.Run(5);
		GameScene.LoaderOpened();
		EngineHost.Run(5);
		game.postGameController.SkipAnimation();
		EngineHost.Run(60);

		Assert.False(GameStatusHolder.levelCompleted);
		Assert.Equal(100 + row.goldFail, PlayerData.gold);
	}

	[Fact]
	public void RestartSpendsTheMissionsEnergy()
	{
		Mission row = GameDataHolder.missions[1];
		GameController game = Game(row);
		PlayerData.energy = 10;
		GameStatusHolder.saveProgress = false;

		game.Restart();

		Assert.Equal(10 - row.energyCost, PlayerData.energy);
	}
}
