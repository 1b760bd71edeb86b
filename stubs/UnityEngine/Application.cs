// Stand-in for UnityEngine.Application (engine stand-in): a desktop player whose data folders come from settings.
// UNITY_PERSISTENT_DATA_PATH (default ./persistent) and UNITY_TEMPORARY_CACHE_PATH (default ./cache) are read on
// each use and created when first used.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static int targetFrameRate = -1;

        public static string persistentDataPath
        {
            get { return Folder("UNITY_PERSISTENT_DATA_PATH", "persistent"); }
        }

        public static string temporaryCachePath
        {
            get { return Folder("UNITY_TEMPORARY_CACHE_PATH", "cache"); }
        }

        static string Folder(string setting, string fallback)
        {
            string path = Environment.GetEnvironmentVariable(setting);
            path = Path.GetFullPath(string.IsNullOrEmpty(path) ? fallback : path);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Always LinuxPlayer here, whatever machine runs the game, unlike Unity, which reports the
        /// platform it actually runs on.
        /// </summary>
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        /// <summary>
        /// Always English here, unlike Unity, which reports the operating system's language.
        /// </summary>
        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        /// <summary>
        /// Only logs the address here, unlike Unity, which opens it.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL " + url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            PlayerPrefs.Save();
            PlayerLoop.QuitRequested = true;
        }

        public static bool CanStreamedLevelBeLoaded(string levelName)
        {
            return SceneManagement.SceneManager.HasContent(levelName);
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
        Hungarian = 18
    }
}
