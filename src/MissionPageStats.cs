/*
 * Drives the mission selection page, keeping five mission-mode handlers (main missions, bosses,
 * freelance prey, freelance hunter and daily hunting) in step with each other and with the stats
 * panel. UpdateMissionInfo first sets each mode's status, with boss mode acting as the gate for
 * the freelance and daily modes. It then builds the selected GameMissionData for
 * PlayerData.activeMode, pushes its water need, damage, objective and reward into statsHelper, and
 * saves it through missionSelectionController. UpdateBars turns the same statuses into progress
 * text and bar fill. The daily-hunting day counter lives in PlayerPrefs: playDailyHunting records
 * a play, and getDailyHuntingDay advances the counter once per later calendar day.
 */
using System;
using UnityEngine;

public class MissionPageStats : MonoBehaviour
{
	/// <summary>
	/// Each handler owns one mode's missionStatus, lock image, progress bar and progress text;
	/// every method here reads or writes these fields directly, so all five must be assigned in the
	/// inspector.
	/// </summary>
	public MissionModeHandler missionHandler;
	public MissionModeHandler bossHandler;
	public MissionModeHandler freelanceHunterHandler;
	public MissionModeHandler freelancePreyHandler;
	public MissionModeHandler dailyMissionHandler;
	public MissionStatsHelper statsHelper;
	public MissionSelectionController missionSelectionController;
	public DailyHuntingMissionHelper dailyHuntingMissionHelper;

	public void StopShine()
	{
		missionHandler.StopShine();
		bossHandler.StopShine();
		freelanceHunterHandler.StopShine();
		freelancePreyHandler.StopShine();
		dailyMissionHandler.StopShine();
	}

	/// <summary>
	/// Points the main-mission handler's tutorial choose and play steps at the second main
	/// contract.
	/// </summary>
	public void Set2ndMissionTutorial()
	{
		missionHandler.chooseStep = TutorialStep.Choose2ndMainContract;
		missionHandler.playModeStep = TutorialStep.Play2ndMainContract;
	}

	public void SetMissionModeStatus(MissionModeHandler.MissionModeStatus status)
	{
		missionHandler.missionStatus = status;
	}

	public void SetBossModeStatus(MissionModeHandler.MissionModeStatus status)
	{
		bossHandler.missionStatus = status;
	}

	/// <summary>
	/// A Locked daily hunt stays Locked; any other status, TimeLocked included, becomes
	/// TutorialInactive while its tutorial blocks it and Available otherwise.
	/// </summary>
	public void UnlockDailyHunt()
	{
		if (dailyMissionHandler.missionStatus != MissionModeHandler.MissionModeStatus.Locked)
		{
			if (IsModeTutorialLocked(MissionModes.DailyHunting))
			{
				dailyMissionHandler.missionStatus = MissionModeHandler.MissionModeStatus.TutorialInactive;
			}
			else
			{
				dailyMissionHandler.missionStatus = MissionModeHandler.MissionModeStatus.Available;
			}
		}
	}

	/// <summary>
	/// Daily hunting follows boss mode: if bosses are unlocked it reopens, otherwise it is
	/// hard-locked.
	/// </summary>
	public void EndDailyHunt()
	{
		if (bossHandler.missionStatus != MissionModeHandler.MissionModeStatus.Locked)
		{
			SetDailyHuntAvailable();
		}
		else
		{
			SetDailyHuntLocked();
		}
	}

	/// <summary>
	/// In the tutorial branch the lock image is left as it was; only the Available branch enables
	/// it.
	/// </summary>
	private void SetDailyHuntAvailable()
	{
		if (IsModeTutorialLocked(MissionModes.DailyHunting))
		{
			dailyMissionHandler.missionStatus = MissionModeHandler.MissionModeStatus.TutorialInactive;
		}
		else
		{
			dailyMissionHandler.modeLock.enabled = true;
			dailyMissionHandler.missionStatus = MissionModeHandler.MissionModeStatus.Available;
		}
	}

	private void SetDailyHuntLocked()
	{
		dailyMissionHandler.modeLock.enabled = true;
		dailyMissionHandler.missionStatus = MissionModeHandler.MissionModeStatus.Locked;
	}

	/// <summary>
	/// Only non-Locked statuses turn into TimeLocked, so a hard lock is never downgraded to a time
	/// lock.
	/// </summary>
	public void LockDailyHunt()
	{
		if (dailyMissionHandler.missionStatus != MissionModeHandler.MissionModeStatus.Locked)
		{
			dailyMissionHandler.missionStatus = MissionModeHandler.MissionModeStatus.TimeLocked;
		}
	}

	/// <summary>
	/// Forwards the selection to the handler matching PlayerData.activeMode; MissionModes.None and
	/// any unlisted mode select nothing.
	/// </summary>
	public void SelectMode()
	{
		switch (PlayerData.activeMode)
		{
		case MissionModes.Boss:
			bossHandler.SelectMode();
			break;
		case MissionModes.Mission:
			missionHandler.SelectMode();
			break;
		case MissionModes.DailyHunting:
			dailyMissionHandler.SelectMode();
			break;
		case MissionModes.FreelanceHunter:
			freelanceHunterHandler.SelectMode();
			break;
		case MissionModes.FreelancePrey:
			freelancePreyHandler.SelectMode();
			break;
		}
	}

	/// <summary>
	/// True when the boss id is beyond the boss list's count or boss mode is Locked, None or
	/// TutorialInactive.
	/// </summary>
	private bool IsBossLocked(int bossID)
	{
		if (bossID > GameDataHolder.bosses.Count || bossHandler.missionStatus == MissionModeHandler.MissionModeStatus.Locked || bossHandler.missionStatus == MissionModeHandler.MissionModeStatus.None || bossHandler.missionStatus == MissionModeHandler.MissionModeStatus.TutorialInactive)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Fills the progress text and bar for main missions (out of 30), bosses (out of 6) and daily
	/// hunting (out of 7). The freelance handlers are not touched. A status not handled by a
	/// switch, such as None, leaves that bar and text unchanged.
	/// </summary>
	public void UpdateBars(int day, int selectedLevelID, int selectedBossID)
	{
		// For a selected map above 3, the stats panel is cleared and the three bars are emptied,
		// with no progress text written.
		if (missionSelectionController.selectedMap > 3)
		{
			SetMissionUnavailable();
			missionHandler.progressBarMask.ScaleBar(0f, -1f);
			bossHandler.progressBarMask.ScaleBar(0f, -1f);
			dailyMissionHandler.progressBarMask.ScaleBar(0f, -1f);
			return;
		}
		switch (missionHandler.missionStatus)
		{
		case MissionModeHandler.MissionModeStatus.Completed:
			missionHandler.modeProgressText.UpdateText(30 + " / " + 30);
			missionHandler.progressBarMask.ScaleBar(1f, -1f);
			break;
		case MissionModeHandler.MissionModeStatus.Available:
		{
			GameMissionData gameMissionData2 = new GameMissionData(GameDataHolder.missions[selectedLevelID], MissionModes.Mission);
			// Shows completed missions as one less than the current mission number: mission 11
			// gives "10 / 30" and a bar at 10/30, about 0.33.
			missionHandler.modeProgressText.UpdateText((gameMissionData2.mission - 1).ToString() + " / " + 30);
			missionHandler.progressBarMask.ScaleBar((float)(gameMissionData2.mission - 1) / 30f, -1f);
			break;
		}
		case MissionModeHandler.MissionModeStatus.TimeLocked:
		case MissionModeHandler.MissionModeStatus.Locked:
			missionHandler.modeProgressText.UpdateText("0 / " + 30);
			missionHandler.progressBarMask.ScaleBar(0f, -1f);
			break;
		case MissionModeHandler.MissionModeStatus.TutorialInactive:
			missionHandler.modeProgressText.Clear();
			missionHandler.progressBarMask.ScaleBar(0f, -1f);
			break;
		}
		switch (bossHandler.missionStatus)
		{
		case MissionModeHandler.MissionModeStatus.Completed:
			bossHandler.modeProgressText.UpdateText(6 + " / " + 6);
			bossHandler.progressBarMask.ScaleBar(1f, -1f);
			break;
		case MissionModeHandler.MissionModeStatus.Available:
		{
			GameMissionData gameMissionData = new GameMissionData(GameDataHolder.bosses[selectedBossID], MissionModes.Boss);
			// Same rule for bosses: boss 4 gives "3 / 6" and a bar at 0.5.
			bossHandler.modeProgressText.UpdateText((gameMissionData.mission - 1).ToString() + " / " + 6);
			bossHandler.progressBarMask.ScaleBar((float)(gameMissionData.mission - 1) / 6f, -1f);
			break;
		}
		case MissionModeHandler.MissionModeStatus.TimeLocked:
		case MissionModeHandler.MissionModeStatus.Locked:
			bossHandler.modeProgressText.UpdateText("0 / " + 6);
			bossHandler.progressBarMask.ScaleBar(0f, -1f);
			break;
		case MissionModeHandler.MissionModeStatus.TutorialInactive:
			bossHandler.modeProgressText.Clear();
			bossHandler.progressBarMask.ScaleBar(0f, -1f);
			break;
		}
		if (dailyMissionHandler.missionStatus == MissionModeHandler.MissionModeStatus.TutorialInactive)
		{
			dailyMissionHandler.modeProgressText.Clear();
			dailyMissionHandler.progressBarMask.ScaleBar(0f, -1f);
		}
		else
		{
			// This call can advance and persist the stored day, so redrawing the bars may change
			// saved data. Day 3 shows "3" and fills the bar to 3/7, about 0.43.
			int num = getDailyHuntingDay();
			dailyMissionHandler.modeProgressText.UpdateText(num.ToString());
			dailyMissionHandler.progressBarMask.ScaleBar((float)num / 7f, -1f);
		}
	}

	/// <summary>
	/// Drops the time of day so that comparisons are made by calendar day; 14:30 on a date becomes
	/// 00:00 on that same date.
	/// </summary>
	public static DateTime RestartTime(DateTime time)
	{
		return new DateTime(time.Year, time.Month, time.Day, 0, 0, 0);
	}

	/// <summary>
	/// Reads the stored day count, the last play date and the "up" flag that playDailyHunting sets.
	/// The count rises by exactly one when today is a later calendar day than the last play and the
	/// flag is set; the flag is then cleared, so several skipped days still add only one. Example:
	/// stored day 7, played yesterday, flag 1 gives 8, which is saved and returned as PrintDay(8) =
	/// 1.
	/// </summary>
	public static int getDailyHuntingDay()
	{
		int num = PlayerPrefs.GetInt("daily_hunting_day", 0);
		DateTime dateTime = RestartTime(DateTime.Now);
		// When no date is stored, the default is the current time, so both dates fall on the same
		// day and nothing advances.
		DateTime dateTime2 = RestartTime(DateTime.Parse(PlayerPrefs.GetString("daily_hunting_date", DateTime.Now.ToString())));
		if (dateTime > dateTime2 && PlayerPrefs.GetInt("daily_hunting_up", 0) == 1)
		{
			num++;
			PlayerPrefs.SetInt("daily_hunting_day", num);
			PlayerPrefs.SetInt("daily_hunting_up", 0);
			PlayerPrefs.Save();
		}
		return PrintDay(num);
	}

	/// <summary>
	/// Wraps a running day count into a 1..7 cycle: 8 -&gt; 1, 14 -&gt; 7. Values 0..7 pass through
	/// unchanged, so a count of 0 shows as 0.
	/// </summary>
	public static int PrintDay(int Thisday)
	{
		if (Thisday > 7)
		{
			// Only the returned value wraps; the stored count keeps growing, e.g. 15 becomes (14 %
			// 7) + 1 = 1.
			Thisday = (Thisday - 1) % 7 + 1;
		}
		return Thisday;
	}

	/// <summary>
	/// Stamps the current time as the last play and sets the flag that lets the next later-day call
	/// of getDailyHuntingDay advance the count. Playing twice on one day still leads to a single
	/// advance.
	/// </summary>
	public static void playDailyHunting()
	{
		PlayerPrefs.SetString("daily_hunting_date", DateTime.Now.ToString());
		PlayerPrefs.SetInt("daily_hunting_up", 1);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Flags the selection as completed so that it cannot be started, and blanks every stats field
	/// with -1, empty or false values.
	/// </summary>
	private void SetMissionUnavailable()
	{
		missionSelectionController.missionCompleted = true;
		statsHelper.SetRecommendedDamage(-1);
		statsHelper.ClearObjective();
		statsHelper.SetReward(string.Empty, -1);
		statsHelper.SetWaterReq(false);
	}

	/// <summary>
	/// Both freelance modes are reassigned whatever their previous status, even Locked. Daily
	/// hunting is skipped while TimeLocked, so a time-based lockout survives.
	/// </summary>
	private void TryEnableModes()
	{
		if (IsModeTutorialLocked(MissionModes.FreelancePrey))
		{
			freelancePreyHandler.missionStatus = MissionModeHandler.MissionModeStatus.TutorialInactive;
		}
		else
		{
			freelancePreyHandler.missionStatus = MissionModeHandler.MissionModeStatus.Available;
		}
		if (IsModeTutorialLocked(MissionModes.FreelanceHunter))
		{
			freelanceHunterHandler.missionStatus = MissionModeHandler.MissionModeStatus.TutorialInactive;
		}
		else
		{
			freelanceHunterHandler.missionStatus = MissionModeHandler.MissionModeStatus.Available;
		}
		if (dailyMissionHandler.missionStatus != MissionModeHandler.MissionModeStatus.TimeLocked)
		{
			if (IsModeTutorialLocked(MissionModes.DailyHunting))
			{
				dailyMissionHandler.missionStatus = MissionModeHandler.MissionModeStatus.TutorialInactive;
			}
			else
			{
				dailyMissionHandler.missionStatus = MissionModeHandler.MissionModeStatus.Available;
			}
		}
	}

	public void UpdateMissionInfo(int selectedLevelID, int selectedBossID, int selectedMap)
	{
		// missionCompleted is reset here because SetMissionUnavailable, reached further down, is
		// the only path in this method that sets it back to true.
		dailyHuntingMissionHelper.Init();
		missionSelectionController.missionCompleted = false;
		// Gold multiplier: 1 normally, or 1 plus the ExtraCash modifier as a percentage while that
		// offer is active. A modifier of 25 gives 1.25, so a 400-gold mission shows 500.
		float num = ((SpecialOfferManager.activeOffer != SpecialOfferManager.SpecialOfferType.ExtraCash) ? 1f : (1f + (float)MIVEFEN.ProjectModificators.ModificatorsManager.Instance.GetInt("ExtraCash") / 100f));
		int num2 = 0;
		// With boss mode Locked, both freelance modes are locked. Daily hunting is locked too
		// unless it is already TimeLocked, and its lock image is shown in either case.
		if (bossHandler.missionStatus == MissionModeHandler.MissionModeStatus.Locked)
		{
			freelanceHunterHandler.missionStatus = MissionModeHandler.MissionModeStatus.Locked;
			freelancePreyHandler.missionStatus = MissionModeHandler.MissionModeStatus.Locked;
			if (dailyMissionHandler.missionStatus != MissionModeHandler.MissionModeStatus.TimeLocked)
			{
				dailyMissionHandler.missionStatus = MissionModeHandler.MissionModeStatus.Locked;
			}
			dailyMissionHandler.modeLock.enabled = true;
		}
		else
		{
			TryEnableModes();
		}
		switch (PlayerData.activeMode)
		{
		case MissionModes.Mission:
			// Unlike bosses, a TutorialInactive main mission still fills the panel; only an
			// out-of-range level or a Locked or None status clears it.
			if (selectedLevelID > GameDataHolder.missions.Count || missionHandler.missionStatus == MissionModeHandler.MissionModeStatus.Locked || missionHandler.missionStatus == MissionModeHandler.MissionModeStatus.None)
			{
				SetMissionUnavailable();
				break;
			}
			missionSelectionController.selectedMission = new GameMissionData(GameDataHolder.missions[selectedLevelID], MissionModes.Mission);
			// Water gear is flagged only when the mission's level is the underwater level.
			statsHelper.SetWaterReq(missionSelectionController.selectedMission.levelID == Constants.underwaterLevelID);
			statsHelper.SetRecommendedDamage(missionSelectionController.selectedMission.recommendedDamage);
			statsHelper.SetObjective(missionSelectionController.selectedMission.GetLevelDescriptionData(GameMissionData.DescriptionOccurence.MissionPage));
			num2 = Mathf.RoundToInt((float)missionSelectionController.selectedMission.goldSuccess * num);
			// Gold-based modes always show their reward with the fixed reward id 3.
			statsHelper.SetReward(num2.ToStringCurrency(), 3);
			missionSelectionController.SaveGameMissionData(missionSelectionController.selectedMission);
			break;
		case MissionModes.Boss:
			if (IsBossLocked(selectedBossID))
			{
				SetMissionUnavailable();
				break;
			}
			missionSelectionController.selectedMission = new GameMissionData(GameDataHolder.bosses[selectedBossID], MissionModes.Boss);
			statsHelper.SetWaterReq(missionSelectionController.selectedMission.levelID == Constants.underwaterLevelID);
			statsHelper.SetRecommendedDamage(missionSelectionController.selectedMission.recommendedDamage);
			statsHelper.SetObjective(missionSelectionController.selectedMission.GetLevelDescriptionData(GameMissionData.DescriptionOccurence.MissionPage));
			num2 = Mathf.RoundToInt((float)missionSelectionController.selectedMission.goldSuccess * num);
			statsHelper.SetReward(num2.ToStringCurrency(), 3);
			missionSelectionController.SaveGameMissionData(missionSelectionController.selectedMission);
			break;
		case MissionModes.FreelancePrey:
			if (freelancePreyHandler.missionStatus == MissionModeHandler.MissionModeStatus.Locked)
			{
				SetMissionUnavailable();
				break;
			}
			// Until the first freelance tutorial step is done, map 1 uses the "prey" tutorial
			// mission, which is also written into slot 0 of the random prey maps so the same
			// mission is used later.
			if (!TutorialManager.StepIsDone(TutorialStep.CompletedFreelance1) && selectedMap == 1)
			{
				missionSelectionController.selectedMission = (PlayerData.freelancePreyMapsRandom[0] = new GameMissionData(GameDataHolder.tutorialMissions["prey"], MissionModes.FreelancePrey));
			}
			else
			{
				missionSelectionController.selectedMission = PlayerData.GetFreelancePrey(selectedMap);
			}
			statsHelper.SetWaterReq(missionSelectionController.selectedMission.levelID == Constants.underwaterLevelID);
			statsHelper.SetRecommendedDamage(missionSelectionController.selectedMission.recommendedDamage);
			statsHelper.SetObjective(missionSelectionController.selectedMission.GetLevelDescriptionData(GameMissionData.DescriptionOccurence.MissionPage));
			num2 = Mathf.RoundToInt((float)missionSelectionController.selectedMission.goldSuccess * num);
			statsHelper.SetReward(num2.ToStringCurrency(), 3);
			missionSelectionController.SaveGameMissionData(missionSelectionController.selectedMission);
			break;
		case MissionModes.FreelanceHunter:
			if (freelanceHunterHandler.missionStatus == MissionModeHandler.MissionModeStatus.Locked)
			{
				SetMissionUnavailable();
				break;
			}
			// Same tutorial substitution for hunters, keyed on the second freelance tutorial step
			// and the "predator" mission.
			if (!TutorialManager.StepIsDone(TutorialStep.CompletedFreelance2) && selectedMap == 1)
			{
				missionSelectionController.selectedMission = (PlayerData.freelanceHunterMapsRandom[0] = new GameMissionData(GameDataHolder.tutorialMissions["predator"], MissionModes.FreelanceHunter));
			}
			else
			{
				missionSelectionController.selectedMission = PlayerData.GetFreelanceHunter(selectedMap);
			}
			statsHelper.SetWaterReq(missionSelectionController.selectedMission.levelID == Constants.underwaterLevelID);
			statsHelper.SetRecommendedDamage(missionSelectionController.selectedMission.recommendedDamage);
			statsHelper.SetObjective(missionSelectionController.selectedMission.GetLevelDescriptionData(GameMissionData.DescriptionOccurence.MissionPage));
			num2 = Mathf.RoundToInt((float)missionSelectionController.selectedMission.goldSuccess * num);
			statsHelper.SetReward(num2.ToStringCurrency(), 3);
			missionSelectionController.SaveGameMissionData(missionSelectionController.selectedMission);
			break;
		case MissionModes.DailyHunting:
			// A TimeLocked daily hunt clears the panel just like a Locked one, while
			// TutorialInactive still shows it.
			if (dailyMissionHandler.missionStatus == MissionModeHandler.MissionModeStatus.Locked || dailyMissionHandler.missionStatus == MissionModeHandler.MissionModeStatus.TimeLocked)
			{
				SetMissionUnavailable();
				break;
			}
			// The mission comes from PlayerData's current daily-hunting index into the daily
			// mission table.
			missionSelectionController.selectedMission = new GameMissionData(GameDataHolder.dailyHuntingMissions[PlayerData.GetCurrentDailyHuntingMission()], MissionModes.DailyHunting);
			statsHelper.SetWaterReq(missionSelectionController.selectedMission.levelID == Constants.underwaterLevelID);
			statsHelper.SetRecommendedDamage(missionSelectionController.selectedMission.recommendedDamage);
			statsHelper.SetObjective(missionSelectionController.selectedMission.GetLevelDescriptionData(GameMissionData.DescriptionOccurence.MissionPage));
			num2 = Mathf.RoundToInt((float)missionSelectionController.selectedMission.goldSuccess * num);
			// The displayed daily reward is the mission's own rewardQuant and rewardID, so the
			// gold multiplier does not change it.
			statsHelper.SetReward(missionSelectionController.selectedMission.rewardQuant.ToStringCurrency(), missionSelectionController.selectedMission.rewardID);
			missionSelectionController.SaveGameMissionData(missionSelectionController.selectedMission);
			break;
		// With no active mode the panel is simply cleared.
		case MissionModes.None:
			SetMissionUnavailable();
			break;
		}
	}

	/// <summary>
	/// Delegates to the matching handler's own tutorial check; MissionModes.None and any unlisted
	/// mode count as not locked.
	/// </summary>
	internal bool IsModeTutorialLocked(MissionModes mode)
	{
		switch (mode)
		{
		case MissionModes.Mission:
			return missionHandler.IsTutorialLocked();
		case MissionModes.Boss:
			return bossHandler.IsTutorialLocked();
		case MissionModes.FreelancePrey:
			return freelancePreyHandler.IsTutorialLocked();
		case MissionModes.FreelanceHunter:
			return freelanceHunterHandler.IsTutorialLocked();
		case MissionModes.DailyHunting:
			return dailyMissionHandler.IsTutorialLocked();
		default:
			return false;
		}
	}
}
