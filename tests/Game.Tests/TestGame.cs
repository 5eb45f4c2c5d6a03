using System;
using System.IO;
using UnityEngine;

// The game as the tests find it: started once per test process through MainLoader, as the host
// starts it, with its saved data in a folder of the process's own. Tests that need the game call
// Start() and build the scene objects they need on top of it.
public static class TestGame
{
	public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	static bool started;

	public static void Start()
	{
		if (started) return;
		started = true;
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
		EngineHost.frameTime = 1f / 30f;
		Prefabs.AddStartPrefabs();
		new GameObject("MainLoader").AddComponent<MainLoader>();
		// The start ends on the save that the sign-in's answer loads, a few frames into the menu.
		EngineHost.Run(30);
	}
}
