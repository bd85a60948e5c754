// Stand-in for UnityEngine.Application and SystemLanguage (the headless host's application services).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Afrikaans,
        Arabic,
        Basque,
        Belarusian,
        Bulgarian,
        Catalan,
        /// <summary>
        /// Unity's SystemLanguage has a Chinese member between Catalan and Czech, and this enum has
        /// none. So from Czech on, each value here is one lower than Unity's.
        /// </summary>
        Czech,
        Danish,
        Dutch,
        English,
        Estonian,
        Faroese,
        Finnish,
        French,
        German,
        Greek,
        Hebrew,
        Hungarian,
        Icelandic,
        Indonesian,
        Italian,
        Japanese,
        Korean,
        Latvian,
        Lithuanian,
        Norwegian,
        Polish,
        Portuguese,
        Romanian,
        Russian,
        SerboCroatian,
        Slovak,
        Slovenian,
        Spanish,
        Swedish,
        Thai,
        Turkish,
        Ukrainian,
        Vietnamese,
        ChineseSimplified,
        ChineseTraditional,
        Unknown
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static SystemLanguage? chosenLanguage;

        // Set by Quit; the start reads it to end its loop.
        public static bool isQuitRequested;

        // Every URL passed to OpenURL, in order (nothing is opened).
        public static readonly List<string> openedURLs = new List<string>();

        static Application()
        {
            EngineLoop.Resetting += () =>
            {
                isQuitRequested = false;
                openedURLs.Clear();
                chosenLanguage = null;
                targetFrameRate = -1;
            };
        }

        public static event LogCallback logMessageReceived;

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Always "1.0", whatever the build; Unity returns the version set in the Player Settings.
        /// </summary>
        public static string version { get { return "1.0"; } }

        /// <summary>
        /// The folder named by the environment variable GAME_DATA_PATH, or ~/.local/share/game-data
        /// when it is unset; created when first asked for.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    path = Path.Combine(home, ".local", "share", "game-data");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // The device language: from the current UI culture unless a test or the start set one.
        public static SystemLanguage systemLanguage
        {
            get { return chosenLanguage ?? LanguageOf(CultureInfo.CurrentUICulture); }
            // This setter is extra: in Unity, systemLanguage is read-only and always reports the
            // device language.
            set { chosenLanguage = value; }
        }

        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
        }

        public static void Quit()
        {
            isQuitRequested = true;
        }

        internal static bool HasLogListeners { get { return logMessageReceived != null; } }

        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
            {
                handler(condition, stackTrace, type);
            }
        }

        static SystemLanguage LanguageOf(CultureInfo culture)
        {
            switch (culture.TwoLetterISOLanguageName)
            {
                case "af": return SystemLanguage.Afrikaans;
                case "ar": return SystemLanguage.Arabic;
                case "eu": return SystemLanguage.Basque;
                case "be": return SystemLanguage.Belarusian;
                case "bg": return SystemLanguage.Bulgarian;
                case "ca": return SystemLanguage.Catalan;
                case "zh":
                    string name = culture.Name;
                    bool traditional = name.Contains("Hant") || name.EndsWith("TW") || name.EndsWith("HK") || name.EndsWith("MO");
                    return traditional ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                case "cs": return SystemLanguage.Czech;
                case "da": return SystemLanguage.Danish;
                case "nl": return SystemLanguage.Dutch;
                case "en": return SystemLanguage.English;
                case "et": return SystemLanguage.Estonian;
                case "fo": return SystemLanguage.Faroese;
                case "fi": return SystemLanguage.Finnish;
                case "fr": return SystemLanguage.French;
                case "de": return SystemLanguage.German;
                case "el": return SystemLanguage.Greek;
                case "he": return SystemLanguage.Hebrew;
                case "hu": return SystemLanguage.Hungarian;
                case "is": return SystemLanguage.Icelandic;
                case "id": return SystemLanguage.Indonesian;
                case "it": return SystemLanguage.Italian;
                case "ja": return SystemLanguage.Japanese;
                case "ko": return SystemLanguage.Korean;
                case "lv": return SystemLanguage.Latvian;
                case "lt": return SystemLanguage.Lithuanian;
                case "nb":
                case "nn":
                case "no": return SystemLanguage.Norwegian;
                case "pl": return SystemLanguage.Polish;
                case "pt": return SystemLanguage.Portuguese;
                case "ro": return SystemLanguage.Romanian;
                case "ru": return SystemLanguage.Russian;
                case "sr":
                case "hr":
                case "bs": return SystemLanguage.SerboCroatian;
                case "sk": return SystemLanguage.Slovak;
                case "sl": return SystemLanguage.Slovenian;
                case "es": return SystemLanguage.Spanish;
                case "sv": return SystemLanguage.Swedish;
                case "th": return SystemLanguage.Thai;
                case "tr": return SystemLanguage.Turkish;
                case "uk": return SystemLanguage.Ukrainian;
                case "vi": return SystemLanguage.Vietnamese;
                default: return SystemLanguage.Unknown;
            }
        }
    }
}
