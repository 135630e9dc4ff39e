/*
 * Checks the player's online features by running it against a local folder that stands in for the
 * content server. Environment variables point the database, login and storage at test files. Serve
 * writes a file into that server folder, Saved reads what the game wrote to its data folder, and
 * Bundled reads the shipped copy, so a test can compare served, saved and bundled content. At
 * walks JSON text by a slash-separated path for the database and prefs checks. Run writes the
 * remote config from Remote before each start, so values set there apply to the next Run.
 */
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Content sync, remote config, leaderboard and Facebook login, analytics, notifications, JSON forms.</summary>
public class OnlineTests
{
    /// <summary>
    /// Served song files need this header row ahead of their data rows; the columns follow the
    /// order of the rows in the tests below.
    /// </summary>
    const string SongHeader = "Level,Path,Name,Price,PriceType,BoxPercent1,BoxPercent2,BoxPercent3,MaxBox,Theme,Version\n";
    static string Bundled(string file) => File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "StreamingAssets", file));
    static void Serve(PlayerRun run, string file, string text) => File.WriteAllText(Path.Combine(run.Server, file), text);
    static string Saved(PlayerRun run, string file) => File.ReadAllText(Path.Combine(run.DataDir, file));
    /// <summary>A value of a JSON file by its path ("a/b/c"), as text.</summary>
    static string At(string json, string path)
    {
        var e = JsonDocument.Parse(json).RootElement;
        foreach (var k in path.Split('/')) e = e.GetProperty(k);
        return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
    }

    // ---------- content sync ----------
    [Fact]
    public void ServerContentIsMergedSavedAndShownAtHome()
    {
        var run = new PlayerRun();
        // The rows are served out of order (7, 1, 6) and must be saved by level after the local
        // row 5, with row 1 replaced by the server's price of 150.
        Serve(run, "songconfig.csv", SongHeader + "7,song7,Seven,70,GOLD,50,50,50,3,1,0\n1,song1,Gold Rush,150,GOLD,40,40,40,2,2,0\n6,song6,Six,60,DIAMOND,50,50,50,3,1,0\n");
        Serve(run, "shopconfig.csv", "Id,Name,EarnType,Earn,PriceType,Price,ShopType\n1,Classic Ball,BALL,1,GOLD,0,BALL\n12,Chest of Gold,GOLD,2000,USD,0.99,TREASURE\n");
        Serve(run, "achievementconfig.csv", "Id,Name,Condition,ConditionValue,EarnType,Earn\n1,First song,SONG_START,1,GOLD,70\n");
        // Set so that a price such as 0.99 must still be parsed and saved with a dot on a device
        // whose decimal separator is a comma.
        run.Env["LC_ALL"] = "de_DE.UTF-8";   // a device whose decimal separator is a comma
        run.Run("wait 8");
        run.Has("Load List Song Online Done!");
        // Of the two served shop rows, only one is priced in USD, and the store reports one
        // product.
        run.Has("[IAP] initialized with 1 products");
        var songs = Saved(run, "songconfig.csv");
        Assert.Matches("\n5,song5,[^\n]*\n6,song6,Six,60,DIAMOND[^\n]*\n7,song7,Seven,", songs);
        Assert.Contains("\n1,song1,Gold Rush,150,GOLD,40,40,40,2,2,0\n", songs);
        // The header plus the two served rows: the served shop file replaces the local one, which
        // has four products, instead of merging with it.
        Assert.Equal(3, Saved(run, "shopconfig.csv").Trim().Split('\n').Length);
        Assert.Contains("\n12,Chest of Gold,GOLD,2000,USD,0.99,TREASURE\n", Saved(run, "shopconfig.csv"));
        Assert.Contains("SONG_START,1,GOLD,70", Saved(run, "achievementconfig.csv"));
        run.Run("wait 6", "show song-1");
        run.Has("SongName: Gold Rush");
        run.Has("value: 150");
    }

    [Fact]
    public void ContentServerMistakesKeepTheLocalData()
    {
        var run = new PlayerRun();   // no shop file, a broken song file, a good achievement file
        // One unparseable price rejects the whole song file, so the saved copy stays equal to the
        // bundled one, while the other files are handled on their own.
        Serve(run, "songconfig.csv", SongHeader + "1,song1,Gold Rush,not-a-price,GOLD,50,50,50,3,1,0\n");
        Serve(run, "achievementconfig.csv", "Id,Name,Condition,ConditionValue,EarnType,Earn\n1,First song,SONG_START,1,GOLD,70\n");
        run.Run("wait 8");
        run.Has("Load List Song Online Failed");
        // A shop file that is simply absent is not logged as a failure, and the local rows are
        // used.
        run.HasNot("Load List Shop Online Failed");
        run.Has("[IAP] initialized with 4 products");   // the local shop rows
        Assert.Equal(Bundled("songconfig.csv"), Saved(run, "songconfig.csv"));
        Assert.Equal(Bundled("shopconfig.csv"), Saved(run, "shopconfig.csv"));
        Assert.Contains("SONG_START,1,GOLD,70", Saved(run, "achievementconfig.csv"));
    }

    [Fact]
    public void ChangedSongVersionDownloadsTheSongAgainWhenPlayed()
    {
        var run = new PlayerRun();
        Serve(run, "songconfig.csv", Bundled("songconfig.csv"));
        run.Run("wait 8");
        string mp3 = Path.Combine(run.DataDir, "Songs", "tutorial.mp3");
        // Overwrites the downloaded audio with 6000 zero bytes, so that a new download shows as a
        // change in length.
        File.WriteAllBytes(mp3, new byte[6000]);   // an old version, still big enough to count as downloaded
        // Only the last column, the version, changes, from 0 to 2.
        Serve(run, "songconfig.csv", Bundled("songconfig.csv").Replace("\n0,tutorial,First Steps,0,NONE,100,50,50,3,0,0", "\n0,tutorial,First Steps,0,NONE,100,50,50,3,0,2"));
        run.Run("wait 6", "call FileDownloader.PrepareData 0", "wait 1");
        // After preparation the file has the bundled tutorial's length again, so the stale copy
        // was downloaded anew.
        Assert.Equal(new FileInfo(Path.Combine(System.AppContext.BaseDirectory, "StreamingAssets", "Songs", "tutorial.mp3")).Length, new FileInfo(mp3).Length);
        Assert.Contains("\n0,tutorial,First Steps,0,NONE,100,50,50,3,0,2\n", Saved(run, "songconfig.csv"));
    }

    // ---------- remote config ----------
    [Fact]
    public void RemoteValuesAreMergedByTypeAndCachedForTheNextStart()
    {
        var run = new PlayerRun();
        run.Remote["InitGold"] = "300";
        run.Remote["MaxLive"] = "7";
        // A fractional value must stay a float in prefs, while InitGold is saved as an int.
        run.Remote["FingerSpeed"] = "30.5";
        run.Run("wait 8");
        run.Has("Remote data loaded and ready");
        Assert.Contains("\"rc_InitGold\": 300", run.Prefs);
        Assert.Contains("\"rc_FingerSpeed\": 30.5", run.Prefs);
        Assert.Contains("\"rc_ConfigPath\": \"file://" + run.Server + "/\"", run.Prefs);
        run.Run("wait 6", "show lbLive");
        // The second number follows the remote MaxLive of 7.
        run.Has("lbLive: 12/7");
    }

    [Fact]
    public void RemoteMistakesAreSkippedSettingsMergeUnderTheirPrefixAndAFailedFetchKeepsTheCache()
    {
        var run = new PlayerRun();
        run.Remote["Bogus"] = "5";
        // A string given where a number is expected counts as an invalid key, and the default of
        // 10 is kept.
        run.Remote["InitDiamon"] = "\"lots\"";
        run.Remote["InitGold"] = "250";
        // An object value is merged key by key under the Camera prefix: PosX becomes
        // rc_CameraPosX, Zoom has no match and is rejected, and PosY, left out, keeps its value of
        // 11.
        run.Remote["CameraSettings"] = "{\"PosX\": 1.5, \"ViewField\": 30, \"Zoom\": 2}";
        run.Run("wait 8");
        run.Has("Invalid key: Bogus");
        run.Has("Invalid key: InitDiamon");
        run.Has("Invalid key: CameraZoom");
        Assert.Contains("\"rc_InitDiamon\": 10", run.Prefs);
        Assert.Contains("\"rc_CameraPosX\": 1.5", run.Prefs);
        Assert.Contains("\"rc_CameraViewField\": 30", run.Prefs);
        Assert.Contains("\"rc_CameraPosY\": 11", run.Prefs);
        // Env is applied after the default REMOTE_CONFIG, so this start fetches from a file that
        // does not exist.
        run.Env["REMOTE_CONFIG"] = run.DataDir + "-missing.json";
        run.Run("wait 6");
        run.Has("Fetch failed for unknown reason");
        // The failed fetch leaves the values cached by the earlier start in place.
        Assert.Contains("\"rc_InitGold\": 250", run.Prefs);
        Assert.Contains("\"rc_CameraPosX\": 1.5", run.Prefs);
    }

    // ---------- leaderboard and Facebook login ----------
    [Fact]
    public void FacebookLoginWritesTheProfileAndLinksAndReportsScores()
    {
        var run = new PlayerRun().Run("wait 8");
        string db = run.DataDir + "-db.json";
        run.Env["FIREBASE_DB"] = db;
        run.Env["FB_USER_ID"] = "fb-me";
        // Reports 1200 for level 2, which must be written to the user's score, to that level's
        // board and to the Total board.
        run.Run("wait 6", "click btnFacebookLogin", "wait 1", "call CoreUser.ReportScore 1200 2", "pause");
        // The user id is only known from the sign-in log line, so it is read from there to build
        // the database paths.
        string id = Regex.Match(run.Output, @"\[FirebaseAuth\] signed in (\S+)").Groups[1].Value;
        string json = File.ReadAllText(db);
        Assert.Equal(id, At(json, "Links/fb-me"));
        Assert.Equal("fb-me", At(json, $"Users/{id}/fbId"));
        Assert.Matches(@"^\d{4}-\d\d-\d\d ", At(json, $"Users/{id}/createdDate"));
        Assert.Equal("{}", At(json, $"Users/{id}/gameData"));
        Assert.Equal("1200", At(json, $"Users/{id}/score/2"));
        Assert.Equal("1200", At(json, $"LeaderBoards/2/{id}"));
        Assert.Equal("1200", At(json, $"LeaderBoards/Total/{id}"));
        Assert.Contains("\"bonus_fb_login\": 1", run.Prefs);
    }

    [Fact]
    public void StoredProfileIsRestoredAndRanksSortThePlayerAndFriendsByScore()
    {
        var run = new PlayerRun().Run("wait 8");
        string db = run.DataDir + "-db.json";
        run.Env["FIREBASE_DB"] = db;
        run.Env["FB_USER_ID"] = "fb-me";
        run.Env["FB_FRIENDS"] = "fb-ann,fb-bob,fb-nobody";
        run.Run("wait 6", "click btnFacebookLogin", "wait 1");   // learns the player's id, writes a new profile
        string id = Regex.Match(run.Output, @"\[FirebaseAuth\] signed in (\S+)").Groups[1].Value;
        // Replaces the database with two linked friends scoring 500 and 50 and the player at 200,
        // so sorting by score puts the player second; fb-nobody has no link.
        File.WriteAllText(db, "{\"Links\": {\"fb-ann\": \"uAnn\", \"fb-bob\": \"uBob\"}, \"Users\": {\"uAnn\": {\"score\": {\"Total\": 500}}, "
            + "\"uBob\": {\"score\": {\"Total\": 50}}, \"" + id + "\": {\"fbId\": \"fb-me\", \"createdDate\": \"2020-01-01 10:00:00\", \"score\": {\"Total\": 200}}}}");
        // A new data folder sharing the same Env dictionary, and so the same database and login
        // id.
        var fresh = new PlayerRun { Env = run.Env };   // a new install of the same account
        // The board is shown before login, then again after switching the language, so both titles
        // can be checked.
        fresh.Run("wait 8").Run("wait 6", "show LeaderBoard", "click btnFacebookLogin", "wait 1", "call PlayerData.set_Language French", "show LeaderBoard", "pause");
        fresh.Has("titleText: Log in to see how your friends score");
        fresh.Has("profileText: 2");
        fresh.Has("titleText: Partage avec tes amis");
        // Login on the new install restores the stored profile instead of rewriting its creation
        // date.
        Assert.Equal("2020-01-01 10:00:00", At(File.ReadAllText(db), $"Users/{id}/createdDate"));
    }

    // ---------- analytics ----------
    [Fact]
    public void TestModeLogsEventsSessionsCountAndUserPropertiesAreSaved()
    {
        var run = new PlayerRun();
        run.Env["TEST_MODE"] = "1";
        // The second start counts as session 2; in test mode, events are printed as plain lines
        // instead of going through the analytics log.
        run.Run("wait 8").Run("wait 3", "call AnalyticHelper.FullAds show", "pause", "resume");
        run.Has("AppflyerEvent: new_session_2");
        run.Has("FirebaseEvent: fullads_show{  location : \"None\"; }");
        run.Has("AppflyerEvent: interstitial_ads_1");
        run.HasNot("[FirebaseAnalytics] event fullads_show");
        run.Has("SetUserProperty: fullads_show:1");
        run.Has("SetUserProperty: session:2");
        // user_properties is saved as a JSON string inside prefs, so At is applied twice: once to
        // read that string, then to read the property from it.
        Assert.Equal("1", At(At(run.Prefs, "strings/user_properties"), "fullads_show"));
        Assert.Contains("\"Session_ID\": 2", run.Prefs);
    }

    [Fact]
    public void EventsFiredBeforeFirebaseIsReadyAreQueuedThenSentInOrder()
    {
        var run = new PlayerRun().Run("wait 8");
        int unity = run.Output.IndexOf("[UnityAnalytics] new_firstopen"), queued = run.Output.IndexOf("[FirebaseAnalytics] event new_firstopen");
        // The queued event must appear after the other analytics service has already logged it.
        Assert.True(unity >= 0 && queued > unity, run.Tail());
        Assert.Matches(@"\[FirebaseAnalytics\] event new_firstopen\s+\[FirebaseAnalytics\] event song_start location=None name=First Steps level=0 song_unlock=Default", run.Output);
    }

    [Fact]
    public void AppsFlyerCountersBucketByFiveUpToTheirMaximumThenN()
    {
        var run = new PlayerRun();
        run.Env["TEST_MODE"] = "1";
        run.Run("wait 8").Run("wait 3", "call AnalyticHelper.BannerAds show", "call AnalyticHelper.BannerAds show", "call AnalyticHelper.BannerAds show",
            "call AnalyticHelper.BannerAds show", "call AnalyticHelper.BannerAds show", "call AnalyticHelper.BannerAds show");
        var buckets = Regex.Matches(run.Output, @"AppflyerEvent: banner_ad_click_(\w+)");
        // Six calls: the first reports 1, calls two to five report 5, and the sixth reports N.
        Assert.Equal("1 5 5 5 5 N", string.Join(" ", System.Linq.Enumerable.Select(buckets, m => m.Groups[1].Value)));
    }

    // ---------- notifications ----------
    [Fact]
    public void FirstGameSchedulesTheFourRemindersOnce()
    {
        var run = new PlayerRun().Run("wait 8");
        run.Has("[UTNotifications] cancel all notifications");
        run.Has("schedule #1 in 86400s: Ball Run - Your songs are waiting for you.");
        run.Has("schedule #2 in 259200s every 777600s: Ball Run - New songs are ready.");
        run.Has("schedule #3 in 518400s every 777600s: Ball Run - Your lives are full again.");
        run.Has("schedule #4 in 777600s every 777600s: Ball Run - Your songs are waiting for you.");
        // This flag is what stops the second start below from scheduling the reminders again.
        Assert.Contains("\"SetupNotification\": 1", run.Prefs);
        run.Run("wait 6");
        run.HasNot("[UTNotifications] schedule");
    }

    // ---------- JSON forms ----------
    [Fact]
    public void JsonFormsWriteAndReadSongsNotesAndNodes()
    {
        var run = new PlayerRun().Run("wait 8");
        // Writes the song data as JSON into songconfig.csv, under the same file name.
        run.Run("wait 6", "call SongItemData._SaveData");
        string json = Saved(run, "songconfig.csv");
        Assert.Contains("\"name\" : \"Golden Road\"", json);
        // Newlines are replaced because each command is read as one input line; the last Parse
        // gets cut-off JSON on purpose, to raise the FormatException checked below.
        run.Run("wait 6", "call SongItemData.LoadDataFromJson " + json.Replace("\n", " "),
            "call MNote.MNote {\"noteOrder\":3,\"timeAppear\":1.5,\"duration\":0.25,\"type\":\"tap\",\"nodeID\":7,\"stringIndex\":2,\"isSlash\":true,\"isShake\":false,\"numberNoteID\":9}",
            "call UTNotifications.JSON.Parse {\"a\":[1,2],\"b\":{\"c\":\"x\"},\"d\":true}", "call UTNotifications.JSON.Parse {\"a\":");
        run.Has("\"Level\":1,\"Path\":\"song1\",\"Name\":\"Golden Road\",\"Price\":100,\"PriceType\":\"GOLD\"");
        run.Has("MNote.MNote = {\"NoteOrder\":3,\"TimeAppear\":1.5,\"Duration\":0.25,\"Type\":\"tap\",\"NodeID\":7,\"StringIndex\":2,\"IsSlash\":true,\"IsShake\":false,\"NumberNoteId\":9,");
        // Count is the number of top-level keys, three in the parsed object.
        run.Has("UTNotifications.JSON.Parse = {\"Value\":\"\",\"Count\":3}");
        run.Has("FormatException");
    }
}
