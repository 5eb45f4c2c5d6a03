/*
 * Runs an alpha fade state machine for a renderer whose alpha and visibility the subclasses expose
 * through the abstract methods. ChangeState is the hub: FadeIn and FadeOut start coroutines that
 * move alpha along a curve over periodTime and then enter a break state, where CheckPulse either
 * waits breakTime and reverses direction (pulsing) or settles in Visible or Invisible. Timing is
 * scaled by timeScale, which TimeManager sets through the ITime methods once OnEnable registers
 * the component. Public entry points call StopAllCoroutines first so an older coroutine cannot
 * keep changing state.
 */
using UnityEngine;
using System;
using System.Collections;

public abstract class AlphaPulse : MonoBehaviour, ITime
{
	public float periodTime;
	public float breakTime;
	public AnimationCurve fadeInCurve;
	public AnimationCurve fadeOutCurve;
	public bool pulseEnabled = false;
    public float minAlpha;
    public bool startOnEnable = false;
    public System.Action onInvisible;
    public System.Action onVisible;
	public bool returnsToStartValue = false;

	/// <summary>
	/// Multiplies Time.deltaTime in every coroutine; 0 pauses fades and breaks in place without
	/// stopping them.
	/// </summary>
	private float timeScale = 1f;
    private AnimState state = AnimState.Invisible;
    /// <summary>
    /// Lets OnDisable during application shutdown skip unregistering from the TimeManager
    /// singleton.
    /// </summary>
    private bool isQuiting = false;

    public abstract void SetRendererDisabled();
    public abstract void SetRendererEnabled();
    public abstract float GetRendererAlpha();
    public abstract void SetRendererAlpha(float a);
    public abstract bool IsEnabled();

	public void StopTime(TimeManager.Timelines from)
	{
		timeScale = 0f;
	}
	public void StartTime(TimeManager.Timelines from, float time)
	{
		timeScale = time;
	}
	public void SetTime(TimeManager.Timelines from, float time)
	{
		timeScale = time;
	}

	private void OnApplicationQuit()
	{
		isQuiting = true;
	}

	public float GetMaxAlpha()
	{
		return maxAlpha;
	}
	public float GetMinAlpha()
	{
		return minAlpha;
	}

    public enum AnimState
    {
        Invisible,
        FadeIn,
        Visible,
        FadeInBreak,
        FadeOut,
        FadeOutBreak,
        Disable,
    }

    /// <summary>
    /// state is stored before acting so CheckPulse, reached from the break states, sees the new
    /// value. Invisible disables the renderer and raises onInvisible; Visible only raises
    /// onVisible.
    /// </summary>
    public void ChangeState(AnimState newState)
    {
        state = newState;
        switch (newState)
        {
            case AnimState.Invisible:
                {
                    SetRendererDisabled();
                    if (onInvisible != null)
                    {
                        onInvisible();
                    }
                }
                break;
            case AnimState.FadeIn:
                {
                    StartFadeIn();
                }
                break;
            case AnimState.Visible:
                {
                    if (onVisible != null)
                    {
                        onVisible();
                    }
                }
                break;
            case AnimState.FadeInBreak:
                {
                    CheckPulse();
                }
                break;

            case AnimState.FadeOut:
                {
                    StartFadeOut();
                }
                break;
            case AnimState.FadeOutBreak:
                {
                    CheckPulse();
                }
                break;
        }
    }

    private void OnDisable()
    {
        StopAllCoroutines();

        if (!isQuiting)
        {
            PersistentSingleton<TimeManager>.Instance.UnregisterItem(TimeManager.Timelines.Global, this);
        }
    }

    private void OnEnable()
    {
        // Subclasses re-fetch their renderer references here before any fade can start.
        Reset();

        if (startOnEnable)
        {
            ChangeState(AnimState.FadeIn);
        }

        PersistentSingleton<TimeManager>.Instance.RegisterItem(TimeManager.Timelines.Global, this, true);
    }

    protected virtual void Reset()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Fades to alpha 0 and ends Invisible, ignoring minAlpha; on an inactive object, where no
    /// coroutine can start, it sets alpha 0 and Invisible at once.
    /// </summary>
    public void Disable()
    {
        StopAllCoroutines();

        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(DisableFade());
        }
        else
        {
            SetRendererAlpha(0);
            ChangeState(AnimState.Invisible);
        }
    }

    /// <summary>
    /// Without pulsing, a finished fade-in fades back out if returnsToStartValue is set and
    /// otherwise stays Visible, while a finished fade-out ends Invisible.
    /// </summary>
    private void CheckPulse()
    {
        if (pulseEnabled)
        {
            StartCoroutine("WaitForBreakEnd");
        }
        else if (state == AnimState.FadeInBreak)
        {
            if (returnsToStartValue)
            {
                ChangeState(AnimState.FadeOut);
            }
            else
            {
                ChangeState(AnimState.Visible);
            }
        }
        else if (state == AnimState.FadeOutBreak)
        {
            ChangeState(AnimState.Invisible);
        }
    }

    /// <summary>
    /// Yields before counting time, so a breakTime of 0 still waits one frame; the next state is
    /// chosen from whichever break state is current when the wait ends.
    /// </summary>
    private IEnumerator WaitForBreakEnd()
    {
        var t = 0f;

        while (t < breakTime)
        {
            yield return null;
            t += timeScale * Time.deltaTime;
        }

        if (state == AnimState.FadeInBreak)
        {
            ChangeState(AnimState.FadeOut);
        }
        else if (state == AnimState.FadeOutBreak)
        {
            ChangeState(AnimState.FadeIn);
        }
    }

    /// <summary>
    /// Target of FadeIn; SetParams and StartAnim keep it when passed -1.
    /// </summary>
    public float maxAlpha = 1f;

    private void StartFadeIn()
    {
        SetRendererEnabled();
        StartCoroutine(FadeIn());
    }
    
	/// <summary>
	/// Starts from the renderer's current alpha, so it can pick up mid-fade. t gains timeScale *
	/// deltaTime / periodTime per frame: periodTime 2 at 60 fps adds about 0.0083, roughly 120
	/// frames. The loop also ends once alpha reaches maxAlpha, and the final set snaps to it
	/// exactly. A periodTime of 0 makes t infinite or NaN, ending the loop after one frame.
	/// </summary>
	private IEnumerator FadeIn()
	{
		var t = 0f;
        var startAlpha = GetRendererAlpha();
        var alpha = startAlpha;
		while (t < 1f && alpha < maxAlpha)
		{
			alpha = startAlpha + fadeInCurve.Evaluate(t) * (maxAlpha - startAlpha);
			SetRendererAlpha (alpha);
			t += timeScale * Time.deltaTime / periodTime;
			yield return null;
		}
	    SetRendererAlpha(maxAlpha);

        ChangeState(AnimState.FadeInBreak);
	}

    public void ForceFadeOut()
    {
        StopAllCoroutines();
        ChangeState(AnimState.FadeOut);
    }

    public void ForceFadeIn()
    {
        StopAllCoroutines();
        ChangeState(AnimState.FadeIn);
    }

    private void StartFadeOut()
    {
        StartCoroutine(FadeOut());
    }
	
	/// <summary>
	/// Same timing as FadeIn but toward minAlpha: from 1 with minAlpha 0.2, a curve value of 0.5
	/// gives 1 - 0.5 * 0.8 = 0.6.
	/// </summary>
	private IEnumerator FadeOut()
	{
		var t = 0f;
        var startAlpha = GetRendererAlpha();
        var alpha = startAlpha;
		
		while (t < 1f && alpha > minAlpha)
		{
			alpha = startAlpha - fadeOutCurve.Evaluate (t) * (startAlpha - minAlpha);
            SetRendererAlpha(alpha);
			t += timeScale * Time.deltaTime / periodTime;
			yield return null;
		}

        SetRendererAlpha(minAlpha);

		ChangeState(AnimState.FadeOutBreak);
	}
	
	private IEnumerator DisableFade()
	{
		var t = 0f;
        var startAlpha = GetRendererAlpha();
        var alpha = startAlpha;
		
		while (t < 1f && alpha > 0)
		{
			alpha = startAlpha - fadeOutCurve.Evaluate (t) * startAlpha;
			SetRendererAlpha(alpha);
			t += timeScale * Time.deltaTime / periodTime;
			yield return null;
		}

        SetRendererAlpha(0);
        ChangeState(AnimState.Invisible);
	}

    public void StartAnim()
    {
        StopAllCoroutines();
        ChangeState(AnimState.FadeIn);
    }

    /// <summary>
    /// -1 for minAlpha or maxAlpha keeps the current value. Only stores values; running coroutines
    /// read periodTime, breakTime and the flags as they go, so changes reach the current cycle.
    /// </summary>
    public void SetParams(bool pulseEnabled, bool returnsToStartValue, float periodTime, float breakTime = 0, float minAlpha = -1, float maxAlpha = -1)
    {
        this.pulseEnabled = pulseEnabled;
        this.breakTime = breakTime;
        this.periodTime = periodTime;
        this.returnsToStartValue = returnsToStartValue;
        if (minAlpha != -1) this.minAlpha = minAlpha;
        if (maxAlpha != -1) this.maxAlpha = maxAlpha;
    }

    public void StartAnim(bool pulseEnabled, bool returnsToStartValue, float periodTime, float breakTime, float minAlpha = -1, float maxAlpha = -1)
    {
        this.pulseEnabled = pulseEnabled;
        this.breakTime = breakTime;
        this.periodTime = periodTime;
        this.returnsToStartValue = returnsToStartValue;
        if (minAlpha != -1) this.minAlpha = minAlpha;
        if (maxAlpha != -1) this.maxAlpha = maxAlpha;

        StartAnim();
    }
}
