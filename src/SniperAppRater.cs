/*
 * Connects the StandardRaterBase rating logic to PlayerData counters and session figures, to a
 * check for whether the rating popup can be shown, and to a callback that shows it. Rater
 * analytics are sent as Swrve events.
 */
using UnityEngine;
using MIVEFEN.Rater.Standard;
using System;

public class SniperAppRater : StandardRaterBase<SniperAppRater>
{

	public static Action OnCloseApprater;

    string[] triggers = {"show_apprater_1", "show_apprater_2", "show_apprater_3"};

    public override void Init()
    {
        Init(() => PlayerData.sessionCnt, () => PlayerData.gameCount, () => MIVEFEN.Rater.Example.SessionInfo.GameBalance, () => MIVEFEN.Rater.Example.SessionInfo.WonInARow, () => this.CanShowRaterWindow(), () => { this.ShowRaterWindow(); });
        SetAnalyticsAction(ReportToAnalytics);
    }

    bool CanShowRaterWindow()
    {
        // True only when a rater instance exists and PopupHelper has a raterPopup assigned.
        return SniperAppRater.Instance != null && PopupHelper.Instance.raterPopup != null;
    }

    void ShowRaterWindow()
    {
        RaterWindow.show = true;
        PopupHelper.Instance.ShowAppRater();
    }

    void ReportToAnalytics(string category, string action)
    {
        // Category "popup" and action "shown" would send "apprater.popup_shown".
        SwrveEventsController.SendEvent("apprater." + category + "_" + action);
    }
}
