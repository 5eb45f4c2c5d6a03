/*
 * Drives the gun selection menu page. It keeps the gun group on screen, derives the viewed gun ID
 * from the player's owned level, and redraws stats, arrows, paginator, equip state and the gold
 * and diamond price buttons from PlayerData and GameDataHolder. NextGun, PreviousGun and ChangeGun
 * change selectedGunGroup and then call GetGunInfo before the UI update methods, because those
 * methods read the ownedGunLvl, selectedGunID and status it sets. Buying opens popups through
 * TryUpgradeGunWithGold or TryUpgradeGunWithDiamond. UpgradeGun then charges the cached price and
 * either raises the level at once or starts a timed import. Global.animationCounter is raised
 * before each upgrade animation, and the coroutines here wait while it is above zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Implements ILangUpdatable; RefreshText re-reads gun info and redraws every label, and the
/// controller registers with LangChangeHandler only while enabled.
/// </summary>
public class GunSelectionController : MonoBehaviour, ILangUpdatable
{
    /// <summary>
    /// Set in Init rather than Awake. The static GetGunStatus reads instance.selectedGunGroup, so
    /// Init has to run before that is called.
    /// </summary>
    public static GunSelectionController instance;

    public GunSelecionCameraController gunSelecionCameraController;
    public MainMenuController mainMenuController;

    /// <summary>
    /// Backing field for selectedGunStatus. Assigning the property also writes the status to
    /// PlayerData under the current selectedGunGroup, so the group must be set first.
    /// </summary>
    private GunStatus _selectedGunStatus;
    public GunStatus selectedGunStatus
    {
        set
        {
            PlayerData.SetGunStatus(selectedGunGroup, value);
            _selectedGunStatus = value;
        }
        get { return _selectedGunStatus; }
    }

    /// <summary>
    /// Holds no state of its own: it reads and writes PlayerData.selectedGunID, which
    /// CheckImportLock also reads directly.
    /// </summary>
    public int selectedGunID
    {
        set { PlayerData.selectedGunID = value; }
        get { return PlayerData.selectedGunID; }
    }

    /// <summary>
    /// Prices are cached for the viewed gun by UpdateGoldButton and UpdateDiamondButton. UpgradeGun
    /// charges these cached values, so the buttons have to be refreshed after the gun changes and
    /// before a purchase.
    /// </summary>
    private int upgradeGoldCost = 0;
    private int upgradeDiamondCost = 0;

    /// <summary>
    /// Gun IDs are built as group * Constants.gunUpgradeCount + level. For example, group 2 at
    /// level 3 gives 2 * gunUpgradeCount + 3.
    /// </summary>
    [RXDivider("Others")]
    [HideInInspector]
    public int selectedGunGroup =
        0; // Grup to zbiór luf w jednej klasie (czyli 15 elementów, jedna paczka na GooglePlay),
           // A unikalne id luf w kolekcjach GameDataHolder i PlayerData to gunID/ownedGunID

    [HideInInspector]
    public int ownedGunLvl = 0;

    public GunAnimationHelper gunStatsAnimationHelper;

    public GunUpgradeHelper upgradeHelper;
    public GunPaginatorHelper gunPaginatorHelper;
    public GunStatusHelper gunStatusHelper;

    public Vector3 previousPosition;
    public Vector3 nextPosition;

    public PaginationButton prevBtn;
    public PaginationButton nextBtn;

    public GunLockTimer gunLockTimer;

    public StringLabel lockTimerTextMesh;

    [RXDivider("Stats")]
    public StringLabel gunName;

    public StringLabel btnActionTextMesh;
    public StatsArrow statsArrow;
    public Button goldCurrencyButton;
    public Button diamondCurrencyButton;
    public SpriteColorEffects importIcon;

    /// <summary>
    /// When true, the next StandardEnable keeps the current group instead of choosing one, and
    /// clears the flag so the skip happens only once.
    /// </summary>
    public bool gunSelectOverride = false;

    public GunPageBundleManager gunBundleManager;
    public GunPopups gunPopups;

    /// <summary>
    /// Sets the singleton, then initializes the bundle manager, the camera controller (which
    /// receives this controller) and the upgrade helper.
    /// </summary>
    public void Init()
    {
        instance = this;
        gunBundleManager.Init();
        gunSelecionCameraController.Init(this);
        upgradeHelper.Init();
    }

    public int GetGoldCost()
    {
        return upgradeGoldCost;
    }

    public int GetDiamondCost()
    {
        return upgradeDiamondCost;
    }

    /// <summary>
    /// GetGunInfo runs first so that UpdateGunInfo redraws from fresh ownership data with the
    /// current language.
    /// </summary>
    public void RefreshText()
    {
        GetGunInfo();
        UpdateGunInfo();
    }

    /// <summary>
    /// Before the first-gun tutorial step is done, the tutorial path forces its own gun. Otherwise
    /// the page picks the equipped or best gun, and when any gun is importing it also queues the
    /// scope animation.
    /// </summary>
    public void OnEnable()
    {
        LangChangeHandler.Register(this);
        gunBundleManager.Enable();

        if (!TutorialManager.StepIsDone(TutorialStep.BuyFirstGun))
        {
            TutorialStartGunPart();
        }
        else
        {
            if (PlayerData.ImportedGunCount() > 0)
            {
                // The coroutine waits for animations, so StandardEnable below sets
                // selectedGunGroup before the coroutine compares against it.
                StartCoroutine(WaitUntilAnimEnd());
            }
            
            StandardEnable();
        }
    }

    /// <summary>
    /// Checks once per frame until Global.animationCounter reaches zero. It then plays the scope
    /// upgrade animation only if the first imported gun is the group on screen.
    /// </summary>
    IEnumerator WaitUntilAnimEnd()
    {
        while (Global.animationCounter > 0)
        {
            yield return null;
        }

        int gunNo = PlayerData.GetImportedGun(0);

        if (gunNo == selectedGunGroup)
        {
            GunUpgradeHelper.instance.StartScopeUpgradeAnimationIn();
        }
    }
    
    /// <summary>
    /// The camera's guns are not hidden during application shutdown or while GunUpgradeHelper
    /// reports an upgrade animation as active.
    /// </summary>
    public void OnDisable()
    {
        LangChangeHandler.Unregister(this);
        gunBundleManager.Disable();

        if (!Global.isShuttingDown && !GunUpgradeHelper.animationActive)
        {
            gunSelecionCameraController.HideAll();
        }
    }

    /// <summary>
    /// Invokes onReady after no gun animation, popup animation or active popup remains, checking
    /// every frame. A null onReady throws when it is reached.
    /// </summary>
    public void WaitForAnimEnd(Action onReady)
    {
        StartCoroutine(WaitForAnimEndC(onReady));
    }

    IEnumerator WaitForAnimEndC(Action onReady)
    {
        while (Global.animationCounter > 0 || PopupHelper.popupAnimationCount > 0 || PersistentSingleton<PopupHelper>.Instance.activePopup != null)
        {
            yield return null;
        }
        
        onReady();
    }

    /// <summary>
    /// Does nothing unless the gun page is the active menu page.
    /// </summary>
    IEnumerator CheckImportedGuns()
    {
        if (Global.ActivePage != Global.MenuPages.Gun)
        {
            yield break;
        }
        
        upgradeHelper.StartScopeUpgradeAnimationIn();
        yield return null;
    }

    /// <summary>
    /// Camera slots are indexed by group * 4, so group 3 uses slot 12. The bundle manager then
    /// re-checks that group's bundle status.
    /// </summary>
    public void MoveGunCamToGunPosition(bool hideWeapon = false)
    {
        gunSelecionCameraController.SetGun(selectedGunGroup * 4, hideWeapon);
        gunBundleManager.CheckStatus(selectedGunGroup);
    }

    /// <summary>
    /// Works like GetGunInfo, except that one is subtracted from the stored level when
    /// PlayerData.IsImported reports the group. For example, stored level 5 gives ownedGunLvl 4 and
    /// selectedGunID group * gunUpgradeCount + 4.
    /// </summary>
    public void GetImportGunInfo()
    {
        ownedGunLvl = PlayerData.GetOwnedGun(selectedGunGroup);
        if (PlayerData.IsImported(selectedGunGroup))
        {
            ownedGunLvl--;
        }
        selectedGunStatus = PlayerData.GetGunStatus(selectedGunGroup);
        selectedGunID = selectedGunGroup * Constants.gunUpgradeCount + (ownedGunLvl == 0 ? 1 : ownedGunLvl);
        switch (selectedGunStatus)
        {
            case GunStatus.NotOwned:
                btnActionTextMesh.RefreshWithId("button_buy");
                break;
            case GunStatus.Owned:
                // At level 15 the action label is cleared, so no upgrade is offered.
                if (ownedGunLvl == 15)
                {
                    btnActionTextMesh.Clear();
                }
                else
                {
                    btnActionTextMesh.RefreshWithId("button_upgrade");
                }
                break;
            case GunStatus.Importing:
                btnActionTextMesh.RefreshWithId("other_skip_time_lock");
                break;
        }
    }
    
    /// <summary>
    /// Same refresh as UpdateStatsWindows, but ownership is read through GetImportGunInfo, which
    /// lowers an imported group's level by one.
    /// </summary>
    public void UpgradeAnimEnable()
    {
        GetImportGunInfo();
        SwitchStats();
        SwitchArrow();
        UpdateGoldButton();
        UpdateDiamondButton();
    }

    /// <summary>
    /// Forces group 1 and a fixed ID for both the selected and equipped gun before the usual
    /// refresh, so the tutorial always starts on the same gun.
    /// </summary>
    void TutorialStartGunPart()
    {
        selectedGunGroup = 1;
        PlayerData.selectedGunID = PlayerData.equippedGunID = 16;

        SetPaginationButton();
        MoveGunCamToGunPosition();
        GetGunInfo();
        UpdateGunInfo();
    }

    public void UpdateStatsWindows()
    {
        GetGunInfo();
        SwitchStats();
        SwitchArrow();
        UpdateGoldButton();
        UpdateDiamondButton();
    }

    /// <summary>
    /// Re-reads ownership, then redraws the pagination buttons and all gun panels.
    /// </summary>
    public void PostUpgradeAnimUpdate()
    {
        GetGunInfo();
        SetPaginationButton();
        UpdateGunInfo();
    }

    /// <summary>
    /// Is gun ready to be shown.
    /// </summary>
    /// <param name="group"></param>
    /// <returns></returns>
    private bool IsGunReady(int group)
    {
        // Indexes the bundle manager by group, so group must be within its range.
        return gunBundleManager[group].IsReady();
    }

    /// <summary>
    /// Gets the currently selected gun.
    /// </summary>
    /// <returns>Currently selected gun, if not ready, returns the best available gun.</returns>
    private int GetSelectedGunGroup()
    {
        // Each GameDataHolder entry's gunID is one above its group, so subtracting one gives the
        // equipped group. If that group's bundle is not ready, the strongest ready owned gun is
        // used instead.
        bool equippedReady = IsGunReady(GameDataHolder.guns[PlayerData.equippedGunID].gunID - 1);
        return equippedReady ? GameDataHolder.guns[PlayerData.equippedGunID].gunID - 1 : GetBestAvailableGun();
    }

    /// <summary>
    /// Find player's best available gun.
    /// </summary>
    /// <returns></returns>
    private int GetBestAvailableGun()
    {
        // Scans every group, skipping unowned ones (level 0 or less) and ones whose bundle is not
        // ready. It keeps the group whose current-level gun has the highest damage, and ties keep
        // the earlier group: group 2 and group 5 both at damage 40 returns 2. If no group
        // qualifies, group 1 is returned.
        int tempGunOwnedID;
        int tempGunID;
        int bestDamageLevel = 0;
        int result = 1;
        
        for (int i = 0; i < Constants.gunCount; i++)
        {
            tempGunOwnedID = PlayerData.GetOwnedGun(i);
            if (tempGunOwnedID <= 0) continue;
            if (!IsGunReady(i)) continue;

            tempGunID = (i * Constants.gunUpgradeCount) + tempGunOwnedID;
            
            if (GameDataHolder.GetGun(tempGunID).damage <= bestDamageLevel) continue;
            bestDamageLevel = GameDataHolder.GetGun(tempGunID).damage;
            result = i;
        }

        return result;
    }

    public void StandardEnable()
    {
        if (!gunSelectOverride)
        {
            // Refresh order matches ChangeGun: pagination, camera, info read, then UI.
            selectedGunGroup = GetSelectedGunGroup();
            SetPaginationButton();
            MoveGunCamToGunPosition();
            GetGunInfo();
            UpdateGunInfo();
        }
        else
        {
            gunSelectOverride = false;
        }
    }

    void SwitchStats()
    {
        upgradeHelper.UpdateStats();
    }

    public void SwitchArrow()
    {
        // Arrows show only for an owned gun below Constants.maximumUpgradeLevel. A not-owned gun
        // (level 0) hides them.
        if (GameDataHolder.guns[selectedGunID].upgradeLevel == Constants.maximumUpgradeLevel || ownedGunLvl <= 0)
        {
            statsArrow.DisableAll();
        }
        else
        {
            statsArrow.EnableAll();
        }
    }

    void SetPaginationButton()
    {
        // Previous is grayed at group 0 and Next at group 13, the same bounds where PreviousGun
        // and NextGun stop.
        if (selectedGunGroup == 0)
        {
            prevBtn.isGray = true;
            prevBtn.SetGrayscale(1);
        }
        else
        {
            prevBtn.isGray = false;
            prevBtn.SetGrayscale(0);
        }

        if (selectedGunGroup == 13)
        {
            nextBtn.isGray = true;
            nextBtn.SetGrayscale(1);
        }
        else
        {
            nextBtn.isGray = false;
            nextBtn.SetGrayscale(0);
        }
    }

    /// <summary>
    /// Jumps straight to a group. Unlike NextGun and PreviousGun, it places the camera with SetGun,
    /// resets both pagination buttons and updates the gun name label.
    /// </summary>
    public void ChangeGun(int desiredGunGroup)
    {
        selectedGunGroup = desiredGunGroup;

        SetPaginationButton();
        MoveGunCamToGunPosition();
        GetGunInfo();
        UpdateGunInfo();
        gunName.UpdateTextAndSize(StringManager.GetData("gunName_" + selectedGunGroup));
    }

    public void SelectGun(int gunID)
    {
        // The ID is equipped only when the viewed group's bundle is ready. The group is marked
        // equipped in the status helper and paginator either way, with readiness passed along.
        bool gunReady = gunBundleManager[selectedGunGroup].IsReady();
        if (gunReady)
        {
            PlayerData.equippedGunID = gunID;

            PlayerPrefsController.prefsContainer.lastEquippedGunID = PlayerData.equippedGunID;
        }

        gunStatusHelper.SetGunStatus(GunStatusHelper.GunState.Equipped, gunReady);
        gunPaginatorHelper.ChangeGunStatus(selectedGunGroup, GunPaginatorHelper.PaginatorStatus.Equipped);
    }

    /// <summary>
    /// Select this gun.
    /// </summary>
    /// <returns>
    /// <c>true</c>, if gun equipped was tap to equip, <c>false</c> otherwise.
    /// </returns>
    public bool SelectGun()
    {
        // A not-owned gun (level 0) cannot be equipped. When the bundle is Available, the
        // previously equipped group's paginator entry goes back to Normal and the equipped ID
        // becomes group * gunUpgradeCount + level, which is also saved to prefs.
        if (ownedGunLvl == 0)
        {
            return false;
        }

        var gunReady = gunBundleManager[selectedGunGroup].status == AssetBundleElement.BundleStatus.Available;
        if (gunReady)
        {
            if (PlayerData.equippedGunID > -1)
            {
                gunPaginatorHelper.ChangeGunStatus(GameDataHolder.guns[PlayerData.equippedGunID].gunID - 1, GunPaginatorHelper.PaginatorStatus.Normal);
            }
            PlayerData.equippedGunID = selectedGunGroup * Constants.gunUpgradeCount + ownedGunLvl;

            PlayerPrefsController.prefsContainer.lastEquippedGunID = PlayerData.equippedGunID;
        }

        // Read before SetGunStatus overwrites the state, so the result tells whether this call
        // moved the gun from TapToEquip to Equipped.
        var equippedGun = gunStatusHelper.GetGunStatus() == GunStatusHelper.GunState.TapToEquip;
        gunStatusHelper.SetGunStatus(GunStatusHelper.GunState.Equipped, gunBundleManager[selectedGunGroup].status == AssetBundleElement.BundleStatus.Available);
        gunPaginatorHelper.ChangeGunStatus(selectedGunGroup, GunPaginatorHelper.PaginatorStatus.Equipped);

        return equippedGun;
    }

    void UpdateUpgradePaginator()
    {
        // A not-owned gun shows level 1. Otherwise it shows the current gun's upgradeLevel plus
        // one: upgradeLevel 4 shows 5.
        upgradeHelper.SetUpgradeLevel(ownedGunLvl == 0 ? 1 : GameDataHolder.guns[selectedGunID].upgradeLevel + 1);
    }

    void UpdateGunPaginator()
    {
        // Marks only the viewed group as Selected and recomputes lock states for all groups. Once
        // the first-gun tutorial step is done, the viewed group is also marked Equipped on top of
        // its lock state.
        for (int i = 0; i < Constants.gunCount; i++)
        {
            gunPaginatorHelper.SetGunSelectionStatus(i, GunPaginatorHelper.PaginatorSelectStatus.Unselected);
        }

        gunPaginatorHelper.SetGunSelectionStatus(selectedGunGroup,
            GunPaginatorHelper.PaginatorSelectStatus.Selected);

        UpdateGunStatus();

        if (TutorialManager.StepIsDone(TutorialStep.BuyFirstGun))
        {
            gunPaginatorHelper.ChangeGunStatus(selectedGunGroup, GunPaginatorHelper.PaginatorStatus.Equipped);
        }

        gunPaginatorHelper.SetGunName(StringManager.GetData("gunName_" + selectedGunGroup));
    }

    public void UpdateGunStatus()
    {
        // A group is unlocked when its first gun (ID group * gunUpgradeCount + 1) has mapLockMin
        // at or below PlayerData.latestTier. For example, mapLockMin 3 with latestTier 2 shows
        // Locked.
        for (int i = 0; i < Constants.gunCount; i++)
        {
            // Slowna implementacja: lepszym rozwiazaniem bylaby referencja do pierwszej lufy dla kazdej grupy (0 to MAX_INT).  
            if (GameDataHolder.guns[i*Constants.gunUpgradeCount+1].mapLockMin <= PlayerData.latestTier)
            {
                gunPaginatorHelper.ChangeGunStatus(i, GunPaginatorHelper.PaginatorStatus.Normal);
            }
            else
            {
                gunPaginatorHelper.ChangeGunStatus(i, GunPaginatorHelper.PaginatorStatus.Locked);
            }
        }
    }

    /// <summary>
    /// gunGroup only selects the PlayerData status. The tier check reads
    /// GameDataHolder.GetSelectedGun(), and the equip check compares the equipped group with
    /// instance.selectedGunGroup, so instance must be set.
    /// </summary>
    public static GunStatusHelper.GunState GetGunStatus(int gunGroup)
    {
        var playerGunStatus = PlayerData.GetGunStatus(gunGroup);

        switch (playerGunStatus)
        {
            case GunStatus.NotOwned:
                return GameDataHolder.GetSelectedGun().mapLockMin <= PlayerData.latestTier
                    ? GunStatusHelper.GunState.BuyToEquip
                    : GunStatusHelper.GunState.CompleteWorld;
            default:
            {
                return PlayerData.equippedGunGroup == instance.selectedGunGroup
                    ? GunStatusHelper.GunState.Equipped
                    : GunStatusHelper.GunState.TapToEquip;
            }
        }
    }

    /// <summary>
    /// Update visual representation of the gun state.
    /// </summary>
    /// <param name="state"></param>
    void UpdateGunState(GunStatusHelper.GunState state)
    {
        // Passes the bundle's Available status to the view along with the state.
        gunStatusHelper.SetGunStatus(state, gunBundleManager[selectedGunGroup].status == AssetBundleElement.BundleStatus.Available);
    }

    /// <summary>
    /// Hide diamond button.
    /// </summary>
    private void HideDiamondButton()
    {
        diamondCurrencyButton.script.ChangeState(false);
        diamondCurrencyButton.ClearText();
    }
    void UpdateDiamondButton()
    {
        // Groups 9, 10, 12, 13 and 14 get a centred, disabled "Coming soon" button, and the import
        // icon is lit white.
        if (selectedGunGroup == 10 || selectedGunGroup == 9 || selectedGunGroup == 12 ||
            selectedGunGroup == 13 || selectedGunGroup == 14)
        {
            diamondCurrencyButton.btnText.display.transform.SetXLocal(0);
            diamondCurrencyButton.btnText.display.anchor = TextAnchor.MiddleCenter;
            diamondCurrencyButton.script.grayscaleElements[0].enabled = false;

            diamondCurrencyButton.script.ChangeState(false);
            diamondCurrencyButton.btnText.UpdateText("Coming soon");
            importIcon.SetColor(Color.white);
        }
        else
        {
            int gunOwnedID = PlayerData.GetOwnedGun(selectedGunGroup);
            // A not-owned group is priced at its first gun. For an owned gun, gunID + 1 is the
            // next level: owned level 3 reads the entry at level 4.
            int gunID = (selectedGunGroup * Constants.gunUpgradeCount) + (gunOwnedID == 0 ? 1 : gunOwnedID);

            // Restores the left-aligned price layout, which the special-group and fully-upgraded
            // branches centre.
            diamondCurrencyButton.btnText.display.transform.SetXLocal(-0.04f);
            diamondCurrencyButton.btnText.display.anchor = TextAnchor.MiddleLeft;
            diamondCurrencyButton.script.grayscaleElements[0].enabled = true;

            if (PlayerData.GetGunStatus(selectedGunGroup) == GunStatus.Importing)
            {
                // While importing, the skip price comes from the next level's entry. If it is zero
                // or less, or the bundle is unavailable, the button is hidden and the method
                // returns before the import check below.
                upgradeDiamondCost = GameDataHolder.guns[gunID + 1].upgradeSkipQuant;
                
                if (upgradeDiamondCost <= 0 || !gunBundleManager[selectedGunGroup].IsAvailable())
                {
                    HideDiamondButton();
                    return;
                }
                diamondCurrencyButton.script.ChangeState(true);
                diamondCurrencyButton.SetButtonText(upgradeDiamondCost.ToStringCurrency());
            }
            else if (!GameDataHolder.guns[gunID].IsMaximumUpgraded())
            {
                if (PlayerData.GetGunStatus(selectedGunGroup) == GunStatus.NotOwned)
                {
                    // Locked by world progress: the price is cached and its text is shown, but the
                    // button stays disabled.
                    if (GetGunStatus(selectedGunGroup) == GunStatusHelper.GunState.CompleteWorld)
                    {
                        
                        upgradeDiamondCost = GameDataHolder.guns[gunID].cost2Quant;
                        diamondCurrencyButton.script.ChangeState(false);
                    }
                    else
                    {
                        upgradeDiamondCost = GameDataHolder.guns[gunID].cost2Quant;
                        // A cost of zero or less hides the button and returns early, skipping the
                        // text update and the import check.
                        if (upgradeDiamondCost <= 0)
                        {
                            HideDiamondButton();
                            return;
                        }
                        diamondCurrencyButton.script.ChangeState(true);
                    }
                }
                else
                {
                    upgradeDiamondCost = GameDataHolder.guns[gunID + 1].cost2Quant;
                    if (upgradeDiamondCost <= 0)
                    {
                        HideDiamondButton();
                        return;
                    }
                    diamondCurrencyButton.script.ChangeState(true);
                }

                diamondCurrencyButton.SetButtonText(upgradeDiamondCost.ToStringCurrency());

                // An unavailable bundle disables the button but keeps its price text.
                if (!gunBundleManager[selectedGunGroup].IsAvailable())
                {
                    diamondCurrencyButton.script.ChangeState(false);
                }
            }
            else
            {
                diamondCurrencyButton.script.ChangeState(false);
                diamondCurrencyButton.script.grayscaleElements[0].enabled = false;
                diamondCurrencyButton.btnText.RefreshWithId("gun_fully");
                diamondCurrencyButton.btnText.display.transform.SetXLocal(0);
                diamondCurrencyButton.btnText.display.anchor = TextAnchor.MiddleCenter;
            }

            // Disables the button when the viewed group is the first entry in PlayerData's
            // imported guns.
            if (PlayerData.ImportedGunCount() > 0)
            {
                int gunGroup = PlayerData.GetImportedGun(0);
                if (gunGroup == selectedGunGroup)
                {
                    diamondCurrencyButton.script.ChangeState(false);                    
                }
            }
        }
    }

    void CheckGoldPrice()
    {
        // A negative cost hides the price and disables the button. Zero or more shows the
        // formatted cost, zero included, with the button enabled.
        if (upgradeGoldCost < 0)
        {
            goldCurrencyButton.script.ChangeState(false);
            goldCurrencyButton.ClearText();
        }
        else
        {
            goldCurrencyButton.script.ChangeState(true);
            goldCurrencyButton.SetButtonText(upgradeGoldCost.ToStringCurrency());
        }
    }
    
    public void UpdateButtons()
    {
        UpdateGoldButton();
        UpdateDiamondButton();
    }

    /// <summary>
    /// Hide gold button.
    /// </summary>
    private void HideGoldButton()
    {
        goldCurrencyButton.script.ChangeState(false);
        goldCurrencyButton.ClearText();
    }

    /// <summary>
    /// The left-aligned price style is set first because the special-group and fully-upgraded
    /// branches centre it, and the next gun would otherwise keep that centring.
    /// </summary>
    void UpdateGoldButton()
    {
        // Enable all gold related stuff first.
        goldCurrencyButton.btnText.display.transform.SetXLocal(-0.04f);
        goldCurrencyButton.btnText.display.anchor = TextAnchor.MiddleLeft;
        goldCurrencyButton.script.grayscaleElements[0].enabled = true;
        
        int gunOwnedID = PlayerData.GetOwnedGun(selectedGunGroup);
        int gunID = (selectedGunGroup * Constants.gunUpgradeCount) + (gunOwnedID == 0 ? 1 : gunOwnedID);
        // This is 1 when the gun is owned, so the import lock check reads the next level's entry
        // instead of the current one.
        int gunOwnDiff = ownedGunLvl > 0 ? 1 : 0;

        // The import icon is lit only when the purchase would start a timed import and the gun is
        // not already importing; otherwise it is dimmed grey.
        if (CheckImportLock(gunOwnDiff) == true && selectedGunStatus != GunStatus.Importing)
        {
            importIcon.SetColor(Color.white);
        }
        else
        {
            importIcon.SetColor(new Color(0.27f, 0.27f, 0.27f, 1.0f));
        }
        
        // Ignore gold for certain guns.
        if (selectedGunGroup == 10 || selectedGunGroup == 9 || selectedGunGroup == 12
            || selectedGunGroup == 13 || selectedGunGroup == 14)
        {
            goldCurrencyButton.btnText.display.transform.SetXLocal(0);
            goldCurrencyButton.btnText.display.anchor = TextAnchor.MiddleCenter;
            goldCurrencyButton.script.grayscaleElements[0].enabled = false;

            goldCurrencyButton.script.ChangeState(false);
            goldCurrencyButton.btnText.UpdateText("Coming soon");
            importIcon.SetColor(Color.white);
        }
        else
        {
            // Gold is not available for importing (whole process is expensive).
            if (PlayerData.GetGunStatus(selectedGunGroup) == GunStatus.Importing)
            {
                HideGoldButton();
            }
            else if (!GameDataHolder.guns[gunID].IsMaximumUpgraded())
            {
                if (PlayerData.GetGunStatus(selectedGunGroup) == GunStatus.NotOwned)
                {
                    // Same world-lock rule as the diamond button: the price is shown but the
                    // button is disabled.
                    if (GetGunStatus(selectedGunGroup) == GunStatusHelper.GunState.CompleteWorld)
                    {
                        upgradeGoldCost = GameDataHolder.guns[gunID].cost1Quant;
                        goldCurrencyButton.SetButtonText(upgradeGoldCost.ToStringCurrency());
                        goldCurrencyButton.script.ChangeState(false);
                    }
                    else
                    {
                        upgradeGoldCost = GameDataHolder.guns[gunID].cost1Quant;
                        CheckGoldPrice();
                    }
                }
                else
                {
                    // Owned guns are priced from the next level's entry; CheckGoldPrice then
                    // decides visibility.
                    upgradeGoldCost = GameDataHolder.guns[gunID + 1].cost1Quant;
                    CheckGoldPrice();
                }

                if (!gunBundleManager[selectedGunGroup].IsAvailable())
                {
                    goldCurrencyButton.script.ChangeState(false);
                }
            }
            else
            {
                goldCurrencyButton.script.ChangeState(false);
                goldCurrencyButton.script.grayscaleElements[0].enabled = false;
                goldCurrencyButton.btnText.RefreshWithId("gun_upgraded");
                goldCurrencyButton.btnText.display.transform.SetXLocal(0);
                goldCurrencyButton.btnText.display.anchor = TextAnchor.MiddleCenter;
            }
            
            // Same rule as the diamond button: the first imported group cannot be bought while it
            // is on screen.
            if (PlayerData.ImportedGunCount() > 0)
            {
                int gunGroup = PlayerData.GetImportedGun(0);
                if (gunGroup == selectedGunGroup)
                {
                    goldCurrencyButton.script.ChangeState(false);
                }
            }
        }
    }

    /// <summary>
    /// Redraws the whole panel from the fields GetGunInfo sets. It reads those fields without
    /// refreshing them, so GetGunInfo has to run first after selectedGunGroup changes.
    /// </summary>
    public void UpdateGunInfo()
    {
        SwitchStats();
        SwitchArrow();
        UpdateUpgradePaginator();
        UpdateGunPaginator();
        UpdateGunState(GetGunStatus(selectedGunGroup));
        UpdateGoldButton();
        UpdateDiamondButton();
    }

    public void GetGunInfo()
    {
        // Level 0 means not owned and still maps selectedGunID to the group's first gun. For
        // example, group 2 at level 0 gives 2 * gunUpgradeCount + 1. Setting selectedGunStatus
        // also writes the status back to PlayerData.
        ownedGunLvl = PlayerData.GetOwnedGun(selectedGunGroup);
        selectedGunStatus = PlayerData.GetGunStatus(selectedGunGroup);
        selectedGunID = selectedGunGroup * Constants.gunUpgradeCount + (ownedGunLvl == 0 ? 1 : ownedGunLvl);

        switch (selectedGunStatus)
        {
            case GunStatus.NotOwned:
                btnActionTextMesh.RefreshWithId("button_buy");
                break;
            case GunStatus.Owned:
                if (ownedGunLvl == 15)
                {
                    btnActionTextMesh.Clear();
                }
                else
                {
                    btnActionTextMesh.RefreshWithId("button_upgrade");
                }
                break;
            case GunStatus.Importing:
                btnActionTextMesh.RefreshWithId("other_skip_time_lock");
                break;
        }

        // During the first-gun tutorial the hint appears only on group 1, the group
        // TutorialStartGunPart selects, and is hidden on every other group.
        if (!TutorialManager.StepIsDone(TutorialStep.BuyFirstGun))
        {
            if(selectedGunGroup == 1)
            {
                TutorialElementsHolder.Instance.TryShowCurrentElement();
            } else
            {
                TutorialElementsHolder.Instance.HideCurrentElement();
            }
        }
    }

    /// <summary>
    /// Events are sent before any check. While importing, the balance is compared with the next
    /// level's skip cost read from GameDataHolder; otherwise it is compared with the cached
    /// upgradeDiamondCost. For example, 50 diamonds against a cost of 60 leaves -10 and opens the
    /// popup with in-app purchase.
    /// </summary>
    public void TryUpgradeGunWithDiamond()
    {
        SwrveEventsController.SendEventOnce("tutorial.menu.step15_weapons_price_tap");
        SwrveEventsController.SendEvent("guns_buy.premium.buy");


        if (selectedGunStatus == GunStatus.Importing)
        {
            if (PlayerData.diamonds - GameDataHolder.guns[selectedGunID + 1].upgradeSkipQuant >= 0)
            {
                gunPopups.ShowImportPopup();
            }
            else
            {
                gunPopups.ShowImportPopupWithIAP();
            }
        }
        else
        {
            if (PlayerData.diamonds - upgradeDiamondCost >= 0)
            {
                gunPopups.ShowBuyPopup();
            }
            else
            {
                gunPopups.ShowBuyPopupWithIAP();
            }
        }
    }

    public void TryUpgradeGunWithGold()
    {
        // Nothing happens while importing, which matches the hidden gold button.
        if (selectedGunStatus == GunStatus.Importing)
        {
            return;
        }
        
        SwrveEventsController.SendEventOnce("tutorial.menu.step15_weapons_price_tap");
        SwrveEventsController.SendEvent("guns_buy.soft.buy");


        // Four popups are chosen by two checks: whether gold covers upgradeGoldCost, and whether
        // CheckImportLock says the purchase starts a timed import. gunOwnDiff is passed on to the
        // popup.
        var gunOwnDiff = ownedGunLvl > 0 ? 1 : 0;
        if (PlayerData.gold - upgradeGoldCost >= 0)
        {
            if (CheckImportLock(gunOwnDiff))
            {
                gunPopups.ShowGoldBuyWithLockPopup(gunOwnDiff);
            }
            else
            {
                gunPopups.ShowGoldBuyPopup(gunOwnDiff);
            }
        }
        else
        {
            if (CheckImportLock(gunOwnDiff))
            {
                gunPopups.ShowGoldBuyPopupWithIAPAndLock(gunOwnDiff);
            }
            else
            {
                gunPopups.ShowGoldBuyPopupWithIAP(gunOwnDiff);
            }
            
        }
    }

    private bool CheckImportLock(int gunOwnDiff)
    {
        // Returns true when the gun at PlayerData.selectedGunID + gunOwnDiff has a positive
        // upgradeTime. An index past the end of GameDataHolder.guns returns false, for example an
        // owned gun at the last entry.
        if (PlayerData.selectedGunID + gunOwnDiff >= GameDataHolder.guns.Count)
        {
            return false;
        }
        return (GameDataHolder.guns[PlayerData.selectedGunID + gunOwnDiff].upgradeTime > 0);
    }

    private void ImportGunPopup()
    {
        TryUpgradeGunWithGold();
    }

    /// <summary>
    /// Clears ShopController.PurchaseCompleted before opening the gold shop page, so any callback
    /// set earlier is not kept.
    /// </summary>
    public void GoToShop()
    {
        PopupHelper.FadeOut();
        ShopController.PurchaseCompleted = null;
        mainMenuController.OpenShopGoldPage();
    }

    /// <summary>
    /// Re-reads info and sets the camera entry's normalUpgradeAnim flag before the stats animation
    /// starts. It then plays the sound and refreshes the paginator, prices and equip state; arrows
    /// and the gun paginator are not redrawn here.
    /// </summary>
    public void RunStatsAnim(bool normalStatsAnim)
    {
        GetGunInfo();
        gunSelecionCameraController[selectedGunGroup].normalUpgradeAnim = normalStatsAnim;
        upgradeHelper.RunStatsAnim();
        PersistentSingleton<SoundManager>.Instance.PlayGunStatsUpgradeAnim();
        UpdateUpgradePaginator();
        UpdateGoldButton();
        UpdateDiamondButton();
        UpdateGunState(GetGunStatus(selectedGunGroup));
    }

    /// <summary>
    /// Upgrade gun one level.
    /// </summary>
    /// <param name="currency">Currency with which we want to higher gun level.</param>
    public void UpgradeGun(int currency)
    {
        if (!TutorialManager.StepIsDone(TutorialStep.BuyFirstGun))
        {
            SwrveEventsController.SendEventOnce("tutorial.menu.step16_weapons_popup_buy_tap");
            TutorialElementsHolder.Instance.HideCurrentElement();
        }

        // Launched with a 0.4 second delay on every purchase, not only inside the tutorial branch
        // above.
        CoroutineManager.LaunchCoroutine(
            MenuTutorialController.DoStep(TutorialStep.BuyFirstGun, TutorialStep.GoToMapMenu, true), 0.4f);

        // Set before charging; the setter also writes Owned to PlayerData for this group.
        selectedGunStatus = GunStatus.Owned;

        // Currency 1 charges upgradeDiamondCost and 3 charges upgradeGoldCost; any other value
        // charges nothing.
        if (currency == 1)
        {
            ShopController.ChangeDiamondBalance(-upgradeDiamondCost, true, true);
        }
        else if (currency == 3)
        {
            ShopController.ChangeGoldBalance(-upgradeGoldCost, 2f, true, true);
        }

        bool firstTimeOwned = true;
        if (ownedGunLvl > 0)
        {
            firstTimeOwned = false;
        }

        SpecialOfferManager.BoughtGun(selectedGunGroup + 1);
        
        // A first purchase uses the group's current ID (its first entry), and an upgrade uses the
        // next level's entry. For example, owned level 4 reads level 5's upgradeTime.
        int gunID = selectedGunID + (firstTimeOwned ? 0 : 1);

        // With no upgrade time the level rises at once, and animationCounter is raised so the
        // waiting coroutines hold off. NormalUpgrade then runs through CoroutineManager.LaunchSafe
        // with PopupHelper.CheckAnimCnt.
        if (GameDataHolder.guns[gunID].upgradeTime <= 0)
        {
            Global.animationCounter++;
            ownedGunLvl++;
            PlayerData.SetOwnedGun(selectedGunGroup, ownedGunLvl);
            CoroutineManager.LaunchSafe(PopupHelper.CheckAnimCnt, NormalUpgrade);
        }
        else
        {
            // no time skip
            if (currency == 1 || GameDataHolder.guns[gunID].upgradeTime == 0)
            {
                // Paying with diamonds imports immediately through ImportGunWithPremium.
                ImportGunWithPremium();
            }
            else
            {
                // A gold purchase starts a timed import. The start time and duration are stored in
                // PlayerPrefs keyed by group, GunLockTimer starts, and the status switches to
                // Importing.
                PlayerPrefs.SetString("gunImportDatePrefs" + selectedGunGroup, System.DateTime.Now.ToString());
                PlayerPrefs.SetInt("gunImportTimePrefs" + selectedGunGroup, GameDataHolder.guns[gunID].upgradeTime);

                GunLockTimer.Run(selectedGunGroup);

                PlayerData.SetGunStatus(selectedGunGroup, GunStatus.Importing);
                selectedGunStatus = GunStatus.Importing;

                btnActionTextMesh.RefreshWithId("other_skip_time_lock");

                UpdateGoldButton();
                UpdateDiamondButton();
            }
        }

        // Re-reading comes before SelectGun, so the new level is what gets equipped. A timed
        // import leaves the level unchanged, so a first purchase still at level 0 is not equipped.
        GetGunInfo();
        SelectGun();

        if (firstTimeOwned)
        {
            // First time sendings 'install' attribute.
            SwrveUserAttributesManager.SendGunBought();
        }
    }

    void NormalUpgrade()
    {
        // Set first so that OnDisable does not hide the camera's guns mid-animation. The method
        // then refreshes, updates the equipped ID if this group is equipped, and starts the camera
        // animation and its skip button.
        GunUpgradeHelper.animationActive = true;
        RunStatsAnim(true);
        TryUpdateEquippedGun();
        RunNormalUpgradeAnim();
        upgradeHelper.EnableNormalSkipAnimBtn();
    }

    public void RunNormalUpgradeAnim() {
        gunSelecionCameraController.RunNormalUpgradeAnim();
    }

    public void ImportGunWithPremium()
    {
        CoroutineManager.LaunchSafe(PopupHelper.CheckAnimCnt, ImportGun);
    }

    void ImportGun()
    {
        // Raises animationCounter, as the normal upgrade path does, before handing the current
        // group to GunLockTimer.GunImported.
        Global.animationCounter++;
        GunLockTimer.GunImported(selectedGunGroup);
    }

    public void TryUpdateEquippedGun()
    {
        // The equipped ID follows the new level only when the upgraded group is the equipped one.
        // For example, equipped group 2 upgraded to level 5 becomes 2 * gunUpgradeCount + 5.
        if (selectedGunGroup == PlayerData.equippedGunGroup)
        {
            PlayerData.equippedGunID = selectedGunGroup * Constants.gunUpgradeCount + ownedGunLvl;

            PlayerPrefsController.prefsContainer.lastEquippedGunID = PlayerData.equippedGunID;
        }
    }

    public void NextGun()
    {
        // Stops at group 13. The lock timer text is cleared before switching, and grayscale is
        // adjusted step by step instead of through SetPaginationButton.
        if (selectedGunGroup < 13)
        {
            selectedGunGroup++;

            lockTimerTextMesh.Clear();

            if (selectedGunGroup == 13 && nextBtn.isGray == false)
            {
                nextBtn.isGray = true;
                nextBtn.SetGrayscale(true);
            }

            if (prevBtn.isGray)
            {
                prevBtn.SetGrayscale(false);
            }

            // Passes the group being left so the paginator moves its selection from it.
            SwitchGun(selectedGunGroup - 1);
            CoroutineManager.LaunchCoroutine(gunStatsAnimationHelper.PlayAnimationDelayedWithDirection("SliderStatsRight", 0, false));
            PersistentSingleton<SoundManager>.Instance.PlaySwitchGun();
        }
    }

    public void PreviousGun()
    {
        if (selectedGunGroup > 0)
        {
            selectedGunGroup--;

            lockTimerTextMesh.Clear();

            if (selectedGunGroup == 0 && prevBtn.isGray == false)
            {
                prevBtn.isGray = true;
                prevBtn.SetGrayscale(true);
            }

            if (nextBtn.isGray)
            {
                nextBtn.SetGrayscale(false);
            }

            SwitchGun(selectedGunGroup + 1);
            // Same slider animation as NextGun, with the direction flag set to true.
            CoroutineManager.LaunchCoroutine(gunStatsAnimationHelper.PlayAnimationDelayedWithDirection("SliderStatsRight", 0, true));
            PersistentSingleton<SoundManager>.Instance.PlaySwitchGun();
        }
    }

    /// <summary>
    /// Switch guns.
    /// </summary>
    /// <param name="lastGunGroupID"> Gun that we were looking at before. </param>
    void SwitchGun(int lastGunGroupID)
    {
        // A lighter switch than ChangeGun: the camera moves with ChangeGun instead of SetGun, only
        // the two affected paginator entries change, and SwitchStats and SwitchArrow are not
        // called.
        GetGunInfo();
        UpdateUpgradePaginator();

        gunPaginatorHelper.SetGunName(StringManager.GetData("gunName_" + selectedGunGroup));

        gunSelecionCameraController.ChangeGun(selectedGunGroup * 4);

        gunPaginatorHelper.ChangeSelectedGun(lastGunGroupID, selectedGunGroup);

        gunBundleManager.CheckStatus(selectedGunGroup);

        UpdateGunState(GetGunStatus(selectedGunGroup));

        UpdateGoldButton();
        UpdateDiamondButton();

        // Once animations finish, re-checks whether the newly viewed group should play the import
        // scope animation.
        if (PlayerData.ImportedGunCount() > 0) {
            StartCoroutine(WaitUntilAnimEnd());
        }
    }
}
