// Stand-in for Unity's Random (math), written for this project's callers.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        // Restarts the sequence, so tests can repeat a run.
        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        // Uniform in [0, 1], both ends included.
        public static float value { get { return rng.Next(0x1000001) / (float)0x1000000; } }

        // max excluded; min when the range is empty.
        public static int Range(int min, int max) { return max > min ? min + rng.Next(max - min) : min; }

        // Both ends included.
        public static float Range(float min, float max) { return min + (max - min) * value; }
    }
}
