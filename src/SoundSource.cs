using UnityEngine;

/// <summary>
/// Wraps the AudioSource on its object. Sound effects play only while the sound setting is on, and
/// one still playing stops when the setting is switched off. A source marked isMusic is left to
/// MusicManager, which picks its clip from the music and sound settings. Disabling this component
/// silences its source, which ScenerySound does for sounds far from the camera.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundSource : MonoBehaviour
{
	/// <summary>
	/// Set by MusicManager on its two sources. Music ignores the sound setting.
	/// </summary>
	public bool isMusic;

	private AudioSource _audioSource;

	private AudioSource audioSource
	{
		get
		{
			if (_audioSource == null)
			{
				_audioSource = GetComponent<AudioSource>();
				if (_audioSource == null)
				{
					_audioSource = gameObject.AddComponent<AudioSource>();
				}
			}
			return _audioSource;
		}
	}

	/// <summary>
	/// The volume of the wrapped source. MusicManager reads it before this object's Awake, so the
	/// source is fetched on first use.
	/// </summary>
	public float volume
	{
		get { return audioSource.volume; }
		set { audioSource.volume = value; }
	}

	public float maxDistance
	{
		get { return audioSource.maxDistance; }
		set { audioSource.maxDistance = value; }
	}

	public bool isPlaying
	{
		get { return audioSource.isPlaying; }
	}

	/// <summary>
	/// Plays the clip from the start. An effect asked to play while the sound setting is off stays
	/// silent.
	/// </summary>
	public void Play()
	{
		if (!IsAudible())
		{
			return;
		}
		audioSource.Play();
	}

	public void Stop()
	{
		audioSource.Stop();
	}

	private bool IsAudible()
	{
		return isMusic || ConfigurationManager.Instance.sound;
	}

	void Awake()
	{
		ConfigurationManager.Instance.OnConfigurationChanged += OnConfigurationChanged;
	}

	void OnDestroy()
	{
		ConfigurationManager.Instance.OnConfigurationChanged -= OnConfigurationChanged;
	}

	void OnEnable()
	{
		audioSource.enabled = IsAudible();
	}

	void OnDisable()
	{
		// The source may already be gone when the object is being destroyed.
		if (_audioSource != null)
		{
			_audioSource.enabled = false;
		}
	}

	void OnConfigurationChanged()
	{
		// Music follows MusicManager. A destroyed source that missed OnDestroy ignores the event.
		if (isMusic || this == null)
		{
			return;
		}

		if (!ConfigurationManager.Instance.sound)
		{
			Stop();
		}
		if (enabled && gameObject.activeInHierarchy)
		{
			audioSource.enabled = IsAudible();
		}
	}
}
