// Stand-in for UnityEngine.Random: System.Random with Unity's range rules.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_random = new System.Random();

        /// <summary>
        /// Restarts the sequence; the same seed gives the same numbers.
        /// </summary>
        public static int seed
        {
            set { s_random = new System.Random(value); }
        }

        /// <summary>
        /// In [0, 1], both ends included.
        /// </summary>
        public static float value
        {
            get { return (float)(s_random.Next() / (double)(int.MaxValue - 1)); }
        }

        /// <summary>
        /// max is excluded; min when max is not above min.
        /// </summary>
        public static int Range(int min, int max)
        {
            return max > min ? s_random.Next(min, max) : min;
        }

        /// <summary>
        /// Both ends included.
        /// </summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }
    }
}
