/*
 * Shows one stat row of the gun selection screen. TryUpdateStats reads the chosen stat for the
 * current gun entry and for the next entry in GameDataHolder.guns. It then either applies the
 * values at once through ChangeStats or starts the "GunStatsSlide" animation after animationDelay.
 * ChangeStats shows or hides the next-level value and its arrow based on upgrade level, owned
 * level and whether the two values differ.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GunAnimationHelper : AnimationHelper
{
    public enum GunStatsType
    {
        Power,
        MaxZoom,
        LifeDetection,
        Stability,
        Reload,
        ClipSize,
        Special
    }

    public GunSelectionController controller;
    public GunUpgradeHelper upgradeHelper;
    public SpriteRenderer arrow;
    public StringLabel currentStats;
    public StringLabel nextStats;
    /// <summary>
    /// Selects which Gun field this row reads; Special rows show only a text id and never show a
    /// next value or arrow.
    /// </summary>
    public GunStatsType type;

    string currentGunStat;
    string nextGunStats;

    public float animationDelay;
    /// <summary>
    /// Records whether the next-value column is shown; ShouldRunAnim uses it to decide whether a
    /// slide is still needed when the values match.
    /// </summary>
    bool upgradeStatsVisible = false;

    Gun gun;
    Gun nextGun;

    public bool refreshOnChange;

    bool IsStatsSame()
    {
        // Values are compared as the strings produced by ToString, so damage 10 against 10 counts
        // as the same.
        return (currentGunStat.CompareTo(nextGunStats) == 0);
    }

    void ChangeStats()
    {
        if (type != GunStatsType.Special)
        {
            // The next value is hidden at Constants.maximumUpgradeLevel, when the controller
            // reports no owned level, or when the upgrade leaves this stat unchanged.
            if (gun.upgradeLevel == Constants.maximumUpgradeLevel || controller.ownedGunLvl <= 0 || IsStatsSame())
            {
                nextStats.Clear();
                arrow.enabled = false;
                upgradeStatsVisible = false;
            }
            else
            {
                arrow.enabled = true;
                upgradeStatsVisible = true;
                nextStats.UpdateText(nextGunStats);
            }
        }

        if (refreshOnChange)
        {
            // With refreshOnChange the stat string is passed as an id to RefreshWithId, which fits
            // the Special row storing "gunStat_7"; an empty id clears the label instead.
            if (currentGunStat != string.Empty)
                currentStats.RefreshWithId(currentGunStat);
            else
                currentStats.UpdateText(string.Empty);
        }
        else
            currentStats.UpdateText(currentGunStat);
    }

    internal void TryUpdateStats(int currentGunID, bool instantChange)
    {
        int lvl = currentGunID;
        gun = GameDataHolder.guns[lvl];
        // Reads the entry after currentGunID, so currentGunID + 1 must be a valid index into
        // GameDataHolder.guns.
        nextGun = GameDataHolder.guns[lvl + 1];

        switch (type)
        {
            case GunStatsType.Power:
                currentGunStat = gun.damage.ToString();
                nextGunStats = nextGun.damage.ToString();
                upgradeHelper.SetMaxPower(GameDataHolder.GetGunMaxDmg(controller.selectedGunGroup));
                break;
            case GunStatsType.MaxZoom:
                currentGunStat = gun.maxZoom.ToString();
                nextGunStats = nextGun.maxZoom.ToString();
                break;
            case GunStatsType.LifeDetection:
                currentGunStat = gun.infraVisionTime.ToString();
                nextGunStats = nextGun.infraVisionTime.ToString();
                break;
            case GunStatsType.Stability:
                currentGunStat = gun.stability.ToString();
                nextGunStats = nextGun.stability.ToString();
                break;
            case GunStatsType.Reload:
                currentGunStat = gun.reloadTime.ToString();
                nextGunStats = nextGun.reloadTime.ToString();
                break;
            case GunStatsType.ClipSize:
                currentGunStat = gun.clipSize.ToString();
                nextGunStats = nextGun.clipSize.ToString();
                break;
            case GunStatsType.Special:
                // nextGunStats is left as it was; Special rows never read it, because ChangeStats
                // and ShouldRunAnim both skip that type.
                currentGunStat = gun.waterRessistance ? "gunStat_7" : string.Empty;
                upgradeHelper.SwitchUnderwaterIcon(gun.waterRessistance);
                break;
        }

        if (instantChange)
            ChangeStats();
        else if (ShouldRunAnim())
            CoroutineManager.LaunchCoroutine(PlayAnimationDelayed("GunStatsSlide", 0), animationDelay);
    }

    bool ShouldRunAnim()
    {
        // True when the values differ, or when they match but the next-value column is still
        // visible and must be hidden.
        return type != GunStatsType.Special && ((!IsStatsSame()) || (IsStatsSame() && upgradeStatsVisible));
    }

    public void SwitchRightColumnStats()
    {
        upgradeHelper.SwitchRightColumnStats();
    }

    public void SwitchMidColumnStats()
    {
        upgradeHelper.SwitchMiddleColumnStats();
    }

    public void SwitchLeftColumnStats()
    {
        upgradeHelper.SwitchLeftColumnStats();
    }

    public void TryRunNormalUpgradeAnim()
    {
        controller.RunNormalUpgradeAnim();
    }

    public IEnumerator PlayAnimationDelayedWithDirection(string animName, float delay = 0, bool isForward = true)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        if (isForward)
        {
            // Forward play starts at time 0 at 1.3x speed and holds the last frame.
            anim[animName].wrapMode = WrapMode.ClampForever;
            anim[animName].speed = 1.3f;
            anim[animName].time = 0;
        }
        else
        {
            // Reverse play starts at the clip's end with negative speed, so it runs back to the
            // start once.
            anim[animName].wrapMode = WrapMode.Once;
            anim[animName].speed = -1.3f;
            anim[animName].time = anim[animName].length;
        }
        anim.Play(animName);
    }

    void Reset()
    {
        // Unity calls Reset in the editor when the component is added or reset, so this fills the
        // inherited anim and holder from this object and its first child.
        anim = GetComponent<Animation>();
        if (transform.childCount > 0)
        {
            holder = transform.GetChild(0).gameObject;
        }
    }
}
