/*
 * A flow-navigable sprite button. When a press passes CanClick, it plays a click sound, invokes a
 * named method on a target component and runs a press animation. Yellow buttons fade a shine
 * overlay and shrink the text, while green buttons stretch a flash quad and then fade it to black.
 * During the animation btnEnabled stays false, and it is set back at the end only if
 * enableAfterTime is set. Grayscale is driven through a shared MaterialPropertyBlock on the main
 * sprite plus one block per extra element, either instantly or tweened by iTween. Enabled,
 * flow-controllable instances register with FlowManager.
 */
using System.Collections;
using UnityEngine;

public class BasicButton : AbstractButton, IClickable, IFlowItem
{
	public enum AnimationType
	{
		greenBtn,
		yellowBtn
	}

	public MonoBehaviour control;

	public string methodToCall;

	public AnimationType animationType;

	public bool enableAfterTime = true;

	public float animationTime = 0.3f;

	public bool effect;

	public ButtonShine shine;

	public AnimationCurve greenCurve;

	public Renderer greenFlash;

	public GameObject buttonText;

	public SpriteRenderer button;

	public Pulse pulse;

	public SpriteRenderer[] grayscaleElements;

	public AnimationCurve curve;

	/// <summary>
	/// Captured in Awake from the text's scale. Reset restores it only when its z is above zero, so
	/// the zero default left by a missing text is never applied.
	/// </summary>
	[HideInInspector]
	public Vector3 baseScale;

	/// <summary>
	/// Time of the last press. OnClick uses it to re-enable a button that has stayed disabled for
	/// more than one second.
	/// </summary>
	protected float lastTime;

	private Transform greenTransform;

	public int priority;

	public bool activeWithPopup;

	public int areaNo;

	public bool increasePriorityAfterPressed;

	/// <summary>
	/// Set to 20 after an accepted press when increasePriorityAfterPressed is set. GetFlowPriority
	/// clears it once no popup is active.
	/// </summary>
	private int extraPriority;

	public Vector3 selectionOffset;

	public bool ignoreClickLock;

	public bool canSelectInactive;

	[RXDivider("FlowItem")]
	public bool canDeselect = true;

	public bool flowControlable = true;

	/// <summary>
	/// Created lazily from the main sprite's current block, so properties already set on it are
	/// kept. Both grayscale reads and grayscale writes use it.
	/// </summary>
	private MaterialPropertyBlock propertyBlock;

	public AnimationType animType
	{
		get
		{
			return animationType;
		}
		set
		{
			animationType = value;
			// Setting the type calls Reset, so the shine, flash and pulse match the new type.
			Reset();
		}
	}

	private void Awake()
	{
		if (buttonText != null)
		{
			baseScale = buttonText.transform.localScale;
		}
		if (greenFlash != null)
		{
			greenTransform = greenFlash.transform;
		}
	}

	private void GetPropertyBlock()
	{
		if (propertyBlock == null)
		{
			propertyBlock = new MaterialPropertyBlock();
			button.GetPropertyBlock(propertyBlock);
		}
	}

	public void SetAlphaPropertyBlock(float value)
	{
		if (shine != null)
		{
			// The value scales RGB only, with alpha fixed at 1. At 0, ButtonShine hides its
			// renderer.
			shine.SetColorPropertyBlock("_Color", new Color(value, value, value, 1f));
		}
	}

	private void SetGrayscalePropertyBlock(float value)
	{
		GetPropertyBlock();
		propertyBlock.SetFloat("_GrayscaleFactor", value);
		button.SetPropertyBlock(propertyBlock);
	}

	public virtual bool CanClick()
	{
		if (ignoreClickLock)
		{
			return true;
		}
		// A click needs all of these: no running animation or popup animation, btnEnabled and the
		// component both enabled, input on, and no other button pressed in the same frame.
		// ignoreClickLock skips every check.
		return 	Global.animationCounter <= 0
								&& PopupHelper.popupAnimationCount <= 0
								&& btnEnabled
								&& Global.inputEnabled
								&& Global.lastButtonFrame != Time.frameCount
								&& enabled;
	}

	private void ActiveBtn()
	{
		if (enableAfterTime)
		{
			btnEnabled = true;
		}
		// Runs as the callback when the green flash has finished fading, and hides the flash
		// object.
		greenFlash.gameObject.SetActive(false);
	}

	public virtual void Reset()
	{
		if (baseScale.z > 0f && buttonText != null)
		{
			buttonText.transform.localScale = baseScale;
		}
		if (effect)
		{
			if (animType == AnimationType.yellowBtn)
			{
				SetAlphaPropertyBlock(0f);
				if (pulse != null)
				{
					pulse.enabled = false;
				}
			}
			else
			{
				// In the green idle state the flash is black and the pulse runs. In the yellow
				// idle state the shine is hidden and the pulse is stopped.
				greenFlash.material.color = new Color(0f, 0f, 0f, 1f);
				if (pulse != null)
				{
					pulse.enabled = true;
				}
			}
		}
	}

	protected void Animate()
	{
		// Without effect or a sprite nothing animates, and the button is re-enabled at once
		// regardless of enableAfterTime.
		if (effect && button != null)
		{
			if (animType == AnimationType.yellowBtn)
			{
				SetAlphaPropertyBlock(0f);
				StartCoroutine(AnimateYellow());
			}
			else
			{
				StartCoroutine(AnimateGreen());
			}
		}
		else
		{
			btnEnabled = true;
		}
	}

	public void SetAnimType(AnimationType animType)
	{
		this.animType = animType;
		// The property setter has already called Reset. The pulse is then switched with TurnOn or
		// TurnOff.
		if (animType == AnimationType.greenBtn)
		{
			pulse.TurnOn();
		}
		else
		{
			pulse.TurnOff();
		}
	}

	protected virtual IEnumerator AnimateYellow()
	{
		float t = 0f;
		Vector3 scale = Vector3.zero;
		// t runs from 0 to 1 over animationTime seconds. With 0.3 s at 60 fps it grows by about
		// 0.056 per frame, so the loop lasts about 18 frames. Shine brightness follows the curve,
		// and text scale follows one minus the curve.
		while (t < 1f)
		{
			SetAlphaPropertyBlock(curve.Evaluate(t));
			float temp = 1f - curve.Evaluate(t);
			scale = baseScale * temp;
			buttonText.transform.localScale = scale;
			t += Time.deltaTime / animationTime;
			yield return null;
		}
		SetAlphaPropertyBlock(0f);
		buttonText.transform.localScale = baseScale;
		if (enableAfterTime)
		{
			btnEnabled = true;
		}
	}

	protected IEnumerator AnimateGreen()
	{
		greenFlash.gameObject.SetActive(true);
		float t = 0f;
		Vector3 scale = Vector3.zero;
		Vector3 scaleGreen = greenFlash.transform.localScale;

		greenFlash.material.color = new Color(1f, 1f, 1f, 1f);
		while (t < 1f)
		{
			float temp = 1f - curve.Evaluate(t);
			scale = baseScale * temp;
			buttonText.transform.localScale = scale;
			// Only the flash's y scale changes, set to the greenCurve value divided by 10. x and z
			// keep their starting values.
			scaleGreen.y = greenCurve.Evaluate(t) / 10f;
			greenTransform.localScale = scaleGreen;
			t += Time.deltaTime / animationTime;
			yield return null;
		}
		buttonText.transform.localScale = baseScale;
		// end animation
		CoroutineManager.ColorTo(greenFlash, new Color(0f, 0f, 0f, 1f), 0.2f, ActiveBtn);
	}

	public void SetGrayscaleInstant(float value)
	{
		// Stops a running bool-driven grayscale tween so that it cannot overwrite the value set
		// here.
		iTween.StopByName(base.gameObject, "SetGrayscale");
		SetGrayscale(value);
	}

	public void SetGrayscale(bool gray)
	{
		iTween.StopByName(base.gameObject, "SetGrayscale");
		GetPropertyBlock();
		if (gray)
		{
			// The tween named SetGrayscale calls SetGrayscale(float) on every update. It goes from
			// the sprite's current factor to 1 over 0.4 s, starting after 0.1 s.
			iTween.ValueTo(base.gameObject, iTween.Hash("from", propertyBlock.GetFloat("_GrayscaleFactor"), "to", 1f, "time", 0.4f, "delay", 0.1f, "name", "SetGrayscale", "onupdate", "SetGrayscale", "onupdatetarget", base.gameObject));
		}
		else
		{
			iTween.ValueTo(base.gameObject, iTween.Hash("from", propertyBlock.GetFloat("_GrayscaleFactor"), "to", 0f, "time", 0.4f, "delay", 0.1f, "name", "SetGrayscale", "onupdate", "SetGrayscale", "oncomplete", "Colored"));
		}
	}

	public void SetGrayscale(float val)
	{
		MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
		for (int i = 0; i < grayscaleElements.Length; i++)
		{
			// Each element's block is read from that element's own renderer before the factor is
			// set. The main sprite is then updated through the shared block.
			grayscaleElements[i].GetPropertyBlock(materialPropertyBlock);
			materialPropertyBlock.SetFloat("_GrayscaleFactor", val);
			grayscaleElements[i].SetPropertyBlock(materialPropertyBlock);
		}
		SetGrayscalePropertyBlock(val);
	}

	public void ChangeState(bool enable)
	{
		if (!base.gameObject.activeInHierarchy)
		{
			return;
		}
		GetPropertyBlock();
		// This tween name differs from the one SetGrayscale(bool) uses, so only an earlier
		// ChangeState tween is stopped here.
		iTween.StopByName(base.gameObject, "SetGrayscaleReversed");
		if (!enable)
		{
			btnEnabled = false;
			// enableAfterTime is cleared as well, so a running press animation cannot re-enable
			// the button at its end.
			enableAfterTime = false;
			if (pulse != null)
			{
				pulse.enabled = false;
			}
			iTween.ValueTo(base.gameObject, iTween.Hash("from", propertyBlock.GetFloat("_GrayscaleFactor"), "to", 1f, "time", 0.4f, "delay", 0.1f, "name", "SetGrayscaleReversed", "onupdate", "SetGrayscale", "onupdatetarget", base.gameObject));
		}
		else
		{
			btnEnabled = true;
			enableAfterTime = true;
			if (pulse != null)
			{
				pulse.enabled = true;
			}
			iTween.ValueTo(base.gameObject, iTween.Hash("from", propertyBlock.GetFloat("_GrayscaleFactor"), "to", 0f, "time", 0.4f, "delay", 0.1f, "name", "SetGrayscaleReversed", "onupdate", "SetGrayscale", "oncomplete", "Colored"));
		}
	}

	public void SetButtonActiveInstant(bool gray)
	{
		if (!base.gameObject.activeInHierarchy)
		{
			return;
		}
		// A false argument disables the button and grays it fully. A true argument enables the
		// button and removes the gray, with no tween.
		if (!gray)
		{
			btnEnabled = false;
			enableAfterTime = false;
			if (pulse != null)
			{
				pulse.enabled = false;
			}
			SetGrayscalePropertyBlock(1f);
		}
		else
		{
			btnEnabled = true;
			enableAfterTime = true;
			if (pulse != null)
			{
				pulse.enabled = true;
			}
			SetGrayscalePropertyBlock(0f);
		}
	}

	private void StartFlash()
	{
		Animate();
	}

	private void StopFlash()
	{
	}

	protected virtual void OnEnable()
	{
		// The button registers with FlowManager only while flowControlable is set, and OnDisable
		// deregisters it on the same flag.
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
		// Selection through flow navigation plays the press animation without invoking the target
		// method.
		StartFlash();
	}

	public virtual void Deselect()
	{
		StopFlash();
	}

	public override void OnClick(Vector2 touchPos)
	{
		if (CanClick())
		{
			Pressed();
		}
		else if (Time.time - lastTime > 1f && enableAfterTime)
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

	protected virtual void Pressed()
	{
		lastTime = Time.time;
		// Marks this frame so that CanClick refuses any other button checked later in the same
		// frame.
		Global.lastButtonFrame = Time.frameCount;
		btnEnabled = false;
		PersistentSingleton<SoundManager>.Instance.PlayButtonClick();
		if (control != null)
		{
			control.Invoke(methodToCall, 0f);
		}
		Animate();
	}

	/// <summary>
	/// Returns true only when the press went through and canDeselect is set. A refused press, or a
	/// button that cannot be deselected, returns false.
	/// </summary>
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
		// Selectable when btnEnabled or canSelectInactive is set, when no popup is active or the
		// button is allowed with popups, and while it is flow-controllable.
		return (btnEnabled || canSelectInactive) && (!PopupHelper.PopupIsActive() || activeWithPopup) && flowControlable;
	}

	public virtual Vector2 GetFlowPos()
	{
		return base.transform.position + selectionOffset;
	}

	public int GetFlowPriority()
	{
		// The bonus is read before it is cleared, so it still counts once. For example, priority 5
		// with bonus 20 gives 25 on that call and 5 afterward when no popup is active.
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

	public override string ToString()
	{
		return "[BASIC BUTTON] " + base.transform.GetFullPath();
	}
}
