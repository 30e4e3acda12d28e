// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    /// <summary>Frame time, advanced by the frame loop: scaled by timeScale, except realtimeSinceStartup.</summary>
    public static class Time
    {
        static float frameDelta;
        static double fixedAccumulator, sumTime, sumLevelTime, sumRealTime;   // summed in double so long runs stay exact
        static bool inFixedStep;
        static float scale = 1f;

        /// <summary>The scaled frame time; inside FixedUpdate the fixed step.</summary>
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get { return scale; } set { scale = value < 0 ? 0 : value; } }
        public static float time { get { return (float)sumTime; } }
        public static float timeSinceLevelLoad { get { return (float)sumLevelTime; } }
        public static float realtimeSinceStartup { get { return (float)sumRealTime; } }
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float frameTime)
        {
            frameDelta = frameTime * scale;
            sumTime += (double)frameTime * scale;
            sumLevelTime += (double)frameTime * scale;
            sumRealTime += frameTime;
            fixedAccumulator += (double)frameTime * scale;
            frameCount++;
        }

        /// <summary>True (and inside the step) while the scaled time gathered covers another fixed step.</summary>
        internal static bool TakeFixedStep()
        {
            if (fixedAccumulator + 1e-5f < fixedDeltaTime) return false;
            fixedAccumulator -= fixedDeltaTime;
            inFixedStep = true;
            return true;
        }

        internal static void EndFixedStep() { inFixedStep = false; }

        internal static void LevelLoaded() { sumLevelTime = 0; }

        internal static void Reset()
        {
            frameDelta = 0f;
            fixedAccumulator = sumTime = sumLevelTime = sumRealTime = 0;
            inFixedStep = false;
            scale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
