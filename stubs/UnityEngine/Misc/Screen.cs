// Stand-in for UnityEngine.Screen, Resolution and SleepTimeout (the headless host's fixed 1920x1080 screen).
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        const int Width = 1920;
        const int Height = 1080;

        static Screen()
        {
            EngineLoop.Resetting += () => sleepTimeout = SleepTimeout.SystemSetting;
        }

        public static int width { get { return Width; } }
        public static int height { get { return Height; } }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = Width, height = Height }; }
        }

        // Kept for the game to read back; the host never sleeps.
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }
}
