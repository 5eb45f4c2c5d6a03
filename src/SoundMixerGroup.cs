/*
 * Holds the normal and underwater mixer groups for each sound category, and ducks music, enemy and
 * background volume through exposed mixer parameters. InitMixer records the current levels as
 * maxima, and those levels minus SoundEnemyManager's mute amounts as minima. Scope-on fades toward
 * the minima and scope-off back to the maxima. PostGame sets end, which blocks scope fades and
 * fades background sound down, until Reset clears it and restores the levels.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;
public class SoundMixerGroup : MonoBehaviour
{
    public static SoundMixerGroup Instance;

    [Header("Enemis")]
    public AudioMixerGroup enemisNormal;

    public AudioMixerGroup enemisUnderwater;

    [Header("Weapon")]
    public AudioMixerGroup weaponNormal;

    public AudioMixerGroup weaponUnderwater;

    [Header("Music")]
    public AudioMixerGroup musicNormal;

    public AudioMixerGroup musicUnderwater;

    [Header("bgSounds")]
    public AudioMixerGroup bgSoundsNormal;

    public AudioMixerGroup bgSoundsUnderwater;

    [Header("sfx")]
    public AudioMixerGroup sfxNormal;

    public AudioMixerGroup sfxUnderwater;

    public static EventExtensions.EventDelegate Init;
    public static EventExtensions.EventDelegate StartLoader;
    public static EventExtensions.EventDelegate EndLoader;
    public static EventExtensions.EventDelegate Reset;

    private float minMusic;
    private float minEnemis;
    private float minBg;

    private float maxMusic;
    private float maxEnemis;
    private float maxBg;
	public bool end;


    /// <summary>
    /// Reads from the mixer that matches MissionInitializer.isUnderwater but writes to both mixers,
    /// so they stay at the same level.
    /// </summary>
    float musicVolume
    {
        get
        {
			float value ;
			
			if(MissionInitializer.isUnderwater)
				musicUnderwater.audioMixer.GetFloat("VolumeMusic", out value);			
			else
				musicNormal.audioMixer.GetFloat("VolumeMusic", out value);

			return value;
		}
		set
		{
			musicUnderwater.audioMixer.SetFloat("VolumeMusic", value);
			musicNormal.audioMixer.SetFloat("VolumeMusic", value);
		}
    }
    float bgVolume
    {
        get
        {
			float value ;
			
			if(MissionInitializer.isUnderwater)
				bgSoundsUnderwater.audioMixer.GetFloat("VolumeBg", out value);			
			else
				bgSoundsNormal.audioMixer.GetFloat("VolumeBg", out value);

			return value;
		}
		set
		{
			bgSoundsUnderwater.audioMixer.SetFloat("VolumeBg", value);
			bgSoundsNormal.audioMixer.SetFloat("VolumeBg", value);
		}
    }

    float enemiesVolume
    {
        get
        {
			float value ;
			
			if(MissionInitializer.isUnderwater)
				enemisUnderwater.audioMixer.GetFloat("VolumeEnemis", out value);			
			else
				enemisNormal.audioMixer.GetFloat("VolumeEnemis", out value);

			return value;
		}
		set
		{
			enemisUnderwater.audioMixer.SetFloat("VolumeEnemis", value);
			enemisNormal.audioMixer.SetFloat("VolumeEnemis", value);
		}
    }
	
    /// <summary>
    /// The static Instance lets other components pick mixer groups; the last Awake wins.
    /// </summary>
    void Awake()
    {
        Instance = this;
    }
    void OnEnable()
    {
        Weapon.onScopeEnabledStart += ScopeOn;
        Weapon.onScopeDisabled += ScopeOff;
		GameController.onKillCam += ScopeOff;
		GameController.PostGame += PostGame;
        Init += InitMixer;
        Reset += ResetMixer;
    }
    void OnDisable()
    {
        Weapon.onScopeEnabledStart -= ScopeOn;
        Weapon.onScopeDisabled -= ScopeOff;
		GameController.onKillCam -= ScopeOff;
		GameController.PostGame -= PostGame;
        Init -= InitMixer;
        Reset -= ResetMixer;


    }

    void PostGame()
    {
		end = true;
		StartCoroutine("MutePostGame");
    }
	/// <summary>
	/// t advances only while TimeManager reports global time as active, so a pause holds the fade;
	/// otherwise it lasts about 1.5 s.
	/// </summary>
	IEnumerator MutePostGame()
	{
		float t = 0;
		while (t < 1)
		{
			bgVolume = Mathf.Lerp(bgVolume, minBg, t);
			if(PersistentSingleton<TimeManager>.Instance.IsGlobalTimeActive())
				t += Time.deltaTime/1.5f;
			yield return null;
		}
	}

    void ResetMixer()
    {
		end = false;
		// Stopped by the same name it was started with. Ending the post-game fade before
		// ScopeOffIE keeps the two from pulling bgVolume in opposite directions.
		StopCoroutine("MutePostGame");
		StartCoroutine("ScopeOffIE");
    }

    /// <summary>
    /// Must run before any scope fade, or the minima and maxima are still 0. Example: musicVolume
    /// -5 and musicMute 20 give minMusic -25 and maxMusic -5.
    /// </summary>
    void InitMixer()
    {
       
		minMusic = musicVolume - PersistentSingleton<SoundEnemyManager>.Instance.musicMute;
        minEnemis = enemiesVolume - PersistentSingleton<SoundEnemyManager>.Instance.enemiesMute;
        minBg = bgVolume - PersistentSingleton<SoundEnemyManager>.Instance.bqSoundsMute;

        maxMusic = musicVolume;
        maxEnemis = enemiesVolume;
        maxBg = bgVolume;

    }


    void ScopeOn()
    {
		// Ignored after PostGame until ResetMixer clears end.
		if (end) return;
		StartCoroutine("ScopeOnIE");
    }

	void ScopeOff()
	{
		if (end) return;
		StartCoroutine("ScopeOffIE");
	}


    /// <summary>
    /// t rises by 2·deltaTime, so the fade lasts about half a second of active time. Each step
    /// lerps from the current value, so the level closes on the target faster near the end.
    /// </summary>
    IEnumerator ScopeOnIE()
    {
        float t = 0;
        while (t < 1)
        {
            musicVolume = Mathf.Lerp(musicVolume, minMusic, t);
            enemiesVolume = Mathf.Lerp(enemiesVolume, minEnemis, t);
            bgVolume = Mathf.Lerp(bgVolume, minBg, t);
			if(PersistentSingleton<TimeManager>.Instance.IsGlobalTimeActive())
				t += Time.deltaTime *2f;
			yield return null;
        }
    }

    IEnumerator ScopeOffIE()
    {
        float t = 0;
        while (t < 1)
        {
            musicVolume = Mathf.Lerp(musicVolume, maxMusic, t);
            enemiesVolume = Mathf.Lerp(enemiesVolume, maxEnemis, t);
            bgVolume = Mathf.Lerp(bgVolume, maxBg, t);
			if(PersistentSingleton<TimeManager>.Instance.IsGlobalTimeActive())
				t += Time.deltaTime *2f;
			yield return null;
        }
    }
}
