/*
 * Holds server-wide totals as strings and prints them in one row. AnalyticsTransitionView parses
 * user_count as the denominator of each arrow's width.
 */
using UnityEngine;

namespace Dandara.Analytics
{
    [System.Serializable]
    public struct GeneralInfoReturn : IAnalyticsInfoView
    {
        public string user_count;
        public string device_count;
        public string transition_count;  

        public void GUI()
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("User Count: " + user_count);
            GUILayout.Space(3);
            GUILayout.Label("Device Count: " + device_count);
            GUILayout.Space(3);
            GUILayout.Label("Transition Count: " + transition_count);
            GUILayout.EndHorizontal();
        }
    }
}
