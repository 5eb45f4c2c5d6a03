/*
 * A tappable UI button that also takes part in flow (directional) navigation. Touch clicks and
 * flow Accept both go through CanClick and then Pressed, which plays the click sound and invokes
 * methodToCall on control by name. CanClick checks the global animation, popup-animation and input
 * state, allows one press per frame, and consults the optional canClick delegate. While enabled,
 * the button is registered with FlowManager and reports its position, area and priority to it.
 */
using System;
using UnityEngine;

public class ButtonNew : AbstractButton, IFlowItem
{
	[RXDivider("FlowItem")]
	public bool canDeselect = true;

	public bool flowControlable = true;

	public MonoBehaviour control;

	public string methodToCall;

	public int priority;

	public bool activeWithPopup;

	public int areaNo;

	public bool increasePriorityAfterPressed;

	private int extraPriority;

	public Vector3 selectionOffset;

	public bool ignoreClickLock;

	public bool canSelectInactive;

	private float lastTime;

	public Func<bool> canClick;

	public override void OnClick(Vector2 touchPos)
	{
		if (CanClick())
		{
			Pressed();
		}
		else if (Time.time - lastTime > 1f)
		{
			btnEnabled = true;
		}
	}

	public override void OnTouchDrag(Vector2 pos)
	{
	}

	public override void OnRelease(Vector2 touchPos)
	{
	}

	public virtual bool CanClick()
	{
		if (ignoreClickLock)
		{
			return true;
		}
		// Pressed stores the frame in Global.lastButtonFrame, so a second button press in the same
		// frame is refused.
		if (Global.animationCounter <= 0 && PopupHelper.popupAnimationCount <= 0 && btnEnabled && Global.inputEnabled && Global.lastButtonFrame != Time.frameCount && base.enabled)
		{
			if (canClick != null)
			{
				return canClick();
			}
			return true;
		}
		return false;
	}

	protected virtual void OnEnable()
	{
		if (flowControlable && base.gameObject.activeInHierarchy)
		{
			FlowManager.RegisterItem(this);
		}
	}

	protected virtual void OnDisable()
	{
		if (flowControlable)
		{
			FlowManager.DeregisterItem(this);
		}
	}

	public virtual void Select()
	{
	}

	public virtual void Deselect()
	{
		btnEnabled = true;
	}

	protected virtual void Pressed()
	{
		lastTime = Time.time;
		Global.lastButtonFrame = Time.frameCount;
		btnEnabled = false;
		SoundManager.Instance.PlayButtonClick();
		if (control != null)
		{
			control.Invoke(methodToCall, 0f);
		}
		btnEnabled = true;
	}

	public virtual bool Accept()
	{
		if (CanClick())
		{
			Pressed();
			if (increasePriorityAfterPressed)
			{
				extraPriority = 20;
			}
			if (canDeselect)
			{
				return true;
			}
		}
		return false;
	}

	public virtual bool IsInteractable()
	{
		// Unlike CanClick, this ignores animation counters and the per-frame lock, and
		// canSelectInactive lets a disabled button still be selected.
		if ((!btnEnabled && !canSelectInactive) || (PopupHelper.PopupIsActive() && !activeWithPopup) || !flowControlable)
		{
			return false;
		}
		if (canClick != null && !canClick())
		{
			return false;
		}
		return true;
	}

	public virtual Vector2 GetFlowPos()
	{
		return base.transform.position + selectionOffset;
	}

	public int GetFlowPriority()
	{
		// The boost is read before it is cleared, so the call that clears it still returns it. For
		// example, priority 5 with a boost gives 25, then 5 once no popup is active.
		int result = extraPriority;
		if (extraPriority > 0 && !PersistentSingleton<PopupHelper>.Instance.activePopup)
		{
			extraPriority = 0;
		}
		return priority + result;
	}

	public void Drag(Vector3 dir)
	{
	}

	public bool CanDeselect()
	{
		return canDeselect;
	}

	public int GetFlowArea()
	{
		return areaNo;
	}
}
