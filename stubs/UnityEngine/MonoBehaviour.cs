// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
using System.Collections;

namespace UnityEngine
{
    /// <summary>Base of the scripts: gets the engine's messages, runs Invoke timers and coroutines.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enableSent;

        /// <summary>Calls the method by name (any access level) after time seconds of scaled time.</summary>
        public void Invoke(string methodName, float time) { Scheduler.AddInvoke(this, methodName, time); }

        /// <summary>Runs the coroutine up to its first yield now; it goes on in later frames.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Scheduler.Start(this, routine);
        }

        public static void print(object message) { Debug.Log(message); }
    }
}
