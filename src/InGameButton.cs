using UnityEngine;

public class InGameButton : BasicButton
{
    #region PRIVATE_VARIABLES

    [HideInInspector]
    public bool canResetState = false;

    #endregion

    #region STANDARD_METHODS

    // Reset the button state
    public override void Reset()
    {
        // Text scale is restored only when baseScale has a positive z; a zero-z scale would
        // flatten the text.
        if(baseScale.z > 0f)
            buttonText.transform.localScale = baseScale;

            
        if(canResetState == true) // in case popup was opened during pressed animation (so, we waited for it to close)
            btnEnabled = true;

        // Only buttons with an effect are reset: yellow buttons clear the shader's _Alpha, others
        // set the flash back to opaque black.
        if(effect == true)
        {
            if(animType == BasicButton.AnimationType.yellowBtn)
            {
                button.material.SetFloat("_Alpha", 0f);
            }
            else
            {
                greenFlash.material.color = new Color(0f, 0f, 0f, 1f);
            }
        }
    }

    // Condition to allow the button to be pressed.
    public override bool CanClick()
    {
        // Every check must pass. The frame check stops two buttons firing on the same frame.
        if(PopupHelper.popupAnimationCount > 0)
            return false;

        if(btnEnabled == false)
            return false;

        if(Global.inputEnabled == false)
            return false;

        if(Global.lastButtonFrame == Time.frameCount)
            return false;

        if(this.enabled == false)
            return false;

        if(Global.animationCounter > 0)
            return false;

        return true;
    }

    // The button is pressed
    protected override void Pressed()
    {
        PersistentSingleton<SoundManager>.Instance.PlayButtonClick();

        lastTime = Time.time;
        Global.lastButtonFrame = Time.frameCount;
        // The button stays disabled until Reset runs; the canResetState flag set below lets Reset
        // re-enable it.
        btnEnabled = false;


        // control invocation have to be started at the same time as player presses the button, not at the end of button animation
        canResetState = true;
        if(control != null)
            control.Invoke(methodToCall, 0f);

        Animate();
    }

    // Condition to highlight the button.
    public override bool IsInteractable()
    {
        if(btnEnabled == false)
            return false;

        if(PopupHelper.PopupIsActive() == true && activeWithPopup == false)
            return false;

        return true;
    }

    // Get the world position of the button
    public override Vector2 GetFlowPos()
    {
        return transform.position + selectionOffset;
    }


    public override string ToString()
    {
        return "[INGAME BUTTON] " + transform.GetFullPath();
    }

    #endregion
}
