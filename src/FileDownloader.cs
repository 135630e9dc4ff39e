/*
 * Fetches a song's .mp3 and .bin files into the device's persistent Songs folder, and loads three
 * online CSV configs (songs, shop items, achievements) into the shared lists in GSetting.
 * PrepareData decides whether a song's local files can be kept. If not, DownloadData deletes them
 * and starts _DownloadData, which fetches both files one after the other, stores them at
 * LocalPath, copies the online Version into the local song and tells the UI. GetOnlineConfigFile
 * starts the three config coroutines at once. Each one writes its download to a temporary CSV,
 * parses it without the header row, deletes the file and merges the rows.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Collections.Generic;

public class FileDownloader : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance's Awake; later instances leave it unchanged, so the first one
    /// stays the static entry point.
    /// </summary>
    public static FileDownloader Instance;
    public const string binExt = ".bin";
    public const string mp3Ext = ".mp3";
    public const string languageFileName = "Localization";

    private void Awake()
    {
        if (FileDownloader.Instance == null)
        {
            FileDownloader.Instance = this;
        }
    }

    /// <summary>
    /// Empties the online lists before starting the three coroutines, so PrepareData sees no online
    /// entries, and checks no versions, until GetListSongOnline finishes. The coroutines run at the
    /// same time and may finish in any order.
    /// </summary>
    public void GetOnlineConfigFile()
    {
        GSetting.ListSongOnline = new List<Song>();
        GSetting.ListShopItemOnline = new List<ShopItem>();
        GSetting.ListAchievementOnline = new List<Achievement>();

        this.StartCoroutine(this.GetListSongOnline());
        this.StartCoroutine(this.GetListShopOnline());
        this.StartCoroutine(this.GetListAchievementOnline());
    }

    /// <summary>
    /// Holds the request most recently started by _DownloadData. It is replaced between the mp3 and
    /// bin downloads, so progress starts again from 0 for the second file.
    /// </summary>
    private WWW www;

    /// <summary>
    /// Returns 0 before any song download has begun; otherwise returns the 0–1 progress of the
    /// current request.
    /// </summary>
    public float GetProgress()
    {
        if (www != null)
        {
            return www.progress;
        }
        return 0f;
    }

    /// <summary>
    /// Downloads when either file is missing, when the mp3 is under 5 * 1024 = 5120 bytes, or when
    /// an online entry with the same Level has a different Version. Otherwise it reports completion
    /// at once, but only in the scenes "1.Home" and "2.Game". Index must be valid for ListSong,
    /// because LocalPath indexes it before DownloadData's range check.
    /// </summary>
    public void PrepareData(int index)
    {
        if (!File.Exists(FileDownloader.LocalPath(index, FileDownloader.mp3Ext)) || !File.Exists(FileDownloader.LocalPath(index, FileDownloader.binExt)))
        {
            this.DownloadData(index);
        }
        else if (new FileInfo(FileDownloader.LocalPath(index, FileDownloader.mp3Ext)).Length < 5 * 1024)
        {
            this.DownloadData(index);
        }
        else
        {
            // Records whether any online entry matches this song's Level. With no match the local
            // files are kept as they are.
            bool isHave = false;
            for (int i = 0; i < GSetting.ListSongOnline.Count; i++)
            {
                if (GSetting.ListSongOnline[i].Level == GSetting.ListSong[index].Level)
                {
                    isHave = true;
                    // Every online entry with a matching Level is checked, so several matches can
                    // call DownloadData or LoadResourceDone more than once.
                    if (GSetting.ListSongOnline[i].Version != GSetting.ListSong[index].Version)
                    {
                        this.DownloadData(index);
                    }
                    else if (Application.loadedLevelName == "1.Home" || Application.loadedLevelName == "2.Game")
                    {
                        UISupport.Instance.LoadResourceDone();
                    }
                }
            }
            if (!isHave)
            {
                if (Application.loadedLevelName == "1.Home" || Application.loadedLevelName == "2.Game")
                {
                    UISupport.Instance.LoadResourceDone();
                }
            }
        }
    }

    /// <summary>
    /// An index outside ListSong returns at once, and no completion callback fires.
    /// </summary>
    private void DownloadData(int index)
    {
        if (index > GSetting.ListSong.Count - 1 || index < 0)
        {
            return;
        }

        //delete old version
        if (File.Exists(LocalPath(index, mp3Ext)))
        {
            File.Delete(LocalPath(index, mp3Ext));
        }

        if (File.Exists(LocalPath(index, binExt)))
        {
            File.Delete(LocalPath(index, binExt));
        }

        // The old files are deleted before the coroutine starts. A failed request therefore leaves
        // the file missing, and the next PrepareData call downloads it again.
        this.StartCoroutine(_DownloadData(index));
    }

    private IEnumerator _DownloadData(int index)
    {
        //**************MP3
        string path = string.Empty;
        // Level 0 is read from the packaged streaming assets under Songs/; other levels come from
        // the remote data path. Replace removes any .mp3 already in Path before the extension is
        // added, e.g. "abc.mp3" becomes ".../Songs/abc.mp3".
        if (GSetting.ListSong[index].Level == 0)
        {
            path = FileDownloader.GetStreamingPath() + "Songs/" + GSetting.ListSong[index].Path.Replace(mp3Ext, string.Empty) + mp3Ext;
        }
        else
        {
            path = RemotePath(index, mp3Ext);
            Debug.Log(path);
        }
        // yield return on a WWW suspends the coroutine until the request completes.
        www = new WWW(path);
        yield return www;

        // On error the response is only logged and nothing is written; the bin download still goes
        // ahead.
        if (www.error != null)
        {
            Debug.Log(www.error);
        }
        else
        {
            File.WriteAllBytes(LocalPath(index, mp3Ext), www.bytes);
        }

        //**************BIN
        if (GSetting.ListSong[index].Level == 0)
        {
            path = FileDownloader.GetStreamingPath() + "Songs/" + GSetting.ListSong[index].Path.Replace(mp3Ext, string.Empty) + binExt;
        }
        else
        {
            path = RemotePath(index, binExt);
        }

        // Reusing the shared field lets GetProgress follow the bin request from here on.
        www = new WWW(path);
        yield return www;

        if (www.error != null)
        {
            Debug.Log(www.error);
        }
        else
        {
            File.WriteAllBytes(LocalPath(index, binExt), www.bytes);
        }

        // The Version is copied whether or not either request succeeded. A missing file still
        // triggers a new download in PrepareData, which checks file existence before versions.
        for(int i=0;i<GSetting.ListSongOnline.Count;i++)
        {
            if(GSetting.ListSongOnline[i].Level == GSetting.ListSong[index].Level)
            {
                GSetting.ListSong[index].Version = GSetting.ListSongOnline[i].Version;
                SongItemData.Instance.SaveData();
            }
        }

        // The completion signal goes out only in the home and game scenes, matching PrepareData.
        if (Application.loadedLevelName == "1.Home" || Application.loadedLevelName == "2.Game")
        {
            UISupport.Instance.LoadResourceDone();
        }
    }

    /// <summary>
    /// Joins the remote DataPath, the song Path without any .mp3 and the given extension. Any type
    /// other than mp3Ext or binExt, including the default empty string, returns an empty string.
    /// </summary>
    public static string RemotePath(int index, string type = "")
    {
        string path = string.Empty;
        switch (type)
        {
            case mp3Ext:
                path = RemoteCfg.GetString(RemoteKey.DataPath) + GSetting.ListSong[index].Path.Replace(mp3Ext, string.Empty) + mp3Ext;
                break;
            case binExt:
                path = RemoteCfg.GetString(RemoteKey.DataPath) + GSetting.ListSong[index].Path.Replace(mp3Ext, string.Empty) + binExt;
                break;
            default:
                break;
        }
        return path;
    }

    /// <summary>
    /// Builds the path under persistentDataPath/Songs and throws ArgumentException if the song
    /// Path, once normalized by GetFullPath, lands outside that folder, e.g. a Path of "../x".
    /// songsDir ends in a separator, so a sibling folder such as Songs2 does not pass the ordinal
    /// prefix check.
    /// </summary>
    public static string LocalPath(int index, string ext)
    {
        string songsDir = Path.GetFullPath(Application.persistentDataPath + "/Songs/");
        string path = Application.persistentDataPath + "/Songs/" + GSetting.ListSong[index].Path.Replace(mp3Ext, string.Empty) + ext;
        if (!Path.GetFullPath(path).StartsWith(songsDir, StringComparison.Ordinal))
        {
            throw new ArgumentException("Song path points outside the songs folder: " + GSetting.ListSong[index].Path);
        }
        return path;
    }

    /// <summary>
    /// Replaces ListSongOnline with rows from the remote song CSV, then merges them into ListSong
    /// by Level. Unknown levels are added as new songs and known ones have their fields
    /// overwritten. Version is not copied here in either case, so a local Version changes only in
    /// _DownloadData.
    /// </summary>
    private IEnumerator GetListSongOnline()
    {
        string path = RemoteCfg.GetString(RemoteKey.ConfigPath) + GSetting.SONG_CONFIG_FILE;
        WWW dl = new WWW(path);
        yield return dl;
        if (dl.error == null)
        {
            try
            {
                string _SongOnlinePath = UISupport.GetPersistentPath() + "songconfig_online.csv";
                File.WriteAllBytes(_SongOnlinePath, dl.bytes);

                GSetting.ListSongOnline = new List<Song>();

                using (StreamReader sr = new StreamReader(_SongOnlinePath))
                {
                    string line;
                    int lineCount = 0;
                    // Reading stops at end of file or at the first empty line; the first line is
                    // the header and is skipped.
                    while ((line = sr.ReadLine()) != null && line != string.Empty)
                    {
                        if (lineCount != 0)
                        {
                            // Each row is split on commas, and the field array goes straight to
                            // the Song constructor.
                            string[] SongFileParams = line.Split(',');
                            Song song = new Song(SongFileParams);
                            GSetting.ListSongOnline.Add(song);
                        }
                        lineCount++;
                    }
                }

                // The temporary copy exists only so StreamReader can read it, and it is removed
                // once parsed.
                File.Delete(_SongOnlinePath);

                for (int index = 0; index < GSetting.ListSongOnline.Count; index++)
                {
                    // A result of -1 means no local song has this Level yet.
                    int localIndex = SongItemData.Instance.GetIndexByLevel(GSetting.ListSongOnline[index].Level);
                    if (localIndex == -1)
                    {
                        Song song = new Song();
                        song.Level = GSetting.ListSongOnline[index].Level;
                        song.Name = GSetting.ListSongOnline[index].Name;
                        song.PriceType = GSetting.ListSongOnline[index].PriceType;
                        song.Path = GSetting.ListSongOnline[index].Path;
                        song.Price = GSetting.ListSongOnline[index].Price;
                        song.Velocity = GSetting.ListSongOnline[index].Velocity;
                        song.BoxPercent1 = GSetting.ListSongOnline[index].BoxPercent1;
                        song.BoxPercent2 = GSetting.ListSongOnline[index].BoxPercent2;
                        song.BoxPercent3 = GSetting.ListSongOnline[index].BoxPercent3;
                        song.MaxBox = GSetting.ListSongOnline[index].MaxBox;
                        song.Theme = GSetting.ListSongOnline[index].Theme;

                        GSetting.ListSong.Add(song);
                        // ListSong is sorted after each addition, so GetIndexByLevel is called
                        // again on every pass rather than relying on earlier positions.
                        SongItemData.Instance.Sort();
                    }
                    else
                    {
                        GSetting.ListSong[localIndex].Name = GSetting.ListSongOnline[index].Name;
                        GSetting.ListSong[localIndex].PriceType = GSetting.ListSongOnline[index].PriceType;
                        GSetting.ListSong[localIndex].Path = GSetting.ListSongOnline[index].Path;
                        GSetting.ListSong[localIndex].Price = GSetting.ListSongOnline[index].Price;
                        GSetting.ListSong[localIndex].Velocity = GSetting.ListSongOnline[index].Velocity;
                        GSetting.ListSong[localIndex].BoxPercent1 = GSetting.ListSongOnline[index].BoxPercent1;
                        GSetting.ListSong[localIndex].BoxPercent2 = GSetting.ListSongOnline[index].BoxPercent2;
                        GSetting.ListSong[localIndex].BoxPercent3 = GSetting.ListSongOnline[index].BoxPercent3;
                        GSetting.ListSong[localIndex].MaxBox = GSetting.ListSongOnline[index].MaxBox;
                        GSetting.ListSong[localIndex].Theme = GSetting.ListSongOnline[index].Theme;
                    }
                }

                SongItemData.Instance.SaveData();
                // The home screen song list is refreshed only when a HomeController exists.
                if (HomeController.Instance != null)
                {
                    HomeController.Instance.LoadSong(true);
                }

                Debug.Log("Load List Song Online Done!");
            }
            catch (Exception e)
            {
                // Any file or parse error is only logged. Songs merged before the error stay
                // changed in memory but are not saved.
                Debug.Log("Load List Song Online Failed: " + e.Message);
            }
        }
    }

    /// <summary>
    /// The shop list is replaced as a whole when the download has at least one row; an empty result
    /// keeps the current items. InAppPurchaser.instance.Init runs on every path (success, parse
    /// failure or download error), so purchases are initialized whether or not the config arrived.
    /// </summary>
    private IEnumerator GetListShopOnline()
    {
        string path = RemoteCfg.GetString(RemoteKey.ConfigPath) + GSetting.SHOP_CONFIG_FILE;
        WWW dl = new WWW(path);

        yield return dl;
        if (dl.error == null)
        {
            try
            {
                string _ShopOnlinePath = UISupport.GetPersistentPath() + "shopconfig_online.csv";
                File.WriteAllBytes(_ShopOnlinePath, dl.bytes);

                GSetting.ListShopItemOnline = new List<ShopItem>();

                using (StreamReader sr = new StreamReader(_ShopOnlinePath))
                {
                    string line;
                    int lineCount = 0;
                    while ((line = sr.ReadLine()) != null && line != string.Empty)
                    {
                        if (lineCount != 0)
                        {
                            string[] DataParams = line.Split(',');
                            ShopItem _item = new ShopItem(DataParams);
                            GSetting.ListShopItemOnline.Add(_item);
                        }
                        lineCount++;
                    }
                }

                File.Delete(_ShopOnlinePath);

                // The count check keeps a header-only or empty file from wiping the local shop
                // items.
                if (GSetting.ListShopItemOnline.Count >= 1)
                {
                    GSetting.ListShopItem.Clear();
                    for (int i = 0; i < GSetting.ListShopItemOnline.Count; i++)
                    {
                        GSetting.ListShopItem.Add(GSetting.ListShopItemOnline[i]);
                    }
                    ShopData.Instance.SaveData();
                }

                Debug.Log("Load List Shop Online Done!");
                InAppPurchaser.instance.Init();
            }
            catch (Exception e)
            {
                Debug.Log("Load List Shop Online Failed: " + e.Message);
                InAppPurchaser.instance.Init();
            }
        }
        else
        {
            InAppPurchaser.instance.Init();
        }
    }

    /// <summary>
    /// Works like the shop loader: a non-empty download replaces ListAchievement and is saved,
    /// while an empty or failed one leaves it unchanged. Nothing further is initialized afterwards.
    /// </summary>
    private IEnumerator GetListAchievementOnline()
    {
        string path = RemoteCfg.GetString(RemoteKey.ConfigPath) + GSetting.ACHI_CONFIG_FILE;
        WWW dl = new WWW(path);

        yield return dl;
        if (dl.error == null)
        {
            try
            {
                string _AchievementOnlinePath = UISupport.GetPersistentPath() + "achievementconfig_online.csv";
                File.WriteAllBytes(_AchievementOnlinePath, dl.bytes);

                GSetting.ListAchievementOnline = new List<Achievement>();

                using (StreamReader sr = new StreamReader(_AchievementOnlinePath))
                {
                    string line;
                    int lineCount = 0;
                    while ((line = sr.ReadLine()) != null && line != string.Empty)
                    {
                        if (lineCount != 0)
                        {
                            string[] DataParams = line.Split(',');
                            Achievement _item = new Achievement(DataParams);
                            GSetting.ListAchievementOnline.Add(_item);
                        }
                        lineCount++;
                    }
                }

                File.Delete(_AchievementOnlinePath);

                if (GSetting.ListAchievementOnline.Count >= 1)
                {
                    GSetting.ListAchievement.Clear();
                    for (int i = 0; i < GSetting.ListAchievementOnline.Count; i++)
                    {
                        GSetting.ListAchievement.Add(GSetting.ListAchievementOnline[i]);
                    }
                    AchievementData.Instance.SaveData();
                }

                Debug.Log("Load List Shop Online Done!");
            }
            catch (Exception e)
            {
                Debug.Log("Load List Shop Online Failed: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Uses the persistent Localization.csv when it exists and has content; otherwise uses the
    /// Localization TextAsset from Resources.
    /// </summary>
    public static string LoadLanguageData()
    {
        string path = Application.persistentDataPath + "/" + FileDownloader.languageFileName + ".csv";
        string content = string.Empty;
        if (File.Exists(path))
        {
            StreamReader sr = File.OpenText(path);
            content = sr.ReadToEnd();
            sr.Close();
        }

        if (content == null || content == string.Empty)
        {
            TextAsset file = Resources.Load(languageFileName) as TextAsset;
            content = file.text;
        }
        return content;
    }

    /// <summary>
    /// The returned value is the jar:file form built from dataPath. It ends in '/' so callers can
    /// append "Songs/".
    /// </summary>
    public static string GetStreamingPath()
    {
        string path = Application.streamingAssetsPath  + "/";
        path = "jar:file://" + Application.dataPath + "!/assets/";
        return path;
    }

    /// <summary>
    /// Returns persistentDataPath with a trailing '/', so a file name can be appended directly.
    /// </summary>
    public static string GetPersistentPath()
    {
        string path = Application.persistentDataPath + "/";
        path = Application.persistentDataPath  + "/";
        return path;
    }
}
