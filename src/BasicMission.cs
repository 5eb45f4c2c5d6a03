/*
 * Holds one mission's serialized settings: map, season, target and fakeEnemies spawn groups, kill
 * rules, rewards and QTE modifiers. Subclasses add fields for each mission mode. The helper
 * methods read the spawn groups, and the target, prefab and hunter checks look the enemy up in
 * GameDataHolder.enemies.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

[Serializable]
[XmlType("mission")]
public class BasicMission
{
    public int id;
    public int mapGroupID;
    public int playerSpawnID;
    public DayTime season;
    public int mission;
    public int fogChance;
    public int fogEffect;
    public int lockFinishID; //dateTime hunting finish
    public int energyCost;
    public int timeForKill;
    public string descriptionNo;

    /// <summary>
    /// One spawn group. maximumInMission is the count that both mission totals below add up or
    /// test.
    /// </summary>
    public struct EnemySpawnData
    {
        public int enemyID;
        public int maximumInMission;
        public int[] spawns;
        public float bonusNormalSpeed;
        public float bonusAlertSpeed;
        public float bonusReactionDelay;
        public int amountPerWaveMin;
        public int amountPerWaveMax;

        internal bool IsHunter()
        {
            // Looks the type up in GameDataHolder.enemies by enemyID, so enemyID must exist there.
            return GameDataHolder.enemies[enemyID].IsHunter();
        }

        internal bool IsZombie()
        {
            // Tests the id alone against 1, with no table lookup.
            return enemyID == 1;
        }
    }

    public EnemySpawnData targetEnemy;
    public int targetsToKill;

    //hit box kill type - HitBoxType
    public HitBoxType killType;
    //hp bonus / gun damage bonus
    public int bonusHP;
    public int bonusHPgunDMG;
    //rewards for missions
    public int xpSuccess;
    public int xpFail;

    public int goldSuccess;
    public int goldFail;

    ////recommended gun upgrade for mission to have them easier
    public int recommendedDamage;

    public float qtePart1SuccessAngleMod;
    public float qtePart2SuccsessRadiusMod;
    public float qtePart2DropSpeedMod;

    public int restartCost;

    public EnemySpawnData[] fakeEnemies;

    /// <summary>
    /// XmlSerializer needs this public parameterless constructor.
    /// </summary>
    public BasicMission() { }

    /// <summary>
    /// Counts the target group plus each fakeEnemies group whose maximumInMission is above zero.
    /// Groups that share an enemyID still count separately. Example: maxima 0, 3, 2 give 1 + 2 = 3.
    /// fakeEnemies must not be null.
    /// </summary>
    public int GetDifferentEnemyTypes()
    {
        int types = 1; // target kill always

        for (int i = 0; i < fakeEnemies.Length; i++)
            types += fakeEnemies[i].maximumInMission > 0 ? 1 : 0;

        return types;
    }

    /// <summary>
    /// Sums maximumInMission over the target and all fakeEnemies groups. Example: target 2 with
    /// groups 0, 3, 2 gives 7.
    /// </summary>
    public int CountMissionEnemies()
    {
        int cnt = targetEnemy.maximumInMission;

        for(int i=0;i< fakeEnemies.Length; i++)
        {
            cnt += fakeEnemies[i].maximumInMission;
        }

        return cnt;
    }

    //methods for drones
    //data from GameDataHolder
    public int GetTargetPrefabID()
    {
        return GameDataHolder.enemies[targetEnemy.enemyID].prefabID;
    }

    public int GetTargetEnemyID()
    {
        return targetEnemy.enemyID;
    }

    public int GetTargetEnemyQuantity()
    {
        return targetEnemy.maximumInMission;
    }

    /// <summary>
    /// The base mission always answers false; subclasses may override this.
    /// </summary>
    public virtual bool IsUnderwater()
    {
        return false;
    }
}
