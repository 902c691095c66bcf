// Stand-in for the Unity engine: Time (advanced by EngineHost.Frame).
namespace UnityEngine
{
    public class Time
    {
        static double scaledTotal, unscaledTotal;

        public static float deltaTime { get; internal set; }

        public static float unscaledDeltaTime { get; internal set; }

        public static float time { get { return (float)scaledTotal; } }

        // Scaled time for timers (WaitForSeconds, Invoke, Destroy(obj, t)); Due allows for float steps.
        internal static double Timer { get { return scaledTotal; } }

        internal static bool Due(double at) { return scaledTotal + 1e-5 >= at; }

        public static float unscaledTime { get { return (float)unscaledTotal; } }

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; internal set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            scaledTotal += deltaTime;
            unscaledTotal += dt;
            frameCount++;
        }
    }
}
