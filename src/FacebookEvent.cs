using System.Collections.Generic;
using UnityEngine;
using Prime31;
using Unibill;

public static class FacebookEvent
{
    const string _tag = "[FacebookEvent] ";

    private static string totalShopPrefs = "totalShopPrefs";

    static int shopEntry
    {
        get
        {
            return PlayerPrefs.GetInt(totalShopPrefs, 0);
        }
        set
        {
            PlayerPrefs.SetInt(totalShopPrefs, value);
        }
    }

    public static void ItemClickedEvent(string Purchase)
    {
        PurchasableItem item = Unibiller.GetPurchasableItemById(Purchase);
        if (item == null)
        {
            return;
        }

        Dictionary<string, object> eventParams = new Dictionary<string, object>();

        eventParams["bundle_id"] = item.LocalIds[getPlatform()];
        FacebookCombo.logEvent("shop_item_clicked", eventParams);
    }

    public static void totalShopEntries()
    {
        shopEntry += 1;

        Dictionary<string, object> eventParams = new Dictionary<string, object>();

        eventParams["total_shop_entries"] = shopEntry;
        FacebookCombo.logEvent("shop_entry", eventParams);
    }

    public static void onPurchased(Unibill.PurchaseEvent item)
    {
        Dictionary<string, object> eventParams = new Dictionary<string, object>();

        eventParams["_valueToSum"] = item.PurchasedItem.priceInLocalCurrency;
        eventParams["Currency"] = item.PurchasedItem.isoCurrencySymbol;
        eventParams["Bundle ID"] = item.PurchasedItem.LocalIds[getPlatform()];
        eventParams["Product Title"] = item.PurchasedItem.localizedTitle;
        eventParams["Description"] = item.PurchasedItem.description;
        eventParams["Transaction Identifier"] = item.TransactionId;

        FacebookCombo.logEvent("Purchases", eventParams);

        string dbgString = "_valueToSum " + item.PurchasedItem.priceInLocalCurrency + " " +
        "Currency " + item.PurchasedItem.isoCurrencySymbol + " " +
        "Bundle ID " + item.PurchasedItem.LocalIds[getPlatform()] + " " +
        "Product Title " + item.PurchasedItem.localizedTitle + " " +
        "Description " + item.PurchasedItem.description + " " +
        "Transaction Identifier: " + item.TransactionId;
    }

    public static void onFailed(Unibill.PurchaseFailedEvent item)
    {
        Dictionary<string, object> eventParams = new Dictionary<string, object>();

        eventParams["_valueToSum"] = item.PurchasedItem.priceInLocalCurrency;
        eventParams["Currency"] = item.PurchasedItem.isoCurrencySymbol;
        eventParams["Bundle ID"] = item.PurchasedItem.LocalIds[getPlatform()];
        eventParams["Product Title"] = item.PurchasedItem.localizedTitle;
        eventParams["Description"] = item.PurchasedItem.description;

        FacebookCombo.logEvent("Purchases Canceled", eventParams);

        string dbgString = "_valueToSum " + item.PurchasedItem.priceInLocalCurrency + " " +
        "Currency " + item.PurchasedItem.isoCurrencySymbol + " " +
        "Bundle ID " + item.PurchasedItem.LocalIds[getPlatform()] + " " +
        "Product Title " + item.PurchasedItem.localizedTitle + " " +
        "Description " + item.PurchasedItem.description;
    }

    public static void InitiatedCheckout(string id)
    {
        PurchasableItem item = Unibiller.GetPurchasableItemById(id);

        Dictionary<string, object> eventParams = new Dictionary<string, object>();

        eventParams["_valueToSum"] = item.priceInLocalCurrency;
        eventParams["Currency"] = item.isoCurrencySymbol;
        eventParams["Bundle ID"] = item.LocalIds[getPlatform()];
        eventParams["Product Title"] = item.localizedTitle;
        eventParams["Description"] = item.description;

        FacebookCombo.logEvent("InitiatedCheckout", eventParams);

        string dbgString = "_valueToSum " + item.priceInLocalCurrency + " " +
        "Currency " + item.isoCurrencySymbol + " " +
        "Bundle ID " + item.LocalIds[getPlatform()] + " " +
        "Product Title " + item.localizedTitle + " " +
        "Description " + item.description;
    }

    public static Unibill.Impl.BillingPlatform getPlatform()
    {
#if (MARKET_ANDROID)
		return Unibill.Impl.BillingPlatform.GooglePlay;
#elif (MARKET_AMAZON)
		return Unibill.Impl.BillingPlatform.AmazonAppStore;
#elif (MARKET_APPLE)
		return Unibill.Impl.BillingPlatform.AppleAppStore;
#else
		return Unibill.Impl.BillingPlatform.GooglePlay;
#endif

    }
}
