// Stand-in for UnityEngine.Random (seeded, so every run draws the same numbers).
namespace UnityEngine
{
    public static class Random
    {
        const int Seed = 20240607;

        static readonly object gate = new object();
        static System.Random generator = new System.Random(Seed);

        static Random()
        {
            // Each engine reset starts the sequence over.
            EngineLoop.Resetting += () =>
            {
                lock (gate)
                {
                    generator = new System.Random(Seed);
                }
            };
        }

        // A number in 0..1.
        public static float value
        {
            get
            {
                lock (gate)
                {
                    return (float)generator.NextDouble();
                }
            }
        }

        // A float between min and max (either order).
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        /// <summary>
        /// An int from min up to but not including max; equal bounds give min; when min is above max
        /// the result lies in (max, min].
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            lock (gate)
            {
                if (minInclusive < maxExclusive)
                {
                    return (int)(minInclusive + generator.NextInt64((long)maxExclusive - minInclusive));
                }
                if (minInclusive > maxExclusive)
                {
                    return (int)(minInclusive - generator.NextInt64((long)minInclusive - maxExclusive));
                }
                return minInclusive;
            }
        }
    }
}
