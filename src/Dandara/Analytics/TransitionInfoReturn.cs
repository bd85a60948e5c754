/*
 * Holds one transition's aggregate stats from the server, all as strings. It names the source and
 * destination rooms and gives the user and transition counts, plus average, maximum and minimum
 * time, money, health, ammo and transition number. GUI prints a title and then one row per group.
 * AnalyticsTransitionView uses pre_room and pos_room to place the arrow, and it parses user_count
 * and avg_health with the invariant culture for the arrow's width and color.
 */
using System;
using UnityEngine;

namespace Dandara.Analytics
{
    [System.Serializable]
    public struct TransitionInfoReturn : IAnalyticsInfoView
    {
        public string pre_room;
        /// <summary>
        /// AnalyticsTransitionView treats the value "quit" as a special case, with no map room
        /// behind it.
        /// </summary>
        public string pos_room;
        /// <summary>
        /// This is divided by the user count in GeneralInfoReturn, so it must be a dot-decimal
        /// number.
        /// </summary>
        public string user_count;
        public string transition_count;
        public string avg_time;
        public string max_time;
        public string min_time;
        public string avg_money;
        public string max_money;
        public string min_money;
        /// <summary>
        /// This is divided by 3 to pick a color, so it must be a dot-decimal number as well.
        /// </summary>
        public string avg_health;
        public string max_health;
        public string min_health;
        public string avg_ammo;
        public string max_ammo;
        public string min_ammo;
        public string avg_transition_number;
        public string max_transition_number;
        public string min_transition_number;

        public void GUI()
        {
            GUILayout.Label("Transition info");
            int space = 2;
            GUILayout.BeginHorizontal();
            GUILayout.Label("user_count: " + user_count);
            GUILayout.Space(space);
            GUILayout.Label("transition_count: " + transition_count);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("avg_time: " + avg_time);
            GUILayout.Space(space);
            GUILayout.Label("max_time: " + max_time);
            GUILayout.Space(space);
            GUILayout.Label("min_time: " + min_time);
            GUILayout.EndHorizontal();
            
            GUILayout.BeginHorizontal();
            GUILayout.Label("avg_money: " + avg_money);
            GUILayout.Space(space);
            GUILayout.Label("max_money: " + max_money);
            GUILayout.Space(space);
            GUILayout.Label("min_money: " + min_money);
            GUILayout.EndHorizontal();
            
            GUILayout.BeginHorizontal();
            GUILayout.Label("avg_health: " + avg_health);
            GUILayout.Space(space);
            GUILayout.Label("max_health: " + max_health);
            GUILayout.Space(space);
            GUILayout.Label("min_health: " + min_health);
            GUILayout.EndHorizontal();
            
            GUILayout.BeginHorizontal();
            GUILayout.Label("avg_ammo: " + avg_ammo);
            GUILayout.Space(space);
            GUILayout.Label("max_ammo: " + max_ammo);
            GUILayout.Space(space);
            GUILayout.Label("min_ammo: " + min_ammo);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("avg_transition_number: " + avg_transition_number);
            GUILayout.Space(space);
            GUILayout.Label("max_transition_number: " + max_transition_number);
            GUILayout.Space(space);
            GUILayout.Label("min_transition_number: " + min_transition_number);
            GUILayout.EndHorizontal();
        }
    }
}
