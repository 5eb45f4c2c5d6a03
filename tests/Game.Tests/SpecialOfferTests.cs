using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Xunit;
using Offers = SpecialOfferManager;

// The special offers: their activation rules, countdown and saved state, their popup and their
// purchase through the store stand-in.
public class SpecialOfferTests : IDisposable
{
	readonly StoreScene scene = new StoreScene();
	readonly TutorialStep step = TutorialManager.step;
	readonly DateTime lockEnd = Offers.starterPackEndTime;

	public void Dispose()
	{
		EngineHost.frameTime = 1f / 30f;
		TutorialManager.step = step;
		Offers.starterPackActive = false;
		Offers.endDate = DateTime.Now.AddDays(-1);
		Offers.ResetTimer();
		Offers.starterPackEndTime = lockEnd;
		Offers.currentOfferContentID = -1;
		scene.Dispose();
	}

	static string Saved
	{
		get { return PlayerPrefs.GetString("SpecialOffer"); }
	}

	// The starter pack opens once the boss is beaten, is saved, runs its countdown on game time
	// into its last chance, and ends at a start after the last chance; it comes only once.
	[Fact]
	public void StarterPackActivatesAfterTheBossAndExpires()
	{
		PlayerData.SetDiamonds(1000);
		TutorialManager.step = TutorialStep.CompletedBoss - 1;
		Offers.TryActivateOffer();
		Assert.Equal(Offers.SpecialOfferType.None, Offers.activeOffer);

		TutorialManager.step = TutorialStep.CompletedBoss;
		Offers.TryActivateOffer();
		Assert.Equal(Offers.SpecialOfferType.StarterPack, Offers.activeOffer);
		Assert.Equal(Offers.OfferStatus.Active, Offers.offerStatus);
		Assert.StartsWith("StarterPack;", Saved);

		// Losing focus within six hours of its end schedules the starter pack's reminder.
		DateTime end = Offers.endDate;
		Offers.endDate = DateTime.Now.AddHours(5);
		EngineHost.SendToAll("OnApplicationFocus", false);
		Assert.Equal(StringManager.Get("notificationTitle_starter_pack"), NotificationMain.Instance.Scheduled[15].title);
		Assert.Equal(StringManager.Get("notificationDesc_starter_pack", new[] { Offers.endDate.Hour.ToString() }), NotificationMain.Instance.Scheduled[15].body);
		Offers.endDate = end;

		EngineHost.frameTime = 3600f;
		EngineHost.Run(29);
		Assert.Equal(Offers.OfferStatus.ExtendedActive, Offers.offerStatus);

		Offers.endDate = DateTime.Now.AddHours(-7);
		Offers.LoadActiveOffer();
		Assert.Equal(Offers.SpecialOfferType.None, Offers.activeOffer);
		Assert.Equal(Offers.OfferStatus.NotActive, Offers.offerStatus);
		Assert.StartsWith("None;", Saved);
		Offers.TryActivateOffer();
		Assert.Equal(Offers.SpecialOfferType.None, Offers.activeOffer);
	}

	// The next start reads the saved offer back and keeps it, and saves it again on quitting.
	[Fact]
	public void NextStartKeepsTheSavedOffer()
	{
		TutorialManager.step = TutorialStep.CompletedBoss;
		Offers.TryActivateOffer();
		string saved = Saved;
		PlayerPrefs.Save();
		string data = Path.Combine(Path.GetTempPath(), "game-offer-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		File.Copy(Path.Combine(TestGame.DataPath, "PlayerPrefs.json"), Path.Combine(data, "PlayerPrefs.json"));
		try
		{
			ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\" 5") { RedirectStandardOutput = true, UseShellExecute = false };
			info.Environment["UNITY_PERSISTENT_DATA_PATH"] = data;
			using (Process player = Process.Start(info))
			{
				player.StandardOutput.ReadToEnd();
				player.WaitForExit();
			}
			Dictionary<string, string[]> prefs = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")));
			Assert.Equal(saved, prefs["SpecialOffer"][1]);
		}
		finally
		{
			Directory.Delete(data, true);
		}
	}

	// The offer popup as its prefab holds it, with the menu's offer camera.
	void OfferPopup()
	{
		scene.MenuBars(Global.MenuPages.Map);
		GameObject prefab = GameObject.CreatePrefab("SpecialOffer");
		PopupSpecialOfferController popup = prefab.AddComponent<PopupSpecialOfferController>();
		popup.animationHelper = prefab.AddComponent<AnimationHelper>();
		popup.animationHelper.anim = prefab.AddComponent<Animation>();
		popup.animationHelper.holder = popup.holder = StoreScene.Child(prefab, "Window");
		popup.shopHideableObjects = StoreScene.Child(prefab, "ShopHideable");
		popup.gunRTPlane = StoreScene.Child(prefab, "GunPlane");
		popup.gunOfferCamera = StoreScene.Child(prefab, "GunCamera").AddComponent<PopupGunOfferCamera>();
		popup.gunOfferCamera.holder = StoreScene.Child(prefab, "GunHolder").transform;
		popup.texts.Add(StoreScene.Label<StringIconLabel>(popup.holder, "Text"));
		popup.icons.Add(StoreScene.Child(popup.holder, "Icon").AddComponent<SpriteRenderer>());
		PopupButtonController slot = StoreScene.Child(popup.holder, "Button").AddComponent<PopupButtonController>();
		slot.button = slot.gameObject.AddComponent<Button>();
		slot.button.btnText = StoreScene.Label<StringLabel>(slot.gameObject, "Text");
		slot.button.bg = StoreScene.Child(slot.gameObject, "BG").AddComponent<SpriteRenderer>();
		SpecialOfferButton button = StoreScene.ClickButton<SpecialOfferButton>(slot.gameObject, "Script");
		button.control = popup;
		button.methodToCall = "DoAction1";
		slot.button.script = button;
		popup.specialOfferButtons = new[] { button };
		popup.buttons = new[] { slot };
		Resources.AddAsset("SpecialOffer", prefab);
	}

	// Extra cash past its countdown is in its last chance; its popup says so, and closing it ends
	// the offer.
	[Fact]
	public void LastChancePopupEndsTheOfferWhenClosed()
	{
		OfferPopup();
		TutorialManager.step = TutorialStep.CompletedDailyHunt;
		Offers.ActivateExtraCash();
		EngineHost.frameTime = 3600f;
		EngineHost.Run(26);
		EngineHost.frameTime = 1f / 30f;
		Assert.Equal(Offers.OfferStatus.ExtendedActive, Offers.offerStatus);

		Assert.True(Offers.TryShowMenuPopupResults());
		StoreScene.Settle();
		PopupSpecialOfferController popup = (PopupSpecialOfferController)PopupHelper.Instance.activePopupController;
		Assert.Equal("Last chance!", popup.texts[1].display.text);
		popup.specialOfferButtons[0].OnClick(Vector2.zero);
		EngineHost.Step();
		Assert.Null(PopupHelper.Instance.activePopupController);
		Assert.Equal(Offers.SpecialOfferType.None, Offers.activeOffer);
		Assert.Equal(Offers.OfferStatus.NotActive, Offers.offerStatus);
	}

	// The starter pack is bought through the store with its popup's button: unpaid nothing comes;
	// paid, its diamonds, boosts and gun come, the weapon page shows the gun, and the offer ends.
	[Fact]
	public void StarterPackIsBoughtThroughTheStore()
	{
		const int gun = 5;
		int purchases = PlayerData.totalPurchaseCnt, boosts = PlayerData.GetItem(0);
		int selected = PlayerData.selectedGunID, equipped = PlayerData.equippedGunID;
		GunStatus status = PlayerData.GetGunStatus(gun);
		int owned = PlayerData.GetOwnedGun(gun);
		TutorialManager.step = TutorialStep.CompletedDailyHunt;
		OfferPopup();
		GunSelectionController page = GunTests.WeaponPage(scene);
		// The menu's offer camera shows the offered gun with the page's cameras and bundles.
		page.mainMenuController.specialOfferCam.gunBundleManager = page.gunBundleManager;
		page.mainMenuController.specialOfferCam.cameraController = page.gunSelecionCameraController;
		scene.ItemBar();
		try
		{
			PlayerData.SetGunStatus(gun, GunStatus.NotOwned);
			PlayerData.SetOwnedGun(gun, 0);
			Offers.TryActivateOffer();
			Assert.Equal(Offers.SpecialOfferType.StarterPack, Offers.activeOffer);
			int diamonds = PlayerData.diamonds;

			Assert.True(Offers.TryShowMenuPopupResults(true));
			StoreScene.Settle();
			PopupSpecialOfferController popup = (PopupSpecialOfferController)PopupHelper.Instance.activePopupController;
			popup.specialOfferButtons[0].OnClick(Vector2.zero);
			StoreScene.Settle();
			Assert.Equal(Offers.SpecialOfferType.StarterPack, Offers.activeOffer);
			Assert.Equal(diamonds, PlayerData.diamonds);
			Unibiller.TestPayNextPurchase(GameDataHolder.specialOffers[1].iapID);
			Offers.BuySpecialOffer();
			StoreScene.Settle();
			Assert.Equal(diamonds + 100, PlayerData.diamonds);
			Assert.Equal(boosts + 3, PlayerData.GetItem(0));
			Assert.Equal(GunStatus.Owned, PlayerData.GetGunStatus(gun));
			Assert.Equal(gun, page.selectedGunGroup);
			Assert.Equal(Offers.SpecialOfferType.None, Offers.activeOffer);
		}
		finally
		{
			PlayerData.SetGunStatus(gun, status);
			PlayerData.SetOwnedGun(gun, owned);
			PlayerData.SetItem(0, boosts);
			PlayerData.totalPurchaseCnt = purchases;
			PlayerData.selectedGunID = selected;
			PlayerData.equippedGunID = equipped;
			AdManager.AdsAvailable = true;
		}
	}
}
