/*
 * Boss mission data: the BasicMission fields plus description keys, spawn and lock ids, and a time
 * bonus.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

[Serializable]
public sealed class BossMission : BasicMission
{
    public string descriptionLoaderNo;
    public string descriptionPreviewNo;
    public int enemySpawnID;
    public int lockHeadHuntingID;
    public int timeBonus;

}
