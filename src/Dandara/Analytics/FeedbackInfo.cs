using UnityEngine;

namespace Dandara.Analytics
{
    /// <summary>
    /// One feedback given by the player in a room, numbered per device.
    /// </summary>
    [System.Serializable]
    public class FeedbackInfo : ISendableInfo
    {
        public int feedback_number;
        public string feedback_text;
        public string feedback_value;
        public string room;

        public string postParameterName
        {
            get
            {
                return "feedback_info";
            }
        }

        public string toJSON()
        {
            return JsonUtility.ToJson(this);
        }
    }
}
