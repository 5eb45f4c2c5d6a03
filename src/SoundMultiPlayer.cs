/*
 * Plays a randomly chosen enemy sound of one category, with clips taken from SoundEnemyManager
 * according to typ and the parent EnemySounds. Awake resolves the enemy, the audio source and the
 * clip list, picks a clip and routes output to the underwater or normal enemy mixer group. General
 * and step sounds ask SoundEnemyManager for permission before each play, keyed by the enemy
 * instance, while hit, death and QTE attack sounds always play. Kill cam and QTE start events stop
 * every category except hit and death, and QTE end events resume playback based on state recorded
 * at QTE start.
 */
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
[RequireComponent(typeof(AudioSource))]
public class SoundMultiPlayer : MonoBehaviour
{

    /// <summary>
    /// Category of sound; it selects both the clip set and whether playback needs the manager's
    /// permission.
    /// </summary>
    public enum typeSource
    {
        General,
        Hit,
        Step,
        Death,
        QTEAttack
    }
    public AudioSource source;
    public float maxVolume;
    public bool playOnAwake;
    public List<AudioClip> clipList = new List<AudioClip>();
    public typeSource typ;
    public EnemySounds enemy;
    /// <summary>
    /// Playing state captured in StartQTE and read by EndQTE to decide whether to resume.
    /// </summary>
    private bool StatusBeforeEvent;
    private void Awake()
    {
        // GetComponentInParent searches this object first, then its parents.
        enemy = GetComponentInParent<EnemySounds>();
        source = GetComponent<AudioSource>();
        // Replaces any list set in the inspector; it must run after enemy is assigned, since
        // ClipList reads enemy.Sound.
        clipList = ClipList();
        RandomSource();
        if (playOnAwake && PlayEnable())
        {
            source.Play();
        }
        // isUnderwater is read only here, so the mixer group stays fixed for this instance's life.
        source.outputAudioMixerGroup = MissionInitializer.isUnderwater ? SoundMixerGroup.Instance.enemisUnderwater : SoundMixerGroup.Instance.enemisNormal;
    }

    void OnEnable()
    {
        SoundKillCamManager.StartKillCamEvent += StartKillkam;
        SoundQTEManager.StartEvent += StartQTE;
        SoundQTEManager.StartPart2EventEnd += EndQTE;
        SoundQTEManager.StartDeathQTEEndEvent += EndQTE;
    }
    void OnDisable()
    {
        SoundKillCamManager.StartKillCamEvent -= StartKillkam;
        SoundQTEManager.StartEvent -= StartQTE;
        SoundQTEManager.StartPart2EventEnd -= EndQTE;
        SoundQTEManager.StartDeathQTEEndEvent -= EndQTE;
    }
    void StartKillkam()
    {
        if(typ != typeSource.Hit && typ != typeSource.Death)
            source.Stop();
    }
    void StartQTE()
    {
        if(typ != typeSource.Hit && typ != typeSource.Death)
            source.Stop();

        // Read after the stop above, so categories that were just stopped record false and are not
        // restarted by EndQTE; only hit and death sources that were playing resume.
        StatusBeforeEvent = source.isPlaying;
    }    
    void EndQTE()
    {
        if (StatusBeforeEvent)
        {
            source.Play();
        }
    }
    List<AudioClip> ClipList()
    {
        if (typ == typeSource.General)
        {
            return SoundEnemyManager.getAllSoundGeneral(enemy.Sound);
        }
        else if (typ == typeSource.Hit)
        {
            return SoundEnemyManager.getAllSoundHit(enemy.Sound);
        }
        else if (typ == typeSource.Death)
        {
            return SoundEnemyManager.getAllSoundDeath(enemy.Sound);
        }
        else if (typ == typeSource.QTEAttack)
        {
            return SoundEnemyManager.getAllSoundQTEAttack(enemy.Sound);
        }
        else
        {
            // Step, and any value not matched above, falls through to here.
            return SoundEnemyManager.getAllSoundStep(enemy.Sound);
        }
    }
    public bool PlayEnable()
    {
        // These categories skip the manager's checks.
        if (typ == typeSource.Hit || typ == typeSource.Death || typ == typeSource.QTEAttack)
            return true;
        if (typ == typeSource.General)
            return PersistentSingleton<SoundEnemyManager>.Instance.playGeneral(enemy.gameObject.GetInstanceID());
        return PersistentSingleton<SoundEnemyManager>.Instance.playStep(enemy.gameObject.GetInstanceID());
    }
    public void RandomSource()
    {
        // An empty list leaves the current clip unchanged.
        if (clipList.Count > 0)
            source.clip = clipList[Random.Range(0, clipList.Count)];
    }

    void Reset()
    {
        source = GetComponent<AudioSource>();
        // Editor-only callback that runs when the component is added or reset.
        source.volume = maxVolume;
    }

    public void SetCustomVolumeCurve(SoundManager.Sound3DSetup setup)
    {
        source.maxDistance = setup.maxDistance;
        source.SetCustomCurve(AudioSourceCurveType.CustomRolloff, setup.rollOffCurve);
    }
    public void PlayOnce(float pitch)
    {
        if (PlayEnable() == false)
            return;
        RandomSource();
        source.pitch = pitch;
        source.volume = maxVolume;
        // PlayOneShot lets overlapping plays layer instead of restarting the source.
        source.PlayOneShot(source.clip);
    }

    public void Play(float pitch, float volume)
    {

        if (PlayEnable() == false)
            return;
        RandomSource();
        source.volume = volume;
        source.pitch = pitch;
        source.Play();
    }

    public void Play()
    {
        if (PlayEnable() == false)
            return;
        RandomSource();
        source.volume = maxVolume;
        source.Play();
    }

    public void Play(float delay)
    {
        if (PlayEnable() == false)
            return;
        RandomSource();
        source.volume = maxVolume;
        // Delay is in seconds.
        source.PlayDelayed(delay);
    }

    public void Stop()
    {
        source.Stop();
    }

    internal void ChangeVolume(float normalizedMaxVolume)
    {
        // Lerp clamps its factor, e.g. 0.5 with maxVolume 0.8 gives 0.4, and anything above 1
        // gives 0.8.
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
