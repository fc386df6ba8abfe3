/*
 * Crossfades looping engine sound layers by a simulated RPM. Awake creates one looping, silent
 * child AudioSource per clip name for an engine-on layer and an engine-off layer, plus one damage
 * source. Every Update turns the RPM into one pitch point. It gives each layer entry a triangular
 * volume weight around its pitch centre, scaled by the on/off blend, and sets its pitch to point
 * over centre. Play, Pause and Stop act on every source together, and nothing sounds before Play.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class EngineSoundSystem : MonoBehaviour {

	public string soundFolder = "EngineSound";

	/// <summary>
	/// Clip names, index-matched to pitchCentreEngineOn; Update reads entries 0 to 4 of each name
	/// and centre array, so each needs at least five.
	/// </summary>
	public string[] soundNameEngineOn = new[]{
		"Viperccex_idle"        ,
		"Viperccex_on_0"        ,
		"Viperccex_on_1"        ,
		"Viperccex_on_2"        ,
		"Viperccex_on_3"        };
	
	public string[] soundNameEngineOff = new[]{
		"Viperccex_idle"        ,
		"Viperccex_off_0"        ,
		"Viperccex_off_1"        ,
		"Viperccex_off_2"        ,
		"Viperccex_off_3"        };
	
	public float[] pitchCentreEngineOn = new[]{
		0.0500f,
		0.1080f,
		0.1430f,
		0.2150f,
		0.2160f };
	
	public float[] pitchCentreEngineOff = new[]{
		0.0500f,
		0.1080f,
		0.1430f,
		0.2150f,
		0.2160f };
	
	public string soundNameEngineDamaged = "EngineDamaged";
	
	/// <summary>
	/// When true, the on-layer idle at index 0 stays silent and its weight is played through index
	/// 0 of the off-layer instead.
	/// </summary>
	public bool hasIdle = true;
	
	private List<AudioSource> audioSourceEngineOn;
	private List<AudioSource> audioSourceEngineOff;
	private List<AudioSource> audioSourceMisc;
    
    public float fSimulatedRPM = 0f;
    public float m_fOffOnBlend = 0f;
    public float engineVolume = 0.5f;
    public float maxRPM = 8000f;
	public float damage = 0f;
	public float idleSpeed = 800f;
	
	public float RPM {
	    get { return fSimulatedRPM; }
	    // The absolute value is taken before clamping, so -3000 counts as 3000, and 100 becomes
	    // 800 with the defaults.
	    set { fSimulatedRPM = Mathf.Clamp(Mathf.Abs(value), idleSpeed, maxRPM); }
    }
    
    public float OnOffBlend {
        set { m_fOffOnBlend = Mathf.Clamp(value, -1f, 1f); }
    }

    public float Damage {
        set { damage = Mathf.Clamp(value, 0f, 100f); }
    }

	private List<AudioSource> AllAudioSources {
		get {
            return audioSourceEngineOn.AsEnumerable().Concat(audioSourceEngineOff).Concat(audioSourceMisc).ToList();
        }
    }
	
	void Awake() {

		audioSourceEngineOn = new List<AudioSource>();
		foreach (var sn in soundNameEngineOn) {
            audioSourceEngineOn.Add(CreateAudioSource(sn));
		}

		audioSourceEngineOff = new List<AudioSource>();	
		foreach (var sn in soundNameEngineOff) {
			audioSourceEngineOff.Add(CreateAudioSource(sn));	
		}

		audioSourceMisc = new List<AudioSource>();
		audioSourceMisc.Add(CreateAudioSource(soundNameEngineDamaged));
	}

	void Update() {
		
	    float idleBlend = 0f;

		int count;	
		
		// ENGINE ON SOUNDS
		count = 5;
		
		// Ratio of addition to input, actual engine noise...
        float allRation = Mathf.Clamp(fSimulatedRPM/maxRPM, 0f, 1f); // 0 to 1 ratio
		float maxPoint = pitchCentreEngineOn[count - 1];
		// The point runs from maxPoint times the first centre at ratio 0 up to maxPoint times one
		// plus it at ratio 1; at RPM 4000 of 8000 with the defaults it is 0.5*0.216 + 0.216*0.05 =
		// 0.1188.
		float point = (Mathf.Abs(allRation * maxPoint)) + (maxPoint * pitchCentreEngineOn[0]);
		for (int i = 0; i < count; i++) {
			float self = pitchCentreEngineOn[i];
			float left = (i == 0) ? 0f : pitchCentreEngineOn[i-1];
			float right = (i < count-1) ? pitchCentreEngineOn[i+1] : 1f;
			// The fade range is the gap to the neighbour on the side where the point lies; below
			// the first centre it reaches down to 0, above the last up to 1.
			float range = (point < self ? self-left : right-self);
			// For point 0.1188, entry 1 (0.108) gets 1 - 0.0108/0.035 ≈ 0.69 and entry 2 (0.143)
			// gets 1 - 0.0242/0.035 ≈ 0.31; between two centres the pair sums to 1, and farther
			// entries clamp to 0.
			float blend = 1f - Mathf.Abs((point - self)/range);
			blend = Mathf.Clamp(blend, 0f, 1f);
			blend *= m_fOffOnBlend;
			
			if (hasIdle && i == 0) {
				// Entry 0's own source is left untouched; its weight moves to the off-layer idle
				// below.
				idleBlend += blend;
				blend = 0f;
			} else {
				
				audioSourceEngineOn[i].volume = blend * engineVolume;
				// A clip plays at its recorded pitch exactly at its centre; for entry 1 above the
				// pitch is 0.1188/0.108 = 1.1.
				audioSourceEngineOn[i].pitch = point/self;

			}

		}
		
		// ENGINE OFF SOUNDS
		count = 5;

		for (int i = 0; i < count; i++) {
			float self = pitchCentreEngineOff[i];
			float left = (i == 0) ? 0f : pitchCentreEngineOff[i-1];
			float right = (i < count-1) ? pitchCentreEngineOff[i+1] : 1f;
			float range = (point < self ? self-left : right-self);
			float blend = 1f - Mathf.Abs((point - self)/range);
			blend = Mathf.Clamp(blend, 0f, 1f);
			blend *= (1f - m_fOffOnBlend);

			// idleBlend stays 0 when hasIdle is false, so this source then carries only the
			// off-layer idle.
			if (i==0) blend = blend + idleBlend;

				audioSourceEngineOff[i].volume = blend * engineVolume;
				audioSourceEngineOff[i].pitch = point/self;

		}
		
		audioSourceMisc[0].volume = (damage/100f) * engineVolume;
		audioSourceMisc[0].pitch = point / 0.1f;
	}
	
	public void Play() {
		foreach(AudioSource source in AllAudioSources) {
			source.Play();
		}

		if (hasIdle) {
			// The on-layer idle is stopped because its weight plays through the off-layer idle
			// source.
			audioSourceEngineOn[0].Stop();
		}
	}

	public void Pause() {
		foreach(AudioSource source in AllAudioSources) {
			source.Pause();
		}
	}

	public void Stop() {
		foreach(AudioSource source in AllAudioSources) {
			source.Stop();
		}
	}

	private AudioSource CreateAudioSource(string soundName) {
		
		GameObject go = new GameObject(soundName, typeof(AudioSource));
		go.transform.parent = gameObject.transform;

		AudioSource source = go.GetComponent<AudioSource>();
		// A name that is not found leaves the clip null, as Resources.Load returns null then.
		source.clip = Resources.Load(soundFolder + "/" + soundName, typeof(AudioClip)) as AudioClip;
		source.loop = true;
		source.volume = 0;

		return source;
	}

}
