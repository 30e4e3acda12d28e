// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    /// <summary>A component that can be switched on and off; scripts get OnEnable/OnDisable for it.</summary>
    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb && owner != null && owner.live && owner.activeInHierarchy && mb.awoken)
                {
                    if (value) Engine.SendEnable(mb); else Engine.SendDisable(mb);
                }
                if (value && this is AudioSource s && owner != null && owner.live && owner.activeInHierarchy) s.EngineEnabled();
            }
        }
    }
}
