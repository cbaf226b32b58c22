// Stand-in for the engine's Time (UnityEngine): simulated clocks advanced by the headless frame loop.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            if (dt < 0f) dt = 0f;
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            unscaledTime += dt;
            // realtimeSinceStartup grows only by the simulated step, not by wall-clock time as in
            // Unity.
            realtimeSinceStartup += dt;
            time += deltaTime;
        }
    }
}
