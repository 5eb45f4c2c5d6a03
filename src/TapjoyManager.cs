/*
 * Connects the game to the Tapjoy SDK through static event handlers. Init subscribes the handlers,
 * spawns an instance and calls Setup, which connects only on Android or iOS. On connect, the
 * Offerwall placement is created and its content requested; content is requested again after each
 * dismissal. Earned currency is credited as diamonds, and ShowOffers shows the offerwall only when
 * content is available.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using TapjoyUnity;

public class TapjoyManager : MonoBehaviour {

	public static TapjoyManager instance;

	static bool viewIsShowing = false;
	static bool contentIsReadyForPlacement = false;
    public static bool isConnected = false;
	
	static TJPlacement offerwallPlacement;

	static string ENABLE_LOGGING_IOS = "TJC_OPTION_ENABLE_LOGGING";
	static string ENABLE_LOGGING_ANDROID = "enable_logging";

    static string appID = "YOUR_TAPJOY_SDK_KEY";

    /// <summary>
    /// Each call adds the handlers again, so a second call would make every SDK event, earned
    /// currency included, reach them twice; OnDisable removes them.
    /// </summary>
    public static void Init() {
        Tapjoy.OnConnectSuccess += HandleConnectSuccess;
        Tapjoy.OnConnectFailure += HandleConnectFailure;

        TJPlacement.OnRequestSuccess += HandlePlacementRequestSuccess;
        TJPlacement.OnRequestFailure += HandlePlacementRequestFailure;
        TJPlacement.OnContentReady += HandlePlacementContentReady;
        TJPlacement.OnContentShow += HandlePlacementContentShow;
        TJPlacement.OnContentDismiss += HandlePlacementContentDismiss;

        TJPlacement.OnPurchaseRequest += HandleOnPurchaseRequest;
        TJPlacement.OnRewardRequest += HandleOnRewardRequest;

        Tapjoy.OnVideoStart += HandleVideoStart;
        Tapjoy.OnVideoError += HandleVideoError;
        Tapjoy.OnVideoComplete += HandleVideoComplete;

        Tapjoy.OnEarnedCurrency += HandleOnEarnedCurrency;

        //TJ - Call our Tapjoy Currency Delegate Methods
        Tapjoy.OnAwardCurrencyResponse += Tapjoy_OnAwardCurrencyResponse;
        Tapjoy.OnAwardCurrencyResponseFailure += Tapjoy_OnAwardCurrencyResponseFailure;
        Tapjoy.OnGetCurrencyBalanceResponse += Tapjoy_OnGetCurrencyBalanceResponse;
        Tapjoy.OnGetCurrencyBalanceResponseFailure += Tapjoy_OnGetCurrencyBalanceResponseFailure;

        TapjoyManager manager = GlobalHelper.SpawnScriptInstance<TapjoyManager>(PersistentAnchor.Get());
        instance = manager;
        instance.Setup();
    }

	/// <summary>
	/// Only this handler sets contentIsReadyForPlacement, and the dismiss handler clears it.
	/// </summary>
	static void HandlePlacementRequestSuccess (TJPlacement placement)
	{
		if (placement.IsContentAvailable()) {
			contentIsReadyForPlacement = true;
		}
	}

    /// <summary>
    /// The balance arrives later through Tapjoy_OnGetCurrencyBalanceResponse, not as a return
    /// value.
    /// </summary>
    internal static void CheckBalance()
    {
        // get the virtual currency balance
        Tapjoy.GetCurrencyBalance();
    }

	static void HandlePlacementRequestFailure (TJPlacement placement, string error) {
	}
	
	static void HandlePlacementContentReady (TJPlacement placement) {
		if (placement.IsContentAvailable()) {
		}
    }
    
	static void HandlePlacementContentShow (TJPlacement placement) {
		
	}
	
	/// <summary>
	/// Requesting new content right after a dismissal keeps the offerwall ready for the next
	/// ShowOffers.
	/// </summary>
	static void HandlePlacementContentDismiss (TJPlacement placement) {
        contentIsReadyForPlacement = false;

        offerwallPlacement.RequestContent();
    }

   
	/// <summary>
	/// Completed acknowledges the request to the SDK; nothing is purchased or granted here.
	/// </summary>
	static void HandleOnPurchaseRequest (TJPlacement placement, TJActionRequest request, string productId) {
        request.Completed();
	}

	/// <summary>
	/// As with purchases, the request is only acknowledged and the item and quantity are not used.
	/// </summary>
	static void HandleOnRewardRequest (TJPlacement placement, TJActionRequest request, string itemId, int quantity) {
        request.Completed();
	}

	static void HandleVideoStart () {
	}
	
	static void HandleVideoError (string status) {
	}
	
	static void HandleVideoComplete () {
    }
    
    static void Tapjoy_OnGetCurrencyBalanceResponseFailure (string errorMessage) {
	}

	static void Tapjoy_OnGetCurrencyBalanceResponse (string currencyName, int balance) {
	}
	
	static void Tapjoy_OnAwardCurrencyResponseFailure (string errorMessage) {
	}
	
	static void Tapjoy_OnAwardCurrencyResponse (string currencyName, int balance) {
    }


    /// <summary>
    /// On Android the calling thread is attached to the JVM before any SDK calls. On other
    /// platforms Connect is never called, so offerwallPlacement stays null and ShowOffers returns
    /// without doing anything.
    /// </summary>
    private void Setup()
    {

		if (Application.platform == RuntimePlatform.Android) {
			AndroidJNI.AttachCurrentThread ();
        }

        if (!isConnected) {
			Dictionary<string, object> connectFlags = new Dictionary<string, object> ();
			if (Application.platform == RuntimePlatform.Android) {
				connectFlags.Add (ENABLE_LOGGING_ANDROID, false);
				Tapjoy.Connect (appID, connectFlags);
			} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
				connectFlags.Add (ENABLE_LOGGING_IOS, false);
				Tapjoy.Connect (appID, connectFlags);
			}
        }

    }

    /// <summary>
    /// Every amount is credited as diamonds, whatever currencyName is.
    /// </summary>
    static void HandleOnEarnedCurrency(string currencyName, int amount)
    {
        ShopController.ChangeDiamondBalance(amount, true, true);
    }

    /// <summary>
    /// isConnected is set after the first content request, and once it is true Setup no longer
    /// connects.
    /// </summary>
    public static void HandleConnectSuccess() {
		offerwallPlacement = TJPlacement.CreatePlacement("Offerwall");
		offerwallPlacement.RequestContent();

        isConnected = true;

    }
	public static void HandleConnectFailure() {
		
	}
	
	public static void HandleViewWillOpen(int viewType) {
	}

	/// <summary>
	/// Game audio is muted while a Tapjoy view is open and unmuted when it closes.
	/// </summary>
	public static void HandleViewDidOpen(int viewType) {
		viewIsShowing = true;
		Options.Mute = viewIsShowing;
	}
	
	public static void HandleViewWillClose(int viewType) {
	}
	
	public static void HandleViewDidClose(int viewType) {
		viewIsShowing = false;
		Options.Mute = viewIsShowing;
	}

	/// <summary>
	/// Removes every handler that Init added; because the handlers are static, disabling this
	/// component stops SDK events for the whole game.
	/// </summary>
	void OnDisable() {
        Tapjoy.OnConnectSuccess -= HandleConnectSuccess;
        Tapjoy.OnConnectFailure -= HandleConnectFailure;

        Tapjoy.OnEarnedCurrency -= HandleOnEarnedCurrency;

        //TJ - Unsubscribe for Tap Points (virtual currency) implementation delegated methods
        Tapjoy.OnAwardCurrencyResponse -= Tapjoy_OnAwardCurrencyResponse;
        Tapjoy.OnAwardCurrencyResponseFailure -= Tapjoy_OnAwardCurrencyResponseFailure;
        Tapjoy.OnGetCurrencyBalanceResponse -= Tapjoy_OnGetCurrencyBalanceResponse;
        Tapjoy.OnGetCurrencyBalanceResponseFailure -= Tapjoy_OnGetCurrencyBalanceResponseFailure;

        TJPlacement.OnRequestSuccess -= HandlePlacementRequestSuccess;
        TJPlacement.OnRequestFailure -= HandlePlacementRequestFailure;
        TJPlacement.OnContentReady -= HandlePlacementContentReady;
        TJPlacement.OnContentShow -= HandlePlacementContentShow;
        TJPlacement.OnContentDismiss -= HandlePlacementContentDismiss;

        TJPlacement.OnPurchaseRequest -= HandleOnPurchaseRequest;
        TJPlacement.OnRewardRequest -= HandleOnRewardRequest;

        Tapjoy.OnVideoStart -= HandleVideoStart;
        Tapjoy.OnVideoError -= HandleVideoError;
        Tapjoy.OnVideoComplete -= HandleVideoComplete;
    }

    public static void GetCurrencyBalance()
    {
        Tapjoy.GetCurrencyBalance();
    }

    /// <summary>
    /// Does nothing before a successful connect or while the placement has no content.
    /// </summary>
    public static void ShowOffers() {

        if (offerwallPlacement == null)
            return;

        if (offerwallPlacement.IsContentAvailable())
        {
            offerwallPlacement.ShowContent();
        }
    }


    private static bool CanAddWithAnim() {
        return Application.loadedLevelName=="MenuNEW";
    }

}
