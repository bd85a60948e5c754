/*
 * Shows one room of analytics data on the map. SetRoom places this view over the matching MapRoom
 * and keeps the view options. SetRoomInfo then colors the Image between red and white using the
 * averaged difference chosen by roomViewStyle. GUI prints the base label, the room's stats, and
 * each feedback count added through AddFeedbackByTypeInfo. SetRoom must run before SetRoomInfo,
 * because the coloring reads _options.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Dandara.Analytics
{
    /// <summary>
    /// This script is supposed to receive the json with the
    /// information about the room, so we can watch its become red or blue 
    /// depending on where the rooms most die is.
    /// </summary>
    public class AnalyticsRoomView : AnalyticsViewContent
    {
        public enum RoomViewStyle
        {
            MoneyLost,
            AmmoLost,
            HealthLost
        }

        /// <summary>
        /// GUI renders these entries in the order they were added.
        /// </summary>
        private LinkedList<FeedbackByTypeInfoReturn> _feedbacksByType = new LinkedList<FeedbackByTypeInfoReturn>();
        private RoomInfoReturn _room_info;

        private MapRoom _mapRoom = null;
        private ViewOptions _options = null;

        public float minScale = 0.8f;
        public float maxScale = 1.5f;

        public override void GUI()
        {
            base.GUI();
            _room_info.GUI();
            foreach (var feedbackByType in _feedbacksByType)
            {
                feedbackByType.GUI();
            }
        }

        /// <summary>
        /// If no MapRoom matches, the method returns early, leaving name, parent and position
        /// unchanged, but _options is already stored.
        /// </summary>
        public void SetRoom(string room, Map map, ViewOptions options)
        {
            _options = options;
            _mapRoom = map.GetRelatedMapRoom(room);
            if (_mapRoom == null)
            {
                Debug.LogWarning("Couldn find FROM room in AnalyticsRoomView for:" + room);
                return;
            }
            this.transform.name = "Room View For " + room;
            this.transform.SetParent(map.transform);
            this.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            // InverseTransformPoint turns the room's world position into the map's local space, so
            // this view, now a child of the map, sits over the room.
            this.transform.localPosition = map.transform.InverseTransformPoint(_mapRoom.transform.position);
        }

        public void AddFeedbackByTypeInfo(FeedbackByTypeInfoReturn infoByType)
        {
            _feedbacksByType.AddLast(infoByType);
        }

        public void SetRoomInfo(RoomInfoReturn room_info)
        {
            _room_info = room_info;

            float factor = 1.0f;
            // The style chooses which averaged difference from the server drives the color.
            switch (_options.roomViewStyle)
            {
                case RoomViewStyle.MoneyLost:
                    // The server sends numbers as dot-decimal strings. float.Parse throws on an
                    // empty or malformed value.
                    factor = GetFactor(float.Parse(room_info.avg_money_diff, CultureInfo.InvariantCulture));
                    break;
                case RoomViewStyle.AmmoLost:
                    factor = GetFactor(float.Parse(room_info.avg_ammo_diff, CultureInfo.InvariantCulture));
                    break;
                case RoomViewStyle.HealthLost:
                    factor = GetFactor(float.Parse(room_info.avg_health_diff, CultureInfo.InvariantCulture));
                    break;
            }

            Image img = GetComponent<Image>();
            // A factor of 0 gives pure red and 1 gives white.
            img.color = Color.Lerp(Color.red, Color.white, factor);
        }

        /// <summary>
        /// This maps a value onto 0 to 1 between the red and white thresholds. With red 0 and white
        /// 10, a value of 4 gives 0.4. If red is the larger threshold, the scale is inverted: with
        /// red 10 and white 0, a value of 4 gives 0.6. Values outside the range are clamped to 0 or
        /// 1.
        /// </summary>
        private float GetFactor(float value)
        {
            if (_options.roomRedValue < _options.roomWhiteValue)
                return Mathf.Clamp01((value - _options.roomRedValue) / (_options.roomWhiteValue - _options.roomRedValue));
            return 1.0f - Mathf.Clamp01((value - _options.roomWhiteValue) / (_options.roomRedValue - _options.roomWhiteValue));
        }
    }
}
