/*
 * Runs a weapon's sound and visual feedback: shot, reload and zoom sounds, muzzle particles
 * attached to barrelEnd, and colour-grading (LUT) blends for zooming and shooting. Init must run
 * first: it takes the scene LUT from MissionInitializer, enables it, chooses underwater or normal
 * shot audio, creates the particles and preloads the clips. ShootEffect plays the sound and the
 * matching particles, then runs a TimeCoroutine that feeds normalized time into the shoot LUT
 * blend and ends the blend when it finishes.
 */
using UnityEngine;

public class WeaponEffects : MonoBehaviour {

	/// <summary>
	/// Created by PrepareParticles from resource prefabs, not set in the inspector.
	/// </summary>
	private ParticleSystem shootParticles;
	private ParticleSystem shootParticlesZoom;
	public Transform barrelEnd;

	public LUTSystem.SceneLUT sceneLUT;

	[RXDivider("Sounds")]
	public AudioSource shootAS;
	public AudioSource reloadAS;
	public AudioSource zoomAS;

//Methods

	internal void PrepareZoomInLutAnim(){
    	// Zoom-in and zoom-out each have a Prepare and an End call that bracket their LUT
    	// animation.
    	sceneLUT.PrepareLut(LUTSystem.LutAnimTypes.Zoom);
	}
	
	internal void EndZoomInLutAnim(){
    	sceneLUT.EndBlendAnim(LUTSystem.LutAnimTypes.Zoom, 0);
	}

	internal void PrepareZoomOutLutAnim(){
    	sceneLUT.SetBlendLutTexture();
	}
	
	internal void EndZoomOutLutAnim(){
    	sceneLUT.EndBlendAnimCurrent(0);
	}

	public void SetBlendAmount(float amount){
		sceneLUT.SetBlendAmount(amount);
	}

	public void EnableAmplify(){
		sceneLUT.Enable();
	}

	public void DisableAmplify(){
		sceneLUT.Disable();
	}

	/// <summary>
	/// Chooses the zoom or normal system and does nothing if that system was never created;
	/// Play(true) also starts child systems.
	/// </summary>
	private void ShowShootParticles(float playbackSpeed, bool isZoomed){
		if(isZoomed){
			if(shootParticlesZoom != null){
				shootParticlesZoom.playbackSpeed = playbackSpeed;
				shootParticlesZoom.Play(true);
			}
		}else{
			if(shootParticles != null)
			{	shootParticles.playbackSpeed = playbackSpeed;
				shootParticles.Play(true);
			}
		}
	}

	/// <summary>
	/// Loads the underwater or normal prefabs by resource name, parents each to barrelEnd with a
	/// reset local transform, and skips any field that is already set, so existing systems are not
	/// recreated.
	/// </summary>
	public void PrepareParticles(){
		if(MissionInitializer.instance.thisMission.IsUnderwater() && shootParticles == null){
			 if( shootParticles == null){
				GameObject particles = Instantiate(Resources.Load("ShotParticleUnderwater")) as GameObject;
				if(particles != null){
					particles.transform.parent = barrelEnd;
					particles.transform.ResetLocal();
					shootParticles = particles.GetComponent<ParticleSystem>();
				}
			}
			if(shootParticlesZoom == null){
				GameObject particles =  Instantiate(Resources.Load("ShotParticleUnderwaterZoom")) as GameObject;
				if(particles != null){
					particles.transform.parent = barrelEnd;
					particles.transform.ResetLocal();
					shootParticlesZoom = particles.GetComponent<ParticleSystem>();
				}
			}
		}else{
			if(shootParticles == null){
				GameObject particles =  Instantiate(Resources.Load("ShotParticle")) as GameObject;
				if(particles != null){
					particles.transform.parent = barrelEnd;
					particles.transform.ResetLocal();
					shootParticles = particles.GetComponent<ParticleSystem>();
				}
			}
			if(shootParticlesZoom == null){
				GameObject particles = Instantiate(Resources.Load("ShotParticleZoom")) as GameObject;
				if(particles != null){
					particles.transform.parent = barrelEnd;
					particles.transform.ResetLocal();
					shootParticlesZoom = particles.GetComponent<ParticleSystem>();
				}
			}
		}
	}

	/// <summary>
	/// Attaches the given object at the barrel end and destroys it 2 seconds later.
	/// </summary>
	internal void ReparentParticles(GameObject particles){
		particles.transform.parent = barrelEnd;
		particles.transform.ResetLocal();
		Destroy(particles,2);
	}
	
	internal void PlayZoomSound(){
		zoomAS.Play();
	}
	
	public void PlayShootSound(){
		shootAS.Play();
	}

	/// <summary>
	/// Pitch scales the playback speed. Setting time after Play moves the playhead: this overload
	/// restarts from 0, and the other starts at the given offset, so 0.5 begins half a second into
	/// the clip.
	/// </summary>
	internal void PlayReloadSound(float speed){
		reloadAS.pitch = speed;
		reloadAS.Play();
		reloadAS.time = 0;
	}

	internal void PlayReloadSound(float speed, float time){
		reloadAS.pitch = speed;
		reloadAS.Play();
		reloadAS.time = time;
	}

	internal void Init(){
		 // sceneLUT must be assigned before EnableAmplify uses it.
		 sceneLUT = MissionInitializer.instance.sceneLUT;
		EnableAmplify();
		
		if(MissionInitializer.instance.thisMission.IsUnderwater()){
			shootAS.GetComponent<AudioSource>().clip =  Resources.Load("snd_weapon_shoot_underwater") as AudioClip;
		}
		PrepareParticles();

		 // The mixer group is chosen from MissionInitializer.isUnderwater.
		 shootAS.outputAudioMixerGroup = MissionInitializer.isUnderwater ? SoundMixerGroup.Instance.weaponUnderwater : SoundMixerGroup.Instance.weaponNormal;
		// Loads the clips now so the first shot, reload or zoom does not wait for audio data.
		shootAS.clip.LoadAudioData();
		reloadAS.clip.LoadAudioData();
		zoomAS.clip.LoadAudioData();
	}

	internal void ShootEffect(float playbackSpeed, bool isZoomed){
		PlayShootSound();
		ShowShootParticles(playbackSpeed, isZoomed);
		// Lasts shootLutSettings.animTime on the Global timeline, calling BlendLut with the
		// normalized time and then OnBlendEnded.
		StartCoroutine(new TimeCoroutine(TimeManager.Timelines.Global, sceneLUT.shootLutSettings.animTime, BlendLut, OnBlendEnded));
	}

    void OnBlendEnded()
    {
        sceneLUT.EndBlendAnimCurrent(0);
    }

    void BlendLut(float normalizedTime)
    {
        sceneLUT.SetBlendTime(LUTSystem.LutAnimTypes.Shoot, normalizedTime);
    }
}
