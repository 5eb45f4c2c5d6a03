/*
 * Plays one random clip from Sounds once and destroys its object three seconds later. Each frame
 * the pitch follows Time.timeScale, so slow motion lowers it, but it never drops below 0.5.
 */
using UnityEngine;

[RequireComponent (typeof(AudioSource))]
public class AS_SoundOnHit : MonoBehaviour {

	private AudioSource audiosource;
	public AudioClip[] Sounds;

	// Use this for initialization
	void Start () 
	{
		if (this.GetComponent<AudioSource>() != null && Sounds != null && Sounds.Length>0)
		{
			audiosource = this.GetComponent<AudioSource>();
			audiosource.pitch = Time.timeScale;
			if (audiosource.pitch < 0.5f) audiosource.pitch = 0.5f;
			audiosource.PlayOneShot(Sounds[Random.Range(0,Sounds.Length)]);
		}
		
		// The object is destroyed even when no clip was played.
		Destroy(this.gameObject,3f);
	}
	
	void Update () 
	{
		if (audiosource != null && Sounds != null && Sounds.Length>0)
		{
			audiosource.pitch = Time.timeScale;
			if (audiosource.pitch < 0.5f) audiosource.pitch = 0.5f;
		}
	}
}
