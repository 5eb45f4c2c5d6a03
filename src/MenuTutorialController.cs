/*
 * Drives the menu part of the tutorial by reacting to step changes from TutorialManager. The
 * lazily created singleton subscribes TutorialStepChanged to StepChangedEvent. For most steps the
 * handler builds an ArrowAnimator.ArrowSetup that points at a positioner transform, and passes it
 * to elementsHolder.SetElement together with a text key, a page and animation names. Completed and
 * info steps instead move straight on to the next step through TutorialManager.ChangeStep.
 * desiredMode records which mission mode the current step asks the player to pick.
 */
using UnityEngine;
using System.Collections;

public class MenuTutorialController : MonoBehaviour
{
    /// <summary>
    /// Set only by Create. After the object is destroyed, Unity's null comparison makes Instance
    /// create a new one.
    /// </summary>
    private static MenuTutorialController instance;
    public GUIElement[] elements;
    public TutorialElementsHolder elementsHolder;
    /// <summary>
    /// The mode the current step wants chosen. Choose and Fails steps set it, and the Play step
    /// that follows leaves it unchanged.
    /// </summary>
    public MissionModes desiredMode = MissionModes.None;

    public static MenuTutorialController Instance
    {
        get
        {
            if (instance == null)
            {
                MenuTutorialController.Create();
            }
            return instance;
        }
    }

    /// <summary>
    /// Loads and instantiates the prefab at Resources path Tutorial/MenuTutorialController. If the
    /// load fails, instance stays null and Instance returns null. The step handler is hooked up
    /// only here, not for copies placed any other way.
    /// </summary>
    static void Create()
    {
        GameObject obj = Instantiate(Resources.Load("Tutorial/MenuTutorialController")) as GameObject;

        if (obj != null)
        {
            instance = obj.GetComponent<MenuTutorialController>();
            // The subscription belongs to the created instance, and OnDestroy removes it.
            TutorialManager.StepChangedEvent += instance.TutorialStepChanged;
        }
    }

    public void Init ()
    {
        elementsHolder.InitMenu();
    }

    void OnDestroy ()
    {
        TutorialManager.StepChangedEvent -= TutorialStepChanged;
    }

    /// <summary>
    /// Moves to nextStep only when triggerStep is not yet done, saving if asked. When triggerStep
    /// is done it does nothing. The body never waits a frame, so when it is started with
    /// StartCoroutine it finishes inside that call.
    /// </summary>
    public static IEnumerator DoStep (TutorialStep triggerStep, TutorialStep nextStep, bool save = false)
    {
        if (!TutorialManager.StepIsDone (triggerStep))
        {
            TutorialManager.ChangeStep(nextStep);
            if (save)
            {
                TutorialManager.Save (false);
            }
            yield break;
        }

    }


    /// <summary>
    /// Called for each step change. Each arrow case uses a one-second slide after a 0.2 second
    /// delay with arrowInAnimated set to true; only the amplitude, holderEndPos and target differ.
    /// The first SetElement argument picks the holder element, and the same index is reused
    /// wherever the same button is highlighted.
    /// </summary>
    private void TutorialStepChanged(TutorialStep step)
    {
        switch (step)
        {
            case TutorialStep.NotStarted:
                break;
            case TutorialStep.ClaimReward:
                // ClaimReward and ChooseBossMode set no targetTR here and pass false and
                // UIFloatType.Relative, unlike the other arrow cases.
                var arrowSetup1 = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Top, 1, 0.1f, true, 0.2f);
                // With Direction.Top the slide offset also points up, so with a curve value of 1
                // the arrow ends 0.13 + 0.1 = 0.23 above its anchor.
                arrowSetup1.holderEndPos = new Vector3(0, 0.13f, 0);

                elementsHolder.SetElement(0, "tutorial_8", false, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.Relative,
                                                3, Global.MenuPages.Daily, "TutorialSlideInUp", "TutorialSlideOutDown", arrowSetup1, 0, 0);
                break;

            case TutorialStep.GoToWeaponMenu:
                var arrowSetup2 = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Bottom, 1, 0.13f, true, 0.2f);
                arrowSetup2.holderEndPos = new Vector3(0, 0.3f, 0);
                arrowSetup2.targetTR = TutorialPositionersHolder.GetPositionerTr("MenuPlayBtn");
                
                // Hides element 3 before showing element 1; element 3 is the one BuyFirstGun shows
                // next.
                elementsHolder.HideElement(3);
                // With Bottom, amplitude 0.13 and holderEndPos y 0.3, the arrow ends 0.17 above
                // the MenuPlayBtn positioner if the show curve ends at 1. This case passes 0.4f
                // where most cases pass 0.
                elementsHolder.SetElement(1, "tutorial_9", true, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.SideFloat,
                                                0, Global.MenuPages.Main, "TutorialSlideInUp", "TutorialSlideOutDown", arrowSetup2, 0.4f, 0);
                break;

            case TutorialStep.BuyFirstGun:
                var arrowSetup3 = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Bottom, 1, 0.03f, true, 0.2f);
                arrowSetup3.holderEndPos = new Vector3(0, 0.15f, 0);
                arrowSetup3.targetTR = TutorialPositionersHolder.GetPositionerTr("BuyGunGoldBtn");

                elementsHolder.SetElement(3, "tutorial_10", true, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.SideFloat,
                                                0, Global.MenuPages.Gun, "TutorialSlideInUp", "TutorialSlideOutDown", arrowSetup3, 0, 0);
                break;

            case TutorialStep.GoToMapMenu:
                var arrowSetup4 = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Bottom, 1, 0.13f, true, 0.2f);
                arrowSetup4.holderEndPos = new Vector3(0, 0.3f, 0);
                arrowSetup4.targetTR = TutorialPositionersHolder.GetPositionerTr("MenuPlayBtn");

                // Element 13 with text key tutorial_9 is shared by every Play step. Here it points
                // at the menu play button on the Gun page, while the Play steps target
                // MissionPagePlay on the Map page.
                elementsHolder.SetElement(13, "tutorial_9", true, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.SideFloat,
                                                0, Global.MenuPages.Gun, "TutorialSlideInUp", "TutorialSlideOutDown", arrowSetup4, 0, 0);
                break;

            case TutorialStep.ChooseMainContractMode:

                desiredMode = MissionModes.Mission;

                // Choose steps use amplitude 0.08 and holderEndPos y 0.25, so with a curve value
                // of 1 the arrow ends 0.17 above the mode button. That is the same resting height
                // as the Play arrows (0.3 - 0.13).
                var arrowSetup5 = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Bottom, 1, 0.08f, true, 0.2f);
                arrowSetup5.holderEndPos = new Vector3(0, 0.25f, 0);
                arrowSetup5.targetTR = TutorialPositionersHolder.GetPositionerTr("MainContractMode");

                elementsHolder.SetElement(4, "tutorial_12", true, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.SideFloat,
                                                0, Global.MenuPages.Map, "TutorialSlideInUpLong", "TutorialSlideOutDownLong", arrowSetup5, 0.3f, 0);
                break;

            case TutorialStep.PlayMainContract:
                var arrowSetup6 = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Bottom, 1, 0.13f, true, 0.2f);
                arrowSetup6.holderEndPos = new Vector3(0, 0.3f, 0);
                arrowSetup6.targetTR = TutorialPositionersHolder.GetPositionerTr("MissionPagePlay");

                elementsHolder.SetElement(13, "tutorial_9", true, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.SideFloat,
                                                0, Global.MenuPages.Map, "TutorialSlideInUp", "TutorialSlideOutDown", arrowSetup6, 0, 0);
                break;

            case TutorialStep.CompletedMainContract:
                // Completion steps show nothing here and move straight to the next step.
                TutorialManager.ChangeStep(TutorialStep.ChooseFreelance1Mode);

                break;

            // Repeats ChooseMainContractMode's element 4, target and arrow with text key
            // tutorial_13, but uses the short slide animations and 0 in place of 0.3f.
            case TutorialStep.MainContractsFails:
                desiredMode = MissionModes.Mission;

                var arrowSetup9 = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Bottom, 1, 0.08f, true, 0.2f);
                arrowSetup9.holderEndPos = new Vector3(0, 0.25f, 0);
                arrowSetup9.targetTR = TutorialPositionersHolder.GetPositionerTr("MainContractMode");

                elementsHolder.SetElement(4, "tutorial_13", true, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.SideFloat,
                                                0, Global.MenuPages.Map, "TutorialSlideInUp", "TutorialSlideOutDown", arrowSetup9, 0, 0);
                break;
            
            // Info steps also skip straight to the matching Choose step. ReadFreelance1Info and
            // CompletedMainContract both lead to ChooseFreelance1Mode.
            case TutorialStep.ReadFreelance1Info:
                TutorialManager.ChangeStep(TutorialStep.ChooseFreelance1Mode);
                break;

            case TutorialStep.ChooseFreelance1Mode:

                desiredMode = MissionModes.FreelancePrey;

                var arrowSetup10 = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Bottom, 1, 0.08f, true, 0.2f);
                arrowSetup10.holderEndPos = new Vector3(0, 0.25f, 0);
                arrowSetup10.targetTR = TutorialPositionersHolder.GetPositionerTr("FreelancePreyMode");

                // The freelance modes float on the left side and use elements 5 and 6.
                elementsHolder.SetElement(5, "tutorial_12", true, UIFloatingElement.UIFloatSide.Left, UIFloatingElement.UIFloatType.SideFloat,
                                                0, Global.MenuPages.Map, "TutorialSlideInUpLong", "TutorialSlideOutDownLong", arrowSetup10, 0, 0);
                break;

            case TutorialStep.PlayFreelance1Mode:
                var arrowSetup12 = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Bottom, 1, 0.13f, true, 0.2f);
                arrowSetup12.holderEndPos = new Vector3(0, 0.3f, 0);
                arrowSetup12.targetTR = TutorialPositionersHolder.GetPositionerTr("MissionPagePlay");

                elementsHolder.SetElement(13, "tutorial_9", true, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.SideFloat,
                                                0, Global.MenuPages.Map, "TutorialSlideInUp", "TutorialSlideOutDown", arrowSetup12, 0, 0);
                break;

            case TutorialStep.CompletedFreelance1:
                TutorialManager.ChangeStep(TutorialStep.ChooseFreelance2Mode);

                break;

            // Uses the same element 5 and FreelancePreyMode target as ChooseFreelance1Mode, with
            // text key tutorial_13.
            case TutorialStep.Freelance1Fails:
                desiredMode = MissionModes.FreelancePrey;

                var arrowSetup13 = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Bottom, 1, 0.08f, true, 0.2f);
                arrowSetup13.holderEndPos = new Vector3(0, 0.25f, 0);
                arrowSetup13.targetTR = TutorialPositionersHolder.GetPositionerTr("FreelancePreyMode");

                elementsHolder.SetElement(5, "tutorial_13", true, UIFloatingElement.UIFloatSide.Left, UIFloatingElement.UIFloatType.SideFloat,
                                                0, Global.MenuPages.Map, "TutorialSlideInUpLong", "TutorialSlideOutDownLong", arrowSetup13, 0, 0);
                break;

            case TutorialStep.ReadFreelance2Info:
                TutorialManager.ChangeStep(TutorialStep.ChooseFreelance2Mode);
                break;

            case TutorialStep.ChooseFreelance2Mode:

                desiredMode = MissionModes.FreelanceHunter;

                var arrowSetup14 = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Bottom, 1, 0.08f, true, 0.2f);
                arrowSetup14.holderEndPos = new Vector3(0, 0.25f, 0);
                arrowSetup14.targetTR = TutorialPositionersHolder.GetPositionerTr("FreelanceHunterMode");

                elementsHolder.SetElement(6, "tutorial_12", true, UIFloatingElement.UIFloatSide.Left, UIFloatingElement.UIFloatType.SideFloat,
                                                0, Global.MenuPages.Map, "TutorialSlideInUpLong", "TutorialSlideOutDownLong", arrowSetup14, 0, 0);
                break;

            case TutorialStep.PlayFreelance2Mode:
                var arrowSetup16 = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Bottom, 1, 0.13f, true, 0.2f);
                arrowSetup16.holderEndPos = new Vector3(0, 0.3f, 0);
                arrowSetup16.targetTR = TutorialPositionersHolder.GetPositionerTr("MissionPagePlay");

                elementsHolder.SetElement(13, "tutorial_9", true, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.SideFloat,
                                                0, Global.MenuPages.Map, "TutorialSlideInUp", "TutorialSlideOutDown", arrowSetup16, 0, 0);
                break;

            case TutorialStep.CompletedFreelance2:
                // If the second main contract has already been played, the tutorial jumps to the
                // boss; otherwise it goes to the second main contract first.
                if (TutorialManager.completedEvents.Contains(TutorialEvent.Played2ndMainContract))
                {
                    TutorialManager.ChangeStep(TutorialStep.ChooseBossMode);
                }
                else
                {
                    TutorialManager.ChangeStep(TutorialStep.Choose2ndMainContract);
                }
                break;

            case TutorialStep.Freelance2Fails:
                desiredMode = MissionModes.FreelanceHunter;

                var arrowSetup17 = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Bottom, 1, 0.08f, true, 0.2f);
                arrowSetup17.holderEndPos = new Vector3(0, 0.25f, 0);
                arrowSetup17.targetTR = TutorialPositionersHolder.GetPositionerTr("FreelanceHunterMode");

                elementsHolder.SetElement(6, "tutorial_13", true, UIFloatingElement.UIFloatSide.Left, UIFloatingElement.UIFloatType.SideFloat,
                                                0, Global.MenuPages.Map, "TutorialSlideInUpLong", "TutorialSlideOutDownLong", arrowSetup17, 0, 0);
                break;

            case TutorialStep.Choose2ndMainContract:
                MissionSelectionController.instance.Set2ndMissionTutorial();
                desiredMode = MissionModes.Mission;

                var arrowSetup18 = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Bottom, 1, 0.08f, true, 0.2f);
                arrowSetup18.holderEndPos = new Vector3(0, 0.25f, 0);
                arrowSetup18.targetTR = TutorialPositionersHolder.GetPositionerTr("MainContractMode");

                // Uses the same element 4, target and 0.3f argument as ChooseMainContractMode.
                elementsHolder.SetElement(4, "tutorial_12", true, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.SideFloat,
                                                0, Global.MenuPages.Map, "TutorialSlideInUpLong", "TutorialSlideOutDownLong", arrowSetup18, 0.3f, 0);
                break;

            case TutorialStep.Play2ndMainContract:
                var arrowSetup19 = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Bottom, 1, 0.13f, true, 0.2f);
                arrowSetup19.holderEndPos = new Vector3(0, 0.3f, 0);
                arrowSetup19.targetTR = TutorialPositionersHolder.GetPositionerTr("MissionPagePlay");

                elementsHolder.SetElement(13, "tutorial_9", true, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.SideFloat,
                                                0, Global.MenuPages.Map, "TutorialSlideInUp", "TutorialSlideOutDown", arrowSetup19, 0, 0);
                break;

            case TutorialStep.ReadBossInfo:
                TutorialManager.ChangeStep(TutorialStep.ChooseBossMode);
                break;
            case TutorialStep.ChooseBossMode:

                desiredMode = MissionModes.Boss;

                // With holderEndPos y -0.13 and amplitude 0.15, a curve value of 1 puts the arrow
                // 0.28 below its anchor position.
                var arrowSetup20 = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Bottom, 1, 0.15f, true, 0.2f);
                arrowSetup20.holderEndPos = new Vector3(0, -0.13f, 0);
                
                elementsHolder.SetElement(7, "tutorial_12", false, UIFloatingElement.UIFloatSide.Left, UIFloatingElement.UIFloatType.Relative,
                                                0, Global.MenuPages.Map, "TutorialSlideInUpLong", "TutorialSlideOutDownLong", arrowSetup20, 0, 0);
                break;

            case TutorialStep.PlayBossMode:
                var arrowSetup22 = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Bottom, 1, 0.13f, true, 0.2f);
                arrowSetup22.holderEndPos = new Vector3(0, 0.3f, 0);
                arrowSetup22.targetTR = TutorialPositionersHolder.GetPositionerTr("MissionPagePlay");

                elementsHolder.SetElement(13, "tutorial_9", true, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.SideFloat,
                                                0, Global.MenuPages.Map, "TutorialSlideInUp", "TutorialSlideOutDown", arrowSetup22, 0, 0);
                break;

            case TutorialStep.BossFails:
                desiredMode = MissionModes.Boss;

                var arrowSetup23 = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Bottom, 1, 0.15f, true, 0.2f);
                arrowSetup23.holderEndPos = new Vector3(0, -0.13f, 0);

                // Repeats ChooseBossMode's element 7 and arrow, with text key tutorial_13.
                elementsHolder.SetElement(7, "tutorial_13", false, UIFloatingElement.UIFloatSide.Left, UIFloatingElement.UIFloatType.Relative,
                                                0, Global.MenuPages.Map, "TutorialSlideInUpLong", "TutorialSlideOutDownLong", arrowSetup23, 0, 0);
                break;

            case TutorialStep.CompletedBoss:
                TutorialManager.ChangeStep(TutorialStep.ChooseDailyHuntMode);
                // The only completion step here that also calls Save, and it does so after the
                // step change.
                TutorialManager.Save(false);
                break;
            case TutorialStep.ChooseDailyHuntMode:

                desiredMode = MissionModes.DailyHunting;

                var arrowSetup24 = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Bottom, 1, 0.08f, true, 0.2f);
                arrowSetup24.holderEndPos = new Vector3(0, 0.25f, 0);
                arrowSetup24.targetTR = TutorialPositionersHolder.GetPositionerTr("DailyHuntMode");

                elementsHolder.SetElement(8, "tutorial_12", true, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.SideFloat,
                                                0, Global.MenuPages.Map, "TutorialSlideInUpLong", "TutorialSlideOutDownLong", arrowSetup24, 0, 0);
                break;

            case TutorialStep.PlayDailyHuntMode:
                var arrowSetup26 = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Bottom, 1, 0.13f, true, 0.2f);
                arrowSetup26.holderEndPos = new Vector3(0, 0.3f, 0);
                arrowSetup26.targetTR = TutorialPositionersHolder.GetPositionerTr("MissionPagePlay");

                elementsHolder.SetElement(13, "tutorial_9", true, UIFloatingElement.UIFloatSide.Right, UIFloatingElement.UIFloatType.SideFloat,
                                                0, Global.MenuPages.Map, "TutorialSlideInUp", "TutorialSlideOutDown", arrowSetup26, 0, 0);
                break;

            // End steps need no menu element and are left as no-ops.
            case TutorialStep.MainTutorialFinished:
                break;
            case TutorialStep.CompletedDailyHunt:
                break;
            case TutorialStep.TutorialFinished:
                break;
            default:
                break;
        }
    }
}
