/*
 * Keeps a scale and an active flag for each named timeline and passes changes to the ITime objects
 * registered on it. Timelines live in an array indexed by enum value and built from the enum
 * names; each indexed method checks bounds and returns a default when out of range. Setting a
 * scale also records it as the value to restore, while stopping zeroes it until StartTime restores
 * the recorded value. Global additionally drives globalTimeActive, and InvokeDelayed runs an
 * action after a delay measured in a timeline's scaled time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimeManager : PersistentSingleton<TimeManager>, IReset 
{
	public enum Timelines
	{
		Global,
		Enemy,
		Bullet,
		QTEPart1,
		QTEPart2,
		QTEDeath
	}
	public bool canUnfreeze = false;
	public TimelineData[] timelines;

	private bool globalTimeActive = true;
	private const string prefabPath = "TimeManager";
	/// <summary>
	/// Building the array in the constructor means timelines exist before any item registers.
	/// </summary>
	protected TimeManager() 
    {
    	Init();
    }

    public void Init() 
    {
		string[] timelinesArr = Enum.GetNames(typeof(Timelines));
		timelines = new TimelineData[timelinesArr.Length];
		foreach(string s in timelinesArr) 
		{
			Timelines t = (Timelines) Enum.Parse(typeof(Timelines), s);
			// Stored by numeric value, so the array relies on enum values running from 0 to count
			// minus 1.
			timelines[(int)t] = new TimelineData(t);
		}
	}

	public void ResetTimelines()
	{
		string[] timelinesArr = Enum.GetNames(typeof(Timelines));
		foreach(string s in timelinesArr)
		{
			Timelines t = (Timelines) Enum.Parse(typeof(Timelines), s);
			// SetTimeScale updates the recorded scale and notifies items; for Global it also sets
			// globalTimeActive to true.
			SetTimeScale(t , 1.0f);
		}
	}

	public bool IsGlobalTimeActive() 
	{
		return globalTimeActive;
    }


	public void UpdateTime(Timelines timeline) 
    {
		// Re-sends StartTime with the current scale to every item without changing the timeline
		// itself.
		if(timelines.Length <= (int) timeline) return;
		timelines[(int)timeline].UpdateTime();
    }

	public float GetTimeScale(Timelines timeline) 
	{
		if(timelines.Length <= (int) timeline) return 0;
		return timelines[(int)timeline].timeScale;
    }

    public float GetDeltaTime(Timelines timeline) 
    {
		if(timelines.Length <= (int) timeline) return 0;
		// E.g. scale 0.5 at 1/60 second per frame gives about 0.0083.
		return timelines[(int)timeline].timeScale*UnityEngine.Time.deltaTime;
    }

    public bool IsTimeActive(Timelines timeline) 
    {
		if(timelines.Length <= (int) timeline) return false;
    	return timelines[(int)timeline].timeActive;
    }

    public void SetTimeScale(Timelines timeline, float time) 
    {
		if(timelines.Length <= (int) timeline) return;
		timelines[(int)timeline].SetTime(time);
		if(timeline == Timelines.Global) 
		{
			// Any nonzero scale counts as active, negative values included.
			if(time != 0) 
			{
				globalTimeActive = true;
			} 
			else 
			{
				globalTimeActive = false;
			}
        }
    }

    public void StopTime(Timelines timeline) 
    {
		if(timelines.Length <= (int) timeline) return;
		timelines[(int)timeline].StopTime();
		if(timeline == Timelines.Global) 
		{
			globalTimeActive = false;
		}
    }

    public void StartTime(Timelines timeline) 
    {
    	if(timelines.Length <= (int) timeline) return;
    	timelines[(int)timeline].StartTime();
		if(timeline == Timelines.Global) 
		{
           	globalTimeActive = true;
        }
    }

    public void RegisterItem(Timelines timeline, ITime item, bool launchSetTimeEvent = false)
    {
		if(timelines.Length <= (int) timeline) return;
		timelines[(int)timeline].Register(item);
		if(launchSetTimeEvent) 
        {
			// Pushes the current scale right away, so a new item matches a timeline that is
			// already stopped or slowed.
			item.SetTime(timeline, GetTimeScale(timeline));
		}
    }

    public void UnregisterItem(Timelines timeline, ITime item)
    {
		if(timelines.Length <= (int) timeline) return;
		timelines[(int)timeline].Unregister(item);
    }

    public void ResetToDefault() 
    {
        canUnfreeze = true;
        // Restores each timeline to its last set scale, not to 1; ResetTimelines sets 1.
        for(int i = 0; i < timelines.Length; i++) {
            timelines[i].StartTime();
        }
        globalTimeActive = true;
    }
	
	public void OnEnable()
	{
		ResetHandler.Register(this);
	}
	public void OnDisable()
	{
		ResetHandler.Unregister(this);
	}

    //Some useful methods
    public static void FreezeTime() {
    	PersistentSingleton<TimeManager>.Instance.StopTime(Timelines.Global);
    }

    public static void UnFreezeTime() {
    	PersistentSingleton<TimeManager>.Instance.StartTime(Timelines.Global);
    }

	public static IEnumerator InvokeDelayed(Timelines timeline, Action method, float delay)
	{
		// Returns the CoroutineManager handle so callers can stop the wait early.
		return CoroutineManager.LaunchCoroutine(PersistentSingleton<TimeManager>.Instance.InvokeDelayedC(timeline, method, delay));
	}

	private IEnumerator InvokeDelayedC(Timelines timeline, Action method, float delay)
	{
		float t = 0;
		while (t<delay)
		{
			yield return null;
			// Scale is read each frame, so mid-wait changes apply; at scale 0 the action never
			// fires until time resumes.
			t += GetDeltaTime(timeline);
		}
		method();
	}
}
