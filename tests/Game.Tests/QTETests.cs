using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using MIVEFEN.ProjectModificators;

// The QTE: a hunter's attack hands it to the QTE manager, which runs the pre-part, the tap
// stage, the break and the shot, and ends in the hunter's death or the player's.
public class QTETests
{
	// The scene's QTE parts share one GUI, one pair of QTE cameras, one aim controller and the
	// game's hero; each part's other references are objects of its own. The config asset's timelines
	// carry the events the editor set: the pre-part switches to the QTE cameras, shows the GUI
	// and the tap button; the success part fires the shot and gives the game back.
	static void BuildQTE(QTEManager qte)
	{
		qte.qteGUI = Part<QTEGui>(qte);
		qte.part1Manager = Part<QTEPart1Manager>(qte);
		qte.part2Manager = Part<QTEPart2Manager>(qte);
		qte.preparePart1Manager = Part<QTEPreparePart1Manager>(qte);
		Dictionary<Type, Component> shared = new Dictionary<Type, Component>
		{
			{ typeof(QTEManager), qte },
			{ typeof(QTEGui), qte.qteGUI },
			{ typeof(QTECamera), Part<QTECamera>(qte) },
			{ typeof(QTEAimController), Part<QTEAimController>(qte) },
			{ typeof(HeroAim), GameController.instance.inGameHeroModel },
		};
		// The GUI's rings, each an object of its own.
		QTEGui gui = qte.qteGUI;
		gui.successZoneRenderer = Ring(gui, "SuccessZone");
		gui.rimProgressRenderer = Ring(gui, "RimProgress");
		gui.timeLeftRenderer = Ring(gui, "TimeLeft");
		gui.part2CircleRenderer = Ring(gui, "Part2Circle");
		foreach (Component part in new Component[] { qte.qteGUI, shared[typeof(QTECamera)], shared[typeof(QTEAimController)],
			qte.prePartManager, qte.zoomedPrePartManager, qte.part1Manager, qte.breakPartManager, qte.part2Manager, qte.deathPart,
			qte.successPartManager, qte.successPartNextQTEManager, qte.preparePart1Manager })
		{
			for (Type type = part.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
			foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				if (shared.ContainsKey(f.FieldType) && f.GetValue(part) as UnityEngine.Object == null) f.SetValue(part, shared[f.FieldType]);
			}
			GameScene.Wire(part, 2);
		}
		foreach (AlphaPulseMultiple pulse in new[] { gui.aimRenderers, gui.tapButton, gui.shootButton })
		{
			AlphaPulseSpriteRenderer sprite = MissionScene.Add<AlphaPulseSpriteRenderer>(pulse, "Sprite");
			sprite._renderer = sprite.gameObject.AddComponent<SpriteRenderer>();
			pulse.renderers = new AlphaPulse[] { sprite };
		}
		foreach (MonoBehaviour m in qte.GetComponentsInChildren<MonoBehaviour>(true)) MissionScene.Serialized(m);
		gui.config.fadeAnim = new CurveAnimSimple();
		gui.config.sizeAnim = new CurveAnimSimple();
		gui.config.successBarAnim = new CurveAnimSimple();
		gui.tapButtonConfig.sizeAnim = new CurveAnimSimple();
		gui.tapButtonFadeConfig.sizeAnim = new CurveAnimSimple();
		gui.shootButtonConfig.sizeAnim = new CurveAnimSimple();
		gui.part2CircleConfig.sizeAnim = new CurveAnimSimple();
		gui.part2CircleConfig.colorAnim = new CurveAnimSimple();
		foreach (Component c in new[] { qte.qteGUI, shared[typeof(QTECamera)], shared[typeof(QTEAimController)] }) c.gameObject.SetActive(true);
		qte.prePartManager.weaponBezierSetup = new QTEPrePartManager.BezierSetup[4];
		for (int i = 0; i < 4; i++) qte.prePartManager.weaponBezierSetup[i].bezierPoint = qte.prePartManager.fpsCamHolder;
		Events(qte.prePartManager.prePartEvents, qte.prePartManager.SwitchCamera, qte.ShowQteGUI, qte.ShowTapButtonGUI);
		Events(qte.successPartManager.successAnim, qte.BulletHit, qte.successPartManager.SwitchCamera);

		QTEConfiguration config = qte.qteConfig = ScriptableObject.CreateInstance<QTEConfiguration>();
		foreach (FieldInfo f in typeof(QTEConfiguration).GetFields())
		{
			if (f.FieldType == typeof(CurveAnim) || f.FieldType == typeof(CurveAnimSimple)) f.SetValue(config, Activator.CreateInstance(f.FieldType));
		}
		config.fovSkips = new QTEConfiguration.FovSkip[0];
		config.prePartTime = config.part1Time = config.part2Time = config.successPartTime = config.deathTime = 1f;
		config.breakPartTime = 0.5f;
		config.breakPartSlow = 0.1f;
		config.prePartEndCamFov = 40f;
		config.part1EndCamFov = 50f;
		config.prePartCamSwitchFov = 30f;
	}

	static Renderer Ring(QTEGui gui, string name)
	{
		MeshRenderer ring = MissionScene.Add<MeshRenderer>(gui, name);
		ring.sharedMaterial = new Material((Shader)null);
		return ring;
	}

	// An object of the QTE, switched off until its references are set.
	static T Part<T>(QTEManager qte) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		go.transform.SetParent(qte.transform, false);
		return go.AddComponent<T>();
	}

	// A curve's events, one after the other over its time.
	static void Events(CurveAnim anim, params UnityAction[] actions)
	{
		anim.events = new CurveAnim.CurveEvent[actions.Length];
		for (int i = 0; i < actions.Length; i++)
		{
			anim.events[i] = new CurveAnim.CurveEvent { time = (i + 1f) / (actions.Length + 1f), action = new UnityEvent() };
			anim.events[i].action.AddListener(actions[i]);
		}
	}

	static GroundNavPointEnemyController ChargingHunter(MissionScene scene)
	{
		GroundNavPointEnemyController hunter = EnemyAITests.StartHuntersMission(scene);
		BuildQTE(QTEManager.instance);
		MissionScene.Wire(GUIController.instance, "powerRechargerButton", "crystalBulletButton", "stunGrenadeButton");
		MissionScene.Wire(Weapon.instance, "qteDesiredStartTr");
		// The model's organ: the heart, the one the QTE picks.
		GameObject organ = new GameObject("Heart");
		organ.SetActive(false);
		organ.transform.SetParent(hunter.properties.transform, false);
		DRCM heart = organ.AddComponent<DRCM>();
		heart.hitboxType = HitBoxType.HeartShot;
		heart.rootTransform = hunter.transform;
		heart.enemyController = hunter;
		organ.SetActive(true);
		hunter.properties.organs = new[] { heart.gameObject };
		hunter.properties.organHitboxes = new[] { heart };
		EngineHost.Run(60);
		Weapon.instance.TryShoot();
		MissionScene.RunUntil(() => QTEManager.instance.GetCurrentQTEEnemy() == hunter, 900);
		return hunter;
	}

	// The post-game's singletons and popups, with no popup animating.
	// No tap fills the ring: the tap stage fails, the death part plays and the mission goes to
	// the fail screen, killed by the hunter.
	[Fact]
	public void AQTEWithoutTapsEndsInDeath()
	{
		using (MissionScene scene = new MissionScene())
		{
			GroundNavPointEnemyController hunter = ChargingHunter(scene);
			GameScene.WirePersistent();
			GameStatusHolder.loseReason = GameStatusHolder.LoseReason.NotDefined;

			MissionScene.RunUntil(() => QTEManager.instance.deathPart.gameObject.activeSelf, 200);
			Assert.False(QTEManager.instance.breakPartManager.gameObject.activeSelf);
			MissionScene.RunUntil(() => GameStatusHolder.loseReason == GameStatusHolder.LoseReason.KilledByPredator, 200);
			Assert.Empty(scene.errors);
		}
	}

	// A charging hunter wounded so that the heart shot kills, with the skin the shot's ray meets
	// around the heart.
	static GroundNavPointEnemyController WoundedHunter(MissionScene scene)
	{
		GroundNavPointEnemyController hunter = ChargingHunter(scene);
		GameScene.WirePersistent();
		hunter.stats.hp = HitBoxes.CalculateDamage(hunter, HitBoxType.HeartShot);
		GameObject root = new GameObject("DRCS");
		root.SetActive(false);
		root.transform.SetParent(hunter.transform.parent, false);
		root.AddComponent<DRCS>();
		GamePrefabHolder prefabs = root.AddComponent<GamePrefabHolder>();
		prefabs.bloodPool = root.AddComponent<BloodPool>();
		prefabs.bloodPool.prefab = MissionScene.Prefab<ParticleSystem>("Blood").gameObject;
		prefabs.bloodPool.poolCount = 1;
		root.SetActive(true);
		GameObject skin = new GameObject("Skin");
		skin.SetActive(false);
		skin.transform.SetParent(hunter.transform, false);
		skin.AddComponent<SkinnedMeshRenderer>().sharedMesh = RifleScene.BodyAndHead();
		DRCMesh body = skin.AddComponent<DRCMesh>();
		body.renderComponent = skin.GetComponent<SkinnedMeshRenderer>();
		body.rootTransform = hunter.transform;
		body.TrianglesTags = new List<int> { 2, 2, 2, 2, 3, 3, 3, 3 };
		skin.SetActive(true);
		hunter.properties.organs[0].transform.localPosition = new Vector3(0f, 0.75f, 0f);
		return hunter;
	}

	// Taps fill the ring in the tap stage; after the break one tap while the shrinking ring is in
	// the zone wins: the success part plays, its timeline fires the shot that kills the hunter,
	// and play is handed back.
	[Fact]
	public void AQTEWonByTapsAndAShotInTheZoneKillsTheHunter()
	{
		using (MissionScene scene = new MissionScene())
		{
			GroundNavPointEnemyController hunter = WoundedHunter(scene);
			QTEManager qte = QTEManager.instance;
			MissionScene.RunUntil(() => qte.part1Manager.gameObject.activeSelf, 200);
			MissionScene.RunUntil(() => { qte.QTEButtonTap(); return !qte.part1Manager.gameObject.activeSelf; }, 200);
			Assert.True(qte.breakPartManager.gameObject.activeSelf);
			MissionScene.RunUntil(() => qte.part2Manager.state == QTEPart2Manager.PartState.InShotArea, 200);
			qte.QTEButtonTap();
			Assert.True(qte.successPartManager.gameObject.activeSelf);
			MissionScene.RunUntil(() => qte.GetCurrentQTEEnemy() == null, 200);
			Assert.True(hunter.IsDead());
			Assert.False(qte.deathPart.gameObject.activeSelf);
			Assert.Empty(scene.errors);
		}
	}

	// The shot's zone is the modificators' QTEPart2SuccessRadius scaled by the mission's and the
	// hunter's rows and the required organ; each won QTE of the mission makes the next one's
	// smaller by QTEPenalty, for at most QTEMaxPenalties wins.
	[Fact]
	public void AWonQTEShrinksTheNextQTEsShotZone()
	{
		using (MissionScene scene = new MissionScene())
		{
			PrefsContainer prefs = PlayerPrefsController.prefsContainer;
			int wins = prefs.qteWinCnt, fails = prefs.qteFailCnt;
			prefs.qteWinCnt = prefs.qteFailCnt = 0;
			GroundNavPointEnemyController hunter = WoundedHunter(scene);
			QTEManager qte = QTEManager.instance;
			ModificatorsManager mods = ModificatorsManager.Instance;
			float radius = qte.part2SuccsessRadiusMod, penalty = 1f - mods.GetFloat("QTEPenalty");
			// The hunter is the mission's last kill, with no organ required.
			Assert.Equal(mods.GetFloat("QTEPart2SuccessRadius") * MissionInitializer.instance.thisMission.qtePart2SuccsessRadiusMod
				* hunter.stats.qtePart2SuccsessRadiusMod * (1f + mods.GetFloat("QteOrganModNoReq")) * (1f - mods.GetFloat("QteLastRequiredDinoMod")), radius, 5);
			MissionScene.RunUntil(() => qte.part1Manager.gameObject.activeSelf, 200);
			MissionScene.RunUntil(() => { qte.QTEButtonTap(); return !qte.part1Manager.gameObject.activeSelf; }, 200);
			MissionScene.RunUntil(() => qte.part2Manager.state == QTEPart2Manager.PartState.InShotArea, 200);
			qte.QTEButtonTap();
			// The win is counted; the next QTE's enemy sets the modificators again.
			Assert.Equal(1, GameStatusHolder.missionQTEOccurence);
			qte.UpdateModificators();
			Assert.Equal(radius * penalty, qte.part2SuccsessRadiusMod, 5);
			GameStatusHolder.missionQTEOccurence = 9;
			qte.UpdateModificators();
			Assert.Equal(radius * Mathf.Pow(penalty, mods.GetInt("QTEMaxPenalties")), qte.part2SuccsessRadiusMod, 5);
			MissionScene.RunUntil(() => qte.GetCurrentQTEEnemy() == null, 200);
			prefs.qteWinCnt = wins;
			prefs.qteFailCnt = fails;
		}
	}

	// Killed by a hunter after a kill, with the given diamonds; the loader closes on the
	// respawn offer, and the popup's animations are over.
	static PopupGenericController RespawnOffer(MissionScene scene, int diamonds)
	{
		ChargingHunter(scene);
		GameScene.WirePersistent();
		MissionScene.Wire(GameGUI.instance, "topBarController");
		MissionScene.Wire(GameController.instance, "popupFactory");
		MissionScene.Add<SpriteOneManager>(scene.root.transform, "Sprites");
		Camera camera = MissionScene.Add<Camera>(scene.root.transform, "PopupCamera");
		camera.gameObject.AddComponent<OrthoCam>();
		camera.gameObject.AddComponent<BlendRenderCam>();
		MissionProgressController.instance.currentKills = 1;
		PlayerData.SetDiamonds(diamonds, false);
		GameStatusHolder.loseReason = GameStatusHolder.LoseReason.NotDefined;
		MissionScene.RunUntil(() => GameStatusHolder.loseReason == GameStatusHolder.LoseReason.KilledByPredator, 400);
		EngineHost.Run(70);
		GameScene.LoaderClosed();
		MissionScene.RunUntil(() => Global.animationCounter <= 0 && PopupHelper.popupAnimationCount <= 0, 300);
		return PopupHelper.Instance.activePopupController as PopupGenericController;
	}

	// Paying the restart cost in diamonds takes them, and the game goes on from the loader.
	[Fact]
	public void TheRespawnOfferPaidInDiamondsPutsThePlayerBackInPlay()
	{
		using (MissionScene scene = new MissionScene())
		{
			int diamonds = PlayerData.diamonds;
			PopupGenericController popup = RespawnOffer(scene, 100);
			MenuScene.Tap(popup.buttons[0].button.script);
			MenuScene.Settle();
			EngineHost.Run(30);
			GameScene.LoaderOpened();
			Assert.Equal(100 - MissionInitializer.instance.thisMission.restartCost, PlayerData.diamonds);
			Assert.True(GameController.inGameControlActive);
			Assert.Equal(GameStatusHolder.LoseReason.NotDefined, GameStatusHolder.loseReason);
			Assert.Empty(scene.errors);
			PlayerData.SetDiamonds(diamonds, false);
		}
	}

	// With too few diamonds the offer sells the diamond pack the respawn needs: unpaid, nothing
	// changes; paid, its diamonds come in and the respawn is offered for them.
	[Fact]
	public void WithTooFewDiamondsTheRespawnOfferSellsDiamondsFirst()
	{
		using (MissionScene scene = new MissionScene())
		{
			int diamonds = PlayerData.diamonds;
			PopupGenericController popup = RespawnOffer(scene, 0);
			ShopItemData pack = ShopController.GetBestPurchase(1, MissionInitializer.instance.thisMission.restartCost);
			Assert.Contains(popup.labels, l => l.display.text == "Not enough diamonds to continue.");
			MenuScene.Tap(popup.buttons[0].button.script);
			EngineHost.Run(30);
			Assert.Equal(0, PlayerData.diamonds);
			Assert.False(GameController.inGameControlActive);

			Unibiller.TestPayNextPurchase(pack.iapID);
			MenuScene.Tap(popup.buttons[0].button.script);
			EngineHost.Run(30);
			Assert.Equal(pack.shopItemPurchaseItemAmount[0], PlayerData.diamonds);
			popup = (PopupGenericController)PopupHelper.Instance.activePopupController;
			Assert.Contains(popup.labels, l => l.display.text == "Continue the hunt and keep your progress?");
			Assert.Empty(scene.errors);
			PlayerData.SetDiamonds(diamonds, false);
			ShopController.PurchaseCompleted = null;
		}
	}
}
