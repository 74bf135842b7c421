// Stand-in for the Unity engine's Time (not the engine): game time advanced by the Engine driver's fixed step each frame.
namespace UnityEngine
{
    public static class Time
    {
        // Kept in double so many small steps add up exactly enough.
        internal static double timeExact;
        internal static float m_DeltaTime;
        internal static int m_FrameCount;

        public static float time => (float)timeExact;
        public static float deltaTime => m_DeltaTime;
        public static int frameCount => m_FrameCount;

        internal static void Advance(float step)
        {
            m_FrameCount++;
            m_DeltaTime = step;
            timeExact += m_DeltaTime;
        }

        internal static void Reset()
        {
            timeExact = 0;
            m_DeltaTime = 0f;
            m_FrameCount = 0;
        }
    }
}
