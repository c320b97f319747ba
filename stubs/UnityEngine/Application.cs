// Stand-in for UnityEngine (Application, Screen, Resolution, QualitySettings, Cursor): plain settable state, written from the game's calls.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string sPersistentDataPath;

        /// <summary>Save folder; settable (tests point it elsewhere). Default: ~/.local/share/Torvibex, created as needed.</summary>
        public static string persistentDataPath
        {
            get => sPersistentDataPath ??= Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "Torvibex")).FullName;
            set => sPersistentDataPath = value;
        }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>Sends OnApplicationQuit and raises Engine.QuitRequested (the host stops).</summary>
        public static void Quit() => Engine.Quit();
        /// <summary>
        /// Only logs the URL, while Unity hands it to the system's default handler, such as a
        /// browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        /// <summary>
        /// A fixed list of six sizes, while Unity reports the modes the display supports.
        /// </summary>
        public static Resolution[] resolutions { get; } =
        {
            new Resolution { width = 1280, height = 720 }, new Resolution { width = 1366, height = 768 }, new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1680, height = 1050 }, new Resolution { width = 1920, height = 1080 }, new Resolution { width = 2560, height = 1440 },
        };
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
