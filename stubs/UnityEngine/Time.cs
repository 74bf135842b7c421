// Stand-in for the Unity engine's Time (not the engine): game time advanced by the Engine driver's fixed step each frame.
namespace UnityEngine
{
    public static class Time
    {
        // Kept in double so many small steps add up exactly enough.
        internal static double timeExact;
        internal static double unscaledTimeExact;
        internal static float m_DeltaTime;
        internal static float m_UnscaledDeltaTime;
        internal static int m_FrameCount;
        private static float m_TimeScale = 1f;

        public static float time => (float)timeExact;
        public static float deltaTime => m_DeltaTime;
        public static float unscaledTime => (float)unscaledTimeExact;
        public static float unscaledDeltaTime => m_UnscaledDeltaTime;
        public static float realtimeSinceStartup => (float)unscaledTimeExact;
        public static float fixedDeltaTime => Engine.TimeStep;
        public static int frameCount => m_FrameCount;

        public static float timeScale
        {
            get => m_TimeScale;
            set => m_TimeScale = value < 0f ? 0f : value;
        }

        internal static void Advance(float step)
        {
            m_FrameCount++;
            m_UnscaledDeltaTime = step;
            m_DeltaTime = step * m_TimeScale;
            unscaledTimeExact += step;
            timeExact += m_DeltaTime;
        }

        internal static void Reset()
        {
            timeExact = 0;
            unscaledTimeExact = 0;
            m_DeltaTime = 0f;
            m_UnscaledDeltaTime = 0f;
            m_FrameCount = 0;
            m_TimeScale = 1f;
        }
    }
}
