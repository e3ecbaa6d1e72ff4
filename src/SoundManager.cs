/*
 * Keeps one music and effects player alive across scenes, playing random tracks and pitch-varied
 * effects when SystemInfo allows.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour {
	public AudioSource efxSource;
	public AudioSource musicSource;
	public List<AudioClip> musicas;
	public int lastPlayed;
	public float lowPitchRange = .95f;
	public float highPitchRange = 1.05f;

	public static SoundManager instance = null;
	void Awake (){
		// A second copy destroys its own GameObject, leaving the first as instance.
		if(instance == null)
			instance = this;
		else if (instance != this)
			Destroy(gameObject);
		//comando que não destroi a musica
		DontDestroyOnLoad(gameObject);
	}
	void Update () {
		// Starts a new track whenever nothing is playing; with music off, PlaySingle returns at
		// once on every frame.
		if(!musicSource.isPlaying){
			PlaySingle();
		}
	}
	public void PlaySingle(){
		if(GameObject.FindObjectOfType<SystemInfo> () == null || !GameObject.FindObjectOfType<SystemInfo> ().music || musicas.Count == 0)
			return;
		int r = Random.Range (0,musicas.Count);
		while(musicas.Count > 1 && r == lastPlayed) r = Random.Range (0,musicas.Count);
		lastPlayed = r;
		musicSource.clip = musicas[r];
		musicSource.Play ();
	}
	
	public void StopMusic ()
	{
		musicSource.Stop ();
	}
	public void RandomizeSfx (params AudioClip[] clips)
	{
		// Effects still play when no SystemInfo exists.
		if(GameObject.FindObjectOfType<SystemInfo> () != null)
			if(!GameObject.FindObjectOfType<SystemInfo> ().sfx)
				return;
		int r = Random.Range (0,clips.Length);
		float s = Random.Range (lowPitchRange,highPitchRange);
		efxSource.pitch = s;
		efxSource.clip = clips[r];
		efxSource.Play ();
	}
}
