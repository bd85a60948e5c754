// Stand-in for SmartLocalization.LanguageManager (supported languages, current language, text look-up), reading plain key=value files, headless.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SmartLocalization
{
    public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

    // Reads Resources/Languages/ next to the running program: languages.txt lists the supported cultures
    // (code|englishName|nativeName a line, the first is the default) and <code>.txt holds key=value lines
    // ('#' starts a comment line, "\n" in a value is a line break).
    public class LanguageManager : MonoBehaviour
    {
        static LanguageManager instance;
        static bool dontDestroyOnLoad;

        readonly List<SmartCultureInfo> supported = new List<SmartCultureInfo>();
        Dictionary<string, string> texts = new Dictionary<string, string>();
        bool initialised;

        static LanguageManager()
        {
            EngineLoop.Resetting += OnResetting;
        }

        public static string LanguagesFolder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources", "Languages"); }
        }

        // Created on first use, on a new GameObject, with the default language loaded.
        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("LanguageManager");
                    LanguageManager created = go.AddComponent<LanguageManager>();
                    if (instance == null)
                    {
                        // Awake is deferred while a scene is being built.
                        instance = created;
                        created.Initialise();
                    }
                }
                return instance;
            }
        }

        public static bool HasInstance
        {
            get { return instance != null; }
        }

        public static void SetDontDestroyOnLoad()
        {
            dontDestroyOnLoad = true;
            if (instance != null)
            {
                DontDestroyOnLoad(instance.gameObject);
            }
        }

        public event ChangeLanguageEventHandler OnChangeLanguage;

        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
            Initialise();
        }

        void Initialise()
        {
            if (initialised)
            {
                return;
            }
            initialised = true;
            if (dontDestroyOnLoad)
            {
                DontDestroyOnLoad(gameObject);
            }
            ReadSupportedLanguages();
            if (supported.Count > 0)
            {
                Load(supported[0]);
            }
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public List<SmartCultureInfo> GetSupportedLanguages()
        {
            return new List<SmartCultureInfo>(supported);
        }

        public bool IsCultureSupported(string languageCode)
        {
            return Find(languageCode) != null;
        }

        // The supported culture of the device's language (Application.systemLanguage), or null.
        public SmartCultureInfo GetDeviceCultureIfSupported()
        {
            string language = Application.systemLanguage.ToString();
            foreach (SmartCultureInfo culture in supported)
            {
                if (string.Equals(culture.englishName, language, StringComparison.OrdinalIgnoreCase))
                {
                    return culture;
                }
            }
            return null;
        }

        public void ChangeLanguage(SmartCultureInfo cultureInfo)
        {
            if (cultureInfo == null)
            {
                Debug.LogError("LanguageManager: no culture given");
                return;
            }
            ChangeLanguage(cultureInfo.languageCode);
        }

        public void ChangeLanguage(string languageCode)
        {
            SmartCultureInfo culture = Find(languageCode);
            if (culture == null)
            {
                Debug.LogError("LanguageManager: language not supported: " + languageCode);
                return;
            }
            Load(culture);
            if (OnChangeLanguage != null)
            {
                OnChangeLanguage(this);
            }
        }

        // The text of the key in the current language; null when the key is missing.
        public string GetTextValue(string key)
        {
            string value;
            if (key != null && texts.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }

        SmartCultureInfo Find(string languageCode)
        {
            foreach (SmartCultureInfo culture in supported)
            {
                if (string.Equals(culture.languageCode, languageCode, StringComparison.OrdinalIgnoreCase))
                {
                    return culture;
                }
            }
            return null;
        }

        void ReadSupportedLanguages()
        {
            supported.Clear();
            string path = Path.Combine(LanguagesFolder, "languages.txt");
            if (!File.Exists(path))
            {
                Debug.LogError("LanguageManager: missing " + path);
                return;
            }
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string[] parts = line.Split('|');
                string code = parts[0].Trim();
                string english = parts.Length > 1 ? parts[1].Trim() : code;
                string native = parts.Length > 2 ? parts[2].Trim() : english;
                // Every culture is read as left-to-right because languages.txt has no field for
                // text direction. Smart Localization takes isRightToLeft from its own culture
                // data.
                supported.Add(new SmartCultureInfo(code, english, native, false));
            }
        }

        void Load(SmartCultureInfo culture)
        {
            Dictionary<string, string> loadedTexts = new Dictionary<string, string>();
            string path = Path.Combine(LanguagesFolder, culture.languageCode + ".txt");
            if (File.Exists(path))
            {
                foreach (string raw in File.ReadAllLines(path))
                {
                    string line = raw.TrimStart();
                    int eq = line.IndexOf('=');
                    if (line.Length == 0 || line.StartsWith("#") || eq <= 0)
                    {
                        continue;
                    }
                    loadedTexts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
                }
            }
            else
            {
                Debug.LogError("LanguageManager: missing " + path);
            }
            texts = loadedTexts;
            CurrentlyLoadedCulture = culture;
        }

        static void OnResetting()
        {
            instance = null;
            dontDestroyOnLoad = false;
        }
    }
}
