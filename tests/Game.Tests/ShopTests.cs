using System;
using System.Linq;
using MIVEFEN.ProjectPluginParameters;
using UnityEngine;
using Xunit;

// The shop's tabs as the menu scene holds them, their purchases through the store stand-in and
// their rewarded videos through the ad stand-in.
public class ShopTests : IDisposable
{
	readonly StoreScene scene = new StoreScene();
	readonly int purchases = PlayerData.totalPurchaseCnt;

	public void Dispose()
	{
		PlayerData.totalPurchaseCnt = purchases;
		AdManager.AdsAvailable = true;
		scene.Dispose();
	}

	// A shop tab: its content builds one row per table entry from the row prefab, under the roller
	// that the slider moves. The roller hides the tab at its set-up, and the shop page shows it.
	Roller Tab<TContent, TRoller>(bool rowHasItem) where TContent : MonoBehaviour where TRoller : Roller
	{
		GameObject tab = StoreScene.Child(scene.root, typeof(TContent).Name);
		tab.SetActive(false);
		TRoller roller = StoreScene.Child(tab, "Roller").AddComponent<TRoller>();
		roller.slider = StoreScene.Child(tab, "Slider").AddComponent<Slider>();
		roller.slider.t = roller.slider.transform;
		roller.slider.roller = roller;

		GameObject row = GameObject.CreatePrefab("ShopItem");
		ShopItemHelper helper = Row(row);
		if (rowHasItem) row.AddComponent<ShopFreeResItem>().shopItemHelper = helper;

		TContent content = tab.AddComponent<TContent>();
		typeof(TContent).GetField("roller").SetValue(content, roller);
		typeof(TContent).GetField(rowHasItem ? "freeResItemPrefab" : "itemPrefab").SetValue(content, row);
		tab.SetActive(true);
		tab.SetActive(true);
		return roller;
	}

	// A row's helper with the buy button that the row's Init points at the row.
	static ShopItemHelper Row(GameObject row)
	{
		ShopItemHelper helper = row.AddComponent<ShopItemHelper>();
		helper.btn = StoreScene.ClickButton<BasicButton>(row, "Button");
		helper.btn.methodToCall = "BuyItem";
		return helper;
	}

	static void Press(MonoBehaviour row)
	{
		StoreScene.Settle();
		((ShopItem)row).shopItemHelper.btn.OnClick(Vector2.zero);
		EngineHost.Run(30);
	}

	// The store answers unpaid, so the pack pays nothing; once the test pays it, it pays its
	// diamonds.
	[Fact]
	public void DiamondPackPaysOnlyWhenPaid()
	{
		MonoBehaviour pack = Tab<ShopDiamondContent, DiamondRoller>(false).itemElements[0];
		int diamonds = PlayerData.diamonds;

		Press(pack);
		Assert.Equal(diamonds, PlayerData.diamonds);
		Unibiller.TestPayNextPurchase("diamond");
		Press(pack);
		Assert.Equal(diamonds + GameDataHolder.shopDiamondItems[0].shopItemPurchaseItemAmount[0], PlayerData.diamonds);
	}

	// A video watched from the free resources tab pays the row's reward: diamonds, a boost reward
	// (item ids 4 to 6) pays that boost, and energy the amount of the player's tier (2 on tier 4).
	[Fact]
	public void FinishedRewardedVideoPaysItsReward()
	{
		scene.ItemBar();
		int tier = PlayerPrefsController.prefsContainer.latestTier;
		PlayerPrefsController.prefsContainer.latestTier = 4;
		Roller tab = Tab<ShopFreeResContent, Roller>(true);
		string unit = ParameterManager.Instance.Get("ads_mopub_fs_video");
		int diamonds = PlayerData.diamonds;
		int energy = PlayerData.energy;

		MoPub.FillRewardedVideo(unit);
		Press(tab.itemElements[1]);
		Assert.Equal(diamonds + GameDataHolder.shopFreeResourceItems[1].shopItemPurchaseItemAmount[0], PlayerData.diamonds);

		ShopItemData gold = GameDataHolder.shopFreeResourceItems[2];
		int stunGrenades = PlayerData.GetItem(1);
		gold.shopItemPurchaseItemIDs[0] = 5;
		try
		{
			EngineHost.Run(90);
			MoPub.FillRewardedVideo(unit);
			Press(tab.itemElements[2]);
			Assert.Equal(stunGrenades + gold.shopItemPurchaseItemAmount[0], PlayerData.GetItem(1));

			PlayerData.energy = 5;
			EngineHost.Run(90);
			MoPub.FillRewardedVideo(unit);
			Press(tab.itemElements[3]);
			Assert.Equal(7, PlayerData.energy);
		}
		finally
		{
			gold.shopItemPurchaseItemIDs[0] = 3;
			PlayerData.SetItem(1, stunGrenades);
			PlayerData.energy = energy;
			PlayerPrefsController.prefsContainer.latestTier = tier;
		}
	}

	// A refill bought with diamonds takes the price of the missing share of energy and fills
	// the bar; unlimited energy comes only once the store is paid, and then spending takes none.
	[Fact]
	public void EnergyTabRefillsWithDiamondsAndSellsUnlimitedEnergy()
	{
		int energy = PlayerData.energy;
		scene.MenuBars(Global.MenuPages.ShopEnergy);
		PlayerData.energy = 4;
		PlayerData.SetDiamonds(100);
		try
		{
			GameObject tab = StoreScene.Child(scene.root, "ShopEnergy");
			tab.SetActive(false);
			ShopEnergyContent content = tab.AddComponent<ShopEnergyContent>();
			content.containers = Enumerable.Range(0, 3).Select(i => Row(StoreScene.Child(tab, "Item" + i)).gameObject).ToArray();
			tab.SetActive(true);

			Press(content.containers[2].GetComponent<ShopItemEnergy>());
			StoreScene.Settle();
			StoreScene.ActivePopup.buttons[0].button.script.OnClick(Vector2.zero);
			EngineHost.Step();
			Assert.Equal(100 - (int)(GameDataHolder.shopEnergyItems[2].shopItemCost * 0.6f), PlayerData.diamonds);
			Assert.Equal(Global.maximumEnergy, PlayerData.energy);

			ShopItem unlimited = content.containers[1].GetComponent<ShopItemEnergy>();
			Press(unlimited);
			Assert.False(PlayerData.unlimitedEnergy);
			Unibiller.TestPayNextPurchase("unlimitedEnergy");
			Press(unlimited);
			Assert.True(PlayerData.unlimitedEnergy);
			PlayerData.SpentEnergy(3, 1, MissionModes.Mission);
			Assert.Equal(Global.maximumEnergy, PlayerData.energy);
		}
		finally
		{
			PlayerData.unlimitedEnergy = false;
			PlayerData.energy = energy;
		}
	}
}
