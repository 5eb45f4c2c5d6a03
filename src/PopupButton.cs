/*
 * Popup button that requires it be enabled, no popup animation running, input enabled and no other
 * press this frame. It does not check Global.animationCounter.
 */
using UnityEngine;

public class PopupButton : BasicButton {
	
	#region OVERRIDE_METHODS

	public override bool CanClick()
	{
		if(btnEnabled == false)
			return false;
        
        if(PopupHelper.popupAnimationCount > 0)
            return false;
		
		if(Global.inputEnabled == false)
			return false;
		
		if(Global.lastButtonFrame == Time.frameCount)
			return false;
		
		
		return true;
	}

	// Condition to highlight the button.
	public override bool IsInteractable()
	{
		return btnEnabled;
	}
		
	#endregion

	public override string ToString()
	{
		return "[POPUP BUTTON] " + transform.GetFullPath();
	}
}
