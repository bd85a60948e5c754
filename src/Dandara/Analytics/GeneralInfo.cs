using System;

namespace Dandara.Analytics
{
    /// <summary>
    /// A buffered item: an info together with the player's state when it was made. Saved with the
    /// game (binary) and sent as one JSON object holding both under their parameter names.
    /// </summary>
    [Serializable]
    public class GeneralInfo : ISendableInfo
    {
        private PlayInfo _play;
        private ISendableInfo _info;

        public GeneralInfo(PlayInfo play, ISendableInfo info)
        {
            if (play == null)
            {
                throw new ArgumentNullException("play");
            }
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            _play = play;
            _info = info;
        }

        /// <summary>
        /// The kind of the info carried, e.g. "feedback_info".
        /// </summary>
        public string postParameterName
        {
            get
            {
                return _info.postParameterName;
            }
        }

        public string toJSON()
        {
            return "{" + Key(_play.postParameterName) + ":" + _play.toJSON() + ","
                + Key(_info.postParameterName) + ":" + _info.toJSON() + "}";
        }

        public override string ToString()
        {
            return toJSON();
        }

        private static string Key(string name)
        {
            return System.Text.Json.JsonSerializer.Serialize(name);
        }
    }
}
