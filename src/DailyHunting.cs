/*
 * Daily hunting mission data. It adds wave timing, a hunt order, route attack spawns, freelance
 * route and reward settings, a skip cost and a reserved-target minimum to BasicMission.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

[Serializable]
public sealed class DailyHunting : BasicMission
{
    //overall mission details
    public bool isFreelanceMechanic;
    public bool attackOnStart;
    public int enemySpawnID;
    public int lockHeadHuntingID;

    //route attack
    public int[] enemyAimSpawn;

    public float delayBetweenWaves;
    public float delayInWave;
    public int[] huntOrder;

    //rewards
    public int rewardID; //if -1 randomise
    public int rewardQuant;

    public int[] freelanceRoute;
    public int skipCost;
    public int timeBonus;
    public int minimalReservedTargets;

}
