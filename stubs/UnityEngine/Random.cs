// Stand-in for the Unity engine's Random (not the engine): a seeded System.Random, so runs repeat.
namespace UnityEngine
{
    public static class Random
    {
        public const int DefaultSeed = 12345;

        private static System.Random rng = new System.Random(DefaultSeed);

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        // int: max excluded (min when max <= min); float: both ends included.
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);

        public static float Range(float min, float max) => min + (float)(rng.Next(0, int.MaxValue) / (double)(int.MaxValue - 1)) * (max - min);
    }
}
