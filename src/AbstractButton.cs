/*
 * Base for touch buttons. Clicked and Released pass only the touch position on to the abstract
 * OnClick and OnRelease, and the finger id is dropped.
 */
using UnityEngine;

public abstract class AbstractButton : MonoBehaviour, IClickable
{
	public bool unlockForTutorial;

	public static GameObject backTo;

	public bool btnEnabled = true;

	public virtual void Clicked(Vector2 touchPos, int fingerId)
	{
		OnClick(touchPos);
	}

	public virtual void Released(Vector2 touchPos, int fingerId)
	{
		OnRelease(touchPos);
	}

	public abstract void OnClick(Vector2 touchPos);

	public abstract void OnTouchDrag(Vector2 pos);

	public abstract void OnRelease(Vector2 touchPos);
}
