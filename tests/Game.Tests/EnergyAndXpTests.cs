using System;
using MIVEFEN.LitJson;
using MIVEFEN.ProjectModificators;
using UnityEngine;
using Xunit;

// Energy spent on a mission and given back by the refill timer, unlimited energy as bought,
// and the XP that raises the rank.
public class EnergyAndXpTests : IDisposable
{
	readonly string player;

	public EnergyAndXpTests()
	{
		TestGame.Start();
		player = JsonMapper.ToJson(PlayerPrefsController.prefsContainer);
		PlayerData.unlimitedEnergy = false;
		PlayerData.energy = Global.maximumEnergy;
	}

	public void Dispose()
	{
		EngineHost.frameTime = 1f / 30f;
		PlayerPrefsController.prefsContainer = JsonMapper.ToObject<PrefsContainer>(player);
		PlayerData.energy = Global.maximumEnergy;
	}

	static GameMissionData Mission(int id)
	{
		return new GameMissionData(GameDataHolder.missions[id], MissionModes.Mission);
	}

	[Fact]
	public void AMissionSpendsItsEnergyAndTheTimerGivesItBack()
	{
		GameMissionData mission = Mission(10);
		PlayerData.SpentEnergy(mission.energyCost, mission.mapGroupID, mission.type);
		Assert.Equal(Global.maximumEnergy - 2, PlayerData.energy);

		EngineHost.frameTime = 1f;
		EngineHost.Run(ModificatorsManager.Instance.GetInt("EnergyRefillTime") - 5);
		Assert.Equal(Global.maximumEnergy - 2, PlayerData.energy);
		EngineHost.Run(10);
		Assert.Equal(Global.maximumEnergy - 1, PlayerData.energy);
	}

	// The refill start is kept in PlayerPrefs, so the next start counts the time the game was away:
	// 2 refills and 100 seconds of 600 done.
	[Fact]
	public void TimeAwayIsRefilledAtTheNextStart()
	{
		int refill = ModificatorsManager.Instance.GetInt("EnergyRefillTime");
		PlayerData.energy = 5;
		EnergyManager.instance.StopAllCoroutines();
		EnergyManager.energyTimerActive = false;
		PlayerPrefs.SetString(EnergyManager.refillStartTimePrefs, DateTime.Now.AddSeconds(-2 * refill - 100).ToString());

		EnergyManager.StartEnergyTimer();
		Assert.Equal(7, PlayerData.energy);
		EngineHost.frameTime = 1f;
		EngineHost.Run(refill - 110);
		Assert.Equal(7, PlayerData.energy);
		EngineHost.Run(20);
		Assert.Equal(8, PlayerData.energy);
	}

	// The same time away with the game sent to the background: the resume counts it.
	[Fact]
	public void TimeAwayInTheBackgroundIsRefilledAtTheResume()
	{
		int refill = ModificatorsManager.Instance.GetInt("EnergyRefillTime");
		PlayerData.energy = 5;
		EnergyManager.instance.StopAllCoroutines();
		EnergyManager.energyTimerActive = false;
		PlayerPrefs.DeleteKey(EnergyManager.refillStartTimePrefs);
		EnergyManager.StartEnergyTimer();
		EngineHost.Run(30);

		EngineHost.SendToAll("OnApplicationPause", true);
		PlayerPrefs.SetString(EnergyManager.refillStartTimePrefs, DateTime.Now.AddSeconds(-2 * refill - 100).ToString());
		EngineHost.SendToAll("OnApplicationPause", false);
		Assert.Equal(7, PlayerData.energy);
	}

	[Fact]
	public void EnergyStaysBetweenZeroAndTheMaximum()
	{
		PlayerData.SpentEnergy(Global.maximumEnergy + 5, 1, MissionModes.Mission);
		Assert.Equal(0, PlayerData.energy);
		Assert.True(EnergyManager.energyTimerActive);

		PlayerData.AddEnergy(Global.maximumEnergy + 5);
		Assert.Equal(Global.maximumEnergy, PlayerData.energy);
		Assert.False(EnergyManager.energyTimerActive);
	}

	// The store answers unpaid unless the test pays; only the paid purchase stops the spending.
	[Fact]
	public void EnergyIsSpentUntilUnlimitedEnergyIsBought()
	{
		bool ads = AdManager.AdsAvailable;
		ShopController.Purchase("unlimitedEnergy");
		EngineHost.Run(30);
		PlayerData.SpentEnergy(3, 1, MissionModes.Mission);
		Assert.Equal(Global.maximumEnergy - 3, PlayerData.energy);

		Unibiller.TestPayNextPurchase("unlimitedEnergy");
		ShopController.Purchase("unlimitedEnergy");
		EngineHost.Run(30);
		PlayerData.SpentEnergy(3, 1, MissionModes.Mission);
		Assert.Equal(Global.maximumEnergy, PlayerData.energy);
		AdManager.AdsAvailable = ads;
	}

	// The rank goes up when the XP reaches the next row's total in the playerranks table (100 for
	// rank 2). The level-up popup needs PopupHelper's scene objects, which tests don't build; while
	// another popup animates PopupHelper leaves it out, as the game does.
	[Fact]
	public void MissionXpOverTheThresholdRaisesTheRank()
	{
		GameObject topBarObject = new GameObject("TopBar");
		TopBarController topBar = topBarObject.AddComponent<TopBarController>();
		topBar.experienceBar = new GameObject("XpBar").AddComponent<BarMaskNew>();
		topBar.energyBar = new GameObject("EnergyBar").AddComponent<BarMaskNew>();
		GameObject postGame = new GameObject("PostGame");
		postGame.SetActive(false);
		PostGameController.instance = postGame.AddComponent<PostGameController>();
		int animations = PopupHelper.popupAnimationCount;
		PopupHelper.popupAnimationCount = 1;
		int xp = Mission(1).xpSuccess;
		PlayerData.rank = 1;
		PlayerData.xp = 99 - xp;
		PlayerData.energy = 3;

		ExperienceHelper.AddExperienceQuick(xp, null, null);
		EngineHost.Run(2);
		Assert.Equal(1, PlayerData.rank);
		ExperienceHelper.AddExperienceQuick(xp, null, null);
		EngineHost.Run(2);
		Assert.Equal(2, PlayerData.rank);
		Assert.Equal(Global.maximumEnergy, PlayerData.energy);

		PopupHelper.popupAnimationCount = animations;
		LevelUpPopupController.onClaim = null;
		PostGameController.instance = null;
		UnityEngine.Object.DestroyImmediate(postGame);
		UnityEngine.Object.DestroyImmediate(topBarObject);
		UnityEngine.Object.DestroyImmediate(topBar.experienceBar.gameObject);
		UnityEngine.Object.DestroyImmediate(topBar.energyBar.gameObject);
	}
}
