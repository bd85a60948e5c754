// Stand-in for UnityEngine.PlayerPrefs (typed key-value store in playerprefs.txt under Application.persistentDataPath).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "playerprefs.txt";

        // Values are int, float or string; null until first use, loaded from the file then.
        static Dictionary<string, object> values;
        static string filePath;

        static PlayerPrefs()
        {
            // A reset drops the cache, so the next use reads the (possibly new) data folder.
            EngineLoop.Resetting += () =>
            {
                values = null;
                filePath = null;
            };
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Write();
            }
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Write();
        }

        public static void Save()
        {
            Write();
        }

        /// <summary>
        /// Every change is written to the file at once, and so are DeleteKey and DeleteAll. Unity
        /// keeps changes in memory until Save is called or the application quits normally.
        /// </summary>
        static void Set(string key, object value)
        {
            Values[key] = value;
            Write();
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    Load();
                }
                return values;
            }
        }

        // File format: one entry a line, "type<TAB>key<TAB>value" with type i, f or s; tabs, newlines and
        // backslashes in keys and values are escaped.
        static void Load()
        {
            values = new Dictionary<string, object>();
            filePath = Path.Combine(Application.persistentDataPath, FileName);
            if (!File.Exists(filePath))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(filePath, Encoding.UTF8))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                {
                    continue;
                }
                string key = Unescape(parts[1]);
                string text = Unescape(parts[2]);
                switch (parts[0])
                {
                    case "i":
                        if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
                        {
                            values[key] = i;
                        }
                        break;
                    case "f":
                        if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
                        {
                            values[key] = f;
                        }
                        break;
                    case "s":
                        values[key] = text;
                        break;
                }
            }
        }

        static void Write()
        {
            Dictionary<string, object> current = Values;
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in current)
            {
                string type;
                string value;
                if (pair.Value is int i)
                {
                    type = "i";
                    value = i.ToString(CultureInfo.InvariantCulture);
                }
                else if (pair.Value is float f)
                {
                    type = "f";
                    value = f.ToString("R", CultureInfo.InvariantCulture);
                }
                else
                {
                    type = "s";
                    value = (string)pair.Value;
                }
                text.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllText(filePath, text.ToString(), new UTF8Encoding(false));
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        static string Unescape(string s)
        {
            if (s.IndexOf('\\') < 0)
            {
                return s;
            }
            StringBuilder b = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    i++;
                    char n = s[i];
                    b.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else
                {
                    b.Append(c);
                }
            }
            return b.ToString();
        }
    }
}
