using UnityEngine;

namespace Dandara.Analytics
{
    /// <summary>
    /// The player's state at the moment an info was made: where, with what, and when.
    /// </summary>
    [System.Serializable]
    public class PlayInfo : ISendableInfo
    {
        public SerializableVector3 positionObj;
        public float ammo;
        public int health;
        public int maxHealth;
        public int money;
        public string app_version;
        public string datetime;
        public string play_time;

        public string postParameterName
        {
            get
            {
                return "play_info";
            }
        }

        public string toJSON()
        {
            return JsonUtility.ToJson(this);
        }
    }
}
