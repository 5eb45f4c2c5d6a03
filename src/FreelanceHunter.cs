/*
 * A freelance hunter mission entry that decides whether it may be offered for a tier. IsAvailable
 * turns PlayerData.GetLastMissionsUnlocked(tier - 1) into a day index and checks it against
 * lockFinishID..lockFinishMaxID. CanRandom also requires that the id is not in the tier's saved
 * played list and is not the tier's latest randomed hunter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

[Serializable]
public sealed class FreelanceHunter : BasicMission
{
    public int enemySpawnID;
    public int levelID; //mission e.g. BA-0-1
    public int enemyAimCountMin;
    public int enemyAimCountMax;
    public float delayBetweenWaves;
    public float delayInWave;
    public int bonusAttackMin;
    public int bonusAttackMax;
    public int bonusHPMin;
    public int bonusHPMax;
    public int bonusText;
    public int[] freelanceRoute;
    public int[] attackRoute;
    public int timeBonusMin;
    public int timeBonusMax;
    public bool attackOnStart;
    public int lockFinishMaxID;

    //return mission is available when it's available - start condition
    public bool IsAvailable(int tier)
    {
        // Each tier covers 30 day indexes, and the clamp keeps the offset within 0..30. Example:
        // tier 2 with 12 unlocked gives 30 + 12 = 42. tier must be at least 1 because tier - 1 is
        // used as an index.
        int dayIndex = (tier - 1) * 30 + Mathf.Clamp(PlayerData.GetLastMissionsUnlocked(tier-1), 0, 30); //index
        return dayIndex >= lockFinishID && dayIndex <= lockFinishMaxID;
    }

    //return mission can be randomed if haven't been played yet
    public bool CanRandom(int tier)
    {
        // A missing played list is created and stored here. Because it is empty, the played-id
        // check is left out on this path.
        if(PlayerPrefsController.prefsContainer.freelanceHunterPlayedMissions[tier - 1] == null)
        {
            PlayerPrefsController.prefsContainer.freelanceHunterPlayedMissions[tier - 1] = new List<int>();
            return IsAvailable(tier) && id != PlayerData.latestRandomedFreelanceHunter[tier-1];
        }

        return IsAvailable(tier) && !(PlayerPrefsController.prefsContainer.freelanceHunterPlayedMissions[tier - 1].Contains(id)) &&
            id != PlayerData.latestRandomedFreelanceHunter[tier-1];
    }
}
