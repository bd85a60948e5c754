/*
 * Holds one feedback value and its count as strings from the server. GUI prints them in a single
 * row, and AnalyticsRoomView shows one of these per feedback type.
 */
using UnityEngine;

namespace Dandara.Analytics
{
    [System.Serializable]
    public struct FeedbackByTypeInfoReturn : IAnalyticsInfoView
    {
        public string room;
        public string feedback_value;
        public string feedback_count;

        public void GUI()
        {
            int space = 2;

            GUILayout.BeginHorizontal();
            GUILayout.Label("Feedback: " + feedback_value);
            GUILayout.Space(space);
            GUILayout.Label("feedback_count: " + feedback_count);
            GUILayout.EndHorizontal();
        }
    }
}
