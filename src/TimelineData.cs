/*
 * Holds one timeline's state and the ITime objects listening to it, forwarding each scale change
 * to all of them. SetTime changes both the live and the remembered scale, while StopTime zeroes
 * only the live one. StartTime restores the remembered value, so a stop followed by a start
 * returns to the last set scale.
 */
using System.Collections.Generic;


public class TimelineData {

	public float timeScale;
	public bool timeActive;
	public List<ITime> timeObjects;
    public TimeManager.Timelines timeline;

    private float lastTimeScale;

	public TimelineData(TimeManager.Timelines timeline) {
        this.timeline = timeline;
        lastTimeScale = timeScale = 1;
        timeActive = true;
        timeObjects = new List<ITime>();
	}

    public void Register(ITime item) {
        // Duplicates are not checked; an item added twice is notified twice, and each Remove drops
        // one entry.
        timeObjects.Add(item);
    }

    public void Unregister(ITime item) {
        timeObjects.Remove(item);
    }

    public void StopTime() {
        timeScale = 0;
        timeActive = false;
        // Iterates by index over the live list, so callbacks that add or remove items change what
        // this loop visits.
        for(int i = 0; i < timeObjects.Count; i++) {
            timeObjects[i].StopTime(timeline);
        }
    }

    public void StartTime() {
        timeActive = true;
        timeScale = lastTimeScale;
        for(int i = 0; i < timeObjects.Count; i++) {
            timeObjects[i].StartTime(timeline, timeScale);
        }
    }

    public void SetTime(float time) {
        lastTimeScale = timeScale = time;
        for(int i = 0; i < timeObjects.Count; i++) {
            timeObjects[i].SetTime(timeline, timeScale);
        }
    }

    internal void UpdateTime()
    {
        // Notifies all items again without changing any state.
        for(int i = 0; i < timeObjects.Count; i++) {
            timeObjects[i].StartTime(timeline, timeScale);
        }
    }
}
