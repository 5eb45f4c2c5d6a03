/*
 * Updates stored bounty progress, runs a one-time completion check, then notifies listeners. Every
 * public entry point writes progress through PlayerData first, so the check reads the new value.
 * The onBountyUpdated callback fires last, with the affected key.
 */
using UnityEngine;
using System.Collections;
using System;

public  class BountyHelper : MonoBehaviour
{

    public static Hashtable bountyMapping;
    public static Action<string> onBountyUpdated;

    public static void AddBountyProgress(string key,int progressDelta)
    {
        PlayerData.AddBountyProgress(key, progressDelta);
        SwrveUserProperties(key);

        if (BountyHelper.onBountyUpdated != null)
        {
            BountyHelper.onBountyUpdated(key);
        }
    }

    /// <summary>
    /// Reports a bounty only once. Example, quantity 10: progress 9 plus 1 gives 10, so the state
    /// becomes BOUNTY_UNLOCK_REPORTED and the claim rate is sent; later updates skip this because
    /// of that state. Keys missing from GameDataHolder.bounties are ignored.
    /// </summary>
    private static void SwrveUserProperties(string key)
    {
        int progress = PlayerData.GetBountyProgress(key);
        int bountyState = PlayerData.GetBountyState(key);

        if (GameDataHolder.bounties.ContainsKey(key))
        {
            
            if (progress >= GameDataHolder.bounties[key].quantity && bountyState != BountyItemElement.BOUNTY_UNLOCK_REPORTED &&
                bountyState != BountyItemElement.BOUNTY_CLAIMED)
            {
                PlayerData.SetBountyState(key, BountyItemElement.BOUNTY_UNLOCK_REPORTED);
                SwrveUserAttributesManager.SendBountyClaimRate();
            }
            
        }
    }

    public static void SetBountyProgress(string key, int progress)
    {
        PlayerData.SetBountyProgress(key, progress);
        SwrveUserProperties(key);
        if (BountyHelper.onBountyUpdated != null)
        {
            BountyHelper.onBountyUpdated(key);
        }
    }

    public static void AddBountyKillProgress(int killedEnemyID, int progressDelta)
    {
        // Enemy ID 7 maps to the key kill_enemy_7.
        string key = "kill_enemy_" + killedEnemyID;

        PlayerData.AddBountyProgress(key, progressDelta);
        SwrveUserProperties(key);

        if (BountyHelper.onBountyUpdated != null)
        {
            BountyHelper.onBountyUpdated(key);
        }
    }

}
