// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    /// <summary>Clears the static state of the math, physics, render, audio and network parts of the stand-in.</summary>
    internal static class StandInState
    {
        /// <summary>Called by EngineHost.Reset.</summary>
        internal static void ResetRest()
        {
            Physics.ResetState();
            RenderSettings.ResetState();
            AudioListener.ResetState();
            Network.ResetState();
            Gizmos.color = Color.white;
        }
    }
}
