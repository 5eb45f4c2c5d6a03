/*
 * Keeps gameplay statistics as integer counters in PlayerPrefs, each under its own key with a
 * "SWRVE" prefix and a default of 0, and derives percentage rates from pairs of them. Other values
 * such as owned items, unlocked missions, gun prices and energy per map are read live through
 * PlayerData and GlobalHelper rather than stored here. UserAtributes builds a dictionary holding
 * the gold and diamond balances as strings, and UpdateAtributes passes it to the Swrve SDK through
 * SwrveComponent.Instance. That push runs from the Unity lifecycle hooks at the bottom of the
 * class, so it happens only while an instance is attached to an active GameObject; on pause and
 * quit the prefs are also flushed to disk.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Every member besides the three Unity callbacks is static, so counters can be read and bumped
/// from anywhere without an instance; the instance is needed only so Unity calls OnDisable,
/// OnApplicationPause and OnApplicationQuit.
/// </summary>
public class SwrveUserAttributesManager : MonoBehaviour
{

    /// <summary>
    /// Reaches the SDK through the SwrveComponent singleton, so that instance and its SDK must
    /// already exist when any lifecycle hook fires.
    /// </summary>
    private static void SendUserAttributes(Dictionary<string, string> attributes)
    {
        SwrveComponent.Instance.SDK.UserUpdate(attributes);
    }


    /// <summary>
    /// Each counter like this one wraps a single PlayerPrefs key, so an increment such as
    /// nonQTEShoots++ is a read followed by a write of that key; PlayerPrefs.Save, called in the
    /// pause and quit hooks, forces the write to disk.
    /// </summary>
    public static int nonQTEShoots
    {
        get { return PlayerPrefs.GetInt("SWRVEnonQTEShoots", 0); }
        set { PlayerPrefs.SetInt("SWRVEnonQTEShoots", value); }
    }
    public static int shotInTarget
    {
        get { return PlayerPrefs.GetInt("SWRVEshotInTarget", 0); }
        set { PlayerPrefs.SetInt("SWRVEshotInTarget", value); }
    }
    public static int shotInTargetOrgan
    {
        get { return PlayerPrefs.GetInt("SWRVEshotInTargetOrgan", 0); }
        set { PlayerPrefs.SetInt("SWRVEshotInTargetOrgan", value); }
    }
    /// <summary>
    /// Overral accuracy in missions, percenteage
    /// </summary>
    public static float overralAccuracy
    {
        get
        {
            // With no recorded non-QTE shots the rate is 0 instead of a division by zero.
            if (nonQTEShoots == 0)
                return 0;
            // The result is cut to a whole number before being returned as a float, so 45 hits out
            // of 60 shots gives 75, and 2 of 3 gives 66, never 66.67.
            return (int)((float)shotInTarget / (float)nonQTEShoots * 100);
        }
    }
    public static float organTargetAccuracy
    {
        get
        {
            if (nonQTEShoots == 0)
                return 0;
            // Uses the same denominator as overralAccuracy, so organ hits are measured against all
            // non-QTE shots, not against hits on the target; 12 organ hits in 60 shots gives 20.
            return (int)((float)shotInTargetOrgan / (float)nonQTEShoots * 100);
        }
    }
    public static int loseInRow
    {
        get { return PlayerPrefs.GetInt("SWRVEloseInRow", 0); }
        set { PlayerPrefs.SetInt("SWRVEloseInRow", value); }
    }
    public static int winInRow
    {
        get { return PlayerPrefs.GetInt("SWRVEwinInRow", 0); }
        set { PlayerPrefs.SetInt("SWRVEwinInRow", value); }
    }
    public static int mainContractsPreyTotal
    {
        get { return PlayerPrefs.GetInt("SWRVEmainContractsPreyTotal", 0); }
        set { PlayerPrefs.SetInt("SWRVEmainContractsPreyTotal", value); }
    }
    public static int mainContractsPreySuccess
    {
        get { return PlayerPrefs.GetInt("SWRVEmainContractsPreySuccess", 0); }
        set { PlayerPrefs.SetInt("SWRVEmainContractsPreySuccess", value); }
    }
    /// <summary>
    /// Success Rate in Prey mains contract
    /// </summary>
    public static float mainContractsPreyRate
    {
        // Every rate built this way returns 0 when the total is 0 and otherwise truncates success
        // divided by total times 100; 3 successes in 8 prey contracts gives 37.
        get { return mainContractsPreyTotal == 0 ? 0 : (int)((float)mainContractsPreySuccess / (float)mainContractsPreyTotal * 100); }
    }
    public static int mainContractsPredatorTotal
    {
        get { return PlayerPrefs.GetInt("SWRVEmainContractsPredatorTotal", 0); }
        set { PlayerPrefs.SetInt("SWRVEmainContractsPredatorTotal", value); }
    }
    public static int mainContractsPredatorSuccess
    {
        get { return PlayerPrefs.GetInt("SWRVEmainContractsPredatorSuccess", 0); }
        set { PlayerPrefs.SetInt("SWRVEmainContractsPredatorSuccess", value); }
    }
    /// <summary>
    /// Success Rate in Predator mains contract
    /// </summary>
    public static float mainContractsPredatorRate
    {
        get { return mainContractsPredatorTotal == 0 ? 0 : (int)((float)mainContractsPredatorSuccess / (float)mainContractsPredatorTotal * 100); }
    }
    public static int mainContractsTotalSuccess
    {
        get { return PlayerPrefs.GetInt("SWRVEmainContractsTotalSuccess", 0); }
        set { PlayerPrefs.SetInt("SWRVEmainContractsTotalSuccess", value); }
    }
    public static int mainContractsTotal
    {
        get { return PlayerPrefs.GetInt("SWRVEmainContractsTotal", 0); }
        set { PlayerPrefs.SetInt("SWRVEmainContractsTotal", value); }
    }
    public static float mainContractsTotalRate
    {
        // Reads its own stored pair of counters rather than summing the prey and predator totals,
        // so it agrees with them only if callers update all of these keys together.
        get { return mainContractsTotal == 0 ? 0 : (int)((float)mainContractsTotalSuccess / (float)mainContractsTotal * 100); }
    }
    public static int highestMainContractCompleted
    {
        // One less than the last globally unlocked mission, so 5 unlocked gives 4; if
        // GetLastMissionsUnlockedGlobal returns 0, the result is -1.
        get { return PlayerData.GetLastMissionsUnlockedGlobal() - 1; }
    }
    public static int highestBossCompleted
    {
        get { return PlayerData.GetLastBossUnlocked() - 1; }
    }

    /// <summary>
    /// Serves as the denominator for globalSuccessRate and both bonus rates below.
    /// </summary>
    public static int totalMissionPlays
    { get { return PlayerPrefs.GetInt("SWRVEtotalMissionPlays", 0); } set { PlayerPrefs.SetInt("SWRVEtotalMissionPlays", value); } }

    public static int dailyHuntingTotalSuccess
    {
        get { return PlayerPrefs.GetInt("SWRVEdailyHuntingTotalSuccess", 0); }
        set { PlayerPrefs.SetInt("SWRVEdailyHuntingTotalSuccess", value); }
    }
    public static int dailyHuntingTotal
    {
        get { return PlayerPrefs.GetInt("SWRVEdailyHuntingTotal", 0); }
        set { PlayerPrefs.SetInt("SWRVEdailyHuntingTotal", value); }
    }
    public static float dailyHuntingTotalRate
    {
        get { return dailyHuntingTotal == 0 ? 0 : (int)((float)dailyHuntingTotalSuccess / (float)dailyHuntingTotal * 100); }
    }
    public static int freelancePreyTotalSuccess
    {
        get { return PlayerPrefs.GetInt("SWRVEfreelancePreyTotalSuccess", 0); }
        set { PlayerPrefs.SetInt("SWRVEfreelancePreyTotalSuccess", value); }
    }
    public static int freelancePreyTotal
    {
        get { return PlayerPrefs.GetInt("SWRVEfreelancePreyTotal", 0); }
        set { PlayerPrefs.SetInt("SWRVEfreelancePreyTotal", value); }
    }
    public static float freelancePreyTotalRate
    {
        get { return freelancePreyTotal == 0 ? 0 : (int)((float)freelancePreyTotalSuccess / (float)freelancePreyTotal * 100); }
    }
    public static int freelancePredatorTotalSuccess
    {
        get { return PlayerPrefs.GetInt("SWRVEfreelancePredatorTotalSuccess", 0); }
        set { PlayerPrefs.SetInt("SWRVEfreelancePredatorTotalSuccess", value); }
    }
    public static int freelancePredatorTotal
    {
        get { return PlayerPrefs.GetInt("SWRVEfreelancePredatorTotal", 0); }
        set { PlayerPrefs.SetInt("SWRVEfreelancePredatorTotal", value); }
    }
    public static float freelancePredatorTotalRate
    {
        get { return freelancePredatorTotal == 0 ? 0 : (int)((float)freelancePredatorTotalSuccess / (float)freelancePredatorTotal * 100); }
    }
    public static float bonusTimeBonusRate
    {
        // The bonus count comes from PlayerData while plays come from prefs; 3 time bonuses over
        // 12 plays gives 25.
        get { return totalMissionPlays == 0 ? 0 : (int)((float)PlayerData.timeBonusesGained / (float)totalMissionPlays * 100); }
    }
    public static float accuracyBonusRate
    {
        get { return totalMissionPlays == 0 ? 0 : (int)((float)PlayerData.accuracyBonusesGained / (float)totalMissionPlays * 100); }
    }
    public static int highestDmgGunID
    {
        get
        {
            int gunType = GlobalHelper.GetGunWithHighestDmg();

            // A -1 from GetGunWithHighestDmg is passed through untouched instead of being packed
            // into an id.
            if (gunType == -1)
                return gunType;

            // Packs the gun type and the value GetOwnedGun returns into one number; with a
            // gunUpgradeCount of 4, type 2 and a value of 3 give 11. Two different pairs can
            // produce the same id once that value reaches gunUpgradeCount.
            return gunType * Constants.gunUpgradeCount + PlayerData.GetOwnedGun(gunType);
        }
    }
    public static int bossTries
    {
        get { return PlayerPrefs.GetInt("SWRVEbossTries", 0); }
        set { PlayerPrefs.SetInt("SWRVEbossTries", value); }
    }
    public static int mainContractTries
    {
        get { return PlayerPrefs.GetInt("SWRVEmainContractTries", 0); }
        set { PlayerPrefs.SetInt("SWRVEmainContractTries", value); }
    }
    public static int totalQTELaunched
    {
        get { return PlayerPrefs.GetInt("SWRVEtotalQTELaunched", 0); }
        set { PlayerPrefs.SetInt("SWRVEtotalQTELaunched", value); }
    }
    /// <summary>
    /// The count of successful QTEs under the "SWRVEtotalQTESuccess" key. QTESuccessRate turns it
    /// into a percentage.
    /// </summary>
    public static int qteSuccessCount
    {
        get { return PlayerPrefs.GetInt("SWRVEtotalQTESuccess", 0); }
        set { PlayerPrefs.SetInt("SWRVEtotalQTESuccess", value); }
    }
    public static float QTESuccessRate
    {
        get { return totalQTELaunched == 0 ? 0 : (int)((float)qteSuccessCount / (float)totalQTELaunched * 100); }
    }
    public static int totalOwnedBoosts
    {
        // Adds item slots 0, 1 and 2, the same three values the next three properties expose one
        // at a time.
        get { return PlayerData.GetItem(0) + PlayerData.GetItem(1) + PlayerData.GetItem(2); }
    }
    public static int totalOwnedBatteryRecharger
    {
        get { return PlayerData.GetItem(0); }
    }
    public static int totalOwnedStunGrenade
    {
        get { return PlayerData.GetItem(1); }
    }
    public static int totalOwnedCrystalBullet
    {
        get { return PlayerData.GetItem(2); }
    }
    public static int totalBoostsBought
    {
        get { return PlayerPrefs.GetInt("SWRVEtotalBoostsBought", 0); }
        set { PlayerPrefs.SetInt("SWRVEtotalBoostsBought", value); }
    }
    public static int zoomUsed
    {
        get { return PlayerPrefs.GetInt("SWRVEzoomUsed", 0); }
        set { PlayerPrefs.SetInt("SWRVEzoomUsed", value); }
    }
    public static int boostsSpended
    {
        get { return PlayerPrefs.GetInt("SWRVEboostsSpended", 0); }
        set { PlayerPrefs.SetInt("SWRVEboostsSpended", value); }
    }
    public static int totalWins
    {
        get { return PlayerPrefs.GetInt("SWRVEtotalWins", 0); }
        set { PlayerPrefs.SetInt("SWRVEtotalWins", value); }
    }
    public static int totalLose
    {
        get { return PlayerPrefs.GetInt("SWRVEtotalLose", 0); }
        set { PlayerPrefs.SetInt("SWRVEtotalLose", value); }
    }
    public static int globalSuccessRate
    {
        get
        {
            if (totalMissionPlays == 0)
                return 0;
            // Wins are divided by totalMissionPlays, not by wins plus losses, so any play counted
            // as neither a win nor a loss still lowers the rate.
            return (int)((float)totalWins / (float)totalMissionPlays * 100);
        }
    }
    public static int failsByPredatorKill
    {
        get { return PlayerPrefs.GetInt("SWRVEfailsByPredatorKill", 0); }
        set { PlayerPrefs.SetInt("SWRVEfailsByPredatorKill", value); }
    }
    public static int failsPreysEscape
    {
        get { return PlayerPrefs.GetInt("SWRVEfailsPreysEscape", 0); }
        set { PlayerPrefs.SetInt("SWRVEfailsPreysEscape", value); }
    }
    public static int failsWrongKill
    {
        get { return PlayerPrefs.GetInt("SWRVEfailsWrongKill", 0); }
        set { PlayerPrefs.SetInt("SWRVEfailsWrongKill", value); }
    }
    public static int failsUserCancel
    {
        get { return PlayerPrefs.GetInt("SWRVEfailsUserCancel", 0); }
        set { PlayerPrefs.SetInt("SWRVEfailsUserCancel", value); }
    }
    public static int failsTimeEnded
    {
        get { return PlayerPrefs.GetInt("SWRVEfailsTimeEnded", 0); }
        set { PlayerPrefs.SetInt("SWRVEfailsTimeEnded", value); }
    }
    public static int killedByPredatorFailRate
    {
        // The five fail rates below share totalLose as their denominator, so they split losses by
        // cause; because each is truncated, they can add up to less than 100 even when every loss
        // has a recorded cause.
        get { return totalLose == 0 ? 0 : (int)((float)failsByPredatorKill / (float)totalLose * 100); }
    }
    public static int preyEscapedFailRate
    {
        get { return totalLose == 0 ? 0 : (int)((float)failsPreysEscape / (float)totalLose * 100); }
    }
    public static int wrongShootFailRate
    {
        get { return totalLose == 0 ? 0 : (int)((float)failsWrongKill / (float)totalLose * 100); }
    }
    public static int failsUserCancelRate
    {
        get { return totalLose == 0 ? 0 : (int)((float)failsUserCancel / (float)totalLose * 100); }
    }
    public static int timeEndedFailRate
    {
        get { return totalLose == 0 ? 0 : (int)((float)failsTimeEnded / (float)totalLose * 100); }
    }
    public static int bountiesClaimRate
    {
        // Scales whatever GetBountyClaimRate returns by 100 and truncates, so 0.456 gives 45;
        // unlike the other rates, this one has no zero check of its own.
        get { return (int)(PlayerData.GetBountyClaimRate() * 100); }
    }
    public static int moveJoystickUsed
    {
        get { return PlayerPrefs.GetInt("SWRVEmoveJoystickUsed", 0); }
        set { PlayerPrefs.SetInt("SWRVEmoveJoystickUsed", value); }
    }
    public static int userTrigeredReloads
    {
        get { return PlayerPrefs.GetInt("SWRVEuserTrigeredReloads", 0); }
        set { PlayerPrefs.SetInt("SWRVEuserTrigeredReloads", value); }
    }
    public static int totalReloads
    {
        get { return PlayerPrefs.GetInt("SWRVEtotalReloads", 0); }
        set { PlayerPrefs.SetInt("SWRVEtotalReloads", value); }
    }
    public static int manualReloadPercent
    {
        // User-triggered reloads over all reloads, as a percentage. For example, 1 in 3 gives 33.
        get { return totalReloads == 0 ? 0 : (int)((float)userTrigeredReloads / (float)totalReloads * 100); }
    }
    public static string canAffordNextGun
    {
        get { return GlobalHelper.NextGunPurchaseAvailability(); }
    }
    public static int nextWeaponRemainingMoney
    {
        get { return GlobalHelper.NextGunRemainingMoney(); }
    }
    public static int totalDailyMissionCompleted
    {
        get { return PlayerPrefs.GetInt("SWRVEtotalDailyMissionCompleted", 0); }
        set { PlayerPrefs.SetInt("SWRVEtotalDailyMissionCompleted", value); }
    }
    public static int totalDailyMissionClaimed
    {
        get { return PlayerPrefs.GetInt("SWRVEtotalDailyMissionClaimed", 0); }
        set { PlayerPrefs.SetInt("SWRVEtotalDailyMissionClaimed", value); }
    }
    public static int dailyMissionClaimRate
    {
        // Claimed daily missions over completed ones; 4 claimed of 5 completed gives 80.
        get { return totalDailyMissionCompleted == 0 ? 0 : (int)((float)totalDailyMissionClaimed / (float)totalDailyMissionCompleted * 100); }
    }
    public static int qteFirstSectionSuccessClicks
    {
        get { return PlayerPrefs.GetInt("SWRVEqteFirstSectionSuccessClicks", 0); }
        set { PlayerPrefs.SetInt("SWRVEqteFirstSectionSuccessClicks", value); }
    }
    public static int qteFirstSectionTotalClicks
    {
        get { return PlayerPrefs.GetInt("SWRVEqteFirstSectionTotalClicks", 0); }
        set { PlayerPrefs.SetInt("SWRVEqteFirstSectionTotalClicks", value); }
    }
    public static int qteFirstSectionRate
    {
        // Each QTE section keeps its own pair of click counters, so the three section rates are
        // independent of each other; 7 successes in 9 clicks gives 77.
        get { return qteFirstSectionTotalClicks == 0 ? 0 : (int)((float)qteFirstSectionSuccessClicks / (float)qteFirstSectionTotalClicks * 100); }
    }
    public static int qteSecondSectionSuccessClicks
    {
        get { return PlayerPrefs.GetInt("SWRVEqteSecondSectionSuccessClicks", 0); }
        set { PlayerPrefs.SetInt("SWRVEqteSecondSectionSuccessClicks", value); }
    }
    public static int qteSecondSectionTotalClicks
    {
        get { return PlayerPrefs.GetInt("SWRVEqteSecondSectionTotalClicks", 0); }
        set { PlayerPrefs.SetInt("SWRVEqteSecondSectionTotalClicks", value); }
    }
    public static int qteSecondSectionRate
    {
        get { return qteSecondSectionTotalClicks == 0 ? 0 : (int)((float)qteSecondSectionSuccessClicks / (float)qteSecondSectionTotalClicks * 100); }
    }
    public static int qteThirdSectionSuccessClicks
    {
        get { return PlayerPrefs.GetInt("SWRVEqteThirdSectionSuccessClicks", 0); }
        set { PlayerPrefs.SetInt("SWRVEqteThirdSectionSuccessClicks", value); }
    }
    public static int qteThirdSectionTotalClicks
    {
        get { return PlayerPrefs.GetInt("SWRVEqteThirdSectionTotalClicks", 0); }
        set { PlayerPrefs.SetInt("SWRVEqteThirdSectionTotalClicks", value); }
    }
    public static int qteThirdSectionRate
    {
        get { return qteThirdSectionTotalClicks == 0 ? 0 : (int)((float)qteThirdSectionSuccessClicks / (float)qteThirdSectionTotalClicks * 100); }
    }
    public static string playerTimeInGame
    {
        get
        {
            // Stored seconds become total hours, formatted with at most two decimals and no
            // trailing zeros, so 5400 seconds gives "1.5" and 0 gives "0". The format follows the
            // current culture, so the separator may be a comma, and nothing in this class writes
            // the key.
            string time = string.Format("{0:0.##}", TimeSpan.FromSeconds(PlayerPrefs.GetFloat("TimeSpentInGamePrefs", 0)).TotalHours);

            return time;
        }
    }
    public static int highestUnlockedMap
    {
        get
        {
            return PlayerData.LastUnlockedMap;
        }
    }
    public static int totalEnergySpent
    {
        get { return PlayerPrefs.GetInt("SWRVEtotalEnergySpent", 0); }
        set { PlayerPrefs.SetInt("SWRVEtotalEnergySpent", value); }
    }
    public static int totalEnergySpentOnFreelance
    {
        get { return PlayerPrefs.GetInt("SWRVEtotalEnergySpentOnFreelance", 0); }
        set { PlayerPrefs.SetInt("SWRVEtotalEnergySpentOnFreelance", value); }
    }
    public static int GetEnergySpentOnMap(int mapNo)
    {
        // A map with no entry reports 0; the ContainsKey check keeps a missing key from reaching
        // the indexer.
        if (PlayerData.energySpentOnMap.ContainsKey(mapNo))
            return PlayerData.energySpentOnMap[mapNo];
        else
            return 0;

    }
    public static int GetEnergySpentOnFreelanceMap(int mapNo)
    {
        // Same lookup against the freelance dictionary, with 0 for maps that have no entry.
        if (PlayerData.energySpentOnFreelanceMap.ContainsKey(mapNo))
            return PlayerData.energySpentOnFreelanceMap[mapNo];
        else
            return 0;

    }
    public static int last10MissionsSuccessRate
    {
        get
        {
            int successTimes = 0;

            // Counts the true entries; the divisor below is the collection's Count, not a fixed
            // 10.
            foreach (bool result in PlayerData.lastMissionsSuccessRate)
            {
                if (result) successTimes++;
            }
            // An empty history returns 0. The loop above does nothing in that case, so the check
            // only needs to come before the division; 7 successes in 10 entries gives 70.
            if (PlayerData.lastMissionsSuccessRate.Count == 0)
                return 0;

            return (int)((float)successTimes / (float)PlayerData.lastMissionsSuccessRate.Count * 100);
        }

    }

    public static void SendDailyMissionClaimSuccess()
    {
    }
    public static void SendGunBought()
    {
    }
    public static void SendBountyClaimRate()
    {
    }
    public static void SendBoostsUserProperties()
    {
    }

    public static void SendPostGameUserProperties(Dictionary<string, string> additionalAttributes)
    {
    }

    public static void UpdateAtributes()
    {
        // Builds the map fresh on each call, so the balances sent are read at the moment of
        // sending.
        SendUserAttributes(UserAtributes());
    }

    public static void GameBalanceUserCP()
    {
    }

    public static Dictionary<string, string> UserAtributes()
    {
        // Only the two currency balances are sent, each turned into a string to match the
        // string-to-string map that SendUserAttributes takes.
        return new Dictionary<string, string>()
    {
            { "monetization_soft_balance", VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Gold).ToString()},
            {"monetization_hard_balance", VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Diamond).ToString()},
        };
    }

    void OnDisable()
    {
        // Pushes the attributes when the component or its GameObject is disabled or destroyed, but
        // unlike the other two hooks it does not save prefs.
        UpdateAtributes();
    }
    void OnApplicationPause(bool pauseStatus)
    {
        // Runs on both pause and resume because pauseStatus is not checked, sending the balances
        // first and then flushing prefs.
        UpdateAtributes();
        // Save writes every pending PlayerPrefs change, including keys set by other code, not only
        // the counters here.
        PlayerPrefs.Save();
    }
    void OnApplicationQuit()
    {
        UpdateAtributes();
        // Same send-then-save order as on pause, so the last counter writes reach disk before the
        // app exits.
        PlayerPrefs.Save();
    }
}
