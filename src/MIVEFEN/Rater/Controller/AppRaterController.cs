/*
 * Decides, through static state, whether the rate-app prompt may open. Init loads apprater_
 * parameters and, unless the user has rated, downloads a JSON config. That config replaces the
 * values only if every required key is present. Named conditions read their targets from
 * targetValues under the same key. CanShowRaterForTrigger runs ordered gate checks, and
 * ShowAppRater marks the session, raises RaterWillOpen and calls the launch action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MIVEFEN.LitJson;
using MIVEFEN.ProjectPluginParameters;

namespace MIVEFEN.Rater.Controller
{
	public class AppRaterController : MonoBehaviour
	{
		#region Constants
		private const string Tag = "[AppRaterController] ";
		#endregion

		#region Statics
		public static event Action RaterWillOpen;
		public static string ReviewUrl { get; private set; }

		private static AnalyticsEvent analyticsEventLater;
		private static AnalyticsEvent analyticsEventLow;
		private static AnalyticsEvent analyticsEventHigh;
		private static AnalyticsEvent analyticsEventCameBackAfterHigh;

		private static string raterTrigger = string.Empty;
		private static string jsonUrl = string.Empty;
		private static string jsonUrlOverride = string.Empty;
		private static bool raterEnabled = true;
		private static Func<bool> isRaterWindowReady;
		private static Action launchRaterWindow;
		private static Func<bool> alreadyRated;
		private static Func<bool> skippedTooMuchTimes;
		/// <summary>
		/// An unparsable value is also stored as zero.
		/// </summary>
		public static int maxSkipsToDisable = 0; // If zero => Unlimited.
		private static string currentConfigName = string.Empty;

		/// <summary>
		/// Set by ShowAppRater and reset by no shown code, so the prompt opens at most once while
		/// the statics live.
		/// </summary>
		private static bool ShownInSession = false;

		/// <summary>
		/// Keyed by condition name, and each condition fetches its target from targetValues under
		/// that same key.
		/// </summary>
		private static Dictionary<string, ICondition> conditions = new Dictionary<string, ICondition>();
		private static Dictionary<string, IComparable> targetValues = new Dictionary<string, IComparable>();
		/// <summary>
		/// A downloaded config must carry a non-empty value for every key in this list. LoadValues
		/// appends each new _cond_ key it sees, so the list can grow after the first load.
		/// </summary>
		private static List<string> requiredKeys = new List<string> { "apprater_config_id",
																	  "apprater_cond_gamesession",
																      "apprater_cond_game_counter",
																      "apprater_cond_minimum_game_balance",
																      "apprater_cond_minimum_win_in_row",
																      "apprater_trigger",
																      "apprater_enabled",
																      "apprater_config_url",
																      "apprater_link" };

		/// <summary>
		/// Null before any attempt or while a download is pending. True once text has arrived,
		/// valid or not. False when the download failed.
		/// </summary>
		private static bool? configReceived;
		private static bool debugConfigDownloadAttempted;
		public static bool? debugConfigValid;

		public static bool? ConfigReceived { get { return configReceived; } }
		#endregion

		#region Public methods
		public static void Init()
		{
			LoadInitialValues();
			// The fetch runs if no has-rated callback is set yet, so SetRaterHasRatedFunc must
			// come before Init for this check to apply.
			if (ShouldTryDownloading())
				DownloadConfig();
		}

		private static bool ShouldTryDownloading()
		{
			return (alreadyRated == null || !alreadyRated());
		}

		/// <summary>
		/// Sets an action to launch when you want your Rater Window to appear on the screen.
		/// </summary>
		/// <param name="raterLaunchAction">Rater launch action.</param>
		public static void SetRaterLaunchAction(Action raterLaunchAction)
		{
			launchRaterWindow = raterLaunchAction;
		}

		/// <summary>
		/// Sets a function to be called to know if your user has already rated your app.
		/// </summary>
		/// <param name="raterHasRatedFunc">Rater has rated func.</param>
		public static void SetRaterHasRatedFunc(Func<bool> raterHasRatedFunc)
		{
			alreadyRated = raterHasRatedFunc;
		}

		/// <summary>
		/// Sets a function to be called to know if your user has skipped the Rater window too much times.
		/// </summary>
		/// <param name="raterHasRatedFunc">Skipped Too Much function.</param>
		public static void SetRaterHasSkippedTooMuchTimes(Func<bool> skippedTooMuchFunc)
		{
			skippedTooMuchTimes = skippedTooMuchFunc;
		}

		/// <summary>
		/// Sets a function to let the AppRater know if the Rater window is ready to be opened.
		/// Sometimes the user can have some stop views and can be dictated by the developer if he does not want the Rater Window to be launched or not.
		/// </summary>
		/// <param name="readyFunc">Ready func.</param>
		public static void SetRaterWindowReadinessGetter(Func<bool> readyFunc)
		{
			isRaterWindowReady = readyFunc;
		}

		public static void SetConfigUrlOverride(string urlOverride)
		{
			jsonUrlOverride = urlOverride;
		}

		public static void SetCondition(string conditionName, Func<bool> conditionValueGetter, ConditionOperator comparisonOperator = ConditionOperator.GEqualThan)
		{
			// The target is looked up on each evaluation, so a later config load changes it. The
			// stored value under this name must be a bool, or the cast throws.
			conditions[conditionName] = new Condition<bool>(() => (bool)targetValues[conditionName], conditionValueGetter, comparisonOperator);
		}

		public static void SetCondition(string conditionName, Func<int> conditionValueGetter, ConditionOperator comparisonOperator = ConditionOperator.GEqualThan)
		{
			// Example: a value "3" is stored as int 3 by LoadValues and passes this cast, while
			// "true" is stored as bool and makes it throw.
			conditions[conditionName] = new Condition<int>(() => (int)targetValues[conditionName], conditionValueGetter, comparisonOperator);
		}

		public static AnalyticsEvent GetAnalyticsEventFor(RaterResult result)
		{
			switch(result)
			{
				case RaterResult.NotShown:
					return null;
				case RaterResult.Later:
					return analyticsEventLater;
				case RaterResult.Low:
					return analyticsEventLow;
				case RaterResult.High:
					return analyticsEventHigh;
				case RaterResult.CameBackAfterHigh:
					return analyticsEventCameBackAfterHigh;
			}
			// Reached only for RaterResult values that are not listed above.
			return analyticsEventLater; // Default
		}

		#endregion

		#region Internal methods

		private static void DownloadConfig()
		{
			// Pending state: CanShowRaterForTrigger answers ConfigBeingDownloaded until SetConfig
			// or ConfigDownloadFailure sets this.
			configReceived = null;
			debugConfigValid = null;
			debugConfigDownloadAttempted = true;

			// A non-empty override wins over the URL loaded from the config.
			string url = string.IsNullOrEmpty(jsonUrlOverride) ? jsonUrl : jsonUrlOverride;

			if (!string.IsNullOrEmpty(url))
			{
				DownloadManager.GetText(new WWW(url), json => SetConfig(json, "remote"), ConfigDownloadFailure);
			}
			else
			{
				ConfigDownloadFailure("Empty url");
			}
		}

		private static void LoadInitialValues()
		{
			Dictionary<string, string> vals = ParameterManager.Instance.GetAll(key => key.StartsWith("apprater_"));
			LoadValues(vals);
		}

		private static void LoadValues(Dictionary<string, string> vals)
		{
			foreach(KeyValuePair<string, string> val in vals)
			{
				// Keys containing _cond_ become condition targets. An exact "true" or "false" is
				// stored as a bool, text that parses as an integer as an int, and anything else as
				// the raw string.
				if (val.Key.Contains("_cond_"))
				{
				 	if (!requiredKeys.Contains(val.Key))
				 	{
				 		requiredKeys.Add(val.Key);
				 	}
					if (val.Value == "true" || val.Value == "false")
					{
						targetValues[val.Key] = (val.Value == "true");
					}
					else
					{
						int vInt;
						if (int.TryParse(val.Value, out vInt))
						{
							targetValues[val.Key] = vInt;
						}
						else
						{
							targetValues[val.Key] = val.Value;
						}
					}
				}
				else
				{
					switch(val.Key)
					{
						// Load remote rater values:
						case "apprater_config_id":
							currentConfigName = val.Value;
							break;
						case "apprater_trigger":
							raterTrigger = (string)val.Value;
							break;
						case "apprater_config_url":
							jsonUrl = (string)val.Value;
							break;
						case "apprater_enabled":
							// Only "true" or "YES" enable the rater, so "True" disables it.
							raterEnabled = (val.Value == "true" || val.Value == "YES");
							break;
						case "apprater_not_now_never_show":
							if (!int.TryParse(val.Value, out maxSkipsToDisable))
								maxSkipsToDisable = 0;
							break;
					}
				}
			}

			ReviewUrl = GetReviewUrl(vals);

			LoadAnalyticsValues(vals);
		}

		private static string GetReviewUrl(Dictionary<string, string> vals)
		{
			string reviewUrl = string.Empty;
			// The indexer throws KeyNotFoundException when apprater_link is absent.
			reviewUrl = (string)vals["apprater_link"];

			return reviewUrl;
		}

		private static void LoadAnalyticsValues(Dictionary<string, string> vals)
		{
			// Each event string is split on '|' into category and action. A missing key leaves the
			// event null, and GetAnalyticsEventFor then hands back null.
			analyticsEventLater = vals.ContainsKey("apprater_analytics_later") ? new AnalyticsEvent(vals["apprater_analytics_later"]) : null;
			analyticsEventLow = vals.ContainsKey("apprater_analytics_1-3") ? new AnalyticsEvent(vals["apprater_analytics_1-3"]) : null;
			analyticsEventHigh = vals.ContainsKey("apprater_analytics_4-5") ? new AnalyticsEvent(vals["apprater_analytics_4-5"]) : null;
			analyticsEventCameBackAfterHigh = vals.ContainsKey("apprater_analytics_back-4-5") ? new AnalyticsEvent(vals["apprater_analytics_back-4-5"]) : null;
		}

		/// <summary>
		/// Shows the App Rater window if all conditions are met.
		/// </summary>
		/// <returns><c>true</c>, if app rater was shown, <c>false</c> otherwise.</returns>
		public static bool ShowAppRater(string trigger)
		{
			if (CanShowRaterForTrigger(trigger) == RaterShowResult.Ok)
			{
				// Flagged before listeners and the launcher run, so a check made from inside them
				// sees AlreadyShown.
				ShownInSession = true;

				if (RaterWillOpen != null)
					RaterWillOpen();

				LaunchRater();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Checks all conditions to determine if the Rater Window should be shown.
		/// </summary>
		/// <returns>The show rater window.</returns>
		/// <param name="trigger">Trigger.</param>
		public static RaterShowResult CanShowRaterForTrigger(string trigger)
		{
			// Gates run in this order and the first one that fails names the result. The
			// alreadyRated and skippedTooMuchTimes callbacks are called directly, so both must be
			// set before a matching trigger is checked.
			if (!configReceived.HasValue && debugConfigDownloadAttempted)
				return RaterShowResult.ConfigBeingDownloaded;
			if (ShownInSession)
				return RaterShowResult.AlreadyShown;
			if (!raterEnabled)
				return RaterShowResult.IsNotEnabled;
			// Exact, case-sensitive match: "show_apprater_1" passes only if apprater_trigger holds
			// that same string.
			if (trigger != raterTrigger)
				return RaterShowResult.InactiveTrigger;
			if (alreadyRated())
				return RaterShowResult.AlreadyRated;
			if (skippedTooMuchTimes())
				return RaterShowResult.SkippedTooManyTimes;
			if (isRaterWindowReady != null && !isRaterWindowReady())
				return RaterShowResult.WindowNotReady;
			if (Application.internetReachability == NetworkReachability.NotReachable)
				return RaterShowResult.NoConnection;

			bool satisfied = true;
			// Every registered condition must hold, and with none registered the result is Ok.
			foreach (KeyValuePair<string, ICondition> pair in conditions)
			{
				if (!pair.Value.IsSatisfied())
				{
					satisfied = false;
					break;
				}
			}

			if (satisfied)
				return RaterShowResult.Ok;
			else
				return RaterShowResult.ConditionFailed;
		}

		private static void SetConfig(string json, string configSource)
		{
			// Set before parsing, so even a rejected config ends the pending state.
			configReceived = true;
			try
			{
				Dictionary<string, string> vals = JsonMapper.ToObject<Dictionary<string, string>>(json);
				// A missing or empty required key rejects the whole config before any value is
				// applied.
				foreach (string key in requiredKeys)
				{
					if (!vals.TryGetValue(key, out string val))
						throw new Exception($"No required key in new config: {key}");
					if (string.IsNullOrEmpty(val))
						throw new Exception($"No value for required key in new config: {key}");
				}
				LoadValues(vals);
				debugConfigValid = true;
			}
			catch (Exception)
			{
				// Any parse or validation error falls back to the parameter values and marks the
				// config invalid.
				LoadInitialValues();
				debugConfigValid = false;
			}
		}

		private static void ConfigDownloadFailure(string error)
		{
			// Ends the pending state, so checks go on with the values loaded at Init.
			configReceived = false;
		}

		private static void LaunchRater()
		{
			// Requires SetRaterLaunchAction to have been called first.
			launchRaterWindow();
		}

		public static string GetDebugString()
		{
			string debugString = string.Empty;

			debugString += $"Config download attempted: {debugConfigDownloadAttempted}\n";
			debugString += $"Received config: {(ConfigReceived.HasValue ? ConfigReceived.ToString() : "-")}\n";
			debugString += $"Config valid: {(debugConfigValid.HasValue ? debugConfigValid.ToString() : "-")}\n";
			debugString += $"Config name: {currentConfigName}\n";
			debugString += $"Review url: {ReviewUrl}\n";
			debugString += $"Condition count: {conditions.Count}\n";
			debugString += $"Trigger: {raterTrigger}\n";

      		foreach (KeyValuePair<string, ICondition> kv in conditions)
				debugString += $"{kv.Key} => {kv.Value.GetDebugString()}\n";

			return debugString;
		}
		#endregion
		#region Internal classes
		public class AnalyticsEvent
		{
			public string category;
			public string action;

			public AnalyticsEvent(string joinedString)
			{
				// Expects "category|action", so "rater|later" gives category "rater" and action
				// "later". Text after a second '|' is dropped, and a string without '|' makes the
				// action lookup throw.
				string[] splitted = joinedString.Split('|');
				category = splitted[0];
				action = splitted[1];
			}

			public AnalyticsEvent(string category, string action)
			{
				this.category = category;
				this.action = action;
			}
		}
		#endregion
	}
}
