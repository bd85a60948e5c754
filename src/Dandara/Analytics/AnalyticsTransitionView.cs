/*
 * Draws one room-to-room transition as a UIArrow on the map. The arrow's width is the share of all
 * users who made the transition, and its color goes from red toward white by average health.
 * Transitions to "quit" point straight down from the source room. If either room is not found, the
 * arrow is left unpositioned.
 */
using System.Globalization;
using UnityEngine;

namespace Dandara.Analytics
{
    [RequireComponent(typeof(UIArrow))]
    public class AnalyticsTransitionView : AnalyticsViewContent
    {
        private TransitionInfoReturn _transition_info;
        private UIArrow _arrow;

        public override void GUI()
        {
            base.GUI();
            _transition_info.GUI();
        }

        public void SetTransitionInfo(TransitionInfoReturn transition_info, GeneralInfoReturn generalInfo, Map map)
        {
            _arrow = GetComponent<UIArrow>();

            _transition_info = transition_info;

            string preRoomName = transition_info.pre_room;
            string posRoomName = transition_info.pos_room;
            this.transform.name = preRoomName + " -> " + posRoomName;

            this.transform.SetParent(map.transform);
            this.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            MapRoom preRoom = map.GetRelatedMapRoom(preRoomName);

            if (preRoom == null)
            {
                Debug.LogWarning("Couldn find FROM room in Generate Transition Arrow from:" + preRoomName);
                return;
            }
            Vector3 from = map.transform.InverseTransformPoint(preRoom.transform.position);

            Vector3 to;

            // This is the fraction of all users who took the transition. For example, 30 of 120
            // users gives 0.25, which becomes the arrow width.
            float value = (float.Parse(transition_info.user_count, CultureInfo.InvariantCulture) / float.Parse(generalInfo.user_count, CultureInfo.InvariantCulture));

            if (posRoomName != "quit")
            {
                MapRoom posRoom = map.GetRelatedMapRoom(posRoomName);
                if (preRoom == null || posRoom == null)
                {
                    Debug.LogWarning("Couldn find TO room in Generate Transition Arrow to:" + posRoomName);
                    return;
                }
                to = map.transform.InverseTransformPoint(posRoom.transform.position);

                Vector3 vector = to - from;
                // Rotating the direction by 90 degrees about z gives a sideways offset. A to B and
                // B to A have opposite directions, so their arrows shift to opposite sides and do
                // not overlap. With a value of 0.25 the shift is 3.125 units.
                Vector3 perpendicular = Quaternion.Euler(0, 0, 90) * vector;
                from += (perpendicular.normalized * (3 + value / 2.0f));
            }
            else
            {
                // The "quit" pseudo-room has no map position, so its arrow is a fixed 100 units
                // downward.
                to = from + (Vector3.down * 100);
            }

            _arrow.SetFromTo(from, to);

            _arrow.SetWidth(value);
            // Average health is divided by 3. An average of 1.5 gives a color halfway between red
            // and white, and 3 or more gives white, because Color.Lerp clamps its t.
            Color col = Color.Lerp(Color.red, Color.white, (float.Parse(transition_info.avg_health, CultureInfo.InvariantCulture) / 3));
            _arrow.SetColor(col);
        }
    }
}
