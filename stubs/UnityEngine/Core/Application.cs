// Stand-in for UnityEngine.Application and SystemLanguage (Unity engine): a standalone player that is playing, in
// English; data goes to run/persistent under the current directory; OpenURL and Quit are logged.
using System;
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Belarusian = 3,
        Chinese = 6,
        English = 10,
        Japanese = 22,
        Korean = 23,
        Russian = 30,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
    }

    public static class Application
    {
        private static bool _quitLogged;

        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static string version { get; internal set; } = "1.0";
        public static int targetFrameRate { get; set; } = -1;

        public static SystemLanguage systemLanguage => SystemLanguage.English;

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

        /// <summary>
        /// The process keeps running here. Unity ends the player and raises quitting once, while
        /// this stub prints only on the first call and raises quitting on every call.
        /// </summary>
        public static void Quit()
        {
            if (!_quitLogged) Console.Out.WriteLine("[Application] Quit");
            _quitLogged = true;
            quitting?.Invoke();
        }

        internal static void Reset()
        {
            _quitLogged = false;
        }
    }
}
