/*
 * The first instance becomes Instance and reads every saved value from PlayerPrefs in Awake. From
 * then on each setter writes its field and its key together and saves at once. Start passes the
 * new-user flag on to GSetting and Configuration after asking the other data singletons to load.
 * Update runs every frame: it rolls the daily gift over to a new day, adds the lives earned since
 * lastTimeAddLive, and builds the countdown text that HomeController shows. Times are kept as Unix
 * seconds stored in strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using pelnotor;

/// <summary>
/// The player's saved state (currencies, lives, unlocks, scores, settings), kept in PlayerPrefs
/// under the ConfigString keys. Lives in 0.Init on an object kept across scenes: its Update brings
/// lives back and unlocks the daily gift, and its Start joins the data loading of the start.
/// </summary>
public class PlayerData : MonoBehaviour
{
    public static PlayerData Instance;

    /// <summary>
    /// SetIntValue writes these fields together with their keys and refreshes the home screen's
    /// currency display.
    /// </summary>
    public int Gold, Diamon, Live;
    public int CurrBall, CurrRoad, LastSongId;
    public int DailyGiftReceived, DailyGiftUnlocked;
    public string CurrentFolderPath;
    /// <summary>
    /// Holds the mm:ss left until the next life, or an empty string when lives are full; rebuilt on
    /// each Update.
    /// </summary>
    public string liveCountDownStr = "";
    public bool IsABTest, IsAdsOn, IsMusicOn, IsSoundOn, IsVIP;
    /// <summary>
    /// Unix-second moments: Infinite24hLive is when infinite lives end (0 when never set), and the
    /// other two are when their free rewards reset.
    /// </summary>
    public double Infinite24hLive, TimeResetFreeGold, TimeResetFreeDiamon;
    public List<int> UnlockedLevel, UnlockedBall, UnlockedRoad, UnlockedAchievement, ReceivedAchievement;
    public List<SongScore> ListSongScore;

    Language language;
    /// <summary>
    /// Unix seconds at which the current life-recovery period began; Update moves it on by one
    /// period for each life it adds.
    /// </summary>
    double lastTimeAddLive;
    /// <summary>
    /// Days since the Unix epoch of the local date last handled by CheckDailyGift; -1 before the
    /// first check.
    /// </summary>
    int lastGiftDay;
    bool isNewUser;

    public Language Language
    {
        get { return language; }
        // On every set, even to the same value, the language is saved and the localization
        // dictionary is rebuilt.
        set
        {
            language = value;
            PlayerPrefs.SetString(ConfigString.Language, value.ToString());
            PlayerPrefs.Save();
            if (LocalizationManager.instance != null)
            {
                LocalizationManager.instance.GetDictionary(FileDownloader.LoadLanguageData());
            }
        }
    }

    void Awake()
    {
        // Only the first instance becomes Instance, survives scene loads and reads the saved
        // state.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            Load();
        }
    }

    void Start()
    {
        // InitController.Awake reset GSetting (IsFirstPlay = false); every Awake has run by now.
        GSetting.IsFirstPlay = isNewUser;
        AchievementData.Instance.Load();
        SongItemData.Instance.LoadData();
        ShopData.Instance.LoadData();
        AchievementData.Instance.LoadData();
        Configuration.instance.GameLoaded(isNewUser);
    }

    void Load()
    {
        // The gold key marks a returning user; it is written at the end of Load for a new user, so
        // the next launch reads false.
        isNewUser = !PlayerPrefs.HasKey(ConfigString.GoldKey);
        // The remote defaults are used only when the key is missing.
        Gold = PlayerPrefs.GetInt(ConfigString.GoldKey, RemoteCfg.GetInt(RemoteKey.InitGold));
        Diamon = PlayerPrefs.GetInt(ConfigString.DiamonKey, RemoteCfg.GetInt(RemoteKey.InitDiamon));
        Live = PlayerPrefs.GetInt(ConfigString.LiveKey, RemoteCfg.GetInt(RemoteKey.InitLive));
        // Ball and road ids count from 1 (ballPrefabs[id - 1], roadMaterials[id - 1]).
        CurrBall = PlayerPrefs.GetInt(ConfigString.CurrBall, 1);
        CurrRoad = PlayerPrefs.GetInt(ConfigString.CurrRoad, 1);
        LastSongId = PlayerPrefs.GetInt(ConfigString.LastSongId, -1);
        // Gifts are numbered 0 to 4, so -1 means no gift of the current round has been claimed;
        // CheckDailyGift resets the value to -1 after the last gift.
        DailyGiftReceived = PlayerPrefs.GetInt(ConfigString.DailyGiftReceived, -1);
        DailyGiftUnlocked = PlayerPrefs.GetInt(ConfigString.DailyGiftUnlocked, 0);
        lastGiftDay = PlayerPrefs.GetInt(ConfigString.CheckDailyGiftTime, -1);
        CurrentFolderPath = PlayerPrefs.GetString(ConfigString.CurrentFolderPath, "");
        IsABTest = PlayerPrefs.GetInt(ConfigString.AbTest, 0) == 1;
        IsAdsOn = PlayerPrefs.GetInt(ConfigString.AdsOn, 1) == 1;
        IsVIP = PlayerPrefs.GetInt(ConfigString.VIP, 0) == 1;
        LoadSoundConfig();
        Infinite24hLive = GetDouble(ConfigString.Infinite24hLive, 0);
        TimeResetFreeGold = GetDouble(ConfigString.TimeResetFreeGold, 0);
        TimeResetFreeDiamon = GetDouble(ConfigString.TimeResetFreeDiamon, 0);
        // With no saved value the recovery period starts now, so a missing life takes a full
        // period to come back.
        lastTimeAddLive = GetDouble(ConfigString.LastTimeAddLiveKey, DTimeToUTime(DateTime.Now));
        // Lists are stored as comma-joined ids; the defaults unlock level 0, ball 1 and road 1
        // from the start.
        UnlockedLevel = GetList(ConfigString.UnlockedLevel, "0");
        UnlockedBall = GetList(ConfigString.UnlockedBall, "1");
        UnlockedRoad = GetList(ConfigString.UnlockedRoad, "1");
        UnlockedAchievement = GetList(ConfigString.UnlockedAchievement, "");
        ReceivedAchievement = GetList(ConfigString.ReceivedAchievement, "");
        ListSongScore = new List<SongScore>();
        // Records are level:star:percent:score joined by ';', as SetSongScore writes them; e.g.
        // "3:2:87.5:1200" loads as level 3, 2 stars, 87.5 percent and score 1200, and a record
        // that does not parse throws here.
        foreach (string s in PlayerPrefs.GetString(ConfigString.SongScore, "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] f = s.Split(':');
            ListSongScore.Add(new SongScore { Level = int.Parse(f[0]), Star = int.Parse(f[1]), Percent = float.Parse(f[2], CultureInfo.InvariantCulture), Score = int.Parse(f[3]) });
        }
        // A missing or unknown saved language falls back to the system language, with two system
        // names mapped to this enum's spelling, and then to English.
        if (!Enum.TryParse(PlayerPrefs.GetString(ConfigString.Language, ""), out language))
        {
            string sys = Application.systemLanguage.ToString();
            if (sys == "Chinese")
            {
                sys = "ChineseSimplified";
            }
            else if (sys == "Russian")
            {
                sys = "Russia";
            }
            if (!Enum.TryParse(sys, out language))
            {
                language = Language.English;
            }
        }
        // Only a new user's starting values are written, so later launches read them back instead
        // of using remote defaults that may have changed.
        if (isNewUser)
        {
            PlayerPrefs.SetInt(ConfigString.GoldKey, Gold);
            PlayerPrefs.SetInt(ConfigString.DiamonKey, Diamon);
            PlayerPrefs.SetInt(ConfigString.LiveKey, Live);
            PlayerPrefs.SetString(ConfigString.Language, language.ToString());
            PlayerPrefs.Save();
        }
        // Runs the day rollover at load time, so the gift fields are current before Start and the
        // first Update.
        CheckDailyGift();
    }

    void Update()
    {
        // Called every frame, but returns at once unless the local date has changed.
        CheckDailyGift();
        int max = RemoteCfg.GetInt(RemoteKey.MaxLive);
        string countDown = "";
        if (Live < max)
        {
            double period = RemoteCfg.GetInt(RemoteKey.LiveRecoveryMinutes) * 60.0;
            double now = DTimeToUTime(DateTime.Now);
            // Counts the whole periods elapsed; e.g. with a 20-minute (1200 s) period and 3000 s
            // elapsed, n = 2, lastTimeAddLive moves on by 2400 s, and the remaining 600 s count
            // toward the next life.
            int n = (int)((now - lastTimeAddLive) / period);
            if (n > 0)
            {
                lastTimeAddLive += n * period;
                SetDouble(ConfigString.LastTimeAddLiveKey, lastTimeAddLive);
                // The new count goes through SetIntValue so it is saved, and is capped at max;
                // because it only raises Live, the infinite-life check there does not stop it.
                SetIntValue(ConfigString.LiveKey, Mathf.Min(max, Live + n));
            }
            // Checked again because the lives just added may have reached max.
            if (Live < max)
            {
                // Seconds left in the current period, rounded up and never below 0; e.g. 600 s
                // into a 1200 s period leaves 600, shown as "10:00".
                int left = Math.Max(0, (int)Math.Ceiling(lastTimeAddLive + period - now));
                countDown = (left / 60).ToString("00") + ":" + (left % 60).ToString("00");
            }
        }
        liveCountDownStr = countDown;
        if (HomeController.Instance)
        {
            HomeController.Instance.ShowLiveCountDown();
        }
    }

    /// <summary>One more gift (0..4, day 1..5) unlocks on each new day; after day 5 is claimed a new round starts.</summary>
    void CheckDailyGift()
    {
        // Local calendar day counted from the Unix epoch; any change from lastGiftDay counts as a
        // new day.
        int today = (int)(DateTime.Today - new DateTime(1970, 1, 1)).TotalDays;
        if (today == lastGiftDay) return;
        // On the very first check nothing more unlocks, since gift 0 is unlocked by default.
        if (lastGiftDay >= 0)
        {
            // Once the fifth gift is claimed, a new round starts; otherwise one more gift unlocks,
            // up to gift 4; e.g. unlocked 2 with 2 received becomes unlocked 3.
            if (DailyGiftReceived >= 4)
            {
                DailyGiftUnlocked = 0;
                DailyGiftReceived = -1;
            }
            else if (DailyGiftUnlocked < 4)
            {
                DailyGiftUnlocked++;
            }
        }
        lastGiftDay = today;
        // All three gift values are saved together so that a restart resumes the same state.
        PlayerPrefs.SetInt(ConfigString.CheckDailyGiftTime, today);
        PlayerPrefs.SetInt(ConfigString.DailyGiftUnlocked, DailyGiftUnlocked);
        PlayerPrefs.SetInt(ConfigString.DailyGiftReceived, DailyGiftReceived);
        PlayerPrefs.Save();
    }

    public static double DTimeToUTime(DateTime time)
    {
        // Converting to UTC first gives Unix seconds whatever the device's time zone.
        return (time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
    }

    public void SetIntValue(string key, int value)
    {
        // A key with no case here is still saved below, with no field changed.
        switch (key)
        {
            case ConfigString.GoldKey:
                Gold = value;
                break;
            case ConfigString.DiamonKey:
                Diamon = value;
                break;
            case ConfigString.LiveKey:
                // Infinite lives: spending a life costs nothing until the 24 hours are over.
                if (value < Live && DTimeToUTime(DateTime.Now) < Infinite24hLive) return;
                // When lives drop from max to below it, a recovery period starts now; while below
                // max the running period is kept, so spending a life does not restart the timer.
                int max = RemoteCfg.GetInt(RemoteKey.MaxLive);
                if (Live >= max && value < max)
                {
                    lastTimeAddLive = DTimeToUTime(DateTime.Now);
                    SetDouble(ConfigString.LastTimeAddLiveKey, lastTimeAddLive);
                }
                Live = value;
                break;
            case ConfigString.DailyGiftReceived:
                DailyGiftReceived = value;
                break;
            case ConfigString.DailyGiftUnlocked:
                DailyGiftUnlocked = value;
                break;
            case ConfigString.CurrBall:
                CurrBall = value;
                break;
            case ConfigString.CurrRoad:
                CurrRoad = value;
                break;
            case ConfigString.LastSongId:
                LastSongId = value;
                break;
        }
        // Not reached when the infinite-life rule returns early, so the saved count stays
        // unchanged as well.
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
        if (HomeController.Instance)
        {
            HomeController.Instance.ShowCurrency();
        }
    }

    public void SetCurrBall(int id)
    {
        SetIntValue(ConfigString.CurrBall, id);
    }

    public void SetCurrRoad(int id)
    {
        SetIntValue(ConfigString.CurrRoad, id);
    }

    public void SetLastSongId(int id)
    {
        SetIntValue(ConfigString.LastSongId, id);
    }

    public void SetCurrentFolderPath(string path)
    {
        CurrentFolderPath = path;
        // A null path is saved as an empty string while the field keeps null.
        PlayerPrefs.SetString(ConfigString.CurrentFolderPath, path ?? "");
        PlayerPrefs.Save();
    }

    public void SetADSOn(bool on)
    {
        // The banner is hidden when ads are turned off; turning ads back on does not show it here.
        if (!on && AdsManager.instance != null) AdsManager.instance.HideBanner();
        IsAdsOn = on;
        SetBool(ConfigString.AdsOn, on);
    }

    public void SetVIP(bool on)
    {
        IsVIP = on;
        SetBool(ConfigString.VIP, on);
    }

    public void SetSoundOn(bool on)
    {
        IsSoundOn = on;
        SetBool(ConfigString.SoundOn, on);
    }

    public void SetMusicOn(bool on)
    {
        IsMusicOn = on;
        SetBool(ConfigString.MusicOn, on);
    }

    public void LoadSoundConfig()
    {
        IsSoundOn = PlayerPrefs.GetInt(ConfigString.SoundOn, 1) == 1;
        IsMusicOn = PlayerPrefs.GetInt(ConfigString.MusicOn, 1) == 1;
    }

    public void SetInfinite24hLive()
    {
        // Starts a 24-hour window from now; calling it again restarts the window rather than
        // adding to it.
        Infinite24hLive = DTimeToUTime(DateTime.Now) + 24 * 3600;
        SetDouble(ConfigString.Infinite24hLive, Infinite24hLive);
    }

    public void SetTimeResetFreeGold()
    {
        // e.g. a remote value of 1 sets the reset time to now plus 86400 s.
        TimeResetFreeGold = DTimeToUTime(DateTime.Now) + RemoteCfg.GetInt(RemoteKey.DayResetFreeGold) * 86400.0;
        SetDouble(ConfigString.TimeResetFreeGold, TimeResetFreeGold);
    }

    public void SetTimeResetFreeDiamon()
    {
        TimeResetFreeDiamon = DTimeToUTime(DateTime.Now) + RemoteCfg.GetInt(RemoteKey.DayResetFreeDiamon) * 86400.0;
        SetDouble(ConfigString.TimeResetFreeDiamon, TimeResetFreeDiamon);
    }

    public void UnlockLevel(int id)
    {
        AddOnce(UnlockedLevel, ConfigString.UnlockedLevel, id);
    }

    public void UnlockBall(int id)
    {
        AddOnce(UnlockedBall, ConfigString.UnlockedBall, id);
    }

    public void UnlockRoad(int id)
    {
        AddOnce(UnlockedRoad, ConfigString.UnlockedRoad, id);
    }

    public void UnlockAchievement(int id)
    {
        AddOnce(UnlockedAchievement, ConfigString.UnlockedAchievement, id);
    }

    public void ReceiveAchievement(int id)
    {
        AddOnce(ReceivedAchievement, ConfigString.ReceivedAchievement, id);
    }

    SongScore FindScore(int level)
    {
        // SetSongScore keeps one record per level, so the first match is the only one.
        return ListSongScore.Find(s => s.Level == level);
    }

    public int GetSongBestScore(int level)
    {
        SongScore s = FindScore(level);
        // Returns -1 when the level has no record.
        return s == null ? -1 : s.Score;
    }

    public int GetSongStar(int level)
    {
        SongScore s = FindScore(level);
        return s == null ? 0 : s.Star;
    }

    public float GetSongPercent(int level)
    {
        SongScore s = FindScore(level);
        return s == null ? 0f : s.Percent;
    }

    public void SetSongScore(int level, float percent, int star, int score)
    {
        SongScore s = FindScore(level);
        if (s == null)
        {
            // The score starts at -1 so that the max below keeps the first result, even a score of
            // 0.
            s = new SongScore { Level = level, Score = -1 };
            ListSongScore.Add(s);
        }
        // Each value keeps its own best, so a record can mix plays; e.g. 80% with 3 stars, then
        // 90% with 2 stars, leaves 90% and 3 stars.
        s.Percent = Mathf.Max(s.Percent, percent);
        s.Star = Math.Max(s.Star, star);
        s.Score = Math.Max(s.Score, score);
        List<string> scores = new List<string>();
        foreach (SongScore x in ListSongScore)
        {
            // Percent uses the invariant culture to match the parse in Load; the whole list is
            // rewritten on each call.
            scores.Add(x.Level + ":" + x.Star + ":" + x.Percent.ToString(CultureInfo.InvariantCulture) + ":" + x.Score);
        }
        PlayerPrefs.SetString(ConfigString.SongScore, string.Join(";", scores));
        PlayerPrefs.Save();
    }

    static void AddOnce(List<int> list, string key, int id)
    {
        // A duplicate id is ignored, and nothing is saved for it.
        if (list.Contains(id)) return;
        list.Add(id);
        PlayerPrefs.SetString(key, string.Join(",", list));
        PlayerPrefs.Save();
    }

    static List<int> GetList(string key, string def)
    {
        List<int> list = new List<int>();
        foreach (string s in PlayerPrefs.GetString(key, def).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            // Empty entries are dropped by the split; an entry that is not a number makes
            // int.Parse throw.
            list.Add(int.Parse(s));
        }
        return list;
    }

    static void SetBool(string key, bool on)
    {
        PlayerPrefs.SetInt(key, on ? 1 : 0);
        PlayerPrefs.Save();
    }

    static double GetDouble(string key, double def)
    {
        // Reads the string form written by SetDouble; def is returned only when the key is absent.
        return PlayerPrefs.HasKey(key) ? double.Parse(PlayerPrefs.GetString(key, "0"), CultureInfo.InvariantCulture) : def;
    }

    static void SetDouble(string key, double value)
    {
        // The "R" round-trip format makes the parsed value equal the saved double; doubles go into
        // strings because PlayerPrefs stores only ints, floats and strings.
        PlayerPrefs.SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
        PlayerPrefs.Save();
    }
}
