// Stand-in for the AppsFlyer SDK's global AppsFlyer class, v4-style API (stubs/AppsFlyer): no attribution
// service here, so each call is written to the log.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key) { Debug.Log("[AppsFlyer] setAppsFlyerKey " + key); }

    public static void setAppID(string appleAppId) { Debug.Log("[AppsFlyer] setAppID " + appleAppId); }

    public static void init(string devKey) { Debug.Log("[AppsFlyer] init " + devKey); }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        string s = "[AppsFlyer] trackRichEvent " + eventName;
        if (eventValues != null)
            foreach (KeyValuePair<string, string> kv in eventValues) s += " " + kv.Key + "=" + kv.Value;
        Debug.Log(s);
    }

    public static void updateServerUninstallToken(string token) { Debug.Log("[AppsFlyer] updateServerUninstallToken " + token); }
}
