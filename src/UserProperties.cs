/*
 * A serializable set of analytics user properties, kept as JSON in PlayerPrefs under
 * "user_properties" and reported field by field to AnalyticHelper. Load starts from a fresh
 * instance and replaces it with the saved copy when the JSON parses. Save refreshes the counters
 * from PlayerData, AchievementData and AnalyticHelper, stores the JSON, then reports the fields.
 * OnStartSession records the collected gold, diamonds and stars at session start.
 */
using Soomla.Store;
using System;
using UnityEngine;


[Serializable]
public class UserProperties {
    public string ab;
    public int bannerads_click;
    public int bannerads_show;
    public int ccol_gold;
    public int ccol_diamond;
    public int cown_gold;
    public int cown_diamond;
    public int fullads_click;
    public int fullads_finish;
    public int fullads_show;
    public int iapltv;
    public int lvl; //Total Level Unlocked
    public int play_time;
    public int scol; //Star Collected Total
    public string screen;
    public int session;
    public int session_duration;
    public int song_buy;
    public int song_end;
    public int song_start;
    public int sown; //Star Owned Total
    public int total_time;
    public string uid;
    public int videoads_click;
    public int videoads_finish;
    public int videoads_show;

    /// <summary>
    /// uid is filled by the callback, so it stays null until the identifier request answers.
    /// </summary>
    public UserProperties() {
        Application.RequestAdvertisingIdentifierAsync(
                    (string advertisingId, bool trackingEnabled, string error) =>
                    {
                        uid = advertisingId; 
                        if(string.IsNullOrEmpty(uid)) {
                            uid = SystemInfo.deviceUniqueIdentifier;
                        }
                    }
                );
    }

    public void OnStartSession() {
        ccol_gold = PlayerData.Instance.Gold;
        ccol_diamond = PlayerData.Instance.Diamon;
        scol = AchievementData.GetInt(AchievementType.TOTAL_STAR);
    }
    
    public static UserProperties Load() {
        UserProperties userProperties = new UserProperties();
        // Missing or empty JSON, or a parse exception, leaves the fresh instance.
        string json = PlayerPrefs.GetString("user_properties", null);
        if (!String.IsNullOrEmpty(json)) {
            try {
                userProperties = JsonUtility.FromJson<UserProperties>(json);
            }
            catch { }
        }

        return userProperties;
    }

    public void Save() {
        session = AnalyticHelper.instance.sessionID;
        session_duration = AnalyticHelper.instance.sessionDuration;
        screen = AnalyticHelper.instance.GetCurrentLocation();
        cown_gold = PlayerData.Instance.Gold;
        cown_diamond = PlayerData.Instance.Diamon;
        lvl = PlayerData.Instance.UnlockedLevel.Count;
        sown = AchievementData.GetInt(AchievementType.TOTAL_STAR);
        song_buy = PlayerData.Instance.UnlockedLevel.Count;
        song_end = AchievementData.GetInt(AchievementType.SONG_END);
        song_start = AchievementData.GetInt(AchievementType.SONG_START);

        PlayerPrefs.SetString("user_properties", JsonUtility.ToJson(this));

        // Covers every public instance field; int fields are boxed and never null, so they are
        // always sent, and string fields only once set.
        System.Reflection.FieldInfo[] fields = typeof(UserProperties).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
        foreach (System.Reflection.FieldInfo info in fields) {
            if (info.GetValue(this) != null) {
                AnalyticHelper.SetUserProperty(info.Name, info.GetValue(this).ToString());
            }
        }
    }
}
