// Stand-in for Unity's Screen, QualitySettings and Application: settable platform state.
using System;
using System.IO;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        static Resolution Res(int w, int h, int hz) => new Resolution { width = w, height = h, refreshRate = hz };

        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get; set; } = 96f;
        public static bool fullScreen { get; set; } = true;
        public static Resolution currentResolution { get; set; } = Res(1920, 1080, 60);

        // Ascending, as a monitor reports them; some sizes come at two refresh rates.
        public static Resolution[] resolutions { get; set; } =
        {
            Res(800, 600, 60), Res(1024, 768, 60), Res(1280, 720, 50), Res(1280, 720, 60), Res(1280, 1024, 60),
            Res(1366, 768, 60), Res(1600, 900, 60), Res(1920, 1080, 50), Res(1920, 1080, 60),
        };

        /// <summary>
        /// Width and height change at once here; Unity applies a resolution change only after the
        /// current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
            currentResolution = Res(width, height, currentResolution.refreshRate);
        }
    }

    public static class QualitySettings
    {
        static int level = 5;

        public static string[] names { get; set; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };

        public static int GetQualityLevel() => level;

        public static void SetQualityLevel(int index) => level = Math.Clamp(index, 0, names.Length - 1);
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32,
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
        Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
        ChineseTraditional, Unknown,
    }

    public static class Application
    {
        public static bool isMobilePlatform { get; set; }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");

        public static void Quit()
        {
            Console.WriteLine("Application.Quit()");
            EngineHost.QuitRequested = true;
        }

        public static void OpenURL(string url) => Console.WriteLine("Application.OpenURL(" + url + ")");
    }
}
