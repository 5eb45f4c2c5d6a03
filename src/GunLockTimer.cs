using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counts down the import of each of the 14 gun groups and marks a gun owned when its time runs
/// out; the times are kept in PlayerPrefs so they carry over restarts.
/// </summary>
public class GunLockTimer : MonoBehaviour
{
    //timer display
    public static Action<int, float> updateTimer;
    //action to fire when imported
    public static Action onComplete;
    //reference to gun upgrade helper
    public GunUpgradeHelper upgradeHelper;
    //holder of all running coroutines
    public static Dictionary<int, IEnumerator> gunLockTimerList = new Dictionary<int, IEnumerator>();

    //initial check
    public void Init()
    {
        for (int i = 0; i < Constants.gunCount; i++)
        {
            Run(i);
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // On resume, timers are rebuilt from wall-clock time, since Time.time does not count the
        // time spent paused.
        if (!pauseStatus)
        {
            ResetLock();
        }
    }

    //reset all coroutines and rerun them after check
    public static void ResetLock()
    {
        for (int i = 0; i < Constants.gunCount; i++)
        {
            if (gunLockTimerList.ContainsKey(i))
            {
                CoroutineManager.Instance.StopC(gunLockTimerList[i]);
            }
        }
        if (updateTimer != null)
        {
            // (-1, -1) asks the listeners to clear their labels.
            updateTimer(-1, -1);
        }
        for (int i = 0; i < Constants.gunCount; i++)
        {
            Run(i);
        }
    }

    //create a coroutine to check if a gun is finished importing
    public static void Run(int i)
    {
        // With no saved date the default is now, so the elapsed time is zero.
        string importDatePrefs = PlayerPrefs.GetString("gunImportDatePrefs" + i, DateTime.Now.ToString());
        int importTimePrefs = PlayerPrefs.GetInt("gunImportTimePrefs" + i, 0);
        TimeSpan difference = DateTime.Now - DateTime.Parse(importDatePrefs);
        float startTime = Time.time;
        // A timer runs only for groups with a saved import time above 0.
        if (importTimePrefs > 0)
        {
            // Remaining seconds = saved duration minus wall time elapsed; e.g. 3600 with 1000 s
            // gone leaves 2600. It can be negative, and then the import completes almost at once.
            float lockTime = importTimePrefs - (int)difference.TotalSeconds;
            if (gunLockTimerList.ContainsKey(i))
            {
                CoroutineManager.Instance.StopC(gunLockTimerList[i]);
                gunLockTimerList[i] = CoroutineManager.LaunchCoroutine(TimerUpdateC(i, startTime, lockTime));
            }
            else
            {
                gunLockTimerList.Add(i, CoroutineManager.LaunchCoroutine(TimerUpdateC(i, startTime, lockTime)));
            }
        }
    }

    //Coroutine which display timer on screen if user is looking at gun and mark somehow that gun is unlocked after timer fully expired
    static IEnumerator TimerUpdateC(int gunNo, float startTime, float lockTime)
    {
        float time = 0;
        float lastTime = startTime;
        if (updateTimer != null)
        {
            updateTimer(gunNo, lockTime - time);
        }
        while (time <= lockTime)
        {
            yield return new WaitForSeconds(0.5f);
            // Adds the real elapsed time, not 0.5, because the wait may run long.
            time += Time.time - lastTime;
            lastTime = Time.time;
            if (updateTimer != null)
            {
                updateTimer(gunNo, lockTime - time);
            }
        }
        GunImported(gunNo);
        if (onComplete != null)
        {
            onComplete();
        }
    }

    //call when gun import is completed
    public static void GunImported(int gunNo)
    {
        //update player data
        PlayerData.SetOwnedGun(gunNo, PlayerData.GetOwnedGun(gunNo) + 1);
        PlayerData.SetGunStatus(gunNo, GunStatus.Owned);
        //reset timer counter in player prefs
        PlayerPrefs.DeleteKey("gunImportDatePrefs" + gunNo);
        PlayerPrefs.DeleteKey("gunImportTimePrefs" + gunNo);
        PlayerData.SetGunImportComplete(gunNo);
        //recheck up all gun lock timers
        ResetLock();

        //update gun
        if (Global.ActivePage != Global.MenuPages.Gun || GunSelectionController.instance.selectedGunGroup != gunNo)
        {
            //if gun is saved equipped one => auto equip when import completed
            if (PlayerData.equippedGunGroup == gunNo)
            {
                // Each group holds 15 gun IDs, so the ID is group * 15 plus the owned level.
                PlayerData.equippedGunID = gunNo * Constants.gunUpgradeCount + PlayerData.GetOwnedGun(gunNo);
				PlayerPrefsController.prefsContainer.lastEquippedGunID = PlayerData.equippedGunID;
            }
            return;
        }
        // The upgrade animation runs only while this gun's page is the one on screen.
        GunUpgradeHelper.instance.StartScopeUpgradeAnimationIn();
    }
}
