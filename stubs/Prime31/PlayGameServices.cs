// Stand-in for Prime31's Google Play Game Services plugin (vendor): not signed in unless a test signs in; the silent sign-in answers from the frame loop a short while after the call, as over the network; saved-game snapshots and leaderboard scores are kept in memory while signed in; no UI is shown.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class PlayGameServices
	{
		const string notSignedIn = "not signed in";
		// Seconds that the silent sign-in's answer takes to come back.
		const float answerDelay = 0.2f;

		static bool signedIn;
		static string playerId;
		static readonly Dictionary<string, byte[]> snapshots = new Dictionary<string, byte[]>();
		static readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();

		public static bool isSignedIn()
		{
			return signedIn;
		}

		// A silent sign-in only finds a player who signed in before, and only a test signs in.
		public static void attemptSilentAuthentication()
		{
			GameObject answer = new GameObject("PlayGameServicesSignIn");
			Object.DontDestroyOnLoad(answer);
			answer.AddComponent<SignInAnswer>().due = Time.unscaledTime + answerDelay;
		}

		// Carries a silent sign-in's answer across scene loads until it is due.
		class SignInAnswer : MonoBehaviour
		{
			internal float due;

			void Update()
			{
				if (Time.unscaledTime < due) return;
				Destroy(gameObject);
				if (signedIn) GPGManager.RaiseAuthenticationSucceeded(playerId);
				else GPGManager.RaiseAuthenticationFailed(notSignedIn);
			}
		}

		// There is no leaderboard screen to open.
		public static void showLeaderboards()
		{
			Debug.Log("PlayGameServices: showLeaderboards (no leaderboard screen here)");
		}

		// Keeps the player's best score per leaderboard.
		public static void submitScore(string leaderboardId, long score, string scoreTag)
		{
			if (!signedIn)
			{
				GPGManager.RaiseSubmitScoreFailed(leaderboardId, notSignedIn);
				return;
			}
			long best;
			bool newBest = !bestScores.TryGetValue(leaderboardId, out best) || score > best;
			if (newBest) bestScores[leaderboardId] = score;
			Dictionary<string, object> result = new Dictionary<string, object>();
			result["leaderboardId"] = leaderboardId;
			result["score"] = score;
			result["newBest"] = newBest;
			GPGManager.RaiseSubmitScoreSucceeded(leaderboardId, result);
		}

		// A snapshot that was never saved opens empty, as Play Games creates it on first open.
		public static void loadSnapshot(string snapshotName)
		{
			if (!signedIn)
			{
				GPGManager.RaiseLoadSnapshotFailed(notSignedIn);
				return;
			}
			byte[] data;
			if (!snapshots.TryGetValue(snapshotName, out data)) data = new byte[0];
			GPGManager.RaiseLoadSnapshotSucceeded(new GPGSnapshot((byte[])data.Clone()));
		}

		// Only one device saves here, so the conflict policy never has a conflict to settle.
		public static void saveSnapshot(string snapshotName, bool createIfMissing, byte[] data, string description, GPGSnapshotConflictPolicy conflictPolicy)
		{
			if (!signedIn)
			{
				GPGManager.RaiseSaveSnapshotFailed(notSignedIn);
				return;
			}
			if (!createIfMissing && !snapshots.ContainsKey(snapshotName))
			{
				GPGManager.RaiseSaveSnapshotFailed("snapshot " + snapshotName + " does not exist");
				return;
			}
			snapshots[snapshotName] = data == null ? new byte[0] : (byte[])data.Clone();
			GPGManager.RaiseSaveSnapshotSucceeded();
		}

		public static void deleteSnapshot(string snapshotName)
		{
			if (signedIn) snapshots.Remove(snapshotName);
		}

		// For tests only: the player signs in, as if through the sign-in screen.
		public static void TestSignIn(string player)
		{
			signedIn = true;
			playerId = player;
			GPGManager.RaiseAuthenticationSucceeded(playerId);
		}

		// For tests only: the player signs out; the saved snapshots stay with the account.
		public static void TestSignOut()
		{
			signedIn = false;
		}
	}
}
