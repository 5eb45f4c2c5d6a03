/*
 * Plays the infravision start, loop and stop sounds in response to static events. Each enabled
 * instance subscribes in OnEnable and unsubscribes in OnDisable. Init routes all three sources to
 * the underwater or normal SFX mixer group.
 */
using UnityEngine;
using EventExtensions;

public class InfravisionManager : MonoBehaviour
{
	public static InfravisionManager Instance;

	#region Events
	public static EventDelegate StartInfravisionEvent;
	public static EventDelegate EndInfravisionEvent;
	public static EventDelegate Init;
	#endregion

	public AudioSource start;
	public AudioSource stop;
	public AudioSource loop;

	bool startInfravision;

	void Awake()
	{
		Instance = this;
	}

	void OnEnable()
	{
		StartInfravisionEvent += StartInfravision;
		EndInfravisionEvent += EndInfravision;
		Init += InitManager;
		// Assignment depends on component order and overwrites the inspector fields; fewer than
		// three AudioSources makes the indexing throw.
		var audioSources = GetComponents<AudioSource>();
		start = audioSources[0];
		loop = audioSources[1];
		stop = audioSources[2];
	}

	void InitManager()
	{
		if (!(MissionInitializer.instance != null && SoundMixerGroup.Instance != null))
		{
			return;
		}
		if (MissionInitializer.isUnderwater)
		{
			stop.outputAudioMixerGroup = loop.outputAudioMixerGroup = start.outputAudioMixerGroup = SoundMixerGroup.Instance.sfxUnderwater;
		}
		else
		{
			stop.outputAudioMixerGroup = loop.outputAudioMixerGroup = start.outputAudioMixerGroup = SoundMixerGroup.Instance.sfxNormal;
		}
	}

	void OnDisable()
	{
		StartInfravisionEvent -= StartInfravision;
		EndInfravisionEvent -= EndInfravision;
		Init -= InitManager;
	}

	void StartInfravision()
	{
		// Stopping everything first lets a repeated start restart cleanly.
		start.Stop();
		stop.Stop();
		loop.Stop();
		start.Play();
		loop.Play();
        startInfravision = true;
	}

	void LoopPlay()
	{
		loop.Play();
	}

	void EndInfravision()
	{
		// An end without a prior start is ignored, so the stop sound never plays alone.
		if (!startInfravision)
		{
			return;
		}
		stop.Play();
		loop.Stop();
		startInfravision = false;
	}
}
