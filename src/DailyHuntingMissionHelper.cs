/*
 * Schedules the daily-hunt local notifications and picks the day's hunting mission. SetupNotif
 * hooks SetNotification to app focus loss and to quit. Each run books tomorrow's and the next
 * day's "new daily" alerts, and adds a same-day alert and a 19:00 reminder when their conditions
 * hold. Init rolls a new random mission when a whole day has passed or none is stored, and sets
 * the shared newHuntWaiting flag. It then shows the lock timer or unlocks the hunt.
 */
using System;
using MIVEFEN.ProjectModificators;
using UnityEngine;

public class DailyHuntingMissionHelper : MonoBehaviour
{
	public DailyHuntTimerUpdater lockUpdater;

	private string lastMissionDateString;

	public static void SetupNotif()
	{
		AppStateEventDispatcher.WillLoseFocus += GameLoseFocus;
		AppStateEventDispatcher.WillQuit += SetNotification;
	}

	private static void SetNotification()
	{
		SetNotifToday();
		int @int = ModificatorsManager.Instance.GetInt("DailyHuntNewNotif");
		// The hour comes from the DailyHuntNewNotif modifier: with 9, the two alerts fire at 09:00
		// tomorrow and at 09:00 the day after, under ids 5 and 6.
		NotificationMain.Instance.CreateNotification(DateTime.Now.AddDays(1.0).Date.AddHours(@int), StringManager.Get("notificationTitle_new_daily"), StringManager.Get("notificationDesc_new_daily"), 5);
		NotificationMain.Instance.CreateNotification(DateTime.Now.AddDays(2.0).Date.AddHours(@int), StringManager.Get("notificationTitle_new_daily"), StringManager.Get("notificationDesc_new_daily"), 6);
		SetDailyHuntingReminder();
	}

	private static void SetDailyHuntingReminder()
	{
		// The reminder is booked only when today's daily reward is already claimed, a hunt is
		// still waiting, and it is before 19:00.
		if (DailyItemController.IsClaimedToday() && PlayerPrefsController.prefsContainer.newHuntWaiting == 1 && DateTime.Now.Hour < 19)
		{
			NotificationMain.Instance.CreateNotification(DateTime.Now.Date.AddHours(19.0), StringManager.Get("notificationTitle_daily_reminder"), StringManager.Get("notificationDesc_daily_reminder"), 13);
		}
	}

	private static void SetNotifToday()
	{
		// A same-day alert at the configured hour is booked only for a waiting hunt and only
		// before 08:00.
		if (PlayerPrefsController.prefsContainer.newHuntWaiting == 1 && DateTime.Now.Hour < 8)
		{
			int @int = ModificatorsManager.Instance.GetInt("DailyHuntNewNotif");
			NotificationMain.Instance.CreateNotification(DateTime.Now.Date.AddHours(@int), StringManager.Get("notificationTitle_new_daily"), StringManager.Get("notificationDesc_new_daily"), 4);
		}
	}

	private static void GameLoseFocus()
	{
		SetNotification();
	}

	public static void SetNewHuntWaiting(bool state)
	{
		PlayerPrefsController.prefsContainer.newHuntWaiting = (state ? 1 : 0);
	}

	public void Init()
	{
		lastMissionDateString = PlayerPrefsController.prefsContainer.GetLastDailyHuntDate();
		// Days counts whole days only, so 23 hours since the stored date gives 0 and keeps the
		// current mission unless the stored mission is negative.
		TimeSpan timeSpan = DateTime.Now - DateTime.Parse(lastMissionDateString);
		int currentDailyHuntingMission = PlayerData.GetCurrentDailyHuntingMission();
		if (timeSpan.Days >= 1 || currentDailyHuntingMission < 0)
		{
			RandomNewDailyHuntingMission();
			SetNewHuntWaiting(true);
		}
		bool flag = ((PlayerData.dailyHuntLocked != 1) ? false : true);
		if (flag)
		{
			DailyHuntTimer.Run();
			// The lock flag is tested again after DailyHuntTimer.Run; if it is no longer 1, the
			// timer is hidden and the hunt unlocked.
			if (PlayerData.dailyHuntLocked != 1)
			{
				lockUpdater.HideTimer();
				MissionSelectionController.instance.UnlockDailyHunt();
				return;
			}
			lockUpdater.ShowTimer();
			int dailyHuntLockReason = PlayerData.dailyHuntLockReason;
			// Lock reasons 1 and 2 both lock the hunt; any other reason leaves the timer shown
			// without a lock call.
			if (dailyHuntLockReason == 1)
			{
				MissionSelectionController.instance.LockDailyHunt();
			}
			else if (dailyHuntLockReason == 2)
			{
				MissionSelectionController.instance.LockDailyHunt();
			}
		}
		else
		{
			lockUpdater.HideTimer();
			MissionSelectionController.instance.UnlockDailyHunt();
		}
	}

	public static void RandomNewDailyHuntingMission()
	{
		int latestTier = PlayerData.latestTier;
		int num = latestTier - 1;
		// Each tier owns seven mission numbers. Tier 1 gives Range(1, 8), which is 1 to 7 because
		// the integer upper bound is exclusive; tier 3 gives 15 to 21.
		int num2 = num * 7 + 1;
		int max = num * 7 + 7 + 1;
		int num3 = UnityEngine.Random.Range(num2, max);
		PlayerData.SetCurrentDailyHuntingMission(num3);
	}
}
