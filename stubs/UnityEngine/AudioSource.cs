// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }
    public enum AudioVelocityUpdateMode { Auto = 0, Fixed = 1, Dynamic = 2 }

    /// <summary>Plays nothing; isPlaying is true from Play until Stop or the end of the clip
    /// (unscaled time, divided by pitch). A looping source keeps playing.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop, mute, bypassEffects, ignoreListenerVolume, ignoreListenerPause;
        public bool playOnAwake = true;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
        public float minDistance = 1f, maxDistance = 500f;
        public int priority = 128;
        public float panLevel = 1f, pan, spread, dopplerLevel = 1f;
        public AudioVelocityUpdateMode velocityUpdateMode;

        // Play state is not copied by Instantiate.
        [System.NonSerialized] bool m_Playing, m_Paused;
        [System.NonSerialized] float m_StartRealtime;   // realtime at which time 0 of the clip played
        [System.NonSerialized] float m_PausedAt;

        float Now => Time.realtimeSinceStartup;
        float ClipSeconds => clip != null ? clip.length / System.Math.Max(0.0001f, System.Math.Abs(pitch)) : 0f;
        bool CanPlay => enabled && gameObject != null && gameObject.activeInHierarchy;

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused) return false;
                if (!CanPlay || clip == null) { m_Playing = false; return false; }
                if (!loop && Now - m_StartRealtime >= ClipSeconds) { m_Playing = false; return false; }
                return true;
            }
        }

        /// <summary>Position in the clip, in seconds.</summary>
        public float time
        {
            get
            {
                if (clip == null || (!m_Playing && !m_Paused)) return 0f;
                float elapsed = (m_Paused ? m_PausedAt : Now - m_StartRealtime) * System.Math.Abs(pitch);
                return loop && clip.length > 0f ? elapsed % clip.length : System.Math.Min(elapsed, clip.length);
            }
            set { m_StartRealtime = Now - value / System.Math.Max(0.0001f, System.Math.Abs(pitch)); }
        }

        public void Play() { PlayDelayed(0f); }
        public void Play(ulong delay) { PlayDelayed(delay / 44100f); }

        public void PlayDelayed(float delay)
        {
            if (!CanPlay || clip == null) return;
            m_Playing = true;
            m_Paused = false;
            m_StartRealtime = Now + delay;
        }

        public void Stop() { m_Playing = false; m_Paused = false; }

        public void Pause()
        {
            if (!isPlaying) return;
            m_Paused = true;
            m_PausedAt = Now - m_StartRealtime;
        }

        /// <summary>One-shots overlap the source's own clip and are not reported by isPlaying.</summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null) return;
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
        }

        /// <summary>The object became active or the source was enabled: plays when playOnAwake is set
        /// (called by the object model).</summary>
        internal void EngineEnabled()
        {
            if (playOnAwake && !m_Playing) Play();
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
        public AudioVelocityUpdateMode velocityUpdateMode;

        internal static void ResetState() { volume = 1f; pause = false; }
    }
}
