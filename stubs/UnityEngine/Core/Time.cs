// Stand-in for UnityEngine.Time (Unity engine): a fixed step of game time a frame (1/30 s), scaled by
// timeScale; realtimeSinceStartup counts the same frames unscaled, so the same input gives the same run.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameStep = 1f / 30f;
        internal static float s_time;
        internal static float s_deltaTime;
        internal static float s_realtime;
        internal static int s_frameCount;

        public static float timeScale = 1f;

        public static float time
        {
            get { return s_time; }
        }

        public static float deltaTime
        {
            get { return s_deltaTime; }
        }

        public static float realtimeSinceStartup
        {
            get { return s_realtime; }
        }

        public static int frameCount
        {
            get { return s_frameCount; }
        }
    }
}
