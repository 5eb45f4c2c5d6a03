/*
 * Hold-style variant of GameGUIButton. actionToRun fires on touch and releaseAction on release,
 * each only when control is assigned. The overridden Update keeps only an early return and does no
 * gamepad polling.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameMoveButton : GameGUIButton
{
	public UnityEvent releaseAction;
	public string releaseMethodName = "OnRelease";

	protected override void Update()
	{
		if (!Global.inputEnabled || !GameController.inGameControlActive && !unlockForTutorial)
		{
			return;
		}
	}

	protected override bool CanClick()
	{
		if (!Global.inputEnabled || !GameController.inGameControlActive && !unlockForTutorial)
		{
			return false;
		}
		return btnEnabled && !(PopupHelper.popupAnimationCount > 0);
	}

	public override void OnClick(Vector2 touchPos)
	{
		if (CanClick() && control != null)
		{
			actionToRun.Invoke();
		}
	}

	public override void OnRelease(Vector2 touchPos)
	{
		// Release is not gated by CanClick, so a hold still ends after the controls lock.
		if (control != null)
		{
			releaseAction.Invoke();
		}
	}

	public override void OnTouchDrag(Vector2 pos)
	{
	}
}
