/*
 * Applies the same tier availability and randomising rules as FreelanceHunter. It uses the prey
 * played list and PlayerData.latestRandomedFreelancePrey instead.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

[Serializable]
public sealed class FreelancePrey : BasicMission
{
    public int enemySpawnID;
    public int levelID; //mission e.g. BA-0-1
    public int enemyAimCountMin;
    public int enemyAimCountMax;
    public float delayBetweenWaves;
    public float delayInWave;
    public int bonusText;
    public int[] freelanceRoute;
    public int[] attackRoute;
    public int timeBonusMin;
    public int timeBonusMax;
    public int lockFinishMaxID;

    //return mission is available when it's available - start condition
    public bool IsAvailable(int tier)
    {
        // Tier 3 with 40 unlocked clamps to 30, giving 60 + 30 = 90. The mission is available only
        // if 90 lies within lockFinishID..lockFinishMaxID.
        int dayIndex = (tier - 1) * 30 + Mathf.Clamp(PlayerData.GetLastMissionsUnlocked(tier - 1), 0, 30); //index
        return dayIndex >= lockFinishID && dayIndex <= lockFinishMaxID;
    }

    //return mission can be randomed if haven't been played yet
    public bool CanRandom(int tier)
    {
        // The played list for tier - 1 is created on first use, so later calls take the full check
        // below.
        if (PlayerPrefsController.prefsContainer.freelancePreyPlayedMissions[tier - 1] == null)
        {
            PlayerPrefsController.prefsContainer.freelancePreyPlayedMissions[tier - 1] = new List<int>();
            return IsAvailable(tier) && id != PlayerData.latestRandomedFreelancePrey[tier - 1];
        }

        return IsAvailable(tier) && !(PlayerPrefsController.prefsContainer.freelancePreyPlayedMissions[tier - 1].Contains(id)) &&
            id != PlayerData.latestRandomedFreelancePrey[tier - 1];
    }

}
