/*
 * Plays one-shot sound effects and looping music, loading clips by name from the Resources
 * "Sound/" folder through one scene-wide instance. Awake registers that instance, adds an
 * AudioSource for effects and creates a child "Music" object that holds the music source.
 * PlaySound throttles effects: each played name goes into playedSounds, and Update ages the
 * entries and drops them after repeatFilterTime. The music methods act on musicSource and do
 * nothing until PlayMusic has assigned a clip, except StopMusic.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GarviRio {

public class SoundManager : MonoBehaviour {

	//------------------------- Variables --------------------------
	// Singleton
	private static SoundManager _instance;
	/// <summary>
	/// This getter never creates an instance; before any Awake it logs an error and returns null.
	/// </summary>
	public static SoundManager Instance {
		get {
			if (_instance==null) {
				Debug.LogError("No SoundManager in scene!");
			}
			return _instance;
		}
	}

	// Sources
	public float musicVolume = 0.5f;

	// Assets
	public Dictionary<string,AudioSource> items;

	// Unity assetss
	private AudioSource audioSource;
	private AudioSource musicSource;

	// State
	private List<PlayedSound> playedSounds;
	
	private bool musicEnabled;
	/// <summary>
	/// Setting this only records the flag; the volume follows it at the next PlayMusic or
	/// ResumeMusic call.
	/// </summary>
	public bool MusicEnabled {
		get {
			return musicEnabled;
		}
		set {
			musicEnabled = value;
		}
	}

	/// <summary>
	/// Unlike MusicEnabled, this pauses or resumes the current music at once.
	/// </summary>
	public bool ForceMusicEnabled {
		set {
			musicEnabled = value;
			if (musicEnabled) {
				ResumeMusic();
			}
			else {
				PauseMusic();
			}
		}
	}

	private bool soundEnabled;
	/// <summary>
	/// Awake does not set soundEnabled, so it starts false and PlaySound stays silent until
	/// SoundEnabled is set to true.
	/// </summary>
	public bool SoundEnabled {
		get {
			return soundEnabled;
		}
		set {
			soundEnabled = value;
		}
	}

	public float repeatFilterTime = 0.2f;

	//------------------------- Unity Events --------------------------
	protected void Awake() {
		_instance = this;
		this.audioSource = gameObject.AddComponent<AudioSource>();
		this.audioSource.playOnAwake = false;

		musicEnabled = true;

		//------------- init audio props --------------//
		playedSounds = new List<PlayedSound>();

		//------------ create music source ------------//
		GameObject music = new GameObject("Music", typeof(AudioSource));
		music.transform.parent = gameObject.transform;
		musicSource = music.GetComponent<AudioSource>();
	}
	
	protected void Update() {
		// Time for played sounds
		foreach (PlayedSound ps in this.playedSounds) {
			ps.time += Time.deltaTime;
		}

		// Remove finished sounds
		playedSounds.RemoveAll(delegate(PlayedSound s) {
			return s.time>this.repeatFilterTime;
		});
	}

	//----------------------- Public Methods ---------------------------
	public void PlaySound(string soundName) {
		if (!soundEnabled) {
			return;
		}

		// Check that this sound not played recently
		if (playedSounds.Exists(delegate(PlayedSound s) {
			return s.name==soundName;
		})) {
			return;
		}

		AudioSource source = this.audioSource;
		AudioClip clip = Resources.Load("Sound/"+soundName, typeof(AudioClip)) as AudioClip;
		// A missing clip is not added to playedSounds, so every call retries the load and logs the
		// warning again.
		if (clip==null) {
			Debug.LogWarning("Audio clip not found "+soundName);
		}
		else {
			source.PlayOneShot(clip);

			PlayedSound ps = new PlayedSound();
			ps.time = 0.0f;
			ps.name = soundName;
			playedSounds.Add(ps);
		}
	}

	public void PlayMusic(string musicName) {
		//--------------- play the music -----------------//
		AudioSource source = this.musicSource;
		AudioClip clip = Resources.Load("Sound/"+musicName, typeof(AudioClip)) as AudioClip;
		if (clip!=null) {
			source.clip = clip;
			source.loop = true;
			source.Play();

			//-------------- defer the PlayOnAwake setting ----------//
			if (musicEnabled) {
				source.volume = musicVolume;
			}
			else {
				source.volume = 0;
			}
		}
		// This runs even when the clip was not found, so it resets the pitch of any earlier clip
		// to 1.
		SetMusicSpeed(1.0f);
	}

	public void SetMusicSpeed(float speed) {
		if (musicSource.clip!=null) {
			// The pitch changes both playback speed and tone; it is only set, and logged, when it
			// differs from the current value.
			if (musicSource.pitch!=speed) {
				Debug.Log("[SoundManager] Setting music speed to "+speed);
				musicSource.pitch = speed;
			}
		}
	}

	public void PauseMusic() {
		if (musicSource.clip!=null) {
			musicSource.Pause();
		}
	}

	public void ResumeMusic() {
		if (musicSource.clip!=null) {
			musicSource.Play();
			//-------------- defer the PlayOnAwake setting ----------//
			if (musicEnabled) {
				musicSource.volume = musicVolume;
			}
			else {
				musicSource.volume = 0;
			}
		}
	}

	public void StopMusic() {
		musicSource.Stop();
	}

	//------------------- Private Methods --------------------
	// A single time when a sound was played
	private class PlayedSound {
		public float time;
		public string name;
	}



}

}
