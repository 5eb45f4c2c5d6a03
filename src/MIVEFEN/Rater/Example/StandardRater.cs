/*
 * Connects the generic rater to the SessionInfo counters and to RaterExample's window. Four
 * getters feed the condition checks. Readiness requires a rater window to be assigned, and
 * launching activates that window.
 */
using UnityEngine;
using MIVEFEN.Rater.Controller;

namespace MIVEFEN.Rater.Example
{
	public class StandardRater : Standard.StandardRaterBase<StandardRater>
	{
		public override void Init()
		{
			Init(() => SessionInfo.Session,
				 () => SessionInfo.GameCounter,
				 () => SessionInfo.GameBalance,
				 () => SessionInfo.WonInARow,
				 () => CanShowRaterWindow(),
				 () => ShowRaterWindow());

			SetAnalyticsAction((category, action) => ReportToAnalytics(category, action));
		}

		private bool CanShowRaterWindow()
		{
			return (RaterExample.instance != null && RaterExample.instance.raterWindow);
		}

		private void ShowRaterWindow()
		{
			RaterExample.instance.raterWindow.SetActive(true);
		}

		private void ReportToAnalytics(string category, string action)
		{
		}
	}
}
