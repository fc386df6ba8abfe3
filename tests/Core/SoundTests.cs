/*
 * Drives SoundManager and EngineSoundSystem and reads back the AudioSources they own: one-shot
 * effects on the manager's own source, music on its Music child, and eleven engine sources whose
 * volume and pitch follow RPM, OnOffBlend and Damage.
 */
using System.Linq;
using GarviRio;
using UnityEngine;
using Xunit;

namespace Game.Tests.Core
{
	public class SoundTests
	{
		static SoundManager MakeManager()
		{
			TestHost.Reset();
			return new GameObject("Sound", typeof(SoundManager)).GetComponent<SoundManager>();
		}

		[Fact]
		public void SoundsPlayOnlyWhenEnabledAndNotAgainWithinTheRepeatFilterTime()
		{
			var sm = MakeManager();
			var fx = sm.GetComponent<AudioSource>();
			sm.PlaySound("cashTill");
			// Sound is off by default, so nothing plays.
			Assert.Empty(fx.PlayedOneShots);
			sm.SoundEnabled = true;
			sm.PlaySound("cashTill");
			// Two calls in one frame play only once.
			sm.PlaySound("cashTill");
			Assert.Equal("cashTill", fx.PlayedOneShots.Single().name);
			Host.Step(0.15f);
			sm.PlaySound("cashTill");
			// 0.15 s later the repeat filter still blocks it; at 0.25 s it plays again.
			Assert.Single(fx.PlayedOneShots);
			Host.Step(0.1f);
			sm.PlaySound("cashTill");
			sm.PlaySound("missing");
			Assert.Equal(2, fx.PlayedOneShots.Count);
			Assert.Contains("Audio clip not found missing", Host.Log);
		}

		[Fact]
		public void MusicPlaysPausesResumesAndChangesSpeedHonouringMusicEnabled()
		{
			var sm = MakeManager();
			var music = sm.transform.FindChild("Music").GetComponent<AudioSource>();
			sm.SetMusicSpeed(2f);
			sm.ResumeMusic();
			// With no clip loaded, neither call starts playback.
			Assert.False(music.isPlaying);
			sm.PlayMusic("menumusic");
			Assert.Equal("menumusic", music.clip.name);
			Assert.True(music.loop && music.isPlaying);
			Assert.Equal(0.5f, music.volume);
			sm.SetMusicSpeed(1.5f);
			Assert.Equal(1.5f, music.pitch);
			sm.PauseMusic();
			Assert.False(music.isPlaying);
			sm.ResumeMusic();
			Assert.True(music.isPlaying);
			sm.ForceMusicEnabled = false;
			// Forcing music off stops it, and ResumeMusic then plays at volume 0.
			Assert.False(music.isPlaying);
			sm.ResumeMusic();
			Assert.True(music.isPlaying);
			Assert.Equal(0f, music.volume);
			sm.MusicEnabled = true;
			sm.PlayMusic("menumusic");
			Assert.Equal(0.5f, music.volume);
			// PlayMusic resets the pitch to 1 after the earlier 1.5 speed, and the volume returns
			// to 0.5 once MusicEnabled is true.
			Assert.Equal(1f, music.pitch);
			sm.StopMusic();
			Assert.False(music.isPlaying);
		}

		[Fact]
		public void EngineSoundsCrossfadeByRpmAndSplitBetweenOnAndOffByBlend()
		{
			TestHost.Reset();
			var es = new GameObject("Engine", typeof(EngineSoundSystem)).GetComponent<EngineSoundSystem>();
			// children: five "on" sources, five "off" sources, then the damage source
			var src = es.GetComponentsInChildren<AudioSource>();
			Assert.Equal(11, src.Length);
			float point = 0.5f * 0.216f + 0.216f * 0.05f;
			es.RPM = 4000;
			es.OnOffBlend = 1;
			Host.Step(0.02f);
			Assert.Equal(0.5f, src[1].volume + src[2].volume, 3);
			// With blend 1 the two sources around point share 0.5; source 1 is 0.0108 into a 0.035
			// crossfade, so it gets 0.5 × (1 − 0.309) ≈ 0.346 at pitch 0.1188 / 0.108 = 1.1.
			Assert.Equal(0.5f * (1 - (point - 0.108f) / 0.035f), src[1].volume, 3);
			Assert.Equal(point / 0.108f, src[1].pitch, 3);
			Assert.Equal(0f, src[3].volume + src[5].volume + src[6].volume + src[7].volume);
			es.OnOffBlend = 0.25f;
			es.Damage = 50;
			Host.Step(0.02f);
			// Blend 0.25 gives the on pair 0.5 × 0.25 and the off pair 0.5 × 0.75; Damage 50 gives
			// the damage source 0.25.
			Assert.Equal(0.125f, src[1].volume + src[2].volume, 3);
			Assert.Equal(0.375f, src[6].volume + src[7].volume, 3);
			Assert.Equal(0.25f, src[10].volume, 3);
			Assert.Equal(point / 0.1f, src[10].pitch, 3);
			// below idle the RPM is held at idleSpeed and the idle sample plays on the "off" source
			es.RPM = -100;
			es.OnOffBlend = 5;
			Host.Step(0.02f);
			Assert.Equal(0.324f, src[5].volume, 3);
			Assert.Equal(0f, src[0].volume);
			es.Play();
			Assert.False(src[0].isPlaying);
			// Play starts every source except the first on source.
			Assert.True(src.Skip(1).All(s => s.isPlaying));
		}
	}
}
