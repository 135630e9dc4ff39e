/*
 * Starts the game player from an empty data folder or from seeded files, then checks the files it
 * writes, its log lines and their order, and the home-screen labels. A second Run on the same
 * PlayerRun takes the returning path.
 */
using System.IO;
using Xunit;

/// <summary>The game starts in the player, takes the first-play path, then lands on the home screen.</summary>
public class StartTests
{
    [Fact]
    public void NewUserLoadsTheConfigsAndGoesIntoTheFirstSong()
    {
        var run = new PlayerRun().Run("wait 8");
        Assert.True(Directory.Exists(Path.Combine(run.DataDir, "Songs")));
        foreach (var f in new[] { "songconfig.csv", "shopconfig.csv", "achievementconfig.csv" })
            Assert.True(File.Exists(Path.Combine(run.DataDir, f)), f);
        run.Has("Loaded 6 songs");
        run.Has("Loaded 23 shop item");
        run.Has("Loaded 17 achievement item");
        // The loading animation (its sound) runs once the data is loaded, then the first-play path asks for the game scene.
        int loaded = run.Output.IndexOf("Loaded 17 achievement item"), anim = run.Output.IndexOf("[SoundPool] play LOADING.mp3");
        // Tail is the failure message, so a broken order prints the end of the output.
        Assert.True(loaded >= 0 && anim > loaded && run.Output.IndexOf("CheckResource") > anim, run.Tail());
        run.Has("ReadBinFile");
        // A new user reads the tutorial chart from Songs.
        Assert.True(File.Exists(Path.Combine(run.DataDir, "Songs", "tutorial.bin")));
    }

    [Fact]
    public void ReturningPlayerSeesTheHomeScreen()
    {
        var run = new PlayerRun().Run("wait 8");
        // The second Run shows the default balances of 100 gold, 10 diamonds and 12 lives.
        run.Run("wait 6", "show lbGold", "show lbDiamon", "show lbLive", "show song-1", "show lastSongName");
        run.Has("lbGold: 100");
        run.Has("lbDiamon: 10");
        run.Has("lbLive: 12/12");
        run.Has("SongName: Golden Road");
        run.Has("lastSongName: First Steps");
        // No chart is read on the home path.
        run.HasNot("ReadBinFile");
    }

    [Fact]
    public void CorruptConfigIsReplacedFromTheBundledCopy()
    {
        // One second is enough to write the config file that is then corrupted.
        var run = new PlayerRun().Run("wait 1");
        // A Level that is not a number makes this file fail to load.
        File.WriteAllText(Path.Combine(run.DataDir, "songconfig.csv"), "Level,Path,Name\nnot-a-number,x,y\n");
        run.Run("wait 3");
        run.Has("Loaded 6 songs");
        // The rewritten file has the Price column the corrupt one lacked.
        Assert.StartsWith("Level,Path,Name,Price", File.ReadAllText(Path.Combine(run.DataDir, "songconfig.csv")));
    }

    [Fact]
    public void CachedRemoteValuesOverrideTheDefaultsWhenTheFetchFails()
    {
        var run = new PlayerRun();
        Directory.CreateDirectory(run.DataDir);
        // The seeded prefs hold cached remote values under rc_ keys.
        File.WriteAllText(Path.Combine(run.DataDir, "PlayerPrefs.json"), "{\"ints\": {\"rc_InitGold\": 250, \"rc_MaxLive\": 5, \"rc_InitLive\": 5}}");
        // Pointing REMOTE_CONFIG at a file that does not exist makes the fetch fail.
        run.Env["REMOTE_CONFIG"] = Path.Combine(run.DataDir, "missing.json");
        run.Run("wait 8").Run("wait 6", "show lbGold", "show lbLive");
        run.Has("Fetch failed");
        run.Has("lbGold: 250");
        // 5/5 shows both cached MaxLive and InitLive replacing the 12/12 default.
        run.Has("lbLive: 5/5");
    }
}
