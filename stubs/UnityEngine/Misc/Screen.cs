// Stand-in for UnityEngine.Screen, SleepTimeout, SystemInfo and DeviceType (Unity engine): a fixed
// 1024x768 desktop screen.
namespace UnityEngine
{
    public enum DeviceType
    {
        Unknown,
        Handheld,
        Console,
        Desktop,
    }

    public static class Screen
    {
        public static int width
        {
            get { return 1024; }
        }

        public static int height
        {
            get { return 768; }
        }

        /// <summary>
        /// Starts at 0, not Unity's SystemSetting default, and affects nothing.
        /// </summary>
        public static int sleepTimeout { get; set; }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public sealed class SystemInfo
    {
        public static DeviceType deviceType
        {
            get { return DeviceType.Desktop; }
        }
    }
}
