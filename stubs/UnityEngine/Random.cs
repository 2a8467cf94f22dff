// Stand-in for UnityEngine.Random: the engine's random numbers, from one generator that InitState seeds.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_random = new System.Random();

        public static void InitState(int seed) => s_random = new System.Random(seed);

        /// <summary>An int from minInclusive up to maxExclusive - 1 (minInclusive when the range is empty).</summary>
        public static int Range(int minInclusive, int maxExclusive)
            => maxExclusive <= minInclusive ? minInclusive : s_random.Next(minInclusive, maxExclusive);
    }
}
