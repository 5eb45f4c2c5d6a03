/*
 * Describes one daily task read from a CSV row, plus the player's progress on it. The copy
 * constructor turns a template into a live instance. It copies the row fields, progress and
 * claimed, then rolls a fresh targetQuantity. When applyModificator is positive it also adds
 * DailyMissionManager's extra kills and extra reward.
 */
using UnityEngine;
using System;

[Serializable]
public class DailyMissionData
{
    //data from csv
    public int id;
    public int nameTextNo;
    public int progressTextNo;
    public int imageNo;
    public int targetQuantity;
    public int missionTargetQuantityMin;
    public int missionTargetQuantityMax;
    public int probability;
    public bool isRandom;
    public int rewardId;
    public int rewardQuantity;
    public bool firstTimeFake;
    public int applyModificator;
    public bool inTutorial;

    public float progress;
    public bool claimed;

    public DailyMissionData() { }

    public DailyMissionData(DailyMissionData copy)
    {
        //setting player progress data
        claimed = copy.claimed;

        //copy base data
        id = copy.id;
        nameTextNo = copy.nameTextNo;
        progressTextNo = copy.progressTextNo;
        imageNo = copy.imageNo;
        missionTargetQuantityMin = copy.missionTargetQuantityMin;
        missionTargetQuantityMax = copy.missionTargetQuantityMax;
        probability = copy.probability;
        isRandom = copy.isRandom;
        rewardId = copy.rewardId;
        rewardQuantity = copy.rewardQuantity;
        firstTimeFake = copy.firstTimeFake;
        applyModificator = copy.applyModificator;
        inTutorial = copy.inTutorial;

        progress = copy.progress;

        //generate quantity after copying data
        if(applyModificator > 0)
        {
            targetQuantity = UnityEngine.Random.Range(missionTargetQuantityMin, missionTargetQuantityMax) + DailyMissionManager.GetAdditionalMissionKills(applyModificator);
            rewardQuantity += DailyMissionManager.GetAdditionalMissionReward();
 
        }
        else
        {
            targetQuantity = UnityEngine.Random.Range(missionTargetQuantityMin, missionTargetQuantityMax);
        }
    }

    /// <summary>
    /// Compares the float progress with the int target, so progress 4.5 against a target of 5 is
    /// not complete.
    /// </summary>
    internal bool IsCompleted()
    {
        return progress >= targetQuantity;
    }
}
