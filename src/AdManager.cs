/*
 * Sets up the ad plugin with ad unit ids read from ParameterManager. It then routes rewarded-video
 * and interstitial events to the InstantVideo widget and to a single static result callback.
 * Callers store that callback, and optionally a reward id and amount, through SetOnVideoEnded
 * before calling PlayRewardedVideo or PlayRewardedVideoDelayed. The shown event reports true and
 * the failed-to-play event reports false. HandleVideoReward can serve as that callback to grant
 * the stored reward. After a rewarded video or an interstitial is dismissed, showing is allowed
 * again two seconds later.
 */
using System;
using MIVEFEN.MoPubLib;
using MIVEFEN.ProjectPluginParameters;
using UnityEngine;

public class AdManager : AdManagerBase<AdManager>
{
	/// <summary>
	/// Only one callback is held. Each SetOnVideoEnded call replaces the last, and firing does not
	/// clear it, so a later shown or failed event calls it again.
	/// </summary>
	private static Action<bool> onRewardedVideoEnded;

	/// <summary>
	/// Both reward fields start at -1, and HandleVideoReward grants nothing for that value because
	/// no case matches it.
	/// </summary>
	public int rewardedVideoRewardID = -1;

	public int rewardedVideoRewardAmount = -1;

	public override void Init()
	{
		int fullscreenFrequency = 2;
		string fsAdUnitId = ParameterManager.Instance.Get("ads_mopub_fs_entry");
		string fsInLevelAdUnitId = ParameterManager.Instance.Get("ads_mopub_fs_ingame");
		string rewardedAdUnitId = ParameterManager.Instance.Get("ads_mopub_fs_video");
		string nativeAdUnitId = string.Empty;
		string bgAdUnitId = string.Empty;
		bool logging = true;
		bool disableRewardedVideo = false;
		bool disableInterstitial = false;
		bool disableFSNonRewardedVideoAds = false;
		// Event listeners are attached only after the base Init has run, and the standard banner
		// is created last.
		Init(fullscreenFrequency, fsAdUnitId, fsInLevelAdUnitId, rewardedAdUnitId, nativeAdUnitId, bgAdUnitId, logging, disableRewardedVideo, disableInterstitial, disableFSNonRewardedVideoAds);
		ListenToRewardedVideoEvents();
		AdManagerBase<AdManager>.CreateStandardBanner();
	}

	private void ListenToRewardedVideoEvents()
	{
		AdManagerBase<AdManager>.RewardedVideoReceivedEvent += new Action(RewardedVideoReceived);
		AdManagerBase<AdManager>.RewardedVideoReceiveFailedEvent += new Action(RewardedVideoReceiveFailed);
		AdManagerBase<AdManager>.RewardedVideoDismissedEvent += new Action(RewardedVideoDismissed);
		AdManagerBase<AdManager>.RewardedVideoShownEvent += new Action(RewardedVideoShown);
		AdManagerBase<AdManager>.RewardedVideoFailedToPlayEvent += new Action(RewardedVideoFailedToPlay);

		AdManagerBase<AdManager>.NetworkStateChangedEvent += new Action<bool>(NetworkStateChanged);

		AdManagerBase<AdManager>.InterstitialDismissedEvent += new Action(InterstitialDismissed);
	}

	private void RewardedVideoReceived()
	{
		// Both the received and the receive-failed events re-query readiness, so the widget's
		// has-ad flag follows the plugin's state rather than which event fired.
		InstantVideo.Instance.SetHasAd(AdManagerBase<AdManager>.IsRewardedVideoReady());
	}

	private void RewardedVideoReceiveFailed()
	{
		InstantVideo.Instance.SetHasAd(AdManagerBase<AdManager>.IsRewardedVideoReady());
	}

	private void RewardedVideoDismissed()
	{
		// The refresh runs two seconds later through Invoke by method name, so the string must
		// match RefreshRewardedVideo. ResetStateForVungle cancels this pending call.
		Invoke("RefreshRewardedVideo", 2f);
	}

	private void RewardedVideoShown()
	{
		if (onRewardedVideoEnded != null)
		{
			onRewardedVideoEnded(true);
		}
	}

	public static void PlayRewardedVideoDelayed()
	{
		Global.inputEnabled = false;
		Global.animationCounter++;
		// The video itself starts 0.5 seconds later through CoroutineManager.
		CoroutineManager.RunDelayed(0.5f, PlayRewardedVideo);
		Global.inputEnabled = true;
		Global.DecreaseAnimationCounter();
	}

	public static void PlayRewardedVideo()
	{
		AdManagerBase<AdManager>.ShowRewardedVideo();
	}

	private void RewardedVideoFailedToPlay()
	{
		if (onRewardedVideoEnded != null)
		{
			onRewardedVideoEnded(false);
		}
	}

	public void NetworkStateChanged(bool connectionAvailable)
	{
		InstantVideo instance = InstantVideo.Instance;
		if (instance != null)
		{
			if (!connectionAvailable)
			{
				instance.SetCanShow(false);
			}
			else
			{
				instance.SetCanShow(true);
			}
		}
	}

	/// <summary>
	/// Grants the stored reward only on success. IDs 1 and 3 add diamonds or gold, 4 to 6 add to
	/// PlayerData items 0 to 2, and 7 adds energy. Any other ID grants nothing.
	/// </summary>
	public static void HandleVideoReward(bool result)
	{
		if (result)
		{
			switch (AdManagerBase<AdManager>.Instance.rewardedVideoRewardID)
			{
			case 1:
				ShopController.ChangeDiamondBalance(AdManagerBase<AdManager>.Instance.rewardedVideoRewardAmount);
				break;
			case 3:
				ShopController.ChangeGoldBalance(AdManagerBase<AdManager>.Instance.rewardedVideoRewardAmount, 1f);
				break;
			case 4:
			case 5:
			case 6:
				PlayerData.AddToItemWithBar(AdManagerBase<AdManager>.Instance.rewardedVideoRewardID - 4, AdManagerBase<AdManager>.Instance.rewardedVideoRewardAmount);
				break;
			case 7:
				PlayerData.AddEnergy(AdManagerBase<AdManager>.Instance.rewardedVideoRewardAmount);
				// Energy is the only reward that also refreshes the top bar here.
				TopBarController.instance.UpdateEnergy();
				break;
			}
		}
	}

	public static bool AdsAvailable
	{
		get
		{
			// A missing key defaults to 1, so ads count as available until the setter stores
			// false.
			return PlayerPrefs.GetInt("AdsAvailable", 1) == 1;
		}
		set
		{
			int val = (value ? 1 : 0);
			PlayerPrefs.SetInt("AdsAvailable", val);
			// The value is saved to PlayerPrefs at once and also mirrored into the prefs
			// container.
			PlayerPrefs.Save();
			PlayerPrefsController.prefsContainer.AdsAvailable = value;
		}
	}

	private void RefreshRewardedVideo()
	{
		InstantVideo.Instance.SetCanShow(true);
	}

	private void InterstitialDismissed()
	{
		Invoke("RefreshRewardedVideo", 2f);
	}

	private void ResetStateForVungle()
	{
		CancelInvoke("RefreshRewardedVideo");
	}

	public static void SetOnVideoEnded(Action<bool> handleShowResult)
	{
		onRewardedVideoEnded = handleShowResult;
	}

	public static void SetOnVideoEnded(Action<bool> handleShowResult, int rewardID, int rewardAmount)
	{
		// Unlike the one-argument overload, this one also records the reward that
		// HandleVideoReward grants. The one-argument form leaves any earlier reward values in
		// place.
		Instance.rewardedVideoRewardAmount = rewardAmount;
		Instance.rewardedVideoRewardID = rewardID;
		onRewardedVideoEnded = handleShowResult;
	}
}
