// Stand-in for UnityEngine.Time: the clock follows EngineLoop's frames only (realtimeSinceStartup too), so runs repeat exactly.
namespace UnityEngine
{
    public static class Time
    {
        static double time_;
        static double realtime_;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; private set; }
        public static double timeAsDouble { get { return time_; } }
        public static float realtimeSinceStartup { get { return (float)realtime_; } }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            // Unlike Unity, the step is never capped by maximumDeltaTime. A 1-second step at
            // timeScale 1 gives a deltaTime of 1, not about 0.333.
            deltaTime = step * timeScale;
            time_ += deltaTime;
            realtime_ += step;
        }

        internal static void Reset()
        {
            time_ = 0;
            realtime_ = 0;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            maximumDeltaTime = 0.3333333f;
        }
    }
}
