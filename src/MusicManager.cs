/*
 * Cross-fades music between two child sound sources: each FadeTo swaps which source is active,
 * loads the clip for the requested song and the current settings, and tweens fade from 0 to 1 so
 * the new source rises while the old one falls, then switches the old one off. Configuration
 * changes switch both sources off when music and sound are both disabled and replay the current
 * song when either setting changes. Time warp scales volume and pitch on both sources.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
	public enum Song
	{
		None,
		MainMenu,
		TargetRange,
		BirdsOnly
	}

	public AudioClip mainMenuSongBirds;
	public AudioClip mainMenuSongNoBirds;
	public AudioClip targetRangeSongBirds;
	public AudioClip targetRangeSongNoBirds;
	public AudioClip birdSoundsOnly;
	
	public float kFadeTime = 1.5f;
	
	private float _fade;
	private SoundSource[] sources = new SoundSource[2];
	private int activeSourceIndex = 0;
	private float maxVolume;
	private Song activeSong;
	private bool oldPlayMusic = true;
	private bool oldPlaySound = true;
	private bool playMusic;
	private bool playSound;

	public float fade
	{
		get { return _fade; }
		set
		{
			_fade = value;
			// The two volumes always sum to 1, e.g. fade 0.3 gives 0.3 on the new source and 0.7
			// on the old.
			GetActiveSource().volume = fade;
			GetInactiveSource().volume = 1 - fade;
		}
	}

	void Awake()
	{
		sources[0] = transform.Find("Source 1").GetComponent<SoundSource>();
		sources[1] = transform.Find("Source 2").GetComponent<SoundSource>();
		foreach (SoundSource source in sources)
		{
			source.gameObject.SetActive(false);
			source.isMusic = true;
		}
		maxVolume = sources[0].volume;

		Singletons.timeManager.OnTimeWarpChangedEvent += OnTimeWarpChanged;
		
		ConfigurationManager.Instance.OnConfigurationChanged += OnConfigurationChanged;
		OnConfigurationChanged();
	}

	public void FadeTo(Song song)
	{
		if (song == activeSong)
		{
			return;
		}

		if (!playMusic && !playSound)
		{
			// nothing active, but still make sure we set the song correctly
			activeSong = song;
			return;
		}
		
		// With two sources the index alternates 0, 1, 0.
		activeSourceIndex = (activeSourceIndex + 1) % sources.Length;
		GetActiveSource().gameObject.SetActive(true);
		GetInactiveSource().gameObject.SetActive(true);
		SetSong(GetActiveSource(), song);
		GetActiveSource().Play();
		
		fade = 0;
		Go.killAllTweensWithTarget(this);
		Go.to(this, kFadeTime, 
			new GoTweenConfig()
				.floatProp("fade", 1)
				.onComplete(
					delegate(AbstractGoTween t)
					{
						OnFadeComplete();
					}
				)
		);
		activeSong = song;
	}

	SoundSource GetActiveSource()
	{
		return sources[activeSourceIndex];
	}

	SoundSource GetInactiveSource()
	{
		return sources[(activeSourceIndex + 1) % sources.Length];
	}

	void OnConfigurationChanged()
	{
		playMusic = ConfigurationManager.Instance.music;
		playSound = ConfigurationManager.Instance.sound;
		
		foreach (SoundSource source in sources)
		{
			source.gameObject.SetActive(playMusic || playSound);
		}
		
		if (oldPlayMusic != playMusic || oldPlaySound != playSound)
		{
			if (GetActiveSource().gameObject.activeInHierarchy && GetActiveSource().enabled)
			{
				Song songCopy = activeSong;
				// Clearing activeSong keeps FadeTo from returning early, so the same song is
				// reloaded with the clip that matches the new settings.
				activeSong = Song.None;
				FadeTo(songCopy);
			}
		}
		oldPlayMusic = playMusic;
		oldPlaySound = playSound;
	}

	void OnFadeComplete()
	{
		GetInactiveSource().gameObject.SetActive(false);
	}
	
	void OnTimeWarpChanged(float timeWarp)
	{
		// Warp 0 gives volume 0.3 and pitch 0.9, warp 1 gives maxVolume and pitch 1; warp 0.5 with
		// maxVolume 1 gives 0.65 and 0.95.
		GetActiveSource().volume = 0.3f + timeWarp * (maxVolume - 0.3f);
		GetInactiveSource().volume = 0.3f + timeWarp * (maxVolume - 0.3f);
		GetActiveSource().gameObject.audio.pitch = 0.9f + timeWarp * (1 - 0.9f);
		GetInactiveSource().gameObject.audio.pitch = 0.9f + timeWarp * (1 - 0.9f);
	}

	void SetSong(SoundSource source, Song song)
	{
		bool music = ConfigurationManager.Instance.music;
		bool sound = ConfigurationManager.Instance.sound;

		AudioClip clip = null;
		// With music off every song plays the bird-only clip; with music on the sound setting
		// picks the variant with birds, and songs without a case get no clip.
		if (music)
		{
			switch (song)
			{
			case Song.MainMenu:
				clip = sound ? mainMenuSongBirds : mainMenuSongNoBirds;
				break;
				
			case Song.TargetRange:
				clip = sound ? targetRangeSongBirds : targetRangeSongNoBirds;
				break;
			}
		}
		else
		{
			clip = birdSoundsOnly;
		}
		
		source.gameObject.audio.clip = clip;
	}
}
