/*
 * Achievement holds one row of the achievement config: id, name, the counter type it watches, the
 * threshold, and the reward currency and amount. AchievementData is a scene singleton that loads
 * those rows from a CSV in the persistent path into GSetting.ListAchievement. When that file is
 * missing or fails to parse, it first copies it from the streaming path and tries again. It also
 * keeps one progress counter per AchievementType, stored in PlayerPrefs. SetInt updates a counter,
 * saves every counter, unlocks and queues each not-yet-unlocked row whose threshold is reached,
 * and LateUpdate turns the queue into an on-screen notice when showing is allowed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#region Achievement
/// <summary>
/// Serializable, so Unity can show and store it in the inspector; the parameterless constructor
/// leaves every field at its default.
/// </summary>
[System.Serializable]
public class Achievement
{
    public int Id;
    public string Name;

    public AchievementType Condition;
    public int ConditionValue;

    public Currency EarnType;
    public int Earn;

    public Achievement()
    {

    }

    /// <summary>
    /// Expects at least six fields in the CSV column order Id, Name, Condition, ConditionValue,
    /// EarnType, Earn. int.Parse and Enum.Parse throw on a malformed field, and LoadData relies on
    /// that exception to trigger its recopy.
    /// </summary>
    public Achievement(string[] strs)
    {
        Id = int.Parse(strs[0]);
        Name = strs[1];
        // The enum name in the file must match a member name exactly, because this overload of
        // Enum.Parse is case-sensitive.
        Condition = (AchievementType)System.Enum.Parse(typeof(AchievementType), strs[2]);
        ConditionValue = int.Parse(strs[3]);

        EarnType =(Currency) System.Enum.Parse(typeof(Currency), strs[4]);
        Earn = int.Parse(strs[5]);
    }
}

#endregion

public class AchievementData : MonoBehaviour
{
    public static AchievementData Instance;
    /// <summary>
    /// Maps each counter type to a boxed value; the runtime type of the box (string, float or int)
    /// decides which PlayerPrefs call saves and loads it.
    /// </summary>
    Dictionary<AchievementType, object> allAchievement;

    /// <summary>
    /// PlayerPrefs key prefix, so the GET_SCORE counter is stored under "achi-GET_SCORE".
    /// </summary>
    const string prefix = "achi-";

    /// <summary>
    /// Achievements unlocked since the last notice, drained by LateUpdate.
    /// </summary>
    public List<Achievement> needShowAchievement;
    public bool isCanShowAchievement = true;

    void Awake()
    {
        if (Instance == null) { Instance = this; }
        // Counters are filled with defaults here, before Load can read saved values over them.
        InitCounters();
        needShowAchievement = new List<Achievement>();
    }

    public void LoadData()
    {
        // The persistent copy is the one read and written; the streaming copy is only a source for
        // restoring it.
        if (!System.IO.File.Exists(UISupport.GetPersistentPath() + "achievementconfig.csv"))
        {
            UISupport.Instance.CopyFile(UISupport.GetStreamingPath() + "achievementconfig.csv", UISupport.GetPersistentPath() + "achievementconfig.csv");
            // Returns at once and retries through the coroutine instead of reading in the same
            // call.
            StartCoroutine(_LoadData());
            return;
        }
        try
        {
            // The list is recreated on every attempt, so rows from a failed read are dropped
            // before the retry.
            GSetting.ListAchievement = new List<Achievement>();
            using (System.IO.StreamReader sr = new System.IO.StreamReader(UISupport.GetPersistentPath() + "achievementconfig.csv"))
            {
                string line;
                int cnt = 0;
                // Reading stops at end of file or at the first empty line, so any rows after a
                // blank line are ignored.
                while ((line = sr.ReadLine()) != null && line != string.Empty)
                {
                    // cnt 0 is the header line written by SaveData, so it is skipped.
                    if (cnt != 0)
                    {
                        string[] strs = line.Split(',');
                        Achievement item = new Achievement(strs);
                        GSetting.ListAchievement.Add(item);
                    }

                    ++cnt;
                }
            }
            Debug.Log("Loaded " + GSetting.ListAchievement.Count + " achievement item");

            if (InitController.Instance != null)
            {
                // Only a fully parsed file sets the loading flag on InitController.
                InitController.Instance.loadedAchievementData = true;
            }

        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
            // A file that throws while parsing is replaced with the streaming copy and loaded
            // again after the delay.
            System.IO.File.Delete(UISupport.GetPersistentPath() + "achievementconfig.csv");
            UISupport.Instance.CopyFile(UISupport.GetStreamingPath() + "achievementconfig.csv", UISupport.GetPersistentPath() + "achievementconfig.csv");
            StartCoroutine(_LoadData());
            return;
        }
    }

    IEnumerator _LoadData()
    {
        // WaitForSeconds counts scaled game time, then the whole LoadData path runs again.
        yield return new WaitForSeconds(0.5f);
        LoadData();
    }

    public void SaveData()
    {
        // An empty list, as before any load, never overwrites the file on disk.
        if (GSetting.ListAchievement.Count == 0)
        {
            return;
        }
        if (System.IO.File.Exists(UISupport.GetPersistentPath() + "achievementconfig.csv"))
        {
            System.IO.File.Delete(UISupport.GetPersistentPath() + "achievementconfig.csv");
        }
        string words = string.Empty;
        // Header and field order mirror the Achievement constructor, so the saved file loads back
        // the same way, for example "3,Name,GET_SCORE,1000,GOLD,50".
        words += "Id,Name,Condition,ConditionValue,EarnType,Earn\n";

        for (int i = 0; i < GSetting.ListAchievement.Count; ++i)
        {
            string line = GSetting.ListAchievement[i].Id + ","
                 + GSetting.ListAchievement[i].Name + ","
                 + GSetting.ListAchievement[i].Condition.ToString() + ","
                 + GSetting.ListAchievement[i].ConditionValue.ToString() + ","
                 + GSetting.ListAchievement[i].EarnType.ToString() + ","
                 + GSetting.ListAchievement[i].Earn.ToString();
            words += (line + "\n");
        }
        System.IO.File.WriteAllText(UISupport.GetPersistentPath() + "achievementconfig.csv", words);
    }

    /// <summary>
    /// Replaces the zero defaults with any counters saved earlier.
    /// </summary>
    public void Load()
    {
        LoadFromPrefs();
    }

    /// <summary>
    /// Writes the current counters, the zero defaults if nothing was loaded, to PlayerPrefs.
    /// </summary>
    public void InitSave()
    {
        SaveToPrefs();
    }

    void InitCounters()
    {
        // Every counter starts as a boxed int 0, so all of them go through the int branches of
        // SaveToPrefs and LoadFromPrefs. GetInt on a type not listed here throws
        // KeyNotFoundException.
        allAchievement = new Dictionary<AchievementType, object>
        {
            {AchievementType.FIRST_CONNECT_SOCIAL, 0 },
            {AchievementType.TURN_ON_NOTIFICATION, 0 },
            {AchievementType.SHARE_SONG, 0 },
            {AchievementType.RATE_FIVE_STAR, 0 },


            {AchievementType.GET_SCORE, 0 },
            {AchievementType.THREE_STAR, 0 },
            {AchievementType.TOTAL_STAR, 0 },
            {AchievementType.OPEN_MYSTERY, 0 },
            {AchievementType.COLLECT_GOLD, 0 },

            {AchievementType.UNLOCK_SONG_BY_GOLD, 0 },
            {AchievementType.UNLOCK_SONG_BY_DIAMOND, 0 },
            {AchievementType.UNLOCK_SONG_BY_ADS, 0 },
            {AchievementType.BUY_BALL, 0 },
            {AchievementType.BUY_ROAD, 0 },

            {AchievementType.REVIVE, 0 },
            {AchievementType.TWO_STAR_SONGID, 0 },
            {AchievementType.THREE_STAR_SONGID, 0 },
            {AchievementType.PLAY_SONG_COUNT, 0 },
            {AchievementType.SPEND_LIVE, 0 },


            {AchievementType.SONG_START, 0 },
            {AchievementType.SONG_END, 0 },
            





        };
    }

    void SaveToPrefs()
    {
        // Writes every counter on each call and flushes with PlayerPrefs.Save, so each SetInt
        // costs a full save.
        foreach (var pair in allAchievement)
        {
            if (pair.Value is string)
            {
                PlayerPrefs.SetString(prefix + pair.Key.ToString(), pair.Value.ToString());
            }
            else if (pair.Value is float)
            {
                PlayerPrefs.SetFloat(prefix + pair.Key.ToString(), (float)pair.Value);
            }
            else if (pair.Value is int)
            {
                PlayerPrefs.SetInt(prefix + pair.Key.ToString(), (int)pair.Value);
            }
        }

        PlayerPrefs.Save();
        Debug.Log("Save achievement data done!");
    }

    void LoadFromPrefs()
    {
        // Keys are copied first because assigning dictionary values while enumerating the
        // dictionary itself would invalidate the enumerator.
        List<AchievementType> keys = new List<AchievementType>(allAchievement.Keys);


        foreach (var key in keys)
        {
            if (allAchievement[key] is string)
            {
                // The value already in memory is passed as the default, so a key never saved keeps
                // its zero.
                allAchievement[key] = PlayerPrefs.GetString(prefix + key.ToString(), allAchievement[key] as string);
            }
            else if (allAchievement[key] is float)
            {
                allAchievement[key] = PlayerPrefs.GetFloat(prefix + key.ToString(), (float)allAchievement[key]);
            }
            else if (allAchievement[key] is int)
            {
                allAchievement[key] = PlayerPrefs.GetInt(prefix + key.ToString(), (int)allAchievement[key]);
            }
        }
        Debug.Log("Load achievement data done!");
    }

    #region static funcion
    public static int GetInt(AchievementType key)
    {
        // The cast assumes the stored box is an int, as every SetInt and the defaults leave it.
        return (int)Instance.allAchievement[key];
    }
    public static void SetInt(AchievementType key, int value)
    {
        // The indexer sets the value, and adds the key if it is not in the dictionary yet.
        Instance.allAchievement[key] = value;
        Instance.SaveToPrefs();

        // One call can unlock several rows that share the same condition. For example, rows with
        // thresholds 1 and 3 both unlock when value 3 arrives.
        for (int i = 0; i < GSetting.ListAchievement.Count; ++i)
        {
            // Rows already unlocked are skipped, which depends on ShowAchievementEarn recording
            // the id through UnlockAchievement.
            if (!PlayerData.Instance.UnlockedAchievement.Contains(GSetting.ListAchievement[i].Id))
            {
                // Uses >=, so reaching the threshold exactly is enough to unlock.
                if (key == GSetting.ListAchievement[i].Condition && value >= GSetting.ListAchievement[i].ConditionValue)
                {
                    Instance.ShowAchievementEarn(GSetting.ListAchievement[i]);
                }
            }
        }

        // The two song counters also report the currently selected song to analytics, whatever
        // value was passed.
        switch (key)
        {
            case AchievementType.SONG_START:
                AnalyticHelper.Song_Start(GSetting.ListSong[GSetting.SelectedId]);
                break;
            case AchievementType.SONG_END:
                AnalyticHelper.Song_End(GSetting.ListSong[GSetting.SelectedId]);
                break;
        }


    }
    #endregion

    #region Demo for other class only
    /// <summary>
    /// Unlocking only marks the achievement and queues a notice; the reward is granted later by the
    /// claim button in AchievementObject.
    /// </summary>
    void ShowAchievementEarn(Achievement achievement)
    {
        PlayerData.Instance.UnlockAchievement(achievement.Id);
        Debug.Log("Unlock Achievement: " + achievement.Name);
        needShowAchievement.Add(achievement);
    }
    #endregion

    void LateUpdate()
    {
        // At most one notice per frame while allowed. Showing a notice clears the flag, and it
        // stays off until something sets it true again.
        if (isCanShowAchievement && needShowAchievement.Count > 0)
        {
            isCanShowAchievement = false;
            if (needShowAchievement.Count == 1)
            {
                // A single unlock shows that achievement, while two or more pass null instead of
                // one item.
                UISupport.Instance.ShowAchievementNotice(needShowAchievement[0]);
            }
            else
            {
                UISupport.Instance.ShowAchievementNotice(null);
            }
            needShowAchievement.Clear();
        }

        // Control if in PlayScene => Disable CanShowAchievement flag
        // else if out PlayScene => Enable CanShowAchievement flag
        if (GameController.Instance &&
            GameController.Instance.isPlaying &&
            isCanShowAchievement)
        {
            isCanShowAchievement = false;
        }

        // if isCanShowAchievement == false
        // and HomeController != null ==> then enable
        if (HomeController.Instance && !isCanShowAchievement)
        {
            isCanShowAchievement = true;
        }
    }

    #region Common function
    /// <summary>
    /// Maps a condition type to an atlas sprite name; types with no case, such as SONG_START and
    /// SONG_END, fall to the default.
    /// </summary>
    public Sprite GetSprite(AchievementType type)
    {
        Sprite res = null;
        switch (type)
        {
            case AchievementType.FIRST_CONNECT_SOCIAL:
                res = UISupport.Instance.uiAtlas.GetSprite("achi_15");
                break;
            case AchievementType.TURN_ON_NOTIFICATION:
                res = UISupport.Instance.uiAtlas.GetSprite("achi_13");
                break;
            case AchievementType.SHARE_SONG:
                res = UISupport.Instance.uiAtlas.GetSprite("achi_14");
                break;
            case AchievementType.RATE_FIVE_STAR:
                res = UISupport.Instance.uiAtlas.GetSprite("achi_18");
                break;


            case AchievementType.GET_SCORE:
                res = UISupport.Instance.uiAtlas.GetSprite("achi_17");
                break;
            case AchievementType.THREE_STAR:
                res = UISupport.Instance.uiAtlas.GetSprite("achi_1");
                break;
            case AchievementType.TOTAL_STAR:
                res = UISupport.Instance.uiAtlas.GetSprite("achi_3");
                break;
            case AchievementType.OPEN_MYSTERY:
                res = UISupport.Instance.uiAtlas.GetSprite("icon_giftbox");
                break;
            case AchievementType.COLLECT_GOLD:
                res = UISupport.Instance.uiAtlas.GetSprite("icon_gold");
                break;

            case AchievementType.UNLOCK_SONG_BY_GOLD:
                res = UISupport.Instance.uiAtlas.GetSprite("icon_cd");
                break;
            case AchievementType.UNLOCK_SONG_BY_DIAMOND:
                res = UISupport.Instance.uiAtlas.GetSprite("icon_cd");
                break;
            case AchievementType.UNLOCK_SONG_BY_ADS:
                res = UISupport.Instance.uiAtlas.GetSprite("icon_cd");
                break;
            case AchievementType.BUY_BALL:
                res = UISupport.Instance.uiAtlas.GetSprite("achi_7");
                break;
            case AchievementType.BUY_ROAD:
                res = UISupport.Instance.uiAtlas.GetSprite("achi_8");
                break;

            case AchievementType.REVIVE:
                res = UISupport.Instance.uiAtlas.GetSprite("achi_4");
                break;
            case AchievementType.TWO_STAR_SONGID:
                res = UISupport.Instance.uiAtlas.GetSprite("achi_0");
                break;
            case AchievementType.THREE_STAR_SONGID:
                res = UISupport.Instance.uiAtlas.GetSprite("achi_0");
                break;
            case AchievementType.PLAY_SONG_COUNT:
                res = UISupport.Instance.uiAtlas.GetSprite("achi_5");
                break;
            case AchievementType.SPEND_LIVE:
                res = UISupport.Instance.uiAtlas.GetSprite("icon_live");
                break;

            default:
                res = UISupport.Instance.uiAtlas.GetSprite("achi_0");
                break;
        }
        return res;
    }


    #endregion
}
