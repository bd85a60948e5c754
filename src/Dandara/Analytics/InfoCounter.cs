using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Dandara.Analytics
{
    /// <summary>
    /// Running count of the infos made per kind on this device, so each one gets the next number
    /// (the first is 1). Kept in PlayerPrefs, so the numbering goes on across runs and save slots.
    /// </summary>
    public class InfoCounter
    {
        private const string saveKey = "analyticsInfoCounter";

        private readonly Dictionary<string, int> _counts = new Dictionary<string, int>();

        /// <summary>
        /// Replaces the counts in memory with the saved ones ("Type=count;..." in PlayerPrefs).
        /// </summary>
        public void Load()
        {
            _counts.Clear();
            string saved = PlayerPrefs.GetString(saveKey, "");
            foreach (string entry in saved.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                int separator = entry.LastIndexOf('=');
                int count;
                if (separator > 0 && int.TryParse(entry.Substring(separator + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out count))
                {
                    _counts[entry.Substring(0, separator)] = count;
                }
            }
        }

        /// <summary>
        /// Counts one more of this kind, saves, and returns the new count.
        /// </summary>
        public int CountAndGet(Type type)
        {
            string key = type.FullName;
            int count;
            _counts.TryGetValue(key, out count);
            count++;
            _counts[key] = count;
            Save();
            return count;
        }

        private void Save()
        {
            StringBuilder saved = new StringBuilder();
            foreach (KeyValuePair<string, int> pair in _counts)
            {
                saved.Append(pair.Key).Append('=').Append(pair.Value.ToString(CultureInfo.InvariantCulture)).Append(';');
            }
            PlayerPrefs.SetString(saveKey, saved.ToString());
            PlayerPrefs.Save();
        }
    }
}
