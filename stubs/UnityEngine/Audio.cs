// Stand-in for Unity's AudioSource and AudioClip: plays nothing, keeps what it was told (clip, loop, volume, pitch,
// whether it plays) and what PlayOneShot played.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool playOnAwake { get; set; } = true;
		public bool isPlaying { get; private set; }
		public readonly List<AudioClip> PlayedOneShots = new List<AudioClip>();

		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { PlayedOneShots.Add(clip); }
	}
}
