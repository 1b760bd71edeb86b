// Stand-in for UnityEngine.Random (engine stand-in): real pseudo-random numbers, members the game calls.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random Source = new System.Random();

        // Whole number from min (included) to max (excluded); min when they are equal; (max, min] when max < min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            lock (Source)
            {
                if (minInclusive < maxExclusive)
                {
                    return (int)(minInclusive + Source.NextInt64((long)maxExclusive - minInclusive));
                }
                if (minInclusive > maxExclusive)
                {
                    return (int)(minInclusive - Source.NextInt64((long)minInclusive - maxExclusive));
                }
                return minInclusive;
            }
        }

        // Float from min to max, both included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t;
            lock (Source)
            {
                t = Source.Next(0, 0x800000) / (float)0x7FFFFF;
            }
            return minInclusive + (maxInclusive - minInclusive) * t;
        }
    }
}
