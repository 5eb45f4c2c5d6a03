using System.Collections.Generic;
using MIVEFEN.ProjectModificators;
using UnityEngine;
using Xunit;

// The rifle in a started mission (RifleScene). The rifle's animator controller is not in
// the source, so the tests play its part: they enter its states, whose WeaponBehaviour calls the
// weapon, and send the reload clip's event.
public class RifleTests
{
	[Fact]
	public void ShotAtTheHeadDoesTheGunsDamageTimesTheHeadModifierAndPaysTheHeadGold()
	{
		RifleScene scene = RifleScene.Start();
		try
		{
			scene.enemy.stats.hp = 1000f;
			int ammo = scene.weapon.ammoLeftInMagazine;
			scene.Aim(scene.Head);
			scene.weapon.TryShoot();
			EngineHost.Step();

			int gold = ModificatorsManager.Instance.GetInt("SM_AllHeadShotBonusGold");
			Assert.Equal(1000f - GameDataHolder.guns[1].damage * ModificatorsManager.Instance.GetFloat("SM_AllHeadShotDmgChange"), scene.enemy.stats.hp);
			Assert.Equal(gold, MissionProgressController.headShotsBonus);
			Assert.Contains("+" + gold, Object.FindObjectOfType<HitInfoCloud>().label.display.text);
			Assert.Equal(ammo - 1, scene.weapon.ammoLeftInMagazine);
			Assert.Empty(scene.errors);
		}
		finally
		{
			scene.Destroy();
		}
	}

	[Fact]
	public void ShotThatMissesLeavesTheEnemyAlone()
	{
		RifleScene scene = RifleScene.Start();
		try
		{
			scene.enemy.stats.hp = 1000f;
			int ammo = scene.weapon.ammoLeftInMagazine;
			scene.Aim(scene.Head + Vector3.right * 3f);
			scene.weapon.TryShoot();
			EngineHost.Step();

			Assert.Equal(1000f, scene.enemy.stats.hp);
			Assert.Equal(0, MissionProgressController.headShotsBonus);
			Assert.Null(Object.FindObjectOfType<HitInfoCloud>());
			Assert.Equal(ammo - 1, scene.weapon.ammoLeftInMagazine);
			Assert.Empty(scene.errors);
		}
		finally
		{
			scene.Destroy();
		}
	}

	// The mission's last kill plays the kill cam: the bullet flies to the hit, the close-up takes
	// over, the hit kills the enemy and the kill cam ends.
	[Fact]
	public void KillingShotPlaysTheKillCamUntilTheEnemyDies()
	{
		RifleScene scene = RifleScene.Start();
		try
		{
			scene.enemy.stats.hp = 100f;
			scene.Aim(scene.Head);
			scene.weapon.TryShoot();

			Assert.NotNull(GameObject.Find("KillCam"));
			Assert.False(scene.weapon.gameObject.activeSelf);
			Assert.False(scene.enemy.IsDead());
			EngineHost.Run(30);

			Assert.Null(GameObject.Find("KillCam"));
			Assert.True(scene.enemy.IsDead());
			Assert.Equal(1, MissionProgressController.instance.currentKills);
			Assert.Empty(scene.errors);
		}
		finally
		{
			scene.Destroy();
		}
	}

	// With a hunter about to reach the player, the kill cam cuts the close-up and goes back to the
	// first person view.
	[Fact]
	public void KillCamAtAHunterTooCloseEndsInTheFirstPersonView()
	{
		RifleScene scene = RifleScene.Start(10f);
		try
		{
			scene.enemy.stats.hp = 100f;
			scene.enemy.stats.type = TypesOfEnemies.Hunter;
			scene.Aim(scene.Head);
			scene.weapon.TryShoot();
			Assert.False(scene.weapon.gameObject.activeSelf);
			EngineHost.Run(30);

			Assert.Null(GameObject.Find("KillCam"));
			Assert.True(scene.enemy.IsDead());
			Assert.True(scene.weapon.gameObject.activeSelf);
			Assert.True(scene.cameras.fpsCloseDistanceCamera.enabled);
			Assert.Empty(scene.errors);
		}
		finally
		{
			scene.Destroy();
		}
	}

	[Fact]
	public void ReloadRefillsTheMagazine()
	{
		RifleScene scene = RifleScene.Start();
		try
		{
			scene.weapon.ammoLeftInMagazine = 1;
			scene.weapon.Reload();
			Assert.Equal(Weapon.WeaponState.Reload, scene.weapon.weaponState);
			scene.Animate("WeaponBase.ReloadUnzoomed", "ReloadState");
			scene.weapon.weaponAnimator.SendMessage("ReloadComplete");
			scene.Animate("WeaponBase.Idle", "IdleState");

			Assert.Equal(GameDataHolder.guns[1].clipSize, scene.weapon.ammoLeftInMagazine);
			Assert.Equal(Weapon.WeaponState.Idle, scene.weapon.weaponState);
			// On land the rifle keeps its normal magazine model.
			WeaponMagazines magazines = scene.weapon.GetComponent<WeaponMagazines>();
			Assert.NotNull(magazines.Normal);
			Assert.True(magazines.Water == null);
			Assert.Empty(scene.errors);
		}
		finally
		{
			scene.Destroy();
		}
	}

	// Zooming in narrows the player's view while the scope comes up; zoomed, the scope's view
	// follows the gun's zoom curve as the knob turns, and the view sways and aims slower.
	[Fact]
	public void ZoomNarrowsTheViewAndTheKnobZoomsTheScope()
	{
		RifleScene scene = RifleScene.Start();
		try
		{
			Assert.Equal(Global.fpsCameraFOV, scene.cameras.fpsCloseDistanceCamera.fieldOfView);
			scene.ZoomIn();
			EngineHost.Run(30);

			AnimationCurve zoomFov = scene.mission.gunController.zoomFovCurve;
			Assert.Equal(ZoomStatus.Zoomed, scene.weapon.zoomStatus);
			Assert.True(scene.cameras.fpsCloseDistanceCamera.fieldOfView < Global.fpsCameraFOV);
			Assert.Equal(zoomFov.Evaluate(2f), scene.cameras.zoomCamera.fieldOfView, 1);

			// A drag of 4 turns the knob by 4 times Gun_Zoom_Speed_1 / 40, from zoom 2 to 4.
			scene.knob.OnTouchDrag(new Vector2(0f, 4f));
			EngineHost.Run(30);
			Assert.Equal("4.00X", scene.knob.zoomValue.display.text);
			Assert.Equal(zoomFov.Evaluate(4f), scene.cameras.zoomCamera.fieldOfView, 1);

			// Zoomed, the view sways by the gun's stability and aims slower the narrower it is.
			Assert.True(scene.fps.Noise);
			Assert.Equal((100 - GameDataHolder.guns[1].stability) / ModificatorsManager.Instance.GetFloat("swayAmount"), scene.fps.swayController.m_BaseSwayAmount);
			Assert.Equal(ModificatorsManager.Instance.GetFloat("ZoomedAimSensitivityMult") * scene.cameras.zoomCamera.fieldOfView, scene.fps.sensitivityXMult, 3);
			Assert.Empty(scene.errors);
		}
		finally
		{
			scene.Destroy();
		}
	}

	// The DRC casts the rifle's hit detection is built on: the cast over every enemy's hit boxes
	// answers the head, and the bone closest to a hit is the one the hit's barycentric
	// coordinates point to.
	[Fact]
	public void DrcCastsFindTheHitZoneAndTheBoneNearestTheHit()
	{
		RifleScene scene = RifleScene.Start();
		try
		{
			DRCHitInfo[] hits = new DRCHitInfo[0];
			Vector3 eye = scene.cameras.fpsCloseDistanceCamera.transform.position;
			Assert.True(DRCS.RayCastAllOptimized(new DRCRay(eye, scene.Head - eye), 100f, ref hits, false));
			Assert.Equal("HeadShot", Assert.Single(hits).drcTag);
		}
		finally
		{
			scene.Destroy();
		}

		GameObject model = new GameObject("Triangle");
		try
		{
			Vector3[] corners = { Vector3.zero, Vector3.right, Vector3.up };
			Transform[] bones = new Transform[3];
			Matrix4x4[] bindposes = new Matrix4x4[3];
			BoneWeight[] weights = new BoneWeight[3];
			for (int i = 0; i < 3; i++)
			{
				bones[i] = new GameObject("Bone" + i).transform;
				bones[i].SetParent(model.transform, false);
				bones[i].localPosition = corners[i];
				bindposes[i] = bones[i].worldToLocalMatrix;
				weights[i] = new BoneWeight { boneIndex0 = i, weight0 = 1f };
			}
			SkinnedMeshRenderer skin = model.AddComponent<SkinnedMeshRenderer>();
			skin.sharedMesh = new Mesh { vertices = corners, triangles = new[] { 0, 1, 2 }, boneWeights = weights, bindposes = bindposes };
			skin.bones = bones;
			model.SetActive(false);
			DRCMesh mesh = model.AddComponent<DRCMesh>();
			mesh.rootTransform = model.transform;
			model.SetActive(true);
			mesh.Initialize(skin, model.transform);

			Transform bone;
			Assert.True(mesh.GetClosestBone(0, new Vector3(0.1f, 0.8f, 0.1f), out bone));
			Assert.Same(bones[1], bone);
		}
		finally
		{
			Object.Destroy(model);
			EngineHost.Step();
		}

		// A KD tree's leaf finds a triangle farther than 100 along the ray.
		DRCKDNode tree = new DRCKDNode();
		tree.Init(4, 8);
		tree.Build(new List<KDTriangle> { new KDTriangle(new Vector3(-1f, -1f, 150f), new Vector3(1f, -1f, 150f), new Vector3(0f, 1f, 150f), 0) }, 0);
		DRCHitInfo far = null;
		Assert.True(tree.KDIntersectRay(new Ray(Vector3.zero, Vector3.forward), ref far));
	}

	// The threaded casts answer as the single-threaded ones: with nothing registered, past a hit
	// box whose cast throws on its pool thread, and after casts of other groups in the same frame
	// (the cache, and the flags a cast leaves on the objects).
	[Fact]
	public void DrcThreadedAndCachedCastsAnswerOnlyForTheirOwnObjects()
	{
		RifleScene scene = RifleScene.Start();
		DRCS drcs = Object.FindObjectOfType<DRCS>();
		List<DRCM> registered = DRCS.DRCSObjects;
		GameObject broken = new GameObject("Broken");
		try
		{
			DRCS.UseMT = true;
			Vector3 eye = scene.cameras.fpsCloseDistanceCamera.transform.position;
			Vector3 past = scene.Head + (scene.Head - eye).normalized;
			DRCRay ray = new DRCRay(eye, scene.Head - eye);
			DRCHitInfo hit = null;
			DRCHitInfo[] hits = new DRCHitInfo[0];
			string[] otherGroup = { "other" };

			DRCS.DRCSObjects = new List<DRCM>();
			Assert.False(DRCS.RayCast(ray, 100f, ref hit, false));
			Assert.False(DRCS.SphereCast(0.1f, eye, past, ref hits));
			DRCS.DRCSObjects = registered;

			broken.SetActive(false);
			broken.AddComponent<ThrowingHitBox>().rootTransform = broken.transform;
			broken.SetActive(true);
			DRCS.Add(broken.GetComponent<ThrowingHitBox>());
			Assert.True(DRCS.RayCast(ray, 100f, ref hit, false));
			Assert.Equal("HeadShot", hit.drcTag);

			Assert.True(DRCS.SphereCast(0.1f, eye, past, ref hits));
			Assert.False(DRCS.SphereCast(0.1f, Vector3.Lerp(eye, past, 0.5f), past, ref hits, otherGroup));

			drcs.cachingRays = true;
			Assert.False(DRCS.RayCast(ray, 100f, ref hit, false, otherGroup));
			Assert.True(DRCS.RayCast(ray, 100f, ref hit, false));
			Assert.Equal("HeadShot", hit.drcTag);
		}
		finally
		{
			drcs.cachingRays = false;
			DRCS.UseMT = false;
			DRCS.DRCSObjects = registered;
			Object.Destroy(broken);
			scene.Destroy();
		}
	}

	// A hit box whose threaded ray cast fails, as one whose mesh data is broken does.
	class ThrowingHitBox : DRCM
	{
		public override void PreProcessRCMT(DRCRay _ray, float distance)
		{
			ToProcess = true;
		}

		public override void RayCastRCMT(DRCRay _ray, float distance)
		{
			throw new System.InvalidOperationException("broken mesh");
		}
	}
}
