/*
 * Plays the quick-time-event audio: six static events, subscribed while enabled, start and stop
 * the opening, second-part and death sounds. Init must run first. It binds eight AudioSources by
 * component order, picks the enemy attack clip by sound group and routes every source to the
 * normal or underwater sfx mixer group.
 */
using UnityEngine;


public class SoundQTEManager : MonoBehaviour
{
	public static SoundQTEManager Instance;
	public static EventExtensions.EventDelegate StartEvent;
	public static EventExtensions.EventDelegate StartEventEnd;
	public static EventExtensions.EventDelegate StartPart2Event;
	public static EventExtensions.EventDelegate StartPart2EventEnd;
	public static EventExtensions.EventDelegate StartDeathQTEEvent;
	public static EventExtensions.EventDelegate StartDeathQTEEndEvent;
    

    public AudioSource snd_qte_start;
    public AudioSource snd_breath_heart;
	public AudioSource snd_qte_pitch;
    public AudioSource snd_qte_accept;
    public AudioSource snd_qte_stinger;
    public AudioSource snd_qte_lose;
    public AudioSource snd_enemy_attack;
    public AudioSource weaponSource;

    [Header("AudioClip")]
    public AudioClip attack_large;
    [Header("AudioClip")]
    public AudioClip attack_medum;
    [Header("AudioClip")]
    public AudioClip attack_small;
    [Header("AudioClip")]
    public AudioClip attack_zoombi;


	void OnEnable()
	{
		Instance = this;
		StartEvent += StartQte;
		StartEventEnd += StartQteEnd;
		StartPart2Event += StartPart2;
		StartPart2EventEnd += StartPart2End;
		StartDeathQTEEvent += StartDeathQTE;
		StartDeathQTEEndEvent += StartDeathQTEEnd;
    }
	void OnDisable()
	{
		StartEvent -= StartQte;
		StartEventEnd -= StartQteEnd;
		StartPart2Event -= StartPart2;
		StartPart2EventEnd -= StartPart2End;
		StartDeathQTEEvent -= StartDeathQTE;
		StartDeathQTEEndEvent -= StartDeathQTEEnd;
    }
	
	
    /// <summary>
    /// Requires at least eight AudioSources on the object in this fixed order; index 7 is the
    /// weapon source.
    /// </summary>
    public void Init(SoundEnemyManager.soundGroup Sound)
    {
        snd_qte_start = gameObject.GetComponents<AudioSource>()[0];
        snd_breath_heart = gameObject.GetComponents<AudioSource>()[1];
		snd_qte_pitch= gameObject.GetComponents<AudioSource>()[2];
        snd_qte_accept=  gameObject.GetComponents<AudioSource>()[3];
        snd_qte_stinger=  gameObject.GetComponents<AudioSource>()[4];
        snd_qte_lose=  gameObject.GetComponents<AudioSource>()[5];
        snd_enemy_attack=  gameObject.GetComponents<AudioSource>()[6];
        // A sound group with no case here leaves the attack source's existing clip in place.
        switch (Sound)
        {
            case SoundEnemyManager.soundGroup.large:
                snd_enemy_attack.clip = attack_large;
                break;
			case  SoundEnemyManager.soundGroup.medium:
                snd_enemy_attack.clip = attack_medum;
                break;
			case  SoundEnemyManager.soundGroup.small:
                snd_enemy_attack.clip = attack_small;
                break;
			case  SoundEnemyManager.soundGroup.zombies:
                snd_enemy_attack.clip = attack_zoombi;
                break;
        }
        weaponSource=  gameObject.GetComponents<AudioSource>()[7];
        // The shot clip comes from the current Weapon.instance, so Init needs a weapon to exist.
        weaponSource.clip = Weapon.instance.weaponEffects.shootAS.clip;

		var mixer = SoundMixerGroup.Instance;
		var g = MissionInitializer.isUnderwater ? mixer.sfxUnderwater : mixer.sfxNormal;

		weaponSource.outputAudioMixerGroup = g;

        
        snd_enemy_attack.outputAudioMixerGroup = g;
        snd_qte_lose.outputAudioMixerGroup = g;
        snd_qte_stinger.outputAudioMixerGroup = g;
        snd_qte_accept.outputAudioMixerGroup = g;
        snd_qte_pitch.outputAudioMixerGroup = g;
        snd_breath_heart.outputAudioMixerGroup = g;
        snd_qte_start.outputAudioMixerGroup = g;
    }
	/// <summary>
	/// Plays the weapon shot bound in Init.
	/// </summary>
	public void PlayShoot()
	{
        weaponSource.Play();
	}
	private void StartQte()
	{
        snd_qte_start.Play();
        snd_breath_heart.Play();
        // Invoke calls by name, so StartPith must keep this exact name; the pitch sound starts 0.3
        // s after the start and breathing sounds.
        Invoke("StartPith", 0.3f);
    }
	private void StartPith()
	{
		snd_qte_pitch.Play(); 
	}

    private void StartEnemyAtttack()
    {
        snd_enemy_attack.Play();
    }
	/// <summary>
	/// Stops all three opening sounds together.
	/// </summary>
	private void StartQteEnd()
	{
		snd_qte_start.Stop();
        snd_breath_heart.Stop();
        snd_qte_pitch.Stop();
    }
	
	private void StartPart2()
	{
        snd_qte_stinger.Play();
        snd_qte_accept.Play();
        // The enemy attack follows 0.2 s after the stinger and accept sounds, again looked up by
        // name.
        Invoke("StartEnemyAtttack", 0.2f);;
    }

	/// <summary>
	/// Stops the second-part sounds, including the delayed attack if it has begun.
	/// </summary>
	private void StartPart2End()
    {
        snd_qte_accept.Stop();
        snd_qte_stinger.Stop();
        snd_enemy_attack.Stop();
    }

	
	private void StartDeathQTE()
	{
        snd_qte_lose.Play();
    }
	private void StartDeathQTEEnd()
	{
		snd_qte_lose.Stop();
    }

}
