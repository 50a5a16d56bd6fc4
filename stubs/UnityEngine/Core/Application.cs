// Stand-in for UnityEngine.Application, SystemLanguage and RuntimePlatform (Unity engine): a standalone player that is
// playing; data goes to run/persistent under the current directory; OpenURL and Quit are logged.
using System;
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Afrikaans = 0,
        Arabic = 1,
        Basque = 2,
        Belarusian = 3,
        Bulgarian = 4,
        Catalan = 5,
        Chinese = 6,
        Czech = 7,
        Danish = 8,
        Dutch = 9,
        English = 10,
        Estonian = 11,
        Faroese = 12,
        Finnish = 13,
        French = 14,
        German = 15,
        Greek = 16,
        Hebrew = 17,
        Icelandic = 19,
        Indonesian = 20,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Latvian = 24,
        Lithuanian = 25,
        Norwegian = 26,
        Polish = 27,
        Portuguese = 28,
        Romanian = 29,
        Russian = 30,
        SerboCroatian = 31,
        Slovak = 32,
        Slovenian = 33,
        Spanish = 34,
        Swedish = 35,
        Thai = 36,
        Turkish = 37,
        Ukrainian = 38,
        Vietnamese = 39,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42,
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        LinuxPlayer = 13,
        LinuxEditor = 16,
    }

    public static class Application
    {
        private static bool _quitLogged;

        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isFocused => true;
        public static bool runInBackground { get; set; } = true;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version { get; internal set; } = "1.0";
        public static string productName { get; internal set; } = "Game";
        public static string companyName { get; internal set; } = "";
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The player's language; the host may change it through StandIn.Engine.SystemLanguage.</summary>
        public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;

        /// <summary>True once Quit was called (the host may end its run then).</summary>
        public static bool QuitRequested { get; internal set; }

        public static string persistentDataPath
        {
            get
            {
                string path = Path.Combine(Directory.GetCurrentDirectory(), "run", "persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath => Path.Combine(Directory.GetCurrentDirectory(), "run", "data");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        public static event Action quitting;

        public static void OpenURL(string url) => Console.Out.WriteLine("[Application] OpenURL " + url);

        public static void Quit()
        {
            if (!_quitLogged) Console.Out.WriteLine("[Application] Quit");
            _quitLogged = true;
            QuitRequested = true;
            quitting?.Invoke();
        }

        public static void Quit(int exitCode) => Quit();

        internal static void Reset()
        {
            _quitLogged = false;
            QuitRequested = false;
        }
    }
}
