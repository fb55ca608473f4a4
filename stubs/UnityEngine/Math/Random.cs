// Stand-in for UnityEngine.Random (Unity engine): a seedable xorshift generator, so the same seed gives the
// same sequence. Default seed is fixed, so a run is repeatable.
namespace UnityEngine
{
    public sealed class Random
    {
        private static int s_seed;
        private static uint s_x, s_y, s_z, s_w;

        static Random()
        {
            seed = 0;
        }

        public static int seed
        {
            get { return s_seed; }
            set
            {
                s_seed = value;
                s_x = (uint)value;
                s_y = s_x * 1812433253u + 1u;
                s_z = s_y * 1812433253u + 1u;
                s_w = s_z * 1812433253u + 1u;
            }
        }

        private static uint Next()
        {
            uint t = s_x ^ (s_x << 11);
            s_x = s_y;
            s_y = s_z;
            s_z = s_w;
            s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
            return s_w;
        }

        // In [0, 1], both ends included.
        public static float value
        {
            get { return (Next() & 0x7FFFFFu) / 8388607f; }
        }

        // In [min, max], both ends included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // In [min, max), max excluded; min when max <= min.
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return (int)(min + Next() % (uint)((long)max - min));
        }
    }
}
