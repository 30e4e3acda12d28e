// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Loop = 2, ClampForever = 8 }

    public class AnimationClip : Object
    {
        public float length = 1f;
    }

    /// <summary>Playback state of one clip; time only moves when a script sets it.</summary>
    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public bool enabled;
        public float weight;
        public float time;
        public WrapMode wrapMode;
        public float length => clip != null ? clip.length : 0f;
        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }
    }

    /// <summary>Animation as plain state. Clips are given by name in the layout (clips=["Take 001"],
    /// clipLength=1); a state is looked up by clip name (null for an unknown one).</summary>
    public class Animation : Behaviour, IEnumerable
    {
        public string[] clips = new string[0];
        public float clipLength = 1f;
        public AnimationClip clip;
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
        /// <summary>Would pose the model at the enabled states' times; there is no model.</summary>
        public void Sample() { }
        public IEnumerator GetEnumerator() => new List<AnimationState>(States.Values).GetEnumerator();
    }
}
