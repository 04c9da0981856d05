// Stand-in for the Unity engine (UnityEngine core): seedable static Random (xorshift128).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static uint s0, s1, s2, s3;

        static Random()
        {
            Seed(Environment.TickCount);
        }

        public static void InitState(int seed) => Seed(seed);

        internal static void Seed(int seed)
        {
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
            if ((s0 | s1 | s2 | s3) == 0u)
            {
                s3 = 1u;
            }
        }

        private static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        public static float value => (Next() & 0x7FFFFFu) / 8388607f;

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                return (int)(minInclusive + (long)(Next() % (uint)((long)maxExclusive - minInclusive)));
            }
            if (minInclusive > maxExclusive)
            {
                return (int)(minInclusive - (long)(Next() % (uint)((long)minInclusive - maxExclusive)));
            }
            return minInclusive;
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = Range(0f, 2f * MathF.PI);
                float r = MathF.Sqrt(MathF.Max(0f, 1f - z * z));
                return new Vector3(r * MathF.Cos(angle), r * MathF.Sin(angle), z);
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * MathF.Cbrt(value);

        public static Quaternion rotation
        {
            get
            {
                float u1 = value, u2 = value * 2f * MathF.PI, u3 = value * 2f * MathF.PI;
                float a = MathF.Sqrt(1f - u1), b = MathF.Sqrt(u1);
                return new Quaternion(a * MathF.Sin(u2), a * MathF.Cos(u2), b * MathF.Sin(u3), b * MathF.Cos(u3));
            }
        }
    }
}
