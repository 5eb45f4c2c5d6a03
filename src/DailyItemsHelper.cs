/*
 * Keeps the daily-reward streak's last tier and date in static fields, loaded by Init, and turns
 * them into today's reward day. Init must run before GetRewardTier, which parses lastDate.
 * GetRewardTier returns -1 when the stored date is not in the past and 0 when the reward was
 * already taken today. It returns the next tier after a claim yesterday, and 1 when the streak
 * broke or was cleared. It also updates the play_row bounties.
 */
using System;
using UnityEngine;

public class DailyItemsHelper : MonoBehaviour
{
	public static int lastTier = 1;

	public static string lastDate = string.Empty;

	public static void Init()
	{
		lastTier = PlayerPrefsController.prefsContainer.lastDailyRewardTier;
		lastDate = PlayerPrefsController.prefsContainer.GetLastDailyRewardDate();
	}

	public static void ClearDaily()
	{
		PlayerPrefsController.prefsContainer.lastDailyRewardTier = 0;
		PlayerPrefsController.prefsContainer.lastDailyDate = DateTime.Now.ToString();
		PlayerData.Save();
	}

	public static DateTime GetFirstDayDate()
	{
		string firstDailyRewardDayDate = PlayerPrefsController.prefsContainer.firstDailyRewardDayDate;
		DateTime result = default(DateTime);
		if (string.IsNullOrEmpty(firstDailyRewardDayDate))
		{
			// A missing or unparseable first-day date falls back to now, so elapsed-day checks see
			// about zero days.
			return DateTime.Now;
		}
		if (DateTime.TryParse(firstDailyRewardDayDate, out result))
		{
			return result;
		}
		return DateTime.Now;
	}

	public static int GetRewardTier()
	{
		DateTime dateTime = DateTime.Parse(lastDate);
		if ((DateTime.Now - dateTime).TotalDays > 0.0)
		{
			// Calendar dates are compared, not hours: a claim at 23:50 and a visit at 00:10 the
			// next day still continue the streak.
			if (dateTime.AddDays(1.0).Date == DateTime.Now.Date)
			{
				lastTier++;
				BountyHelper.AddBountyProgress("play_row_7", 1);
				BountyHelper.AddBountyProgress("play_row_21", 1);
				return lastTier;
			}
			// A gap of more than one calendar day restarts at tier 1, resets both row bounties and
			// records today as the streak's first day.
			if (dateTime.AddDays(1.0).Date < DateTime.Now.Date)
			{
				BountyHelper.SetBountyProgress("play_row_7", 1);
				BountyHelper.SetBountyProgress("play_row_21", 1);
				lastTier = 1;
				PlayerPrefsController.prefsContainer.firstDailyRewardDayDate = DateTime.Now.ToString();
				PlayerData.Save();
				return lastTier;
			}
			// Same calendar day: a tier of 0, as left by ClearDaily, starts the streak at 1;
			// otherwise 0 means already claimed today.
			if (lastTier == 0)
			{
				PlayerPrefsController.prefsContainer.firstDailyRewardDayDate = DateTime.Now.ToString();
				PlayerData.Save();
				return 1;
			}
			return 0;
		}
		return -1;
	}
}
