// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum AnimationBlendMode { Blend = 0, Additive = 1 }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public float frameRate = 30f;
        public WrapMode wrapMode;
    }

    /// <summary>Playback state of one clip; time only moves when a script sets it.</summary>
    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public bool enabled;
        public float weight;
        public float speed = 1f;
        public float time;
        public WrapMode wrapMode;
        public int layer;
        public AnimationBlendMode blendMode;
        public float length => clip != null ? clip.length : 0f;
        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }
        public float normalizedSpeed
        {
            get { return length > 0f ? speed / length : 0f; }
            set { speed = value * length; }
        }
    }

    /// <summary>Animation as plain state. Clips are given by name in the layout (clips=["Take 001"],
    /// clipLength=1); a state is looked up by clip name (null for an unknown one).</summary>
    public class Animation : Behaviour, IEnumerable
    {
        public string[] clips = new string[0];
        public float clipLength = 1f;
        public AnimationClip clip;
        public bool playAutomatically = true, animatePhysics;
        WrapMode m_WrapMode;
        [System.NonSerialized] Dictionary<string, AnimationState> m_States;   // a copy builds its own states
        [System.NonSerialized] Animation m_StatesOwner;

        public WrapMode wrapMode
        {
            get { return m_WrapMode; }
            set { m_WrapMode = value; foreach (AnimationState s in States.Values) s.wrapMode = value; }
        }

        Dictionary<string, AnimationState> States
        {
            get
            {
                if (m_States == null || !ReferenceEquals(m_StatesOwner, this))
                {
                    m_StatesOwner = this;
                    m_States = new Dictionary<string, AnimationState>();
                    if (clip != null) AddState(clip);
                    foreach (string n in clips ?? new string[0])
                        if (!m_States.ContainsKey(n)) AddState(new AnimationClip { name = n, length = clipLength });
                }
                return m_States;
            }
        }

        AnimationState AddState(AnimationClip c)
        {
            var s = new AnimationState { name = c.name, clip = c, wrapMode = m_WrapMode };
            m_States[c.name] = s;
            return s;
        }

        public AnimationState this[string name] => States.TryGetValue(name, out AnimationState s) ? s : null;

        public void AddClip(AnimationClip c, string newName)
        {
            var named = new AnimationClip { name = newName, length = c.length, frameRate = c.frameRate, wrapMode = c.wrapMode };
            AddState(named);
        }
        public void RemoveClip(string clipName) { States.Remove(clipName); }
        public int GetClipCount() => States.Count;

        public bool isPlaying { get { foreach (AnimationState s in States.Values) if (s.enabled) return true; return false; } }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

        public bool Play() => clip != null ? Play(clip.name) : (States.Count > 0 && Play(First().name));
        public bool Play(PlayMode mode) => Play();
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState s = this[animation];
            if (s == null) return false;
            foreach (AnimationState o in States.Values) if (o != s) o.enabled = false;
            s.enabled = true; s.weight = 1f; s.time = 0f;
            return true;
        }
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) { Play(animation, mode); }
        public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
        {
            AnimationState s = this[animation];
            if (s != null) { s.enabled = true; s.weight = targetWeight; }
        }
        public void Stop() { foreach (AnimationState s in States.Values) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }
        public void Rewind() { foreach (AnimationState s in States.Values) s.time = 0f; }
        public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0f; }
        /// <summary>Would pose the model at the enabled states' times; there is no model.</summary>
        public void Sample() { }

        AnimationState First() { foreach (AnimationState s in States.Values) return s; return null; }
        public IEnumerator GetEnumerator() => new List<AnimationState>(States.Values).GetEnumerator();
    }
}
