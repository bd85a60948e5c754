/*
 * Holds a filter on play records that is posted under "play_filter". JsonUtility writes the public
 * fields, so their names are the JSON keys. The defaults are the extreme values each string format
 * allows, or "*".
 */
using System;

namespace Dandara.Analytics
{
    [System.Serializable]
    public class PlayFilter : ISendableInfo
    {
        public string min_health = "0";
        public string max_health = "99";
        public string min_play_time = "00:00:00";
        public string max_play_time = "99:99:99";
        public string min_datetime = "0000-00-00 00:00:00";
        public string max_datetime = "9999-99-99 99:99:99";
        public string app_version = "*";

        public string postParameterName
        {
            get
            {
                return "play_filter";
            }
        }

        public string toJSON()
        {
            return UnityEngine.JsonUtility.ToJson(this);
        }
    }
}
