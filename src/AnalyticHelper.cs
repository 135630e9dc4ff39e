/*
 * Collects gameplay, ad, purchase and screen analytics and sends each one as a named event with a
 * parameter dictionary to Unity Analytics and Firebase, or only to the debug log when
 * GSetting.IsTest is set. One persistent instance tracks the current screen and popup, which
 * GetDefaultParam adds to most events as "location". The same instance counts sessions across
 * launches through PlayerPrefs and starts a new session after a long enough pause. The static
 * event methods build the parameters, raise counters on the shared userProperties, and forward
 * some ad events to AppsFlyerInit. Firebase calls wait in static queues until the SDK reports
 * READY.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using System;
using Firebase.Analytics;

public class AnalyticHelper : MonoBehaviour
{
    public static AnalyticHelper instance;
    public static UserProperties userProperties;
    /// <summary>
    /// Base screen; it is reported only while current_popup is None.
    /// </summary>
    LOCATION_NAME current_location;
    /// <summary>
    /// Open popup, if any; LOCATION_NAME.None means no popup, so current_location is reported
    /// instead.
    /// </summary>
    LOCATION_NAME current_popup;
    /// <summary>
    /// Counts sessions across launches; it is persisted under "Session_ID" and raised by
    /// IncreaseSession.
    /// </summary>
    public int sessionID { get; private set; }
    [HideInInspector]
    public int sessionDuration;
    [HideInInspector]
    public int playDuration;
    /// <summary>
    /// Number of minutes a pause must exceed before the resume counts as a new session.
    /// </summary>
    public float sessionTimeMinutes = 30;
    /// <summary>
    /// Moment of the latest resume; the next pause adds the time since then to sessionDuration.
    /// </summary>
    public DateTime startActiveTime;
    /// <summary>
    /// Moment of the latest pause, or of Awake before any pause, used to measure how long the app
    /// was away.
    /// </summary>
    public DateTime lastActiveTime;
    // Use this for initialization
    void Awake()
    {
        // The first instance becomes the shared singleton, loads userProperties once and survives
        // scene loads; any later copy destroys its own game object, so static calls keep reaching
        // the first one.
        if (instance == null)
        {
            instance = this;
            lastActiveTime = DateTime.Now;
            userProperties = UserProperties.Load();
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != null)
        {
            Destroy(gameObject);
        }
    }
    public void GameLoaded(bool isFirstGame = false)
    {
        // Continues the stored count, e.g. a stored 4 becomes session 5 after IncreaseSession.
        sessionID = PlayerPrefs.GetInt("Session_ID", 0);
        IncreaseSession();
        if (isFirstGame)
        {
            // The first-open event is sent to AppsFlyer only on the first game.
            AppsFlyerInit.TrackEvent(AppsFlyerInit.KEY.new_firstopen);
        }
    }
    void IncreaseSession()
    {
        // Each new session restarts both duration counters before the number is raised and saved.
        sessionDuration = 0;
        playDuration = 0;
        sessionID++;
        PlayerPrefs.SetInt("Session_ID", sessionID);
        // Session 1 skips Start_Session, so userProperties and AppsFlyer hear about sessions only
        // from number 2 on.
        if (sessionID > 1)
        {
            Start_Session();
        }
    }

    public string GetCurrentLocation()
    {
        // An open popup takes precedence over the screen beneath it; the enum name is returned as
        // text.
        if (current_popup == LOCATION_NAME.None) // ko popup
            return current_location.ToString();
        return current_popup.ToString(); // popup
    }
    public void SetCurrentLocation(LOCATION_NAME location, bool isPopup = false)
    {
        // Popups and screens use separate slots, so a popup is closed by passing None with isPopup
        // true, and the base screen then becomes the location again.
        if (isPopup)
        {
            current_popup = location;
        }
        else
        {
            current_location = location;
        }

        // Passing None records no screen event.
        if (location != LOCATION_NAME.None)
        {
            Screen(location);
        }
    }
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            // On resume, the time away decides the session: a 45-minute pause with the default 30
            // starts a new session, while a 10-minute pause continues the old one.
            float minutes = (float)(DateTime.Now - lastActiveTime).TotalMinutes;
            if (minutes > sessionTimeMinutes)
            {
                IncreaseSession();
                lastActiveTime = DateTime.Now;
            }
            // Active time is measured from this resume until the next pause.
            startActiveTime = DateTime.Now;
        }
        else
        {
            lastActiveTime = DateTime.Now;
            // Whole seconds of this active stretch are added; the int cast drops the fraction.
            sessionDuration += (int)((DateTime.Now - startActiveTime).TotalSeconds);
            // Both durations are stored as floats, so they have to be read back with GetFloat.
            PlayerPrefs.SetFloat("Session_Duration", sessionDuration);
            PlayerPrefs.SetFloat("Session_Play", playDuration);
            // Counter changes on userProperties are saved here on every pause.
            if (userProperties != null)
            {
                userProperties.Save();
            }
        }
    }

    #region Firebase event

    public static void DownloadFailed(string downloadUrl, string error, int count)
    {
        // Download failures carry no location, because GetDefaultParam is called with false.
        var param = GetDefaultParam(false);
        param.Add("url", downloadUrl);
        param.Add("error", error);
        param.Add("retry_times", count);
        LogEvent("download_failed_new", param);
    }
    public static void NeedMore(string type)
    {
        var param = GetDefaultParam(false);
        param.Add("name", type);
        LogEvent("needmore", param);
    }
    public static void ScreenResult(string type)
    {
        var param = GetDefaultParam(false);
        param.Add("name", type);
        LogEvent("screen_result", param);
    }
    public static void FireString(string data)
    {
        // Sends an event with no parameters; AppsFlyerInit also sends its event names through
        // here, so they reach Unity Analytics and Firebase too.
        LogEvent(data);
    }
    public static void VideoAds(Click_Show ci, VIDEOREWARD type)
    {
        // The event name ends in the Click_Show name, e.g. videoads_show, and the matching
        // userProperties counter is raised.
        var param = GetDefaultParam(true);
        param.Add("reward", type.ToString());
        LogEvent("videoads_" + ci.ToString(), param);
        switch (ci)
        {
            case Click_Show.click:
                userProperties.videoads_click += 1;
                break;
            case Click_Show.show:
                userProperties.videoads_show += 1;
                break;
            case Click_Show.finish:
                userProperties.videoads_finish += 1;
                break;
        }
        // Only show maps to the video_ads key; click and finish both map to video_ads_click, which
        // AppsFlyerInit then counts and buckets.
        AppsFlyerInit.TrackAd(ci == Click_Show.show ? AppsFlyerInit.KEY.video_ads : AppsFlyerInit.KEY.video_ads_click);
    }
    public static void FullAds(Click_Show ci)
    {
        var param = GetDefaultParam(true);
        LogEvent("fullads_" + ci.ToString(), param);
        switch (ci)
        {
            case Click_Show.click:
                userProperties.fullads_click += 1;
                break;
            case Click_Show.show:
                userProperties.fullads_show += 1;
                break;
            case Click_Show.finish:
                userProperties.fullads_finish += 1;
                break;
        }
        // As with rewarded video, show maps to interstitial_ads and every other Click_Show value
        // maps to interstitial_ads_click.
        AppsFlyerInit.TrackAd(ci == Click_Show.show ? AppsFlyerInit.KEY.interstitial_ads : AppsFlyerInit.KEY.interstitial_ads_click);
    }

    public static void BannerAds(Click_Show ci)
    {
        var param = GetDefaultParam(true);
        LogEvent("bannerads_" + ci.ToString(), param);
        // Banners keep no counter for finish.
        switch (ci)
        {
            case Click_Show.show:
                userProperties.bannerads_show += 1;
                break;
            case Click_Show.click:
                userProperties.bannerads_click += 1;
                break;
        }
        // Only a banner show goes to AppsFlyer, under the banner_ad_click key, and TrackAdBanner
        // applies a lower count cap to it.
        if (ci == Click_Show.show)
        {
            AppsFlyerInit.TrackAdBanner(AppsFlyerInit.KEY.banner_ad_click);
        }
    }
    public static void IAP_Impression()
    {
        var param = GetDefaultParam(false);
        LogEvent("iap_" + Click_Show.show.ToString(), param);
    }
    public static void IAP_Click(string pack_id, string pack_name, string price)
    {
        var param = GetDefaultParam(false);
        param.Add("item_id", pack_id);
        param.Add("item_name", pack_name);
        param.Add("item_price", price);
        LogEvent("iap_" + Click_Show.click.ToString(), param);
        // iapltv is raised on each purchase click.
        userProperties.iapltv += 1;
    }
    public static void Song(SONG_STATUS st, Item song, float song_time = 0, int count = 0, SONG_PLAY_COST cost = SONG_PLAY_COST.None)
    {
        var param = GetDefaultParam(false);
        param.Add("song_id", song.path);
        param.Add("item_name", song.name);
        param.Add("song_unlock", song.type);
        // song_time is added only when positive, so the default of 0 leaves it out.
        if (song_time > 0)
        {
            param.Add("song_time", song_time);
        }
        // Retry and revival counts and costs are sent as strings, and each pair only for its own
        // status.
        if (st == SONG_STATUS.song_retry)
        {
            param.Add("retry_times", count.ToString());
            param.Add("retry_cost", cost.ToString());
        }

        if (st == SONG_STATUS.song_revival)
        {
            param.Add("revival_times", count.ToString());
            param.Add("revival_cost", cost.ToString());
        }
        LogEvent(st.ToString(), param);
    }
    public static void Tutorial(string name, float total_time = 0, int score = 0, int stars = 0, int revival_times = 0, int retry_times = 0)
    {
        // This event carries no location; the result fields are attached only for the
        // tutorial_finish name.
        var param = new Dictionary<string, object>();
        if (name == "tutorial_finish")
        {
            param.Add("total_time", total_time);
            param.Add("score", score);
            param.Add("stars", stars);
            param.Add("revival_times", revival_times);
            param.Add("retry_times", retry_times);
        }
        LogEvent(name, param);
    }
    public static void Screen(LOCATION_NAME name)
    {
        var param = new Dictionary<string, object>();
        // The enum value itself is stored here; LogEvent turns it into its name text.
        param.Add("item_name", name);
        LogEvent("screen", param);
    }
    public static void Share(Item song)
    {
        var param = GetDefaultParam(true);
        param.Add("song_id", song.path);
        param.Add("item_name", song.name);
        param.Add("song_unlock", song.type);
        LogEvent("share", param);
    }
    /// <summary>
    /// Firebase events wait here in order until the SDK is READY; the next LogEvent that finds
    /// Firebase ready flushes the whole queue, so events stay pending until another event is
    /// logged.
    /// </summary>
    public static List<KeyValuePair<string, Firebase.Analytics.Parameter[]>> queueAnaData = new List<KeyValuePair<string, Parameter[]>>();
    /// <summary>
    /// User properties use the same pending pattern and are flushed by SetUserProperty.
    /// </summary>
    public static List<KeyValuePair<string, string>> queueUserData = new List<KeyValuePair<string, string>>();
    public static void Song_Start(Song song)
    {
        var param = GetDefaultParam();
        param.Add("name", song.Name);
        param.Add("level", song.Level);
        // For song_unlock, level 0 is always Default whatever its price; otherwise the PriceType
        // picks the label, and any other currency leaves the key out. The song events below repeat
        // this mapping.
        if (song.Level == 0)
        {
            param.Add("song_unlock", "Default");
        }
        else if (song.PriceType == Currency.ADS)
        {
            param.Add("song_unlock", "Ad");
        }
        else if (song.PriceType == Currency.AV)
        {
            param.Add("song_unlock", "Progression");
        }
        else if (song.PriceType == Currency.GOLD)
        {
            param.Add("song_unlock", "Currency - Soft");
        }
        else if (song.PriceType == Currency.DIAMOND)
        {
            param.Add("song_unlock", "Currency - Hard");
        }
        LogEvent("song_start", param);
    }
    public static void Song_End(Song song)
    {
        var param = GetDefaultParam();
        param.Add("name", song.Name);
        param.Add("level", song.Level);
        if (song.Level == 0)
        {
            param.Add("song_unlock", "Default");
        }
        else if (song.PriceType == Currency.ADS)
        {
            param.Add("song_unlock", "Ad");
        }
        else if (song.PriceType == Currency.AV)
        {
            param.Add("song_unlock", "Progression");
        }
        else if (song.PriceType == Currency.GOLD)
        {
            param.Add("song_unlock", "Currency - Soft");
        }
        else if (song.PriceType == Currency.DIAMOND)
        {
            param.Add("song_unlock", "Currency - Hard");
        }
        LogEvent("song_end", param);
    }
    public static void Song_Revive(Song song, float progress, int score, int reviveTime)
    {
        var param = GetDefaultParam();
        param.Add("name", song.Name);
        param.Add("level", song.Level);
        if (song.Level == 0)
        {
            param.Add("song_unlock", "Default");
        }
        else if (song.PriceType == Currency.ADS)
        {
            param.Add("song_unlock", "Ad");
        }
        else if (song.PriceType == Currency.AV)
        {
            param.Add("song_unlock", "Progression");
        }
        else if (song.PriceType == Currency.GOLD)
        {
            param.Add("song_unlock", "Currency - Soft");
        }
        else if (song.PriceType == Currency.DIAMOND)
        {
            param.Add("song_unlock", "Currency - Hard");
        }
        // Progress is sent as a whole percent and truncated, so 0.456 becomes 45.
        param.Add("progress", (int)(progress * 100f));
        param.Add("score", score);
        param.Add("revive_time", reviveTime);
        LogEvent("song_revive", param);
    }
    public static void Song_Result(Song song, int comboMax, int mistery, float progress, int score, int playTime, int gold)
    {
        var param = GetDefaultParam();
        param.Add("name", song.Name);
        param.Add("level", song.Level);
        if (song.Level == 0)
        {
            param.Add("song_unlock", "Default");
        }
        else if (song.PriceType == Currency.ADS)
        {
            param.Add("song_unlock", "Ad");
        }
        else if (song.PriceType == Currency.AV)
        {
            param.Add("song_unlock", "Progression");
        }
        else if (song.PriceType == Currency.GOLD)
        {
            param.Add("song_unlock", "Currency - Soft");
        }
        else if (song.PriceType == Currency.DIAMOND)
        {
            param.Add("song_unlock", "Currency - Hard");
        }
        param.Add("combo_max", comboMax);
        param.Add("mistery_box", mistery);
        param.Add("progress", (int)(progress * 100f));
        param.Add("score", score);
        param.Add("playtime", playTime);
        param.Add("currency", gold);
        LogEvent("song_result", param);
    }
    public static void Song_Fail(Song song, int comboMax, int mistery, float progress, int score, int playTime, int gold, string obstacle)
    {
        var param = GetDefaultParam();
        param.Add("name", song.Name);
        param.Add("level", song.Level);
        if (song.Level == 0)
        {
            param.Add("song_unlock", "Default");
        }
        else if (song.PriceType == Currency.ADS)
        {
            param.Add("song_unlock", "Ad");
        }
        else if (song.PriceType == Currency.AV)
        {
            param.Add("song_unlock", "Progression");
        }
        else if (song.PriceType == Currency.GOLD)
        {
            param.Add("song_unlock", "Currency - Soft");
        }
        else if (song.PriceType == Currency.DIAMOND)
        {
            param.Add("song_unlock", "Currency - Hard");
        }
        param.Add("combo_max", comboMax);
        param.Add("mistery_box", mistery);
        param.Add("progress", (int)(progress * 100f));
        param.Add("score", score);
        param.Add("playtime", playTime);
        param.Add("currency", gold);
        // challenge is always sent empty.
        param.Add("challenge", string.Empty);
        param.Add("obstacle", obstacle);
        LogEvent("song_fail", param);
    }
    public static void Tutorial()
    {
        // These variants send no parameters; unlike Tutorial(name) called with tutorial_finish,
        // Tutorial_Finish attaches no result fields.
        FireString("tutorial");
    }
    public static void Tutorial_Start()
    {
        FireString("tutorial_start");
    }
    public static void Tutorial_Finish()
    {
        FireString("tutorial_finish");
    }

    public static void Share(Song song)
    {
        var param = GetDefaultParam();
        param.Add("name", song.Name);
        param.Add("level", song.Level);
        if (song.Level == 0)
        {
            param.Add("song_unlock", "Default");
        }
        else if (song.PriceType == Currency.ADS)
        {
            param.Add("song_unlock", "Ad");
        }
        else if (song.PriceType == Currency.AV)
        {
            param.Add("song_unlock", "Progression");
        }
        else if (song.PriceType == Currency.GOLD)
        {
            param.Add("song_unlock", "Currency - Soft");
        }
        else if (song.PriceType == Currency.DIAMOND)
        {
            param.Add("song_unlock", "Currency - Hard");
        }
        // app is always sent empty.
        param.Add("app", string.Empty);
        LogEvent("share", param);
    }
    public static void Item_Buy(string name, string type, int value)
    {
        var param = GetDefaultParam();
        param.Add("name", name);
        param.Add("type", type);
        param.Add("value", value);
        LogEvent("item_buy", param);
    }
    public static void Currency_Income(string source, int value)
    {
        var param = GetDefaultParam();
        param.Add("source", source);
        param.Add("value", value);
        LogEvent("currency_income", param);
    }
    public static void Item_Usage(string name, string type)
    {
        var param = GetDefaultParam();
        param.Add("name", name);
        param.Add("type", type);
        LogEvent("item_usage", param);
    }
    public static void Level_Up(string value)
    {
        var param = GetDefaultParam();
        param.Add("value", value);
        LogEvent("level_up", param);
    }
    public static void Button_Click(string name)
    {
        var param = GetDefaultParam();
        param.Add("name", name);
        LogEvent("button_click", param);
    }

    public static void MisteryBoxPrompt(Song song, float progress)
    {
        var param = GetDefaultParam();
        param.Add("name", song.Name);
        param.Add("level", song.Level);
        param.Add("progress", (int)(progress * 100f));
        LogEvent("mistery_box_prompt", param);
    }
    public static void MisteryBoxOpen(Song song, float progress, string gift1, int quant1, string gift2, int quant2)
    {
        Dictionary<string, object> param = GetDefaultParam();
        param.Add("name", song.Name);
        param.Add("level", song.Level);
        param.Add("progress", (int)(progress * 100f));
        param.Add("gift_1", gift1);
        param.Add("quant_1", quant1);
        param.Add("gift_2", gift2);
        param.Add("quant_2", quant2);
        LogEvent("mistery_box_open", param);
    }
    public static void MisteryBoxDouble(Song song, float progress, string gift1, int quant1, string gift2, int quant2)
    {
        Dictionary<string, object> param = GetDefaultParam();
        param.Add("name", song.Name);
        param.Add("level", song.Level);
        param.Add("progress", (int)(progress * 100f));
        param.Add("gift_1", gift1);
        param.Add("quant_1", quant1);
        param.Add("gift_2", gift2);
        param.Add("quant_2", quant2);
        LogEvent("mistery_box_double", param);
    }


    /// <summary>
    /// Needs the instance and userProperties set up by Awake; the current session number goes to
    /// AppsFlyerInit.TrackSession.
    /// </summary>
    public static void Start_Session()
    {
        userProperties.OnStartSession();
        AppsFlyerInit.TrackSession(instance.sessionID);
    }

    public static void End_Session()
    {
        if (PlayerPrefs.HasKey("Session_Duration"))
        {
        }
    }
    /// <summary>
    /// Returns a fresh dictionary with the current location under "location" unless includeScreen
    /// is false, and the parameterless calls include it. Callers must not add "location" again,
    /// because Dictionary.Add throws on a duplicate key.
    /// </summary>
    public static Dictionary<string, object> GetDefaultParam(bool includeScreen = true)
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();
        if (includeScreen)
        {
            dic.Add("location", instance.GetCurrentLocation());
        }
        return dic;
    }
    static void LogEvent(string name, Dictionary<string, object> param = null)
    {

        // In test builds, events only go to the console as the name plus key:value pairs, and
        // nothing is sent.
        if (GSetting.IsTest)
        {
            string s = "FirebaseEvent: " + name;
            if (param != null && param.Count > 0)
            {
                s += "{ ";
                foreach (var item in param)
                {
                    s += " " + item.Key + " : \"" + item.Value.ToString() + "\";";
                }
                s += " }";
            }
            Debug.Log(s);
        }
        else
        {
            // Unity Analytics receives the dictionary as it is, while Firebase receives every
            // value in its string form, so numbers such as score arrive as text.
            Analytics.CustomEvent(name, param);
            // A null dictionary gives an empty parameter array.
            Firebase.Analytics.Parameter[] paras = new Parameter[param != null ? param.Count : 0];
            if (param != null && param.Count > 0)
            {
                int i = 0;
                foreach (var item in param)
                {
                    paras[i] = new Firebase.Analytics.Parameter(item.Key, item.Value.ToString());
                    i++;
                }
            }
            // The event is queued before readiness is checked, so earlier pending events are sent
            // first and in order.
            queueAnaData.Add(new KeyValuePair<string, Firebase.Analytics.Parameter[]>(name, paras));
            if (FirebaseSDK.firebaseStatus == FirebaseSDK.FirebaseStatus.READY)
            {
                foreach (var item in queueAnaData)
                {
                    FirebaseAnalytics.LogEvent(item.Key, item.Value);
                }
                queueAnaData.Clear();
            }
        }
    }
    public static void SetUserProperty(string name, string value)
    {
        // Unlike LogEvent, test mode here still sends to Firebase and only adds a console line.
        queueUserData.Add(new KeyValuePair<string, string>(name, value));
        if (FirebaseSDK.firebaseStatus == FirebaseSDK.FirebaseStatus.READY)
        {
            foreach (var item in queueUserData)
            {
                FirebaseAnalytics.SetUserProperty(item.Key, item.Value);
                if (GSetting.IsTest)
                {
                    Debug.Log("SetUserProperty: " + item.Key + ":" + item.Value);
                }
            }
            queueUserData.Clear();
        }
    }
    #endregion
}
