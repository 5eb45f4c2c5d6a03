/*
 * Adapts a slide button to the GUIElement interface: touch and release handlers go straight to the
 * button's events, and enabling goes through the collider and both button flags.
 */
using System;
using UnityEngine;

public sealed class GUIElementSlideBtn : GUIElement
{
    public Collider2D btnCollider;
    public GameGUISlideButton button;
    public InGameButton inGameButton;

    /// <summary>
    /// Handlers are added as delegates, so registering the same one twice makes it run twice until
    /// it is unset twice.
    /// </summary>
    public sealed override void SetOnReleaseDownAction(Action onRelese)
    {
        button.onRelease += onRelese;
    }

    public sealed override void SetOnTouchDownAction(Action onTouchDown)
    {
        button.onTouchDown += onTouchDown;
    }

    public sealed override void UnsetOnReleaseDownAction(Action onRelese)
    {
        button.onRelease -= onRelese;
    }

    public sealed override void UnsetOnTouchDownAction(Action onTouchDown)
    {
        button.onTouchDown -= onTouchDown;
    }

    public sealed override bool CanChangeState()
    {
        return (button.unlockForTutorial && tutorialEnabled && !hidden);
    }

    public sealed override void SetStateForTutorial(bool state)
    {
        button.unlockForTutorial = state;
    }
    
    /// <summary>
    /// Everything depends on the collider: if btnCollider is null, neither button flag changes
    /// either.
    /// </summary>
    public sealed override void SetElementState(bool state)
    {
        if (btnCollider != null)
        {
            btnCollider.enabled = state;
            if (button != null)
            {
                button.btnEnabled = state;
            }
            if (inGameButton != null)
            {
                inGameButton.btnEnabled = state;
            }
        }
    }
    
    /// <summary>
    /// Any positive grayscale disables the button, and 0 or below enables it. For example, 0.5
    /// disables input and sets the shader factor to 0.5 on every renderer.
    /// </summary>
    public void SetElementsGrayscale(float grayscale)
    {
        if (grayscale > 0)
        {
            SetElementState(false);
        } else
        {
            SetElementState(true);
        }

            
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].material.SetFloat("_GrayscaleFactor", grayscale);
        }
    }
}
