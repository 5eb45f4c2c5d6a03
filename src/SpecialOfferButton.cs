using UnityEngine;

public class SpecialOfferButton : BasicButton {

	public enum ButtonMechanic
	{
		Shop,           // The button will act like a regular button, but depending on the click/drag part it will call a different method
		Popup
	}

	private ButtonMechanic buttonMechanic = ButtonMechanic.Popup;

	private Roller roller;

	public void SetButtonMechanic(ButtonMechanic newMechanic)
	{
		buttonMechanic = newMechanic;
	}

	// We set the roller object from the view, because of flow (bottom screens have a different roller)
	public void SetRoller(Roller r)
	{
		roller = r;
	}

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

	public override string ToString()
	{
		return "[POPUP BUTTON] " + transform.GetFullPath();
	}

	public override void OnRelease(Vector2 touchPos)
	{
		// Shop mode: a release within 0.2 s of the click is a tap and presses. Anything longer is
		// a drag, left to the roller. Without a roller every release presses.
		if (buttonMechanic == ButtonMechanic.Shop)
		{
			if (roller != null)
			{
				roller.OnRelease(touchPos);	

				// if we click quickly on the button, call the Buy method, else we were rolling and we let the roller method execute its code (Drag)
				if (Time.time - lastTime < 0.2f)
				{
					Pressed();	
				}
			}
			else
			{
				Pressed();	
			}
		}    
	}


	public override void OnClick(Vector2 touchPos)
	{
		if (CanClick())
		{
			if (buttonMechanic == ButtonMechanic.Popup)
			{
				Pressed();
			}
			else
			{
				if (roller != null)
				{
					roller.OnClick(touchPos);
					// Records the touch start for the tap-length check in OnRelease.
					lastTime = Time.time;
				}
			}
		}else if(Time.time - lastTime > 1f && enableAfterTime)
		{
			// While clicks are blocked, a click more than 1 s after the last press re-enables the
			// button if enableAfterTime allows. That click itself does not press.
			btnEnabled = true;
		}
	}

	public override void OnTouchDrag(Vector2 pos)
	{
		if (roller != null)
		{
			roller.OnTouchDrag(pos);
		}
	}
	
	#endregion
}
