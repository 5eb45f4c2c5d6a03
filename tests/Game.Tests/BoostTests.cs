using MIVEFEN.ProjectModificators;
using UnityEngine;
using Xunit;

// Boosts, the boost bar, heat vision and the timelines that scale time, in a started
// mission (RifleScene) where they need one.
public class BoostTests
{
	// The crystal bullet makes the next shot stronger and silent and is spent with it; the stun
	// grenade flashes the screen and stuns the enemies, which counts as an alert.
	[Fact]
	public void BoostsAreSpentAndTakeEffect()
	{
		RifleScene scene = RifleScene.Start();
		int crystals = PlayerData.GetItem(2), grenades = PlayerData.GetItem(1);
		try
		{
			PlayerData.SetItem(2, 1);
			scene.enemy.stats.hp = 1000f;
			GameController.instance.crystalBulletControl.Use();
			Assert.Equal(0, PlayerData.GetItem(2));
			scene.Aim(scene.Head);
			scene.weapon.TryShoot();
			EngineHost.Step();
			Assert.Equal(1000f - GameDataHolder.guns[1].damage * ModificatorsManager.Instance.GetFloat("CrystalBulletModDmg") * ModificatorsManager.Instance.GetFloat("SM_AllHeadShotDmgChange"), scene.enemy.stats.hp);
			Assert.False(GameStatusHolder.crystalBulletActive);
			Assert.False(AlertManager.Instance.IsAlerted);

			PlayerData.SetItem(1, 1);
			GameController.instance.stunGrenadeControl.Use();
			EngineHost.Step();
			Assert.Equal(0, PlayerData.GetItem(1));
			Assert.True(GUIController.instance.flashBG.enabled);
			Assert.True(AlertManager.Instance.IsAlerted);
			Assert.Empty(scene.errors);
		}
		finally
		{
			PlayerData.SetItem(2, crystals);
			PlayerData.SetItem(1, grenades);
			scene.Destroy();
		}
	}

	// Boosts given to the player show on the boost bar, which counts up to the new amount.
	[Fact]
	public void BoostBarCountsUpToTheBoostsGiven()
	{
		TestGame.Start();
		Global.MenuPages page = Global.ActivePage;
		int grenades = PlayerData.GetItem(1);
		GameObject go = new GameObject("ItemBar");
		go.SetActive(false);
		ItemBar bar = go.AddComponent<ItemBar>();
		bar.stateListener = go.AddComponent<StateListener>();
		bar.itemBarAnimationHelper = go.AddComponent<AnimationHelper>();
		bar.itemBarAnimationHelper.anim = go.AddComponent<Animation>();
		bar.itemBarAnimationHelper.anim.AddClip(new AnimationClip(), "SlideInBarTop");
		bar.itemBarAnimationHelper.anim.AddClip(new AnimationClip(), "SlideOutBarTop");
		bar.scaleCurve = AnimationCurve.Linear(0f, 0f, 1f, 0f);
		bar.crystalBullet = Label(go, "Crystal");
		bar.stunGrenade = Label(go, "Grenade");
		bar.recharger = Label(go, "Recharger");
		go.SetActive(true);
		try
		{
			Global.ActivePage = Global.MenuPages.Ingame;
			PlayerData.SetItem(1, 3);
			PlayerData.AddToItemWithBar(1, 2, true);
			Assert.Equal(5, PlayerData.GetItem(1));
			Assert.Equal("3", bar.stunGrenade.display.text);
			EngineHost.Run(30);
			Assert.Equal("5", bar.stunGrenade.display.text);
		}
		finally
		{
			Global.ActivePage = page;
			PlayerData.SetItem(1, grenades);
			Object.Destroy(go);
			EngineHost.Step();
		}
	}

	// Heat vision turned on while zoomed shows the heat look (the shaders' _infraColor alpha) and
	// hides what it should hide; its time drains on the Global timeline, at half speed when that
	// runs at half speed; zooming out turns it off.
	[Fact]
	public void HeatVisionSwitchesOnAndOffAndDrainsOnTheGlobalTimeline()
	{
		RifleScene scene = RifleScene.Start();
		GameObject bush = new GameObject("Bush");
		try
		{
			InfraObject infraObject = bush.AddComponent<InfraObject>();
			infraObject._renderer = bush.AddComponent<MeshRenderer>();
			infraObject.disableOnInfra = true;
			InfraVisionHelper heatVision = InfraVisionHelper.instance;
			scene.ZoomIn();
			heatVision.Click();
			Assert.Equal(1f, heatVision.infra.a);
			Assert.False(infraObject._renderer.enabled);

			float time = heatVision.infravisionTimer;
			PersistentSingleton<TimeManager>.Instance.SetTimeScale(TimeManager.Timelines.Global, 0.5f);
			EngineHost.Run(30);
			Assert.Equal(time - 0.5f, heatVision.infravisionTimer, 3);

			scene.weapon.Zoom();
			EngineHost.Run(30);
			Assert.Equal(ZoomStatus.UnZoomed, scene.weapon.zoomStatus);
			Assert.Equal(0f, heatVision.infra.a);
			Assert.True(infraObject._renderer.enabled);
			Assert.Empty(scene.errors);
		}
		finally
		{
			Object.Destroy(bush);
			scene.Destroy();
		}
	}

	static StringLabel Label(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		StringLabel label = go.AddComponent<StringLabel>();
		label.display = go.AddComponent<TextMesh>();
		return label;
	}
}
