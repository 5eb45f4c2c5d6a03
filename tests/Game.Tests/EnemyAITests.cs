using UnityEngine;
using Xunit;

// Enemy AI: the enemies that a mission sets up walk their routes, go on alert at a shot,
// charge the player and attack, and stop for a stun grenade's time.
public class EnemyAITests
{
	// Mission 6 of map 1 (spawner slot 2): the hunter, enemy 6, on route 0, whose third point also
	// leads to two attack points toward the player; a prey decoy, enemy 2, on route 5.
	internal static GroundNavPointEnemyController StartHuntersMission(MissionScene scene)
	{
		BaseNormalSpawner spawner = MissionScene.AddSpawners(1, 2);
		MissionScene.AddRoute(spawner, 0, new[] { new Vector3(-30, 0, 10), new Vector3(-10, 0, 14), new Vector3(10, 0, 12), new Vector3(30, 0, 16) },
			new[] { new Vector3(6, 0, -6), new Vector3(3, 0, -20) });
		MissionScene.AddRoute(spawner, 5, new Vector3(30, 0, 40), new Vector3(10, 0, 44), new Vector3(-10, 0, 42));
		MissionScene.AddEnemyPrefab<GroundNavPointEnemyController>("Enemy6");
		MissionScene.AddEnemyPrefab<GroundNavPointEnemyController>("Enemy2");
		scene.Load(new GameMissionData(GameDataHolder.missions[6], MissionModes.Mission));
		scene.Play();
		return (GroundNavPointEnemyController)SpawnController.instance.GetTargetEnemies()[0];
	}

	static Animator AnimatorOf(NavPointEnemyController enemy)
	{
		return enemy.enemyAnimator.animator;
	}

	[Fact]
	public void AnEnemyWalksItsRouteTowardTheNextPoint()
	{
		using (MissionScene scene = new MissionScene())
		{
			GroundNavPointEnemyController hunter = StartHuntersMission(scene);
			Vector3 next = hunter.navPointRoute.points[1].transform.position;
			float start = Vector3.Distance(hunter.transform.position, next);

			EngineHost.Run(150);

			Assert.Equal(hunter.enemyAnimator.walkSpeed, hunter.enemyAnimator.Speed);
			Assert.InRange(start - Vector3.Distance(hunter.transform.position, next), 5f, 10f);
			Assert.True(Vector3.Dot(hunter.transform.forward, (next - hunter.transform.position).normalized) > 0.99f);
			Assert.False(hunter.isAlerted);
			Assert.Empty(scene.errors);

			// A point on a straight stretch of route gets its turn's speed peak halfway, as a
			// point on a bend does.
			NavPointRoute straight = MissionScene.AddRoute(hunter.enemySpawner, 9, new Vector3(0, 0, 50), new Vector3(10, 0, 60), new Vector3(20, 0, 70));
			straight.PrepareRoute();
			AnimationCurve speed = straight.points[1].turnDataArray[0].data[0].speedCurve;
			Assert.Equal(0.5f, System.Array.Find(speed.keys, key => key.value == 1f).time);
		}
	}

	// A shot that misses alerts the enemies: the hunter brakes, looks around for its reaction
	// time, then runs along the route to its attack points; at the last one it turns to the
	// player and, within reach of it, attacks, which hands it to the QTE.
	[Fact]
	public void AShotAlertsTheHunterWhichChargesThePlayerAndAttacks()
	{
		using (MissionScene scene = new MissionScene())
		{
			GroundNavPointEnemyController hunter = StartHuntersMission(scene);
			EngineHost.Run(60);

			Weapon.instance.TryShoot();

			Assert.True(AlertManager.Instance.IsAlerted);
			Assert.Same(hunter.navPointRoute.attackPoints[1], hunter.alertPointList[hunter.alertPointList.Count - 1]);
			MissionScene.RunUntil(() => AnimatorOf(hunter).GetBool("Alert"), 90);
			Assert.Equal(0f, hunter.enemyAnimator.Speed);
			MissionScene.RunUntil(() => hunter.enemyAnimator.Speed == hunter.enemyAnimator.runSpeed, 300);
			Assert.Empty(scene.errors);

			MissionScene.RunUntil(() => AnimatorOf(hunter).GetBool("Attack"), 600);
			Assert.InRange(Vector3.Distance(hunter.transform.position, MissionScene.PlayerPosition), 10f, hunter.qteDistance);
			Assert.Contains(hunter, QTEManager.instance.queuedEnemies);
			Assert.False(GameController.inGameControlActive);
		}
	}

	// Mission 7 of map 1 (spawner slot 0): two prey, the target, enemy 2, on route 0, which forks
	// at its second point into a shortcut and a detour, and a decoy, enemy 3, on route 5, whose run
	// is longer than the shortcut and shorter than the detour. A shot gives each one route: the
	// target runs the shortcut.
	[Fact]
	public void AShotGivesEachPreyOneRouteAlsoWhenItsRouteForks()
	{
		using (MissionScene scene = new MissionScene())
		{
			BaseNormalSpawner spawner = MissionScene.AddSpawners(1, 0);
			NavPointRoute forked = MissionScene.AddRoute(spawner, 0, new Vector3(-30, 0, 10), new Vector3(-10, 0, 14), new Vector3(10, 0, -20), new Vector3(30, 0, 16));
			forked.points[1].AddNextPoint(forked.points[3]);
			MissionScene.AddRoute(spawner, 5, new Vector3(30, 0, 40), new Vector3(10, 0, 44), new Vector3(-35, 0, 42));
			MissionScene.AddEnemyPrefab<GroundNavPointEnemyController>("Enemy2");
			MissionScene.AddEnemyPrefab<GroundNavPointEnemyController>("Enemy3");
			scene.Load(new GameMissionData(GameDataHolder.missions[7], MissionModes.Mission));
			scene.Play();
			GroundNavPointEnemyController target = (GroundNavPointEnemyController)SpawnController.instance.GetTargetEnemies()[0];
			GroundNavPointEnemyController decoy = (GroundNavPointEnemyController)SpawnController.instance.GetFakeEnemies()[0];
			EngineHost.Run(60);

			Weapon.instance.TryShoot();

			NavPoint[] points = target.navPointRoute.points;
			Assert.Equal(new Point[] { points[0], points[1], points[3] }, target.alertPointList);
			MissionScene.RunUntil(() => target.isAlerted && decoy.isAlerted, 30);
			Assert.Empty(scene.errors);
		}
	}

	// The stun grenade button stops every enemy for the grenade's time (StunTime); the prey are
	// freed one step (0.125 s) after the hunters, also at a second grenade, when all are alerted
	// and keep the routes they run.
	[Fact]
	public void AStunGrenadeStopsTheEnemiesForItsTimeAndFreesTheHuntersFirst()
	{
		using (MissionScene scene = new MissionScene())
		{
			GroundNavPointEnemyController hunter = StartHuntersMission(scene);
			NavPointEnemyController prey = SpawnController.instance.GetFakeEnemies()[0];
			EngineHost.Run(60);
			int grenades = PlayerData.GetItem(1);
			PlayerData.SetItem(1, 2);

			scene.initializer.inGameController.stunGrenadeControl.Use();

			Assert.Equal(0f, hunter.enemyAnimator.Speed);
			EngineHost.Run(10);
			Vector3 stopped = hunter.transform.position;
			int frames = MissionScene.RunUntil(() => hunter.enemyAnimator.Speed > 0f, 200);
			Assert.InRange(frames * EngineHost.frameTime, 2.6f, 2.8f);
			Assert.True(Vector3.Distance(stopped, hunter.transform.position) < 0.05f);
			Assert.Equal(0f, prey.enemyAnimator.Speed);
			Assert.True(hunter.isAlerted && prey.isAlerted);
			MissionScene.RunUntil(() => prey.enemyAnimator.Speed > 0f, 10);

			EngineHost.Run(30);
			scene.initializer.inGameController.stunGrenadeControl.Use();
			PlayerData.SetItem(1, grenades);
			MissionScene.RunUntil(() => hunter.enemyAnimator.Speed > 0f, 200);
			Assert.Equal(0f, prey.enemyAnimator.Speed);
			MissionScene.RunUntil(() => prey.enemyAnimator.Speed > 0f, 10);
			Assert.Empty(scene.errors);
		}
	}

	// A boss mission through the boss loader: the back button skips the boss's presentation to
	// the game. The boss walks at boss scale; a shot sends it on its first alert route, and a stun
	// grenade then only slows it, to a fifth, for the grenade's time.
	[Fact]
	public void TheBossChargesAtAShotAndAStunGrenadeOnlySlowsIt()
	{
		using (MissionScene scene = new MissionScene())
		{
			// Boss mission 3 of map 1: enemy 4's boss on route 0 of spawner slot 0.
			BaseNormalSpawner spawner = MissionScene.AddSpawners(1, 0);
			MissionScene.AddRoute(spawner, 0, new[] { new Vector3(-30, 0, 10), new Vector3(-10, 0, 14), new Vector3(10, 0, 12), new Vector3(30, 0, 16) },
				new[] { new Vector3(6, 0, -6), new Vector3(3, 0, -20) });
			MissionScene.AddEnemyPrefab<GroundNavPointEnemyController>("Enemy4Boss");
			scene.Load(new GameMissionData(GameDataHolder.bosses[3], MissionModes.Boss));
			scene.Play();

			GroundNavPointEnemyController boss = (GroundNavPointEnemyController)SpawnController.instance.GetTargetEnemies()[0];
			Assert.Null(BaseLoader.instance);
			Assert.Equal(GameStatus.Ingame, GameStatusHolder.gameStatus);
			Assert.Equal(Constants.bossScale, boss.transform.localScale);
			MissionScene.RunUntil(() => boss.enemyAnimator.Speed == boss.enemyAnimator.walkSpeed, 90);

			Weapon.instance.TryShoot();
			MissionScene.RunUntil(() => boss.isAlerted, 10);
			Assert.Same(boss.navPointRoute.attackPoints[1], boss.alertPointList[boss.alertPointList.Count - 1]);
			MissionScene.RunUntil(() => boss.enemyAnimator.Speed == boss.enemyAnimator.runSpeed, 400);

			int grenades = PlayerData.GetItem(1);
			PlayerData.SetItem(1, 1);
			scene.initializer.inGameController.stunGrenadeControl.Use();
			PlayerData.SetItem(1, grenades);
			Vector3 stunned = boss.transform.position;
			Assert.Equal(boss.enemyAnimator.runSpeed, boss.enemyAnimator.Speed);
			Assert.Equal(0.2f, AnimatorOf(boss).GetFloat("TimeScale"));
			int frames = MissionScene.RunUntil(() => AnimatorOf(boss).GetFloat("TimeScale") == 1f, 120);
			Assert.InRange(frames * EngineHost.frameTime, 2.9f, 3.1f);
			Assert.True(Vector3.Distance(stunned, boss.transform.position) > 1f);
			Assert.Empty(scene.errors);
		}
	}

	// A freelance hunt on the underwater map (a hunter row there: the map's own enemy, 13, on
	// routes 0 to 2): the underwater loader starts it; the swimmers follow their routes up and
	// down, and a stun grenade slows them to a fifth for its time.
	[Fact]
	public void UnderwaterEnemiesSwimTheirRoutesAndAStunGrenadeSlowsThem()
	{
		using (MissionScene scene = new MissionScene())
		{
			FreelanceSpawner spawner = MissionScene.AddSpawners<FreelanceSpawner>(Constants.underwaterLevelID, 3);
			for (int i = 0; i < 3; i++)
			{
				MissionScene.AddRoute(spawner, i, new Vector3(-40, -5, 20 * i), new Vector3(-20, -10, 20 * i + 5), new Vector3(0, -8, 20 * i));
			}
			MissionScene.AddEnemyPrefab<UnderwaterNavPointEnemyController>("Enemy13");
			GameMissionData mission = new GameMissionData(GameDataHolder.freelanceHunterMissions[1], MissionModes.FreelanceHunter);
			mission.levelID = Constants.underwaterLevelID;
			mission.targetEnemy.enemyID = 13;
			scene.Load(mission);
			Assert.IsType<UnderwaterMissionLoader>(BaseLoader.instance);
			scene.Play();

			MissionScene.RunUntil(() => SpawnController.instance.targetCount > 0, 10);
			UnderwaterNavPointEnemyController swimmer = Assert.IsType<UnderwaterNavPointEnemyController>(SpawnController.instance.GetTargetEnemies()[0]);
			Vector3 start = swimmer.navPointRoute.points[0].transform.position;
			EngineHost.Run(120);
			Assert.InRange(Vector3.Distance(start, swimmer.transform.position), 1f, 3f);
			Assert.True(swimmer.transform.position.y < start.y - 0.1f);

			int grenades = PlayerData.GetItem(1);
			PlayerData.SetItem(1, 1);
			scene.initializer.inGameController.stunGrenadeControl.Use();
			PlayerData.SetItem(1, grenades);
			Assert.Equal(0.2f, AnimatorOf(swimmer).GetFloat("TimeScale"));
			Assert.True(swimmer.isAlerted);
			int frames = MissionScene.RunUntil(() => AnimatorOf(swimmer).GetFloat("TimeScale") == 1f, 120);
			Assert.InRange(frames * EngineHost.frameTime, 2.9f, 3.1f);
			Assert.Empty(scene.errors);
		}
	}
}
