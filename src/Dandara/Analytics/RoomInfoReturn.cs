/*
 * Holds one room's aggregate stats from the server, all kept as strings. GUI prints them in three
 * rows. AnalyticsRoomView parses one of the avg_*_diff fields to pick the room's color.
 */
using System;
using UnityEngine;

namespace Dandara.Analytics
{
    [System.Serializable]
    public struct RoomInfoReturn : IAnalyticsInfoView
    {
        public string room;
        public string user_count;
        public string arrival_transition_count;
        public string transaction_count_diff;
        public string avg_time_diff;
        /// <summary>
        /// The avg_*_diff fields are parsed with the invariant culture, so they must be dot-decimal
        /// numbers, and float.Parse throws on an empty value.
        /// </summary>
        public string avg_money_diff;
        public string avg_health_diff;
        public string avg_ammo_diff;

        public void GUI()
        {
            GUILayout.Label("Room info: " + room);
            int space = 2;
            GUILayout.BeginHorizontal();
            GUILayout.Label("user_count: " + user_count);
            GUILayout.Space(space);
            GUILayout.Label("arrival_transition_count: " + arrival_transition_count);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("transaction_count_diff: " + transaction_count_diff);
            GUILayout.Space(space);
            GUILayout.Label("avg_time_diff: " + avg_time_diff);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("avg_money_diff: " + avg_money_diff);
            GUILayout.Space(space);
            GUILayout.Label("avg_health_diff: " + avg_health_diff);
            GUILayout.Space(space);
            GUILayout.Label("avg_ammo_diff: " + avg_ammo_diff);
            GUILayout.EndHorizontal();
        }
    }
}
