using System;
using UnityEngine;
using Xunit;

// The main menu in the menu scene as MenuScene builds it, driven by touches on its buttons
// and by keys.
public class MenuTests
{
	// The top bar shows the player's gold. Main's play button leads to the gun page and the gun
	// page's to the map, not while the page before still slides in; the back key leads home the
	// same way.
	[Fact]
	public void PlayLeadsThroughTheGunPageToTheMapAndBackLeadsHome()
	{
		using (MenuScene scene = new MenuScene())
		{
			BasicButton play = MenuScene.Add<BasicButton>(scene.root.transform, "Play", b => { b.control = scene.menu; b.methodToCall = "OpenGunPage"; });
			BasicButton map = MenuScene.Add<BasicButton>(scene.root.transform, "ToMap", b => { b.control = scene.menu; b.methodToCall = "OpenMapPage"; });
			scene.Load();
			Assert.Equal(PlayerData.gold.ToStringCurrency(), scene.menu.topBarController.cash.display.text);

			MenuScene.Tap(play);
			Assert.Equal(Global.MenuPages.Gun, Global.ActivePage);
			MenuScene.Tap(map);
			Assert.Equal(Global.MenuPages.Gun, Global.ActivePage);
			MenuScene.Settle();
			MenuScene.Tap(map);
			Assert.Equal(Global.MenuPages.Map, Global.ActivePage);
			MenuScene.Settle();

			MenuScene.Press(KeyCode.Escape);
			Assert.Equal(Global.MenuPages.Gun, Global.ActivePage);
			MenuScene.Settle();
			MenuScene.Press(KeyCode.Escape);
			Assert.Equal(Global.MenuPages.Main, Global.ActivePage);
			Assert.Empty(scene.errors);
		}
	}

	// On Main the back key asks whether to quit.
	[Fact]
	public void BackOnMainOpensTheExitPopup()
	{
		using (MenuScene scene = new MenuScene())
		{
			scene.Load();
			MenuScene.Press(KeyCode.Escape);

			PopupGenericController popup = PopupHelper.Instance.activePopupController as PopupGenericController;
			Assert.NotNull(popup);
			Assert.Equal("Do you really want to quit?", popup.labels[1].display.text);
			Assert.Equal("Quit", popup.buttons[0].button.btnText.display.text);
			Assert.Empty(scene.errors);
		}
	}

	// With a pad, a push to the right moves the selection from the first button to the one on its
	// right, not the one on its left, and the accept key presses it.
	[Fact]
	public void APushToTheRightMovesTheFlowSelectionToTheButtonOnTheRight()
	{
		using (MenuScene scene = new MenuScene())
		{
			Func<string, float, BasicButton> item = (method, x) => MenuScene.Add<BasicButton>(scene.root.transform, method, b =>
			{
				b.control = scene.menu;
				b.methodToCall = method;
				b.priority = 50;
				b.transform.position = new Vector3(x, 0, 0);
			});
			item("OpenGunPage", 0);
			item("OpenShopPage", 1);
			item("OpenItemsPage", -1);
			Global.gamePadEnabled = true;
			Input.SetJoystickNames("Gamepad");
			try
			{
				MultiPadController.DetectDevices();
				scene.Load();
				EngineHost.Run(10);

				Input.SetAxis("Axis1", 1);
				EngineHost.Run(1);
				Input.SetAxis("Axis1", 0);
				MenuScene.Press(KeyCode.Return);
				Assert.Equal(Global.MenuPages.Shop, Global.ActivePage);
			}
			finally
			{
				Global.gamePadEnabled = false;
				Input.SetJoystickNames();
				MultiPadController.DetectDevices();
			}
			Assert.Empty(scene.errors);
		}
	}

	// The menu tutorial from the daily reward to the first contract, on the pages the menu
	// shows: the claim asks for the gun page, the gun page for the first gun's buy, its play
	// button for the map, the map for the main-contract mode, and a second tap on the mode starts
	// the first contract through the mission loader.
	[Fact]
	public void TheMenuTutorialLeadsFromTheDailyRewardToTheFirstContract()
	{
		using (MenuScene scene = new MenuScene(TutorialStep.ClaimReward))
		{
			PrefsContainer prefs = PlayerPrefsController.prefsContainer;
			string dailyDate = prefs.lastDailyDate;
			int dailyTier = prefs.lastDailyRewardTier, energy = PlayerData.energy, gold = PlayerData.gold, gun = PlayerData.equippedGunID;
			// The daily, gun and map pages as the menu scene holds them, the map's background on
			// the map page, and the gun page's play button.
			MapPageObjects.AddPopups();
			DailyItemController daily = scene.menu.dailyItemController = MapPageObjects.Add<DailyItemController>(scene.root.transform);
			daily.animationManager = scene.anims;
			scene.root.GetComponentInChildren<SpriteOneManager>(true).usableItems = new Sprite[10];
			MapPageObjects.Add<ItemBar>(scene.root.transform);
			MissionSelectionController map = scene.menu.missionSelectionController = scene.anims.mapBGManager.missionSelectionController = MapPageObjects.MapPage(scene.root.transform);
			GunSelectionController guns = scene.menu.gunSelectionController = GunTests.WeaponPage(scene.menu, scene.root);
			guns.gameObject.SetActive(false);
			MenuPlayButton gunPlay = MenuScene.Add<MenuPlayButton>(guns.transform.parent, "GunPagePlay", b => { b.control = scene.menu; b.methodsToCalls = new[] { string.Empty, "OpenMapPage" }; });
			BasicButton play = MenuScene.Add<BasicButton>(scene.root.transform, "Play", b => { b.control = scene.menu; b.methodToCall = "OpenGunPage"; });
			Resources.AddAsset(MissionLoader.prefabName, MissionStartTests.MissionLoaderPrefab());
			// The first menu visit of the session offers today's reward, not claimed yet.
			Global.firstTime = true;
			prefs.lastDailyDate = null;
			prefs.lastDailyRewardTier = 0;
			PlayerData.energy = 10;
			try
			{
				scene.Load();
				MenuScene.Settle();
				daily.Claim();
				EngineHost.Run(15);
				Assert.Equal(TutorialStep.GoToWeaponMenu, TutorialManager.step);

				MenuScene.Settle();
				MenuScene.Tap(play);
				guns.gameObject.SetActive(true); // as the page's slide-in clip shows it
				EngineHost.Run(15);
				Assert.Equal(TutorialStep.BuyFirstGun, TutorialManager.step);
				Assert.Equal("tutorial_10", MenuTutorialController.Instance.elementsHolder.GetElement(0).label.id);

				MenuScene.Settle();
				guns.TryUpgradeGunWithGold(); // the gold price button
				MenuScene.Settle();
				MenuScene.Tap(StoreScene.ActivePopup.buttons[0].button.script);
				EngineHost.Run(15);
				Assert.Equal(TutorialStep.GoToMapMenu, TutorialManager.step);
				Assert.Equal(GunStatus.Owned, PlayerData.GetGunStatus(guns.selectedGunGroup));

				MenuScene.Settle();
				MenuScene.Tap(gunPlay);
				map.gameObject.SetActive(true);
				EngineHost.Run(15);
				Assert.Equal(TutorialStep.ChooseMainContractMode, TutorialManager.step);
				Assert.Equal(Global.MenuPages.Map, Global.ActivePage);

				// The mode takes no tap while the page's slide-in is still counted.
				MenuScene.Settle();
				map.missionStats.missionHandler.OnClick(Vector2.zero);
				EngineHost.Run(15);
				Assert.Equal(TutorialStep.PlayMainContract, TutorialManager.step);

				MenuScene.Settle();
				map.missionStats.missionHandler.OnClick(Vector2.zero);
				EngineHost.Run(10);
				Assert.IsType<MissionLoader>(BaseLoader.instance);
				Assert.Equal("Map1Harbor", Global.levelToLoad);
				Assert.Equal(10 - map.selectedMission.energyCost, PlayerData.energy);
				Assert.Empty(scene.errors);
			}
			finally
			{
				if (BaseLoader.instance != null)
				{
					BaseLoader.instance.ResetEvents();
					UnityEngine.Object.DestroyImmediate(BaseLoader.instance.gameObject);
				}
				prefs.lastDailyDate = dailyDate;
				prefs.lastDailyRewardTier = dailyTier;
				PlayerData.energy = energy;
				PlayerData.SetGold(gold);
				PlayerData.equippedGunID = gun;
			}
		}
	}
}
