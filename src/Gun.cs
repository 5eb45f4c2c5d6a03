/*
 * Holds XML-serialized data for one gun entry at one upgrade level: zoom, damage in and out of
 * water, clip, reload and bolt timing, plus the upgrade's costs and skip price.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[XmlType("gun")]
public struct Gun
{
    public int id;
    public int gunID;
    public bool waterRessistance;
    public int upgradeLevel;
    public int mapLockMin;
    public int mapLockMax;
    public int cost1Id;
    public int cost1Quant;
    public int cost2Id;
    public int cost2Quant;
    public int upgradeTime;
    public int upgradeSkipID;
    public int upgradeSkipQuant;
    public int maxZoom;
    public int infraVisionTime;
    public int damage;
    public int damageUnderwater;
    public int stability;
    public int clipSize;
    public int boltTime;
    public float reloadTime;
    public int scopeID;
    public float qteReloadSection;
    public float reloadZoomedSpeed;
    public float reloadUnzoomedSpeed;
    public float boltSpeed;
    public float shootSpeed;

    /// <summary>
    /// Uses exact equality with Constants.maximumUpgradeLevel, so only that exact level counts as
    /// maxed.
    /// </summary>
    public bool IsMaximumUpgraded()
    {
        return upgradeLevel == Constants.maximumUpgradeLevel;
    }
}
