/*
 * Counts mission time against a limit and ends the mission once the limit is passed. It registers
 * with TimeManager on both the Global and Enemy timelines and keeps their scales in two separate
 * fields. The effective rate is the smaller of the two, so stopping either timeline freezes the
 * count. A coroutine refreshes the remaining-time label every 0.2 seconds, separately from the
 * per-frame counting in Update.
 */
using System.Collections;
using UnityEngine;

public class MissionTimer : MonoBehaviour, ITime
{
    public StringLabel timer;
    [HideInInspector]
    public float missionTime;
    [HideInInspector]
    public float time;

    /// <summary>
    /// Scale last reported for the Global timeline; enemyTimeScale holds the Enemy timeline's
    /// scale.
    /// </summary>
    private float timeScale = 1;
    private float enemyTimeScale = 1;

    public void StopTime(TimeManager.Timelines from)
    {
        if(from == TimeManager.Timelines.Global) 
        {
            timeScale = 0;
        }
        else 
        {
            enemyTimeScale = 0;
        }
    }

    public void StartTime(TimeManager.Timelines from, float time)
	{
		if(from == TimeManager.Timelines.Global) 
        {
            timeScale = time;
        }
        else 
        {
            enemyTimeScale = time;
        }
    }

    public void SetTime(TimeManager.Timelines from, float time)
	{
		if(from == TimeManager.Timelines.Global) 
        {
            timeScale = time;
        }
        else 
        {
            enemyTimeScale = time;
        }
    }

    void OnEnable()
    {
        // Stopping by name first keeps a single refresh loop when the component is re-enabled.
        StopCoroutine("UpdateMissionTime");
        StartCoroutine("UpdateMissionTime");

		// Passing true makes TimeManager push each timeline's current scale at once, so both
		// fields start in step.
		PersistentSingleton<TimeManager>.Instance.RegisterItem(TimeManager.Timelines.Global, this, true);
		PersistentSingleton<TimeManager>.Instance.RegisterItem(TimeManager.Timelines.Enemy, this, true);
    }

    void OnDisable()
    {
        if(!AppStateEventDispatcher.isQuiting)
        {
            PersistentSingleton<TimeManager>.Instance.UnregisterItem(TimeManager.Timelines.Global, this);
            PersistentSingleton<TimeManager>.Instance.UnregisterItem(TimeManager.Timelines.Enemy, this);
        }
    }

    IEnumerator UpdateMissionTime()
    { 
		while(true)
		{
			yield return new WaitForSeconds(0.2f);
			timer.RefreshWithParams("freelance_time_left", GunLockUpdater.FormatTime(missionTime - time));
		}
	}

    float GetTimeScale()
    {
        // E.g. global 1 and enemy 0.5 give 0.5; either scale at 0 gives 0.
        return Mathf.Min(timeScale, enemyTimeScale);
    }

    void Update()
    {
        if(GetTimeScale() > 0) 
		{
            time += GetTimeScale() * UnityEngine.Time.deltaTime;
        }
		// Checked every frame once past the limit; the lose reason is set only when
		// TryGoToPostGame succeeds, otherwise it is tried again next frame.
		if(time > missionTime)
        {
			bool success = GameController.instance.TryGoToPostGame(false, 0f);
			if(success)
			{
				GameController.instance.backActionEnabled = false;
				GameStatusHolder.loseReason = GameStatusHolder.LoseReason.TimeEnded;
			}
		}
    }
}
