/*
 * Holds a filter on transitions, posted as JSON under "transition_filter". The source and
 * destination room fields both default to "*".
 */
using UnityEngine;

namespace Dandara.Analytics
{
    [System.Serializable]
    public class TransitionFilter : ISendableInfo
    {
        [SceneInfo]
        public string pre_room = "*";
        [SceneInfo]
        public string pos_room = "*";

        public string postParameterName
        {
            get
            {
                return "transition_filter";
            }
        }

        public string toJSON()
        {
            return JsonUtility.ToJson(this);
        }
    }
}
