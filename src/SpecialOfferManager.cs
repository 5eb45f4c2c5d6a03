/*
 * Runs a single timed special offer at a time: it decides which offer type to start, drives its
 * countdown and "last chance" grace period, shows its popup or shop card, handles purchase, and
 * persists all state in one PlayerPrefs string. The TryActivate and Activate methods set endDate,
 * currentOfferContentID and activationSession before assigning activeOffer, whose setter fires
 * onOfferChanged and saves; they then call Run. Run compares endDate with the clock and either
 * starts the TimerUpdateC coroutine, which reports remaining seconds through updateTimer, or moves
 * the offer to ExtendedActive or clears it. Popup builders read currentOfferContentID and
 * offerStatus, and purchases route back through OfferPurchased and ResetTimer. LoadPrefs must run
 * before LoadActiveOffer so that Run sees the restored endDate.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class SpecialOfferManager
{
	/// <summary>
	/// Kinds of offer; None means no offer is running and is the value every clearing path assigns.
	/// </summary>
	public enum SpecialOfferType
	{
		StarterPack,
		LimitedTimeOffer,
		DiamondDiscount,
		ExtraCash,
		None
	}

	/// <summary>
	/// Offer lifecycle: Active while endDate is ahead, ExtendedActive in the grace window after
	/// endDate (popups then use the "last chance" description), NotActive otherwise.
	/// </summary>
	public enum OfferStatus
	{
		NotActive,
		Active,
		ExtendedActive
	}

	/// <summary>
	/// Raised by the activeOffer setter only when the assigned value differs from the current one,
	/// with the new value.
	/// </summary>
	public static event Action<SpecialOfferType> onOfferChanged;

	private const string prefsKey = "SpecialOffer";

	/// <summary>
	/// Moment the current offer's countdown ends; Run measures both the countdown and the grace
	/// window from it.
	/// </summary>
	public static DateTime endDate = DateTime.Now;

	/// <summary>
	/// Key into GameDataHolder.specialOffers for the offer being shown or bought; the activation
	/// paths set it to 1 (starter pack), 2 to 5 (limited-time, chosen by CheckTLOGunConditions), 6
	/// (diamond discount) or 7 (extra cash).
	/// </summary>
	public static int currentOfferContentID = -1;

	/// <summary>
	/// Listener for the remaining time in seconds; Run and TimerUpdateC pass a positive count,
	/// ResetTimer passes -1.
	/// </summary>
	public static Action<float> updateTimer;

	/// <summary>
	/// Handle of the running countdown coroutine, kept so Run, ResetTimer and TryEndOffer can stop
	/// it before starting another or ending the offer.
	/// </summary>
	public static IEnumerator timerIEnumerator;

	/// <summary>
	/// Set only after a saved string was parsed, so later LoadPrefs calls do nothing; with no saved
	/// string it stays false and loading is tried again next time.
	/// </summary>
	private static bool loaded = false;

	/// <summary>
	/// Session count stored at activation; TryShowMenuPopupResults only shows the menu popup once
	/// PlayerData.sessionCnt exceeds it, so storing sessionCnt - 1 allows a popup in the same
	/// session.
	/// </summary>
	public static int activationSession = -1;

	/// <summary>
	/// Becomes true on the first starter pack activation and then blocks TryActivateStarterPack; it
	/// is also required before TryActivateOffer will consider a limited-time offer.
	/// </summary>
	public static bool starterPackActive = false;

	public static bool starterPackShowAfterTut = false;

	/// <summary>
	/// After this time passes, CheckLTOConditions may offer a limited-time pack to a player with no
	/// purchases; it is pushed forward whenever a starter pack offer is cleared.
	/// </summary>
	public static DateTime starterPackEndTime = DateTime.Now;

	/// <summary>
	/// Enables the first branch of CheckLTOConditions; ActivateTLOPack clears it.
	/// </summary>
	public static bool newTierUnlocked = false;

	/// <summary>
	/// One flag per limited-time content ID 2 to 5 (index = ID - 2); a set flag stops the matching
	/// GunNNCond from choosing that offer again.
	/// </summary>
	public static bool[] limitedTimeOfferActive = new bool[4];

	/// <summary>
	/// Number of non-forced diamond discount menu popups shown, compared against a modificator
	/// value in TryShowMenuPopupResults.
	/// </summary>
	public static int diamondPopupCnt = 0;

	/// <summary>
	/// Invoked when the countdown coroutine finishes and when TryEndOffer ends an offer because its
	/// gun was bought.
	/// </summary>
	public static Action onComplete;

	private static OfferStatus _offerStatus = OfferStatus.NotActive;

	/// <summary>
	/// Counts TryShowMapPopup calls for the current offer; it is not part of the saved string, so
	/// it restarts from zero each launch.
	/// </summary>
	private static int offerShowCnt = 0;

	/// <summary>
	/// Set by the activeOffer setter; SavePrefs writes only when it is set or when forced.
	/// </summary>
	private static bool valueChanged = false;

	private static SpecialOfferType _activeOffer = SpecialOfferType.None;

	/// <summary>
	/// Starter pack countdown length in seconds, added to DateTime.Now on activation.
	/// </summary>
	private static int offerDebugTime = 100000;

	public static OfferStatus offerStatus
	{
		get
		{
			return _offerStatus;
		}
		set
		{
			_offerStatus = value;
		}
	}

	/// <summary>
	/// Data of the current offer, or null when the dictionary has no entry for
	/// currentOfferContentID.
	/// </summary>
	public static SpecialOffer currentOffer
	{
		get
		{
			SpecialOffer value;
			if (!GameDataHolder.specialOffers.TryGetValue(currentOfferContentID, out value))
			{
				return null;
			}
			return value;
		}
	}

	public static SpecialOfferType activeOffer
	{
		get
		{
			return _activeOffer;
		}
		// Every assignment, even of the same value, marks the state changed and writes
		// PlayerPrefs; the event fires only on a real change.
		set
		{
			// Clearing a starter pack offer restarts the lock that CheckLTOConditions waits for,
			// at now plus the StarterPackEndTimeLock modificator hours.
			if (_activeOffer == SpecialOfferType.StarterPack && value == SpecialOfferType.None)
			{
				starterPackEndTime = DateTime.Now.AddHours((float)MIVEFEN.ProjectModificators.ModificatorsManager.Instance.GetInt("StarterPackEndTimeLock"));
			}
			if (_activeOffer != value && SpecialOfferManager.onOfferChanged != null)
			{
				SpecialOfferManager.onOfferChanged(value);
			}
			_activeOffer = value;
			valueChanged = true;
			SavePrefs();
		}
	}

	/// <summary>
	/// Serialises state as ';'-separated text: nine fields, then one per limitedTimeOfferActive
	/// entry (13 fields for the 4 flags). LoadPrefs reads the same positions, so both must change
	/// together. DateTime values use the current culture's ToString format, which DateTime.Parse in
	/// LoadPrefs expects.
	/// </summary>
	public static void SavePrefs(bool forced = false)
	{
		if (valueChanged || forced)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(activeOffer.ToString()).Append(";").Append(endDate.ToString())
				.Append(";")
				.Append(currentOfferContentID.ToString())
				.Append(";")
				.Append(activationSession.ToString())
				.Append(";")
				.Append(starterPackActive.ToString())
				.Append(";")
				.Append(starterPackShowAfterTut.ToString())
				.Append(";")
				.Append(starterPackEndTime.ToString())
				.Append(";")
				.Append(newTierUnlocked.ToString())
				.Append(";")
				.Append(diamondPopupCnt.ToString());
			for (int i = 0; i < limitedTimeOfferActive.Length; i++)
			{
				stringBuilder.Append(";").Append(limitedTimeOfferActive[i].ToString());
			}
			PlayerPrefs.SetString("SpecialOffer", stringBuilder.ToString());
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Subscribes the save handlers to app pause, quit and focus loss so state is written while the
	/// app is going away; the late quit and late focus events go to the notification check.
	/// </summary>
	public static void SetupNotif()
	{
		AppStateEventDispatcher.WillPause += HandleWillPause;
		AppStateEventDispatcher.WillQuit += HandleWillQuit;
		AppStateEventDispatcher.WillLoseFocus += HandleWillLoseFocus;
		AppStateEventDispatcher.WillQuitLate += HandleWillLoseFocusLate;
		AppStateEventDispatcher.WillLoseFocusLate += HandleWillLoseFocusLate;
	}

	private static void HandleWillPause()
	{
		SavePrefs(true);
	}

	private static void HandleWillQuit()
	{
		SavePrefs(true);
	}

	private static void HandleWillLoseFocus()
	{
		SavePrefs(true);
	}

	/// <summary>
	/// Schedules a reminder only for the three offer types that have notification texts, and only
	/// when the countdown ends within 6 hours (for example 5.5 hours left qualifies, 7 does not).
	/// </summary>
	private static void HandleWillLoseFocusLate()
	{
		if ((activeOffer == SpecialOfferType.StarterPack || activeOffer == SpecialOfferType.LimitedTimeOffer || activeOffer == SpecialOfferType.DiamondDiscount) && (endDate - DateTime.Now).TotalHours <= 6.0)
		{
			TrySetNotificationLate();
		}
	}

	/// <summary>
	/// Notification time is endDate minus the hours taken from
	/// Constants.specialOfferNotificationOrder, and the description gets endDate's hour as its
	/// argument. The break after the switch ends the loop on its first pass, so one notification is
	/// created, using the first entry.
	/// </summary>
	private static void TrySetNotificationLate()
	{
		DateTime dateTime = default(DateTime);
		for (int i = 0; i < Constants.specialOfferNotificationOrder.Length; i++)
		{
			dateTime = endDate.AddHours(-Constants.specialOfferNotificationOrder[i]);
			string[] o = new string[1] { endDate.Hour.ToString() };
			switch (activeOffer)
			{
			case SpecialOfferType.StarterPack:
				NotificationMain.Instance.CreateNotification(dateTime, StringManager.Get("notificationTitle_starter_pack"), StringManager.Get("notificationDesc_starter_pack", o), 15);
				break;
			case SpecialOfferType.LimitedTimeOffer:
				NotificationMain.Instance.CreateNotification(dateTime, StringManager.Get("notificationTitle_special_pack"), StringManager.Get("notificationDesc_special_pack", o), 16);
				break;
			case SpecialOfferType.DiamondDiscount:
				NotificationMain.Instance.CreateNotification(dateTime, StringManager.Get("notificationTitle_diamond_discount"), StringManager.Get("notificationDesc_diamond_discount", o), 17);
				break;
			}
			// Leaves the for loop after the first iteration.
			break;
		}
	}

	/// <summary>
	/// Restores the string written by SavePrefs. Assigning activeOffer goes through the property,
	/// so it fires onOfferChanged when the saved type is not None and triggers a save. A string
	/// with fewer than 13 fields makes the indexing throw.
	/// </summary>
	public static void LoadPrefs()
	{
		if (!loaded)
		{
			string @string = PlayerPrefs.GetString("SpecialOffer", string.Empty);
			if (!string.IsNullOrEmpty(@string))
			{
				string[] array = @string.Split(';');
				// Enum.Parse accepts the name written by SavePrefs, such as "DiamondDiscount".
				activeOffer = (SpecialOfferType)(int)Enum.Parse(typeof(SpecialOfferType), array[0]);
				endDate = DateTime.Parse(array[1]);
				currentOfferContentID = int.Parse(array[2]);
				activationSession = int.Parse(array[3]);
				starterPackActive = bool.Parse(array[4]);
				starterPackShowAfterTut = bool.Parse(array[5]);
				starterPackEndTime = DateTime.Parse(array[6]);
				newTierUnlocked = bool.Parse(array[7]);
				diamondPopupCnt = int.Parse(array[8]);
				for (int i = 0; i < limitedTimeOfferActive.Length; i++)
				{
					// The flags start at field 9, after the nine scalar fields.
					limitedTimeOfferActive[i] = bool.Parse(array[9 + i]);
				}
				loaded = true;
			}
		}
	}

	/// <summary>
	/// Resumes a restored offer's countdown or grace state; it does nothing when no offer was
	/// saved.
	/// </summary>
	public static void LoadActiveOffer()
	{
		if (activeOffer != SpecialOfferType.None)
		{
			Run();
		}
	}

	/// <summary>
	/// Offers the starter pack (content ID 1) once, and only if its gun exists (GetGun is not -1)
	/// and the gun status at index gun - 1 is still Closed.
	/// </summary>
	public static bool TryActivateStarterPack()
	{
		SpecialOffer specialOffer = GameDataHolder.specialOffers[1];
		int gun = specialOffer.GetGun();
		if (!starterPackActive && gun != -1 && PlayerData.GetGunStatus(gun - 1) == GunStatus.Closed)
		{
			offerStatus = OfferStatus.Active;
			currentOfferContentID = 1;
			starterPackActive = true;
			endDate = DateTime.Now.AddSeconds(offerDebugTime);
			starterPackEndTime = endDate.AddHours((float)MIVEFEN.ProjectModificators.ModificatorsManager.Instance.GetInt("StarterPackEndTimeLock"));
			// Storing the current session delays the menu popup to a later session, unlike the
			// other offers.
			activationSession = PlayerData.sessionCnt;
			activeOffer = SpecialOfferType.StarterPack;
			Run();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Starts the limited-time offer already chosen by CheckLTOConditions, which set
	/// currentOfferContentID to 2 to 5. An ID outside that range leaves the flags untouched,
	/// because the out-of-range write is caught and ignored.
	/// </summary>
	public static void ActivateTLOPack()
	{
		try
		{
			limitedTimeOfferActive[currentOfferContentID - 2] = true;
		}
		catch (IndexOutOfRangeException)
		{
		}
		newTierUnlocked = false;
		offerStatus = OfferStatus.Active;
		endDate = DateTime.Now.AddHours((float)MIVEFEN.ProjectModificators.ModificatorsManager.Instance.GetInt("LimitedTimeOfferDuration"));
		// One less than the current session so TryShowMenuPopupResults can show it right away.
		activationSession = PlayerData.sessionCnt - 1;
		activeOffer = SpecialOfferType.LimitedTimeOffer;
		Run();
	}

	public static void ActivateExtraCash()
	{
		offerStatus = OfferStatus.Active;
		currentOfferContentID = 7;
		endDate = DateTime.Now.AddHours((float)MIVEFEN.ProjectModificators.ModificatorsManager.Instance.GetInt("ExtraCashDuration"));
		activationSession = PlayerData.sessionCnt - 1;
		activeOffer = SpecialOfferType.ExtraCash;
		Run();
	}

	/// <summary>
	/// True only when no offer blocks it (none running, in the grace window, or a limited-time
	/// offer running), diamonds are below DiamondDiscountLowAmount, and today's DayOfWeek matches
	/// DiamondsPromoDay (Sunday = 0).
	/// </summary>
	private static bool CheckDiamondDiscountConditions()
	{
		if (activeOffer == SpecialOfferType.None || offerStatus == OfferStatus.ExtendedActive || activeOffer == SpecialOfferType.LimitedTimeOffer)
		{
			if (PlayerData.diamonds < MIVEFEN.ProjectModificators.ModificatorsManager.Instance.GetInt("DiamondDiscountLowAmount") && DateTime.Now.DayOfWeek == (DayOfWeek)MIVEFEN.ProjectModificators.ModificatorsManager.Instance.GetInt("DiamondsPromoDay"))
			{
				return true;
			}
			return false;
		}
		return false;
	}

	public static void ActivateDiscountPack()
	{
		offerStatus = OfferStatus.Active;
		endDate = DateTime.Now.AddHours((float)MIVEFEN.ProjectModificators.ModificatorsManager.Instance.GetInt("DiamondsPromoDuration"));
		currentOfferContentID = 6;
		activationSession = PlayerData.sessionCnt - 1;
		activeOffer = SpecialOfferType.DiamondDiscount;
		Run();
	}

	/// <summary>
	/// True when days since the last activity exceed ExtraCashInactivityNeededToActivate; with a
	/// value of 3, an absence of 3.5 days qualifies and exactly 3 does not.
	/// </summary>
	private static bool CheckExtraCashConditions()
	{
		if ((DateTime.Now - Global.GetLastActivity()).TotalDays > (double)MIVEFEN.ProjectModificators.ModificatorsManager.Instance.GetInt("ExtraCashInactivityNeededToActivate"))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Tries offers in priority order and starts at most one: starter pack, extra cash,
	/// limited-time (only after a starter pack was activated), then diamond discount. The tutorial
	/// check runs first, so TryActivateStarterPack is not called before STARTER_PACK_UNLOCK.
	/// </summary>
	public static void TryActivateOffer()
	{
		if (TutorialManager.step >= Step.STARTER_PACK_UNLOCK && TryActivateStarterPack())
		{
		}
		else if (CheckExtraCashConditions())
		{
			ActivateExtraCash();
		}
		else if (starterPackActive && CheckLTOConditions())
		{
			ActivateTLOPack();
		}
		else if (CheckDiamondDiscountConditions())
		{
			ActivateDiscountPack();
		}
	}

	public static void TryShowMenuPopup()
	{
		TryShowMenuPopupResults();
	}

	/// <summary>
	/// Shows the active offer's popup on the menu. Unless forced, it waits until the tutorial is
	/// finished and a later session than activationSession has started. Returns true for any
	/// running offer type, including a diamond discount whose popup cap stopped it from showing.
	/// </summary>
	public static bool TryShowMenuPopupResults(bool force = false)
	{
		if (TutorialManager.step < Step.FINISH_TUTORIAL || activationSession >= PlayerData.sessionCnt)
		{
			if (!force)
			{
				return false;
			}
		}
		switch (activeOffer)
		{
		case SpecialOfferType.StarterPack:
			ShowSpecialOffer(currentOfferContentID);
			return true;
		case SpecialOfferType.LimitedTimeOffer:
			ShowSpecialOffer(currentOfferContentID);
			return true;
		case SpecialOfferType.DiamondDiscount:
			// Forced shows bypass the cap and do not count toward it.
			if (diamondPopupCnt < MIVEFEN.ProjectModificators.ModificatorsManager.Instance.GetInt("ExtraCashInactivityNeededToActivate") || force)
			{
				if (!force)
				{
					diamondPopupCnt++;
				}
				ShowSpecialOffer(currentOfferContentID);
				SavePrefs();
			}
			return true;
		case SpecialOfferType.ExtraCash:
			ShowSpecialOffer(currentOfferContentID);
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// On the map the popup is throttled. During the tutorial the counter is reset and nothing
	/// shows. A starter pack shows on the first call after the tutorial, then on every seventh
	/// call; a limited-time offer shows only on every seventh call. Other calls fade the popup
	/// layer out.
	/// </summary>
	public static void TryShowMapPopup()
	{
		PopupHelper.isPopupAfterClose = false;
		switch (activeOffer)
		{
		case SpecialOfferType.StarterPack:
			offerShowCnt++;
			if (TutorialManager.step <= Step.FINISH_TUTORIAL)
			{
				offerShowCnt = 0;
				break;
			}
			if (!starterPackShowAfterTut || offerShowCnt >= 7)
			{
				starterPackShowAfterTut = true;
				offerShowCnt = 0;
				ShowSpecialOffer(currentOfferContentID);
			}
			else
			{
				PopupHelper.FadeOut();
			}
			break;
		case SpecialOfferType.LimitedTimeOffer:
			offerShowCnt++;
			if (TutorialManager.step <= Step.FINISH_TUTORIAL)
			{
				offerShowCnt = 0;
				break;
			}
			if (offerShowCnt >= 7)
			{
				offerShowCnt = 0;
				ShowSpecialOffer(currentOfferContentID);
			}
			else
			{
				PopupHelper.FadeOut();
			}
			break;
		}
	}

	/// <summary>
	/// After a purchase the preview gun is removed, the offer is cleared, and ResetTimer stops the
	/// countdown and tells listeners with -1.
	/// </summary>
	private static void OfferPurchased()
	{
		MainMenuController.instance.specialOfferCam.RemoveGun();
		activeOffer = SpecialOfferType.None;
		ResetTimer();
	}

	/// <summary>
	/// Ignored while any popup animation is running. Paid offers get a buy button; free ones get a
	/// button that only closes. On close, an offer in its grace window is cleared, so the
	/// last-chance popup appears once.
	/// </summary>
	public static void ShowSpecialOffer(int offerID)
	{
		if (PopupHelper.popupAnimationCount <= 0)
		{
			MainMenuController.instance.specialOfferCam.RemoveGun();
			SpecialOffer offer = GameDataHolder.specialOffers[offerID];
			PreparePopupOfferData(offer, out var popupText, out var buttonTexts, out var popupIcons, out var buttonActive, out var previewGun);
			Action closeAction = delegate
			{
				PopupHelper.ClosePopup(true, "SlideOutTopOfferPopup");
			};
			BasicPopupController.PopupButtonAction[] popupButtonActions = ((!offer.isFree) ? new BasicPopupController.PopupButtonAction[1]
			{
				delegate
				{
					BuySpecialOffer();
				}
			} : new BasicPopupController.PopupButtonAction[1]
			{
				delegate
				{
					closeAction();
				}
			});
			PopupHelper.SetOnClose(delegate
			{
				if (offerStatus == OfferStatus.ExtendedActive)
				{
					offerStatus = OfferStatus.NotActive;
					activeOffer = SpecialOfferType.None;
				}
			});
			PopupHelper.ShowSpecialOfferPopup(offer, popupButtonActions, popupText, buttonTexts, popupIcons, buttonActive, previewGun, closeAction);
		}
	}

	public static GameObject ShowOfferInShop(GameObject currentObject, int contentItemID, Transform anchor)
	{
		return CreateOfferItemInShop(currentObject, contentItemID, anchor);
	}

	/// <summary>
	/// Fills a shop card for the given offer. With no currentObject it spawns the
	/// "SpecialOfferShop" prefab under anchor and returns its holder; a later call can pass that
	/// holder back, and the controller is then found on its parent. Buttons are switched to the
	/// shop mechanic.
	/// </summary>
	public static GameObject CreateOfferItemInShop(GameObject currentObject, int contentItemID, Transform anchor)
	{
		SpecialOffer offer = GameDataHolder.specialOffers[contentItemID];
		PreparePopupOfferData(offer, out var popupText, out var buttonTexts, out var popupIcons, out var buttonActive, out var previewGun);
		Action closeAction = delegate
		{
			PopupHelper.ClosePopup(true, "SlideOutTopOfferPopup");
		};
		BasicPopupController.PopupButtonAction popupButtonAction = ((!offer.isFree) ? new BasicPopupController.PopupButtonAction(BuySpecialOffer) : new BasicPopupController.PopupButtonAction(delegate
		{
			closeAction();
		}));
		BasicPopupController.PopupButtonAction[] obj = new BasicPopupController.PopupButtonAction[1] { popupButtonAction };
		PopupHelper.SetOnClose(delegate
		{
			if (offerStatus == OfferStatus.ExtendedActive)
			{
				offerStatus = OfferStatus.NotActive;
				activeOffer = SpecialOfferType.None;
			}
		});
		// Layout data is indexed by offer.offerTemplateID, the same value used to select the text
		// template.
		SpecialOfferPopupData specialOfferPopupData = PersistentSingleton<PopupHelper>.Instance.popupDataSO.specialOfferPopupData[offer.offerTemplateID];
		string type = "SpecialOfferPopup" + offer.offerTemplateID;
		PopupSpecialOfferController popupSpecialOfferController;
		if (currentObject == null)
		{
			GameObject gameObject = GlobalHelper.SpawnLocal(Resources.Load("SpecialOfferShop"), anchor, default(Vector3));
			popupSpecialOfferController = gameObject.GetComponent<PopupSpecialOfferController>();
			currentObject = popupSpecialOfferController.holder;
		}
		else
		{
			popupSpecialOfferController = currentObject.transform.parent.GetComponent<PopupSpecialOfferController>();
		}
		popupSpecialOfferController.SetupWithSize(specialOfferPopupData, type, true, obj, popupText, buttonTexts, popupIcons, buttonActive, previewGun, closeAction);
		for (int i = 0; i < popupSpecialOfferController.specialOfferButtons.Length; i++)
		{
			popupSpecialOfferController.specialOfferButtons[i].SetButtonMechanic(SpecialOfferButton.ButtonMechanic.Shop);
		}
		return currentObject;
	}

	/// <summary>
	/// Picks the text, icon and preview-gun builder by offerTemplateID (0 to 4). Unknown templates
	/// get null arrays and previewGun -1. Templates 3 and 4 show no gun, so previewGun is -1.
	/// </summary>
	private static void PreparePopupOfferData(SpecialOffer offer, out StringData[] popupText, out StringData[] buttonTexts, out Sprite[] popupIcons, out bool[] buttonActive, out int previewGun)
	{
		switch (offer.offerTemplateID)
		{
		case 0:
			// Template 0 has no icons of its own; the two empty slots keep the array length the
			// popup expects.
			popupIcons = new Sprite[2];
			buttonActive = new bool[1] { true };
			GetGunTemplate(offer, out popupText, out buttonTexts, out previewGun);
			break;
		case 1:
			buttonActive = new bool[1] { true };
			GetGunTwoItemsTemplate(offer, out popupText, out buttonTexts, out popupIcons, out previewGun);
			break;
		case 2:
			buttonActive = new bool[1] { true };
			GetGunOneItemTemplate(offer, out popupText, out buttonTexts, out popupIcons, out previewGun);
			break;
		case 3:
			previewGun = -1;
			buttonActive = new bool[1] { true };
			GetDiamondDiscountTemplate(offer, out popupText, out buttonTexts, out popupIcons);
			break;
		case 4:
			previewGun = -1;
			buttonActive = new bool[1] { true };
			GetExtraCashTemplate(offer, out popupText, out buttonTexts, out popupIcons);
			break;
		default:
			previewGun = -1;
			buttonActive = null;
			popupIcons = null;
			buttonTexts = (popupText = null);
			break;
		}
	}

	/// <summary>
	/// Builds four lines: name, description (or last-chance text in the grace window), a blank
	/// spacer, and the discount line. Its size argument is 140 times the string's sizeMod,
	/// truncated; a sizeMod of 0.9 gives 126.
	/// </summary>
	private static void GetDiamondDiscountTemplate(SpecialOffer offer, out StringData[] popupText, out StringData[] buttonTexts, out Sprite[] popupIcons)
	{
		StringData stringData = StringManager.GetData("shopDescriptionText_" + offer.offerDescrID);
		if (offerStatus == OfferStatus.ExtendedActive)
		{
			stringData = StringManager.GetData("special_offer_last_chance");
		}
		float sizeMod = StringManager.GetData("special_offer_diamond_discount").sizeMod;
		popupText = new StringData[4]
		{
			StringManager.GetData("shopText_" + offer.offerNameID),
			stringData,
			new StringData(" "),
			StringManager.GetData("special_offer_diamond_discount", "#FFDC18FF", ((int)(140f * sizeMod)).ToString(), MIVEFEN.ProjectModificators.ModificatorsManager.Instance.GetInt("DiamondsPromo").ToString())
		};
		popupIcons = new Sprite[1] { SpriteManager.GetPromoPercent() };
		buttonTexts = new StringData[1] { StringManager.GetData("button_ok") };
	}

	/// <summary>
	/// Same layout as the diamond template, but the last line shows the ExtraCash modificator value
	/// with the extra-cash icon.
	/// </summary>
	private static void GetExtraCashTemplate(SpecialOffer offer, out StringData[] popupText, out StringData[] buttonTexts, out Sprite[] popupIcons)
	{
		StringData stringData = StringManager.GetData("shopDescriptionText_" + offer.offerDescrID);
		if (offerStatus == OfferStatus.ExtendedActive)
		{
			stringData = StringManager.GetData("special_offer_last_chance");
		}
		float sizeMod = StringManager.GetData("special_offer_extra_gold").sizeMod;
		popupText = new StringData[4]
		{
			StringManager.GetData("shopText_" + offer.offerNameID),
			stringData,
			new StringData(" "),
			StringManager.GetData("special_offer_extra_gold", "#FFDC18FF", ((int)(140f * sizeMod)).ToString(), MIVEFEN.ProjectModificators.ModificatorsManager.Instance.Get("ExtraCash").ToString())
		};
		popupIcons = new Sprite[1] { SpriteManager.GetExtraCash() };
		buttonTexts = new StringData[1] { StringManager.GetData("button_ok") };
	}

	/// <summary>
	/// Builds the eight-line gun layout. The crossed-out old price is the store price scaled back
	/// by the discount: 100 * price / (100 - discountPercent), so 4.99 at 50 percent shows 9.98.
	/// The first offer item is taken as the gun for its name, max damage line and preview.
	/// </summary>
	private static void GetGunTemplate(SpecialOffer offer, out StringData[] popupText, out StringData[] buttonTexts, out int previewGun)
	{
		StringData stringData = StringManager.GetData("shopDescriptionText_" + offer.offerDescrID);
		if (offerStatus == OfferStatus.ExtendedActive)
		{
			stringData = StringManager.GetData("special_offer_last_chance");
		}
		float itemPriceFloat = ShopController.GetItemPriceFloat(offer.iapID, offer.offerPrice);
		float num = 100f * itemPriceFloat / (float)(100 - offer.discountPercent);
		float sizeMod = StringManager.GetData("special_offer_max_power_x").sizeMod;
		popupText = new StringData[8]
		{
			StringManager.GetData("shopText_" + offer.offerNameID),
			stringData,
			new StringData(" "),
			StringManager.GetData("special_offer_only_now"),
			StringManager.GetData("special_offer_discount_percent", offer.discountPercent.ToString()),
			StringManager.GetData("special_offer_old_price", ShopController.GetLocalizedPriceCurrency(offer.iapID, num)),
			StringManager.GetData(offer.offerItems[0].itemNameID),
			StringManager.GetData("special_offer_max_power_x", "#FFDC18FF", ((int)(120f * sizeMod)).ToString(), GameDataHolder.GetGunMaxDmg(offer.offerItems[0].itemID).ToString())
		};
		buttonTexts = new StringData[1] { StringManager.GetData("button_buy_for_x_usd", ShopController.GetItemPrice(offer.iapID, offer.offerPrice.ToString("0.00"))) };
		previewGun = offer.offerItems[0].itemID;
	}

	/// <summary>
	/// Extends the gun layout with an "includes" header and the amount of offer item 1 (10 lines).
	/// The icon array leaves slots 0 and 1 empty so item 1's sprite sits at index 2.
	/// </summary>
	private static void GetGunOneItemTemplate(SpecialOffer offer, out StringData[] popupText, out StringData[] buttonTexts, out Sprite[] popupIcons, out int previewGun)
	{
		StringData stringData = StringManager.GetData("shopDescriptionText_" + offer.offerDescrID);
		if (offerStatus == OfferStatus.ExtendedActive)
		{
			stringData = StringManager.GetData("special_offer_last_chance");
		}
		float itemPriceFloat = ShopController.GetItemPriceFloat(offer.iapID, offer.offerPrice);
		float num = 100f * itemPriceFloat / (float)(100 - offer.discountPercent);
		float sizeMod = StringManager.GetData("special_offer_max_power_x").sizeMod;
		popupText = new StringData[10]
		{
			StringManager.GetData("shopText_" + offer.offerNameID),
			stringData,
			new StringData(" "),
			StringManager.GetData("special_offer_only_now"),
			StringManager.GetData("special_offer_discount_percent", offer.discountPercent.ToString()),
			StringManager.GetData("special_offer_old_price", ShopController.GetLocalizedPriceCurrency(offer.iapID, num)),
			StringManager.GetData(offer.offerItems[0].itemNameID),
			StringManager.GetData("special_offer_max_power_x", "#FFDC18FF", ((int)(120f * sizeMod)).ToString(), GameDataHolder.GetGunMaxDmg(offer.offerItems[0].itemID).ToString()),
			StringManager.GetData("special_offer_pack_include"),
			new StringData("+ " + offer.GetOfferAmount(1).ToStringCurrency())
		};
		popupIcons = new Sprite[3]
		{
			null,
			null,
			offer.GetOfferSprite(1)
		};
		buttonTexts = new StringData[1] { StringManager.GetData("button_buy_for_x_usd", ShopController.GetItemPrice(offer.iapID, offer.offerPrice.ToString("0.00"))) };
		previewGun = offer.offerItems[0].itemID;
	}

	/// <summary>
	/// Like the one-item template, with a second included amount and its sprite for offer item 2
	/// (11 lines, 4 icon slots).
	/// </summary>
	private static void GetGunTwoItemsTemplate(SpecialOffer offer, out StringData[] popupText, out StringData[] buttonTexts, out Sprite[] popupIcons, out int previewGun)
	{
		StringData stringData = StringManager.GetData("shopDescriptionText_" + offer.offerDescrID);
		if (offerStatus == OfferStatus.ExtendedActive)
		{
			stringData = StringManager.GetData("special_offer_last_chance");
		}
		float itemPriceFloat = ShopController.GetItemPriceFloat(offer.iapID, offer.offerPrice);
		float num = 100f * itemPriceFloat / (float)(100 - offer.discountPercent);
		float sizeMod = StringManager.GetData("special_offer_max_power_x").sizeMod;
		popupText = new StringData[11]
		{
			StringManager.GetData("shopText_" + offer.offerNameID),
			stringData,
			new StringData(" "),
			StringManager.GetData("special_offer_only_now"),
			StringManager.GetData("special_offer_discount_percent", offer.discountPercent.ToString()),
			StringManager.GetData("special_offer_old_price", ShopController.GetLocalizedPriceCurrency(offer.iapID, num)),
			StringManager.GetData(offer.offerItems[0].itemNameID),
			StringManager.GetData("special_offer_max_power_x", "#FFDC18FF", ((int)(120f * sizeMod)).ToString(), GameDataHolder.GetGunMaxDmg(offer.offerItems[0].itemID).ToString()),
			StringManager.GetData("special_offer_pack_include"),
			new StringData("+ " + offer.GetOfferAmount(1).ToStringCurrency()),
			new StringData("+ " + offer.GetOfferAmount(2).ToStringCurrency())
		};
		popupIcons = new Sprite[4]
		{
			null,
			null,
			offer.GetOfferSprite(1),
			offer.GetOfferSprite(2)
		};
		buttonTexts = new StringData[1] { StringManager.GetData("button_buy_for_x_usd", ShopController.GetItemPrice(offer.iapID, offer.offerPrice.ToString("0.00"))) };
		previewGun = offer.offerItems[0].itemID;
	}

	/// <summary>
	/// Buys the offer at currentOfferContentID, not the one a shop card was built for. Setting
	/// PurchaseCompleted to null first removes earlier handlers, so only this completion handler
	/// runs; it closes the popup and clears the offer.
	/// </summary>
	public static void BuySpecialOffer()
	{
		SpecialOffer specialOffer = GameDataHolder.specialOffers[currentOfferContentID];
		ShopController.PurchaseCompleted = null;
		ShopController.PurchaseCompleted += delegate
		{
			PopupHelper.ClosePopup(true, "SlideOutTopOfferPopup");
			OfferPurchased();
		};
		ShopController.Purchase(specialOffer.iapID);
	}

	/// <summary>
	/// Picks content 2 when gun 5 is not owned, the tier is at most 2, and this offer has not run
	/// before.
	/// </summary>
	private static bool Gun12Cond(int currentTier)
	{
		if (PlayerData.GetOwnedGun(5) == 0 && currentTier <= 2 && !limitedTimeOfferActive[0])
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Picks content 3 at tier 3, or earlier once gun 5 is owned, unless gun 8 is owned or this
	/// offer already ran.
	/// </summary>
	private static bool Gun13Cond(int currentTier)
	{
		if (PlayerData.GetOwnedGun(8) != 0 || limitedTimeOfferActive[1])
		{
			return false;
		}
		if (currentTier == 3)
		{
			return true;
		}
		if (currentTier <= 2 && PlayerData.GetOwnedGun(5) != 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Picks content 4 at tier 4, or earlier once guns 5 and 8 are owned, unless gun 11 is owned or
	/// this offer already ran.
	/// </summary>
	private static bool Gun14Cond(int currentTier)
	{
		if (PlayerData.GetOwnedGun(11) != 0 || limitedTimeOfferActive[2])
		{
			return false;
		}
		if (currentTier == 4)
		{
			return true;
		}
		if (currentTier <= 3 && PlayerData.GetOwnedGun(5) != 0 && PlayerData.GetOwnedGun(8) != 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Picks content 5 at tier 5, or earlier once guns 5, 8 and 11 are owned, unless gun 0 is owned
	/// or this offer already ran.
	/// </summary>
	private static bool Gun15Cond(int currentTier)
	{
		if (PlayerData.GetOwnedGun(0) != 0 || limitedTimeOfferActive[3])
		{
			return false;
		}
		if (currentTier == 5)
		{
			return true;
		}
		if (currentTier <= 4 && PlayerData.GetOwnedGun(5) != 0 && PlayerData.GetOwnedGun(8) != 0 && PlayerData.GetOwnedGun(11) != 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Checks the four candidates in order and stores the first match in currentOfferContentID as a
	/// side effect. If none match, the field is left unchanged.
	/// </summary>
	private static bool CheckTLOGunConditions(int currentTier)
	{
		if (Gun12Cond(currentTier))
		{
			currentOfferContentID = 2;
			return true;
		}
		if (Gun13Cond(currentTier))
		{
			currentOfferContentID = 3;
			return true;
		}
		if (Gun14Cond(currentTier))
		{
			currentOfferContentID = 4;
			return true;
		}
		if (Gun15Cond(currentTier))
		{
			currentOfferContentID = 5;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Two routes into a limited-time offer, both using the last unlocked map as the tier. A newly
	/// unlocked tier may replace a running limited-time offer. Otherwise the player must have no
	/// purchases, no offer running outside its grace window, and the starter pack lock must be
	/// over.
	/// </summary>
	public static bool CheckLTOConditions()
	{
		if (newTierUnlocked && (activeOffer == SpecialOfferType.None || offerStatus == OfferStatus.ExtendedActive || activeOffer == SpecialOfferType.LimitedTimeOffer))
		{
			return CheckTLOGunConditions(PlayerData.LastUnlockedMap);
		}
		if ((activeOffer == SpecialOfferType.None || offerStatus == OfferStatus.ExtendedActive) && PlayerData.totalPurchaseCnt == 0 && (starterPackEndTime - DateTime.Now).TotalSeconds <= 0.0)
		{
			return CheckTLOGunConditions(PlayerData.LastUnlockedMap);
		}
		return false;
	}

	/// <summary>
	/// Stops the countdown, sends -1 to the timer listener, then re-runs Run, which sets the status
	/// from endDate and activeOffer.
	/// </summary>
	public static void ResetTimer()
	{
		if (timerIEnumerator != null)
		{
			CoroutineManager.Instance.StopC(timerIEnumerator);
			timerIEnumerator = null;
		}
		if (updateTimer != null)
		{
			updateTimer(-1f);
		}
		Run();
	}

	/// <summary>
	/// Ends a starter pack or limited-time offer when the purchased gun group is the offer's gun.
	/// Only the first gun item in the offer is compared.
	/// </summary>
	public static void BoughtGun(int purchasedGunGroupID)
	{
		if (activeOffer == SpecialOfferType.StarterPack || activeOffer == SpecialOfferType.LimitedTimeOffer)
		{
			SpecialOffer.OfferItem[] offerItems = GameDataHolder.specialOffers[currentOfferContentID].offerItems;
			for (int i = 0; i < offerItems.Length; i++)
			{
				if (offerItems[i].isGun)
				{
					TryEndOffer(offerItems[i].itemID, purchasedGunGroupID);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Negative gun groups never match. The countdown is stopped and onComplete invoked without
	/// passing through the grace window.
	/// </summary>
	private static void TryEndOffer(int offerGunGroup, int purchasedGunGroupID)
	{
		if (offerGunGroup >= 0 && offerGunGroup == purchasedGunGroupID)
		{
			activeOffer = SpecialOfferType.None;
			if (timerIEnumerator != null)
			{
				CoroutineManager.Instance.StopC(timerIEnumerator);
				timerIEnumerator = null;
			}
			if (onComplete != null)
			{
				onComplete();
			}
		}
	}

	/// <summary>
	/// Decides the status from endDate. With time left, it restarts the countdown for the whole
	/// seconds remaining. After endDate it keeps the offer as ExtendedActive for
	/// LastChanceOfferTime hours; after that it clears it. Example: endDate 10:00, now 11:00 and a
	/// setting of 2 gives 12:00 still ahead, so the offer is in its grace window.
	/// </summary>
	public static void Run()
	{
		TimeSpan timeSpan = endDate - DateTime.Now;
		if (timeSpan.TotalSeconds > 0.0)
		{
			offerStatus = OfferStatus.Active;
			// Truncated to whole seconds, so 90.7 seconds left becomes 90.
			float lockTime = (int)timeSpan.TotalSeconds;
			if (timerIEnumerator != null)
			{
				CoroutineManager.Instance.StopC(timerIEnumerator);
				timerIEnumerator = null;
			}
			if (updateTimer != null)
			{
				updateTimer(lockTime);
			}
			timerIEnumerator = CoroutineManager.LaunchCoroutine(TimerUpdateC(lockTime));
			return;
		}
		if (timerIEnumerator != null)
		{
			CoroutineManager.Instance.StopC(timerIEnumerator);
			timerIEnumerator = null;
		}
		if ((endDate.AddHours(MIVEFEN.ProjectModificators.ModificatorsManager.Instance.GetFloat("LastChanceOfferTime")) - DateTime.Now).TotalSeconds > 0.0)
		{
			offerStatus = OfferStatus.ExtendedActive;
		}
		else
		{
			activeOffer = SpecialOfferType.None;
			offerStatus = OfferStatus.NotActive;
		}
	}

	/// <summary>
	/// Counts elapsed Time.time (scaled game time) in steps of about half a second and reports the
	/// remaining seconds. When the total passes lockTime, the offer enters its grace window and
	/// onComplete is invoked.
	/// </summary>
	private static IEnumerator TimerUpdateC(float lockTime)
	{
		float time = 0f;
		float lastTime = Time.time;
		while (time <= lockTime)
		{
			yield return new WaitForSeconds(0.5f);
			time += Time.time - lastTime;
			lastTime = Time.time;
			if (updateTimer != null)
			{
				updateTimer(lockTime - time);
			}
		}
		offerStatus = OfferStatus.ExtendedActive;
		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// Forces an offer of the given type regardless of conditions and shows its menu popup when the
	/// main page is open. activationSession is set so the popup may appear in the same session.
	/// Types without a case throw.
	/// </summary>
	public static void DebugRunOffer(SpecialOfferType type, int offerID)
	{
		switch (type)
		{
		case SpecialOfferType.StarterPack:
			offerStatus = OfferStatus.Active;
			currentOfferContentID = 1;
			starterPackActive = true;
			endDate = DateTime.Now.AddSeconds(offerDebugTime);
			starterPackEndTime = endDate.AddHours((float)MIVEFEN.ProjectModificators.ModificatorsManager.Instance.GetInt("StarterPackEndTimeLock"));
			activationSession = PlayerData.sessionCnt - 1;
			activeOffer = SpecialOfferType.StarterPack;
			Run();
			if (Global.ActivePage == Global.MenuPages.Main)
			{
				TryShowMenuPopup();
			}
			break;
		case SpecialOfferType.LimitedTimeOffer:
			try
			{
				// This debug path always marks the first limited-time flag, whatever offerID is
				// given.
				limitedTimeOfferActive[0] = true;
			}
			catch (IndexOutOfRangeException)
			{
			}
			currentOfferContentID = offerID;
			offerStatus = OfferStatus.Active;
			endDate = DateTime.Now.AddHours((float)MIVEFEN.ProjectModificators.ModificatorsManager.Instance.GetInt("LimitedTimeOfferDuration"));
			activationSession = PlayerData.sessionCnt - 1;
			activeOffer = SpecialOfferType.LimitedTimeOffer;
			Run();
			if (Global.ActivePage == Global.MenuPages.Main)
			{
				TryShowMenuPopup();
			}
			break;
		case SpecialOfferType.DiamondDiscount:
			ActivateDiscountPack();
			if (Global.ActivePage == Global.MenuPages.Main)
			{
				TryShowMenuPopup();
			}
			break;
		case SpecialOfferType.ExtraCash:
			ActivateExtraCash();
			if (Global.ActivePage == Global.MenuPages.Main)
			{
				TryShowMenuPopup();
			}
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
	}
}
