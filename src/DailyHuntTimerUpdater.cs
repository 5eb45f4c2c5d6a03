/*
 * Shows the daily hunt countdown in a label and clears the lock when it finishes, by subscribing
 * to DailyHuntTimer's static callbacks while enabled. On completion it resets the stored lock
 * fields to unlocked, hides the timer and tells the mission selection controller to end the lock.
 */
using UnityEngine;

public class DailyHuntTimerUpdater : MonoBehaviour 
{
    public StringLabel timer;
    public SpriteRenderer lockSprite;
    public SpriteRenderer lockBG;
    public MissionModeHandler dailyMissionMode;

    void OnEnable()
    {
        // Removing first keeps a single subscription if OnEnable runs again without OnDisable.
        DailyHuntTimer.updateTimer -= UpdateTimer;
        DailyHuntTimer.updateTimer += UpdateTimer;
        DailyHuntTimer.onComplete += UnlockDailyHunt;
    }

    void OnDisable()
    {
        DailyHuntTimer.onComplete -= UnlockDailyHunt;
        DailyHuntTimer.updateTimer -= UpdateTimer;
    }

    void UpdateTimer(float time)
    {
        // -1 comes from DailyHuntTimer.ResetLock just before it recounts.
        if (time == -1f)
        {
            HideTimer();
        }
        else
        {
            timer.UpdateText(string.Format("{0}", GlobalHelper.FormatTime(time)));
        }
    }

    public void HideTimer()
    {
        timer.Clear();
        lockBG.enabled = false;
    }

    public void ShowTimer()
    {
        lockBG.enabled = true;
    }

    void UnlockDailyHunt()
    {
        PlayerData.dailyHuntLocked = 0;
        PlayerData.dailyHuntLockReason = 0;
        PlayerData.dailyHuntUnlockDate = string.Empty;
        HideTimer();
        MissionSelectionController.instance.EndDailyHuntLock();
    }
}
