/*
 * Runs a slide-in promo panel that offers a rewarded video for gold or diamonds, or a share
 * reward. Refresh runs when the item bar changes, when a popup fade ends, and when the show, ad or
 * ready flags change. It hides the panel when any condition fails; otherwise TryShowing picks a
 * slider type, sets the reward ID, amount and text, and Show or Hide tweens the panel. PlayVideoAd
 * registers HandleShowResult, which grants the stored reward after a successful video.
 */
using System;
using MIVEFEN;
using MIVEFEN.ProjectModificators;
using UnityEngine;
using MIVEFEN.MoPubLib;

public class InstantVideo : MonoBehaviour
{
	private static InstantVideo instance;

	public float leftStartX;

	public float xLeftMoveOffset;
	public float yMoveOffset;

	/// <summary>
	/// shown is set only when a tween finishes, while isVisible changes as soon as Show or Hide
	/// starts.
	/// </summary>
	public bool shown;

	public bool isMoving;

	private GameObject targetAnchor;

	private Vector3 initPos;

	public ButtonNew sliderButton;

	public bool canShow;

	public bool hasAd;

	private bool isVisible;

	/// <summary>
	/// Set while a popup fade is active; Refresh does nothing until it clears.
	/// </summary>
	private bool lockState;

	[RXDivider("SNIPER")]
	private int videoRewardID;

	private int videoRewardAmount;

	public StringLabel textTop;

	public SliderType type;

	public StringIconLabel sliderText;

	public bool isReady;

	public static InstantVideo Instance
	{
		get
		{
			if (instance == null)
			{
				instance = UnityEngine.Object.FindObjectOfType<InstantVideo>();
			}
			return instance;
		}
	}

	public enum SliderType
	{
		None,
		DiamondSlider,
		GoldSlider,
		ShareFBSlider,
		ShareTwitterSlider
	}

	public bool IsMenu
	{
		get
		{
			if (GameStatusHolder.gameStatus == GameStatus.Menu)
			{
				// Only the Main, Map and Daily menu pages count.
				return Global.ActivePage == Global.MenuPages.Main || Global.ActivePage == Global.MenuPages.Map || Global.ActivePage == Global.MenuPages.Daily;
			}
			return false;
		}
	}

	public bool profileVisible
	{
		get
		{
			if (MainMenuController.instance == null)
			{
				return false;
			}
			return MainMenuController.instance.profile.isActive;
		}
	}

	public bool IsReadyToShow
	{
		get
		{
			if (!isReady || profileVisible || !IsMenu)
			{
				return false;
			}
			if (PopupHelper.Instance.anyPopupActive)
			{
				return false;
			}
			if (PopupHelper.popupAnimationCount > 0)
			{
				return false;
			}
			if (ItemBar.barVisible)
			{
				return false;
			}
			return true;
		}
	}

	public static int GetMovieGold()
	{
		// The key includes the last unlocked map, so map 3 reads "SliderGold_Tier3".
		return ModificatorsManager.Instance.GetInt("SliderGold_Tier" + PlayerData.LastUnlockedMap);
	}

	public static int GetMovieDiamond()
	{
		return ModificatorsManager.Instance.GetInt("SliderDiamonds");
	}

	public static int GetShareGold()
	{
		return ModificatorsManager.Instance.GetInt("ShareReward_Tier" + PlayerData.LastUnlockedMap);
	}

	private void Awake()
	{
		instance = this;
		// The panel's parent survives scene loads, and the static event handlers below stay
		// attached until OnDestroy.
		UnityEngine.Object.DontDestroyOnLoad(base.transform.parent.gameObject);
		ItemBar.stateChanged += Refresh;
		PopupHelper.onFadeActivated += LockState;
		PopupHelper.onFadeDeactivated += UnlockState;
		targetAnchor = new GameObject("TargetAnchor");
		targetAnchor.transform.parent = base.transform.parent.transform;
		// The panel is moved to leftStartX before initPos is captured, so initPos is the hidden
		// position that Hide returns to.
		base.transform.SetXLocal(leftStartX);
		initPos = base.transform.position;
		// Ties the slider button's clickability to the same conditions Refresh uses, plus the
		// panel being visible.
		sliderButton.canClick = CanRunAction;
	}

	public bool CanRunAction()
	{
		return canShow && IsReadyToShow && hasAd && AdManager.IsRewardedVideoReady() && isVisible;
	}

	private void LockState()
	{
		lockState = true;
	}

	private void UnlockState()
	{
		lockState = false;
		// Reruns Refresh after the lock clears, to apply any changes it ignored while locked.
		Refresh();
	}

	private void OnDestroy()
	{
		// Static events would otherwise keep calling into this destroyed object.
		ItemBar.stateChanged -= Refresh;
		PopupHelper.onFadeActivated -= LockState;
		PopupHelper.onFadeDeactivated -= UnlockState;
	}

	public void SetCanShow(bool canShow)
	{
		if (!canShow)
		{
			CancelInvoke("CheckStateAfterClose");
		}
		this.canShow = canShow;
		Refresh();
	}

	public void SetHasAd(bool hasAd)
	{
		this.hasAd = hasAd;
		Refresh();
	}

	public void Refresh()
	{
		if (lockState)
		{
			return;
		}
		if (!canShow || !IsReadyToShow || !hasAd || !AdManager.IsRewardedVideoReady())
		{
			if (isVisible)
			{
				// The panel snaps away instantly when the item bar is visible, and slides away
				// otherwise.
				Hide(ItemBar.barVisible);
			}
			return;
		}
		type = TryShowing();
		switch (type)
		{
		case SliderType.None:
			if (isVisible)
			{
				Hide(false);
			}
			break;
		case SliderType.DiamondSlider:
		case SliderType.GoldSlider:
		case SliderType.ShareFBSlider:
		case SliderType.ShareTwitterSlider:
			// If the panel is already visible, TryShowing has still updated its text and reward,
			// but it is not shown again.
			if (!isVisible)
			{
				Show();
			}
			break;
		}
	}

	public void Show()
	{
		isVisible = true;
		// Stops any running tween so a pending hide does not fight this show.
		iTween.Stop(base.gameObject);
		targetAnchor.transform.position = new Vector3(initPos.x + xLeftMoveOffset, initPos.y + yMoveOffset, initPos.z);
		iTween.MoveTo(base.gameObject, iTween.Hash("position", targetAnchor.transform.position, "time", 0.6f, "easetype", iTween.EaseType.easeOutCirc, "oncompletetarget", base.gameObject, "oncomplete", "SetVisibleState", "oncompleteparams", true));
		isMoving = true;
	}

	public void Hide(bool instant)
	{
		iTween.Stop(base.gameObject);
		isVisible = false;
		if (!instant)
		{
			iTween.Stop(base.gameObject);
			targetAnchor.transform.position = new Vector3(initPos.x, initPos.y, initPos.z);
			iTween.MoveTo(base.gameObject, iTween.Hash("position", initPos, "time", 0.6f, "easetype", iTween.EaseType.easeInCirc, "oncompletetarget", base.gameObject, "oncomplete", "SetVisibleState", "oncompleteparams", false));
			isMoving = true;
		}
		else
		{
			base.gameObject.transform.position = initPos;
		}
	}

	private void SetVisibleState(bool state)
	{
		shown = state;
		isMoving = false;
	}

	public void PlayVideoAd()
	{
		AdManager.SetOnVideoEnded(HandleShowResult);
		PlayVideo();
	}

	public void PlayVideo()
	{
		// The panel snaps back to initPos before the ad plays.
		Hide(true);
		AdManager.PlayRewardedVideo();
	}

	public static void CanShowPromo(bool canShow)
	{
		// Uses Unity's object truth test, so nothing happens if no instance exists.
		if ((bool)Instance)
		{
			Instance.SetCanShow(canShow);
		}
	}

	public static void SetReady(bool isReady)
	{
		Instance.isReady = isReady;
		Instance.Refresh();
	}

	public static void HandleShowResult(bool result)
	{
		if (result)
		{
			// TryShowing sets ID 1 (diamonds) or 3 (gold). IDs 4 to 6 add an item, 7 adds one
			// energy, and any other ID or a failed video grants nothing.
			switch (Instance.videoRewardID)
			{
			case 1:
				ShopController.ChangeDiamondBalance(Instance.videoRewardAmount, true, true);
				break;
			case 3:
				ShopController.ChangeGoldBalance(Instance.videoRewardAmount, 1f, true, true);
				break;
			case 4:
			case 5:
			case 6:
				PlayerData.AddToItemWithBar(Instance.videoRewardID, Instance.videoRewardAmount, true);
				break;
			case 7:
				PlayerData.AddEnergy(1);
				TopBarController.instance.UpdateEnergy();
				break;
			}
		}
	}

	public bool LastShareFB()
	{
		return true;
	}

	public bool LastShareTwitter()
	{
		return true;
	}

	private bool GoldSliderConditions()
	{
		if (hasAd && GlobalHelper.BestGunCashCondition())
		{
			return true;
		}
		if (hasAd)
		{
			// Gold is offered when gold is below diamonds times the multiplier. For example, 500
			// gold and 10 diamonds with a multiplier of 100 gives 500 < 1000.
			return PlayerData.gold < PlayerData.diamonds * ModificatorsManager.Instance.GetInt("DiamondGoldMult");
		}
		return false;
	}

	private bool DiamondSliderConditions()
	{
		if (hasAd && PlayerData.diamonds < GlobalHelper.GetBoostsMinPrice())
		{
			return true;
		}
		if (hasAd)
		{
			// This is the complement of the gold rule's second test, so with hasAd set, one of the
			// two video rules always holds, and gold is checked first.
			return PlayerData.diamonds * ModificatorsManager.Instance.GetInt("DiamondGoldMult") <= PlayerData.gold;
		}
		return false;
	}

	private bool ShareFBConditions()
	{
		return !hasAd && LastShareFB();
	}

	private bool ShareTwitterConditions()
	{
		return !hasAd && LastShareTwitter();
	}

	public SliderType TryShowing()
	{
		if (!Global.dataLoaded)
		{
			// Until data is loaded, Refresh is retried after a second, and None is returned, which
			// hides the panel if it is visible.
			Invoke("Refresh", 1f);
			return SliderType.None;
		}
		if (GoldSliderConditions())
		{
			videoRewardID = 3;
			videoRewardAmount = GetMovieGold();
			textTop.Clear();
			sliderText.ReplaceIconTagInString(StringManager.GetData("slider_watch_video_gold", IntExtensions.ToStringCurrency(videoRewardAmount)));
			return SliderType.GoldSlider;
		}
		if (DiamondSliderConditions())
		{
			videoRewardID = 1;
			videoRewardAmount = GetMovieDiamond();
			textTop.Clear();
			sliderText.ReplaceIconTagInString(StringManager.GetData("slider_watch_video_diamonds", IntExtensions.ToStringCurrency(videoRewardAmount)));
			return SliderType.DiamondSlider;
		}
		if (ShareFBConditions())
		{
			// Share sliders grant gold through ID 3, using the share reward amount instead of the
			// video amount.
			videoRewardID = 3;
			videoRewardAmount = GetShareGold();
			textTop.UpdateTextAndSize(StringManager.GetData("slider_share"));
			sliderText.ReplaceIconTagInString(StringManager.GetData("videoSliderGold", IntExtensions.ToStringCurrency(videoRewardAmount)));
			return SliderType.ShareFBSlider;
		}
		if (ShareTwitterConditions())
		{
			videoRewardID = 3;
			videoRewardAmount = GetShareGold();
			textTop.UpdateTextAndSize(StringManager.GetData("slider_tweet"));
			sliderText.ReplaceIconTagInString(StringManager.GetData("videoSliderGold", IntExtensions.ToStringCurrency(videoRewardAmount)));
			return SliderType.ShareTwitterSlider;
		}
		return SliderType.None;
	}
}
