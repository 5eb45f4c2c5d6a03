/*
 * Menu play button that stays disabled on the gun page until the first-gun tutorial step is done,
 * and on the map page while no mission mode is active. It rechecks these rules whenever the menu
 * page or tutorial step changes. A press calls a control method chosen by page: methodsToCalls[0]
 * on the map page and methodsToCalls[1] on the gun page, where it may also queue the next tutorial
 * step.
 */
using UnityEngine;

public class MenuPlayButton : BasicButton
{
    public string[] methodsToCalls;
    protected override void OnEnable()
    {
        base.OnEnable();
        Global.onMenuPageChanged += MenuPageChanged;
        // Subscribed here and removed in OnDisable, so a disabled button receives no page or
        // tutorial events.
        TutorialManager.StepChangedEvent += TutorialStepChanged;

        TryDisableButton();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        TutorialManager.StepChangedEvent -= TutorialStepChanged;
        Global.onMenuPageChanged -= MenuPageChanged;
    }

    private void TutorialStepChanged(TutorialStep step)
    {
        TryDisableButton();
    }

    private void TryDisableButton()
    {
        if((TutorialManager.StepIsDone(TutorialStep.BuyFirstGun) == false && Global.ActivePage == Global.MenuPages.Gun) ||
           (PlayerData.activeMode == MissionModes.None && Global.ActivePage == Global.MenuPages.Map))
        {
            enableAfterTime = false;
            ChangeState(false);
            return;
        }

        // Only a button that is currently off is switched back on, which is also how a button
        // disabled by a press becomes usable again on the next page or tutorial change.
        if(btnEnabled == false)
        {
            enableAfterTime = true;
            ChangeState(true);
        }
    }

    private void MenuPageChanged()
    {
        TryDisableButton();
    }

    public override bool CanClick()
    {
        if(btnEnabled == false)
            return false;
        if(Global.animationCounter > 0)
            return false;
        if(PopupHelper.popupAnimationCount > 0)
            return false;
        // Half-second cooldown after the last press.
        if(Time.time - lastTime <= 0.5f)
            return false;
        if(Global.inputEnabled == false)
            return false;
        if(Global.lastButtonFrame == Time.frameCount)
            return false;

        return true;
    }

    protected override void Pressed()
    {
        lastTime = Time.time;

        Global.lastButtonFrame = Time.frameCount;
        

        btnEnabled = false;
        // Without control, the sound and the method call are skipped, but the press still disables
        // and animates the button.
        if(control != null)
        {
            PersistentSingleton<SoundManager>.Instance.PlayButtonClick();

            if(Global.ActivePage == Global.MenuPages.Gun)
            {
                if(TutorialManager.IsAllDone() == false)
                {
                    SwrveEventsController.SendEventOnce("tutorial.menu.step17_weapons_play_tap");
                    // The next tutorial step starts 0.4 s later through CoroutineManager, after
                    // the gun page's method has been invoked.
                    CoroutineManager.LaunchCoroutine(MenuTutorialController.DoStep(TutorialStep.GoToMapMenu, TutorialStep.ChooseMainContractMode, true), 0.4f);
                }
                control.Invoke(methodsToCalls[1], 0f);
            }
            else if(Global.ActivePage == Global.MenuPages.Map)
                control.Invoke(methodsToCalls[0], 0f);
        }
        
        Animate();
    }


    public override string ToString()
    {
        return "[MENU PLAY BUTTON] " + transform.GetFullPath();
    }
}
