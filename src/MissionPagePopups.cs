/*
 * Builds and shows the mission page's popups: a boost suggestion before a level loads, a
 * not-enough-energy offer with a share bar, and boss or mission gun-power warnings. Each popup is
 * described as a Hashtable of named fields and handed to PopupHelper.CreatePopup with a layout
 * number, so array fields such as BtnAction, ButtonText and ButtonActive must line up index by
 * index. The energy popup subscribes to EnergyManager and PlayerData events and relies on its
 * close callback to remove them. The gun popups hook GunLockTimer.onComplete and, when it fires,
 * re-check the recommended damage to either close or swap to the owned variant.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Every button action and reload goes through missionSelectionController, so it must be set before
/// any popup method is called.
/// </summary>
public class MissionPagePopups : MonoBehaviour
{
    #region Variables

    public MissionSelectionController missionSelectionController;
    /// <summary>
    /// Refreshed by UpdateEnergyText while the energy popup is open.
    /// </summary>
    public StringIconLabel energyTimeLabel;
    /// <summary>
    /// Passed to the energy check function; left null when the caller asks for no need label.
    /// </summary>
    public StringIconLabel energyNeededLabel;
    /// <summary>
    /// Stored in a field so EnergyPopupClose can remove the exact delegate instance that was added;
    /// a new lambda there would not match and would stay subscribed.
    /// </summary>
    private Action onEnergyChanged;
    #endregion

    #region Events

    #endregion

    #region Logic

    /// <summary>
    /// Returns an index into GameDataHolder.shopSpecialItems. Checks run in order, so the first
    /// match wins. For example, an organ mission in a challenge with item 1 count 3 and item 0
    /// count 0 skips the first check and the second, then returns 2.
    /// </summary>
    private int SelectBoost()
    {
        if (PlayerData.selectedMissionGameData.killType.IsOrgan()
            && !missionSelectionController.isChallenge
            && PlayerData.GetItem(0) <= 0)
        { //Show Key popup if not challenge and mission is organ
            return 0;
        }
        if (PlayerData.GetItem(1) <= 0)
        { //Show Freeze popup if has none
            return 1;
        }
        if (PlayerData.GetItem(0) <= 0)
        {
            return 2;
        }
        // The int overload of Random.Range excludes the upper bound, so this yields 0, 1 or 2.
        return UnityEngine.Random.Range(0, 3);
    }

    /// <summary>
    /// Set as ShopController.PurchaseCompleted by the energy popup, so a finished purchase grants
    /// unlimited energy and then dismisses the popup.
    /// </summary>
    private void AfterEnergyPurchase()
    {
        ShopItemEnergy.SetEnergyToUnlimited();
        PopupHelper.ClosePopup();
    }

    /// <summary>
    /// AdManager receives the result even on failure; the popup stays open on failure so the player
    /// can still use the shop button.
    /// </summary>
    private void VideoRewardAdded(bool success)
    {
        AdManager.HandleVideoReward(success);
        if (!success)
            return;
        PopupHelper.ClosePopup();
    }

    private string GetTab()
    {
        return "     ";
    }

    /// <summary>
    /// Supplies format arguments for a shop description string. Only id "1" has any: StunTime is
    /// read from the modificators at call time and turned into text. Every other id gets an empty
    /// array, so its string must contain no placeholders.
    /// </summary>
    public static string[] GetDescriptionParams(string id)
    {
        switch (id)
        {
            case "1": //SPECIAL POPUP 1, FREEZE
                string time = MIVEFEN.ProjectModificators.ModificatorsManager.Instance.GetInt("StunTime").ToString();
                return new string[1] { time };
        }
        return new string[0];
    }
    #endregion

    #region Popups

    /// <summary>
    /// Sits between picking a mission and starting it: closing the popup loads the level, while the
    /// button leads to the items page instead.
    /// </summary>
    public void ShowItemHelpPopup()
    {
        // SelectBoost only returns 0 to 2, so shopSpecialItems needs at least three entries.
        int itemSelectId = SelectBoost();
        ShopItemData item = GameDataHolder.shopSpecialItems[itemSelectId];

        PopupHelper.itemHelperPopupCnt = MIVEFEN.ProjectModificators.ModificatorsManager.Instance.GetInt("ItemHelperPopupCnt");
        Hashtable fields = new Hashtable();
        fields.Add("BtnAction", new BasicPopupController.PopupButtonAction[1] { new BasicPopupController.PopupButtonAction(missionSelectionController.GoToItemsPage) });
        // The same description id builds both the string key and its format arguments, so the two
        // stay in step.
        fields.Add("PopupText", new StringData[2] { StringManager.GetData("other_game_easier_boots"), StringManager.GetData("shopDescriptionText_" + item.shopItemDescrID, GetDescriptionParams(item.shopItemDescrID)) });
        fields.Add("ButtonText", new StringData[1] { StringManager.GetData("button_go_to_shop") });
        fields.Add("ButtonActive", new bool[1] { true });
        fields.Add("PopupIcon", new Sprite[1] { PersistentSingleton<SpriteManager>.Instance.GetUsableItem(item.GetFirstItemID()) });
        fields.Add("CloseAction", new System.Action(() =>
        {
            PopupHelper.ClosePopup();
            missionSelectionController.LoadLevel();
        }));
        PopupHelper.CreatePopup(3, fields, true, null);
    }

    /// <summary>
    /// Steps run in a fixed order: callbacks first, then the popup, then label references taken
    /// from the created popup, then event subscriptions, then the share bar.
    /// </summary>
    public void ShowNotEnoughEnergyPopup(StringData[] popupTexts, Func<StringIconLabel, bool> CheckEnergy, bool setNeedLabel = true, System.Action closeAction = null)
    {
        // Assigning null drops any earlier subscriber, so AfterEnergyPurchase is the only purchase
        // handler and does not stack when this popup is shown again.
        ShopController.PurchaseCompleted = null; //Clear any callbacks from purchase controller
        ShopController.PurchaseCompleted += AfterEnergyPurchase; //Set callback
        //Setup values
        ShopItemData shopItem = GameDataHolder.shopEnergyItems[1];
        Sprite iapSprite = GlobalHelper.GetIAPSprite(shopItem.shopItemPurchaseItemIDs[0], shopItem.order);
        // The video button is enabled only when a rewarded video is ready and the device is
        // connected.
        bool ifReward = AdManager.IsRewardedVideoReady() && (Device.IsConnected()) ? true : false;
        string videoRewardAmount = GameDataHolder.shopFreeResourceItems[3].shopItemPurchaseItemAmount[0].ToStringCurrency();
        string videoDesc = GameDataHolder.shopFreeResourceItems[3].shopItemDescrID;

        // Registered before the popup appears so a video started from its first button reports
        // back to VideoRewardAdded.
        AdManager.SetOnVideoEnded(VideoRewardAdded, GameDataHolder.shopFreeResourceItems[3].shopItemPurchaseItemIDs[0], GameDataHolder.shopFreeResourceItems[3].shopItemPurchaseItemAmount[0]); //Set callback
        //Show generic popup with 2 buttons
        Hashtable fields = new Hashtable();
        // Index 0 is the video button and index 1 the shop button; ButtonText, ButtonType and
        // ButtonActive follow the same order.
        fields.Add("BtnAction", new BasicPopupController.PopupButtonAction[2] { new BasicPopupController.PopupButtonAction(AdManager.PlayRewardedVideoDelayed), new BasicPopupController.PopupButtonAction(missionSelectionController.GoToEnergyShop) });
        fields.Add("PopupText", popupTexts); //2 text lines
        fields.Add("ButtonText", new StringData[2] { StringManager.GetData("button_watch_video"), StringManager.GetData("button_go_to_shop") });
        fields.Add("ButtonType", new Button.ButtonType[2] { Button.ButtonType.Video, Button.ButtonType.Normal }); //1 special button type
        fields.Add("SignText", new StringData[1] { StringManager.GetData("shopDescriptionText_" + videoDesc, new string[1] { videoRewardAmount }) });
        if (closeAction != null)
        {
            fields.Add("CloseAction", closeAction); //If there is popup generator, add closeAction to track with generic click
        }
        fields.Add("ButtonActive", new bool[2] { ifReward, true }); //Enable disable buttons
        fields.Add("IapActive", true);
        fields.Add("IapItemSprite", iapSprite);
        fields.Add("IapAmountText", StringManager.GetData("shopDescriptionText_" + shopItem.shopItemDescrID, new string[1] { shopItem.shopItemPurchaseItemAmount[0].ToStringCurrency() }));
        // The price comes from ShopController, with the stored cost formatted to two decimals
        // passed along (1.5 becomes "1.50").
        fields.Add("IapPriceText", StringManager.GetData("button_buy_for_x_usd", new string[1] { ShopController.GetItemPrice(shopItem.iapID, shopItem.shopItemCost.ToString("0.00")) }));
        fields.Add("IapBtnAction", new BasicPopupController.PopupButtonAction(() => { ShopController.Purchase(shopItem.iapID); }));

        // The close callback is set before the popup is created so closing it always unsubscribes
        // the handlers added below.
        PopupHelper.SetOnClose(EnergyPopupClose, false);
        PopupHelper.CreatePopup(9, fields, true, null);
        //Setup references
        PopupGenericController script = PersistentSingleton<PopupHelper>.Instance.activeAnimationHelper.gameObject.GetComponent<PopupGenericController>();
        energyTimeLabel = script.labels[1];
        if (setNeedLabel)
            energyNeededLabel = script.labels[2];
        else
            energyNeededLabel = null;

        // energyNeededLabel is read when the event fires, not when the lambda is made, so
        // CheckEnergy may receive null when setNeedLabel was false.
        onEnergyChanged = new Action(() =>
        {
            //If checkfunction from popup generator is true
            if (CheckEnergy(energyNeededLabel))
                PopupHelper.ClosePopup();    //Then close popup
        });
        EnergyManager.onTimeChange += UpdateEnergyText; //Subscribe info updater
        PlayerData.onEnergyChanged += onEnergyChanged;  //Subscribe action

        //Show social sharing progress bar
        fields.Clear();
        fields.Add("BtnAction", new BasicPopupController.PopupButtonAction[2] { new BasicPopupController.PopupButtonAction(PopupSocial.FacebookShareAddEnergy), new BasicPopupController.PopupButtonAction(PopupSocial.TwitterAddEnergy) });
        // Facebook is always enabled; Twitter only when PopupSocial reports it available.
        fields.Add("ButtonActive", new bool[2] { true, PopupSocial.twitterIsAvailable() });
        fields.Add("ButtonText", new StringData[2] { StringManager.GetData("other_fb"), StringManager.GetData("other_twitter") });
        fields.Add("SignText", new StringData[2] { StringManager.GetData("shopDescriptionText_" + videoDesc, new string[1] { videoRewardAmount }), StringManager.GetData("shopDescriptionText_" + videoDesc, new string[1] { videoRewardAmount }) });
        PopupHelper.CreatePopupSpecial(20, fields, null, "SlideInBottomBarPopup", "SlideOutBottomBarPopup");
    }

    /// <summary>
    /// Registered through PopupHelper.SetOnClose; removes both subscriptions so a closed popup no
    /// longer reacts to timer or energy changes.
    /// </summary>
    private void EnergyPopupClose()
    {
        EnergyManager.onTimeChange -= UpdateEnergyText; //Unsubscribe info updater
        PlayerData.onEnergyChanged -= onEnergyChanged;  //Unsubscribe action
    }

    /// <summary>
    /// Fills the refill message with the green colour tag and the remaining time formatted by
    /// GunLockUpdater.FormatTime.
    /// </summary>
    private void UpdateEnergyText(float timeLeft)
    {
        if (energyTimeLabel != null && energyTimeLabel.gameObject.activeInHierarchy)  //Make sure the label is still active
            energyTimeLabel.ReplaceIconTagInString(StringManager.Get("popup_wait_x_to_refill", new string[2] { Constants.greenTextColorHash, GunLockUpdater.FormatTime(timeLeft) }));
    }

    /// <summary>
    /// The three boss variants differ only in the last text line and the button label. Each has one
    /// button that opens gun selection.
    /// </summary>
    public void ShowGunOwnedBossPopup(int recommendedDamage)
    {
        //Show popup same as mission popup
        Hashtable fields = new Hashtable();
        fields.Add("BtnAction", new BasicPopupController.PopupButtonAction[1] { new BasicPopupController.PopupButtonAction(missionSelectionController.GoToGunSelectionPage) });
        // The four text entries are a header, a requirement label, the damage number and an
        // instruction line.
        fields.Add("PopupText", new StringData[4] { StringManager.GetData("popup_more_power_req"), StringManager.GetData("map_req_gun_power"), new StringData(recommendedDamage.ToString()), StringManager.GetData("popup_equip_another_gun") });
        fields.Add("ButtonText", new StringData[1] { StringManager.GetData("button_equip") });
        fields.Add("ButtonActive", new bool[1] { true });
        ShowBossPopup(fields);
    }

    public void ShowGunUpgradeBossPopup(int recommendedDamage)
    {
        //Show popup same as mission popup
        Hashtable fields = new Hashtable();
        fields.Add("BtnAction", new BasicPopupController.PopupButtonAction[1] { new BasicPopupController.PopupButtonAction(missionSelectionController.GoToGunSelectionPage) });
        fields.Add("PopupText", new StringData[4] { StringManager.GetData("popup_more_power_req"), StringManager.GetData("map_req_gun_power"), new StringData(recommendedDamage.ToString()), StringManager.GetData("popup_upgrade_gun") });
        fields.Add("ButtonText", new StringData[1] { StringManager.GetData("button_upgrade") });
        fields.Add("ButtonActive", new bool[1] { true });
        ShowBossPopup(fields);
    }

    public void ShowGunBuyBossPopup(int recommendedDamage)
    {
        //Show popup same as mission popup
        Hashtable fields = new Hashtable();
        fields.Add("BtnAction", new BasicPopupController.PopupButtonAction[1] { new BasicPopupController.PopupButtonAction(missionSelectionController.GoToGunSelectionPage) });
        fields.Add("PopupText", new StringData[4] { StringManager.GetData("popup_more_power_req"), StringManager.GetData("map_req_gun_power"), new StringData(recommendedDamage.ToString()), StringManager.GetData("popup_buy_new_gun") });
        fields.Add("ButtonText", new StringData[1] { StringManager.GetData("button_buy") });
        fields.Add("ButtonActive", new bool[1] { true });
        ShowBossPopup(fields);
    }

    /// <summary>
    /// Removing before adding keeps RecheckDamageBoss registered exactly once, even when it
    /// re-shows a popup from inside the timer callback.
    /// </summary>
    private void ShowBossPopup(Hashtable hash)
    {
        GunLockTimer.onComplete -= RecheckDamageBoss;
        GunLockTimer.onComplete += RecheckDamageBoss;
        PopupHelper.SetOnClose(UnsetEventBoss, false);
        hash.Add("PopupIcon", new Sprite[1] { PersistentSingleton<SpriteManager>.Instance.GetWaterDropBG() });
        //Move close button down
        Hashtable change = new Hashtable();
        // The change table moves the first button's position down for layout 8.
        change.Add("ButtonPos.0.Set", new Vector3(0, -0.395f, -0.01f));
        PopupHelper.CreatePopup(8, hash, true, change);
    }

    private void UnsetEventBoss()
    {
        GunLockTimer.onComplete -= RecheckDamageBoss;
    }

    /// <summary>
    /// Runs when the gun lock timer ends. Selected closes the popup, and Owned rebuilds it as the
    /// equip variant with the selected mission's damage. ErrorInContent, and any status not listed,
    /// leave it as it is.
    /// </summary>
    private void RecheckDamageBoss()
    {
        switch (missionSelectionController.GetRecommendedDamage().status)
        {
            case RecommendDamageStatus.Selected: //Close popup if recommend gun was selected
                PopupHelper.ClosePopup();
                break;
            case RecommendDamageStatus.Owned:    //Fall back to a previous popup version if recommend lock ran out
                ShowGunOwnedBossPopup(missionSelectionController.selectedMission.recommendedDamage);
                break;
            case RecommendDamageStatus.ErrorInContent: //If somehow recommendstatus is never true, then ignore to avoid errors
                break;
        }
    }

    /// <summary>
    /// The mission variants have two buttons: play anyway, or go to gun selection to equip, upgrade
    /// or buy.
    /// </summary>
    public void ShowGunOwnedMissionPopup(int recommendedDamage, bool isUnderwater)
    {
        Hashtable fields = new Hashtable();
        fields.Add("BtnAction", new BasicPopupController.PopupButtonAction[2] { new BasicPopupController.PopupButtonAction(missionSelectionController.PlayAnyway), new BasicPopupController.PopupButtonAction(missionSelectionController.GoToGunSelectionPage) });
        fields.Add("PopupText", new StringData[4] { StringManager.GetData("popup_warning_challenge"), StringManager.GetData("map_rec_gun_power"), new StringData(recommendedDamage.ToString()), StringManager.GetData("popup_equip_another_gun") });
        fields.Add("ButtonText", new StringData[2] { StringManager.GetData("button_play_anyway"), StringManager.GetData("button_equip") });
        fields.Add("ButtonActive", new bool[2] { true, true });
        ShowMissionPopup(fields, isUnderwater);
    }

    public void ShowGunUpgradeMissionPopup(int recommendedDamage, bool isUnderwater)
    {
        Hashtable fields = new Hashtable();
        fields.Add("BtnAction", new BasicPopupController.PopupButtonAction[2] { new BasicPopupController.PopupButtonAction(missionSelectionController.PlayAnyway), new BasicPopupController.PopupButtonAction(missionSelectionController.GoToGunSelectionPage) });
        fields.Add("PopupText", new StringData[4] { StringManager.GetData("popup_warning_challenge"), StringManager.GetData("map_rec_gun_power"), new StringData(recommendedDamage.ToString()), StringManager.GetData("popup_upgrade_gun") });
        fields.Add("ButtonText", new StringData[2] { StringManager.GetData("button_play_anyway"), StringManager.GetData("button_upgrade") });
        fields.Add("ButtonActive", new bool[2] { true, true });
        ShowMissionPopup(fields, isUnderwater);
    }

    public void ShowGunBuyMissionPopup(int recommendedDamage, bool isUnderwater)
    {
        Hashtable fields = new Hashtable();
        fields.Add("BtnAction", new BasicPopupController.PopupButtonAction[2] { new BasicPopupController.PopupButtonAction(missionSelectionController.PlayAnyway), new BasicPopupController.PopupButtonAction(missionSelectionController.GoToGunSelectionPage) });
        fields.Add("PopupText", new StringData[4] { StringManager.GetData("popup_warning_challenge"), StringManager.GetData("map_rec_gun_power"), new StringData(recommendedDamage.ToString()), StringManager.GetData("popup_buy_new_gun") });
        fields.Add("ButtonText", new StringData[2] { StringManager.GetData("button_play_anyway"), StringManager.GetData("button_buy") });
        fields.Add("ButtonActive", new bool[2] { true, true });
        ShowMissionPopup(fields, isUnderwater);
    }

    /// <summary>
    /// Underwater missions use layout 7 with three icons (the water drop followed by the background
    /// twice); others use layout 8 with the background alone. The timer hook uses the same
    /// remove-then-add pattern as the boss popup.
    /// </summary>
    private void ShowMissionPopup(Hashtable hash, bool isUnderwater)
    {
        GunLockTimer.onComplete -= RecheckDamageMission;
        GunLockTimer.onComplete += RecheckDamageMission;
        PopupHelper.SetOnClose(UnsetEventMission, false);
        Sprite bg = PersistentSingleton<SpriteManager>.Instance.GetWaterDropBG();
        if (isUnderwater)
        {
            hash.Add("PopupIcon", new Sprite[3] { PersistentSingleton<SpriteManager>.Instance.GetWaterDrop(), bg, bg });
            PopupHelper.CreatePopup(7, hash, true, null);
        }
        else
        {
            hash.Add("PopupIcon", new Sprite[1] { bg });
            PopupHelper.CreatePopup(8, hash, true, null);
        }
    }

    private void UnsetEventMission()
    {
        GunLockTimer.onComplete -= RecheckDamageMission;
    }

    private void RecheckDamageMission()
    {
        switch (missionSelectionController.GetRecommendedDamage().status)
        {
            case RecommendDamageStatus.Selected: //Close popup if recommend gun was selected
                PopupHelper.ClosePopup();
                break;
            case RecommendDamageStatus.Owned:    //Fall back to a previous popup version if recommend lock ran out
                // The underwater flag is recomputed by comparing the selected mission's level ID
                // to Constants.underwaterLevelID.
                ShowGunOwnedMissionPopup(missionSelectionController.selectedMission.recommendedDamage, missionSelectionController.selectedMission.levelID == Constants.underwaterLevelID);
                break;
            case RecommendDamageStatus.ErrorInContent: //If somehow recommendstatus is never true, then ignore to avoid loops
                break;
        }
    }
    #endregion
}
