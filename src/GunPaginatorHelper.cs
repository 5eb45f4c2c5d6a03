/*
 * Drives the row of page indicators on the gun screen. Each PaginatorElement swaps its sprite by
 * lock or equip status, and fades its alpha between 1 and 0.65 as it is selected or deselected.
 * GunPaginatorHelper holds the shared sprites, which the elements reach through
 * GunSelectionController.instance, and applies changes by gun index. It also sets the gun name
 * label.
 */
using System.Collections;
using UnityEngine;

public class GunPaginatorHelper : MonoBehaviour
{
    public enum PaginatorStatus
    {
        Equipped,
        Normal,
        Locked
    }

    public enum PaginatorSelectStatus
    {
        Selected,
        Unselected
    }

    /// <summary>
    /// Alpha targets for selected and unselected indicators; the fades interpolate between them.
    /// </summary>
    public const float selectedAlpha = 1f;
    public const float unselectedAlpha = 0.65f;

    public Sprite paginatorSelectedSprite;
    public Sprite paginatorLockedUnselectedSprite;
    public Sprite paginatorLockedSelectedSprite;
    public PaginatorElement[] paginatorElements;
    public StringLabel gunName;

    public void SetGunSelectionStatus(int gunNo, PaginatorSelectStatus status)
    {
        paginatorElements[gunNo].selectStatus = status;
    }

    public void ChangeSelectedGun(int lastGunNo, int currentGunNo)
    {
        // The previous gun is deselected before the new one is selected, then the controller
        // refreshes gun status.
        paginatorElements[lastGunNo].selectStatus = PaginatorSelectStatus.Unselected;
        paginatorElements[currentGunNo].selectStatus = PaginatorSelectStatus.Selected;
        GunSelectionController.instance.UpdateGunStatus();
    }

    public void ChangeGunStatus(int gunNo, PaginatorStatus status)
    {
        paginatorElements[gunNo].status = status;
    }

    public void SetGunName(StringData data)
    {
        gunName.UpdateTextAndSize(data);
    }
}

/// <summary>
/// One indicator, whose sprite and alpha are set by the status and selectStatus setters and the
/// fade coroutines.
/// </summary>
[System.Serializable]
public class PaginatorElement
{
    [SerializeField]    //because due its class its cannot be serialized in standard way
    public SpriteRenderer sprite; 
    GunPaginatorHelper.PaginatorStatus _status;
    GunPaginatorHelper.PaginatorSelectStatus _selectionStatus = GunPaginatorHelper.PaginatorSelectStatus.Unselected;
    public GunPaginatorHelper.PaginatorStatus status
    {
        get
        {
            return _status;
        }
        set
        {
            // Equipped and Normal both use the selected sprite, but Equipped leaves the sprite of
            // an element stored as Locked unchanged.
            switch (value)
            {
                case GunPaginatorHelper.PaginatorStatus.Equipped:
                    if (_status != GunPaginatorHelper.PaginatorStatus.Locked)
                        sprite.sprite = GunSelectionController.instance.gunPaginatorHelper.paginatorSelectedSprite;
                    break;
                case GunPaginatorHelper.PaginatorStatus.Normal:
                    sprite.sprite = GunSelectionController.instance.gunPaginatorHelper.paginatorSelectedSprite;
                    break;
                case GunPaginatorHelper.PaginatorStatus.Locked:
                    // The locked sprite follows the selection state at the moment status is set; a
                    // later selectStatus change only fades alpha and does not swap the sprite.
                    if (_selectionStatus == GunPaginatorHelper.PaginatorSelectStatus.Selected)
                        sprite.sprite = GunSelectionController.instance.gunPaginatorHelper.paginatorLockedSelectedSprite;
                    else
                        sprite.sprite = GunSelectionController.instance.gunPaginatorHelper.paginatorLockedUnselectedSprite;
                    break;
            }

            // Once the stored status is Locked it is kept; later values still update the sprite
            // but not the stored status.
            if (_status != GunPaginatorHelper.PaginatorStatus.Locked)
                _status = value;
        }
    }

    public GunPaginatorHelper.PaginatorSelectStatus selectStatus
    {
        set
        {
            switch (value)
            {
                case GunPaginatorHelper.PaginatorSelectStatus.Selected:
                    // A fade starts only on a change from unselected to selected; setting Selected
                    // again just snaps alpha to 1.
                    if (_selectionStatus == GunPaginatorHelper.PaginatorSelectStatus.Unselected)
                        CoroutineManager.LaunchCoroutine(Select());
                    else
                        sprite.color = new Color(1f, 1f, 1f, GunPaginatorHelper.selectedAlpha);
                    break;
                case GunPaginatorHelper.PaginatorSelectStatus.Unselected:
                    if (_selectionStatus == GunPaginatorHelper.PaginatorSelectStatus.Selected)
                        CoroutineManager.LaunchCoroutine(Deselect());
                    else
                        sprite.color = new Color(1f, 1f, 1f, GunPaginatorHelper.unselectedAlpha);
                    break;
                default:
                    break;
            }
            // Stored after the switch, so the branches above compare against the previous value.
            _selectionStatus = value;
        }
    }

    IEnumerator Select()
    {
        // Linear fade over 0.5 s from the current alpha; from 0.65 the delta is 0.35, so at t =
        // 0.25 alpha is 0.825.
        float t = 0, startAlpha = sprite.color.a, deltaAlpha = GunPaginatorHelper.selectedAlpha - sprite.color.a, animTime = 0.5f;
        Color fillColor = sprite.color;

        while (t < animTime)
        {
            fillColor.a = startAlpha + deltaAlpha * t / animTime;
            sprite.color = fillColor;
            t += Time.deltaTime;
            yield return null;
        }
        // The loop ends once t reaches animTime without writing the end value, so the exact target
        // is set here.
        fillColor.a = GunPaginatorHelper.selectedAlpha;
        sprite.color = fillColor;
    }

    IEnumerator Deselect()
    {
        // Same 0.5 s linear fade toward 0.65; starting from 1, the delta is -0.35.
        float t = 0, startAlpha = sprite.color.a, deltaAlpha = GunPaginatorHelper.unselectedAlpha - sprite.color.a, animTime = 0.5f;
        Color fillColor = sprite.color;
        while (t < animTime)
        {
            fillColor.a = startAlpha + deltaAlpha * t / animTime;
            sprite.color = fillColor;
            t += Time.deltaTime;
            yield return null;
        }
        fillColor.a = GunPaginatorHelper.unselectedAlpha;
        sprite.color = fillColor;
    }
}
