/*
 * Fetches text with a WWW request on a new DontDestroyOnLoad object that runs one coroutine and
 * then destroys itself. Each GetText call ends in one callback. Failure fires at once when there
 * is no connection. Otherwise the outcome is decided after completion, an error, or a five-second
 * timeout.
 */
using System.Collections;
using UnityEngine;

namespace MIVEFEN.Rater.Controller
{
	public class DownloadManager : MonoBehaviour
	{
		static string Tag = "[DownloadManager] ";

		public static void GetText(WWW request, System.Action<string> onSuccess, System.Action<string> onFailure)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				onFailure("No internet");
			}
			else
			{
				GameObject go = new GameObject("DownloadManagerInstance");
				DontDestroyOnLoad(go);

				DownloadManager instance = go.AddComponent<DownloadManager>();
				instance.StartCoroutine(instance.GetTextFromUrl(request, onSuccess, onFailure));
			}
		}	

		IEnumerator GetTextFromUrl(WWW request, System.Action<string> onSuccess, System.Action<string> onFailure)
		{
			yield return null;

			float waitTime = 5f;
			float lastTime = Time.realtimeSinceStartup;

			// The request is disposed when this block ends, whichever branch reports.
			using (request)
			{
				while (!request.isDone && waitTime >= 0f)
				{
					// Uses real time since startup, so Time.timeScale does not stretch the
					// five-second budget. The 0.1 s poll can overrun it by one step.
					waitTime -= Time.realtimeSinceStartup - lastTime;
					lastTime = Time.realtimeSinceStartup;
					yield return new WaitForSeconds(0.1f);
				} 
				if (waitTime < 0f)
				{
					Error("TimeOutError");
					onFailure("Timed out");
				}
				else if (string.IsNullOrEmpty(request.error))
				{
					onSuccess(request.text);
				}
				else
				{
					Error(request.error);
					onFailure(request.error);
				}
			}
			Destroy(gameObject);
		}

		void Error(string msg)
		{
		}
	}
}
