/*
 * Runs the screen shown after a hunt ends. It records the outcome, computes every reward up front,
 * then plays counter animations that move those rewards into the top bar before adding them to the
 * player's balance. PreAnimationInit resets the per-hunt fields, updates tutorial, daily mission,
 * bounty and analytics state, and runs the win or lose branch. PostGameAnimation then fills in the
 * final totals and starts the PostGameAnim timeline. The public Anim* methods each run one iTween
 * counter whose update callbacks add onto the snapshot in totalGoldPre, and AnimBonuses waits for
 * the running counter before animating bonus rows and item rewards and saving. SkipAnimation can
 * cut in at any moment and applies the precomputed totals at once, so all final values must be
 * known before any animation starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using Cinemachine;
using MIVEFEN.Rater.Standard;
using MIVEFEN.ProjectModificators;

/// <summary>
/// handles post game screen - shows results and gives rewards
/// </summary>
public class PostGameController : MonoBehaviour, ILangUpdatable 
{
    /// <summary>
    /// Set in Init rather than Awake, so Init must run before PostGameAnimation, which reaches
    /// skipBtn and StartCoroutine through this reference.
    /// </summary>
    public static PostGameController instance;
    /// <summary>
    /// Read from the current mission mode on every access, so it follows MissionInitializer at the
    /// moment it is read.
    /// </summary>
    private bool isDaily { get { return MissionInitializer.IsMode(MissionModes.DailyHunting); } }

    /// <summary>
    /// Gate for restarting. It is false while the timeline runs (animInProgress), while the
    /// experience bar is still filling (expAnimActive, cleared 0.3 s after the experience
    /// callback), or when the game status is not Postgame.
    /// </summary>
    public bool CanProceed
    {
        get
        {
            return !animInProgress && !expAnimActive && GameStatusHolder.gameStatus == GameStatus.Postgame;
        }
    }

    #region reference
    public MissionInitializer mapInitializer;
    public MissionProgressController missionProgressController;
    public TopBarController topBarController;
    public AnimationHelper animHelper;
    public PostGameSpecialOffer postGameOffer;
    public PostGameBonuses postGameBonuses;
    public PostGameHero postGameHero;
    public StringLabel huntResults;
    public StringLabel objective;
    public StringLabel heartShot;
    public StringLabel brainShot;
    public StringLabel lungShot;
    public StringLabel headShot;
    public StringLabel totalRewardMain;
    public StringLabel totalRewardAdditional;
    public StringLabel missionDescription;
    public GUIElementBtn tryAgainButton;
    public SpriteRenderer objectiveRewardIcon;
    public SpriteRenderer totalRewardIconMain;
    public SpriteRenderer totalRewardIconAdditional;
    public GameObject levelUpPopup;
    public QuickButton skipBtn;
    #endregion

    public static EventExtensions.EventDelegate Restart;

    /// <summary>
    /// Set at the start of PreAnimationInitC and cleared only when SecondPartAnim finishes or
    /// SkipAnimation runs. TryGoToMenu and CanProceed refuse while it is set.
    /// </summary>
    public bool animInProgress;
    /// <summary>
    /// True from the moment experience is added until EndExpAnim runs. AddExpQuick polls it every
    /// frame.
    /// </summary>
    public bool expAnimActive;
    /// <summary>
    /// Shot bonuses are copied from MissionProgressController in PostGameAnimation, and each one is
    /// the target of its own counter tween.
    /// </summary>
    private int heartCashBonus;
    private int brainCashBonus;
    private int lungCashBonus;
    private int headCashBonus;
    /// <summary>
    /// Running gold total shown in totalRewardMain during the animation. It is the amount passed to
    /// ShopController when rewards are committed, and SkipAnimation overwrites it with
    /// totalCashWithBonus.
    /// </summary>
    private int totalGold;
    /// <summary>
    /// Final gold for the whole hunt, computed before any animation. It is the shot bonuses, the
    /// objective gold and any gained time and accuracy bonus gold.
    /// </summary>
    private int totalCashWithBonus;
    /// <summary>
    /// Quantity of the daily mission's own reward on a completed daily hunt, otherwise 0.
    /// </summary>
    private int objectiveRewardAdditional;
    /// <summary>
    /// Base objective gold after the ExtraCash multiplier. Only the non-daily branch sets it, so it
    /// stays 0 for daily hunts.
    /// </summary>
    private int objectiveGoldAmount;
    /// <summary>
    /// Reward type of the objective. It is the gold MoneyType value for normal missions and the
    /// mission's rewardID for daily hunts. Values above 3 are treated as items, with item index
    /// objectiveRewardID - 4.
    /// </summary>
    private int objectiveRewardID;
    /// <summary>
    /// Records whether experience has been granted, so SkipAnimation grants it only once.
    /// </summary>
    private bool addedXp;

    public int levelTotalXP;
    public int xpToGain;

    public Transform totalGoldIconLeftPos;
    public Transform totalGoldIconCenterPos;
    public Transform totalGoldTextLeftPos;
    public Transform totalGoldTextCenterPos;

    public Color bonusGainedColor;
    public Color bonusLostColor;

    /// <summary>
    /// Top bar diamonds before the reward. Diamond counter updates display this plus the animated
    /// value.
    /// </summary>
    private int topBarPreDiamond;
    /// <summary>
    /// Snapshot of totalGold taken when a counter tween finishes. Each update callback sets
    /// totalGold to this plus its current value, so successive tweens add up. Example: after the
    /// objective tween ends at 250, totalGoldPre is 250, and a heart tween at 15 gives totalGold
    /// 265.
    /// </summary>
    private int totalGoldPre;
    private int totalDiamond;
    /// <summary>
    /// Base for the top bar gold during the current tween. It is refreshed to PlayerData.gold +
    /// totalGold after each tween, because the real balance only changes when rewards are
    /// committed.
    /// </summary>
    private int topBarPreGold;
    /// <summary>
    /// Objective amount the bonus rows count up from. It starts at objectiveGoldAmount and grows by
    /// the time bonus when that bonus is active.
    /// </summary>
    private int objectivePre;
    /// <summary>
    /// Final objective value including gained bonuses, shown directly when the animation is
    /// skipped.
    /// </summary>
    private int objectiveGoldAfter;
    /// <summary>
    /// True while a counter tween runs. SecondPartAnim waits for it to clear before animating
    /// bonuses.
    /// </summary>
    private bool isAnimatingRewards = false;
    /// <summary>
    /// True while the item bar animates a granted item. It is cleared by ItemAnimEnded.
    /// </summary>
    private bool isAnimatingItems = false;
    /// <summary>
    /// Guard so SkipAnimation runs only once per screen.
    /// </summary>
    private bool animationSkipped = false;
    /// <summary>
    /// Set when AnimItemReward has granted the item, so SkipAnimation does not grant it a second
    /// time.
    /// </summary>
    private bool addedItem = false;
    private int itemAnimCnt = 0;

    /// <summary>
    /// Duration in seconds of each counter tween, whatever the size of the amount.
    /// </summary>
    private float itemAnimTime = 0.2f;


    /// <summary>
    /// Shows the rating prompt and changes to the menu only once its window has closed. It then
    /// restarts menu music and fires the mixer reset event.
    /// </summary>
    private IEnumerator tryGoToMenuIE()
    {
        StandardRaterBase<SniperAppRater>.Instance.Show("show_apprater_1");

        // Gives the rating window a moment to set RaterWindow.show before it is polled.
        yield return new WaitForSeconds(0.1f);

        // Polled every 0.5 s. If the window never opens, the menu change happens right after the
        // first wait.
        while (RaterWindow.show == true)
        {
            yield return new WaitForSeconds(0.5f);
        }

        GameController.instance.GoToMenu();
        SoundManager.Instance.menuMusic.Play();
        EventExtensions.EventExtensions.Fire(SoundMixerGroup.Reset);
    }

    /// <summary>
    /// Ignored while the timeline is still running. The coroutine is started by its name.
    /// </summary>
    public void TryGoToMenu()
    {
        if (animInProgress == true)
        {
            return;
        }
        StartCoroutine("tryGoToMenuIE");
    }

    /// <summary>
    /// Restart game once post game animations are finished
    /// </summary>
    public void TryRestart()
    {
        // Both conditions must pass: no global animation is still counted and CanProceed holds.
        // The mixer reset, weapon reset and RestartGame event then happen in that order, before
        // GameController.instance.Restart.
        if (Global.animationCounter > 0
            || !CanProceed)
        {
            return;
        }

        EventExtensions.EventExtensions.Fire(SoundMixerGroup.Reset);

        Weapon.instance.Reset();

        EventExtensions.EventExtensions.Fire(GameController.RestartGame);

        if (animInProgress)
        {
            return;
        }

        GameController.instance.Restart();
    }

    /// <summary>
    /// Must be called before the screen is used. It publishes the static instance and leaves the
    /// top bar refreshed but hidden until OnEnable activates it.
    /// </summary>
    public void Init()
    {
        instance = this;
        topBarController.QuickUpdateTopBar();
        topBarController.DisableTopBarQuick();
    }

    /// <summary>
    /// Only the top bar is refreshed here. The result labels filled by the animation are not
    /// touched.
    /// </summary>
    public void RefreshText()
    {
        topBarController.QuickUpdateTopBar();
    }

    /// <summary>
    /// While enabled, the screen shows the top bar and is registered for language changes.
    /// OnDisable undoes both and also hides the animation holder.
    /// </summary>
    public void OnEnable()
    { 
        topBarController.gameObject.SetActive(true);
        LangChangeHandler.Register(this);

    }

    public void OnDisable()
    { 
        topBarController.gameObject.SetActive(false);
        LangChangeHandler.Unregister(this);
        animHelper.holder.SetActive(false);
    }

    /// <summary>
    /// Entry point after a hunt. On a failed hunt, bonuses are disabled before the coroutine starts
    /// and reads the time and accuracy bonus flags. OnComplete runs only after the win or lose
    /// branch, including its hero coroutine, has finished.
    /// </summary>
    public void PreAnimationInit(Action OnComplete)
    {
        if (!GameStatusHolder.levelCompleted)
        {
            Bonuses.DisableAll();
        }

        StartCoroutine(PreAnimationInitC(OnComplete));
    }
    
    /// <summary>
    /// Every per-hunt field is reset here because the same controller serves every hunt. Stale
    /// values would otherwise leak into the totals and into the skip path.
    /// </summary>
    private IEnumerator PreAnimationInitC(Action OnComplete)
    {
        // init variables
        Global.DisableCounterReseting();
        // Counter resetting stays off for the screen. EndAnim turns it back on after a skip.
        addedXp = false;
        animInProgress = true;
        // Puts the PostGameAnim timeline at its first frame so the panel starts from its initial
        // pose while the labels are reset to 0.
        animHelper.SampleAnim("PostGameAnim", 0f);
        animationSkipped = false;
        addedItem = false;
        totalGold = 0;
        itemAnimCnt = 0;
        totalDiamond = 0;
        totalGoldPre = 0;
        heartCashBonus = 0;
        brainCashBonus = 0;
        lungCashBonus = 0;
        headCashBonus = 0;
        totalCashWithBonus = 0;
        objectiveRewardAdditional = 0;
        objectiveGoldAmount = 0;
        objectiveRewardID = 0;
        topBarPreDiamond = 0;
        topBarPreGold = 0;
        objectivePre = 0;
        objectiveGoldAfter = 0;
        heartShot.UpdateText("0");
        lungShot.UpdateText("0");
        brainShot.UpdateText("0");
        headShot.UpdateText("0");
        totalRewardMain.UpdateText("0");
        totalRewardAdditional.UpdateText("0");
        objective.UpdateText("0");

        //fix for main tutorial
        if (TutorialManager.boostStep <= BoostTutStep.SelectBoost)
        {
            // A boost tutorial that has not got past SelectBoost is put back to NotTrigerred and
            // saved, so it starts again from the beginning.
            TutorialManager.ChangeBoostStep(BoostTutStep.NotTrigerred);
            TutorialManager.Save();
        }
        // if tutorial should be displayed
        if (TutorialManager.CurrentStep(TutorialStep.GoToMainMenu))
        {
            // While the tutorial waits on GoToMainMenu, a floating hint with a right-pointing
            // arrow is attached to element 4. Otherwise any tutorial elements in use are hidden.
            ArrowAnimator.ArrowSetup arrow = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Right, 1.2f, 0.1f);
            arrow.targetTR = TutorialElementsHolder.Instance.GetElement(0).arrowMaxRight;
            TutorialElementsHolder.Instance.SetElement(4, "tutorial_9", true,
                UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.Relative, 0, Global.MenuPages.Ingame,
                arrowSetup: arrow);
        }
        else if (TutorialElementsHolder.isUsed())
        {
            TutorialElementsHolder.Instance.HideAllElements();
        }

        // The second main contract tutorial moves on to boss mode unless the player lost by
        // cancelling. A user cancel sends it back to choosing the second contract.
        if (TutorialManager.step == TutorialStep.Play2ndMainContract)
        {
            if (GameStatusHolder.levelCompleted || GameStatusHolder.loseReason != GameStatusHolder.LoseReason.UserCancel)
            {
                TutorialManager.ChangeStep(TutorialStep.ChooseBossMode);
            }
            else
            {
                TutorialManager.ChangeStep(TutorialStep.Choose2ndMainContract);
            }
        }

        // reset bonuses
        postGameBonuses.ResetBonuses();

        // update bonuses for daily missions
        if (Bonuses.instance.timeBonusActive)
        {
            // Each active bonus advances its daily mission counter and both of its bounties by
            // one.
            DailyMissionManager.AddDailyMissionProgress(1, DailyMissionManager.TIME_BONUS); 
            // bounty methods for time_bonus_15, time_bonus_50
            BountyHelper.AddBountyProgress("time_bonus_15", 1);
            BountyHelper.AddBountyProgress("time_bonus_50", 1);
        }
        if (Bonuses.instance.accuracyBonusActive)
        {
            DailyMissionManager.AddDailyMissionProgress(1, DailyMissionManager.ACCURACY_BONUS);
            // bounty methods for accuracy_bonus_15, accuracy_bonus_50
            BountyHelper.AddBountyProgress("accuracy_bonus_15", 1);
            BountyHelper.AddBountyProgress("accuracy_bonus_50", 1);
        }

        // fill total rewards
        if (isDaily)
        {
            // Daily hunts pay their objective in the mission's own reward type and show a second
            // total slot. Other modes pay gold with a single centred total.
            objectiveRewardID = mapInitializer.thisMission.rewardID;
            SetToDailyTotalRewards();
        }
        else
        {
            objectiveRewardID = (int)MoneyType.Gold;
            SetToNormalTotalRewards();
        }

        // The objective icon is looked up by reward ID, for example ID 5 gives the sprite
        // item_icon_5.
        objectiveRewardIcon.sprite = SpriteManager.GetSprite("item_icon_" + objectiveRewardID);

        // special offer
        postGameOffer.CreateSpecialOffer(GameStatusHolder.levelCompleted);

        // qte
        if (GameStatusHolder.thisMissionQTEResult > 0)
        {
            // QTE streaks: a positive result extends the win streak and clears the fail streak, a
            // negative result does the opposite, and 0 leaves both unchanged.
            PlayerPrefsController.prefsContainer.qteWinCnt++;
            PlayerPrefsController.prefsContainer.qteFailCnt = 0;
        }
        else if (GameStatusHolder.thisMissionQTEResult < 0)
        {
            PlayerPrefsController.prefsContainer.qteFailCnt++;
            PlayerPrefsController.prefsContainer.qteWinCnt = 0;
        }
        SwrveEventsController.SendEvent("navigation.mission_summary");
        
        // save results & properties
        SetSwrveUserProperties();
        // Analytics attributes and the last mission result are recorded before the win or lose
        // branch, which changes the streak attributes afterwards.
        PlayerData.SaveLastMissionResult(GameStatusHolder.levelCompleted);

        // process results
        if (GameStatusHolder.levelCompleted)
        {
            // The branch coroutine is awaited, so OnComplete runs after its unlocks and hero
            // setup.
            yield return StartCoroutine(HuntCompleted());
        }
        else
        {
            yield return StartCoroutine(HuntFailed());
        }

        OnComplete.Invoke();
    }

    /// <summary>
    /// Moves the main total to the left positions to make room for the additional total. The
    /// additional icon shows the daily reward type.
    /// </summary>
    private void SetToDailyTotalRewards()
    {
        totalRewardAdditional.gameObject.SetActive(true);
        totalRewardIconAdditional.enabled = true;
        totalRewardMain.transform.localPosition = totalGoldTextLeftPos.localPosition;
        totalRewardIconMain.transform.localPosition = totalGoldIconLeftPos.localPosition;
        totalRewardIconAdditional.sprite = SpriteManager.GetSprite("item_icon_" + objectiveRewardID);
    }

    /// <summary>
    /// Hides the additional total and centres the main gold total and its icon.
    /// </summary>
    private void SetToNormalTotalRewards()
    {
        totalRewardAdditional.gameObject.SetActive(false);
        totalRewardIconAdditional.enabled = false;
        totalRewardMain.transform.localPosition = totalGoldTextCenterPos.localPosition;
        totalRewardIconMain.transform.localPosition = totalGoldIconCenterPos.localPosition;
    }

    /// <summary>
    /// Plays lose music and waits for the lose hero. It then updates failure counters: the lose
    /// count and lose streak grow, the win streak resets and the item helper popup counter is
    /// decremented.
    /// </summary>
    private IEnumerator HuntFailed()
    {
        SoundManager.Instance.PlayIngameLoseMusic();
        yield return StartCoroutine(postGameHero.CreateLoseHero());

        huntResults.UpdateTextAndSize(StringManager.GetData("postgame_hunt_failed"));
        PopupHelper.itemHelperPopupCnt--;
        PlayerData.loseCnt++;
        SwrveUserAttributesManager.loseInRow++;
        SwrveUserAttributesManager.winInRow = 0;

        // After a loss, try again is greyed out only for daily hunts.
        if(MissionInitializer.instance.thisMission.type == MissionModes.DailyHunting)
        {
            tryAgainButton.SetElementsGrayscale(1.0f);
        }
        else
        {
            tryAgainButton.SetElementsGrayscale(0.0f);
        }
    }

    /// <summary>
    /// Updates analytics user attributes: the overall win or loss total, a per-reason fail counter,
    /// then per-mode counters. Lose reasons not listed in the switch leave the fail counters alone.
    /// </summary>
    private void SetSwrveUserProperties()
    {
        // total
        if (GameStatusHolder.levelCompleted == true)
        {
            SwrveUserAttributesManager.totalWins += 1;
        }
        else
        {
            SwrveUserAttributesManager.totalLose += 1;
            switch (GameStatusHolder.loseReason)
            {
                case GameStatusHolder.LoseReason.KilledByPredator:
                    SwrveUserAttributesManager.failsByPredatorKill += 1;
                    break;
                case GameStatusHolder.LoseReason.PreysEscaped:
                    SwrveUserAttributesManager.failsPreysEscape += 1;
                    break;
                case GameStatusHolder.LoseReason.WrongShoots:
                    SwrveUserAttributesManager.failsWrongKill += 1;
                    break;
                case GameStatusHolder.LoseReason.UserCancel:
                    SwrveUserAttributesManager.failsUserCancel += 1;
                    break;
                case GameStatusHolder.LoseReason.TimeEnded:
                    SwrveUserAttributesManager.failsTimeEnded += 1;
                    break;
            }
        }

        switch (mapInitializer.thisMission.type)
        {
            // Main contracts count totals and a tries counter that resets on success. The target
            // enemy decides whether the prey or the predator counters also grow.
            case MissionModes.Mission:
                SwrveUserAttributesManager.mainContractsTotal += 1;
                if (GameStatusHolder.levelCompleted == true)
                {
                    SwrveUserAttributesManager.mainContractsTotalSuccess += 1;
                    SwrveUserAttributesManager.mainContractTries = 0;
                }
                else
                {
                    SwrveUserAttributesManager.mainContractTries += 1;
                }

                if (GameDataHolder.enemies[mapInitializer.thisMission.GetTargetEnemyID()].IsPrey())
                {
                    SwrveUserAttributesManager.mainContractsPreyTotal += 1;
                    if (GameStatusHolder.levelCompleted == true)
                    {
                        SwrveUserAttributesManager.mainContractsPreySuccess += 1;
                    }
                }
                else
                {
                    SwrveUserAttributesManager.mainContractsPredatorTotal += 1;
                    if (GameStatusHolder.levelCompleted == true)
                    {
                        SwrveUserAttributesManager.mainContractsPredatorSuccess += 1;
                    }
                }
                break;
            // Boss hunts only track consecutive tries, which reset to 0 on a win.
            case MissionModes.Boss:
                if (GameStatusHolder.levelCompleted == true)
                {
                    SwrveUserAttributesManager.bossTries = 0;
                }
                else
                {
                    SwrveUserAttributesManager.bossTries += 1;
                }
                break;
            case MissionModes.FreelancePrey:
                SwrveUserAttributesManager.freelancePreyTotal += 1;
                if (GameStatusHolder.levelCompleted == true)
                {
                    SwrveUserAttributesManager.freelancePreyTotalSuccess += 1;
                }
                break;
            case MissionModes.FreelanceHunter:
                SwrveUserAttributesManager.freelancePredatorTotal += 1;
                if (GameStatusHolder.levelCompleted == true)
                {
                    SwrveUserAttributesManager.freelancePredatorTotalSuccess += 1;
                }
                break;
            case MissionModes.DailyHunting:
                SwrveUserAttributesManager.dailyHuntingTotal += 1;
                if (GameStatusHolder.levelCompleted == true)
                {
                    SwrveUserAttributesManager.dailyHuntingTotalSuccess += 1;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Plays win music, restores the item helper popup counter from the modificator, clears the
    /// lose count and extends the win streak. It then waits for the win hero before applying
    /// mode-specific unlocks.
    /// </summary>
    private IEnumerator HuntCompleted()
    {
        SoundManager.Instance.PlayIngameWinMusic();
        PopupHelper.itemHelperPopupCnt = ModificatorsManager.Instance.GetInt("ItemHelperPopupCnt");
        PlayerData.loseCnt = 0;
        SwrveUserAttributesManager.loseInRow = 0;
        SwrveUserAttributesManager.winInRow += 1;


        yield return StartCoroutine(postGameHero.CreateWinHero());

        huntResults.UpdateTextAndSize(StringManager.GetData("postgame_hunt_completed"));
        // Remembers the mode of the last won hunt.
        Global.lastCompletedLevel = mapInitializer.thisMission.type;

        // update daily mission progress
        DailyMissionManager.AddDailyMissionProgress(1, DailyMissionManager.COMPLETE_MISSIONS);

        switch (mapInitializer.thisMission.type)
        {
            case MissionModes.Mission:
                // A main contract win unlocks the next mission only once the GoToMainMenu tutorial
                // step is done. The group ID is reduced by 1 for the call, so group 2, mission 3
                // calls SetLastMissionsUnlocked(1, 4).
                if (TutorialManager.StepIsDone(TutorialStep.GoToMainMenu))
                {
                    PlayerData.SetLastMissionsUnlocked(mapInitializer.thisMission.mapGroupID - 1,
                        mapInitializer.thisMission.mission + 1);

                    // bounty methods for complete_map_*
                    BountyHelper.AddBountyProgress("complete_map_" + mapInitializer.thisMission.mapGroupID, 1);
                }
                break;
            case MissionModes.Boss:
                // Each boss win raises the boss counter. When the counter lands on a multiple of
                // 7, a new tier is flagged, the highest map attribute is sent and the unlocked-map
                // tutorial event is completed if it was not already.
                PlayerData.AddLastBossUnlocked(1);
                if (PlayerData.GetLastBossUnlocked() % 7 == 0)
                {
                    SpecialOfferManager.newTierUnlocked = true;
                    GameController.TryAddAttribute("highest_unlocked_map", PlayerData.LastUnlockedMap.ToString());
                    SpecialOfferManager.SavePrefs(false);
                    if (TutorialManager.completedEvents.Contains(TutorialEvent.UnlockedNewMap) == false)
                    {
                        PageChangedHelper.Register("actionsCounterSinceTriggered", SwrveEventsController.IncreaseCounterSinceTriggered);
                        SwrveEventsController.SendEventOnce("tutorial.triggered.map2_unlocked.triggered");
                        TutorialManager.TutorialEventCompleted(TutorialEvent.UnlockedNewMap);
                    }
                }

                // bounty methods for complete_map_*
                BountyHelper.AddBountyProgress("complete_map_" + mapInitializer.thisMission.mapGroupID, 1);
                break;
            case MissionModes.FreelancePrey:
                // update daily mission progress
                DailyMissionManager.AddDailyMissionProgress(1, DailyMissionManager.COMPLETE_FREELANCE);
                // The finished freelance map for this tier is cleared and a new random one is
                // chosen. The array index is mapGroupID - 1.
                PlayerData.freelancePreyMapsRandom[MissionInitializer.instance.thisMission.mapGroupID - 1] = null;
                MissionSelectionController.RandomFreelancePreyInTier(MissionInitializer.instance.thisMission.mapGroupID);
                break;
            case MissionModes.FreelanceHunter:
                // update daily mission progress
                DailyMissionManager.AddDailyMissionProgress(1, DailyMissionManager.COMPLETE_FREELANCE);
                PlayerData.freelanceHunterMapsRandom[MissionInitializer.instance.thisMission.mapGroupID - 1] = null;
                MissionSelectionController.RandomFreelanceHunterInTier(MissionInitializer.instance.thisMission.mapGroupID);
                break;
            case MissionModes.DailyHunting:
                {
                    // A finished daily hunt rolls a new mission and locks daily hunting until
                    // local midnight of the next day. The unlock date is stored as a string in the
                    // current culture's date format.
                    DailyHuntingMissionHelper.RandomNewDailyHuntingMission();

                    PlayerData.dailyHuntLocked = 1;
                    PlayerData.dailyHuntUnlockDate = DateTime.Now.Date.AddDays(1).ToString();
                    PlayerData.dailyHuntLockReason = 2;
                }
                break;
            default:
                break;
        }

        // After a win, try again is always greyed out.
        tryAgainButton.SetElementsGrayscale(1.0f);
    }

    public void RunPostGameAnimation()
    {
        PostGameAnimation();
    }

    /// <summary>
    /// Computes every final value before the timeline starts, so SkipAnimation can apply them at
    /// any moment. It then wires up the skip actions and starts PostGameAnim.
    /// </summary>
    public void PostGameAnimation()
    {
        // ExtraCash offer multiplier: a modificator value of 25 gives 1.25. Without that offer the
        // multiplier is 1.
        float extraMoneyMulti = (SpecialOfferManager.activeOffer == SpecialOfferManager.SpecialOfferType.ExtraCash) ?
                                (1f + ModificatorsManager.Instance.GetInt("ExtraCash") / 100f) : 1f;

        // mission description
        missionDescription.UpdateTextAndSize(mapInitializer.thisMission.GetLevelDescriptionData(GameMissionData.DescriptionOccurence.MissionPage));

        // fill in bonuses
        heartCashBonus = MissionProgressController.heartShotsBonus;
        brainCashBonus = MissionProgressController.brainShotsBonus;
        lungCashBonus = MissionProgressController.lungShotsBonus;
        headCashBonus = MissionProgressController.headShotsBonus;

        // Daily hunts hide the bonus rows. They pay only shot bonuses in gold, plus the quantity
        // of their own reward on success.
        if (isDaily)
        {
            postGameBonuses.gameObject.SetActive(false);

            objectiveRewardAdditional = (GameStatusHolder.levelCompleted) ? mapInitializer.thisMission.rewardQuant : 0;
           
            totalCashWithBonus = heartCashBonus + brainCashBonus + lungCashBonus + headCashBonus;
        }
        else
        {
            // Example: goldSuccess 200 with multiplier 1.25 gives 250. With shot bonuses of 10,
            // 20, 0 and 30, the total before bonuses is 310.
            objectiveGoldAmount = Mathf.RoundToInt(((GameStatusHolder.levelCompleted) ?
                                    mapInitializer.thisMission.goldSuccess : mapInitializer.thisMission.goldFail) * extraMoneyMulti);

            totalCashWithBonus = heartCashBonus + brainCashBonus + lungCashBonus + headCashBonus + objectiveGoldAmount;
        }
        // Starting value for the objective after bonuses. Each gained bonus below adds to it and
        // to the total.
        objectiveGoldAfter = objectiveGoldAmount;

        if (Bonuses.instance.timeBonusActive)
        {
            // do not apply bonus for non gold objective or daily missions
            if (objectiveRewardID == (int)MoneyType.Gold)
            {
                // Example: an objective of 250 with a time bonusVal of 0.2 adds 50. An accuracy
                // bonusVal of 0.1 then adds 25, giving objectiveGoldAfter 325 and a total of 385
                // with the shot bonuses above.
                int bonusCash = Mathf.RoundToInt(objectiveGoldAmount * ((isDaily) ? 1.0f : postGameBonuses.timeBonus.bonusVal));
                totalCashWithBonus += bonusCash;
                objectiveGoldAfter += bonusCash;
            }

            // Counted whenever the bonus is active, whatever the reward type.
            PlayerData.timeBonusesGained++;
        }

        if (Bonuses.instance.accuracyBonusActive)
        {
            // do not apply bonus for non gold objective or daily missions
            if (objectiveRewardID == (int)MoneyType.Gold)
            {
                int bonusCash = Mathf.RoundToInt(objectiveGoldAmount * ((isDaily) ? 1.0f : postGameBonuses.accuracyBonus.bonusVal));
                totalCashWithBonus += bonusCash;
                objectiveGoldAfter += bonusCash;
            }

            PlayerData.accuracyBonusesGained++;
        }

        // fill in previous total gold and diamond variables
        topBarPreGold = PlayerData.gold;
        topBarPreDiamond = PlayerData.diamonds;
        totalGoldPre = 0;

        if (!TutorialManager.IsAllDone())
        {
            SendSwrveTutorialEvents();
        }
        if (!TutorialManager.IsMainDone())
        {
            HandleMainTutorial();
        }

        // allow skip
        Global.onBackAction = SkipAnimation;
        GameController.instance.backActionEnabled = true;
        instance.skipBtn.Enable(SkipAnimation);

        instance.StartCoroutine(animHelper.PlayAnimationDelayed("PostGameAnim", 0f));
    }

    private void HandleMainTutorial()
    {
        // A win before GoToMainMenu is done moves the tutorial to ClaimReward and turns on the
        // game pad setting, storing it in PlayerPrefs.
        if (GameStatusHolder.levelCompleted)
        {
            if (!TutorialManager.StepIsDone(TutorialStep.GoToMainMenu))
            {
                TutorialManager.ChangeStep(TutorialStep.ClaimReward);
                Global.gamePadEnabled = true;
                PlayerPrefs.SetInt("GamePadEnabled", 1);
                TutorialManager.Save();
            }
            else
            {
                // boss mode choice keeps its step, other completed tutorial hunts move to their completed step
                if (TutorialManager.step == TutorialStep.ChooseBossMode) { }
                else if (TutorialManager.step == TutorialStep.ShowMissionObjectiveIngame || TutorialManager.step == TutorialStep.MainContractsFails)
                {
                    TutorialManager.ChangeStep(TutorialStep.CompletedMainContract);
                    TutorialManager.Save();
                }
                else if (TutorialManager.step == TutorialStep.ReadFreelance1Info || TutorialManager.step == TutorialStep.Freelance1Fails || TutorialManager.step == TutorialStep.ShowFreelanceTimer)
                {
                    TutorialManager.ChangeStep(TutorialStep.CompletedFreelance1);
                    TutorialManager.Save();
                }
                else if (TutorialManager.step == TutorialStep.ReadFreelance2Info || TutorialManager.step == TutorialStep.Freelance2Fails)
                {
                    TutorialManager.ChangeStep(TutorialStep.CompletedFreelance2);
                    TutorialManager.Save();
                }
                else if (TutorialManager.step == TutorialStep.ReadBossInfo || TutorialManager.step == TutorialStep.BossFails)
                {
                    TutorialManager.ChangeStep(TutorialStep.CompletedBoss);
                    TutorialManager.Save();
                }
            }
        }
        else //mission failed
        {
            // handle infravision tutorial trigger
            if (TutorialManager.infravisionStep > InfravisionTutStep.NotTrigerred && TutorialManager.infravisionStep < InfravisionTutStep.InfravisionTutorialComplete)
            {
                // A failure during the infravision tutorial sends the main tutorial back to
                // choosing the second contract and resets infravision. Otherwise, a positive
                // resetStep becomes the current step.
                TutorialManager.ChangeStep(TutorialStep.Choose2ndMainContract);
                TutorialManager.ChangeInfravisionStep(InfravisionTutStep.NotTrigerred);
            }
            else if (TutorialManager.Instance.resetStep > 0)
            {
                TutorialManager.ChangeStep(TutorialManager.Instance.resetStep);
            }
        }
    }

    /// <summary>
    /// Only boss hunts send an end event here, keyed by mission id and outcome. The other modes
    /// send nothing.
    /// </summary>
    private void SendSwrveGamePlayEndEvents()
    {
        bool missionCompleted = GameStatusHolder.levelCompleted;
        Dictionary<string, string> eventPayload = new Dictionary<string, string>();
        
        switch (MissionInitializer.instance.thisMission.type)
        {
            case MissionModes.Mission:
                break;
            case MissionModes.Boss:
                if (missionCompleted == true)
                {
                    SwrveEventsController.SendEventOnce("gameplay.boss." + MissionInitializer.instance.thisMission.id + ".success");
                }
                else
                {
                    SwrveEventsController.SendEventOnce("gameplay.boss." + MissionInitializer.instance.thisMission.id + ".fail", eventPayload);
                }
                break;
            case MissionModes.FreelancePrey:
                break;
            case MissionModes.FreelanceHunter:
                break;
            case MissionModes.DailyHunting:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Sends tutorial analytics for the hunt outcome. The three freelance and boss info steps
    /// return after their own event, so boost and recharger events are not sent in those cases.
    /// </summary>
    private void SendSwrveTutorialEvents()
    {
        bool missionCompleted = GameStatusHolder.levelCompleted;

        Dictionary<string, string> eventPayload = new Dictionary<string, string>();
        if (missionCompleted == true)
        {
            if (TutorialManager.step == TutorialStep.ReadFreelance1Info)
            {
                eventPayload.Add("afterNFails", SwrveEventsController.tutorialFreelance1Fails.ToString());
                SwrveEventsController.SendEventOnce("tutorial.gameplay_gamemodes.step27_prey_hunting_win");
                return;
            }
            else if (TutorialManager.step == TutorialStep.ReadFreelance2Info)
            {
                eventPayload.Add("afterNFails", SwrveEventsController.tutorialFreelance2Fails.ToString());
                SwrveEventsController.SendEventOnce("tutorial.gameplay_gamemodes.step32_predator_hunting_win");
                return;
            }
            else if (TutorialManager.step == TutorialStep.ReadBossInfo)
            {
                eventPayload.Add("afterNFails", SwrveEventsController.tutorialBossFails.ToString());
                SwrveEventsController.SendEventOnce("tutorial.gameplay_gamemodes.step37_boss_win");
                return;
            }
            else if (TutorialManager.boostStep > BoostTutStep.NotTrigerred && TutorialManager.boostStep < BoostTutStep.BoostTutorialComplete)
            {
                // A boost tutorial in progress sends its win event and registers a page-change
                // counter under a fixed key.
                SwrveEventsController.SendEventOnce("tutorial.triggered.boosts.boost_mission_win");
                PageChangedHelper.Register("actionsCounterSinceMissionWinOrFail", SwrveEventsController.IncreaseCounterSinceMissionWinOrFail);
            }

            if (TutorialManager.rechargerStep == PowerRechargerTutStep.RechargerTutorialComplete)
            {
                SwrveEventsController.SendEventOnce("tutorial.triggered.power_recharger.mission_win");
            }
        }
        else
        {
            if (TutorialManager.step == TutorialStep.ReadFreelance1Info)
            {
                // On failure, the matching tutorial fail counter grows before being copied into
                // the payload.
                SwrveEventsController.tutorialFreelance1Fails++;
                eventPayload.Add("afterNFails", SwrveEventsController.tutorialFreelance1Fails.ToString());
                SwrveEventsController.SendEvent("tutorial.gameplay_gamemodes.step27_prey_hunting_fail");
                return;
            }
            else if (TutorialManager.step == TutorialStep.ReadFreelance2Info)
            {
                SwrveEventsController.tutorialFreelance2Fails++;
                eventPayload.Add("afterNFails", SwrveEventsController.tutorialFreelance2Fails.ToString());
                SwrveEventsController.SendEvent("tutorial.gameplay_gamemodes.step32_predator_hunting_fail");
                return;
            }
            else if (TutorialManager.step == TutorialStep.ReadBossInfo)
            {
                SwrveEventsController.tutorialBossFails++;
                eventPayload.Add("afterNFails", SwrveEventsController.tutorialBossFails.ToString());
                SwrveEventsController.SendEvent("tutorial.gameplay_gamemodes.step37_boss_fail");
                return;
            }
            else if (TutorialManager.boostStep > BoostTutStep.NotTrigerred && TutorialManager.boostStep < BoostTutStep.BoostTutorialComplete)
            {
                SwrveEventsController.SendEventOnce("tutorial.triggered.boosts.boost_mission_fail");
                PageChangedHelper.Register("actionsCounterSinceMissionWinOrFail", SwrveEventsController.IncreaseCounterSinceMissionWinOrFail);
            }

            if (TutorialManager.rechargerStep == PowerRechargerTutStep.RechargerTutorialComplete)
            {
                SwrveEventsController.SendEventOnce("tutorial.triggered.power_recharger.mission_fail");
            }
        }
    }

    /// <summary>
    /// Ends the screen at once with the same totals the full animation would reach.
    /// </summary>
    public void SkipAnimation()
    {
        if (animationSkipped) return;

        animationSkipped = true;
        // Stops every coroutine on this component, including SecondPartAnim, AnimBonusCash, the
        // bonus row coroutines it started and AddExpQuick. It then stops the iTween counters on
        // this object and jumps the timeline to its end.
        StopAllCoroutines();
        Global.onBackAction -= SkipAnimation;
        instance.skipBtn.Disable();
        
        iTween.Stop(gameObject);
        animHelper.SetAnimToEnd("PostGameAnim");

        // immediately set total cash/diamonds
        if (!isDaily)
            postGameBonuses.ForceEndValue(GetBonusBGColor);
        // Totals jump to their precomputed values. Diamonds are paid only when the reward ID is 1.
        totalGold = totalCashWithBonus;
        totalDiamond = (objectiveRewardID == 1) ? objectiveRewardAdditional : 0;

        ItemBar.instance.Reset();

        // add item if not already added
        if (!addedItem)
        {
            // Items not already granted by AnimItemReward are added here, without the bar
            // animation, at index objectiveRewardID - 4.
            if (objectiveRewardID > 3)
            {
                PlayerData.AddToItem(objectiveRewardID - 4, objectiveRewardAdditional, true);
            }
        }

        SetStatsAfterSkip();

        // Commits gold and diamonds to the balance at once.
        PostAnimSkipped();

        // If experience was not yet granted, it is added quickly and the save waits for it.
        // Otherwise the running experience animation is stopped.
        if (!addedXp)
        {
            StartCoroutine(AddExpQuick());
        }
        else
        {
            ExperienceHelper.StopExpAnim();
            addedXp = false;
        }
        animInProgress = false;
    }

    /// <summary>
    /// Adds the mission's success or failure experience without the full animation. It waits until
    /// EndExpAnim clears expAnimActive (0.3 s after the callback), then saves, and after a further
    /// 0.2 s resets the global animation counter.
    /// </summary>
    private IEnumerator AddExpQuick()
    {
        expAnimActive = true;
        addedXp = true;
        ExperienceHelper.AddExperienceQuick(
            GameStatusHolder.levelCompleted ? mapInitializer.thisMission.xpSuccess : mapInitializer.thisMission.xpFail,
            null, ExpAnimEnded);

        while (expAnimActive)
        {
            yield return null;
        }
        // Saving is unlocked and forced here because the save at the end of SecondPartAnim was
        // stopped by the skip.
        PlayerPrefsController.saveLock = false;
        PlayerPrefsController.forceSave = true;
        PlayerData.Save();

        CoroutineManager.RunDelayed(0.2f, EndAnim);
    }

    /// <summary>
    /// Also turns counter resetting back on, which PreAnimationInitC turned off.
    /// </summary>
    private void EndAnim()
    {
        Global.animationCounter = 0;
        Global.EnableCounterReseting();
    }

    /// <summary>
    /// The 0.3 s delay keeps CanProceed false slightly past the end of the experience animation.
    /// </summary>
    private void ExpAnimEnded()
    {
        Invoke("EndExpAnim", 0.3f);
    }

    private void EndExpAnim()
    {
        expAnimActive = false;
    }

    /// <summary>
    /// Writes the final label values. Gold objectives show the amount after bonuses; other rewards
    /// show their quantity in both the objective and the additional total.
    /// </summary>
    private void SetStatsAfterSkip()
    {
        totalRewardMain.UpdateText((totalGold).ToStringCurrency());

        if (objectiveRewardID == (int)MoneyType.Gold)
        {
            objective.UpdateText((objectiveGoldAfter).ToStringCurrency());
        }
        else
        {
            objective.UpdateText((objectiveRewardAdditional).ToStringCurrency());
            totalRewardAdditional.UpdateText((objectiveRewardAdditional).ToStringCurrency());
        }

        brainShot.UpdateText((brainCashBonus).ToStringCurrency());
        heartShot.UpdateText((heartCashBonus).ToStringCurrency());
        lungShot.UpdateText((lungCashBonus).ToStringCurrency());
        headShot.UpdateText((headCashBonus).ToStringCurrency());
    }

    private Color GetBonusBGColor(bool gained)
    {
        return (gained) ? bonusGainedColor : bonusLostColor;
    }

    /// <summary>
    /// Percent callback from a bonus row. It shows the objective as objectivePre plus that fraction
    /// of the base objective, and moves the totals by the same amount. Example: base 250 and
    /// objectivePre 300 after a 50 time bonus; accuracy at 0.1 shows 325.
    /// </summary>
    private void AddBonus(float percent)
    {
        // do not apply bonus for anything other than gold
        if (objectiveRewardID == (int)MoneyType.Gold)
        {
            int bonusValue = Mathf.RoundToInt(objectiveGoldAmount * percent);

            objective.UpdateText((objectivePre + bonusValue).ToStringCurrency());

            totalGold = totalGoldPre + bonusValue;
            UpdateTotalCash(bonusValue);
        }
    }

    private IEnumerator AnimBonusCash()
    {
        objectivePre = objectiveGoldAmount;

        // The callback is assigned, replacing any earlier one. totalGoldPre is snapshotted so
        // AddBonus adds onto the gold counted so far.
        postGameBonuses.timeBonus.onPercentAnimate = AddBonus;
        totalGoldPre = totalGold;

        if (Bonuses.instance.timeBonusActive)
        {
            SoundManager.Instance.PlayTopBarChangeSound();
        }

        yield return StartCoroutine(postGameBonuses.timeBonus.TryAnim(Bonuses.instance.timeBonusActive, GetBonusBGColor(Bonuses.instance.timeBonusActive)));

        if (Bonuses.instance.timeBonusActive)
        {
            SoundManager.Instance.TopBarChangeSoundEnded();
        }

        // The time bonus is folded into objectivePre only when it is active, so the accuracy row
        // starts from the base plus any gained time bonus, matching the precomputed objectiveGoldAfter.
        if (Bonuses.instance.timeBonusActive)
        {
            objectivePre += Mathf.RoundToInt(objectiveGoldAmount * postGameBonuses.timeBonus.bonusVal);
        }
        // New baselines so the accuracy row adds on top of the time bonus, both in the total and
        // in the top bar.
        totalGoldPre = totalGold;
        topBarPreGold = PlayerData.gold + totalGold;

        postGameBonuses.accuracyBonus.onPercentAnimate = AddBonus;

        if (Bonuses.instance.accuracyBonusActive)
        {
            SoundManager.Instance.PlayTopBarChangeSound();
        }

        yield return StartCoroutine(postGameBonuses.accuracyBonus.TryAnim(Bonuses.instance.accuracyBonusActive, GetBonusBGColor(Bonuses.instance.accuracyBonusActive)));

        if (Bonuses.instance.accuracyBonusActive)
        {
            SoundManager.Instance.TopBarChangeSoundEnded();
        }
    }

    /// <summary>
    /// Frees the item wait in SecondPartAnim and unsubscribes itself.
    /// </summary>
    private void ItemAnimEnded()
    {
        isAnimatingItems = false;
        ItemBar.instance.itemBarAnimationHelper.onAnimEnded -= ItemAnimEnded;
    }

    /// <summary>
    /// Items (IDs above 3) are granted with the item bar animation, and SecondPartAnim waits for
    /// its end callback. Other reward types need no wait.
    /// </summary>
    void AnimItemReward()
    {
        if (objectiveRewardID > 3)
        {
            isAnimatingItems = true;
            // Assigned with =, which replaces any other handler on the item bar.
            ItemBar.instance.itemBarAnimationHelper.onAnimEnded = ItemAnimEnded;
            PlayerData.AddToItemWithBar(objectiveRewardID - 4, objectiveRewardAdditional, true);
            addedItem = true;
        }
        else
        {
            isAnimatingItems = false;
        }
    }

    /// <summary>
    /// Second stage of the animation. It waits for the current counter tween, animates the bonus
    /// rows for non-daily hunts, then the item reward, and only then ends the animation, commits
    /// rewards and saves.
    /// </summary>
    private IEnumerator SecondPartAnim()
    {
        while (isAnimatingRewards)
        {
            yield return null;
        }

        if (!isDaily)
        {
            yield return StartCoroutine(AnimBonusCash());
        }

        AnimItemReward();

        while(isAnimatingItems)
        {
            yield return null;
        }

        instance.skipBtn.Disable();
        //annimations finished
        Global.onBackAction -= SkipAnimation;
        animInProgress = false;
        // Rewards reach the balance only here or in PostAnimSkipped.
        PostAnim();
        PlayerPrefsController.saveLock = false;
        PlayerPrefsController.forceSave = true;
        PlayerData.Save();
    }

    private void PostAnim()
    {
        // Commits totalGold and totalDiamond, refreshes the top bar, and sends leaderboards and
        // the boss end event.
        ShopController.ChangeGoldBalance(totalGold, 1.0f, true, true);
        ShopController.ChangeDiamondBalance(totalDiamond, true, true);
        topBarController.QuickUpdateTopBar();
        Leaderboards.SendLeaderboards();

        SendSwrveGamePlayEndEvents();
    }

    /// <summary>
    /// Same commit as PostAnim, but the top bar uses RefreshPostGame, and the animation counter and
    /// top bar sound are forced to their end.
    /// </summary>
    private void PostAnimSkipped()
    {
        ShopController.ChangeGoldBalance(totalGold, 1.0f, true, true);
        ShopController.ChangeDiamondBalance(totalDiamond, true, true);
        topBarController.RefreshPostGame();
        Leaderboards.SendLeaderboards();

        SendSwrveGamePlayEndEvents();

        // quickly end all running animations
        Global.animationCounter = 0;
        SoundManager.Instance.TopBarChangeSoundForceEnd();
    }

    /// <summary>
    /// Starts one counter tween from fromValue to toValue. It calls the named method on each update
    /// and AnimCompleted at the end. When both values are equal, no tween runs and
    /// UpdateGoldVariables is called at once, so a zero amount leaves its label at 0 and clears
    /// isAnimatingRewards.
    /// </summary>
    private void RunAnim(string name, int fromValue, int toValue, string onUpdate, float time, iTween.EaseType ease = iTween.EaseType.linear)
    {
        isAnimatingRewards = true;
        if (fromValue != toValue)
        {
            SoundManager.Instance.PlayTopBarChangeSound();
            iTween.ValueTo(gameObject, iTween.Hash("name", name, "from", fromValue, "to", toValue, "onupdatetarget", gameObject,
                "onupdate", onUpdate, "time", time, "easetype", ease, 
                "oncomplete", "AnimCompleted", "oncompletetarget", gameObject));
        }
        else
        {
            UpdateGoldVariables();
        }
    }

    /// <summary>
    /// Starts the second stage, which itself waits for any counter still running.
    /// </summary>
    public void AnimBonuses()
    {
        StartCoroutine(SecondPartAnim());
    }

    /// <summary>
    /// Grants the mission experience with the full animation, then counts the objective. Gold
    /// objectives count up to objectiveGoldAmount and add to the total; other rewards count their
    /// quantity.
    /// </summary>
    public void AnimObjectiveCash()
    {
        expAnimActive = true;
        ExperienceHelper.AddExperience(
            GameStatusHolder.levelCompleted ? mapInitializer.thisMission.xpSuccess : mapInitializer.thisMission.xpFail,
            null, ExpAnimEnded);
        addedXp = true;

        if (objectiveRewardID == (int)MoneyType.Gold)
        {
            RunAnim("AnimObjectiveCash", 0, objectiveGoldAmount, "UpdateObjective", itemAnimTime);
        }
        else
        {
            RunAnim("AnimObjectiveCash", 0, objectiveRewardAdditional, "UpdateObjectiveAdditional", itemAnimTime);
        }
    }

    /// <summary>
    /// Each shot bonus counter must start after the previous tween ends, because all of them add
    /// onto the same totalGoldPre.
    /// </summary>
    public void AnimHeartCash()
    {
        RunAnim("AnimHeartCash", 0, heartCashBonus, "UpdateHeart", itemAnimTime);
    }

    public void AnimBrainCash()
    {
        RunAnim("AnimBrainCash", 0, brainCashBonus, "UpdateBrain", itemAnimTime);
    }

    public void AnimLungCash()
    {
        RunAnim("AnimLungCash", 0, lungCashBonus, "UpdateLung", itemAnimTime);
    }

    public void AnimHeadCash()
    {
        RunAnim("AnimHeadCash", 0, headCashBonus, "UpdateHead", itemAnimTime);
    }

    void UpdateObjective(int value)
    {
        objective.UpdateText((value).ToStringCurrency());
        totalGold = totalGoldPre + value;
        UpdateTotalCash(value);
    }

    /// <summary>
    /// Non-gold objective update, which changes no gold. Diamonds update totalDiamond and the top
    /// bar; items only update the labels.
    /// </summary>
    void UpdateObjectiveAdditional(int value)
    {
        objective.UpdateText((value).ToStringCurrency());
        totalRewardAdditional.UpdateText((value).ToStringCurrency());

        if (objectiveRewardID == (int)MoneyType.Diamond)
        {
            totalDiamond = value;
            topBarController.UpdateDiamonds(topBarPreDiamond + value);
        }
    }

    /// <summary>
    /// iTween completion callback, called by its name.
    /// </summary>
    void AnimCompleted()
    {
        UpdateGoldVariables();
        SoundManager.Instance.TopBarChangeSoundEnded();
    }

    /// <summary>
    /// Snapshots the finished counter so the next tween starts from it, and frees SecondPartAnim to
    /// continue.
    /// </summary>
    void UpdateGoldVariables()
    {
        totalGoldPre = totalGold;
        topBarPreGold = PlayerData.gold + totalGold;
        isAnimatingRewards = false;
    }

    /// <summary>
    /// The top bar shows the baseline plus only the current tween value, since topBarPreGold
    /// already holds the earlier counters.
    /// </summary>
    void UpdateTotalCash(int value)
    {
        totalRewardMain.UpdateText((totalGold).ToStringCurrency());
        topBarController.UpdateCash(topBarPreGold + value);
    }

    void UpdateHeart(int value)
    {
        heartShot.UpdateText((value).ToStringCurrency());
        totalGold = totalGoldPre + value;
        UpdateTotalCash(value);
    }

    void UpdateBrain(int value)
    {
        brainShot.UpdateText((value).ToStringCurrency());
        totalGold = totalGoldPre + value;
        UpdateTotalCash(value);
    }

    void UpdateLung(int value)
    {
        lungShot.UpdateText((value).ToStringCurrency());
        totalGold = totalGoldPre + value;
        UpdateTotalCash(value);
    }

    void UpdateHead(int value)
    {
        headShot.UpdateText((value).ToStringCurrency());
        totalGold = totalGoldPre + value;
        UpdateTotalCash(value);
    }
}
