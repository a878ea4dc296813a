// Stand-in for Unity (UnityEngine): not the engine; UnityEngine.Random over one System.Random reseeded by seed/InitState.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static int s_seed = Environment.TickCount;
        static System.Random s_rng = new System.Random(s_seed);

        [Obsolete("Use Random.InitState")]
        public static int seed { get { return s_seed; } set { InitState(value); } }
        public static void InitState(int seed) { s_seed = seed; s_rng = new System.Random(seed); }

        // [0, 1] inclusive, as Unity documents.
        public static float value => (float)(s_rng.Next(0, 16777217) / 16777216.0);

        // Float form: both ends inclusive.
        public static float Range(float min, float max) => min + (max - min) * value;

        // Int form: max exclusive; when min > max the result is in (max, min]; min == max gives min.
        public static int Range(int min, int max)
        {
            if (min < max) return (int)s_rng.NextInt64(min, max);
            if (min > max) return min - (int)s_rng.NextInt64(0, (long)min - max);
            return min;
        }
    }
}
