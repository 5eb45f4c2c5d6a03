/*
 * Each time the object is enabled before the tutorial is finished, it schedules at most one
 * tutorial cloud. The order is the items-page boost prompt, then the bounties prompt when bounties
 * are unlocked, then the daily missions prompt once the main tutorial is done. Each branch moves
 * its step forward, and the cloud appears 0.3 seconds later on element 2. settedTutorialCloud
 * blocks a second cloud until the object is disabled again.
 */
using UnityEngine;

public class TutorialNotifierHelper : MonoBehaviour
{
    public NotifierBounties bountiesNotifier;
    public NotifierItems itemsNotifier;
    private bool settedTutorialCloud;

    private void OnDisable()
    {
        settedTutorialCloud = false;
    }

    public void OnEnable()
    {
        if (TutorialManager.IsAllDone())
            return;
        // Entered for both GoToItemsPage and ItemsPageTutSetted, so an items prompt already set
        // still blocks the bounty and daily branches, but only GoToItemsPage schedules a new
        // cloud.
        if (!settedTutorialCloud && (TutorialManager.boostStep == BoostTutStep.GoToItemsPage || TutorialManager.boostStep == BoostTutStep.ItemsPageTutSetted))
        {
            settedTutorialCloud = true;
            if (TutorialManager.boostStep == BoostTutStep.GoToItemsPage)
            {
                // Marking the prompt as set stops another enable from scheduling it again; Save
                // and Load turn this value back into GoToItemsPage.
                TutorialManager.boostStep = BoostTutStep.ItemsPageTutSetted;
                Invoke(nameof(SetItemsTutorialCloud), 0.3f);
                if (TutorialManager.dailyMissionStep == DailyMissionTutStep.GoToDailyMissionPage)
                {
                    TutorialManager.dailyMissionStep = DailyMissionTutStep.SetGoToDailyMissionPage;
                }
            }
        }
        else  if (!settedTutorialCloud && (int)TutorialManager.bountyStep <= 1 
            && NotifierBounties.UnlockedBountiesCount() > 0)
        {
            settedTutorialCloud = true;
            // Saved as SetGoToBountiesPage, then held in memory as GoToBountiesPage, so prefs and
            // this session keep different values.
            TutorialManager.bountyStep = BountyTutStep.SetGoToBountiesPage;
            SwrveEventsController.SendEventOnce("tutorial.triggered.bounties.triggered");
            PageChangedHelper.Register("actionsCounterSinceBountiesTriggered", IncreaseCounterSinceBountiesTriggered);
            TutorialManager.Save(false);
            if (TutorialManager.bountyStep == BountyTutStep.GoToBountiesPage)
            {
                TutorialManager.bountyStep = BountyTutStep.SetGoToBountiesPage;
            }
            TutorialManager.bountyStep = BountyTutStep.GoToBountiesPage;
            Invoke(nameof(SetBountyTutorialCloud), 0.3f);
        }
        else if (!settedTutorialCloud && (int)TutorialManager.dailyMissionStep <= 1 && TutorialManager.IsMainDone())
        {
            settedTutorialCloud = true;
            // Same pattern as bounties: saved as SetGoToDailyMissionPage, then held in memory as
            // GoToDailyMissionPage.
            TutorialManager.dailyMissionStep = DailyMissionTutStep.SetGoToDailyMissionPage;
            SwrveEventsController.SendEventOnce("tutorial.triggered.daily_missions.triggered");
            TutorialManager.Save(false);
            TutorialManager.dailyMissionStep = DailyMissionTutStep.GoToDailyMissionPage;
            Invoke(nameof(SetDailyMissionTutorialCloud), 0.3f);
        }
    }

    private static void IncreaseCounterSinceBountiesTriggered()
    {
        SwrveEventsController.actionsCounterSinceBountiesTriggered++;
    }

    private void SetItemsTutorialCloud()
    {
        var arrowSetup = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Bottom, 1f, 0.15f, true, 0.2f);
        arrowSetup.holderEndPos = new Vector3(0, -0.13f, 0);
        // Positions 12, 10 and 14 index tutorialElementPositions. All three clouds reuse element 2
        // on the Gun page, so a later cloud sets up the same element again.
        TutorialElementsHolder.Instance.SetElement(12, "tutorial_23", false, UIFloatingElement.UIFloatSide.Left, UIFloatingElement.UIFloatType.Relative, 2, Global.MenuPages.Gun, "TutorialSlideInUp", "TutorialSlideOutDown", arrowSetup);
    }

    private void SetBountyTutorialCloud()
    {
        var arrowSetup = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Bottom, 1f, 0.15f, true, 0.2f);
        arrowSetup.holderEndPos = new Vector3(0, -0.13f, 0);
        TutorialElementsHolder.Instance.SetElement(10, "tutorial_9", false, UIFloatingElement.UIFloatSide.Left, UIFloatingElement.UIFloatType.Relative, 2, Global.MenuPages.Gun, "TutorialSlideInUp", "TutorialSlideOutDown", arrowSetup);
    }
    private void SetDailyMissionTutorialCloud()
    {
        var arrowSetup = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Bottom, 1f, 0.15f, true, 0.2f);
        arrowSetup.holderEndPos = new Vector3(0, -0.13f, 0);
        TutorialElementsHolder.Instance.SetElement(14, "tutorial_9", false, UIFloatingElement.UIFloatSide.Left, UIFloatingElement.UIFloatType.Relative, 2, Global.MenuPages.Gun, "TutorialSlideInUp", "TutorialSlideOutDown", arrowSetup);
    }
}
