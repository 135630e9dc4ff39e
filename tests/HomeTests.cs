/*
 * Drives the home screen through PlayerRun as a player returning after one 8-second run, then
 * checks printed text, saved prefs and files in DataDir. Prefs rewrites PlayerPrefs.json between
 * runs through its ints and strings objects, so a test can stage lives, gold, gift days or
 * timestamps before the next Run; SecondsAgo and Today produce those timestamps in the forms the
 * tests store. Remote values and files placed in DataDir, such as Localization.csv, are likewise
 * set before the Run that should see them.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The home screen's jobs, run by a returning player (a first run of 8 s, then the home screen).</summary>
public class HomeTests
{
    static PlayerRun Returning() => new PlayerRun().Run("wait 8");

    /// <summary>Edits the saved PlayerPrefs between runs (ints and strings), as time passing or an earlier state would leave them.</summary>
    static void Prefs(PlayerRun run, Action<JsonObject, JsonObject> edit)
    {
        // The saved prefs keep integers under "ints" and strings under "strings"; the edited JSON
        // replaces the file that the next Run loads.
        var json = JsonNode.Parse(run.Prefs).AsObject();
        edit(json["ints"].AsObject(), json["strings"].AsObject());
        File.WriteAllText(Path.Combine(run.DataDir, "PlayerPrefs.json"), json.ToJsonString());
    }

    /// <summary>
    /// Unix time in seconds minus s, with its fraction, written with "R" and the invariant culture
    /// so the stored string reads back to the same double.
    /// </summary>
    static string SecondsAgo(double s) => (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0 - s).ToString("R", CultureInfo.InvariantCulture);
    /// <summary>
    /// Whole days since 1970-01-01, the form the daily-gift day is stored in; Today - 1 stages a
    /// gift checked yesterday.
    /// </summary>
    static int Today => (int)(DateTime.Today - new DateTime(1970, 1, 1)).TotalDays;
    static int Int(PlayerRun run, string key) => int.Parse(run.Pref(key));

    [Fact]
    public void TabsSlideThePanelsAndBackReturnsHome()
    {
        var run = Returning().Run("wait 6", "back", "wait 1", "show DailyReward/Window",
            "click btnShop", "show Shop", "show HomePanel", "back", "show Shop", "show HomePanel",
            "click btnSettings", "show Settings", "show HomePanel", "back", "show Settings", "back", "show HomePanel");
        run.Has("error: no active object DailyReward/Window");
        // Keeps just each panel's name and x position in printed order, so the slide of every step
        // can be compared in one string.
        var moves = string.Join(" ", Regex.Matches(run.Output, "(?m)^(Shop|HomePanel|Settings) at \\((-?\\d+)").Select(m => m.Groups[1].Value + m.Groups[2].Value));
        // Each tab moves the home panel 1080 to one side and brings its own panel to 0; back
        // reverses it.
        Assert.Equal("Shop0 HomePanel1080 Shop-1080 HomePanel0 Settings0 HomePanel-1080 Settings1080 HomePanel0", moves);
    }

    [Fact]
    public void StartingASongCostsALife()
    {
        var run = Returning().Run("wait 6", "click btnLetgo", "wait 1");
        // Starting a song takes one of the 12 lives.
        Assert.Equal(11, Int(run, "PlayerLive"));
        run.Has("CheckResource");
    }

    [Fact]
    public void LivesComeBackAcrossARestartAndTheCountdownShowsTheRest()
    {
        var run = Returning();
        Prefs(run, (i, s) => { i["PlayerLive"] = 9; s["PlayerLastTimeAddLive"] = SecondsAgo(300); });
        run.Run("wait 6", "show lbLive", "show lbLiveCountDown");
        // The expectations fit one life every two minutes: 300 s gives two lives (9 to 11) and
        // leaves 60 s on the countdown.
        run.Has("lbLive: 11/12");
        Assert.Matches(new Regex("lbLiveCountDown: (01:00|00:5\\d)"), run.Output);
        Prefs(run, (i, s) => { i["PlayerLive"] = 10; s["PlayerLastTimeAddLive"] = SecondsAgo(300); });
        run.Run("wait 6", "show lbLive", "show lbLiveCountDown");
        // 10 plus two returned lives reaches the cap of 12, and the countdown is hidden when full.
        run.Has("lbLive: 12/12");
        run.Has("error: no active object lbLiveCountDown");
    }

    [Fact]
    public void WithNoLifeLeftStartingOpensTheLivesShop()
    {
        var run = Returning();
        Prefs(run, (i, s) => { i["PlayerLive"] = 0; s["PlayerLastTimeAddLive"] = SecondsAgo(0); });
        run.Run("wait 6", "click btnLetgo", "wait 1", "show PremiumShop/Window");
        run.Has("Title: LIVES");
        run.HasNot("CheckResource");
        Assert.Equal(0, Int(run, "PlayerLive"));
    }

    [Fact]
    public void UnlockingASongTakesItsPriceCountsAndStartsIt()
    {
        var run = Returning().Run("wait 6", "click song-1/BtnUnlock", "wait 1");
        run.Has("Unlock Achievement: Song bought with gold");
        run.Has("CheckResource");
        // The song's price of 100 takes all of the returning player's 100 gold.
        Assert.Equal(0, Int(run, "PlayerGold"));
        Assert.Equal("0,1", run.Pref("UnlockedLevel"));
        run.Run("wait 6", "show song-1");
        run.Has("SongName: Golden Road");
        run.HasNot("value: 100");
    }

    [Fact]
    public void TooLittleGoldTakesNothingAndOpensTheTreasureShop()
    {
        var run = Returning();
        Prefs(run, (i, s) => { i["PlayerGold"] = 50; i["PlayerDiamon"] = 5; });
        // Song-2 and song-1 both cost more than the 50 gold staged, so neither click spends
        // anything.
        run.Run("wait 6", "click song-2/BtnUnlock", "click song-1/BtnUnlock", "wait 1", "show lbGold", "show lbDiamon", "show Shop");
        run.Has("lbGold: 50");
        run.Has("lbDiamon: 5");
        run.Has("Shop at (0.0, 0.0, 0.0)");
        run.HasNot("CheckResource");
        Assert.DoesNotContain("UnlockedLevel", run.Prefs);
    }

    [Fact]
    public void AnAdUnlocksItsSongAndTryingPlaysALockedOne()
    {
        var run = Returning().Run("wait 6", "click song-3/BtnUnlockAds", "wait 1", "show song-3", "click song-2/BtnTry", "wait 1");
        Assert.Equal("0,3", run.Pref("UnlockedLevel"));
        run.Has("Unlock Achievement: Song unlocked by ad");
        run.Has("CheckResource");
        // Trying song 2 starts it without unlocking it; only the last song id is saved.
        Assert.Equal(2, Int(run, "LastSongId"));
        // With ActiveTryPlay set to 0 in remote config, the try button no longer shows.
        run.Remote["ActiveTryPlay"] = "0";
        run.Run("wait 6", "click song-2/BtnTry");
        run.Has("error: no active button song-2/BtnTry");
    }

    [Fact]
    public void TheDailyGiftOpensAndIsClaimedOnce()
    {
        var run = Returning().Run("wait 6", "show DailyReward/Window", "click 5.BtnClaim", "wait 2", "show lbDiamon",
            "call DailyReward.Init", "wait 1.5", "show 3.Timer", "click 5.BtnClaim");
        run.Has("value: +5");
        // 15 = the starting 10 diamonds plus the claimed 5.
        run.Has("lbDiamon: 15");
        Assert.Matches(new Regex("3.Timer: \\d\\d : \\d\\d : \\d\\d"), run.Output);
        run.Has("error: no active button 5.BtnClaim");
        // DailyGiftReceived 0 records the day's gift as claimed, and the second claim finds no
        // active button.
        Assert.Equal(0, Int(run, "DailyGiftReceived"));
    }

    [Fact]
    public void EachNewDayUnlocksTheNextGiftAndDayFiveIsARandomAmount()
    {
        var run = Returning();
        Prefs(run, (i, s) => { i["CheckDailyGiftTime"] = Today - 1; i["DailyGiftReceived"] = 0; i["DailyGiftUnlocked"] = 0; });
        run.Run("wait 6", "click 6.BtnDoubleReward", "wait 2", "show lbDiamon");
        run.Has("lbDiamon: 22");    // 10 + (5 + 1 × 1) × 2
        Prefs(run, (i, s) => { i["CheckDailyGiftTime"] = Today - 1; i["DailyGiftReceived"] = 3; i["DailyGiftUnlocked"] = 3; });
        run.Run("wait 6", "click 5.BtnClaim", "wait 2");
        // The fifth gift pays from 15 to 20 diamonds on top of the 22 already held.
        Assert.InRange(Int(run, "PlayerDiamon"), 22 + 15, 22 + 20);
        Prefs(run, (i, s) => i["CheckDailyGiftTime"] = Today - 1);
        run.Run("wait 6");
        // Another day after that shows the counters reset to Received -1 and Unlocked 0.
        run.Has("Received: -1 Unlocked: 0");
    }

    [Fact]
    public void AnAchievementNoticeShowsAndPaysItsReward()
    {
        var run = Returning().Run("wait 6", "click song-3/BtnUnlockAds", "wait 1", "show AchievementNotice(Clone)",
            "click Window/BtnClaim", "click Window/BtnClaim", "wait 1", "show lbLive");
        run.Has("Show Achievement Notice!");
        run.Has("Name: Unlock a song with a video");
        // The achievement's reward is expected to push lives past the 12 cap.
        run.Has("lbLive: 15/12");
        Assert.Equal("13", run.Pref("ReceivedAchievement"));
    }

    [Fact]
    public void TheAchievementListShowsProgressAndPaysOnceAcrossRestarts()
    {
        var run = Returning().Run("wait 6", "click btnAchievement", "wait 1", "show AchievementUI", "click BtnClaim", "wait 1", "show lbGold");
        run.Has("Name: Play your first song");
        run.Has("Lb: 0/10");
        // 150 = the 100 gold held plus the claimed reward; the next Run finds nothing to claim and
        // the gold stays at 150.
        run.Has("lbGold: 150");
        run.Run("wait 6", "click btnAchievement", "wait 1", "click BtnClaim", "show lbGold");
        run.Has("error: no active button BtnClaim");
        run.Has("lbGold: 150");
    }

    [Fact]
    public void SettingsAndLanguageAreSavedAndShown()
    {
        var run = Returning().Run("wait 6", "show lbFreeItems", "click btnSettings", "click btnSound", "click btnMusic",
            "click btnLanguage", "click German", "show lbFreeItems", "show LeaderBoard");
        run.Has("[SoundPool] play CLICK.mp3");
        run.Has("lbFreeItems: FREE ITEMS");
        run.Has("lbFreeItems: GRATIS-ARTIKEL");
        run.Has("diamondText: HOL DIR 20 GRATIS-DIAMANTEN");
        // Both toggles were switched off and saved as 0, which is why the next Run plays no click
        // sound.
        Assert.Equal(0, Int(run, "SoundOn"));
        Assert.Equal(0, Int(run, "MusicOn"));
        run.Run("wait 6", "click btnShop", "show lbFreeItems");
        run.HasNot("[SoundPool] play CLICK.mp3");
        run.Has("lbFreeItems: GRATIS-ARTIKEL");
    }

    [Fact]
    public void GodModeFromSettingsKeepsTheBallAliveOnAWrongColour()
    {
        // GameTests' death run (song-0, tap) fails the song by then; with god mode toggled on it rides on to the next road.
        var run = Returning().Run("wait 6", "click btnSettings", "click btnGodMode", "click song-0/BtnPlay", "wait 5", "tap", "wait 9",
            "call InfiniteRun.GetCurrSplineId");
        run.HasNot("song_fail");
        run.Has("GetCurrSplineId = 1");
    }

    [Fact]
    public void ALanguageWithoutAColumnFallsBackToEnglish()
    {
        var run = Returning();
        // This file has no German column, so choosing German must fall back to the English text.
        File.WriteAllText(Path.Combine(run.DataDir, "Localization.csv"), "Key,English,Spanish\nFREE_ITEMS,FREE ITEMS,ARTÍCULOS GRATIS\n");
        run.Run("wait 6", "click btnSettings", "click btnLanguage", "click Spanish", "show lbFreeItems", "click German", "show lbFreeItems");
        run.Has("lbFreeItems: ARTÍCULOS GRATIS");
        // The exact block shows German gives the English text while the saved language is still
        // German.
        run.Has("> show lbFreeItems\nlbFreeItems at (0.0, 0.0, 0.0)\nlbFreeItems: FREE ITEMS");
        Assert.Equal("German", run.Pref("Language"));
    }

    [Fact]
    public void RateUsOpensTheStoreAndIsNotAskedAgain()
    {
        var run = Returning().Run("wait 6", "call Ultilities.RateUs");
        run.Has("OpenURL: http://play.google.com/store/apps/details?id=com.example.ballrun");
        // RateLater 99 is the value saved once the store was opened.
        Assert.Equal(99, Int(run, "RateLater"));
    }

    [Fact]
    public void TheLogConsoleRecordsThisRunsLogsAndErrors()
    {
        // Asking for song -5 must throw, and that exception must reach the log file.
        var run = Returning().Run("wait 6", "click btnShowLog", "call HomeController.LoadSongById -5");
        var logs = File.ReadAllText(Path.Combine(run.DataDir, "logs.ini"));
        Assert.Contains("Loaded 6 songs", logs);
        Assert.Contains("ArgumentOutOfRangeException", logs);
        Assert.DoesNotContain("ReadBinFile", logs);   // the first run's lines were cleared at start
    }
}
