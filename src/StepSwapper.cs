/*
 * Moves the boost tutorial to a set step once, on a click or, when checkAnyKey is on, on any key
 * but Escape. The collider's enabled flag is a one-shot latch: enabling the object or calling
 * Enable re-arms it, and a step change clears it.
 */
using UnityEngine;

public class StepSwapper : AbstractButton 
{
    public BoostTutStep boostTupStep;
    public Collider2D col;
    public bool checkAnyKey = true;
    private void OnEnable()
    {
        col.enabled = true;
    }

    public void ChangeBoostStep()
    {
        if (col.enabled)
        {
            TutorialManager.ChangeBoostStep(boostTupStep);
            col.enabled = false;
        }
            
    }
    private void Update()
    {
        // Key presses go through OnClick so the popup, input and tutorial-control checks in
        // CanClick apply to them as well.
        if (!col.enabled || !checkAnyKey)
            return;
        if (Moga_Input.anyKeyDown)
        {
            if (!Moga_Input.GetKeyDown(KeyCode.Escape))
            {
                OnClick(Vector2.zero);
            }
        } 
    }

    public override void OnClick(Vector2 touchPos)
    {
        if (!CanClick()) return;
        ChangeBoostStep();
    }

    public override void OnTouchDrag(Vector2 pos)
    {
        
    }

    public override void OnRelease(Vector2 touchPos)
    {
        
    }
    bool CanClick()
    {
        return !PersistentSingleton<PopupHelper>.Instance.anyPopupActive && Global.inputEnabled && TutorialManager.boostTutControlEnabled;
    }
    public void Enable()
    {
        col.enabled = true;
    }
    public void Disable()
    {
        col.enabled = false;
    }

}
