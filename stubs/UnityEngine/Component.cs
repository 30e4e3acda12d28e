// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
using System;

namespace UnityEngine
{
    /// <summary>Something attached to a GameObject. Name and tag are the GameObject's.</summary>
    public class Component : Object
    {
        internal GameObject owner;

        /// <summary>
        /// A destroyed component keeps its owner, so gameObject and transform still return it here,
        /// whereas the engine throws a MissingReferenceException.
        /// </summary>
        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }

        internal override string GetName() { return owner != null ? owner.name : base.GetName(); }
        internal override void SetName(string value) { if (owner != null) owner.name = value; else base.SetName(value); }
        public bool CompareTag(string tag) { return owner.CompareTag(tag); }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }

        public Rigidbody rigidbody { get { return owner.rigidbody; } }
        public Camera camera { get { return owner.camera; } }
        public Renderer renderer { get { return owner.renderer; } }
        public AudioSource audio { get { return owner.audio; } }
        public Animation animation { get { return owner.animation; } }
        public GUIText guiText { get { return owner.guiText; } }
    }
}
