/*
 * Static helpers that grant experience and advance the player's rank. AddExperience and
 * AddExperienceQuick add to PlayerData.xp and pass both callbacks to the top bar's animated or
 * quick update. LevelUp is a coroutine that waits out the post-game animation, raises the rank,
 * opens the level-up popup and refills energy. CheckNextLevel lets that popup ask whether enough
 * experience remains for another rank. A rank equal to or beyond the size of
 * GameDataHolder.playerRanks counts as the top rank, where nothing more is granted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Generic;
using System;

public class ExperienceHelper : MonoBehaviour {
    public GameObject levelUpPopup;
    public static bool haveNextLevelUp=false;
    public static void AddExperience(int value,Action onAnimEnd,Action onRecursionEnded)
    {
        // At the top rank the xp is dropped and neither callback is passed on.
        if (PlayerData.rank >= GameDataHolder.playerRanks.Count)
        {
            return;
        }
        PlayerData.xp += value;
        TopBarController.instance.UpdateExperience(onAnimEnd, onRecursionEnded);
    }
    public static void AddExperienceQuick(int value, Action onAnimEnd, Action onRecursionEnded)
    {
        if (PlayerData.rank >= GameDataHolder.playerRanks.Count)
        {
            return;
        }
        PlayerData.xp += value;
        TopBarController.instance.UpdateExperienceQuick(onAnimEnd, onRecursionEnded);
    }
    public static IEnumerator LevelUp()
    {
        // Waits one frame at a time until the post-game animation ends, so the bar reset and popup
        // start only after it.
        while(PostGameController.instance.animInProgress)
        {
            yield return null;
        }
        TopBarController.instance.experienceBar.ScaleBar(0, 0.4f);
        PlayerData.rank++;
        GameController.TryAddAttribute("player_level", PlayerData.rank.ToString());

        PopupHelper.LevelUpPopup();

        Global.DecreaseAnimationCounter();
        // Sets the bar's starting point to the energy fraction before the refill; 30 energy with a
        // maximum of 60 gives 0.5. Energy is then set to the maximum and redrawn.
        TopBarController.instance.energyBar.actualValue = (float)PlayerData.energy / Global.maximumEnergy;
        PlayerData.energy = Global.maximumEnergy;
        TopBarController.instance.UpdateEnergy();
        TopBarController.instance.UpdateRankText();
    }
    public static bool CheckNextLevel()
    {
        if (PlayerData.rank >= GameDataHolder.playerRanks.Count)
        {
            // At the top rank the popup's shared onClaim callback is cleared before reporting that
            // no level follows.
            LevelUpPopupController.onClaim = null;
            return false;
        }
        int xpGain=PostGameController.instance.xpToGain;
        int total = PostGameController.instance.levelTotalXP;
        // True when the xp above the current level's total covers xpToGain. For example, xp 250,
        // total 200 and xpToGain 50 gives 50 >= 50, so another level-up is due.
        if (PlayerData.xp - total >= xpGain)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    internal static void StopExpAnim()
    {
        TopBarController.instance.StopExpAnim();
    }
}
