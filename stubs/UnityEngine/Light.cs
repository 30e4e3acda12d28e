// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    public class Light : Behaviour
    {
    }

    /// <summary>Wind settings as plain state.</summary>
    public class WindZone : Component
    {
    }
}
