using System;
using MIVEFEN.LitJson;
using UnityEngine;
using Xunit;

// The in-game half of the tutorials: the first mission's basics, step by step on the player's
// actions, through GameGUI's handlers and the tutorial bubbles, in the started mission of
// RifleScene.
public class InGameTutorialTests : IDisposable
{
	readonly TutorialStep step = TutorialManager.step;

	public InGameTutorialTests()
	{
		TestGame.Start();
	}

	public void Dispose()
	{
		Input.SetKey(KeyCode.A, false);
		Input.SetKey(KeyCode.D, false);
		GameScene.DestroyAll();
		TutorialManager.ChangeStep(step);
		GameStatusHolder.gameStatus = GameStatus.Menu;
	}

	// The knob's drags, one a frame.
	static void Drag(ZoomKnob knob, float y, int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			knob.OnTouchDrag(new Vector2(0f, y));
			EngineHost.Step();
		}
		EngineHost.Step();
	}

	// The moves, the zoom button, the knob's drags in and out, the aim bubble's tap and the enemy
	// under the scope, then the shot, whose kill ends the tutorial mission; nothing is saved
	// before it, and the post-game that follows saves the player.
	[Fact]
	public void TheFirstMissionsBasicsRunFromTheMovesToTheKillAfterWhichThePlayerIsSaved()
	{
		// The tutorial bubbles' prefab, with the blend that dims the screen around the knob and
		// the aim.
		GameObject bubbles = GameObject.CreatePrefab("Tutorial/TutorialElementsInGame");
		TutorialElementsHolder holder = bubbles.AddComponent<TutorialElementsHolder>();
		holder.element = new TutorialElement[5];
		holder.tutorialElementPositions = new Vector3[21];
		for (int i = 0; i < 5; i++)
		{
			holder.element[i] = GameScene.Build<TutorialElement>();
			holder.element[i].transform.SetParent(bubbles.transform, false);
		}
		holder.blendHolder = new GameObject("Blend").transform;
		holder.blendHolder.SetParent(bubbles.transform, false);
		holder.blend = holder.blendHolder.gameObject.AddComponent<MeshRenderer>();
		Resources.AddAsset("Tutorial/TutorialElementsInGame", bubbles);

		// A new player, with the gun the first mission equips for it (16), whose head shot kills
		// the mission's enemy.
		RifleScene scene = RifleScene.Start(30f, PlayerData.equippedGunID, TutorialStep.NotStarted);
		try
		{
			scene.AddPostGame();
			Assert.Equal(TutorialStep.TouchMoveButtons, TutorialManager.step);
			Input.SetKey(KeyCode.A, true);
			EngineHost.Run(3);
			Assert.Equal(TutorialStep.UseMoveButtons, TutorialManager.step);
			Input.SetKey(KeyCode.A, false);
			Input.SetKey(KeyCode.D, true);
			EngineHost.Run(3);
			Input.SetKey(KeyCode.D, false);
			Assert.Equal(TutorialStep.TouchZoomBtn, TutorialManager.step);

			scene.ZoomIn();
			Assert.Equal(TutorialStep.TouchZoomKnob, TutorialManager.step);
			// The knob's first turn.
			scene.knob.OnTouchDrag(new Vector2(0f, 1f));
			Assert.Equal(TutorialStep.ZoomIn, TutorialManager.step);
			// Up to the gun's highest zoom, then down to the lowest.
			Drag(scene.knob, 2f, 10);
			Assert.Equal(TutorialStep.ZoomOut, TutorialManager.step);
			Drag(scene.knob, -2f, 10);
			Assert.Equal(TutorialStep.TouchToAim, TutorialManager.step);

			// The aim bubble's tap; the enemy ahead is under the scope.
			GameGUI.instance.TutorialAimAtTarget();
			Assert.Equal(TutorialStep.AimAtTarget, TutorialManager.step);
			EngineHost.Step();
			Assert.Equal(TutorialStep.ShootAndKill, TutorialManager.step);

			Assert.Equal("", PlayerPrefs.GetString(PlayerPrefsController.fullPrefsName));
			scene.weapon.TryShoot();
			Assert.Equal(TutorialStep.GoToMainMenu, TutorialManager.step);
			// The kill cam plays to the kill, the won mission goes to the post-game as the stone
			// loader closes, and the post-game's saves are written a second later, with the
			// tutorial at the kill.
			EngineHost.Run(100);
			Assert.True(scene.enemy.IsDead());
			GameScene.LoaderClosed();
			EngineHost.Run(40);
			PrefsContainer saved = JsonMapper.ToObject<PrefsContainer>(PlayerPrefs.GetString(PlayerPrefsController.fullPrefsName));
			Assert.StartsWith((int)TutorialStep.GoToMainMenu + ";", saved.tutorialState);
			Assert.Empty(scene.errors);
		}
		finally
		{
			scene.Destroy();
		}
	}
}
