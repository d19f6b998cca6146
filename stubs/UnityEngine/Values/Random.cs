// Stands in for Unity's engine: UnityEngine.Random, seedable.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_random = new System.Random();

        public static void InitState(int seed)
        {
            s_random = new System.Random(seed);
        }

        /// <summary>
        /// Stays below 1; Unity's value can return 1.
        /// </summary>
        public static float value => (float)s_random.NextDouble();

        public static int Range(int min, int max) => max <= min ? min : s_random.Next(min, max);

        public static float Range(float min, float max) => min + (max - min) * value;
    }
}
