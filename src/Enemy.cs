/*
 * Holds one enemy type's XML-serialized stats, QTE modifiers and preview transform. Its helpers
 * build the localized name and description from StringManager keys.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[XmlType("enemy")]
public struct Enemy
{
    public int id;
    public int prefabID;
    public TypesOfEnemies type;
    public int hp;
    public float normalSpeed;
    public float actionSpeed;
    public float acceleration;
    public float reactionDelay;
    public float qtePart1SuccsessAngleMod;
    public float qtePart2SuccsessRadiusMod;
    public float qtePart2DropSpeedMod;
    public Vector3 presentationPosition;
    public Vector3 presentationRotation;
    public Vector3 presentationScale;
    public StringData enemyInformaction;

    /// <summary>
    /// Treats -1 as a missing measurement. With both values present it uses the combined template,
    /// and with a -1 height it uses the length-only one. In every other case, including both being
    /// -1, it uses the height-only template.
    /// </summary>
    public void SetInformationTemplate(float height, float length)
    {
        if(height != -1 && length != -1)
        {
            enemyInformaction = StringManager.GetData("missionBossDescription", height.ToString(), length.ToString());
        }
        else if(height == -1)
        {
            enemyInformaction = StringManager.GetData("missionBossDescription_length", length.ToString());
        }
        else
        {
            enemyInformaction = StringManager.GetData("missionBossDescription_height", height.ToString());
        }
    }

    public string GetName()
    {
        // The key is built from id, so id 3 reads "enemyName_3". A missing key gives
        // StringManager's "#ARGH" marker.
        return StringManager.Get("enemyName_" + id);
    }

    public bool IsPrey()
    {
        if (type == TypesOfEnemies.Prey)
            return true;
        else
            return false;
    }

    public bool IsHunter()
    {
        if (type == TypesOfEnemies.Hunter)
            return true;
        else
            return false;
    }

    internal StringData GetInformations()
    {
        return enemyInformaction;
    }

}
