// Stands in for Unity's engine: Time with a fixed frame step of 1/60 s.
namespace UnityEngine
{
    public static class Time
    {
        public const float Step = 1f / 60f;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        /// <summary>
        /// Each frame counts as exactly 1/60 s, unlike Unity, which measures the real frame time.
        /// </summary>
        public static float deltaTime => Step * timeScale;
        public static float unscaledDeltaTime => Step;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeSinceLevelLoad => time;
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; private set; }

        internal static void Reset()
        {
            timeScale = 1f;
            time = 0f;
            unscaledTime = 0f;
            frameCount = 0;
        }

        internal static void Advance()
        {
            frameCount++;
            time += deltaTime;
            unscaledTime += Step;
        }
    }
}
