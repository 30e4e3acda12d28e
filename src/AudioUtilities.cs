/*
 * Plays a clip once at a world position through a new temporary object that carries its own
 * AudioSource with logarithmic rolloff.
 */
using UnityEngine;

public class AudioUtilities {

	public static AudioSource PlayAudioClip (AudioClip clip, Vector3 position, float volume) {
		GameObject go = new GameObject ("One shot audio");
		go.transform.position = position;
		AudioSource source = go.AddComponent<AudioSource>();
		source.rolloffMode = AudioRolloffMode.Logarithmic;
		source.clip = clip;
		source.volume = volume;
		source.Play ();
		// Removal waits clip.length seconds, so the returned source exists only until playback
		// ends.
		GameObject.Destroy (go, clip.length);
		return source;
	}
}
