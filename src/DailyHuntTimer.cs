/*
 * Drives a countdown for a locked daily hunt from the stored unlock date. It reports remaining
 * seconds through updateTimer and signals the end through onComplete. Run reads PlayerData; if the
 * unlock moment is still ahead, it sends the starting value and launches a coroutine that keeps
 * reporting, and if the moment has passed, it fires onComplete at once. ResetLock stops any
 * running countdown, sends -1, then calls Run again, and it also runs when the app resumes from
 * pause, so the remaining time is recomputed from the clock.
 */
using System;
using System.Collections;
using UnityEngine;

public class DailyHuntTimer : MonoBehaviour
{
    public static Action<float> updateTimer;
    public static Action onComplete;

    /// <summary>
    /// Handle of the running countdown so it can be stopped; null when none is active, and every
    /// path stops the old one before replacing it.
    /// </summary>
    public static IEnumerator timerIEnumerator;

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == false)
        {
            ResetLock();
        }
    }
    public static void ResetLock()
    {
        if (timerIEnumerator != null)
        {
            CoroutineManager.Instance.StopC(timerIEnumerator);
            timerIEnumerator = null;
        }

        // -1 is the value DailyHuntTimerUpdater treats as a request to hide its timer display.
        if (updateTimer != null)
            updateTimer(-1);

        Run();
    }
    public static void Run()
    {
        bool bLocked = (PlayerData.dailyHuntLocked == 1) ? true : false;
        if (bLocked == true)
        {
            string date = PlayerData.dailyHuntUnlockDate;
            DateTime dTime;

            if (!string.IsNullOrEmpty(date))
            {
                dTime = DateTime.Parse(date);
            }
            else
            {
                // With no stored date the difference below comes out at about zero or less, so the
                // hunt is treated as already unlocked.
                dTime = System.DateTime.Now;
            }

            var dif = dTime - System.DateTime.Now;
            if (dif.TotalSeconds > 0)
            {
                // Truncated to whole seconds, e.g. 90.7 seconds left becomes 90.
                float lockTime = (int)(dif.TotalSeconds);

                if (timerIEnumerator != null)
                {
                    CoroutineManager.Instance.StopC(timerIEnumerator);
                    timerIEnumerator = null;
                }

                if (updateTimer != null)
                {
                    updateTimer(lockTime);
                }
                timerIEnumerator = CoroutineManager.LaunchCoroutine(TimerUpdateC(lockTime));
            }
            else
            {
                if (timerIEnumerator != null)
                {
                    CoroutineManager.Instance.StopC(timerIEnumerator);
                    timerIEnumerator = null;
                }
                if (onComplete != null)
                {
                    onComplete();
                }
            }
        }
    }
    static IEnumerator TimerUpdateC(float lockTime)
    {
        float time = 0;
        float lastTime = Time.time;
        // Elapsed time is summed from Time.time deltas every half second; e.g. lockTime 1 reports
        // 0.5, 0, -0.5 and then exits, so the last report can be slightly negative.
        while (time <= lockTime)
        {
            yield return new WaitForSeconds(0.5f);
            time += (Time.time - lastTime);
            lastTime = Time.time;
            if (updateTimer != null)
                updateTimer(lockTime - time);
        }

        if (onComplete != null)
            onComplete();
    }
}
