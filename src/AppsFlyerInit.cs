/*
 * Singleton that starts the AppsFlyer SDK and turns ad and session calls into event names. Outside
 * test mode each name goes to AppsFlyer and, through AnalyticHelper.FireString, to the other
 * analytics; test mode only logs it. Per-key counters in PlayerPrefs group repeat events into
 * milestone names.
 */
using System.Collections.Generic;
using UnityEngine;

public class AppsFlyerInit : MonoBehaviour
{

    public string iosAppId;
    public string appsFlyerKey;
    public static AppsFlyerInit instance;
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        else if (instance != null)
        {
            Destroy(gameObject);
        }
    }
    // Use this for initialization
    void Start()
    {

        // The app ID comes from the bundle identifier, not from the iosAppId field.
        AppsFlyer.setAppsFlyerKey(appsFlyerKey);
        AppsFlyer.setAppID(Application.identifier);
        AppsFlyer.init(appsFlyerKey);
    }
    public enum KEY
    {
        new_lvup,
        video_ads,
        interstitial_ads,
        video_ads_click,
        interstitial_ads_click,
        banner_ad_click,
        new_firstopen,
        new_session
    }
    /// <summary>
    /// Always empty; it is passed as the value map with each AppsFlyer event.
    /// </summary>
    static Dictionary<string, string> param = new Dictionary<string, string>();

    public static void TrackEvent(KEY k)
    {
        LogEvent(k.ToString());
        if (k == KEY.new_firstopen)
        {
            TrackLvl();
        }
    }

    public static void TrackLvl()
    {
    }
    public static void TrackAd(KEY k)
    {
        LogEvent(k.ToString());
        // Each ad sends two events: the plain key and a counted one, e.g. video_ads_5.
        LogEvent(k.ToString() + "_" + GetCountNumber(k.ToString(), 5, 15));

    }
    public static void TrackAdBanner(KEY k)
    {
        LogEvent(k.ToString());
        LogEvent(k.ToString() + "_" + GetCountNumber(k.ToString(), 5, 5));

    }
    public static void TrackSession(int session)
    {
        // Sessions 1 to 10 each get their own event name, e.g. new_session_7; later sessions share
        // new_session_N.
        if (session <= 10)
        {
            LogEvent(KEY.new_session.ToString() + "_" + session.ToString());
        }
        else
        {
            LogEvent(KEY.new_session.ToString() + "_N");
        }
    }

    static string GetCountNumber(string k, int N = 5, int max = 15)
    {
        // Raises the stored count for this key, then picks a bucket name. The first occurrence is
        // 1, later ones round up to the next multiple of N, and a count above max gives N. With N
        // 5 and max 15: counts 2 to 5 give 5, 6 to 10 give 10, 11 to 15 give 15, and 16 on give N.
        // Banners use max 5, so 6 on give N.
        int count = PlayerPrefs.GetInt("COUNT_" + k, 0);
        count += 1;
        PlayerPrefs.SetInt("COUNT_" + k, count);
        if (count > 1) // luc dau ko bat thanh N
        {
            // The new_session key is capped but not rounded.
            if (k == KEY.new_session.ToString())
            {
                if (count > max) return "N";
            }
            else
            {
                if (count > max) return "N";
                count = (count - 1) / N * N + N;
            }
        }
        return count.ToString();
    }
    static void LogEvent(string eventName)
    {

        if (GSetting.IsTest)
        {
            Debug.Log("AppflyerEvent: " + eventName);
        }
        else
        {
            AnalyticHelper.FireString(eventName);
            AppsFlyer.trackRichEvent(eventName, param);
        }
    }
}
