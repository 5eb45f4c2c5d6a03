using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

// The start as the host runs it: examples/Player puts MainLoader into the engine stand-in, each
// start in a process of its own, with the saved data in a folder of the test's own.
public class StartTests : IDisposable
{
	readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-start-" + Guid.NewGuid().ToString("N"));

	public void Dispose()
	{
		if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
	}

	string Start(int frames)
	{
		return Start(dataPath, frames);
	}

	internal static string Start(string dataPath, int frames)
	{
		ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\" " + frames)
		{
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false
		};
		info.Environment["UNITY_PERSISTENT_DATA_PATH"] = dataPath;
		using (Process process = Process.Start(info))
		{
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			Assert.Equal(0, process.ExitCode);
			return output;
		}
	}

	[Fact]
	public void StartLoadsTheContentAndANewPlayerThenTheMenu()
	{
		string output = Start(30);
		Assert.Contains("Start: 210 guns, 31 missions, 14 enemies, 33 shop items; gold 500, diamonds 15, energy 10, rank 1, session 1", output);
		Assert.Contains("Scene loaded: MenuNEW", output);
		Assert.DoesNotContain("Exception", output);
	}

	// A player past the first tutorial kill is saved (a new one is not, as PlayerPrefsController
	// says); the next start reads back what the one before saved.
	[Fact]
	public void NextStartReadsBackWhatTheStartBeforeSaved()
	{
		TestGame.Start();
		Assert.Single(UnityEngine.Object.FindObjectsOfType<InstantVideo>());
		TutorialManager.ChangeStep(TutorialStep.CompletedDailyHunt);
		PlayerData.SetGold(1234);
		EngineHost.Run(60);
		PlayerPrefs.Save();

		Assert.Contains("gold 1234, diamonds 15, energy 10, rank 1, session 2", Start(TestGame.DataPath, 30));
	}
}
