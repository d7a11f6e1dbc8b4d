// Stand-in for Unity's Random (UnityEngine.Random): Range over a seedable System.Random (seed 0 after each reset).
using StandIn;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random(0);

        static Random()
        {
            Engine.Resetting += () => Seed(0);
        }

        /// <summary>An int from minInclusive up to, but not including, maxExclusive (min when they are equal).</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            if (minInclusive < maxExclusive)
            {
                return generator.Next(minInclusive, maxExclusive);
            }
            return generator.Next(maxExclusive + 1, minInclusive + 1);
        }

        /// <summary>A float from minInclusive to maxInclusive.</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * (float)generator.NextDouble();
        }

        internal static void Seed(int seed)
        {
            generator = new System.Random(seed);
        }
    }
}
