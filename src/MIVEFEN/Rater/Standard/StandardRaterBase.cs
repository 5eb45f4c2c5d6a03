using System;
using UnityEngine;

using MIVEFEN.Rater.Controller;

namespace MIVEFEN.Rater.Standard
{
	/// <summary>
	/// Self-typed base so each subclass gets its own lazily created, scene-surviving singleton.
	/// </summary>
	public abstract class StandardRaterBase<T> : MonoBehaviour where T : StandardRaterBase<T>
	{
		#region Constants
		private const string PrefsKey = "Rater";
		private const string SkippedTimesPrefsKey = "RaterSkips";

		/// <summary>
		/// Stored as the skip count once the limit is hit, so a later change to the limit cannot
		/// revive the window.
		/// </summary>
		private const int DisabledBySkipsValue = -1;
		#endregion

		#region Statics
		private static T instance;
		public static T Instance
		{
			get
			{
				// Unity's overloaded check also treats a destroyed instance as missing, so a new
				// one is created.
				if(!instance)
				{
					instance = CreateNew();
				}
				return instance;
			}
		}
		#endregion

		#region Internal vars.
		private int MaxSkips { get { return AppRaterController.maxSkipsToDisable; } }
	
		private string ReviewUrl { get { return AppRaterController.ReviewUrl; } }
	
		private bool rated;
		private int skips;
		private bool ratedHighAndMinimized;
		private RaterResult result;

		private Action<string, string> analyticsAction;
		#endregion

		protected StandardRaterBase() {}

		private static T CreateNew()
		{
			GameObject go = new GameObject("StandardRater");
			DontDestroyOnLoad(go);
			return go.AddComponent<T>();
		}

		public abstract void Init();

		/// <summary>
		/// Saved state is loaded before the hooks are registered, because Init may call
		/// HasRatedAlready to decide on downloading.
		/// </summary>
		protected void Init(Func<int> sessionGetter, Func<int> gameCounterGetter, Func<int> gameBalanceGetter, Func<int> wonInARowGetter, Func<bool> canLaunchWindowFunc, Action launchWindowAction)
		{
			Load();

			AppRaterController.SetRaterHasRatedFunc(HasRatedAlready);
			AppRaterController.SetRaterHasSkippedTooMuchTimes(HasSkippedTooMuchTimes);
			AppRaterController.Init();

			// Conditions are added after AppRaterController.Init so the initial values already sit
			// in targetValues.
			AppRaterController.SetCondition("apprater_cond_gamesession", sessionGetter, ConditionOperator.GEqualThan);
			AppRaterController.SetCondition("apprater_cond_game_counter", gameCounterGetter, ConditionOperator.GEqualThan);
			AppRaterController.SetCondition("apprater_cond_minimum_game_balance", gameBalanceGetter, ConditionOperator.GEqualThan);
			AppRaterController.SetCondition("apprater_cond_minimum_win_in_row", wonInARowGetter, ConditionOperator.GEqualThan);
			
			AppRaterController.SetRaterWindowReadinessGetter(canLaunchWindowFunc);
			AppRaterController.SetRaterLaunchAction(launchWindowAction);
		}

		public void SetAnalyticsAction(Action<string, string> analyticsAction)
		{
			this.analyticsAction = analyticsAction;
		}

		protected void SetParent(Transform parent)
		{
			transform.parent = parent;
		}
		
		#region Public methods
		/// <summary>
		/// Checks if the AppRater can be launched.
		/// </summary>
		/// <returns><c>true</c>, if show was caned, <c>false</c> otherwise.</returns>
		/// <param name="trigger">Trigger.</param>
		public bool CanShow(string trigger)
		{
			return AppRaterController.CanShowRaterForTrigger(trigger) == RaterShowResult.Ok;
		}

		/// <summary>
		/// Shows the App Rater if all conditions are met.
		/// </summary>
		/// <returns><c>true</c>, if app rater window was shown, <c>false</c> otherwise.</returns>
		/// <param name="trigger">Trigger.</param>
		public bool Show(string trigger)
		{
			return AppRaterController.ShowAppRater(trigger);
		}

		/// <summary>
		/// Should be called after the Rater Window has shown and the user has decided to skip it and not rate and not report the opinion.
		/// </summary>
		public void NoAction()
		{
			ReportToAnalytics(RaterResult.Later);

			// With no limit configured, skips are neither counted nor saved.
			if (MaxSkips > 0)
			{
				skips++;
				// Example: limit 3, the third skip stores -1 and the rater stays off from then on.
				if (skips >= MaxSkips)
				{
					skips = DisabledBySkipsValue;
				}
				Save();
			}
		}

		/// <summary>
		/// Should be called after the Rater Window has shown and the user has decided to report a low opinion => Should be redirected to a support page or a contact mailto: link.
		/// </summary>
		public void LowAction()
		{
			rated = true;
			ReportToAnalytics(RaterResult.Low);

			Save();
		}

		/// <summary>
		/// Should be called after the Rater Window has shown and the user has decided to report a high opinion => Should be redirected to the page or market page to rate.
		/// </summary>
		public void HighAction()
		{
			rated = true;
			ReportToAnalytics(RaterResult.High);
			// Lets the return from the store page be reported once, on the next unpause.
			ratedHighAndMinimized = true;

			OpenReviewURL();

			Save();
		}

		private bool HasRatedAlready()
		{
			return rated;
		}

		private bool HasSkippedTooMuchTimes()
		{
			return skips == DisabledBySkipsValue;
		}

		private void OpenReviewURL()
		{
			Application.OpenURL(ReviewUrl);
		}

		private void ReportToAnalytics(RaterResult result)
		{
			if (analyticsAction != null)
			{
				AppRaterController.AnalyticsEvent analyticsEvent = AppRaterController.GetAnalyticsEventFor(result);
				if (analyticsEvent != null)
				{
					analyticsAction(analyticsEvent.category, analyticsEvent.action);
				}
			}
		}

		private void Save()
		{
			PlayerPrefs.SetInt(PrefsKey, rated ? 1 : 0);
			PlayerPrefs.SetInt(SkippedTimesPrefsKey, skips);
			PlayerPrefs.Save();
		}

		private void Load()
		{
			// Absent keys read as 0, meaning not rated and no skips.
			rated = PlayerPrefs.GetInt(PrefsKey) == 1;
			skips = PlayerPrefs.GetInt(SkippedTimesPrefsKey, 0);
		}

		public void SetConfigUrlOverride(string urlOverride)
		{
			AppRaterController.SetConfigUrlOverride(urlOverride);
		}

		public RaterShowResult GetDebugResultForTrigger(string trigger)
		{
			return AppRaterController.CanShowRaterForTrigger(trigger);
		}

		public string GetDebugString()
		{
			return $"{AppRaterController.GetDebugString()}\n" +
				   $"Skips to disable: {(HasSkippedTooMuchTimes() ? $"Disabled ({MaxSkips})" : (MaxSkips > 0 ? $"{skips}/{MaxSkips}" : "Not used")) }";
		}
		#endregion

		private static string GetTag()
		{
			return "[StandardRater] ";
		}

		#region Messages
		void OnApplicationPause(bool paused)
		{
			// Only resuming matters; the flag clears on any resume so CameBackAfterHigh is
			// reported at most once.
			if (!paused)
			{
				if (ratedHighAndMinimized)
				{
					ReportToAnalytics(RaterResult.CameBackAfterHigh);
				}

				ratedHighAndMinimized = false;
			}
		}
		#endregion
	}
}
