/*
 * Plays the kill-cam audio sequence in response to three static events, which the object
 * subscribes to while enabled. InitEvent must fire first: it binds the three sources and routes
 * them to the sfx mixer group, and the later handlers use those fields.
 */
using UnityEngine;
using UnityEngine.Audio;


public class SoundKillCamManager : MonoBehaviour
{
	public static SoundKillCamManager Instance;
    public AudioSource snd_qte_start;
    public AudioSource snd_qte_pitch;
    public AudioSource weaponSource;
	public static EventExtensions.EventDelegate InitEvent;
	public static EventExtensions.EventDelegate StartKillCamEvent;
	public static EventExtensions.EventDelegate EndKillCamEvent;

	
	void OnEnable()
	{
		Instance = this;
		InitEvent += InitSound;
		StartKillCamEvent += StartKillkam;
		EndKillCamEvent += EndKillCam;
	}
	void OnDisable()
	{
		InitEvent -= InitSound;
		StartKillCamEvent -= StartKillkam;
		EndKillCamEvent -= EndKillCam;
	}
    private void InitSound()
    {
        // Sources are taken by component order, so the object needs at least three AudioSources in
        // this order.
        snd_qte_start =  gameObject.GetComponents<AudioSource>()[0];
        snd_qte_pitch =  gameObject.GetComponents<AudioSource>()[1];
        weaponSource =  gameObject.GetComponents<AudioSource>()[2];
        weaponSource.clip = Weapon.instance.weaponEffects.shootAS.clip;
        snd_qte_start.clip.LoadAudioData();
        snd_qte_pitch.clip.LoadAudioData();
        weaponSource.clip.LoadAudioData();
        bool isUnderwater = MissionInitializer.isUnderwater;
        SoundMixerGroup mixer = SoundMixerGroup.Instance;
        AudioMixerGroup audioMixerGroup =(isUnderwater ? mixer.sfxUnderwater : mixer.sfxNormal);
        weaponSource.outputAudioMixerGroup = audioMixerGroup;
        snd_qte_pitch.outputAudioMixerGroup = audioMixerGroup;
        snd_qte_start.outputAudioMixerGroup = audioMixerGroup;
    }
	private void StartKillkam()
	{
        snd_qte_start.Play();
		// Invoke looks methods up by name, so renaming PithPlay or ShotSound silently stops them.
		// The pitch sound starts 0.5 s after the start sound, and the shot 1.2 s after it.
		Invoke("PithPlay", 0.5f);
		Invoke("ShotSound", 1.2f);
	}
    private void PithPlay()
    {
       snd_qte_pitch.Play();
    }
    private void ShotSound()
    {
        weaponSource.Play();
    }
    private void EndKillCam()
    {
       snd_qte_start.Stop();
       snd_qte_pitch.Stop();
    }

}
