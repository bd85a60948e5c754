using UnityEngine;

namespace Dandara.Analytics
{
    /// <summary>
    /// Who is sending: the device and the save slot.
    /// </summary>
    [System.Serializable]
    public class UserInfo : ISendableInfo
    {
        public string device_uid;
        public string slot_id;

        public string postParameterName
        {
            get
            {
                return "user_info";
            }
        }

        public string toJSON()
        {
            return JsonUtility.ToJson(this);
        }
    }
}
