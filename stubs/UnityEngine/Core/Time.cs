// Part of the stand-in of the Unity engine: Time, advanced by EngineHost.FrameTime each frame (repeatable runs).
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_Time;
        internal static float s_UnscaledTime;
        internal static int s_FrameCount;
        static float s_TimeScale = 1f;

        internal static void Reset()
        {
            s_Time = 0f;
            s_UnscaledTime = 0f;
            s_FrameCount = 0;
            s_TimeScale = 1f;
        }

        internal static void Advance()
        {
            s_Time += EngineHost.FrameTime * s_TimeScale;
            s_UnscaledTime += EngineHost.FrameTime;
            s_FrameCount++;
        }

        public static float time { get { return s_Time; } }
        public static float unscaledTime { get { return s_UnscaledTime; } }
        /// <summary>
        /// This stub sums the fixed frame steps, the same as unscaledTime, where Unity gives
        /// wall-clock time that also runs within and between frames.
        /// </summary>
        public static float realtimeSinceStartup { get { return s_UnscaledTime; } }
        public static float deltaTime { get { return EngineHost.FrameTime * s_TimeScale; } }
        public static float unscaledDeltaTime { get { return EngineHost.FrameTime; } }
        public static int frameCount { get { return s_FrameCount; } }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }
    }
}
