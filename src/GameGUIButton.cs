/*
 * In-game control button that runs its UnityEvent when tapped, or when its mapped gamepad key goes
 * down, as long as CanClick allows it. While enabled it is registered with ResetHandler, and a
 * reset clears the tutorial unlock.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class GameGUIButton : AbstractButton, IClickable, IReset
{
	public UnityEvent actionToRun;
	public MonoBehaviour control;
	public string methodToCall;
	public bool isButton;
	public Vector3 scale;
	public GameInputKey gamePadKey;

	public void ResetToDefault()
	{
		unlockForTutorial = false;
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
		// Records the starting scale that ScaleButton shrinks from and then restores.
		scale = transform.localScale;
	}

	protected virtual void Update()
	{
		if (!CanClick())
		{
			return;
		}
		// A key press goes through the same OnClick path as a tap, with a zero touch position.
		if (FlowManager.GetKeyDown(Options.GetKeys(gamePadKey)))
		{
			OnClick(Vector2.zero);
		}
	}

	public override void OnClick(Vector2 touchPos)
	{
		if (CanClick())
		{
			actionToRun.Invoke();
		}
	}

	public override void OnRelease(Vector2 touchPos)
	{
	}

	public override void OnTouchDrag(Vector2 pos)
	{
	}

	protected virtual bool CanClick()
	{
		// unlockForTutorial only stands in for the in-game control check; btnEnabled, input and
		// popup checks still apply.
		return 	btnEnabled
						&& PopupHelper.popupAnimationCount <= 0
						&& Global.inputEnabled
						&& (GameController.inGameControlActive
						|| unlockForTutorial);
	}

	private IEnumerator ScaleButton()
	{
		// When isButton is set, the button shrinks to 80 percent for 0.1 s. After that,
		// methodToCall is invoked on control by name.
		if (isButton)
		{
			transform.localScale = scale * 0.8f;
			yield return new WaitForSeconds(0.1f);
			transform.localScale = scale;
		}
		if (control != null)
		{
			control.Invoke(methodToCall, 0f);
		}
	}
}
