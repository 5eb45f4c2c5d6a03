/*
 * Base behaviour for a popup. Enabling it makes the flow wait for the popup. Closing runs a
 * one-shot custom action, or else the default PopupHelper close. Destroying it removes its popupID
 * entry from the shared PopupHelper registry.
 */
using UnityEngine;
using System.Collections.Generic;


public class BasicPopupController : MonoBehaviour
{
    public delegate void PopupButtonAction();

    public AnimationHelper animationHelper;
    public List<Button> popupButtons = new List<Button>();
    public System.Action customCloseAction;
    public string popupID;
    private bool isShuttingDown = false;

    public PopupButtonController[] buttons;

    public virtual void Enable()
    {
        FlowManager.WaitForPopup();
    }

    public virtual void Disable()
    {
       
    }

    public void RunCustomCloseAction()
    {
        // Close requests are ignored while PopupHelper still counts any popup animation as
        // running.
        if(PopupHelper.popupAnimationCount > 0)
        {
            return;
        }
        
        if (customCloseAction != null)
        {
            customCloseAction.Invoke();
			// Cleared after use, so a second close falls back to PopupHelper.ClosePopup.
			customCloseAction = null;
        }
        else
        {
            PopupHelper.ClosePopup();
        }
    }

	void OnApplicationQuit()
	{
		// Set on quit so that OnDestroy skips the PopupHelper lookup while the application is
		// tearing objects down.
		isShuttingDown = true;
	}
	void OnDestroy(){
		if(!isShuttingDown && PersistentSingleton<PopupHelper>.Instance != null)
		{
			PersistentSingleton<PopupHelper>.Instance.popups.Remove (popupID);
		}
	}

	public IFlowItem SelectMainBtn()
	{
		int activatedButtons = 0;
		for (int i = 0; i < buttons.Length; i++)
		{
			if (buttons[i].button.script.isActiveAndEnabled) activatedButtons++;
				
		}
		// Returns the entry at index (active count − 1). With three buttons of which two are
		// active, buttons[1] is returned; with none active, the result is null.
		if (activatedButtons >= 1) return buttons[activatedButtons - 1].button.script;
		
		return null;
	}
    
    
}
