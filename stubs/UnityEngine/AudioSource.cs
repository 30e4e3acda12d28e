// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0 }

    /// <summary>Plays nothing; isPlaying is true from Play until Stop or the end of the clip
    /// (unscaled time, divided by pitch). A looping source keeps playing.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
        public float maxDistance = 500f;

        // Play state is not copied by Instantiate.
        [System.NonSerialized] bool m_Playing;
        [System.NonSerialized] float m_StartRealtime;   // realtime at which time 0 of the clip played

        float Now => Time.realtimeSinceStartup;
        float ClipSeconds => clip != null ? clip.length / System.Math.Max(0.0001f, System.Math.Abs(pitch)) : 0f;
        bool CanPlay => enabled && gameObject != null && gameObject.activeInHierarchy;

        public bool isPlaying
        {
            get
            {
                if (!m_Playing) return false;
                if (!CanPlay || clip == null) { m_Playing = false; return false; }
                if (!loop && Now - m_StartRealtime >= ClipSeconds) { m_Playing = false; return false; }
                return true;
            }
        }

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            if (!CanPlay || clip == null) return;
            m_Playing = true;
            m_StartRealtime = Now + delay;
        }

        public void Stop() { m_Playing = false; }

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

        internal static void ResetState() { volume = 1f; pause = false; }
    }
}
