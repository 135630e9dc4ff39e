/*
 * Holds tunable game settings keyed by RemoteKey, layering defaults, values cached in PlayerPrefs
 * and values fetched from Firebase Remote Config. Awake on the first instance fills RemoteDict
 * with defaults and overlays saved values. LoadRemoteConfig later starts a fetch; on success the
 * fetched keys are merged in and written back to PlayerPrefs. The runtime type of each default
 * (string, float or int) decides how that key is read, merged, saved and fetched through the
 * static getters, which all read the first instance's dictionary.
 */
using Facebook.MiniJSON;
using Firebase.Extensions;
using Firebase.RemoteConfig;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;


public class RemoteCfg : MonoBehaviour
{
    /// <summary>
    /// Becomes true once a fetch attempt ends, including canceled or failed ones.
    /// </summary>
    public static bool loaded = false;

    public static string DataVersion_Local = "1.0";
    public static string LanguageVersion_Local = "1.0";
    public static int ThemePrice = 100;


    public static RemoteCfg instance;
    public Dictionary<RemoteKey, System.Object> RemoteDict;
    /// <summary>
    /// Prefix for PlayerPrefs keys; e.g. FingerSpeed is stored as "rc_FingerSpeed".
    /// </summary>
    string prefix = "rc_";

    void Awake()
    {
        // The first instance survives scene loads, and later copies destroy themselves, so the
        // static getters always see one dictionary.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            InitRemoteConfig();
        }
        else if (instance != null)
        {
            Destroy(gameObject);
        }
    }

    public void InitRemoteConfig()
    {
        // The boxed type of each literal matters: CameraViewField holds an int 24, so it must be
        // read with GetInt, while FingerSensitivity's 1.5f needs GetFloat. Continues is
        // pipe-separated, so GetIntArray needs '|' as the separator.
        RemoteDict = new Dictionary<RemoteKey, object>
        {
            { RemoteKey.ConfigPath, "http://content.example/upload/DancingRoad/" },
            { RemoteKey.DataPath, "http://content.example/upload/DancingRoad/Songs/" },
            { RemoteKey.FingerSensitivity, 1.5f },
            { RemoteKey.FingerSpeed, 25f },
            { RemoteKey.CameraFollowSpeed, 0.025f },
            { RemoteKey.CameraPosX, 0f },
            { RemoteKey.CameraPosY, 11f },
            { RemoteKey.CameraPosZ, -23f },
            { RemoteKey.CameraRotX, 15f },
            { RemoteKey.CameraViewField, 24 },
            { RemoteKey.LiveRecoveryMinutes, 2 },
            { RemoteKey.AdsTime, 2f },
            { RemoteKey.OpenAllLevels, 0 },
            { RemoteKey.ContinuePassByShowAds, 3 },
            { RemoteKey.ShowAdsEndGame, 0 },
            { RemoteKey.Continues, "2|3|4|5|6" },
            { RemoteKey.MaxLive, 12 },
            { RemoteKey.ContinueWaitTime, 3 },
            { RemoteKey.StartShowContinueOnlyDiamon, 3 },
            { RemoteKey.ActiveTryPlay, 1 },
            { RemoteKey.TryPlayPerAds, 2 },
            { RemoteKey.DayResetFreeGold, 1 },
            { RemoteKey.DayResetFreeDiamon, 1 },
            { RemoteKey.DiamonDailyStart, 5 },
            { RemoteKey.DiamonDailyStep, 1 },
            { RemoteKey.DiamonDailyFiveStart, 15 },
            { RemoteKey.DiamonDailyFiveEnd, 20 },
            { RemoteKey.AdsOpenMisteryBox, 1 },
            { RemoteKey.AdsDoubleMisteryBox, 1 },
            { RemoteKey.InitGold, 100 },
            { RemoteKey.InitDiamon, 10 },
            { RemoteKey.InitLive, 12 },

            { RemoteKey.MisteryMinGold, 12 },
            { RemoteKey.MisteryMaxGold, 12 },
            { RemoteKey.MisteryMinDiamon, 12 },
            { RemoteKey.MisteryMaxDiamon, 12 },
            { RemoteKey.MisteryMinLive, 12 },
            { RemoteKey.MisteryMaxLive, 12 }

        };

        // Saved values override the defaults before any fetch; a key never saved keeps its
        // default.
        LoadFromPrefs();
    }

    public void LoadRemoteConfig()
    {
        FetchDataAsync();
    }

    public void EndLoad()
    {
        loaded = true;
    }

    Task FetchDataAsync()
    {
        Debug.Log("Fetching data...");
        // TimeSpan.Zero allows no cached result, so every call asks the server, subject to
        // Firebase throttling.
        Task fetchTask = FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero);
        // FetchComplete runs on Unity's main thread, which the PlayerPrefs calls it makes require.
        return fetchTask.ContinueWithOnMainThread(FetchComplete);
    }

    void FetchComplete(Task fetchTask)
    {
        if (fetchTask.IsCanceled)
        {
            Debug.Log("Fetch canceled.");
        }
        else if (fetchTask.IsFaulted)
        {

            Debug.Log("Fetch encountered an error.");
        }
        else if (fetchTask.IsCompleted)
        {
            Debug.Log("Fetch completed successfully!");
        }

        // The outcome comes from FirebaseRemoteConfig.Info, not from the task state logged above.
        var info = FirebaseRemoteConfig.Info;
        switch (info.LastFetchStatus)
        {
            case LastFetchStatus.Success:
                // Activation makes the fetched values visible to Keys and GetValue before the
                // merge.
                FirebaseRemoteConfig.ActivateFetched();

                MergeAllKeys();

                SaveToPrefs();

                Debug.Log(string.Format("Remote data loaded and ready (last fetch time {0}).",
                                         info.FetchTime));
                break;
            case LastFetchStatus.Failure:
                switch (info.LastFetchFailureReason)
                {
                    case FetchFailureReason.Error:
                        Debug.Log("Fetch failed for unknown reason");
                        break;
                    case FetchFailureReason.Throttled:
                        Debug.Log(
                          "Fetch throttled until " + info.ThrottledEndTime);
                        break;
                }
                break;
            case LastFetchStatus.Pending:
                Debug.Log("Latest Fetch call still pending.");
                break;
        }

        // Reached whatever the fetch status.
        EndLoad();
    }

    void SaveToPrefs()
    {
        foreach (var item in RemoteDict)
        {
            // Values of any other type are not saved.
            if (item.Value is string)
            {
                PlayerPrefs.SetString(prefix + item.Key.ToString(), item.Value.ToString());
            }
            else if (item.Value is float)
            {
                PlayerPrefs.SetFloat(prefix + item.Key.ToString(), (float)item.Value);
            }
            else if (item.Value is int)
            {
                PlayerPrefs.SetInt(prefix + item.Key.ToString(), (int)item.Value);
            }
        }

        PlayerPrefs.Save();
    }

    void LoadFromPrefs()
    {
        // The keys are copied because assigning to RemoteDict while enumerating its own Keys would
        // throw.
        var keys = new List<RemoteKey>(RemoteDict.Keys);

        foreach (var item in keys)
        {
            if (RemoteDict[item] is string)
            {
                RemoteDict[item] = PlayerPrefs.GetString(prefix + item.ToString(), RemoteDict[item] as string);
            }
            else if (RemoteDict[item] is float)
            {
                RemoteDict[item] = PlayerPrefs.GetFloat(prefix + item.ToString(), (float)RemoteDict[item]);
            }
            else if (RemoteDict[item] is int)
            {
                RemoteDict[item] = PlayerPrefs.GetInt(prefix + item.ToString(), (int)RemoteDict[item]);
            }
        }
    }

    public void MergeAllKeys()
    {
        var keys = FirebaseRemoteConfig.Keys;

        foreach (var item in keys)
        {
            // A key containing "Settings" holds a JSON object whose fields map to RemoteKey names
            // by prefixing what remains; e.g. "CameraSettings" with {"PosX": 2} targets
            // CameraPosX.
            if (item.Contains("Settings"))
            {
                var jsonDict =
                (Dictionary<string, object>)Json.Deserialize(FirebaseRemoteConfig.GetValue(item).StringValue);

                MergePreKeys(jsonDict, item.Replace("Settings", string.Empty));
            }
            else
            {
                try
                {
                    // Enum.Parse throws for names not in RemoteKey, and RemoteDict[k] throws for
                    // enum values without a default; both are logged and skipped.
                    var k = (RemoteKey)Enum.Parse(typeof(RemoteKey), item);

                    if (RemoteDict[k] is string)
                    {
                        RemoteDict[k] = FirebaseRemoteConfig.GetValue(item).StringValue;
                    }
                    else if (RemoteDict[k] is float)
                    {
                        // Remote numbers come back as double or long and are narrowed to the type
                        // the default fixed.
                        RemoteDict[k] = (float)FirebaseRemoteConfig.GetValue(item).DoubleValue;
                    }
                    else if (RemoteDict[k] is int)
                    {
                        RemoteDict[k] = (int)FirebaseRemoteConfig.GetValue(item).LongValue;
                    }
                }
                catch (Exception)
                {
                    Debug.Log("Invalid key: " + item);
                }
            }



        }
    }

    public void MergePreKeys(Dictionary<string, object> jsonDict, string pre)
    {
        foreach (var item in jsonDict)
        {
            try
            {
                var k = (RemoteKey)Enum.Parse(typeof(RemoteKey), pre + item.Key);

                if (RemoteDict[k] is string)
                {
                    RemoteDict[k] = item.Value.ToString();
                }
                else if (RemoteDict[k] is float)
                {
                    // Values go through their text form; e.g. a JSON 1.5 sent for an int key makes
                    // int.Parse throw, and the key keeps its previous value.
                    RemoteDict[k] = float.Parse(item.Value.ToString());
                }
                else if (RemoteDict[k] is int)
                {
                    RemoteDict[k] = int.Parse(item.Value.ToString());
                }
            }
            catch (Exception e)
            {
                Debug.Log("Invalid key: " + pre + item.Key);

                Debug.Log("ex: " + e);
            }
        }
    }

    public static string GetString(RemoteKey key)
    {
        // A key holding a non-string gives null here, and a missing key throws.
        return instance.RemoteDict[key] as string;
    }

    public static float GetFloat(RemoteKey key)
    {
        // Unboxing must match exactly: a key holding an int throws InvalidCastException here.
        return (float)instance.RemoteDict[key];
    }

    public static int GetInt(RemoteKey key)
    {
        return (int)instance.RemoteDict[key];
    }

    public static bool GetBool(RemoteKey key)
    {
        // Only 1 counts as true; 0, 2 and -1 are all false.
        return (GetInt(key) == 1) ? true : false;

    }

    public static int[] GetIntArray(RemoteKey key, char separator = ',', int[] def = null)
    {
        try
        {
            // E.g. "2|3|4|5|6" split on '|' gives {2,3,4,5,6}; with the default ',' the whole
            // string fails int.Parse and def is returned.
            var arr = GetString(key).Split(separator);

            int[] res = new int[arr.Length];

            for (int i = 0; i < arr.Length; i++)
            {
                res[i] = int.Parse(arr[i]);
            }

            return res;

        }
        catch (Exception e)
        {
            Debug.Log("ex: " + e);

            // def is null unless the caller passes one.
            return def;
        }
    }

    public static float[] GetFloatArray(RemoteKey key, char separator = ',', float[] def = null)
    {
        try
        {
            var arr = GetString(key).Split(separator);

            float[] res = new float[arr.Length];

            for (int i = 0; i < arr.Length; i++)
            {
                res[i] = float.Parse(arr[i]);
            }

            return res;

        }
        catch (Exception e)
        {
            Debug.Log("ex: " + e);

            return def;
        }
    }

    public static string[] GetStringArray(RemoteKey key)
    {
        // The string must be a JSON object; its values are returned in the dictionary's
        // enumeration order and its keys are dropped.
        var jsonDict =
            (Dictionary<string, object>)Json.Deserialize(GetString(key));

        string[] result = new string[jsonDict.Count];

        int i = 0;
        foreach (var item in jsonDict)
        {
            result[i] = item.Value.ToString();
            i++;
        }

        return result;
    }

}
