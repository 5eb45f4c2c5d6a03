/*
 * Builds and shows the buy, upgrade and import popups for the selected gun, priced in gold or
 * diamonds, some with an in-app purchase offer, a rewarded video button or a live unlock
 * countdown. Each Show method fills a Hashtable of named popup arguments (button actions,
 * localized text, button states, offer sprite and price) and passes it to PopupHelper.CreatePopup
 * with a popup type. The in-app variants return before building anything when ShopController finds
 * no offer. Button lambdas send an analytics event, close the popup, and then either spend
 * currency through gunSelectionController or open a shop page through mainMenuController. The
 * offer variants first reset the static ShopController purchase events so that only this popup's
 * handlers react. The import variants attach GunLockTimer callbacks to the new popup's timer label
 * and detach them when the popup closes or the timer completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds no gun state of its own: costs, the selected gun group and the owned level are read from
/// gunSelectionController each time a popup is built or a button is pressed.
/// </summary>
public class GunPopups : MonoBehaviour
{
    /// <summary>
    /// Source of gold and diamond costs, selectedGunGroup and ownedGunLvl, and the target of the
    /// upgrade, import and post-purchase retry calls.
    /// </summary>
    public GunSelectionController gunSelectionController;
    /// <summary>
    /// Used only to open the gold or diamond shop page after a popup is closed.
    /// </summary>
    public MainMenuController mainMenuController;

    private static BasicPopupController.PopupButtonAction cbs;

    /// <summary>
    /// Subscribed to GunLockTimer.onComplete by both import popups, so the popup closes by itself
    /// when the countdown finishes. It unsubscribes itself before closing, so it runs at most once
    /// per subscription.
    /// </summary>
    private void CloseImportPopup()
    {
        // Assigning null drops every updateTimer subscriber, not only the popup's UpdateTimer, so
        // the label stops updating before the popup goes away.
        GunLockTimer.updateTimer = null;
        GunLockTimer.onComplete -= CloseImportPopup;
        PopupHelper.ClosePopup();
    }

    /// <summary>
    /// Registered through AdManager.SetOnVideoEnded by the two diamond popups that have a video
    /// button. The result always goes to AdManager first, even on failure. After a successful
    /// reward the diamond balance is compared with the current diamond cost. For example, with 55
    /// diamonds and a cost of 50, 55 - 50 = 5 is at least zero and the confirm popup opens. With 40
    /// diamonds, -10 opens nothing.
    /// </summary>
    private void VideoRewardAdded(bool success)
    {
        AdManager.HandleVideoReward(success);
        if (success == false) return;

        // An exact match, such as 50 - 50 = 0, counts as enough and shows the confirm popup.
        if (PlayerData.diamonds - gunSelectionController.GetDiamondCost() >= 0)
        {
            ShowBuyPopup();
        }
    }

    /// <summary>
    /// Shown when gold is short. gunOwnDiff is 0 for a first purchase and otherwise marks an
    /// upgrade. It picks the text keys and is added to PlayerData.selectedGunID for the analytics
    /// gunID. For example, selectedGunID 4 with gunOwnDiff 1 reports gunID "5".
    /// </summary>
    public void ShowGoldBuyPopupWithIAP(int gunOwnDiff)
    {
        bool buying = gunOwnDiff == 0;

        // Assigning null discards handlers left by earlier popups. Multicast delegates run in
        // subscription order, so TryUpgradeGunWithGold runs before the analytics handler added
        // below, and that handler reads the balance as it stands after the retry.
        ShopController.PurchaseCompleted = null;
        ShopController.PurchaseCompleted += gunSelectionController.TryUpgradeGunWithGold;
        // If no offer is found the method returns with no popup. PurchaseCompleted has already
        // been reset at that point and holds only TryUpgradeGunWithGold.
        ShopItemData item = ShopController.GetBestPurchase(3, gunSelectionController.GetGoldCost());
        if (item == null) return;
        // The offer icon is chosen from the offer's first purchased item ID and its order value.
        Sprite iapItemSprite = GlobalHelper.GetIAPSprite(item.shopItemPurchaseItemIDs[0], item.order);

        // The lambda captures item and gunOwnDiff, but reads cost and balance only when a purchase
        // completes, so the attributes describe the state at that moment.
        ShopController.PurchaseCompleted += delegate
        {
            Dictionary<string, string> eventAttributes = new Dictionary<string, string>();
            // missingAmount is cost minus balance: a cost of 1000 with 600 gold gives "400". It
            // turns negative once the balance exceeds the cost.
            eventAttributes.Add("missingAmount", ((gunSelectionController.GetGoldCost()) - VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Gold)).ToString());
            eventAttributes.Add("gunID", (PlayerData.selectedGunID + gunOwnDiff).ToString());
            // Both operands are cast to float so the division is not integer division. 600/1000
            // gives 0.6, and 0.6 × 100 gives "60", where integer division would give 0. A cost of
            // 0 gives Infinity or NaN rather than an exception.
            eventAttributes.Add("haveToRequiredRatio", ((((float)VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Gold)) / (float)gunSelectionController.GetGoldCost()) * 100).ToString());
            eventAttributes.Add("purchaseID", item.id.ToString());
            SwrveEventsController.SendEvent("guns_buy.soft.notenough_purchase_made", eventAttributes);
        };

        Hashtable args = new Hashtable();
        // The only button. It logs the go-to-shop event while the popup is still open, closes the
        // popup, and then opens the gold shop page.
        args.Add("BtnAction", new BasicPopupController.PopupButtonAction[] { new BasicPopupController.PopupButtonAction(() =>
        {
            Dictionary<string, string> eventAttributes = new Dictionary<string, string>();
            eventAttributes.Add("missingAmount", ((gunSelectionController.GetGoldCost()) - VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Gold)).ToString());
            eventAttributes.Add("gunID", (PlayerData.selectedGunID + gunOwnDiff).ToString());
            eventAttributes.Add("haveToRequiredRatio", ((((float)VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Gold)) / (float)gunSelectionController.GetGoldCost()) * 100).ToString());
            SwrveEventsController.SendEvent("guns_buy.soft.notenough_gotoshop", eventAttributes);
            PopupHelper.ClosePopup();
            mainMenuController.OpenShopGoldPage();
        })
        });
        // The first entry picks the key suffix "buy_x" or "upgrade_x" from buying and passes a
        // colour string and the localized gun-group name as arguments. The second entry builds a
        // cost line keyed by the price icon tag for gold's enum value.
        args.Add("PopupText", new StringData[] { StringManager.GetData("popup_you_dont_have_gold_to_" + ((buying) ? "buy_x" : "upgrade_x"), new string[] { "#FFDC18FF", StringManager.Get("gunName_" + gunSelectionController.selectedGunGroup) })
                                                ,StringManager.GetData("shop_item_cost_"+ TextIconManager.GetPriceIconTag(((int)CurrencyEnum.Gold).ToString()), gunSelectionController.GetGoldCost().ToStringCurrency()) });
        args.Add("ButtonText", new StringData[] { StringManager.GetData("button_go_to_shop") });
        // The sign text describes the first amount of the free-resource entry at index 1 of
        // GameDataHolder.shopFreeResourceItems.
        ShopItemData useCoins = GameDataHolder.shopFreeResourceItems[1];
        args.Add("SignText", new StringData[] { StringManager.GetData("shopDescriptionText_" + useCoins.shopItemDescrID, useCoins.shopItemPurchaseItemAmount[0].ToStringCurrency()) });
        args.Add("ButtonActive", new bool[] { true });
        args.Add("IapActive", true);
        args.Add("IapItemSprite", iapItemSprite);
        // The amount text uses only the first entry of the offer's shopItemPurchaseItemAmount.
        args.Add("IapAmountText", StringManager.GetData("shopDescriptionText_" + item.shopItemDescrID, item.shopItemPurchaseItemAmount[0].ToStringCurrency()));
        // The offer's own cost, formatted with two decimals, goes to ShopController.GetItemPrice
        // together with the IAP ID to produce the displayed price.
        args.Add("IapPriceText", StringManager.GetData("button_buy_for_x_usd", ShopController.GetItemPrice(item.iapID, item.shopItemCost.ToString("0.00"))));
        // The offer button only starts the purchase. Its result reaches this class only through
        // the PurchaseCompleted and PurchaseCancelledEvent handlers set above and below.
        args.Add("IapBtnAction", new BasicPopupController.PopupButtonAction(() =>
        {
            ShopController.Purchase(item.iapID);
        }));

        // Logs the cancelled event when the popup closes. The attributes are computed at close
        // time.
        PopupHelper.SetOnClose(() =>
        {
            Dictionary<string, string> eventAttributes = new Dictionary<string, string>();
            eventAttributes.Add("missingAmount", ((gunSelectionController.GetGoldCost()) - VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Gold)).ToString());
            eventAttributes.Add("gunID", (PlayerData.selectedGunID + gunOwnDiff).ToString());
            eventAttributes.Add("haveToRequiredRatio", ((((float)VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Gold)) / (float)gunSelectionController.GetGoldCost()) * 100).ToString());
            SwrveEventsController.SendEvent("guns_buy.soft.notenough_cancelled", eventAttributes);
        }, false);
        // Reset to null like PurchaseCompleted, so a cancellation fires only this popup's
        // analytics handler.
        ShopController.PurchaseCancelledEvent = null;
        ShopController.PurchaseCancelledEvent += delegate
        {
            Dictionary<string, string> eventAttributes = new Dictionary<string, string>();
            eventAttributes.Add("missingAmount", ((gunSelectionController.GetGoldCost()) - VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Gold)).ToString());
            eventAttributes.Add("gunID", (PlayerData.selectedGunID + gunOwnDiff).ToString());
            eventAttributes.Add("haveToRequiredRatio", ((((float)VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Gold)) / (float)gunSelectionController.GetGoldCost()) * 100).ToString());
            eventAttributes.Add("purchaseID", item.id.ToString());
            SwrveEventsController.SendEvent("guns_buy.soft.notenough_purchase_cancelled", eventAttributes);
        };
        PopupHelper.CreatePopup(PopupHelper.PopupType.GunGoldErrorPopupWithIAP, args);
    }

    /// <summary>
    /// Confirm popup for buying or upgrading with enough gold, with an extra line showing the
    /// target gun's upgrade time. It has no offer and sets no IapActive key.
    /// </summary>
    public void ShowGoldBuyWithLockPopup(int gunOwnDiff)
    {
        // The time comes from the target gun's entry: selectedGunID 4 with gunOwnDiff 1 reads
        // GameDataHolder.guns[5].upgradeTime. The result is formatted by
        // GunLockUpdater.FormatSeconds in the third text line.
        int unlockTimeAmount = GameDataHolder.guns[PlayerData.selectedGunID + gunOwnDiff].upgradeTime;
        bool buying = gunOwnDiff == 0;

        Hashtable args = new Hashtable();
        args.Add("BtnAction", new BasicPopupController.PopupButtonAction[] { new BasicPopupController.PopupButtonAction(() =>
        {
            Dictionary<string, string> eventAttributes = new Dictionary<string, string>();
            // moreThanEnoughAmount is balance minus cost: 1500 gold against a cost of 1000 gives
            // "500".
            eventAttributes.Add("moreThanEnoughAmount", ((VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Gold)) - gunSelectionController.GetGoldCost()).ToString());
            eventAttributes.Add("gunID", (PlayerData.selectedGunID + gunOwnDiff).ToString());
            eventAttributes.Add("haveToRequiredRatio", ((((float)VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Gold)) / (float)gunSelectionController.GetGoldCost()) * 100).ToString());
            SwrveEventsController.SendEvent("guns_buy.soft.bought", eventAttributes);
            PopupHelper.ClosePopup();
            // The event is sent and the popup closed before the upgrade, so the attributes reflect
            // the balance before spending.
            gunSelectionController.UpgradeGun((int)CurrencyEnum.Gold);
        })
        });

        args.Add("PopupText", new StringData[] { StringManager.GetData("popup_do_you_want_" + ((buying) ? "buy_x" : "upgrade_x"), new string[] { "#FFDC18FF", StringManager.Get("gunName_" + gunSelectionController.selectedGunGroup) })
                                                ,StringManager.GetData("shop_item_cost_"+ TextIconManager.GetPriceIconTag(((int)CurrencyEnum.Gold).ToString()), gunSelectionController.GetGoldCost().ToStringCurrency())
                                                ,StringManager.GetData("gun_import_with_timer", new string [] {Constants.greenTextColorHash, GunLockUpdater.FormatSeconds(unlockTimeAmount)}  ) });

        // The button label follows the same buy/upgrade split as the text key.
        args.Add("ButtonText", new StringData[] { (buying) ? StringManager.GetData("button_buy") : StringManager.GetData("button_upgrade") });
        args.Add("ButtonActive", new bool[] { true });
        PopupHelper.CreatePopup(PopupHelper.PopupType.GunImportPopup, args);
    }

    /// <summary>
    /// Same confirm flow as the lock variant but without the time line. IapActive is set to false
    /// explicitly.
    /// </summary>
    public void ShowGoldBuyPopup(int gunOwnDiff)
    {
        bool buying = gunOwnDiff == 0;

        Hashtable args = new Hashtable();
        args.Add("BtnAction", new BasicPopupController.PopupButtonAction[] { new BasicPopupController.PopupButtonAction(() =>
        {
            Dictionary<string, string> eventAttributes = new Dictionary<string, string>();
            eventAttributes.Add("moreThanEnoughAmount", ((VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Gold)) - gunSelectionController.GetGoldCost()).ToString());
            eventAttributes.Add("gunID", (PlayerData.selectedGunID + gunOwnDiff).ToString());
            eventAttributes.Add("haveToRequiredRatio", ((((float)VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Gold)) / (float)gunSelectionController.GetGoldCost()) * 100).ToString());
            SwrveEventsController.SendEvent("guns_buy.soft.bought", eventAttributes);
            PopupHelper.ClosePopup();
            gunSelectionController.UpgradeGun((int)CurrencyEnum.Gold);
        })
        });

        args.Add("PopupText", new StringData[] { StringManager.GetData("popup_do_you_want_" + ((buying) ? "buy_x" : "upgrade_x"), new string[] { "#FFDC18FF", StringManager.Get("gunName_" + gunSelectionController.selectedGunGroup) })
                                                ,StringManager.GetData("shop_item_cost_"+ TextIconManager.GetPriceIconTag(((int)CurrencyEnum.Gold).ToString()), gunSelectionController.GetGoldCost().ToStringCurrency()) });

        args.Add("ButtonText", new StringData[] { (buying) ? StringManager.GetData("button_buy") : StringManager.GetData("button_upgrade") });
        args.Add("ButtonActive", new bool[] { true });
        args.Add("IapActive", false);
        PopupHelper.CreatePopup(PopupHelper.PopupType.GunGoldPopup, args);
    }

    /// <summary>
    /// Combines the gold shortfall offer with the target gun's upgrade time line. Its handler setup
    /// matches ShowGoldBuyPopupWithIAP.
    /// </summary>
    public void ShowGoldBuyPopupWithIAPAndLock(int gunOwnDiff)
    {
        bool buying = gunOwnDiff == 0;

        ShopController.PurchaseCompleted = null;
        ShopController.PurchaseCompleted += gunSelectionController.TryUpgradeGunWithGold;
        // Returning here skips the upgrade-time lookup below, so nothing else happens when no
        // offer exists.
        ShopItemData item = ShopController.GetBestPurchase(3, gunSelectionController.GetGoldCost());
        if (item == null) return;
        Sprite iapItemSprite = GlobalHelper.GetIAPSprite(item.shopItemPurchaseItemIDs[0], item.order);

        ShopController.PurchaseCompleted += delegate
        {
            Dictionary<string, string> eventAttributes = new Dictionary<string, string>();
            eventAttributes.Add("missingAmount", ((gunSelectionController.GetGoldCost()) - VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Gold)).ToString());
            eventAttributes.Add("gunID", (PlayerData.selectedGunID + gunOwnDiff).ToString());
            eventAttributes.Add("haveToRequiredRatio", ((((float)VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Gold)) / (float)gunSelectionController.GetGoldCost()) * 100).ToString());
            eventAttributes.Add("purchaseID", item.id.ToString());
            SwrveEventsController.SendEvent("guns_buy.soft.notenough_purchase_made", eventAttributes);
        };

        // The gun entry is read after the offer check, so an out-of-range index only matters when
        // a popup is actually built.
        int unlockTimeAmount = GameDataHolder.guns[PlayerData.selectedGunID + gunOwnDiff].upgradeTime;

        Hashtable args = new Hashtable();
        args.Add("BtnAction", new BasicPopupController.PopupButtonAction[] { new BasicPopupController.PopupButtonAction(() =>
        {
            Dictionary<string, string> eventAttributes = new Dictionary<string, string>();
            eventAttributes.Add("missingAmount", ((gunSelectionController.GetGoldCost()) - VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Gold)).ToString());
            eventAttributes.Add("gunID", (PlayerData.selectedGunID + gunOwnDiff).ToString());
            eventAttributes.Add("haveToRequiredRatio", ((((float)VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Gold)) / (float)gunSelectionController.GetGoldCost()) * 100).ToString());
            SwrveEventsController.SendEvent("guns_buy.soft.notenough_gotoshop", eventAttributes);
            PopupHelper.ClosePopup();
            mainMenuController.OpenShopGoldPage();
        })
        });
        // Three text entries: the shortfall message, the gold cost line and the formatted upgrade
        // time of the target gun.
        args.Add("PopupText", new StringData[] { StringManager.GetData("popup_you_dont_have_gold_to_" + ((buying) ? "buy_x" : "upgrade_x"), new string[] { "#FFDC18FF", StringManager.Get("gunName_" + gunSelectionController.selectedGunGroup) })
                                                ,StringManager.GetData("shop_item_cost_"+ TextIconManager.GetPriceIconTag(((int)CurrencyEnum.Gold).ToString()), gunSelectionController.GetGoldCost().ToStringCurrency())
                                                ,StringManager.GetData("gun_import_with_timer", new string [] {Constants.greenTextColorHash, GunLockUpdater.FormatSeconds(unlockTimeAmount)}  ) });
        args.Add("ButtonText", new StringData[] { StringManager.GetData("button_go_to_shop") });
        args.Add("ButtonActive", new bool[] { true });
        args.Add("IapActive", true);
        args.Add("IapItemSprite", iapItemSprite);
        args.Add("IapAmountText", StringManager.GetData("shopDescriptionText_" + item.shopItemDescrID, item.shopItemPurchaseItemAmount[0].ToStringCurrency()));
        args.Add("IapPriceText", StringManager.GetData("button_buy_for_x_usd", ShopController.GetItemPrice(item.iapID, item.shopItemCost.ToString("0.00"))));
        args.Add("IapBtnAction", new BasicPopupController.PopupButtonAction(() =>
        {
            ShopController.Purchase(item.iapID);
        }));
        // Attributes are computed when the popup closes, so they reflect any purchase made while
        // it was open.
        PopupHelper.SetOnClose(() =>
        {
            Dictionary<string, string> eventAttributes = new Dictionary<string, string>();
            eventAttributes.Add("missingAmount", ((gunSelectionController.GetGoldCost()) - VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Gold)).ToString());
            eventAttributes.Add("gunID", (PlayerData.selectedGunID + gunOwnDiff).ToString());
            eventAttributes.Add("haveToRequiredRatio", ((((float)VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Gold)) / (float)gunSelectionController.GetGoldCost()) * 100).ToString());
            SwrveEventsController.SendEvent("guns_buy.premium.notenough_cancelled", eventAttributes);
        }, false);
        ShopController.PurchaseCancelledEvent = null;
        ShopController.PurchaseCancelledEvent += delegate
        {
            Dictionary<string, string> eventAttributes = new Dictionary<string, string>();
            eventAttributes.Add("missingAmount", ((gunSelectionController.GetGoldCost()) - VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Gold)).ToString());
            eventAttributes.Add("gunID", (PlayerData.selectedGunID + gunOwnDiff).ToString());
            eventAttributes.Add("haveToRequiredRatio", ((((float)VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Gold)) / (float)gunSelectionController.GetGoldCost()) * 100).ToString());
            eventAttributes.Add("purchaseID", item.id.ToString());
            SwrveEventsController.SendEvent("guns_buy.premium.notenough_purchase_cancelled", eventAttributes);
        };
        PopupHelper.CreatePopup(PopupHelper.PopupType.GunGoldErrorPopupWithIAPAndLock, args);
    }

    /// <summary>
    /// Diamond confirm popup. A positive ownedGunLvl means an upgrade (gunOwnDiff 1), and 0 means a
    /// first purchase. For example, ownedGunLvl 2 produces the key "popup_do_you_want_upgrade_x"
    /// and the upgrade button.
    /// </summary>
    public void ShowBuyPopup()
    {
        int gunOwnDiff = gunSelectionController.ownedGunLvl > 0 ? 1 : 0;
        bool buying = gunOwnDiff == 0;

        Hashtable args = new Hashtable();
        args.Add("BtnAction", new BasicPopupController.PopupButtonAction[] { new BasicPopupController.PopupButtonAction(() =>
        {
            Dictionary<string, string> eventAttributes = new Dictionary<string, string>();
            // Surplus in diamonds: 80 diamonds against a cost of 50 gives "30".
            eventAttributes.Add("moreThanEnoughAmount", ((VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Diamond)) - gunSelectionController.GetDiamondCost()).ToString());
            eventAttributes.Add("gunID", (PlayerData.selectedGunID + gunOwnDiff).ToString());
            eventAttributes.Add("haveToRequiredRatio", ((((float)VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Diamond)) / (float)gunSelectionController.GetDiamondCost()) * 100).ToString());
            SwrveEventsController.SendEvent("guns_buy.premium.bought", eventAttributes);
            PopupHelper.ClosePopup();
            // Called after the popup closes, with the diamond enum value as the currency argument.
            gunSelectionController.UpgradeGun((int)CurrencyEnum.Diamond);
        })
        });

        // The key is assembled as prefix + "buy" or "upgrade" + "_x", which yields the same keys
        // as the gold variants.
        args.Add("PopupText", new StringData[] { StringManager.GetData("popup_do_you_want_"+((buying)?"buy":"upgrade")+"_x", new string[] { "#FFDC18FF", StringManager.Get("gunName_" + gunSelectionController.selectedGunGroup) })
                                                ,StringManager.GetData("shop_item_cost_"+ TextIconManager.GetPriceIconTag(((int)CurrencyEnum.Diamond).ToString()), gunSelectionController.GetDiamondCost().ToStringCurrency())});

        args.Add("ButtonText", new StringData[] { (buying) ? StringManager.GetData("button_buy") : StringManager.GetData("button_upgrade") });
        args.Add("ButtonActive", new bool[] { true });
        args.Add("IapActive", false);
        PopupHelper.CreatePopup(PopupHelper.PopupType.GunPremiumPopup, args);
    }

    /// <summary>
    /// Diamond import popup with a live countdown. The third text line shows the upgrade time of
    /// the entry after gunSelectionController.selectedGunID, and the timer hooks attached after
    /// creation keep it updated.
    /// </summary>
    public void ShowImportPopup()
    {
        Hashtable args = new Hashtable();
        args.Add("BtnAction", new BasicPopupController.PopupButtonAction[] { new BasicPopupController.PopupButtonAction(() =>
        {
            // The diamond cost is deducted through ShopController before ImportGunWithPremium
            // runs. The popup is closed in between.
            ShopController.ChangeDiamondBalance(-gunSelectionController.GetDiamondCost(), true, true);
            PopupHelper.ClosePopup();
            gunSelectionController.ImportGunWithPremium();
            // Stops the coroutine stored in GunLockTimer.gunLockTimerList under the selected gun
            // group.
            CoroutineManager.Instance.StopC(GunLockTimer.gunLockTimerList[gunSelectionController.selectedGunGroup]);
        })
        });
        // This time line indexes guns with gunSelectionController.selectedGunID + 1, not
        // PlayerData.selectedGunID + gunOwnDiff as in the gold variants.
        args.Add("PopupText", new StringData[] { StringManager.GetData("popup_do_you_want_import_x", new string[] { "#FFDC18FF", StringManager.Get("gunName_" + gunSelectionController.selectedGunGroup) })
                                                ,StringManager.GetData("shop_item_cost_"+ TextIconManager.GetPriceIconTag(((int)CurrencyEnum.Diamond).ToString()), gunSelectionController.GetDiamondCost().ToStringCurrency())
                                                ,StringManager.GetData("gun_import_with_timer", new string [] {Constants.greenTextColorHash, GunLockUpdater.FormatSeconds(GameDataHolder.guns[gunSelectionController.selectedGunID + 1].upgradeTime)}  ) });
        args.Add("ButtonText", new StringData[] { StringManager.GetData("button_import") });
        args.Add("ButtonActive", new bool[] { true });
        args.Add("PopupIcon", new Sprite[] { PersistentSingleton<SpriteManager>.Instance.GetGoldSprite() });
        PopupHelper.CreatePopup(PopupHelper.PopupType.GunImportPopup, args);

        // activeAnimationHelper refers to the popup just created, so this lookup must come after
        // CreatePopup. The timer text is the third PopupText entry, and labels[2] becomes the
        // label that UpdateTimer writes to.
        PopupGenericController popupGenericController = PersistentSingleton<PopupHelper>.Instance.activeAnimationHelper.GetComponent<PopupGenericController>();
        popupGenericController.timerLabel = popupGenericController.labels[2];
        // updateTimer is added to rather than reset, while onComplete is cleared first so that
        // only CloseImportPopup runs when the countdown completes.
        GunLockTimer.updateTimer += popupGenericController.UpdateTimer;
        GunLockTimer.onComplete = null;
        GunLockTimer.onComplete += CloseImportPopup;
        // Registered after CreatePopup, which runs and clears the close handlers of a popup that
        // it replaces.
        PopupHelper.SetOnClose(() =>
        {
            // Removing a delegate that is not subscribed does nothing in C#, so this is harmless
            // after CloseImportPopup has already detached itself.
            GunLockTimer.updateTimer -= popupGenericController.UpdateTimer;
            GunLockTimer.onComplete -= CloseImportPopup;
        }, false);
    }

    /// <summary>
    /// Shown when diamonds are short for an import. It offers a rewarded video, the diamond shop
    /// page and an in-app offer. A completed purchase triggers TryUpgradeGunWithDiamond, and a
    /// successful video triggers VideoRewardAdded.
    /// </summary>
    public void ShowImportPopupWithIAP()
    {
        ShopController.PurchaseCompleted = null;
        ShopController.PurchaseCompleted += gunSelectionController.TryUpgradeGunWithDiamond;
        // Looks up an offer for the diamond cost. With no offer the method returns before the
        // video callback or timer hooks are set, leaving only the reset PurchaseCompleted.
        ShopItemData item = ShopController.GetBestPurchase(1, gunSelectionController.GetDiamondCost());
        if (item == null) return;
        Sprite iapItemSprite = GlobalHelper.GetIAPSprite(item.shopItemPurchaseItemIDs[0], item.order);

        bool rewardedVideoReady = false;
        // The video button is enabled only when an ad is ready and the device is connected. The
        // check happens once, when the popup is built.
        if (AdManager.IsRewardedVideoReady() && Device.IsConnected())
        {
            rewardedVideoReady = true;
        }
        ShopItemData useCoins = GameDataHolder.shopFreeResourceItems[1];
        // The reward item and amount come from the same free-resource entry shown in the sign
        // text. The callback is registered whether or not the video button is pressed.
        AdManager.SetOnVideoEnded(VideoRewardAdded, useCoins.shopItemPurchaseItemIDs[0], useCoins.shopItemPurchaseItemAmount[0]);

        Hashtable args = new Hashtable();
        // Two buttons, matched by index with ButtonText, ButtonType and ButtonActive: index 0
        // plays the video through InstantVideo, and index 1 closes the popup and opens the diamond
        // shop.
        args.Add("BtnAction", new BasicPopupController.PopupButtonAction[] { new BasicPopupController.PopupButtonAction(InstantVideo.Instance.PlayVideo), new BasicPopupController.PopupButtonAction(() =>
        {
            PopupHelper.ClosePopup();
            mainMenuController.OpenShopDiamondPage();
        })
        });

        args.Add("PopupText", new StringData[] { StringManager.GetData("popup_you_dont_have_diamonds_to_import_x", new string[] { "#FFDC18FF", StringManager.Get("gunName_" + gunSelectionController.selectedGunGroup) })
                                                ,StringManager.GetData("shop_item_cost_"+ TextIconManager.GetPriceIconTag(((int)CurrencyEnum.Diamond).ToString()), gunSelectionController.GetDiamondCost().ToStringCurrency())
                                                ,StringManager.GetData("gun_import_with_timer", new string [] {Constants.greenTextColorHash, GunLockUpdater.FormatSeconds(GameDataHolder.guns[gunSelectionController.selectedGunID + 1].upgradeTime)}  ) });
        args.Add("ButtonText", new StringData[] { StringManager.GetData("button_watch_video"), StringManager.GetData("button_go_to_shop") });
        args.Add("ButtonType", new Button.ButtonType[] { Button.ButtonType.Video, Button.ButtonType.Normal });
        args.Add("SignText", new StringData[] { StringManager.GetData("shopDescriptionText_" + useCoins.shopItemDescrID, useCoins.shopItemPurchaseItemAmount[0].ToStringCurrency()) });
        // The video button follows the readiness check, while the shop button is always enabled.
        args.Add("ButtonActive", new bool[] { rewardedVideoReady, true });
        args.Add("PopupIcon", new Sprite[] { PersistentSingleton<SpriteManager>.Instance.GetGoldSprite() });
        args.Add("IapActive", true);
        args.Add("IapItemSprite", iapItemSprite);
        args.Add("IapAmountText", StringManager.GetData("shopDescriptionText_" + item.shopItemDescrID, item.shopItemPurchaseItemAmount[0].ToStringCurrency()));
        args.Add("IapPriceText", StringManager.GetData("button_buy_for_x_usd", ShopController.GetItemPrice(item.iapID, item.shopItemCost.ToString("0.00"))));
        args.Add("IapBtnAction", new BasicPopupController.PopupButtonAction(() =>
        {
            ShopController.Purchase(item.iapID);
        }));
        PopupHelper.CreatePopup(PopupHelper.PopupType.GunImportErrorPopUpWithIAP, args);

        // Same timer hookup as ShowImportPopup. The timer label must again be the third label,
        // which holds the time line.
        PopupGenericController popupGenericController = PersistentSingleton<PopupHelper>.Instance.activeAnimationHelper.GetComponent<PopupGenericController>();
        popupGenericController.timerLabel = popupGenericController.labels[2];
        GunLockTimer.updateTimer += popupGenericController.UpdateTimer;
        GunLockTimer.onComplete = null;
        GunLockTimer.onComplete += CloseImportPopup;
        // Registered after CreatePopup, which runs and clears the close handlers of a popup that
        // it replaces.
        PopupHelper.SetOnClose(() =>
        {
            GunLockTimer.updateTimer -= popupGenericController.UpdateTimer;
            GunLockTimer.onComplete -= CloseImportPopup;
        }, false);
    }

    /// <summary>
    /// Diamond shortfall popup for buying or upgrading, with a video button, a shop button and an
    /// in-app offer. gunOwnDiff is derived from ownedGunLvl exactly as in ShowBuyPopup.
    /// </summary>
    public void ShowBuyPopupWithIAP()
    {
        int gunOwnDiff = gunSelectionController.ownedGunLvl > 0 ? 1 : 0;
        bool buying = gunOwnDiff == 0;

        ShopController.PurchaseCompleted = null;
        // Unlike the import variant, this one also adds an analytics handler after the retry
        // method, so that handler runs second.
        ShopController.PurchaseCompleted += gunSelectionController.TryUpgradeGunWithDiamond;
        ShopItemData item = ShopController.GetBestPurchase(1, gunSelectionController.GetDiamondCost());
        if (item == null) return;
        Sprite iapItemSprite = GlobalHelper.GetIAPSprite(item.shopItemPurchaseItemIDs[0], item.order);

        ShopController.PurchaseCompleted += delegate
        {
            Dictionary<string, string> eventAttributes = new Dictionary<string, string>();
            eventAttributes.Add("missingAmount", ((gunSelectionController.GetDiamondCost()) - VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Diamond)).ToString());
            eventAttributes.Add("gunID", (PlayerData.selectedGunID + gunOwnDiff).ToString());
            eventAttributes.Add("haveToRequiredRatio", ((((float)VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Diamond)) / (float)gunSelectionController.GetDiamondCost()) * 100).ToString());
            eventAttributes.Add("purchaseID", item.id.ToString());
            SwrveEventsController.SendEvent("guns_buy.premium.notenough_purchase_made", eventAttributes);
        };

        bool rewardedVideoReady = false;
        if (AdManager.IsRewardedVideoReady() && Device.IsConnected())
        {
            rewardedVideoReady = true;
        }
        ShopItemData useCoins = GameDataHolder.shopFreeResourceItems[1];
        // After a successful video, VideoRewardAdded opens ShowBuyPopup only if the new balance
        // covers the cost.
        AdManager.SetOnVideoEnded(VideoRewardAdded, useCoins.shopItemPurchaseItemIDs[0], useCoins.shopItemPurchaseItemAmount[0]);

        Hashtable args = new Hashtable();
        args.Add("BtnAction", new BasicPopupController.PopupButtonAction[] { new BasicPopupController.PopupButtonAction(() =>
        {
            // The video button leaves the popup open and only requests a delayed rewarded video
            // and logs the event. The reward path continues in VideoRewardAdded.
            AdManager.PlayRewardedVideoDelayed();
            SwrveEventsController.SendEvent("guns_buy.premium.notenough_video_seen");

        }), new BasicPopupController.PopupButtonAction(() =>
        {
            Dictionary<string, string> eventAttributes = new Dictionary<string, string>();
            eventAttributes.Add("missingAmount", ((gunSelectionController.GetDiamondCost()) - VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Diamond)).ToString());
            eventAttributes.Add("gunID", (PlayerData.selectedGunID + gunOwnDiff).ToString());
            eventAttributes.Add("haveToRequiredRatio", ((((float)VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Diamond)) / (float)gunSelectionController.GetDiamondCost()) * 100).ToString());
            SwrveEventsController.SendEvent("guns_buy.premium.notenough_gotoshop", eventAttributes);
            PopupHelper.ClosePopup();
            mainMenuController.OpenShopDiamondPage();
        })
        });

        // The key is built from buying in the same prefix + "buy"/"upgrade" + "_x" pattern as
        // ShowBuyPopup.
        args.Add("PopupText", new StringData[] { StringManager.GetData("popup_you_dont_have_diamonds_to_"+((buying)?"buy":"upgrade")+"_x", new string[] { "#FFDC18FF", StringManager.Get("gunName_" + gunSelectionController.selectedGunGroup) })
                                                ,StringManager.GetData("shop_item_cost_"+ TextIconManager.GetPriceIconTag(((int)CurrencyEnum.Diamond).ToString()), gunSelectionController.GetDiamondCost().ToStringCurrency())});
        args.Add("ButtonText", new StringData[] { StringManager.GetData("button_watch_video"), StringManager.GetData("button_go_to_shop") });
        args.Add("ButtonType", new Button.ButtonType[] { Button.ButtonType.Video, Button.ButtonType.Normal });
        args.Add("SignText", new StringData[] { StringManager.GetData("shopDescriptionText_" + useCoins.shopItemDescrID, useCoins.shopItemPurchaseItemAmount[0].ToStringCurrency()) });
        args.Add("ButtonActive", new bool[] { rewardedVideoReady, true });
        args.Add("PopupIcon", new Sprite[] { PersistentSingleton<SpriteManager>.Instance.GetGoldSprite() });
        args.Add("IapActive", true);
        args.Add("IapItemSprite", iapItemSprite);
        args.Add("IapAmountText", StringManager.GetData("shopDescriptionText_" + item.shopItemDescrID, item.shopItemPurchaseItemAmount[0].ToStringCurrency()));
        args.Add("IapPriceText", StringManager.GetData("button_buy_for_x_usd", ShopController.GetItemPrice(item.iapID, item.shopItemCost.ToString("0.00"))));
        args.Add("IapBtnAction", new BasicPopupController.PopupButtonAction(() =>
        {
            ShopController.Purchase(item.iapID);
        }));
        PopupHelper.SetOnClose(() =>
        {
            Dictionary<string, string> eventAttributes = new Dictionary<string, string>();
            eventAttributes.Add("missingAmount", ((gunSelectionController.GetDiamondCost()) - VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Diamond)).ToString());
            eventAttributes.Add("gunID", (PlayerData.selectedGunID + gunOwnDiff).ToString());
            eventAttributes.Add("haveToRequiredRatio", ((((float)VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Diamond)) / (float)gunSelectionController.GetDiamondCost()) * 100).ToString());
            SwrveEventsController.SendEvent("guns_buy.soft.notenough_cancelled", eventAttributes);
        }, false);
        // Reset like PurchaseCompleted, so only this popup's cancellation handler remains
        // subscribed.
        ShopController.PurchaseCancelledEvent = null;
        ShopController.PurchaseCancelledEvent += delegate
        {
            Dictionary<string, string> eventAttributes = new Dictionary<string, string>();
            eventAttributes.Add("missingAmount", ((gunSelectionController.GetDiamondCost()) - VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Diamond)).ToString());
            eventAttributes.Add("gunID", (PlayerData.selectedGunID + gunOwnDiff).ToString());
            eventAttributes.Add("haveToRequiredRatio", ((((float)VirtualCurrencyController.VirtualCurrencyBalance(CurrencyEnum.Diamond)) / (float)gunSelectionController.GetDiamondCost()) * 100).ToString());
            eventAttributes.Add("purchaseID", item.id.ToString());
            SwrveEventsController.SendEvent("guns_buy.soft.notenough_cancelled", eventAttributes);
        };
        PopupHelper.CreatePopup(PopupHelper.PopupType.GunPremiumErrorPopUpWithIAP, args);
    }

    /// <summary>
    /// Returns a fixed string of five spaces.
    /// </summary>
    private string GetTab()
    {
        return "     ";
    }
}
