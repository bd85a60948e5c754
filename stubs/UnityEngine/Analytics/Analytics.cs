// Stand-in for UnityEngine.Analytics.Analytics: custom events are recorded here instead of being sent (no network).
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        TooManyItems,
        InvalidData
    }

    public static class Analytics
    {
        // A custom event carries at most this many parameters (Unity's documented limit).
        private const int MaxParameters = 10;

        // Every accepted event: its name and a copy of its data, oldest first.
        public static readonly List<KeyValuePair<string, Dictionary<string, object>>> sentEvents =
            new List<KeyValuePair<string, Dictionary<string, object>>>();

        static Analytics()
        {
            EngineLoop.Resetting += sentEvents.Clear;
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (string.IsNullOrEmpty(customEventName))
            {
                return AnalyticsResult.InvalidData;
            }
            Dictionary<string, object> data = eventData != null
                ? new Dictionary<string, object>(eventData)
                : new Dictionary<string, object>();
            if (data.Count > MaxParameters)
            {
                return AnalyticsResult.TooManyItems;
            }
            sentEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(customEventName, data));
            return AnalyticsResult.Ok;
        }
    }
}
