/*
 * Holds the display settings for the analytics map, edited live through IMGUI. The toggles choose
 * which overlays are shown. roomViewStyle and the two thresholds control how AnalyticsRoomView
 * colors rooms, and swapping which threshold is larger inverts the red-to-white scale.
 */
using UnityEngine;

namespace Dandara.Analytics
{
    [System.Serializable]
    public class ViewOptions : IAnalyticsInfoView
    {
        public bool showTransitions = false;
        public bool showQuits = false;

        public bool showRooms = false;
        public AnalyticsRoomView.RoomViewStyle roomViewStyle = AnalyticsRoomView.RoomViewStyle.MoneyLost;
        public float roomRedValue = 0;
        public float roomWhiteValue = 10.0f;

        public void GUI()
        {
            GUILayout.BeginHorizontal();
            showTransitions = GUILayout.Toggle(showTransitions, "showTransitions");
            GUILayout.Space(3);
            showQuits = GUILayout.Toggle(showQuits, "showQuits");
            GUILayout.Space(3);
            showRooms = GUILayout.Toggle(showRooms, "showRooms");
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("roomRedValue: ");
            // On a failed parse, TryParse writes 0 into the field, so typing text that is not a
            // number resets the threshold to 0.
            float.TryParse(GUILayout.TextField("" + roomRedValue), out roomRedValue);
            GUILayout.Space(3);
            GUILayout.Label("roomWhiteValue: ");
            float.TryParse(GUILayout.TextField("" + roomWhiteValue), out roomWhiteValue);
            GUILayout.EndHorizontal();
        }
    }
}
