// Stand-in for Unity Analytics, UnityEngine.Analytics (stubs/UnityAnalytics): no analytics service here,
// so each custom event is written to the log.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string s = "[UnityAnalytics] " + customEventName;
            if (eventData != null)
                foreach (KeyValuePair<string, object> kv in eventData) s += " " + kv.Key + "=" + kv.Value;
            Debug.Log(s);
            return AnalyticsResult.Ok;
        }
    }
}
