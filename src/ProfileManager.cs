/*
 * Drives a profile panel. On enable it fills its labels from PlayerData counters and subscribes to
 * the playtime timer so the time-in-game label keeps updating, and it unsubscribes on disable.
 * ShowProfile and HideProfile slide the panel in or out through a coroutine, raise the global
 * animation counter and switch the top bar's back button icon. They also refresh the video and,
 * when an offer is active, the special-offer slider.
 */
using UnityEngine;

public class ProfileManager : MonoBehaviour
{
    public bool isActive;

    public StringLabel timeSpentInGame, accuracy, totalHuntings, totalZombieKilled, totalDinoKilled,heartShots,brainShots,lungShots,headShots,timeBonus,noscopeBonus,accuracyBonus;

    public AnimationHelper animationHelper;

    /// <summary>
    /// True only while the GameObject is active and ShowProfile has set isActive; isVisible ignores
    /// isActive.
    /// </summary>
    public bool isActiveAndVisible
    {
        get
        {
            return gameObject.activeSelf && isActive;
        }
    }

    public bool isVisible
    {
        get
        {
            return gameObject.activeSelf;
        }
    }

    public void UpdateTimeSpentInGame(string time)
    {
        // Timer updates are dropped while the label is inactive in the hierarchy.
        if (timeSpentInGame.gameObject.activeInHierarchy)
        {
            timeSpentInGame.UpdateText(time);
        }
    }

    void OnDisable()
    {
        // Nothing is unsubscribed while Global.isShuttingDown is set; otherwise the handler is
        // removed only if the timer instance still exists.
        if (Global.isShuttingDown)
            return;

        if (PlaytimeTimer.Instance)
           PlaytimeTimer.Instance.updatePlayTimeAction -= UpdateTimeSpentInGame;
    }

    public void HideProfile()
    {
        isActive = false;
        Global.animationCounter++;
       
        CoroutineManager.LaunchCoroutine(animationHelper.PlayAnimationDelayed("SlideOutProfile"));
        TopBarController.instance.SetBackButtonProfileIcon();

        InstantVideo.Instance.Refresh();
        if (SpecialOfferManager.activeOffer != SpecialOfferManager.SpecialOfferType.None)
           SpecialOfferSlider.Instance.Refresh();
    }

    public void ShowProfile()
    {
        Global.animationCounter++;
        isActive = true;

        CoroutineManager.LaunchCoroutine(animationHelper.PlayAnimationDelayed("SlideInProfile"));

        TopBarController.instance.SetBackButtonArrow();

        InstantVideo.Instance.Refresh();
        if (SpecialOfferManager.activeOffer != SpecialOfferManager.SpecialOfferType.None)
           SpecialOfferSlider.Instance.Refresh();
    }

    void OnEnable()
    {
        PlaytimeTimer.Instance.updatePlayTimeAction += UpdateTimeSpentInGame;

        heartShots.UpdateText(PlayerData.heartShotsCount.ToStringCurrency());
        brainShots.UpdateText(PlayerData.brainShotsCount.ToStringCurrency());
        lungShots.UpdateText(PlayerData.lungShotsCount.ToString());
        headShots.UpdateText(PlayerData.headShotsCount.ToString());

        totalDinoKilled.UpdateText(PlayerData.totalDinoKilled.ToStringCurrency());
        totalZombieKilled.UpdateText(PlayerData.totalZombieKilled.ToStringCurrency());
        totalHuntings.UpdateText(PlayerData.totalHuntings.ToStringCurrency());
        timeSpentInGame.UpdateText(PlayerData.timeSpentInGame);
        // Accuracy is shown as a percentage with two decimals; for example, 0.1234 becomes 12.34%.
        accuracy.UpdateText(string.Format("{0:0.00%}", PlayerData.accuracy));
        timeBonus.UpdateText(PlayerData.timeBonusesGained.ToStringCurrency());
        accuracyBonus.UpdateText(PlayerData.accuracyBonusesGained.ToStringCurrency());
    }
}
