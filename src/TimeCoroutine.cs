/*
 * An enumerator that runs for a fixed span of scaled time on one timeline, reporting progress each
 * step and calling onEnd when done. It registers with TimeManager on construction and receives the
 * timeline's scale through the ITime callbacks. It unregisters itself on the step that finishes.
 */
using System.Collections;
using System;

public class TimeCoroutine : IEnumerator, ITime 
{
	public delegate void UpdateAction(float normalizedTime);
	public UpdateAction onUpdate;
	public Action onEnd;

	private float coroutineTime = 0;
	private float fullTime;
	/// <summary>
	/// Starts at 0, but the constructor's registration pushes the timeline's current scale at once.
	/// </summary>
	private float timeScale = 0;
	private TimeManager.Timelines timeline;

	public TimeCoroutine(TimeManager.Timelines timeline, float time, UpdateAction onUpdate, Action onEnd) 
	{
		this.onEnd = onEnd;
		this.onUpdate = onUpdate;
		this.timeline = timeline;
		fullTime = time;
		PersistentSingleton<TimeManager>.Instance.RegisterItem(timeline, this, true);
	}

    public object Current
    {
        get { return null; }
    }

    public bool MoveNext()
    {
		coroutineTime += timeScale * UnityEngine.Time.deltaTime;
		// E.g. fullTime 2 at scale 1 with 0.5 seconds per frame reports 0.25, 0.5, 0.75, then 1.0
		// and ends; the final value can overshoot 1.
		bool hasNext = coroutineTime < fullTime;
        if(onUpdate != null)
        {
			onUpdate(coroutineTime / fullTime);
        }
		if(hasNext == false) 
		{
			if(onEnd != null) 
			{
				onEnd();
			}
			PersistentSingleton<TimeManager>.Instance.UnregisterItem(timeline, this);
		}
		return hasNext;
    }

    public void Reset()
    {
    }

	public void StopTime (TimeManager.Timelines from)
	{
		if(from == timeline) 
		{
			timeScale = 0;
		}
	}

    public void StartTime(TimeManager.Timelines from, float time)
	{
		if(from == timeline) 
		{
			timeScale = time;
		}
	}

    public void SetTime(TimeManager.Timelines from, float time)
	{
		if(from == timeline) 
		{
			timeScale = time;
		}
	}
}
