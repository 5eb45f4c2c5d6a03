/*
 * Data for one hitbox type: its damage modifier and bonus gold. Also holds an IsOrgan test that
 * BulletHelper uses to break modifier ties in favour of organs.
 */
using UnityEngine;

[System.Serializable]
public class HitBox
{
    public HitBoxType type;
    public float modifier;
    public int bonusGold;

    // hit box constructor
    public HitBox(HitBoxType type, float modifier, int bonusGold)
    {
        this.type = type;
        this.modifier = modifier;
        this.bonusGold = bonusGold;
    }
}

public static class EnumExtensions
{
    /// <summary>
    /// True only for brain, heart and lung shots.
    /// </summary>
    public static bool IsOrgan(this HitBoxType type)
    {
        if (type == HitBoxType.BrainShot ||
            type == HitBoxType.HeartShot ||
            type == HitBoxType.LungShot)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
