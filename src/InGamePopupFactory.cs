/*
 * Builds the in-game popups for running out of energy and for respawning. Each popup is described
 * as a Hashtable of keyed arrays that PopupHelper turns into a popup of a numbered type. The
 * energy popup stays live while it is open. It follows the energy timer and energy changes through
 * event subscriptions, and EnergyPopupClose removes them when the popup closes. A purchase or a
 * successful rewarded video closes it early. The respawn popups send their close action back to
 * gameController.
 */
using System.Collections;
using MIVEFEN;
using MIVEFEN.ProjectModificators;
using UnityEngine;

public class InGamePopupFactory : MonoBehaviour
{

	private StringIconLabel energyTimeLabel;
	private StringIconLabel energyNeededLabel;
	public GUIController guiController;
	private System.Action onEnergyChanged;
	public GameController gameController;

	/// <summary>
	/// Close callback of the energy popup, registered through PopupHelper.SetOnClose. It removes
	/// both subscriptions so a closed popup no longer gets timer or energy updates.
	/// </summary>
	private void EnergyPopupClose()
	{
		EnergyManager.onTimeChange -= UpdateEnergyText;
		PlayerData.onEnergyChanged -= onEnergyChanged;
	}


	private void CloseRespawnPopup()
	{
		gameController.CloseRespawnPopup();
	}

	/// <summary>
	/// Runs on each energy timer tick. It rewrites the refill countdown text only while the label
	/// exists and is active in the hierarchy, so ticks that arrive after the popup is hidden do
	/// nothing.
	/// </summary>
	private void UpdateEnergyText(float timeLeft)
	{
		if (energyTimeLabel != null && energyTimeLabel.gameObject.activeInHierarchy)
		{
			energyTimeLabel.ReplaceIconTagInString(StringManager.Get("popup_wait_x_to_refill", new string[]
			{
				Constants.greenTextColorHash,
				GunLockUpdater.FormatTime(timeLeft)
			}));
		}
	}

	/// <summary>
	/// Registered as the only PurchaseCompleted handler while the energy popup is shown. Any
	/// completed purchase therefore sets energy to unlimited and closes the popup.
	/// </summary>
	private void AfterPurchase()
	{
		ShopItemEnergy.SetEnergyToUnlimited();
		PopupHelper.ClosePopup();
	}

	/// <summary>
	/// AdManager gets the video result in every case. The popup closes only on success, so the
	/// player can retry after a failed or skipped video.
	/// </summary>
	private void VideoRewardAdded(bool success)
	{
		AdManager.HandleVideoReward(success);
		if (!success)
		{
			return;
		}
		PopupHelper.ClosePopup();
	}

	private void Share()
	{
	}

	private void Tweet()
	{
	}




	/// <summary>
	/// Shows the main energy popup (type 9), which offers a rewarded video and an energy IAP. It
	/// then wires live updates and shows a second bottom-bar popup (type 20) with Facebook and
	/// Twitter share buttons. CheckEnergy gets the energy-needed label on each energy change and
	/// returns true once enough energy exists, which closes the popup.
	/// </summary>
	public void ShowNotEnoughEnergyPopup(System.Func<StringIconLabel, bool> CheckEnergy)
	{
		// Setting the event to null first drops earlier subscribers, so a purchase here runs only
		// AfterPurchase.
		ShopController.PurchaseCompleted = null;
		ShopController.PurchaseCompleted += new EventExtensions.EventDelegate(AfterPurchase);
		ShopItemData missingDataEnergyData = GameDataHolder.shopEnergyItems[1];
		Sprite missingDataEnergySprite = GlobalHelper.GetIAPSprite(missingDataEnergyData.shopItemPurchaseItemIDs[0], missingDataEnergyData.order);
		// The video button is enabled only when an ad is ready and the device is online.
		bool videoIsReady = AdManager.IsRewardedVideoReady() && Device.IsConnected();

		// The video reward is registered before the popup appears. It uses the first item ID and
		// amount of free resource item 3, which is also the amount the sign text shows.
		AdManager.SetOnVideoEnded(VideoRewardAdded, GameDataHolder.shopFreeResourceItems[3].shopItemPurchaseItemIDs[0], GameDataHolder.shopFreeResourceItems[3].shopItemPurchaseItemAmount[0]);
		string missingDataEnergyAmount = GameDataHolder.shopFreeResourceItems[3].shopItemPurchaseItemAmount[0].ToStringCurrency();
		string stringId = GameDataHolder.shopFreeResourceItems[3].shopItemDescrID;
		Hashtable hashtable = new Hashtable();
		hashtable.Add("BtnAction", new BasicPopupController.PopupButtonAction[]
		{
			new BasicPopupController.PopupButtonAction(AdManager.PlayRewardedVideo)
		});
		// The third line shows the missing energy as mission cost minus current energy. For
		// example, a cost of 5 with 2 energy shows 3.
		hashtable.Add("PopupText", new StringData[]
		{
			StringManager.GetData("popup_insufficient_energy"),
			StringManager.GetData("popup_wait_x_to_refill", new string[]
			{
				ModificatorsManager.Instance.Get("GreenTextColorHash"),
				GunLockUpdater.FormatTime(EnergyManager.timeLeft),
				"1"
			}),
			StringManager.GetData("popup_you_need", new string[]
			{
				(MissionInitializer.instance.thisMission.energyCost - PlayerData.energy).ToString()
			})
		});
		hashtable.Add("ButtonText", new StringData[]
		{
			StringManager.GetData("button_watch_video")
		});
		hashtable.Add("ButtonType", new Button.ButtonType[]
		{
			Button.ButtonType.Video
		});
		hashtable.Add("SignText", new StringData[]
		{
			StringManager.GetData("shopDescriptionText_" + stringId, new string[]
			{
				missingDataEnergyAmount
			})
		});
		hashtable.Add("ButtonActive", new bool[]
		{
			videoIsReady
		});
		hashtable.Add("IapActive", true);
		Sprite energySprite = PersistentSingleton<SpriteManager>.Instance.GetEnergySprite();
		hashtable.Add("SignIcon", new Sprite[]
		{
			energySprite
		});
		hashtable.Add("IapItemSprite", missingDataEnergySprite);
		hashtable.Add("IapAmountSprite", energySprite);
		hashtable.Add("IapAmountText", StringManager.GetData("shopDescriptionText_" + missingDataEnergyData.shopItemDescrID, new string[]
		{
			string.Empty,
			missingDataEnergyData.shopItemPurchaseItemAmount[0].ToString("N0", Global.numberFormat)
		}));
		hashtable.Add("IapPriceText", StringManager.GetData("button_buy_for_x_usd", new string[]
		{
			ShopController.GetItemPrice(missingDataEnergyData.iapID, missingDataEnergyData.shopItemCost.ToString("0.00"))
		}));
		hashtable.Add("IapBtnAction", new BasicPopupController.PopupButtonAction(delegate
		{
			ShopController.Purchase(missingDataEnergyData.iapID);
		}));
		// Parents the created popup under the GUI controller at a local depth of 3.
		hashtable.Add("CreatedAction", new System.Action<GameObject>(delegate(GameObject g)
		{
			g.transform.parent = guiController.transform;
			g.transform.localPosition = new Vector3(0f, 0f, 3f);
		}));
		Hashtable transformValuesHashtable = new Hashtable();
		transformValuesHashtable.Add("ButtonPos.0.Set", new Vector3(0f, -0.395f, -0.010f));
		// The close callback is set before creation so that it belongs to this popup.
		PopupHelper.SetOnClose(new System.Action(EnergyPopupClose), false);
		PopupHelper.CreatePopup(9, hashtable, true, transformValuesHashtable);
		// Labels 1 and 2 of the new popup serve as the countdown and energy-needed labels that the
		// update handlers below write to.
		PopupGenericController component = PersistentSingleton<PopupHelper>.Instance.activeAnimationHelper.GetComponent<PopupGenericController>();
		energyTimeLabel = component.labels[1];
		energyNeededLabel = component.labels[2];
		onEnergyChanged = delegate
		{
			if (CheckEnergy(energyNeededLabel))
			{
				PopupHelper.ClosePopup();
			}
		};
		EnergyManager.onTimeChange += UpdateEnergyText;
		PlayerData.onEnergyChanged += onEnergyChanged;

		// The same Hashtable is cleared and refilled for the social bar popup. The main popup's
		// data is not used again after CreatePopup.
		hashtable.Clear();
		hashtable.Add("BtnAction", new BasicPopupController.PopupButtonAction[]
		{
			new BasicPopupController.PopupButtonAction(PopupSocial.FacebookShareAddEnergy),
			new BasicPopupController.PopupButtonAction(PopupSocial.TwitterAddEnergy)
		});
		// Facebook is always enabled. Twitter is enabled only if PopupSocial reports it is
		// available.
		hashtable.Add("ButtonActive", new bool[]
		{
			true,
			PopupSocial.twitterIsAvailable()
		});
		hashtable.Add("ButtonText", new StringData[]
		{
			StringManager.GetData("other_fb"),
			StringManager.GetData("other_twitter")
		});
		hashtable.Add("SignText", new StringData[]
		{
			StringManager.GetData("shopDescriptionText_" + stringId, new string[]
			{
				missingDataEnergyAmount
			}),
			StringManager.GetData("shopDescriptionText_" + stringId, new string[]
			{
				missingDataEnergyAmount
			})
		});
		hashtable.Add("SignIcon", new Sprite[]
		{
			energySprite,
			energySprite,
			energySprite
		});
		hashtable.Add("CreatedAction", new System.Action<GameObject>(delegate(GameObject g)
		{
			g.transform.parent = guiController.transform;
			g.transform.localPosition = new Vector3(0f, 0f, 3f);
		}));
		PopupHelper.CreatePopupSpecial(20, hashtable, null, "SlideInBottomBarPopup", "SlideOutBottomBarPopup");
	}

	//Create Respawn Popup with diamonds purchase
	public void CreateRespawnPopup(int restartCost, System.Action btnAction)
	{
		Hashtable hashtable = new Hashtable();
		hashtable.Add("BtnAction", new BasicPopupController.PopupButtonAction[]
		{
			new BasicPopupController.PopupButtonAction(delegate
			{
				btnAction();
			})
		});
		hashtable.Add("PopupText", new StringData[]
		{
			StringManager.GetData("postgame_continue_with_progress"), 
			StringManager.GetData("map_not_lose_energy"),
			StringManager.GetData("shop_item_cost_diamonds", new string[]
			{
				restartCost.ToStringCurrency()
			})
		});
		hashtable.Add("ButtonText", new StringData[]
		{
			StringManager.GetData("button_yes")
		});
		hashtable.Add("ButtonActive", new bool[]
		{
			true
		});
		hashtable.Add("CloseAction", new System.Action(CloseRespawnPopup));
		hashtable.Add("CreatedAction", new System.Action<GameObject>(delegate(GameObject g)
		{
			g.transform.parent = BaseLoader.instance.loaderCameraTr;
			g.transform.localPosition = new Vector3(0f, 0f, 0.9f);
		}));
		// Global.animationCounter is lowered once before the popup is created.
		--Global.animationCounter;
		PopupHelper.CreatePopup(1, hashtable, true, null);
	}

	//Create restart popup with IAP purchase in the button text
	public void CreateRespawnPopupWithIAP(int restartCost)
	{
		ShopItemData bestIAP = ShopController.GetBestPurchase(1, restartCost);
		if (bestIAP == null) return;
		Hashtable hashtable = new Hashtable();
		hashtable.Add("BtnAction", new BasicPopupController.PopupButtonAction[]
		{
			new BasicPopupController.PopupButtonAction(delegate
			{
				ShopController.Purchase(bestIAP.iapID);
			})
		});
		hashtable.Add("PopupText", new StringData[]
		{
			StringManager.GetData("postgame_continue_no_gold"), 
			StringManager.GetData("map_not_lose_energy")
		});
		hashtable.Add("ButtonText", new StringData[]
		{
			StringManager.GetData("button_buy_for_x_usd", new string[]
			{
				ShopController.GetItemPrice(bestIAP.iapID, bestIAP.shopItemCost.ToString("0.00"))
			})
		});
		// The sign text key joins "shopDescriptionText_3_" with the icon tag of the IAP's first
		// item, and the text shows that item's amount.
		hashtable.Add("SignText", new StringData[]
		{
			StringManager.GetData("shopDescriptionText_3_" + TextIconManager.GetDescriptionIconTag(bestIAP.GetFirstItemID()), new string[]
			{
				bestIAP.GetFirstItemAmount().ToString()
			})
		});
		hashtable.Add("ButtonActive", new bool[]
		{
			true
		});
		hashtable.Add("CloseAction", new System.Action(CloseRespawnPopup));
		hashtable.Add("CreatedAction", new System.Action<GameObject>(delegate(GameObject g)
		{
			g.transform.parent = BaseLoader.instance.loaderCameraTr;
			g.transform.localPosition = new Vector3(0f, 0f, 0.9f);
		}));
		PopupHelper.CreatePopup(17, hashtable, true, null);
	}

}
