/*
 * Holds a filter on users, posted as JSON under "user_filter". It can require a room the user
 * reached and set play time, datetime and app version bounds. The defaults are "*" or the extreme
 * values each string format allows.
 */
using System;
using UnityEngine;

namespace Dandara.Analytics
{
    [System.Serializable]
    public class UserFilter : ISendableInfo
    {
        [SceneInfo]
        public string room_achieved = "*";
        public string min_play_time = "00:00:00";
        public string max_play_time = "99:99:99";
        public string min_datetime = "0000-00-00 00:00:00";
        public string max_datetime = "9999-99-99 99:99:99";
        public string app_version = "*";

        public string postParameterName
        {
            get
            {
                return "user_filter";
            }
        }

        public string toJSON()
        {
            return JsonUtility.ToJson(this);
        }
    };
}
