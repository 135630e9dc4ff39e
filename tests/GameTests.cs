/*
 * Runs the game scene end to end through PlayerRun. Each test builds a run, may set Env switches
 * (GOD_MODE, ENDLESS_MODE) or Remote config values, and feeds Run a script of steps such as wait,
 * click, tap, drag, back, show and call. It then checks the text the run printed with Has, HasNot
 * or regular expressions, or reads saved prefs and files from DataDir. Run hands back the same
 * run, so a test keeps calling it, and files written into DataDir or Server between calls are what
 * the next call reads.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Song data, the game scene's run, tutorial, pause, continue, end of song, mystery box, endless rounds.</summary>
public class GameTests
{
    /// <summary>
    /// Bundled song files next to the test binaries; tutorial.mp3 and tutorial.bin stand in as
    /// song1's audio and default sheet.
    /// </summary>
    static readonly string Bundled = Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "Songs");

    /// <summary>A note sheet: the Easy notes given as "time,line" (a lone 4 splits the roads), two fake and two real balls beside the last road's middle.</summary>
    static string Sheet(params string[] easy) => "NOTESHEET 1\n[Easy]\n" + string.Concat(easy.Select((n, i) => n + ",0," + i + ",0,1\n"))
        + "[Normal]\n8.4,0,0,0,0,1\n8.8,2,0,1,0,1\n[Hard]\n8.6,0,0,0,0,1\n8.9,2,0,1,0,1\n";

    /// <summary>Three roads split at 3 s and 6 s; a right-coloured ball on the first two roads, then a wrong one at killAt (line 0).</summary>
    static string Killer(string killAt) => Sheet("1,1", "3,4", "3.8,1", killAt + ",0", "6,4", "8,1", "9,1");

    /// <summary>A returning player (one run made the data folder) whose content server holds song1 (priced 100 gold) with this sheet.</summary>
    static PlayerRun Returning(string sheet = null)
    {
        var run = new PlayerRun();
        // The tutorial audio becomes song1.mp3 on the content server, so every priced-song test
        // downloads real audio bytes.
        File.Copy(Path.Combine(Bundled, "tutorial.mp3"), Path.Combine(run.Server, "Songs", "song1.mp3"));
        // With no sheet given, song1 gets the tutorial's note sheet. Sheet("1,1", "1.5,1") writes
        // "1,1,0,0,0,1" and "1.5,1,0,1,0,1" under [Easy], the note's index going in the fourth
        // field.
        File.WriteAllText(Path.Combine(run.Server, "Songs", "song1.bin"), sheet ?? File.ReadAllText(Path.Combine(Bundled, "tutorial.bin")));
        // The 8-second first run creates the data folder that every later Run starts from.
        return run.Run("wait 8");
    }

    /// <summary>
    /// The saved value must parse as an int; a missing or non-numeric pref fails the test with the
    /// parse exception.
    /// </summary>
    static int Pref(PlayerRun run, string key) => int.Parse(run.Pref(key));

    [Fact]
    public void PricedSongIsDownloadedAndDownloadedAgainWhenItsVersionChanges()
    {
        var run = Returning().Run("wait 6", "click song-1/BtnUnlock", "wait 5");
        run.Has($"file://{run.Server}/Songs/song1.mp3");
        run.Has("OnLoadMusicDone");
        // The downloaded copy in DataDir must match the server file byte for byte.
        Assert.Equal(File.ReadAllBytes(Path.Combine(run.Server, "Songs", "song1.mp3")), File.ReadAllBytes(Path.Combine(run.DataDir, "Songs", "song1.mp3")));

        // Only the line for song 1 changes: everything after its last comma becomes 2, so
        // "1,a,b,1" turns into "1,a,b,2", and the next start sees a new version on the server.
        var config = File.ReadAllLines(Path.Combine(run.DataDir, "songconfig.csv")).Select(l => l.StartsWith("1,") ? l.Substring(0, l.LastIndexOf(',')) + ",2" : l);
        File.WriteAllLines(Path.Combine(run.Server, "songconfig.csv"), config);
        File.WriteAllText(Path.Combine(run.Server, "Songs", "song1.bin"), Killer("4.5"));
        run.Run("wait 6", "click song-1/BtnPlay", "wait 5");
        // Killer splits the roads at 3 s and 6 s, so a road 1 from 3.5 to 5.5 proves the new sheet
        // was fetched and used rather than the cached tutorial one.
        run.Has("Road 1: 3.5 - 5.5");
        Assert.Equal(Killer("4.5"), File.ReadAllText(Path.Combine(run.DataDir, "Songs", "song1.bin")));
    }

    [Fact]
    public void MissingServerFileOrABinThatIsNotANoteSheetIsLoggedAndTheGameDoesNotStart()
    {
        // song1.bin holds plain text instead of a note sheet and song-2 has no server file, so
        // this first Run hits the missing file and the second Run hits the bad sheet.
        var run = Returning("just some bytes").Run("wait 6", "click song-2/BtnUnlock", "wait 6", "tap", "wait 1");
        run.Has($"Couldn't open file {run.Server}/Songs/song2.mp3");
        run.HasNot("OnLoadMusicDone");

        run.Run("wait 6", "click song-1/BtnUnlock", "wait 6", "tap", "wait 1", "show Runner");
        run.Has("Error:not a note sheet");
        run.HasNot("OnLoadMusicDone");
        // A runner still at the origin after the tap shows the run never began.
        run.Has("Runner at (0.0, 0.0, 0.0)");
    }

    [Fact]
    public void NewUserGetsTheTutorialAndPassingTheFirstRoadEndsIt()
    {
        var run = new PlayerRun();
        run.Env["GOD_MODE"] = "1";
        run.Run("wait 6", "show tutorialTrans", "tap", "wait 1", "show Runner", "click btnGo", "wait 1",
            "show tutorialTrans", "tap", "wait 9");
        run.Has("tutorialTrans at");
        run.Has("Runner at (0.0, 0.0, 50.0)");
        // After the second tap the tutorial hint is gone, which the show step reports as an error.
        run.Has("error: no active object tutorialTrans");
        run.Has("tutorial_finish");
    }

    [Fact]
    public void TapStartsTheRunTheBallFollowsTheRoadsSteersAndDiesOnAWrongColour()
    {
        var run = Returning().Run("wait 6", "click song-0/BtnPlay", "wait 5", "tap", "wait 1", "show Runner",
            "wait 1", "show Runner", "drag 3000", "show Ball", "drag -6000", "show Ball", "call InfiniteRun.GetCurrSplineId", "wait 4");
        // The runner moves from z 80.5 to 110.5 over one second of waiting, 30 units per second.
        run.Has("Runner at (0.0, 0.0, 80.5)");
        run.Has(", 110.5)");
        // Dragging +3000 puts the ball at x 4.8 and the following −6000 drag puts it at −4.8, the
        // same offset on the other side.
        run.Has("Ball at (4.8, 1.0, 0.0)");
        run.Has("Ball at (-4.8, 1.0, 0.0)");
        run.Has("GetCurrSplineId = 0");
        // Without god mode the wrong colour ends the song on road 0; the second run below repeats
        // it with GOD_MODE and reaches road 1.
        run.Has("song_fail location=None name=First Steps level=0");

        run = Returning();
        run.Env["GOD_MODE"] = "1";
        run.Run("wait 6", "click song-0/BtnPlay", "wait 5", "tap", "wait 9", "call InfiniteRun.GetCurrSplineId",
            "call GameController.GetMistery", "wait 5", "call GameController.GetGold");
        run.Has("GetCurrSplineId = 1");
        run.Has("animationTimer 1");
        // A first digit from 1 to 9 means the gold count is above zero; the mystery check below
        // works the same way.
        Assert.Matches(@"GetGold = [1-9]", run.Output);
        Assert.Matches(@"GetMistery = [1-9]", run.Output);
    }

    [Fact]
    public void ScoreCountsUpWithTheComboAndTheRoadsSplitWhereTheSheetSays()
    {
        var run = Returning(Sheet("1,1", "1.5,1", "2,1", "3,4", "6,4", "9,1")).Run("wait 6", "click song-1/BtnUnlock", "wait 5", "tap", "wait 2.5", "show scoreLb");
        // Three right-coloured notes by 2.5 s are expected to give a score of 6 through the combo.
        run.Has("scoreLb: 6");
        run.Has("Road 0: 0 - 2.5 - 1");
        run.Has("Road 1: 3.5 - 5.5 - 1");
        run.Has("Road 2: 6.5 - 16 - 0");
        run.Has("0 - 1 - THREE_BALL - 1");
        run.Has("STATIC_FAKE_BALL - 2");
        run.Has("STATIC_FAKE_BALL - 0");
        run.Has("STATIC_REAL_BALL - 0");

        // With a split as the very first note, road 1 begins at 1.5 instead of 3.5.
        run = Returning(Sheet("1,4", "3,1", "6,4", "9,1")).Run("wait 6", "click song-1/BtnUnlock", "wait 5");   // the first note splits
        run.Has("Road 1: 1.5 - 5.5 - 1");
    }

    [Fact]
    public void BackPausesTheRunResumeGoesOnFromTheSameMusicAndExitGoesHome()
    {
        var run = Returning();
        run.Env["GOD_MODE"] = "1";
        run.Run("wait 6", "click song-0/BtnPlay", "wait 5", "tap", "wait 3", "back", "wait 1", "call SuperpoweredSDK.GetPosition",
            "show BtnResume", "wait 2", "call SuperpoweredSDK.GetPosition", "call GameController.get_isPlaying", "click BtnResume", "wait 1",
            "call GameController.GetScore", "back", "wait 1", "click BtnExit", "wait 3", "call Application.get_loadedLevelName");
        // The two playback positions are taken 2 s apart while paused, so they must be equal.
        var positions = Regex.Matches(run.Output, @"GetPosition = ([\d.]+)").Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(positions[0], positions[1]);
        // The \b keeps this from matching a score such as 0 followed by more digits; only a score
        // of exactly 0 fails.
        Assert.DoesNotMatch(@"GetScore = 0\b", run.Output);
        run.Has("get_loadedLevelName = 1.Home");
    }

    [Fact]
    public void DeathOnTheSecondRoadOffersContinuesAtRemotePricesUntilTheLastTry()
    {
        var run = Returning(Killer("4.5"));
        // Continue prices come from remote config as a quoted string, one price per try in order.
        run.Remote["Continues"] = "\"5|7|9\"";
        run.Run("wait 6", "click song-1/BtnUnlock", "wait 5", "tap", "wait 7", "show BtnDiamond", "call GameController.GetScore",
            "click BtnAds", "wait 1.5", "call GameController.GetScore", "call InfiniteRun.GetCurrSplineId",
            "tap", "wait 5", "show BtnDiamond", "click BtnDiamond", "wait 1.5", "tap", "wait 8", "show EndGame");
        run.Has("value: x5");
        run.Has("GetScore = 3");
        run.Has("GetScore = 1");
        run.Has("GetCurrSplineId = 1");
        run.Has("value: x7");
        run.Has("lbTotalScore: 1");
        // 3 diamonds = the 10 a returning player holds minus the second continue's price of 7; the
        // first continue went through the ad button and cost none.
        Assert.Equal(3, Pref(run, "PlayerDiamon"));
    }

    [Fact]
    public void ContinueBeforeTheRoadsColourGateTakesTheColourInForceThere()
    {
        // Road 1: a ball, a colour gate, a ball of the gate's colour, a wrong one at 7 s; the continue restarts before the gate.
        var run = Returning(Sheet("1,1", "3,4", "4.5,1", "6,0", "6,1", "6,2", "6.5,1", "7,0", "9,4", "10,1", "11,1"));
        run.Remote["Continues"] = "\"5|7|9\"";
        run.Run("wait 6", "click song-1/BtnUnlock", "wait 5", "tap", "wait 10", "click BtnDiamond", "wait 1.5", "tap", "wait 6");
        // Both runs die at the wrong ball (63%): the continued one passed road 1's first ball in the start colour.
        Assert.Equal(2, Regex.Matches(run.Output, @"\[UnityAnalytics\] song_fail .* progress=63 ").Count);
    }

    [Fact]
    public void ContinueWithTooFewDiamondsOpensTheShopAndTheCountdownEndsTheGame()
    {
        var run = Returning(Killer("7"));
        // Both prices are above the 10 diamonds held, so the continue opens the shop and the
        // diamond count stays 10.
        run.Remote["Continues"] = "\"50|60\"";
        run.Run("wait 6", "click song-1/BtnUnlock", "wait 5", "tap", "wait 10", "click BtnDiamond", "wait 1", "show PremiumShop",
            "click btnCloseSub", "wait 6", "show EndGame");
        run.Has("Title: DIAMONDS");
        run.Has("Star = 2");
        run.Has("lbSongName: Golden Road");
        Assert.Equal(10, Pref(run, "PlayerDiamon"));

        // A death on road 0 (the early drag) offers no continue at all, so no "value: x" price
        // appears.
        run = Returning(Killer("7")).Run("wait 6", "click song-1/BtnUnlock", "wait 5", "tap", "drag -3000", "wait 6");
        run.Has("song_fail");
        run.Has("Star = 0");
        run.HasNot("value: x");
    }

    [Fact]
    public void EndOfSongSavesBestScoreAndStarsAndSharingCounts()
    {
        var run = Returning();
        run.Env["GOD_MODE"] = "1";
        run.Run("wait 6", "click song-0/BtnPlay", "wait 5", "tap", "wait 30", "show EndGame", "click btnShare", "wait 2", "pause", "resume", "wait 1");
        var score = Regex.Match(run.Output, @"lbTotalScore: (\d+)").Groups[1].Value;
        run.Has("Star = 3");
        run.Has("lbNewSongName: Golden Road");
        run.Has("Unlock Achievement: Sharer");
        // The Replace turns "\":\"" into "\": \"", so the check holds whether or not the saved
        // JSON puts a space after the colon.
        Assert.Contains("\"SongScore\": \"0:3:", run.Prefs.Replace("\":\"", "\": \""));
        Assert.Contains(":" + score + "\"", run.Prefs);

        run.Run("wait 6", "click song-0/BtnPlay", "wait 5", "tap", "wait 30", "show EndGame", "click btnNewSongUnlock", "click btnReplay", "wait 2",
            "tap", "wait 30", "show lbNewSongName", "click btnNewSongPlay", "click btnHome", "wait 3", "call Application.get_loadedLevelName");
        run.Has("lbBestScore: Best Score: " + score);
        run.Has("error: no active button btnNewSongPlay");   // the song unlocked at the first end is not the one offered now
        run.Has("get_loadedLevelName = 1.Home");
    }

    [Fact]
    public void MysteryBoxesOpenThroughAnAdAndDoubleThroughAnother()
    {
        var run = new PlayerRun();
        run.Env["GOD_MODE"] = "1";
        run.Run("wait 6", "click btnGo", "wait 1", "tap", "wait 30", "show EndGame", "click btnOpenNow", "wait 4", "show objEarn", "click btnDoubleReward", "wait 1");
        var open = Regex.Match(run.Output, @"mistery_box_open .* gift_1=(\w+) quant_1=(\d+) gift_2=(\w+) quant_2=(\d+)");
        var boxes = 3;  // not a release build: every box of the song is placed
        // The starting gold is 100 plus the amount the label showed; 10 diamonds and 12 lives are
        // a new player's starting stock.
        int gold = 100 + int.Parse(Regex.Match(run.Output, @"lbGold: (\d+)").Groups[1].Value), diamonds = 10, lives = 12;
        // Groups 1 and 2 hold the first gift's type and quantity, groups 3 and 4 the second's.
        foreach (var g in new[] { 1, 3 })
        {
            // Each quantity is paid once per box and doubled by the second ad: a quantity of 5
            // with 3 boxes adds 2 × 3 × 5 = 30.
            int paid = 2 * boxes * int.Parse(open.Groups[g + 1].Value);
            if (open.Groups[g].Value == "GOLD") gold += paid; else if (open.Groups[g].Value == "DIAMOND") diamonds += paid; else lives += paid;
        }
        run.Has("reward=MISTERY_X2");
        Assert.Equal(gold, Pref(run, "PlayerGold"));
        Assert.Equal(diamonds, Pref(run, "PlayerDiamon"));
        Assert.Equal(lives, Pref(run, "PlayerLive"));
    }

    [Fact]
    public void EndlessModeStartsTheNextRoundFaster()
    {
        var run = new PlayerRun();
        run.Env["GOD_MODE"] = run.Env["ENDLESS_MODE"] = "1";
        run.Run("wait 6", "click btnGo", "wait 1", "tap", "wait 22.5", "show endlessMode", "call RunnerController.get_Speed",
            "wait 3", "call SuperpoweredSDK.GetPosition", "wait 1", "call SuperpoweredSDK.GetPosition");
        run.Has("ENDLESS MODE ROUND 1");
        // The next endless round runs at speed 36.
        run.Has("get_Speed = 36");
        var p = Regex.Matches(run.Output, @"GetPosition = ([\d.]+)").Select(m => double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        // One second of waiting moves playback by about 1.2 s, so the music of the new round plays
        // faster.
        Assert.InRange(p[1] - p[0], 1.15, 1.25);
        run.HasNot("lbTotalScore");
    }

    [Fact]
    public void SwitchSplineMovesTheRunnerToTheNextSpline()
    {
        var run = Returning().Run("wait 6", "click song-0/BtnPlay", "wait 5", "call InfiniteTest.SwitchSpline", "call RunnerController.get_Spline",
            "show Runner", "call InfiniteTest.SwitchSpline", "call InfiniteTest.SwitchSpline", "call RunnerController.get_Spline");
        // Each SwitchSpline call moves to the next spline, and after the last one it goes back to
        // Spline0.
        run.Has("get_Spline = Spline1");
        run.Has("get_Spline = Spline0");
        run.HasNot("Runner at (0.0, 0.0, 50.0)");
    }

    [Fact]
    public void StartingWithoutALifeOpensTheShopInstead()
    {
        var run = Returning();
        // The regex sets PlayerLive to 0 whatever spacing the saved JSON uses.
        var prefs = Regex.Replace(run.Prefs, "\"PlayerLive\":\\s*\\d+", "\"PlayerLive\": 0");
        File.WriteAllText(Path.Combine(run.DataDir, "PlayerPrefs.json"), prefs);
        run.Run("wait 6", "click song-0/BtnPlay", "wait 5", "show PremiumShop");
        run.HasNot("CheckResource");
        run.Has("Title: LIVES");
    }
}
