/*
 * Runs the daily-reward popup: it works out the streak day, fills the card, lets the player page
 * through days, and grants the reward on claim. Init must come first, because it loads
 * DailyItemsHelper's stored tier and date and sets dailyHolder, the object every page flip
 * rotates. ShowDailyC sets actualDay (the day on screen) and currentDay (the claimable day).
 * Paging flips the card a quarter turn while frontFake shows the other face, and the iTween
 * oncomplete Swap methods finish each flip. Global.animationCounter rises when these animations
 * start and falls in the Swap callbacks, and Claim does nothing while it is above zero. The static
 * half books reward notifications on focus loss or quit.
 */
using System;
using System.Collections;
using MIVEFEN.ProjectModificators;
using UnityEngine;

public class DailyItemController : MonoBehaviour, ILangUpdatable
{
	/// <summary>
	/// Backing field kept between 1 and the number of daily items by the rewardDay setter.
	/// </summary>
	private int _rewardDay;

	public AnimationManager animationManager;

	public SpriteRenderer rewardImage1;

	public SpriteRenderer rewardImage2;

	public StringLabel rewardName1;

	public StringLabel rewardName2;

	public StringLabel dayText;

	public SpriteRenderer shineRenderer;

	public GameObject particles;

	private DailyItem item;

	private bool claimed;

	public BasicButton claimBtn;

	public Transform mainObject;

	public AnimationCurve scaleCurve;

	public AnimationCurve glowCurve;

	public SpriteRenderer glow;

	public ParticleSystem leafs;

	public GameObject front;

	private GameObject dailyHolder;

	public GameObject frontFake;

	public SpriteRenderer rewardImage1Fake;

	public SpriteRenderer rewardImage2Fake;

	public StringLabel rewardName1Fake;

	public StringLabel rewardName2Fake;

	public StringLabel dayTextFake;

	public BasicButton claimBtnFake;

	public PaginationButton prevBtn;

	public PaginationButton nextBtn;

	/// <summary>
	/// Day whose rewards are currently on the card; paging moves it, and it differs from currentDay
	/// when the player browses.
	/// </summary>
	private int actualDay;

	/// <summary>
	/// Day that can actually be claimed today; paging never changes it.
	/// </summary>
	private int currentDay;

	public bool isActive;

	public bool glowActive;

	public GameObject holder;

	/// <summary>
	/// Page made active once the claim animation starts.
	/// </summary>
	private global::Global.MenuPages postClaimState;

	public int rewardDay
	{
		get
		{
			return _rewardDay;
		}
		set
		{
			_rewardDay = Mathf.Clamp(value, 1, GameDataHolder.dailyItems.Count);
		}
	}

	public static bool IsClaimedToday()
	{
		string lastDailyRewardClaimDate = PlayerPrefsController.prefsContainer.lastDailyRewardClaimDate;
		DateTime result = default(DateTime);
		// A missing claim date counts as not claimed.
		if (string.IsNullOrEmpty(lastDailyRewardClaimDate))
		{
			return false;
		}
		if (DateTime.TryParse(lastDailyRewardClaimDate, out result))
		{
			// TotalDays is truncated, so a claim 23 hours ago counts as today even if it was
			// yesterday on the calendar, and one 30 hours ago gives 1 and returns false.
			if ((int)(DateTime.Now - result).TotalDays >= 1)
			{
				return false;
			}
			return true;
		}
		return false;
	}

	public static void SetupNotif()
	{
		AppStateEventDispatcher.WillLoseFocus += GameLoseFocus;
		AppStateEventDispatcher.WillQuit += SetNotification;
	}

	private static void NotificationDays1()
	{
		int @int = ModificatorsManager.Instance.GetInt("DailyRewardNotifHour");
		// Booked only when today's configured hour has not yet been reached; otherwise nothing is
		// scheduled for the first day.
		if (DateTime.Now.Hour < @int)
		{
			NotificationMain.Instance.CreateNotification(DateTime.Now.Date.AddHours(@int), StringManager.Get("notificationTitle_daily_reward"), StringManager.Get("notificationDesc_daily_reward"), 10);
		}
	}

	private static void NotificationDays2to6(int dayToAdd)
	{
		int @int = ModificatorsManager.Instance.GetInt("DailyRewardNotifHour");
		// With dayToAdd 0 the alert is for today and is skipped once the hour is past; during the
		// configured hour itself (Hour equal), it is still booked.
		if (dayToAdd == 0 && DateTime.Now.Hour > @int)
		{
			return;
		}
		NotificationMain.Instance.CreateNotification(DateTime.Now.Date.AddDays(dayToAdd).AddHours(@int), StringManager.Get("notificationTitle_daily_reward"), StringManager.Get("notificationDesc_daily_reward"), 11);
	}

	private static void NotificationDay6Plus(int dayToAdd)
	{
		int @int = ModificatorsManager.Instance.GetInt("DailyRewardNotifHour");
		if (dayToAdd == 0 && DateTime.Now.Hour > @int)
		{
			return;
		}
		NotificationMain.Instance.CreateNotification(DateTime.Now.Date.AddDays(dayToAdd).AddHours(@int), StringManager.Get("notificationTitle_daily_reward_after6"), StringManager.Get("notificationDesc_daily_reward_after6"), 12);
	}

	private static void SetNotification()
	{
		string lastDailyRewardClaimDate = PlayerPrefsController.prefsContainer.lastDailyRewardClaimDate;
		DateTime result = default(DateTime);
		// No recorded claim means a first-day alert; an unparseable date schedules nothing.
		if (string.IsNullOrEmpty(lastDailyRewardClaimDate))
		{
			NotificationDays1();
		}
		else if (DateTime.TryParse(lastDailyRewardClaimDate, out result))
		{
			if ((int)(DateTime.Now - result).TotalDays >= 1)
			{
				// Not claimed for a day or more: today's alert uses the after-six-days text once
				// six days have passed since the streak's first day.
				if ((DateTime.Now - DailyItemsHelper.GetFirstDayDate()).TotalDays >= 6.0)
				{
					NotificationDay6Plus(0);
				}
				else
				{
					NotificationDays2to6(0);
				}
			}
			else if ((DateTime.Now - DailyItemsHelper.GetFirstDayDate()).TotalDays >= 5.0)
			{
				NotificationDay6Plus(1);
			}
			else
			{
				NotificationDays2to6(1);
			}
		}
	}

	private static void GameLoseFocus()
	{
		SetNotification();
	}

	public void Init(global::Global.MenuPages state)
	{
		postClaimState = state;
		DailyItemsHelper.Init();
		dailyHolder = base.gameObject;
	}

	public void RefreshText()
	{
		dayText.UpdateTextAndSize(StringManager.GetData("daily_reward_day_x", item.day.ToString()));
	}

	public void OnEnable()
	{
		LangChangeHandler.Register(this);
	}

	public void OnDisable()
	{
		LangChangeHandler.Unregister(this);
		isActive = false;
	}

	public IEnumerator ShowDailyC()
	{
		// The value of an assignment is the assigned value, not the property getter, so actualDay
		// and currentDay get the raw tier while rewardDay is clamped. With tier 10 and 7 items,
		// the card shows item 7 labelled day 10.
		actualDay = (currentDay = (rewardDay = DailyItemsHelper.GetRewardTier()));
		bool showDaily = false;
		// A tier of -1 or 0 (already claimed, or the last date in the future) hides the popup and
		// marks it claimed.
		if (actualDay < 1)
		{
			if (actualDay == -1)
			{
				base.gameObject.SetActive(false);
				claimed = true;
			}
			else
			{
				base.gameObject.SetActive(false);
				claimed = true;
			}
		}
		else
		{
			item = GameDataHolder.dailyItems[Mathf.Clamp(rewardDay, 1, GameDataHolder.dailyItems.Count)];
			rewardImage1.sprite = PersistentSingleton<SpriteManager>.Instance.GetLargeDiamondReward();
			rewardName1.UpdateText("+ " + item.rewardQuant1);
			rewardImage2.sprite = PersistentSingleton<SpriteManager>.Instance.GetUsableItem(item.rewardID2);
			rewardName2.UpdateText("+ " + item.rewardQuant2);
			dayText.UpdateTextAndSize(StringManager.GetData("daily_reward_day_x", actualDay.ToString()));
			showDaily = true;
		}
		if (showDaily)
		{
			global::Global.ActivePage = global::Global.MenuPages.Daily;
			// Waits for all running animations to finish before the popup appears.
			while (global::Global.animationCounter > 0)
			{
				yield return null;
			}
			holder.SetActive(true);
			isActive = true;
			PopupHelper.ShowDailyPopup(animationManager.dailyReward);
			FlowManager.SelectHighestPriorityItem();
		}
		else
		{
			// No popup: once global popup animations settle, a special offer is tried first, and
			// sliders are re-enabled after 0.1 s (by method name through Invoke) or at once after
			// the top popup is closed.
			CoroutineManager.LaunchSafe(global::Global.CheckGlobalPopupAnimCnt, delegate
			{
				if (SpecialOfferManager.TryShowMenuPopupResults())
				{
					Invoke("EnableSliders", 0.1f);
				}
				else
				{
					PopupHelper.TryClosePopup(true, "SlideOutTopPopup", false);
					EnableSliders();
				}
			});
			yield break;
		}
		// Parks the fake face at its side position and angle so that later flips start from a
		// known pose.
		frontFake.transform.localPosition = new Vector3(0.66f, 0f, 0f);
		frontFake.transform.localRotation = Quaternion.Euler(0f, 270f, 0f);
		if (claimed)
		{
			claimBtn.ChangeState(false);
			claimBtn.pulse.particlesEnabled = false;
			claimBtn.pulse.enabled = false;
			particles.gameObject.SetActive(false);
			glow.material.SetColor("_Color", new Color(1f, 1f, 1f, 0f));
		}
		else
		{
			StartCoroutine("Glow");
		}
		yield return new WaitForSeconds(0.1f);
		// GetLastDay is the larger of currentDay and the item count, so a streak longer than the
		// list can still be paged up to its own day.
		if (actualDay == GetLastDay() && !nextBtn.isGray)
		{
			nextBtn.isGray = true;
			nextBtn.ChangeState(false);
		}
		if (actualDay == 1 && !prevBtn.isGray)
		{
			prevBtn.isGray = true;
			prevBtn.ChangeState(false);
		}
	}

	private void EnableSliders()
	{
		InstantVideo.SetReady(true);
		SpecialOfferSlider.SetCanShow(true);
	}

	public void Claim()
	{
		// Taps are ignored while any animation or popup animation runs.
		if (global::Global.animationCounter > 0 || PopupHelper.popupAnimationCount > 0)
		{
			return;
		}
		// The claim date is written on every accepted tap, even when the reward was already taken.
		PlayerPrefsController.prefsContainer.lastDailyRewardClaimDate = DateTime.Now.ToString();
		PlayerData.Save();
		if (!claimed)
		{
			// The first claim also advances the tutorial from the claim-reward step.
			if (!TutorialManager.StepIsDone(TutorialStep.ClaimReward))
			{
				SwrveEventsController.SendEventOnce("tutorial.menu.step13_daily_rewards_claim");
				TutorialManager.ChangeStep(TutorialStep.GoToWeaponMenu);
				TutorialManager.Save(false);
			}
			claimed = true;
			PlayerPrefsController.prefsContainer.lastDailyDate = DateTime.Now.ToString();
			// Storing currentDay as the last tier lets the next GetRewardTier continue the streak
			// from it.
			PlayerPrefsController.prefsContainer.lastDailyRewardTier = currentDay;
			PlayerData.Save();
			CheckDay();
			return;
		}
		// When already claimed, a tap only slides the paginator buttons out.
		global::Global.animationCounter += 2;
		CoroutineManager.LaunchCoroutine(animationManager.dailyRewardPrev.PlayAnimationDelayed("PaginatorLeftSlideOut"));
		CoroutineManager.LaunchCoroutine(animationManager.dailyRewardNext.PlayAnimationDelayed("PaginatorRightSlideOut"));
	}

	private void CheckDay()
	{
		// If the player has paged away, the card flips back to the claimable day first; the flip's
		// oncomplete (SwapNextAndClaim or SwapPrevAndClaim) then starts ClaimAnim.
		if (actualDay != currentDay)
		{
			if (actualDay < currentDay)
			{
				NextDaily(currentDay);
			}
			else
			{
				PrevDaily(currentDay);
			}
		}
		else
		{
			StartCoroutine(ClaimAnim());
		}
	}

	private IEnumerator ClaimAnim()
	{
		global::Global.animationCounter += 2;
		global::Global.ActivePage = postClaimState;
		StartCoroutine(Shine());
		StartCoroutine("HideGlow");
		leafs.Play();
		// Diamonds are granted 0.3 s after the shine starts, and the usable item 0.4 s after that.
		yield return new WaitForSeconds(0.3f);
		ShopController.ChangeDiamondBalance(item.rewardQuant1, true);
		isActive = false;
		PopupHelper.ClosePopup();
		CoroutineManager.LaunchCoroutine(animationManager.dailyRewardPrev.PlayAnimationDelayed("PaginatorLeftSlideOut"));
		CoroutineManager.LaunchCoroutine(animationManager.dailyRewardNext.PlayAnimationDelayed("PaginatorRightSlideOut"));
		yield return new WaitForSeconds(0.4f);
		// The item index passed is rewardID2 minus 4.
		PlayerData.AddToItemWithBar(item.rewardID2 - 4, item.rewardQuant2);
		CoroutineManager.LaunchSafe(global::Global.CheckAnimCnt, SpecialOfferManager.TryShowMenuPopup);
		InstantVideo.SetReady(true);
		SpecialOfferSlider.SetCanShow(true);
	}

	/// <summary>
	/// Loops until claimed. Each frame adds half of deltaTime to t, so the glow curve repeats every
	/// two seconds, wrapping from 1 back to 0.
	/// </summary>
	private IEnumerator Glow()
	{
		glowActive = true;
		// The pulse and glow start half a second after the popup opens.
		yield return new WaitForSeconds(0.5f);
		claimBtn.pulse.enabled = true;
		glow.gameObject.SetActive(true);
		float t = 0f;
		Color col = new Color(1f, 1f, 1f, 1f);
		while (!claimed)
		{
			col.a = glowCurve.Evaluate(t);
			glow.material.SetColor("_Color", col);
			t += Time.deltaTime / 2f;
			if (t > 1f)
			{
				t = 0f;
			}
			yield return null;
		}
		glowActive = false;
	}

	private IEnumerator HideGlow()
	{
		// If no glow is running there is nothing to fade.
		if (!glowActive)
		{
			yield break;
		}
		// Stopping by name works because Glow is always started by its string name.
		StopCoroutine("Glow");
		float counter = 1f;
		Color col = new Color(1f, 1f, 1f, 1f);
		while (counter > 0f)
		{
			col.a = counter;
			glow.material.SetColor("_Color", col);
			// Alpha falls from 1 to 0 over half a second; it is then set to exactly 0, since the
			// last step can leave a small positive or negative value.
			counter -= Time.deltaTime / 0.5f;
			yield return null;
		}
		col = new Color(1f, 1f, 1f, 0f);
		glow.material.SetColor("_Color", col);
		glowActive = false;
	}

	private IEnumerator Shine()
	{
		float t = 0f;
		shineRenderer.gameObject.SetActive(true);
		shineRenderer.material.SetFloat("_Progress", 1.8f);
		shineRenderer.material.SetFloat("_Alpha", 0.3f);
		// Runs for 0.3 s. The scale follows scaleCurve, the shine's _Progress sweeps from 1.8 to
		// -0.2, and the claim button's grayscale rises from 0 to 1.
		while (t < 1f)
		{
			float num = scaleCurve.Evaluate(t);
			mainObject.localScale = new Vector3(num, num, 1f);
			shineRenderer.material.SetFloat("_Progress", 1.8f - t * 2f);
			claimBtn.button.material.SetFloat("_GrayscaleFactor", t);
			t += Time.deltaTime / 0.3f;
			yield return null;
		}
		shineRenderer.gameObject.SetActive(false);
	}

	/// <summary>
	/// Flip used by CheckDay to return to the claimable day; SetDailyData loads that day into the
	/// fake face before the quarter turn.
	/// </summary>
	public void NextDaily(int day)
	{
		actualDay = day;
		global::Global.animationCounter++;
		if (actualDay == GetLastDay() && !nextBtn.isGray)
		{
			nextBtn.isGray = true;
			nextBtn.ChangeState(false);
		}
		if (prevBtn.isGray)
		{
			prevBtn.ChangeState(true);
		}
		SetDailyData();
		// iTween RotateBy counts amounts in full turns, so 0.25 is a 90-degree flip.
		iTween.RotateBy(dailyHolder, iTween.Hash("amount", new Vector3(0f, 0.25f, 0f), "time", 0.6f, "easetype", iTween.EaseType.easeInOutCubic, "oncomplete", "SwapNextAndClaim", "oncompletetarget", base.gameObject));
	}

	/// <summary>
	/// Loads actualDay's rewards into the real face; the clamp keeps day numbers past the list on
	/// its last item.
	/// </summary>
	private void SetRewardData()
	{
		DailyItem dailyItem = GameDataHolder.dailyItems[Mathf.Clamp(actualDay, 1, GameDataHolder.dailyItems.Count)];
		rewardImage1.sprite = PersistentSingleton<SpriteManager>.Instance.GetLargeDiamondReward();
		rewardName1.UpdateText("+ " + dailyItem.rewardQuant1);
		rewardImage2.sprite = PersistentSingleton<SpriteManager>.Instance.GetUsableItem(dailyItem.rewardID2);
		rewardName2.UpdateText("+ " + dailyItem.rewardQuant2);
		dayText.UpdateTextAndSize(StringManager.GetData("daily_reward_day_x", actualDay.ToString()));
	}

	/// <summary>
	/// Flip back towards currentDay, ending in SwapPrevAndClaim.
	/// </summary>
	public void PrevDaily(int day)
	{
		actualDay = day;
		global::Global.animationCounter++;
		if (actualDay == 1 && !prevBtn.isGray)
		{
			prevBtn.isGray = true;
			prevBtn.ChangeState(false);
		}
		if (nextBtn.isGray)
		{
			nextBtn.ChangeState(true);
		}
		// The fake face takes the old contents while the real face gets the new day and starts at
		// 90 degrees. Rotating by -90 degrees brings it back to 0, so the new day turns into view.
		frontFake.SetActive(true);
		claimBtnFake.SetButtonActiveInstant(claimBtn.btnEnabled);
		// The claim button and glow are switched on only when the target day is the claimable one.
		if (currentDay == actualDay)
		{
			claimBtn.SetButtonActiveInstant(true);
			StopCoroutine("Glow");
			StartCoroutine("Glow");
		}
		else
		{
			claimBtn.SetButtonActiveInstant(false);
			StopCoroutine("HideGlow");
			StartCoroutine("HideGlow");
		}
		rewardImage1Fake.sprite = PersistentSingleton<SpriteManager>.Instance.GetLargeDiamondReward();
		rewardName1Fake.UpdateText(rewardName1.display.text);
		rewardImage2Fake.sprite = rewardImage2.sprite;
		rewardName2Fake.UpdateText(rewardName2.display.text);
		dayTextFake.UpdateTextAndSize(new StringData(dayText.display.text, StringManager.GetData("daily_reward_day_x").sizeMod));
		SetRewardData();
		dailyHolder.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
		iTween.RotateBy(dailyHolder, iTween.Hash("amount", new Vector3(0f, -0.25f, 0f), "time", 0.6f, "easetype", iTween.EaseType.easeInOutCubic, "oncomplete", "SwapPrevAndClaim", "oncompletetarget", base.gameObject));
	}

	private int GetLastDay()
	{
		return Mathf.Max(currentDay, GameDataHolder.dailyItems.Count);
	}

	/// <summary>
	/// Page forward one day. A day of 0 is treated as 1, and the call stops at GetLastDay.
	/// </summary>
	public void NextDaily()
	{
		if (actualDay == 0)
		{
			actualDay = 1;
		}
		if (actualDay >= GetLastDay())
		{
			return;
		}
		global::Global.animationCounter++;
		actualDay++;
		if (actualDay == GetLastDay() && !nextBtn.isGray)
		{
			nextBtn.isGray = true;
			nextBtn.ChangeState(false);
		}
		if (prevBtn.isGray)
		{
			prevBtn.ChangeState(true);
		}
		frontFake.SetActive(true);
		if (currentDay == actualDay)
		{
			StopCoroutine("Glow");
			StartCoroutine("Glow");
			claimBtnFake.SetButtonActiveInstant(true);
		}
		else
		{
			claimBtnFake.SetButtonActiveInstant(false);
			StopCoroutine("HideGlow");
			StartCoroutine("HideGlow");
		}
		// The next day is written to the fake face, and SwapNext copies it onto the real face
		// after the flip.
		DailyItem dailyItem = GameDataHolder.dailyItems[Mathf.Clamp(actualDay, 1, GameDataHolder.dailyItems.Count)];
		rewardImage1Fake.sprite = PersistentSingleton<SpriteManager>.Instance.GetLargeDiamondReward();
		rewardName1Fake.UpdateText("+ " + dailyItem.rewardQuant1);
		rewardImage2Fake.sprite = PersistentSingleton<SpriteManager>.Instance.GetUsableItem(dailyItem.rewardID2);
		rewardName2Fake.UpdateText("+ " + dailyItem.rewardQuant2);
		dayTextFake.UpdateTextAndSize(StringManager.GetData("daily_reward_day_x", actualDay.ToString()));
		iTween.RotateBy(dailyHolder, iTween.Hash("amount", new Vector3(0f, 0.25f, 0f), "time", 0.6f, "easetype", iTween.EaseType.easeInOutCubic, "oncomplete", "SwapNext", "oncompletetarget", base.gameObject));
	}

	/// <summary>
	/// Page back one day, stopping at day 1; it uses the same face swap as PrevDaily(int) but ends
	/// in SwapPrev.
	/// </summary>
	public void PrevDaily()
	{
		if (actualDay == 0)
		{
			actualDay = 1;
		}
		if (actualDay <= 1)
		{
			return;
		}
		global::Global.animationCounter++;
		actualDay--;
		if (actualDay == 1 && !prevBtn.isGray)
		{
			prevBtn.isGray = true;
			prevBtn.ChangeState(false);
		}
		if (nextBtn.isGray)
		{
			nextBtn.ChangeState(true);
		}
		frontFake.SetActive(true);
		claimBtnFake.SetButtonActiveInstant(claimBtn.btnEnabled);
		if (currentDay == actualDay)
		{
			claimBtn.SetButtonActiveInstant(true);
			StopCoroutine("Glow");
			StartCoroutine("Glow");
		}
		else
		{
			claimBtn.SetButtonActiveInstant(false);
			StopCoroutine("HideGlow");
			StartCoroutine("HideGlow");
		}
		rewardImage1Fake.sprite = PersistentSingleton<SpriteManager>.Instance.GetLargeDiamondReward();
		rewardName1Fake.UpdateText(rewardName1.display.text);
		rewardImage2Fake.sprite = rewardImage2.sprite;
		rewardName2Fake.UpdateText(rewardName2.display.text);
		dayTextFake.UpdateTextAndSize(new StringData(dayText.display.text, StringManager.GetData("daily_reward_day_x").sizeMod));
		SetRewardData();
		dailyHolder.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
		iTween.RotateBy(dailyHolder, iTween.Hash("amount", new Vector3(0f, -0.25f, 0f), "time", 0.6f, "easetype", iTween.EaseType.easeInOutCubic, "oncomplete", "SwapPrev", "oncompletetarget", base.gameObject));
	}

	private void SetDailyData()
	{
		frontFake.SetActive(true);
		if (currentDay == actualDay)
		{
			claimBtnFake.SetButtonActiveInstant(true);
			StopCoroutine("Glow");
			StartCoroutine("Glow");
		}
		else
		{
			claimBtnFake.SetButtonActiveInstant(false);
			StopCoroutine("HideGlow");
			StartCoroutine("HideGlow");
		}
		frontFake.transform.localPosition = new Vector3(0.66f, 0f, 0f);
		frontFake.transform.localRotation = Quaternion.Euler(0f, 270f, 0f);
		// Uses rewardDay, the clamped claimable day, because this only prepares the flip back to
		// it.
		DailyItem dailyItem = GameDataHolder.dailyItems[Mathf.Clamp(rewardDay, 1, GameDataHolder.dailyItems.Count)];
		rewardImage1Fake.sprite = PersistentSingleton<SpriteManager>.Instance.GetLargeDiamondReward();
		rewardName1Fake.UpdateText("+ " + dailyItem.rewardQuant1);
		rewardImage2Fake.sprite = PersistentSingleton<SpriteManager>.Instance.GetUsableItem(dailyItem.rewardID2);
		rewardName2Fake.UpdateText("+ " + dailyItem.rewardQuant2);
		dayTextFake.UpdateTextAndSize(StringManager.GetData("daily_reward_day_x", actualDay.ToString()));
	}

	/// <summary>
	/// Called by iTween at the end of NextDaily(int); it puts the claim day on the real face,
	/// resets the rotation, releases one animation count and claims.
	/// </summary>
	public void SwapNextAndClaim()
	{
		DailyItem dailyItem = GameDataHolder.dailyItems[Mathf.Clamp(rewardDay, 1, GameDataHolder.dailyItems.Count)];
		rewardImage1.sprite = PersistentSingleton<SpriteManager>.Instance.GetLargeDiamondReward();
		rewardName1.UpdateText("+ " + dailyItem.rewardQuant1);
		rewardImage2.sprite = PersistentSingleton<SpriteManager>.Instance.GetUsableItem(dailyItem.rewardID2);
		rewardName2.UpdateText("+ " + dailyItem.rewardQuant2);
		dayText.UpdateTextAndSize(StringManager.GetData("daily_reward_day_x", actualDay.ToString()));
		dailyHolder.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		claimBtn.SetButtonActiveInstant(currentDay == actualDay);
		frontFake.SetActive(false);
		global::Global.DecreaseAnimationCounter("Daily Swap And Claim");
		StartCoroutine(ClaimAnim());
	}

	/// <summary>
	/// Called at the end of PrevDaily(int); the real face already holds the claim day, so only the
	/// fake face is hidden before claiming.
	/// </summary>
	public void SwapPrevAndClaim()
	{
		frontFake.SetActive(false);
		global::Global.DecreaseAnimationCounter("Swap Prev And Claim");
		StartCoroutine(ClaimAnim());
	}

	/// <summary>
	/// End of a forward page: copies actualDay onto the real face and resets the rotation, so the
	/// fake face can be hidden without a visible jump.
	/// </summary>
	public void SwapNext()
	{
		DailyItem dailyItem = GameDataHolder.dailyItems[Mathf.Clamp(actualDay, 1, GameDataHolder.dailyItems.Count)];
		rewardImage1.sprite = PersistentSingleton<SpriteManager>.Instance.GetLargeDiamondReward();
		rewardName1.UpdateText("+ " + dailyItem.rewardQuant1);
		rewardImage2.sprite = PersistentSingleton<SpriteManager>.Instance.GetUsableItem(dailyItem.rewardID2);
		rewardName2.UpdateText("+ " + dailyItem.rewardQuant2);
		dayText.UpdateTextAndSize(StringManager.GetData("daily_reward_day_x", actualDay.ToString()));
		dailyHolder.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		claimBtn.SetButtonActiveInstant(currentDay == actualDay);
		frontFake.SetActive(false);
		global::Global.DecreaseAnimationCounter("Swap Next");
	}

	/// <summary>
	/// End of a backward page; the real face was filled before the flip, so only cleanup and the
	/// counter release remain.
	/// </summary>
	public void SwapPrev()
	{
		frontFake.SetActive(false);
		global::Global.DecreaseAnimationCounter("Swap Next");
	}
}
