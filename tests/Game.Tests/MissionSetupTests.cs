using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Mission set-up: the map page starts a mission through its loader; the map's scene wakes,
// its MissionInitializer loads the map's spawners and the row's enemies and puts each on its
// route, and the loader starts the game.
public class MissionSetupTests
{
	[Fact]
	public void SetUpPutsTheRowsTargetAndDecoyOnTheirRoutesAndTheLoaderStartsTheGame()
	{
		using (MissionScene scene = new MissionScene())
		{
			// Mission 4 of map 1, spawner slot 0: target enemy 7 on route 0, one decoy enemy 2 on route 5.
			BaseNormalSpawner spawner = MissionScene.AddSpawners(1, 0);
			MissionScene.AddRoute(spawner, 0, new Vector3(-30, 0, 10), new Vector3(-10, 0, 14), new Vector3(10, 0, 12));
			MissionScene.AddRoute(spawner, 5, new Vector3(30, 0, 40), new Vector3(10, 0, 44), new Vector3(-10, 0, 42));
			MissionScene.AddEnemyPrefab<GroundNavPointEnemyController>("Enemy7");
			MissionScene.AddEnemyPrefab<GroundNavPointEnemyController>("Enemy2");

			scene.Load(new GameMissionData(GameDataHolder.missions[4], MissionModes.Mission));

			BaseSpawner live = SpawnController.instance.newSpawners[0];
			Assert.NotSame(spawner, live);
			NavPointEnemyController target = Assert.Single(SpawnController.instance.GetTargetEnemies());
			NavPointEnemyController decoy = Assert.Single(SpawnController.instance.GetFakeEnemies());
			Assert.Equal(7, target.stats.id);
			Assert.Same(live.navPointSpawnDict[0], target.navPointRoute);
			Assert.Same(live.transform, target.navPointRoute.transform.parent);
			Assert.Equal(new Vector3(-30, 0, 10), target.transform.position);
			Assert.Equal(2, decoy.stats.id);
			Assert.Same(live.navPointSpawnDict[5], decoy.navPointRoute);
			Assert.Equal(new Vector3(30, 0, 40), decoy.transform.position);

			scene.Play();
			Assert.Equal(GameStatus.Ingame, GameStatusHolder.gameStatus);
			Assert.True(GameController.inGameControlActive);
			Assert.Empty(scene.errors);
		}
	}

	// A freelance mission's spawner starts with the game and spawns its targets in waves, one
	// route after another, each enemy in the group of the route it runs.
	[Fact]
	public void AFreelanceSpawnerSpawnsTheTargetsInWavesOnTheRoutesInTurn()
	{
		using (MissionScene scene = new MissionScene())
		{
			// Freelance prey mission 1 (map 1, spawner slot 3): three of enemy 2, one a wave, waves
			// 6 s apart, on routes 0, 1 and 2.
			FreelanceSpawner spawner = MissionScene.AddSpawners<FreelanceSpawner>(1, 3);
			for (int i = 0; i < 3; i++)
			{
				MissionScene.AddRoute(spawner, i, new Vector3(-100, 0, 20 * i), new Vector3(0, 0, 20 * i + 5), new Vector3(100, 0, 20 * i), new Vector3(200, 0, 20 * i + 5));
			}
			MissionScene.AddEnemyPrefab<GroundNavPointEnemyController>("Enemy2");
			scene.Load(new GameMissionData(GameDataHolder.freelancePreyMissions[1], MissionModes.FreelancePrey));
			Assert.Empty(SpawnController.instance.enemiesOnMap);

			scene.Play();
			BaseFreelanceSpawner live = SpawnController.instance.FreelanceSpawner;
			int frames = MissionScene.RunUntil(() => SpawnController.instance.targetCount == 3, 600);

			Assert.InRange(frames * EngineHost.frameTime, 12f, 12.5f);
			for (int i = 0; i < 3; i++)
			{
				GroundNavPointEnemyController enemy = Assert.Single(live.enemyGroups[i]);
				Assert.Same(live.navPointSpawnDict[i], enemy.navPointRoute);
				Assert.Equal(2, enemy.stats.id);
			}
			Assert.Empty(scene.errors);
		}
	}

	// A daily hunt of type 1 spawns its targets and decoys at once, each on an aim spawn of its
	// own. Daily row 1 (map 1, spawner slot 0): three of enemy 3 and two decoys of enemy 1 on aim
	// spawns 0 to 4.
	[Fact]
	public void ADailyHuntPutsEachTargetAndDecoyOnARouteOfItsOwn()
	{
		using (MissionScene scene = new MissionScene())
		{
			DailyHunt1Spawner spawner = MissionScene.AddSpawners<DailyHunt1Spawner>(1, 0);
			for (int i = 0; i < 5; i++)
			{
				MissionScene.AddRoute(spawner, i, new Vector3(-30, 0, 20 * i), new Vector3(30, 0, 20 * i));
			}
			MissionScene.AddEnemyPrefab<GroundNavPointEnemyController>("Enemy3");
			// Enemy 1 comes in five variants, one picked at random for each decoy.
			for (int i = 1; i <= 5; i++)
			{
				MissionScene.AddEnemyPrefab<GroundNavPointEnemyController>("Enemy1_" + i);
			}

			scene.Load(new GameMissionData(GameDataHolder.dailyHuntingMissions[1], MissionModes.DailyHunting));

			List<NavPointEnemyController> targets = SpawnController.instance.GetTargetEnemies();
			List<NavPointEnemyController> decoys = SpawnController.instance.GetFakeEnemies();
			Assert.Equal(3, targets.Count);
			Assert.Equal(2, decoys.Count);
			Assert.All(targets, t => Assert.Equal(3, t.stats.id));
			Assert.All(decoys, d => Assert.Equal(1, d.stats.id));
			Assert.Equal(5, targets.Concat(decoys).Select(e => e.navPointRoute).Distinct().Count());
			Assert.Empty(scene.errors);
		}
	}

	// A daily freelance hunt spawns its targets in waves once the game starts. Daily row 6 (map 1,
	// spawner slot 3): three of enemy 2, one a wave, on one of the routes 0 to 2, waves 6 s apart.
	[Fact]
	public void ADailyFreelanceHuntSpawnsItsTargetsInWaves()
	{
		using (MissionScene scene = new MissionScene())
		{
			DailyHunt2Spawner spawner = MissionScene.AddSpawners<DailyHunt2Spawner>(1, 3);
			for (int i = 0; i < 3; i++)
			{
				MissionScene.AddRoute(spawner, i, new Vector3(-100, 0, 20 * i), new Vector3(0, 0, 20 * i + 5), new Vector3(100, 0, 20 * i), new Vector3(200, 0, 20 * i + 5));
			}
			MissionScene.AddEnemyPrefab<GroundNavPointEnemyController>("Enemy2");
			scene.Load(new GameMissionData(GameDataHolder.dailyHuntingMissions[6], MissionModes.DailyHunting));

			scene.Play();
			int frames = MissionScene.RunUntil(() => SpawnController.instance.targetCount == 3, 1200);

			Assert.InRange(frames * EngineHost.frameTime, 12f, 12.5f);
			Assert.Single(SpawnController.instance.GetTargetEnemies().Select(e => e.navPointRoute).Distinct());
			Assert.Empty(scene.errors);
		}
	}
}
