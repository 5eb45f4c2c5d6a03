/*
 * Page arrow button. A press calls its control method at once; from the end of that frame it plays
 * a yellow flash with a shrinking label, while darkening pagBG and nudging and shrinking the
 * parent transform. The parent's position and scale are captured on each press and restored when
 * Darken ends. Global.animationCounter stays raised for the whole Darken run, which blocks buttons
 * that check it.
 */
using UnityEngine;
using System.Collections;

public class PaginationButton : BasicButton {
	
	private Transform parentTransform;
	private Vector3 startPos, startScale;
	private bool _isGray;
	
	public SpriteRenderer pagBG;
	
	/// <summary>
	/// Graying also disables the button, and clearing it re-enables the button.
	/// </summary>
	public bool isGray
	{
		get
		{
			return _isGray;
		}
		set
		{
			_isGray = value;
			btnEnabled = !value;
		}
	}
	
	public bool isLeft;
	public AnimationCurve paginationCurve;
	public float moveFactorControl = 10;

	#region OVERRIDE_METHODS
	
	public override bool CanClick()
	{
		if(btnEnabled == false)
			return false;
		
		// 0.6 s cooldown between presses.
		if(Time.time - lastTime <= 0.6f)
			return false;
		
		if(PopupHelper.popupAnimationCount > 0)
			return false;
		
		if(Global.animationCounter > 0)
			return false;
		
		if(Global.inputEnabled == false)
			return false;
		
		if(Global.lastButtonFrame == Time.frameCount)
			return false;
		
		return true;
	}

	
	// Action when the button is pressed
	protected override void Pressed()
	{
		Global.lastButtonFrame = Time.frameCount;
		// The parent is captured on every press, so Darken always restores the layout that was
		// current when pressed.
		parentTransform = gameObject.transform.parent;
		startPos = parentTransform.localPosition;
		startScale = parentTransform.localScale;

		lastTime = Time.time;

		PersistentSingleton<SoundManager>.Instance.PlayButtonClick();
		StartCoroutine(Animation());
	}

	protected override IEnumerator AnimateYellow()
	{
		float t = 0f;
		Vector3 scale = Vector3.zero;
		
		while(t < 1f)
		{
			
			SetAlphaPropertyBlock(curve.Evaluate(t));
			// The label shrinks by the curve value; for example, a curve value of 0.3 leaves the
			// label at 70% of baseScale.
			float temp = 1f - curve.Evaluate(t);
			scale = baseScale * temp;
			buttonText.transform.localScale = scale;
			
			
			t += Time.deltaTime / animationTime;
			yield return null;
		}
		
		SetAlphaPropertyBlock(0f);
		buttonText.transform.localScale = baseScale;
	}
	
	private IEnumerator Animation()
	{
		if(control != null)
		{
			control.Invoke(methodToCall, 0f);
		}

		yield return new WaitForEndOfFrame();
		
		// Raised once here and lowered only when Darken finishes; AnimateYellow does not touch the
		// counter.
		Global.animationCounter++;
		StartCoroutine(AnimateYellow());
		
		StartCoroutine(Darken());

	}
	
	private IEnumerator Darken()
	{
		float t = 0f;
		float temp = 0f;
		float scaleFactor = 0f;
		float moveFactor = 0f;
		
		Color c = new Color(1f, 1f, 1f, 1f);
		Vector3 moveVector = startPos;
		
		while(t < 1f)
		{
			moveFactor = paginationCurve.Evaluate(t);
			temp = 1f - moveFactor;

			
			
			// Example: moveFactor 0.5 gives scale 0.9 and grey 0.5. With moveFactorControl 10 it
			// gives an x offset of 0.05, toward +x for the left button and toward -x for the right
			// one.
			scaleFactor = 1f - moveFactor/5f;
			c.r = temp;
			c.g = temp;
			c.b = temp;

			pagBG.color = c;
			
			moveVector.x = startPos.x + (isLeft ? 1 : -1) * moveFactor/moveFactorControl;
			
			parentTransform.localScale = startScale * scaleFactor;
			parentTransform.localPosition = moveVector;
			
			t += Time.deltaTime / animationTime;
			yield return null;
		}
		parentTransform.localScale = startScale;
		parentTransform.localPosition = startPos;

		Global.DecreaseAnimationCounter("Pagination Button Darken");
	}

	#endregion

	public void Colored()
	{
		isGray = false;
	}

	public override string ToString()
	{
		return "[PAGINATION BUTTON] " + transform.GetFullPath();
	}

}
