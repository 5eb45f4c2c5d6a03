/*
 * Refills player energy by one unit for each "EnergyRefillTime" interval, counting down in a
 * coroutine on a component that is created on first use. Init hooks app-state events: pausing
 * stops the countdown, resuming restarts it, and losing focus or quitting schedules a local
 * notification for when energy will be full. The start of the current interval is saved as a
 * string in PlayerPrefs. On a restart, the coroutine credits whole intervals that passed while the
 * app was away and then counts down the rest. The static energyTimerActive flag keeps two
 * countdowns from running at once.
 */
using System;
using System.Collections;
using UnityEngine;
using MIVEFEN.ProjectModificators;

public class EnergyManager : MonoBehaviour {
    public delegate void TimerChanged(float timeLeft);
    public static Action onEnergyRefill;
    public static TimerChanged onTimeChange;
    public static float timeLeft;
    public static bool energyTimerActive;

    public static string energyRefillTimePrefs = "EnergyRefillTimePrefs";
    public static string currentRefillTimePrefs = "CurrentRefillTimePrefs";
    public static string refillStartTimePrefs = "RefillStartTimePrefs";

    static EnergyManager Instance;
    IEnumerator energyTimerC;
    public static EnergyManager instance
    {
        get
        {
            if (Instance == null)
            {
                Create();
            }
            return Instance;
        }
    }

    public static void Init()
    {
        AppStateEventDispatcher.WillResume += GameWillResume;
        AppStateEventDispatcher.WillPause += GameWillPause;
        AppStateEventDispatcher.WillLoseFocus += GameLoseFocus;
        AppStateEventDispatcher.WillQuit += SetNotification;

        StartEnergyTimer();
    }

    static void SetNotification()
    {
        // A notification is scheduled only when energy is below the configured
        // "MaximumNotificationEnergy" and the computed full time is still in the future.
        if (PlayerData.energy < ModificatorsManager.Instance.GetInt("MaximumNotificationEnergy"))
        {
            var date = GetRefillDate();
            if ((date - DateTime.Now).TotalSeconds > 0)
            {
                NotificationMain.Instance.CreateNotification(date, StringManager.Get("notificationTitle_full_energy"),
                    StringManager.Get("notificationDesc_full_energy"), 4);
            }
        }
    }

    static void GameLoseFocus()
    {
        SetNotification();
    }

    static DateTime GetRefillDate()
    {
        var startTime = PlayerPrefs.GetString(refillStartTimePrefs, string.Empty);

        if (!string.IsNullOrEmpty(startTime))
        {
            // The full time is the saved interval start plus one interval for each missing unit;
            // with maximum 5, energy 2 and interval 600, that is start + 1800 seconds.
            return DateTime.Parse(startTime).AddSeconds((Global.maximumEnergy - PlayerData.energy) * ModificatorsManager.Instance.GetInt("EnergyRefillTime"));
        }
        else
        {
            // With no saved start, this returns now, so SetNotification's future check fails and
            // no notification is made.
            return DateTime.Now;
        }
    }

    static void GameWillPause()
    {
        if (Instance != null && Instance.energyTimerC != null)
        {
            Instance.StopCoroutine(Instance.energyTimerC);
        }
        // The saved start is kept while the flag is cleared, so the StartEnergyTimer call on
        // resume credits the time spent paused.
        energyTimerActive = false;
    }

    static void GameWillResume()
    {
        SpecialOfferManager.ResetTimer();
        StartEnergyTimer();
    }
    
    static void Create()
    {
        if (Instance )
        {
            return;
        }
        Instance = GlobalHelper.SpawnScriptInstance<EnergyManager>(PersistentAnchor.Get());
    }

    public static void StartEnergyTimer()
    {
        // Nothing starts when energy is already full or a countdown is running.
        if(PlayerData.energy >= Global.maximumEnergy || energyTimerActive)
        {
            return;
        }
        energyTimerActive = true;
        if (instance.energyTimerC != null)
        {
            instance.StopCoroutine(instance.energyTimerC);
        }
        instance.energyTimerC = instance.EnergyTimer();
        instance.StartCoroutine(instance.energyTimerC);
    }

    public static void StopEnergyCounter()
    {
        if (instance.energyTimerC != null)
        {
            instance.StopCoroutine(instance.energyTimerC);
        }
        PlayerPrefs.DeleteKey(refillStartTimePrefs);
        energyTimerActive = false;
    }

    public IEnumerator EnergyTimer()
    {
        if(PlayerData.energy == Global.maximumEnergy)
        {
            yield break;
        }
        var startTime = PlayerPrefs.GetString(refillStartTimePrefs, string.Empty);
        timeLeft = ModificatorsManager.Instance.GetInt("EnergyRefillTime");

        // With no saved start, a full interval begins now and its start is recorded.
        if (startTime == string.Empty)
        {
            PlayerPrefs.SetString(refillStartTimePrefs, DateTime.Now.ToString());
            while (timeLeft > 0f)
            {
                // timeLeft drops before each one-second wait, so listeners first see the interval
                // minus one.
                timeLeft--;
                yield return new WaitForSeconds(1f);
                if(onTimeChange != null)
                {
                    onTimeChange(timeLeft);
                }
            }
            // One unit is granted per finished countdown, and the coroutine does not start another
            // countdown itself.
            energyTimerActive = false;
            PlayerPrefs.DeleteKey(refillStartTimePrefs);
            PlayerData.AddEnergy(1);
            if (onEnergyRefill != null)
            {
                onEnergyRefill();
            }
        }
        else
        {
            // The start string is written with DateTime.ToString and read back with
            // DateTime.Parse, both using the current culture.
            var span = DateTime.Now - DateTime.Parse(startTime);
            var secondsTotal = (float)span.TotalSeconds;
            var energyGathered = 0;
            // Whole intervals are peeled off the elapsed time; with interval 600 and 1500 seconds
            // elapsed, 2 units are gathered and 300 seconds remain. Because the test is strict,
            // exactly 600 seconds gathers nothing and leaves timeLeft at 0, so the unit is granted
            // after the loop below.
            while (secondsTotal > ModificatorsManager.Instance.GetInt("EnergyRefillTime"))
            {
                secondsTotal -= ModificatorsManager.Instance.GetInt("EnergyRefillTime");
                energyGathered++;
            }
            PlayerData.AddEnergy(energyGathered);
            if (onEnergyRefill != null && energyGathered > 0)
            {
                onEnergyRefill();
            }

            if (PlayerData.energy >= Global.maximumEnergy)
            {
                energyTimerActive = false;
                PlayerPrefs.DeleteKey(refillStartTimePrefs);
                yield break;
            }

            // Continuing the example, 600 − 300 leaves 300 seconds to count down.
            timeLeft = ModificatorsManager.Instance.GetInt("EnergyRefillTime") - secondsTotal;
            // The start is rewritten to now minus the leftover seconds, so it again marks the
            // beginning of the current partial interval.
            PlayerPrefs.SetString(refillStartTimePrefs, DateTime.Now.AddSeconds(-secondsTotal).ToString());
            while (timeLeft > 0f)
            {
                timeLeft--;
                yield return new WaitForSeconds(1f);
                if (onTimeChange != null)
                {
                    onTimeChange(timeLeft);
                }
            }
            energyTimerActive = false;
            PlayerPrefs.DeleteKey(refillStartTimePrefs);
            PlayerData.AddEnergy(1);
            if (onEnergyRefill != null)
            {
                onEnergyRefill();
            }
        }
    }
}
