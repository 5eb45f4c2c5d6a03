using System.Collections.Generic;
using System.Globalization;
using MIVEFEN.ProjectModificators;
using Xunit;

// Content tables: the start loads every table of src/Resources/Raw and the modificator config
// (GameDataHolder.Init); the lookups answer with the values of their rows.
public class ContentTablesTests
{
	[Fact]
	public void LookupsAnswerWithTheValuesOfTheirRows()
	{
		TestGame.Start();
		Mission mission = GameDataHolder.GetMission(1);
		Assert.Equal(DayTime.Day, mission.season);
		Assert.Equal(120, mission.timeForKill);
		Assert.Equal("levelDescription_1", mission.descriptionNo);
		Assert.Equal(2, mission.targetEnemy.enemyID);
		Assert.Equal(70, GameDataHolder.GetGun(16).damage);
		Assert.Equal(144, GameDataHolder.GetGunMaxDmg(0));
		Assert.Equal("extraGold", GameDataHolder.GetShopItem(ShopItemTypes.ShopGold, 3).iapID);
		Assert.Equal(500, ModificatorsManager.Instance.GetInt("StartGoldAmount"));

		// The tables' decimals read the same on a device whose culture writes them with a comma.
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			GameDataHolder.LoadGuns();
			Assert.Equal(2.5f, GameDataHolder.GetGun(1).reloadTime);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
			GameDataHolder.LoadGuns();
		}

		// The diamond packs come from the discounted rows while that offer runs.
		SpecialOfferManager.SpecialOfferType offer = SpecialOfferManager.activeOffer;
		try
		{
			SpecialOfferManager.activeOffer = SpecialOfferManager.SpecialOfferType.None;
			Assert.Equal("extraDiamond", GameDataHolder.GetDiamondItem(3).iapID);
			SpecialOfferManager.activeOffer = SpecialOfferManager.SpecialOfferType.DiamondDiscount;
			Assert.Equal("extraDiamondDiscount", GameDataHolder.GetDiamondItem(3).iapID);
		}
		finally
		{
			SpecialOfferManager.activeOffer = offer;
		}

		// The enemies whose bundles each map needs (GetEnemiesList reads them for the loader).
		Assert.Equal(new[] { 13 }, GameDataHolder.enemiesOnMap[100]);
		Assert.Equal(new[] { 1, 5, 6, 7, 8, 14 }, GameDataHolder.enemiesOnMap[2]);
	}

	[Fact]
	public void MissingIdsAndWrongRowsBehaveAsTheCodeSays()
	{
		TestGame.Start();
		Assert.Throws<KeyNotFoundException>(() => GameDataHolder.GetMission(999));
		Assert.Throws<KeyNotFoundException>(() => GameDataHolder.GetGunMaxDmg(14));
		Assert.Null(GameDataHolder.GetShopItem((ShopItemTypes)99, 0));
		Assert.Equal(0, ModificatorsManager.Instance.GetInt("NoSuchModificator"));

		// "#IGNORE" skips a row, "#EOF" ends the table, empty pieces of a list are left out.
		try
		{
			GameDataHolder.LoadEnemiesOnMap(TSVData.GetDataFromTSVText("enemiesonmap\t\nmapID\tenemies\n#IGNORE\t9\n100\t13;;4;\n#EOF\t\n1\t2", 1, 2));
			Assert.Equal(new[] { 100 }, GameDataHolder.enemiesOnMap.Keys);
			Assert.Equal(new[] { 13, 4 }, GameDataHolder.enemiesOnMap[100]);
		}
		finally
		{
			GameDataHolder.LoadEnemiesOnMap();
		}
	}
}
