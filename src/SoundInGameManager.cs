/*
 * Controls in-game audio across three AudioSources on this object, taken by component order as
 * audio1, audio2 and mapGeneral. A shoot alert fades from audio1 to audio2 over speed seconds of
 * active global time. Kill-cam and QTE events stop audio2, and a QTE end restarts it only if it
 * was playing when the QTE began. On each scene load the map's clip set and mixer groups are
 * chosen, any alert is reset, and PlaySound reschedules itself with Invoke to play random ambient
 * clips.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class SoundInGameManager : MonoBehaviour
{
    [HideInInspector]
    public AudioSource audio1;
    [HideInInspector]
    public AudioSource audio2;
    [HideInInspector]
    public AudioSource mapGeneral;
    [HideInInspector]
    public float audioStartVolume1;
    [HideInInspector]
    public float audioStartVolume2;
    [Header("Czas przejścia w sekundach")]
    public float speed;

    [Header("Losowe dźwięki dla poszczególnych map")]
    public int minTimeRandom;
    public int maxTimeRandom;
    public AudioClip[] map1;
    public AudioClip[] map2;
    public AudioClip[] map3;
    public AudioClip[] map4;
    public AudioClip[] map5;
    public AudioClip[] mapudenrwater;
    private AudioClip[] thisMapClip = null;

    [HideInInspector]
    public bool alert;

    private bool StatusBeforeEvent = false;

    public void Init()
    {
        // Needs at least three AudioSource components or the index throws; audio2 starts silent so
        // the alert fade rises from zero.
        if (audio1 == null)
            audio1 = GetComponents<AudioSource>()[0];
        if (audio2 == null)
            audio2 = GetComponents<AudioSource>()[1];
        if (mapGeneral == null)
            mapGeneral = GetComponents<AudioSource>()[2];
        audio2.volume = 0;
    }

    public void Awake()
    {
        if (audio1 == null)
            audio1 = GetComponents<AudioSource>()[0];
        if (audio2 == null)
            audio2 = GetComponents<AudioSource>()[1];
        if (mapGeneral == null)
            mapGeneral = GetComponents<AudioSource>()[2];
        audio2.volume = 0;
    }
    public void OnEnable()
    {
        // These subscriptions are mirrored in OnDisable, so a disabled manager receives none of
        // these static events.
        Weapon.ShootAlertEvent += Alert;
        SceneManager.sceneLoaded += OnSceneLoaded;
        SoundKillCamManager.StartKillCamEvent += StartKillkam;
        SoundQTEManager.StartEvent += StartQTE;
        SoundQTEManager.StartPart2EventEnd += EndQTE;
        SoundQTEManager.StartDeathQTEEndEvent += EndQTE;
    }
    public void OnDisable()
    {
        Weapon.ShootAlertEvent -= Alert;
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SoundKillCamManager.StartKillCamEvent -= StartKillkam;
        SoundQTEManager.StartEvent -= StartQTE;
        SoundQTEManager.StartPart2EventEnd -= EndQTE;
        SoundQTEManager.StartDeathQTEEndEvent -= EndQTE;
    }
    void StartKillkam()
    {
        audio2.Stop();
    }
    void StartQTE()
    {
        // Remembers whether audio2 was playing so EndQTE can restore it; both QTE end events share
        // EndQTE.
        StatusBeforeEvent = audio2.isPlaying;
        audio2.Stop();
    }
    void EndQTE()
    {
        if (StatusBeforeEvent)
            audio2.Play();
    }
    void Alert()
    {
        // The alert flag keeps a second alert from starting another fade; it is cleared only on
        // scene load.
        if (!alert)
            StartCoroutine("AlertIE");
    }

    IEnumerator AlertIE()
    {
        audio2.Play();
        alert = true;
        float t = 0;
        // audio2's target is audio1's current volume, so audio2 fades toward the level audio1 had.
        audioStartVolume2 = audio1.volume;
        while (t < 1)
        {
            // Each frame lerps from the current volume by t, so the fade speeds up as t grows.
            audio1.volume = Mathf.Lerp(audio1.volume, 0, t);
            audio2.volume = Mathf.Lerp(audio2.volume, audioStartVolume2, t);
            // t advances only while global time is active, so a pause holds the fade; speed 2
            // makes t reach 1 after about two seconds of active time.
            if (PersistentSingleton<TimeManager>.Instance.IsGlobalTimeActive())
            {
                t += Time.deltaTime / speed;
            }
            yield return null;
        }
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Unknown scene names clear the clip set, so no ambient loop is scheduled.
        switch (scene.name.ToString())
        {
            case "Map1Harbor":
                thisMapClip = map1;
                break;
            case "Map2City":
                thisMapClip = map2;
                break;
            case "Map3Desert":
                thisMapClip = map3;
                break;
            case "Map4Temple":
                thisMapClip = map4;
                break;
            case "Map5Base":
                thisMapClip = map5;
                break;
            case "MapUnderwater":
                thisMapClip = mapudenrwater;
                break;
            default: thisMapClip = null; break;
        }
        // Cancels any pending PlaySound from the previous map, so only one chain runs after the
        // load.
        CancelInvoke("PlaySound");
        if (thisMapClip != null)
        {
            // With int arguments Random.Range excludes maxTimeRandom; 10 and 20 give a delay of 10
            // to 19 seconds.
            Invoke("PlaySound", Random.Range(minTimeRandom, maxTimeRandom));
            var group = MissionInitializer.isUnderwater ? SoundMixerGroup.Instance.musicUnderwater : SoundMixerGroup.Instance.musicNormal;
            audio2.outputAudioMixerGroup = group;
            audio1.outputAudioMixerGroup = group;
            mapGeneral.outputAudioMixerGroup = MissionInitializer.isUnderwater ? SoundMixerGroup.Instance.bgSoundsUnderwater : SoundMixerGroup.Instance.bgSoundsNormal;
            if (mapGeneral != null)
            {
                if (mapGeneral.isPlaying == true)
                    mapGeneral.Stop();
            }
        }
        // Resets an alert left from the previous scene so the next shoot alert can fade in again.
        if (alert)
        {
            audio2.volume = 0;
            audio2.Stop();
            alert = false;
        }
    }
    void PlaySound()
    {
        // Returns without rescheduling, so an empty clip set ends the loop until the next scene
        // load.
        if (thisMapClip == null || thisMapClip.Length == 0)
            return;
        int clipNumber = Random.Range(0, thisMapClip.Length);
        mapGeneral.clip = thisMapClip[clipNumber];
        mapGeneral.Play();
        Invoke("PlaySound", Random.Range(minTimeRandom, maxTimeRandom));
    }
}
