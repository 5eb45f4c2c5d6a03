/*
 * Wraps one AudioSource for general sounds. Each time a scene loads inside a mission, it routes
 * the source to an underwater or normal mixer group chosen by the mixer setting. Scope sounds also
 * stop when a weapon fires, and they register with TimeManager on the Global timeline, pausing
 * when time stops and resuming when it starts or is set. All players stop on kill cam and QTE
 * start, and restart on QTE end only if they were playing when the QTE began.
 */
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(AudioSource))]
public class SoundPlayer : MonoBehaviour,ITime
{
    public enum MixerType
    {
        none,
        scope,
        AmbientSound,
        Music,
    }
    public MixerType mixer;
    public AudioSource source;
    public float maxVolume;	// you can use this to set a default volume level for the clip	
    public bool playOnAwake;
    public float EditScopeValue;
    /// <summary>
    /// Whether the source was playing when time stopped; cleared on resume so a later start does
    /// not replay it.
    /// </summary>
    private bool lastStatus;
    private bool StatusBeforeEvent;
    public void StopTime(TimeManager.Timelines from)
    {
        lastStatus = source.isPlaying;
        // StartTime later resumes with Play, while SetTime resumes with UnPause.
        source.Pause();
    }
    public void StartTime(TimeManager.Timelines from, float time)
    {
        if (lastStatus)
        {
            lastStatus = false;
            source.Play();
        }
    }
    public void SetTime(TimeManager.Timelines from, float time)
    {
        if (lastStatus)
        {
            lastStatus = false;
            source.UnPause();
        }
    }
    void OnEnable()
    {
        SoundKillCamManager.StartKillCamEvent += StartKillkam;
        SoundQTEManager.StartEvent += StartQTE;
        SoundQTEManager.StartPart2EventEnd += EndQTE;
        SoundQTEManager.StartDeathQTEEndEvent += EndQTE;
        SceneManager.sceneLoaded += OnSceneLoaded;
        if (mixer == MixerType.scope)
        {
            Weapon.PostShoot += shoot;
        }
        // Any exception from registration is swallowed, so the rest of enabling is unaffected.
        try
        {
            if (mixer == MixerType.scope)
            {
                // Registered without the immediate SetTime push, so lastStatus stays false until
                // the first StopTime.
                PersistentSingleton<TimeManager>.Instance.RegisterItem(TimeManager.Timelines.Global, this);
            }
        }
        catch
        {

        }

    }
    void OnDisable()
    {
        SoundKillCamManager.StartKillCamEvent -= StartKillkam;
        SoundQTEManager.StartEvent -= StartQTE;
        SoundQTEManager.StartPart2EventEnd -= EndQTE;
        SoundQTEManager.StartDeathQTEEndEvent -= EndQTE;
        SceneManager.sceneLoaded -= OnSceneLoaded;
        if (mixer == MixerType.scope)
        {
            Weapon.PostShoot -= shoot;
        }
        try
        {

            if (mixer == MixerType.scope)
            {
                PersistentSingleton<TimeManager>.Instance.UnregisterItem(TimeManager.Timelines.Global, this);
            }
        }
        catch
        {

        }
    }
    void shoot()
    {
        source.Stop();
    }
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Runs on every scene load for each enabled player, before the mission check.
        PersistentSingleton<SoundEnemyManager>.Instance.Init();
        // Outside a mission no group is changed, and the none type is never rerouted.
        if(MissionInitializer.instance == null)
        {
            return;
        }
        
            if (mixer == MixerType.scope)
            {
                source.outputAudioMixerGroup = MissionInitializer.isUnderwater ? SoundMixerGroup.Instance.sfxUnderwater : SoundMixerGroup.Instance.sfxNormal;
            }
            if (mixer == MixerType.AmbientSound)
            {
                source.outputAudioMixerGroup = MissionInitializer.isUnderwater ? SoundMixerGroup.Instance.bgSoundsUnderwater : SoundMixerGroup.Instance.bgSoundsNormal;
            }
            if (mixer == MixerType.Music)
            {
                source.outputAudioMixerGroup = MissionInitializer.isUnderwater ? SoundMixerGroup.Instance.musicUnderwater : SoundMixerGroup.Instance.musicNormal;
            }
        
    }
    void StartKillkam()
    {
        source.Stop();
    }
    void StartQTE()
    {
        // Captured before stopping, so any source that was playing resumes on QTE end.
        StatusBeforeEvent = source.isPlaying;
        source.Stop();
    }    
    void EndQTE()
    {
        if (StatusBeforeEvent)
        {
            source.Play();
        }
    }
    void Awake()
    {
        // Relies on source being assigned in the inspector or by Reset; nothing sets it here.
        if (playOnAwake)
        {
            source.Play();
        }
    }

    void Reset()
    {
        source = GetComponent<AudioSource>();
        source.volume = maxVolume;
    }

    public void SetCustomVolumeCurve(SoundManager.Sound3DSetup setup)
    {
        source.maxDistance = setup.maxDistance;
        source.SetCustomCurve(AudioSourceCurveType.CustomRolloff, setup.rollOffCurve);
    }

    public void PlayOnce(float pitch)
    {
        source.pitch = pitch;
        // The one-shot uses the source's current volume rather than maxVolume.
        source.PlayOneShot(source.clip);
    }

    public void Play(float pitch, float volume)
    {
        source.volume = volume;
        source.pitch = pitch;
        source.Play();
    }

    public void Play()
    {
        source.volume = maxVolume;
        source.Play();
    }

    public void Play(float delay)
    {
        source.volume = maxVolume;
        source.PlayDelayed(delay);
    }

    public void Stop()
    {
        source.Stop();
    }

    internal void ChangeVolume(float normalizedMaxVolume)
    {
        // Clamped interpolation, e.g. 0.25 with maxVolume 1 gives 0.25.
        source.volume = Mathf.Lerp(0, maxVolume, normalizedMaxVolume);
    }
    internal void ChangeVolumeWithMaxVolume(float normalizedMaxVolume, float max)
    {
        source.volume = Mathf.Lerp(0, max, normalizedMaxVolume);
    }
    internal bool IsPlaying()
    {
        return source.isPlaying;
    }
}
