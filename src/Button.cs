/*
 * Wrapper that holds a label, a background sprite and a BasicButton, and switches the button
 * between usable and grayed states.
 */
using UnityEngine;

public class Button : MonoBehaviour
{
	public enum ButtonType
	{
		Normal,
		Video,
		Share,
		Green
	}

	public StringLabel btnText;

	public SpriteRenderer bg;

	public ButtonType type;

	public BasicButton script;

	private void OnEnable()
	{
		if (script != null)
		{
			script.Reset();
		}
	}

	public void ClearText()
	{
		btnText.Clear();
	}

	public void SetButtonTextData(StringData textData)
	{
		btnText.UpdateTextAndSize(textData);
	}

	public void SetButtonText(string text)
	{
		btnText.UpdateText(text);
	}

	public void UpdateButtonTextId(string id)
	{
		btnText.RefreshWithId(id);
	}

	/// <summary>
	/// This pair only toggles btnEnabled, so the component stays enabled and registered with
	/// FlowManager. Deactivate and Activate toggle the component itself, which also removes or adds
	/// that registration.
	/// </summary>
	public void DisableWithSelection()
	{
		// Going through bg.material gives this renderer its own material instance, unlike the
		// property blocks BasicButton uses.
		bg.material.SetFloat("_GrayscaleFactor", 1f);
		script.btnEnabled = false;
	}

	public void ActivateWithSelection()
	{
		bg.material.SetFloat("_GrayscaleFactor", 0f);
		script.btnEnabled = true;
	}

	public void Deactivate()
	{
		bg.material.SetFloat("_GrayscaleFactor", 1f);
		script.enabled = false;
	}

	public void DeactivateWithAnim()
	{
		// ChangeState runs before the component is disabled so that it can start the gray tween
		// while the object is active.
		script.ChangeState(false);
		script.enabled = false;
	}

	public void DeactivateAllWithAnim()
	{
		script.ChangeState(false);
		script.enabled = false;
	}

	public void Activate()
	{
		bg.material.SetFloat("_GrayscaleFactor", 0f);
		script.enabled = true;
	}

	public void ActivateWithAnim()
	{
		script.ChangeState(true);
		script.enabled = true;
	}
}
