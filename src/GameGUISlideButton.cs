/*
 * Slide-to-confirm control. A touch starts a drag and shows the slider, and dragging moves the
 * main part toward maxDragPos. On release it either invokes methodToCall on control or snaps the
 * part back and hides the slider. Progress is the dragged distance divided by the full distance,
 * and the action fires only once that reaches 1. The onTouchDown and onRelease actions let callers
 * react to touch and release. A reset through ResetHandler hides every slider part and stops
 * dragging.
 */
using System;
using UnityEngine;

public class GameGUISlideButton : AbstractButton, IClickable, IReset
{
	public MonoBehaviour control;
	public string methodToCall;
	public GameInputKey gamePadKey;
	public Transform maxDragPos;
	public Transform mainPartTr;
	/// <summary>
	/// Indexes 0 to 2 are used directly. Index 2 is turned on only by StartUseAnim.
	/// </summary>
	public GameObject[] masks;
	public GameObject dragPart;
	private bool dragEnabled;
	private Vector3 swipePos;
	private Vector2 lastPos;
	private float xDistance;
	public float targetPositionAccuracy;
	public float maximumPosX;
	public ItemSliderAnim uiSliderAnim;
	public Action onTouchDown;
	public Action onRelease;
	private Vector3 delta = Vector3.zero;

	public void ResetToDefault()
	{
		unlockForTutorial = false;
		delta = Vector3.zero;
		DeactivateSlider();
		dragEnabled = false;
	}

	public void DeactivateSlider()
	{
		dragPart.SetActive(false);
		for (int i = 0; i < masks.Length; i++)
		{
			masks[i].SetActive(false);
		}
	}

	private void HideSlider()
	{
		masks[2].SetActive(false);
		for (int i = 0; i < 2; i++)
		{
			masks[i].SetActive(true);
		}
		uiSliderAnim.SlideOut();
	}

	public void StartUseAnim()
	{
		masks[2].SetActive(true);
		masks[1].SetActive(false);
		masks[0].SetActive(false);
		uiSliderAnim.UseAnim();
	}

	private void ShowSlider()
	{
		dragPart.SetActive(true);
		masks[2].SetActive(false);
		for (int i = 0; i < 2; i++)
		{
			masks[i].SetActive(true);
		}
		uiSliderAnim.SliderIn();
	}

	public void SlideInCompleted()
	{
		masks[1].SetActive(false);
	}

	public void OnEnable()
	{
		ResetHandler.Register(this);
	}

	public void OnDisable()
	{
		ResetHandler.Unregister(this);
	}

	private void Start()
	{
		maximumPosX = maxDragPos.localPosition.x;
		// Stored as an absolute value, so the full drag distance is positive whichever side of the
		// part maxDragPos is on.
		xDistance = maximumPosX - mainPartTr.localPosition.x;
		if (xDistance < 0f)
		{
			xDistance *= -1f;
		}
	}

	protected virtual void Update()
	{
		if (!CanClick())
		{
			return;
		}
		if (FlowManager.GetKeyDown(Options.GetKeys(gamePadKey)))
		{
			OnClick(Vector2.zero);
		}
	}

	public override void OnClick(Vector2 touchPos)
	{
		if (CanClick())
		{
			StartDrag(touchPos);
			if (onTouchDown != null)
			{
				onTouchDown();
			}
		}
	}

	public override void OnRelease(Vector2 touchPos)
	{
		EndDrag();
		if (onRelease != null)
		{
			onRelease();
		}
	}

	public override void OnTouchDrag(Vector2 pos)
	{
		if (!dragEnabled)
		{
			return;
		}
		Vector2 vector = CameraHolder.instance.guiCamera.ScreenToWorldPoint(pos);
		// Movement is summed from frame-to-frame deltas in GUI camera world space, not taken from
		// the absolute touch point.
		delta = vector - lastPos;
		lastPos = vector;
		swipePos += new Vector3(delta.x, delta.y);
		// Dragging toward negative x raises progress. For example, xDistance 2 with swipePos.x -1
		// gives 0.5, and -2 gives 1. The value is not clamped, so overshooting gives more than 1.
		targetPositionAccuracy = (0f - swipePos.x) / xDistance;
		// The shown position stays between maxDragPos x and 0, while swipePos itself keeps moving
		// past those bounds.
		SetMainPartPosX(Mathf.Clamp(swipePos.x, maxDragPos.localPosition.x, 0f));
	}

	public void SetMainPartPosX(float x)
	{
		mainPartTr.SetXLocal(x);
	}

	private void EndDrag()
	{
		// While a QTE is active, release does nothing, so the drag state and the part's position
		// stay as they were.
		if (QTEManager.IsActive())
		{
			return;
		}
		dragEnabled = false;
		delta = Vector3.zero;
		// CanClick is checked again at release, so a popup or input lock that arrives mid-drag
		// cancels the action and the part snaps back.
		if (targetPositionAccuracy >= 1f && CanClick() && control != null)
		{
			control.Invoke(methodToCall, 0f);
		}
		else
		{
			mainPartTr.SetXLocal(0f);
			HideSlider();
		}
	}

	private void StartDrag(Vector2 pos)
	{
		lastPos = CameraHolder.instance.guiCamera.ScreenToWorldPoint(pos);
		dragEnabled = true;
		// swipePos starts from the part's current local position, so the drag continues from
		// wherever the part is.
		swipePos = mainPartTr.localPosition;
		ShowSlider();
	}

	protected virtual bool CanClick()
	{
		// Same checks as GameGUIButton, plus no active QTE.
		return 	btnEnabled
						&& PopupHelper.popupAnimationCount <= 0
						&& Global.inputEnabled
						&& (GameController.inGameControlActive || unlockForTutorial)
						&& !QTEManager.IsActive();
	}
}
