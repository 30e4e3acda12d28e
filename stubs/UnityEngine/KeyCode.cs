// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    /// <summary>The keys the scripts ask for, with the engine's values.</summary>
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Escape = 27,
        A = 97,
        D = 100,
        S = 115,
        W = 119,
        LeftShift = 304,
    }
}
