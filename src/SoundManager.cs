/*
 * A central persistent audio service: one surviving instance plays menu UI cues, one-shot clips
 * and a single main music track. It keeps the listener volume and music muting in step with the
 * option switches. Main music goes through SafePlayMainMusic, which tracks the current player. Win
 * and lose music queue a coroutine that returns to menu music when the clip ends, and
 * TryPlayIngameMusic cancels those coroutines. The top-bar change sound is counted, so overlapping
 * requests share one playback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// A serializable clip with flags for the creature size groups, underwater and zombies.
/// </summary>
[System.Serializable]
public class SoundTypeGeneral{
    [SerializeField]
    public AudioClip sound;
    [SerializeField]
    public bool small;
    [SerializeField]
    public bool medium;
    [SerializeField]
    public bool large;
    [SerializeField]
    public bool underwater;
    [SerializeField]
    public bool zombies;
}


public class SoundManager : PersistentSingleton<SoundManager>
{
	public SoundInGameManager soundInGameManager;
    
    [Header("Enemy")]
    public Sound3DSetup[] stepSoundSetups;
    public Sound3DSetup[] roarSoundSetups;
    public Sound3DSetup[] deathSoundSetups;

    [Header("Menu")]
	public SoundPlayer Flashbang;
    public SoundPlayer buttonClick;
    public SoundPlayer buttonSwitch;
    public SoundPlayer topBarChange;
    public SoundPlayer achievementClaim;
    public SoundPlayer gunStatsUpgradeAnim;
    public SoundPlayer gunUpgradeAnim;
    public SoundPlayer gunSelect;
    public SoundPlayer addItem;
    public SoundPlayer switchGun;
    public SoundPlayer changeGameMode;
    public SoundPlayer changeMap;
    public SoundPlayer changePage;
    public SoundPlayer popupVerticalMove;
    public SoundPlayer stoneMotion;
    public SoundPlayer specialOfferPopup;
    public SoundPlayer scope;

    public SoundPlayer menuMusic;
    public SoundPlayer idleGamePlaySound;
    public SoundPlayer combatGamePlaySound;
    public SoundPlayer winGamePlaySound;
    public SoundPlayer loseGamePlaySound;
    public SoundPlayer[] mapAmbients;

    /// <summary>
    /// The main music player now sounding. During a fade it is the outgoing one, and
    /// nextMainSoundElement is the incoming one.
    /// </summary>
    private SoundPlayer currentMainSoundElement;
    private SoundPlayer nextMainSoundElement;
    /// <summary>
    /// The running fade coroutine, or null when no fade is in progress; IsPlayingSound and
    /// StartSoundFade branch on it.
    /// </summary>
    private IEnumerator mainMusicFade;
    [SerializeField]
    public SoundElement gunStarHitSound;
	[SerializeField]
	public SoundElement lvlUp1Sound;
	[SerializeField]
	public SoundElement lvlUp2Sound;

	[SerializeField]
	public SoundElement[] menuMusics;
    [SerializeField]
    public SoundElement zoomSound;
    
	[SerializeField]
    public SoundElement[] gunSounds;
    [SerializeField]
    public SoundElement[] gunReloadSounds;

    [SerializeField]
    public SoundElement[] mapAmbientSound;

    [SerializeField]
    public SoundElement winSound;
    [SerializeField]
    public SoundElement loseSound;
    
    [SerializeField]
    public SoundElement[] dinoGrowlSounds;
    [SerializeField]
    public SoundElement[] dinoHitSounds;
    public AudioSource audioSource;
    

    /// <summary>
    /// Seconds for a main music crossfade; the fade loops advance t by deltaTime divided by this
    /// value.
    /// </summary>
    public int mainMusicFadeTime = 1;
    
    /// <summary>
    /// Pending WaitForClipEnd coroutines, kept so that TryPlayIngameMusic can stop them before they
    /// switch back to menu music.
    /// </summary>
    List<IEnumerator> queuedDelayedSounds = new List<IEnumerator>();
    
	protected SoundManager() { }
    private int _topBarSoundCounter = 0;
    /// <summary>
    /// Count of overlapping top-bar change requests; the sound plays while the count is above zero.
    /// </summary>
    int topBarChangeSoundLoopCnt
    {
        get
        {

            return _topBarSoundCounter;
        }
        set
        {
            // Every assignment stops the old reset timer and starts a new one when the result is
            // positive. The count therefore returns to zero two seconds after the last change even
            // if no end callback arrives. Negative values clamp to 0.
            if (resetC != null)
            {
                StopCoroutine(resetC);
            }

            _topBarSoundCounter = value < 0 ? 0 : value;
            if (_topBarSoundCounter > 0)
            {
                resetC = ResetAnimationCounter();
                StartCoroutine(resetC);
            }
        }
    }

    /// <summary>
    /// Needs soundInGameManager and scope assigned. LoadAudioData loads the scope clip ahead of its
    /// first Play.
    /// </summary>
    internal void Init()
    {
		soundInGameManager.Init();
		scope.source.clip.LoadAudioData();
	}
    
    object _lock = new object();
    IEnumerator resetC;
    /// <summary>
    /// Waits two seconds, then zeroes the backing field directly, bypassing the setter so no new
    /// timer starts; it does not stop the sound.
    /// </summary>
    public IEnumerator ResetAnimationCounter()
    {
        yield return new WaitForSeconds(2f);
        if (_topBarSoundCounter > 0)
        {
            _topBarSoundCounter = 0;
        }
    }

    public void PlayFlashbang()
    {
        Flashbang.Play();
    }

	/// <summary>
	/// These are static events, so each subscription here has a matching removal in OnDisable to
	/// keep a disabled instance from being called.
	/// </summary>
	void OnEnable()
	{
		Weapon.onScopeEnabled += ScopeEnabled;
		Weapon.onScopeDisabledStart += ScopeDisable;
		SoundMixerGroup.StartLoader += FadeMusicMenu;
		Options.SoundVolumeChangedEvent += ApplySoundSwitches;
		Options.MusicVolumeChangedEvent += ApplySoundSwitches;
		SceneManager.sceneLoaded += OnSceneLoaded;
    }
	void OnDisable()
	{
		Weapon.onScopeEnabled -= ScopeEnabled;
		Weapon.onScopeDisabledStart -= ScopeDisable;
		SoundMixerGroup.StartLoader -= FadeMusicMenu;
		Options.SoundVolumeChangedEvent -= ApplySoundSwitches;
		Options.MusicVolumeChangedEvent -= ApplySoundSwitches;
		SceneManager.sceneLoaded -= OnSceneLoaded;
    }

	/// <summary>
	/// The sound switch, and Mute, set the listener's volume, which the music ignores; the music
	/// switch, and Mute, silence the music: the players played as main music and those on the
	/// Music mixer, a loaded scene's as well. A main music gets them as it starts.
	/// </summary>
	void ApplySoundSwitches()
	{
		// Listener volume is 1 only when sound is on and Mute is off.
		AudioListener.volume = Options.soundOn && !Options.Mute ? 1f : 0f;
		// IndexOf compares references, so a player counts as main music only if it is one of these
		// exact five objects.
		SoundPlayer[] mainMusic = { menuMusic, idleGamePlaySound, combatGamePlaySound, winGamePlaySound, loseGamePlaySound };
		foreach (SoundPlayer player in FindObjectsOfType<SoundPlayer>())
		{
			if (player.mixer == SoundPlayer.MixerType.Music || System.Array.IndexOf(mainMusic, player) != -1)
			{
				// Ignoring the listener volume keeps music audible when only the sound switch is
				// off.
				player.source.ignoreListenerVolume = true;
				player.source.mute = !Options.musicOn || Options.Mute;
			}
		}
	}

	/// <summary>
	/// Objects in a newly loaded scene also get the current switch settings.
	/// </summary>
	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		ApplySoundSwitches();
	}

    public void FadeMusicMenu()
    {
		// Started by name, so StopCoroutine with the same string can end it.
		StartCoroutine("FadeMusicMenuIE");
	}

	private IEnumerator FadeMusicMenuIE()
	{

		float t = 0;
		// t grows by deltaTime/1.5, so the loop lasts about 1.5 s. Each frame lerps from the
		// already lowered volume, so the drop speeds up as t rises.
		while (t < 1)
		{
			menuMusic.source.volume = Mathf.Lerp(menuMusic.source.volume, 0, t);
			t += Time.deltaTime/1.5f;
			yield return null;
		}
	}

    private void ScopeEnabled()
    {
        scope.Play();
    }

    private void ScopeDisable()
    {
        scope.Stop();
    }

	/// <summary>
	/// Keeps the first instance: any other copy destroys its GameObject, and the kept one is
	/// parented under PersistentAnchor.
	/// </summary>
	private void Awake() {
		if ( PersistentSingleton<SoundManager>.Instance != this ) {
			Destroy(gameObject);
		}
		else{
			transform.parent = PersistentAnchor.Get();
		}
	}

    /// <summary>
    /// Returns null when the array is unset or no is at or past its length; with three setups, no =
    /// 3 gives null.
    /// </summary>
    public Sound3DSetup GetStepSoundSetup(int no)
    {
        if (stepSoundSetups != null && no < stepSoundSetups.Length)
        {
            return stepSoundSetups[no];
        }
        return null;
    }

    public Sound3DSetup GetRoarSoundSetup(int no)
    {
        if (roarSoundSetups != null && no < roarSoundSetups.Length)
        {
            return roarSoundSetups[no];
        }
        return null;
    }

    public Sound3DSetup GetDeathSoundSetup(int no)
    {
        if (deathSoundSetups != null && no < deathSoundSetups.Length)
        {
            return deathSoundSetups[no];
        }
        return null;
    }


    /// <summary>
    /// Distance limit and roll-off curve for a 3D enemy sound.
    /// </summary>
    [System.Serializable]
    public class Sound3DSetup
    {
        public float maxDistance;
        public AnimationCurve rollOffCurve;
    }


	/// <summary>
	/// A clip with a volume scale, used as the PlayOneShot volume; Range limits the inspector
	/// slider to 0..1.
	/// </summary>
	[System.Serializable]
    public class SoundElement
    {
        public AudioClip element;
        [Range(0f, 1f)]
        public float volume;
    }
    
	/// <summary>
	/// Called when one loop of the top-bar sound ends. For example, after three
	/// PlayTopBarChangeSound calls the count is 3, and the third call here brings it to 0 and stops
	/// the sound.
	/// </summary>
	internal void TopBarChangeSoundEnded()
	{
		lock (_lock)
		{
			topBarChangeSoundLoopCnt--;
		}
		if (topBarChangeSoundLoopCnt <= 0)
		{
			topBarChangeSoundLoopCnt = 0;
			topBarChange.Stop();
        }
	}

    public void PlayButtonClick()
    {
        buttonClick.Play();
    }
    public void PlayButtonSwitch()
    {
        buttonSwitch.Play();
    }
	/// <summary>
	/// Does nothing in game or on the loader screen. Only the first request of a burst starts the
	/// sound; later ones just raise the count and restart the two-second reset timer.
	/// </summary>
	public void PlayTopBarChangeSound()
	{
        if(GameStatusHolder.gameStatus == GameStatus.Ingame || GameStatusHolder.gameStatus == GameStatus.Loader)
        {
            return;
        }
        
        lock (_lock)
		{
			if (topBarChangeSoundLoopCnt == 0)
			{
				topBarChange.Play();
			}
		}		

		topBarChangeSoundLoopCnt++;
	}


    /// <summary>
    /// Zeroes the count and stops the sound at once, whatever the count was.
    /// </summary>
    internal void TopBarChangeSoundForceEnd()
    {
        if (topBarChangeSoundLoopCnt > 0)
        {
            topBarChangeSoundLoopCnt = 0;
            topBarChange.Stop();
        }
    }

	public void PlayAchievementClaim()
	{
        achievementClaim.Play();
	}
	public void PlayGunStatsUpgradeAnim()
	{
        gunStatsUpgradeAnim.Play();
	}
	public void PlayGunUpgradeAnim()
	{
        gunUpgradeAnim.Play();
	}
	public void PlayGunSelection()
	{
        gunSelect.Play();
	}
    /// <summary>
    /// delay is passed straight through to SoundPlayer.Play.
    /// </summary>
    public void PlayAddItem(float delay = 0)
    {
        addItem.Play(delay);
    }

    public void PlaySwitchGun()
    {
        switchGun.Play();
    }

    public void PlayGameModeChangeSound()
    {
        changeGameMode.Play();
    }
    public void PlayChangeMap()
    {
        changeMap.Play();
    }
    public void PlayChangePage()
    {
        changePage.Play();
    }
    public void PlayVerticalMove()
    {
        popupVerticalMove.Play();
    }
    public void PlayStoneMotion()
    {
        stoneMotion.Play();
    }
    public void PlaySpecialOfferPopup()
    {
        specialOfferPopup.Play();
    }

    public void PlayMenuMusic()
    {
        SafePlayMainMusic(menuMusic);
    }
    /// <summary>
    /// First stops and forgets the queued return-to-menu coroutines. Then it picks idle or combat
    /// music from GameStatusHolder.ingameCombatEnabled.
    /// </summary>
    public void TryPlayIngameMusic()
    {
		for (int i = 0; i < queuedDelayedSounds.Count; i++)
		{
            StopCoroutine(queuedDelayedSounds[i]);
        }
        queuedDelayedSounds.Clear();
        
        if (!GameStatusHolder.ingameCombatEnabled)
        {
			PersistentSingleton<SoundManager>.Instance.PlayIngameIdleMusic();
        }
		else {
			PersistentSingleton<SoundManager>.Instance.PlayIngameCombatMusic();
		}
    }
    public void PlayIngameIdleMusic()
    {
		SafePlayMainMusic(idleGamePlaySound);
    }
    public void PlayIngameCombatMusic()
    {
		SafePlayMainMusic(combatGamePlaySound);
    }
    public void PlayIngameWinMusic()
    {
        SafePlayMainMusic(winGamePlaySound);
        // The coroutine is given the list position it will occupy, which is the count before Add.
        var loserC = WaitForClipEnd(winGamePlaySound, PlayMenuMusic, queuedDelayedSounds.Count);
        queuedDelayedSounds.Add(loserC);
        StartCoroutine(loserC);
    }

	public void PlayIngameLoseMusic()
    {
		SafePlayMainMusic(loseGamePlaySound);
		var loserC = WaitForClipEnd(loseGamePlaySound, PlayMenuMusic, queuedDelayedSounds.Count);
		queuedDelayedSounds.Add(loserC);
		StartCoroutine(loserC);
		
	}
	
	/// <summary>
	/// The first yield gives the just-started clip a frame to report IsPlaying. After that it polls
	/// each frame and calls onComplete once playback stops.
	/// </summary>
	IEnumerator WaitForClipEnd(SoundPlayer sound, System.Action onComplete, int index)
	{
		yield return null;
		while (sound.IsPlaying())
		{
			yield return null;
		}
		onComplete();
		queuedDelayedSounds.RemoveAt(index);
	}
    
    /// <summary>
    /// True when the requested player is already the live main music: the current one, or during a
    /// fade the incoming one. False whenever nothing is playing.
    /// </summary>
    private bool IsPlayingSound(SoundPlayer newPlayer)
    {
        if (currentMainSoundElement == null || !currentMainSoundElement.IsPlaying()) return false;

        if (mainMusicFade == null)
        {
            return currentMainSoundElement == newPlayer;
        }
        else
        {
            return nextMainSoundElement == newPlayer;
        }
    }

    /// <summary>
    /// Starts newPlayer only when no main music is playing; if another main track is still
    /// sounding, the request has no effect. ApplySoundSwitches runs before Play, so the new player
    /// starts with the right mute state.
    /// </summary>
    private void SafePlayMainMusic(SoundPlayer newPlayer)
    {
        if (IsPlayingSound(newPlayer))
        {
            return;
        }
        if (currentMainSoundElement == null || !currentMainSoundElement.IsPlaying())
        {
            currentMainSoundElement = newPlayer;
            ApplySoundSwitches();
            newPlayer.Play();
        }
        else
        {
        }
    }



    /// <summary>
    /// Starts a crossfade to newPlayer; if a fade is already running, it is replaced by
    /// SoundFadeInterupted.
    /// </summary>
    private void StartSoundFade(SoundPlayer newPlayer)
    {
        if (mainMusicFade != null)
        {
            StopCoroutine(mainMusicFade);
            mainMusicFade = SoundFadeInterupted(newPlayer);
            StartCoroutine(mainMusicFade);
        }
        else
        {
            nextMainSoundElement = newPlayer;
            mainMusicFade = SoundFade();
            StartCoroutine(mainMusicFade);
        }
    }

    /// <summary>
    /// Cuts the outgoing track at once and promotes the incoming one to current. It fades that
    /// track down from its maxVolume, captured before the loop, while newPlayer fades up from 0.
    /// </summary>
    private IEnumerator SoundFadeInterupted(SoundPlayer newPlayer)
    {
        float t = 0;
        currentMainSoundElement.Stop();
        currentMainSoundElement = nextMainSoundElement;
        nextMainSoundElement = newPlayer;
        float currentMax = currentMainSoundElement.maxVolume;
        nextMainSoundElement.ChangeVolume(0);
        nextMainSoundElement.Play();
        while (t < 1)
        {
            yield return null;
            currentMainSoundElement.ChangeVolumeWithMaxVolume(1 - t, currentMax);
            nextMainSoundElement.ChangeVolume(t);
            t += Time.deltaTime / mainMusicFadeTime;
        }
        currentMainSoundElement.Stop();
        currentMainSoundElement = nextMainSoundElement;
        mainMusicFade = null;
    }

    /// <summary>
    /// Starts the incoming player at volume 0, then each frame sets the outgoing volume to 1−t and
    /// the incoming to t. With mainMusicFadeTime 1 at 60 fps, t rises about 0.017 per frame and the
    /// fade lasts about one second.
    /// </summary>
    private IEnumerator SoundFade()
    {
        float t = 0;
        nextMainSoundElement.ChangeVolume(0);
        nextMainSoundElement.Play();
        while (t < 1)
        {
            // Yielding first means the volumes change only from the next frame on.
            yield return null;
            currentMainSoundElement.ChangeVolume(1 - t);
            nextMainSoundElement.ChangeVolume(t);
            t += Time.deltaTime / mainMusicFadeTime;
        }
        // Once t reaches 1, the old track stops and the fade slot clears so a new fade can start.
        currentMainSoundElement.Stop();
        currentMainSoundElement = nextMainSoundElement;
        mainMusicFade = null;
    }

    public void PlayGunStarHitSound()
    {
    }


	
	/// <summary>
	/// PlayOneShot on the shared audioSource lets these clips overlap each other and the source's
	/// current clip.
	/// </summary>
	public void PlayLvlUp1Sound()
	{
		audioSource.PlayOneShot(lvlUp1Sound.element, lvlUp1Sound.volume);
	}
	public void PlayLvlUp2Sound()
    {
        audioSource.PlayOneShot(lvlUp2Sound.element, lvlUp2Sound.volume);
    }

    public void PlayZoomSound()
    {
        audioSource.PlayOneShot(zoomSound.element, zoomSound.volume);
    }

    public void PlayWinSound()
    {
        audioSource.PlayOneShot(winSound.element, winSound.volume);
    }

    public void PlayLoseSound()
    {
        audioSource.PlayOneShot(loseSound.element, loseSound.volume);
    }
    
    /// <summary>
    /// Replaces whatever clip audioSource was playing; i must be a valid index into menuMusics.
    /// </summary>
    public void PlayMusicClip(int i)
    {
		audioSource.clip = menuMusics[i].element;
        audioSource.volume = menuMusics[i].volume;
        audioSource.Play();
    }

    
    
}
