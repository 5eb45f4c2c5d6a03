using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using MIVEFEN.AssetBundles;
using UnityEngine;
using Xunit;

// Asset bundles: the config in Resources, the bundle server stand-in on the address that
// the Resources text "AssetBundleServerURL" names, the bundle cache under persistentDataPath.
public class AssetBundleTests
{
	static readonly string serverUrl = Resources.Load<TextAsset>("AssetBundleServerURL").text.Trim();

	// Steps frames until done; the downloads run on threads of their own meanwhile.
	static void StepUntil(Func<bool> done)
	{
		for (int i = 0; i < 3000 && !done(); i++)
		{
			EngineHost.Step();
			Thread.Sleep(1);
		}
		Assert.True(done());
	}

	// A fresh install: no bundle in the cache, none on the downloaded list.
	static void ClearBundles()
	{
		AssetBundleManager.ClearCache();
		AssetBundleManager.DeleteDownloadedList();
	}

	// The first scene's bundle loading as the scene holds it, started as its retry popups start
	// it. The scene's MainLoader, which the loader reads the config index from, stays disabled:
	// the game has started already.
	static InitialAssetManager StartLoading()
	{
		GameObject scene = new GameObject("AssetLoading");
		scene.SetActive(false);
		AssetBundleMainLoader loader = scene.AddComponent<AssetBundleMainLoader>();
		loader.loader = scene.AddComponent<MainLoader>();
		loader.loader.enabled = false;
		loader.androidConfigs.Add(serverUrl + "/config");
		InitialAssetManager manager = scene.AddComponent<InitialAssetManager>();
		manager.loader = loader;
		manager.assistant = Panel<DownloadAssistantInitial>();
		manager.assistant.progressLabel = Label(manager.assistant.transform);
		// The camera and sprites that its popups take.
		scene.AddComponent<Camera>();
		scene.AddComponent<OrthoCam>();
		scene.AddComponent<BlendRenderCam>();
		scene.AddComponent<SpriteOneManager>();
		scene.SetActive(true);
		manager.StartLoadingBundles();
		return manager;
	}

	static T Panel<T>() where T : DownloadAssistantBase
	{
		T panel = new GameObject("DownloadPanel").AddComponent<T>();
		panel.progresBar = panel.gameObject.AddComponent<SpriteRenderer>();
		panel.progresBar.sharedMaterial = new Material((Shader)null);
		panel.statusLabel = Label(panel.transform);
		panel.actionBtn = NewButton(panel.transform);
		return panel;
	}

	static Button NewButton(Transform parent)
	{
		Button button = Label(parent).gameObject.AddComponent<Button>();
		button.btnText = button.GetComponent<StringLabel>();
		button.script = button.gameObject.AddComponent<BasicButton>();
		button.script.grayscaleElements = new[] { button.gameObject.AddComponent<SpriteRenderer>() };
		return button;
	}

	static GameObject Prefab(string path)
	{
		GameObject prefab = GameObject.CreatePrefab(path);
		Resources.AddAsset(path, prefab);
		return prefab;
	}

	static Transform Child(Transform parent, string name)
	{
		Transform child = new GameObject(name).transform;
		child.SetParent(parent, false);
		return child;
	}

	static StringLabel Label(Transform parent)
	{
		GameObject go = new GameObject("Label");
		go.SetActive(false);
		go.transform.SetParent(parent, false);
		StringLabel label = go.AddComponent<StringLabel>();
		label.display = go.AddComponent<TextMesh>();
		go.SetActive(true);
		return label;
	}

	static void Destroy(InitialAssetManager manager)
	{
		UnityEngine.Object.Destroy(manager.assistant.gameObject);
		UnityEngine.Object.Destroy(manager.gameObject);
		EngineHost.Step();
	}

	// The bundles tagged "initial" and those of the enemies on the player's maps come from the
	// server into the cache; the next start, with the server gone, finds them all there, and a
	// bundle loads from the cache.
	[Fact]
	public void FreshStartDownloadsTheInitialBundlesAndTheNextStartLoadsThemFromTheCache()
	{
		TestGame.Start();
		ClearBundles();
		List<string> requested = new List<string>();
		Action<AssetBundleInfo> onRequest = bundle => requested.Add(bundle.id);
		AssetBundleManager.BundleDownloadRequestedEvent += onRequest;

		using (new AssetBundleServer(serverUrl, AssetBundleServer.BundlesFolder))
		{
			InitialAssetManager start = StartLoading();
			StepUntil(() => start.loader.allBundleReady);
			Destroy(start);
			Assert.Contains("enemyspawns/spawn1", requested);
			Assert.Contains("enemies/enemy13", requested);
			Assert.All(start.loader.bundleToDownload, id => Assert.True(AssetBundleManager.IsCached(id), id));
		}

		requested.Clear();
		InitialAssetManager next = StartLoading();
		StepUntil(() => next.loader.allBundleReady);
		Destroy(next);
		AssetBundleManager.BundleDownloadRequestedEvent -= onRequest;
		Assert.Empty(requested);

		AssetBundleManager.LoadAssetBundle("enemyspawns/spawn1");
		StepUntil(() => AssetBundleManager.GetAssetBundle("enemyspawns/spawn1") != null);
		Assert.NotNull(AssetBundleManager.GetAssetBundle("enemyspawns/spawn1").LoadAsset<GameObject>("MyEnemySpawners_map1"));
		AssetBundleManager.Unload("enemyspawns/spawn1", true);
	}

	// A server that has none of the bundles (404) and one that is down both end in the loader's
	// no-connection event; the start is not done, and its popup's button tries again, which loads
	// the bundles once the server is back.
	[Fact]
	public void AMissingBundleOrAServerThatIsDownEndsInTheNoConnectionRetry()
	{
		TestGame.Start();
		MenuScene.Popups();
		string empty = Directory.CreateTempSubdirectory().FullName;
		foreach (bool serverUp in new[] { true, false })
		{
			ClearBundles();
			InitialAssetManager start;
			using (serverUp ? new AssetBundleServer(serverUrl, empty) : null)
			{
				start = StartLoading();
				int noConnection = 0;
				start.loader.onNoConnection += () => noConnection++;
				StepUntil(() => noConnection == 1);
				Assert.False(start.loader.allBundleReady);
				Assert.False(start.assistant.gameObject.activeSelf);
			}
			MenuScene.Settle();
			PopupGenericController popup = (PopupGenericController)PopupHelper.Instance.activePopupController;
			Assert.StartsWith("Game need to download additional data.", popup.labels[0].display.text);
			using (new AssetBundleServer(serverUrl, AssetBundleServer.BundlesFolder))
			{
				MenuScene.Tap(popup.buttons[0].button.script);
				StepUntil(() => start.loader.allBundleReady);
			}
			MenuScene.Settle();
			Assert.Null(PopupHelper.Instance.activePopupController);
			Destroy(start);
		}
		Directory.Delete(empty);
	}

	// A config with a newer version of a bundle: the start downloads that version and deletes the
	// one cached before.
	[Fact]
	public void ANewerConfigDownloadsTheNewVersionOfABundleAndDeletesTheOld()
	{
		TestGame.Start();
		const string id = "enemyspawns/spawn1";
		string url = AssetBundleManager.GetConfig().GetUrl(id);
		int old = AssetBundleManager.GetBundleInfo(id).version;
		AssetBundleConfig newer = AssetBundleConfig.FromJson(AssetBundleManager.GetConfig().ToJson());
		newer.configVersion++;
		newer[id].version++;
		string folder = Directory.CreateTempSubdirectory().FullName;
		File.WriteAllText(Path.Combine(folder, "config"), newer.ToJson());

		using (new AssetBundleServer(serverUrl, folder, AssetBundleServer.BundlesFolder))
		{
			AssetBundleManager.LoadAssetBundle(id);
			StepUntil(() => AssetBundleManager.IsCached(id) && !AssetBundleManager.GetBundleInfo(id).isBeingDownloaded);
			InitialAssetManager start = StartLoading();
			StepUntil(() => start.loader.allBundleReady);
			Destroy(start);
		}
		Directory.Delete(folder, true);
		Assert.Equal(old + 1, AssetBundleManager.GetBundleInfo(id).version);
		Assert.True(Caching.IsVersionCached(url, old + 1));
		Assert.False(Caching.IsVersionCached(url, old));
	}

	// Enemy 1, the zombie, is kept per variant ("1_1" to "1_5"); a second load of it finds it
	// loaded instead of adding the variants again.
	[Fact]
	public void ASecondLoadOfTheZombieFindsItsVariantsLoaded()
	{
		TestGame.Start();
		for (int i = 1; i <= 5; i++)
		{
			Prefab("Enemy1_" + i);
		}
		MissionEnemyBundles bundles = new GameObject("MissionEnemyBundles").AddComponent<MissionEnemyBundles>();
		GameMissionData mission = new GameMissionData { targetEnemy = new BasicMission.EnemySpawnData { enemyID = 1 } };
		int exceptions = 0;
		Application.LogCallback onLog = (text, stack, type) => exceptions += type == LogType.Exception ? 1 : 0;
		Application.logMessageReceived += onLog;

		int loads = 0;
		IEnumerator Load()
		{
			yield return bundles.StartCoroutine(bundles.LoadMissionEnemyBundles(mission));
			loads++;
		}
		bundles.StartCoroutine(Load());
		StepUntil(() => loads == 1);
		bundles.StartCoroutine(Load());
		StepUntil(() => loads == 2);
		Application.logMessageReceived -= onLog;
		UnityEngine.Object.Destroy(bundles.gameObject);

		Assert.Equal(0, exceptions);
		Assert.NotNull(bundles.GetEnemy(1));
	}

	// The gun page asks for the bundle of the gun it shows: the bundle comes from the server into
	// the cache, and the gun's preview, "PostGameWeapon10", is put on the page, whose price buttons
	// are then updated.
	[Fact]
	public void AGunsBundleDownloadsWhenItsPageAsksForIt()
	{
		TestGame.Start();
		ClearBundles();
		const int group = 9;
		Scope scope = Prefab("Scope" + GameDataHolder.guns[group * 15 + 1].scopeID + "/Scope").AddComponent<Scope>();
		scope.fakeGlass = Child(scope.transform, "Glass").gameObject;
		GunPreview preview = Prefab("PostGameWeapon" + (group + 1)).AddComponent<GunPreview>();
		preview.gunID = group + 1;
		preview.weaponRenderer = preview.gameObject.AddComponent<MeshRenderer>();
		preview.scopeSlots = new[] { Child(preview.transform, "Slot") };
		preview.scopeInHolder = Child(preview.transform, "ScopeIn");
		preview.hierarchyArmatureName = Child(preview.transform, "Armature");
		preview.hierarchyWeaponName = Child(preview.transform, "Weapon");

		// The page's own set-up when it is shown is the gun page's part, so it stays inactive.
		GameObject scene = new GameObject("GunPage");
		scene.SetActive(false);
		GunPageBundleManager page = scene.AddComponent<GunPageBundleManager>();
		page.downloadAssistant = Panel<DownloadAssistant>();
		page.gunController = scene.AddComponent<GunSelectionController>();
		page.gunController.selectedGunGroup = group;
		page.gunController.goldCurrencyButton = NewButton(scene.transform);
		page.gunController.diamondCurrencyButton = NewButton(scene.transform);
		page.gunController.importIcon = scene.AddComponent<SpriteColorEffects>();
		page.gunController.importIcon.spriteRenderers = new SpriteRenderer[0];
		page.gunSelectionCameraController = scene.AddComponent<GunSelecionCameraController>();
		page.gunSelectionCameraController.guns = new GunPreview[14];
		page.gunSelectionCameraController.prefabHolders = new Transform[14];
		page.gunSelectionCameraController.prefabHolders[group] = scene.transform;
		page.Init();

		using (new AssetBundleServer(serverUrl, AssetBundleServer.BundlesFolder))
		{
			page.CheckStatus(group);
			StepUntil(() => page[group].IsAvailable());
		}
		Assert.True(AssetBundleManager.IsCached("guns/gun10asset"));
		Assert.Equal(group + 1, page.gunSelectionCameraController.guns[group].gunID);
		Assert.Equal("Coming soon", page.gunController.goldCurrencyButton.btnText.display.text);

		// The player's own download of the next gun shows on the panel, which is given that gun's
		// bundle before the download starts.
		using (new AssetBundleServer(serverUrl, AssetBundleServer.BundlesFolder))
		{
			page.UserDownload("guns/gun11asset");
			Assert.True(page.downloadAssistant.gameObject.activeSelf);
			StepUntil(() => AssetBundleManager.IsCached("guns/gun11asset"));
		}
		UnityEngine.Object.Destroy(page.downloadAssistant.gameObject);
		UnityEngine.Object.Destroy(scene);
		EngineHost.Step();
	}
}
