/*
 * A yield instruction that waits for a span of scaled time on one timeline, counting down by the
 * timeline's scale each frame. It registers with TimeManager when built, which sets its scale at
 * once, and unregisters once the remaining time reaches zero.
 */
using System.Collections;

internal class TimeWait : IEnumerator, ITime {
	private float waitTime;
	private float timeScale;
	private TimeManager.Timelines timeline;

	public TimeWait(TimeManager.Timelines timeline, float time) {
		this.timeline = timeline;
		waitTime = time;
		PersistentSingleton<TimeManager>.Instance.RegisterItem(timeline, this, true);
	}

	public object Current {
		get { return null; }
	}

	public bool MoveNext() {
		// E.g. at scale 0.5 a 1-second wait takes about 2 real seconds.
		waitTime -= timeScale * UnityEngine.Time.deltaTime;
		bool hasNext = waitTime > 0;
		if(hasNext == false) {
			PersistentSingleton<TimeManager>.Instance.UnregisterItem(timeline, this);
		}
		return hasNext;
	}

	public void Reset() {}

	public void StopTime (TimeManager.Timelines from) {
		if(from == timeline) {
			timeScale = 0;
		}
	}

	public void StartTime(TimeManager.Timelines from, float time) {
		if(from == timeline) {
			timeScale = time;
		}
	}

	public void SetTime(TimeManager.Timelines from, float time) {
		if(from == timeline) {
			timeScale = time;
		}
	}
}
