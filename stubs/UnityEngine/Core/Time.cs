// Stand-in for UnityEngine.Time: a fixed 1/60 s frame clock driven by EngineLoop, no wall clock.
namespace UnityEngine
{
    public static class Time
    {
        static float scaledDelta, unscaledDelta;
        static bool inFixedStep;
        static float scale = 1f;

        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Unlike Unity, where this follows the real clock, this stub advances it only by the dt
        /// passed to Advance, in step with unscaledTime.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedTime { get; private set; }
        static float fixedDelta = 0.02f;

        /// <summary>Like Unity, never below 0.0001 s (a 0 set while paused would otherwise never end a frame).</summary>
        public static float fixedDeltaTime
        {
            get { return fixedDelta; }
            set { fixedDelta = value < 0.0001f ? 0.0001f : value; }
        }
        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : scaledDelta; } }

        public static float unscaledDeltaTime { get { return unscaledDelta; } }

        internal static void Advance(float dt)
        {
            unscaledDelta = dt;
            scaledDelta = dt * scale;
            time += scaledDelta;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
        }

        internal static bool NextFixedStep()
        {
            if (fixedTime + fixedDeltaTime > time + 1e-5f) return false;
            fixedTime += fixedDeltaTime;
            inFixedStep = true;
            return true;
        }

        internal static void EndFixedStep() { inFixedStep = false; }

        internal static void Reset()
        {
            time = unscaledTime = realtimeSinceStartup = fixedTime = 0f;
            scaledDelta = unscaledDelta = 0f;
            scale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
            inFixedStep = false;
        }
    }
}
