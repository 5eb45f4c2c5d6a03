using System;
using System.Collections.Generic;
using MIVEFEN.LitJson;
using Prime31;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The player saved through PlayerPrefsController into PlayerPrefs and the Play Games
// snapshots, and loaded back; the distributed prefs.
public class SaveTests : IDisposable
{
	readonly TutorialStep step;
	readonly string player;

	public SaveTests()
	{
		TestGame.Start();
		player = JsonMapper.ToJson(PlayerPrefsController.prefsContainer);
		step = TutorialManager.step;
		// A player past the first tutorial kill is saved; a new one is not.
		TutorialManager.ChangeStep(TutorialStep.CompletedDailyHunt);
		EngineHost.Run(60);
	}

	public void Dispose()
	{
		PlayerPrefsController.ClearGPS();
		PlayGameServices.TestSignOut();
		Global.prefsLoaded = true;
		PlayerPrefsController.prefsContainer = JsonMapper.ToObject<PrefsContainer>(player);
		TutorialManager.ChangeStep(step);
	}

	static string Saved
	{
		get { return PlayerPrefs.GetString(PlayerPrefsController.fullPrefsName); }
	}

	static void LoadInAFreshController()
	{
		PlayerPrefsController.prefsContainer = null;
		PlayerPrefsController fresh = new GameObject("FreshPrefs").AddComponent<PlayerPrefsController>();
		fresh.LoadPrefsLocal();
		UnityEngine.Object.DestroyImmediate(fresh.gameObject);
	}

	[Fact]
	public void GoldDiamondsGunAndItemComeBackFromTheSave()
	{
		PlayerData.SetGold(1000);
		PlayerData.SetDiamonds(50);
		PlayerData.SetItem(1, 2);
		ShopController.ChangeGoldBalance(300, 1f);
		ShopController.ChangeGoldBalance(-100, 1f);
		ShopController.ChangeDiamondBalance(20);
		ShopController.ChangeDiamondBalance(-5);
		PlayerData.SetOwnedGun(3, 2);
		PlayerData.SetGunStatus(3, GunStatus.Owned);
		PlayerData.AddToItem(1, 4);
		EngineHost.Run(60);

		LoadInAFreshController();

		Assert.Equal(1200, PlayerData.gold);
		Assert.Equal(65, PlayerData.diamonds);
		Assert.Equal(2, PlayerData.GetOwnedGun(3));
		Assert.Equal(GunStatus.Owned, PlayerData.GetGunStatus(3));
		Assert.Equal(6, PlayerData.GetItem(1));
	}

	// canSave: no save before the first tutorial kill, during a hunt, or while saving is locked.
	[Fact]
	public void NothingIsSavedBeforeTheFirstKillInAHuntOrWhileLocked()
	{
		PlayerData.SetGold(700);
		EngineHost.Run(60);
		Action[] blocks =
		{
			() => TutorialManager.ChangeStep(TutorialStep.ShootAndKill),
			() => GameStatusHolder.gameStatus = GameStatus.Ingame,
			() => PlayerPrefsController.saveLock = true
		};
		foreach (Action block in blocks)
		{
			block();
			PlayerData.SetGold(701);
			EngineHost.Run(60);
			TutorialManager.ChangeStep(TutorialStep.CompletedDailyHunt);
			GameStatusHolder.gameStatus = GameStatus.Menu;
			PlayerPrefsController.saveLock = false;
			Assert.Contains("\"gold\":700,", Saved);
		}
	}

	[Fact]
	public void WithoutASaveANewPlayerStartsWithTheStartMoney()
	{
		PlayerPrefs.DeleteKey(PlayerPrefsController.fullPrefsName);

		LoadInAFreshController();

		Assert.Equal(500, PlayerData.gold);
		Assert.Equal(15, PlayerData.diamonds);
		Assert.Equal(1, PlayerData.rank);
	}

	// The Play Games account holds a save made on another device (xp 500, gold 3100); this device
	// has played on without it (xp 120, gold 920). The next start, signed in, loads the menu on the
	// local save; the sign-in answers a few frames later, over the menu, and the popup offers both.
	// The choice wins, the gold the menu then earns is saved, and the start after reads it back.
	// A cloud save chosen but gone when it is loaded (deleted from another device) keeps the local one.
	[Theory]
	[InlineData(true, false, 500, 3100)]
	[InlineData(false, false, 120, 920)]
	[InlineData(true, true, 120, 920)]
	public void ACloudConflictOffersBothSavesAndTheChoiceWins(bool chooseCloud, bool cloudGone, int xp, int gold)
	{
		PlayGameServices.TestSignIn("player");
		PlayerData.xp = 500;
		PlayerData.SetGold(3100);
		PlayerPrefsController.Instance.QuickSavePrefs();
		PlayGameServices.TestSignOut();
		PlayerData.xp = 120;
		PlayerData.SetGold(920);
		PlayerPrefsController.Instance.QuickSavePrefs();
		GameObject prefab = ConflictPopupPrefab();
		PopupHelper helper = PersistentSingleton<PopupHelper>.Instance;
		helper.conflictPopup = prefab;
		int animations = PopupHelper.popupAnimationCount;

		PlayGameServices.TestSignIn("player");
		// A new run of the game, whose prefs are not loaded yet.
		Global.prefsLoaded = false;
		new GameObject("MainLoader").AddComponent<MainLoader>();
		EngineHost.Run(30);
		Assert.Equal(MainLoader.MenuScene, SceneManager.GetActiveScene().name);
		Assert.False(Global.prefsLoaded);
		ConflictPopup popup = (ConflictPopup)helper.activePopupController;
		Assert.True(popup);
		Assert.Equal("120", popup.labels[0].display.text);
		Assert.Equal("500", popup.labels[4].display.text);
		if (cloudGone) PlayerPrefsController.ClearGPS();
		if (chooseCloud) popup.DoAction2(); else popup.DoAction1();

		Assert.True(Global.prefsLoaded);
		Assert.Equal(xp, PlayerData.xp);
		ShopController.ChangeGoldBalance(5, 1f);
		EngineHost.Run(60);
		PlayerPrefs.Save();
		Assert.Contains("gold " + (gold + 5) + ",", StartTests.Start(TestGame.DataPath, 30));
		helper.activeAnimationHelper = null;
		helper.activePopup = null;
		helper.activePopupController = null;
		helper.conflictPopup = null;
		PopupHelper.popupAnimationCount = animations;
		UnityEngine.Object.DestroyImmediate(popup.gameObject);
		UnityEngine.Object.DestroyImmediate(prefab);
	}

	// A first sign-in finds no cloud save and keeps the local one.
	[Fact]
	public void AnEmptyCloudKeepsTheLocalSave()
	{
		PlayerData.xp = 330;
		PlayerPrefsController.Instance.QuickSavePrefs();
		PlayerData.xp = 0;

		Global.prefsLoaded = false;
		PlayGameServices.TestSignIn("new-player");

		Assert.True(Global.prefsLoaded);
		Assert.Equal(330, PlayerData.xp);
	}

	[Fact]
	public void EnergySpentPerMapIsKeptInTheDistributedPrefs()
	{
		PlayerData.energySpentOnMap = new Dictionary<int, int> { { 2, 3 } };
		PlayerData.SpentEnergy(4, 2, MissionModes.Mission);
		PlayerData.energySpentOnMap = null;

		PlayerPrefsController.LoadGameData();

		Assert.Equal(7, PlayerData.energySpentOnMap[2]);
	}

	// The conflict popup as its prefab holds it: eight labels, the two choice buttons and the
	// animation helper.
	static GameObject ConflictPopupPrefab()
	{
		GameObject prefab = GameObject.CreatePrefab("ConflictPopup");
		ConflictPopup popup = prefab.AddComponent<ConflictPopup>();
		popup.popupID = string.Empty;
		for (int i = 0; i < 8; i++)
		{
			StringIconLabel label = Child(prefab, "Label" + i).AddComponent<StringIconLabel>();
			label.display = label.gameObject.AddComponent<TextMesh>();
			label.meshRenderer = label.gameObject.AddComponent<MeshRenderer>();
			popup.labels.Add(label);
		}
		popup.buttons = new PopupButtonController[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject go = Child(prefab, "Button" + i);
			popup.buttons[i] = go.AddComponent<PopupButtonController>();
			popup.buttons[i].button = go.AddComponent<Button>();
			popup.buttons[i].button.script = go.AddComponent<BasicButton>();
			popup.buttons[i].button.btnText = go.AddComponent<StringLabel>();
			popup.buttons[i].button.btnText.display = go.AddComponent<TextMesh>();
		}
		popup.animationHelper = Child(prefab, "Animation").AddComponent<AnimationHelper>();
		popup.animationHelper.anim = popup.animationHelper.gameObject.AddComponent<Animation>();
		popup.animationHelper.holder = popup.animationHelper.gameObject;
		return prefab;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}
}
