/*
 * Drives the player process through PlayerRun command scripts to check the music browser, song
 * import and deletion, and MIDI sheet reading. Returning makes one start first, so later runs
 * begin past the first-play path, on the sdcard folder that PlayerRun exposes as device storage by
 * default. Song copies the bundled tutorial audio and sheet onto it under a new name. Each Run is
 * a fresh start on the same data folder, so only files and saved prefs carry state between runs,
 * and Output holds only the latest run.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>Your own music: browse the device storage, import a song with its note sheet, delete it, read a MIDI sheet.</summary>
public class MusicTests
{
    /// <summary>
    /// A path prefix without extension: callers append .mp3 or .bin to reach the bundled tutorial
    /// files.
    /// </summary>
    static readonly string Bundled = Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "Songs", "tutorial");

    /// <summary>A returning player (the first run takes the first-play path) with the device storage at Server/sdcard.</summary>
    static (PlayerRun run, string sdcard) Returning()
    {
        var run = new PlayerRun();
        // Matches the EXTERNAL_STORAGE value that PlayerRun.Run sets by default, so this folder is
        // the browser's storage root.
        string sdcard = Path.Combine(run.Server, "sdcard");
        Directory.CreateDirectory(Path.Combine(sdcard, "Music"));
        // Run returns the same PlayerRun, so the tuple holds it after the first start has finished
        // and saved its prefs.
        return (run.Run("wait 8"), sdcard);
    }

    /// <summary>Puts a song on the device: its .mp3 (or .MP3) and, when asked, the .bin beside it.</summary>
    static string Song(string folder, string name, bool withBin = true, string mp3 = ".mp3")
    {
        Directory.CreateDirectory(folder);
        // File.Copy does not overwrite, so each name can be placed only once per folder.
        File.Copy(Bundled + ".mp3", Path.Combine(folder, name + mp3));
        if (withBin) File.Copy(Bundled + ".bin", Path.Combine(folder, name + ".bin"));
        return Path.Combine(folder, name + mp3);
    }

    [Fact]
    public void BrowseOpensAFolderAndRemembersIt()
    {
        var (run, sdcard) = Returning();
        string music = Path.Combine(sdcard, "Music");
        // The name is too long for the list: only its first 20 characters, AVeryLongSongNameFor,
        // are shown, followed by three dots.
        Song(music, "AVeryLongSongNameForTheList");
        Directory.CreateDirectory(Path.Combine(music, "My Albums", "Disc"));
        File.WriteAllText(Path.Combine(music, "notes.txt"), "x");
        run.Run("wait 6", "click btnSelect", "wait 1", "show FileSelector", "click Content/0", "wait 1", "show FileSelector");
        run.Has("1.lb: Music");
        run.Has("1.lb: ...");
        run.Has("1.lb: My Albums");
        run.Has("1.lb: AVeryLongSongNameFor...");
        // Only audio entries are listed, so the text file and the .bin beside the song stay
        // hidden.
        run.HasNot("notes.txt");
        run.HasNot(".bin");
        Assert.Contains($"\"CurrentFolderPath\": \"{music}\"", run.Prefs);

        // This start opens the remembered Music folder; the clicks go into My Albums, then into
        // Disc, then back up through the first entry.
        run.Run("wait 6", "click btnSelect", "wait 1", "show FileSelector", "click Content/1", "wait 1", "click Content/1", "wait 1", "click Content/0", "wait 1");
        run.Has("1.lb: AVeryLongSongNameFor...");
        Assert.Contains($"\"CurrentFolderPath\": \"{music}/My Albums/\"", run.Prefs);   // back from Disc to the folder with a space
    }

    [Fact]
    public void ImportAddsAnUnlockedSongThatPlaysFromTheHomeList()
    {
        var (run, sdcard) = Returning();
        Song(Path.Combine(sdcard, "Music"), "MyVeryLongSongNameForTesting", mp3: ".MP3");
        run.Run("wait 6", "click btnSelect", "wait 1", "click Content/0", "wait 1", "click Content/1", "wait 1",
            "show ImportMusic(Clone)", "click 4.BtnImport", "wait 2", "show NoticeMessage(Clone)", "show song-6");
        run.Has("3.Name: MyVeryLongSongNameFo...");
        run.Has("2.Message: IMPORT FILE DONE!");
        run.Has("SongName: MyVeryLongSongNameForTesting");
        // The imported song takes level 6, so its files are renamed 6.mp3 and 6.bin, and the sheet
        // must match the source byte for byte.
        Assert.Equal(File.ReadAllBytes(Bundled + ".bin"), File.ReadAllBytes(Path.Combine(run.DataDir, "Songs", "6.bin")));
        Assert.True(File.Exists(Path.Combine(run.DataDir, "Songs", "6.mp3")));
        Assert.True(File.Exists(Path.Combine(run.DataDir, "Songs", "tutorial.mp3")));
        Assert.Contains("6,6,MyVeryLongSongNameForTesting,", File.ReadAllText(Path.Combine(run.DataDir, "songconfig.csv")));
        // The new level joins the unlocked list, which is why the next start can play it at once.
        Assert.Contains("\"UnlockedLevel\": \"0,6\"", run.Prefs);

        run.Run("wait 6", "click song-6/BtnPlay", "wait 8");
        run.Has($"ReadBinFile {run.DataDir}/Songs/6.bin");
        run.Has("Setting Count: 3");
    }

    [Fact]
    public void DeleteRemovesTheSongAndItsFiles()
    {
        var (run, _) = Returning();
        string songs = Path.Combine(run.DataDir, "Songs"), config = Path.Combine(run.DataDir, "songconfig.csv");
        // The files go straight into the data Songs folder under the level number, with a matching
        // config row appended, instead of going through import.
        Song(songs, "6");
        File.AppendAllText(config, "6,6,My Own Song,0,NONE,50,50,50,3,1,1\n");
        run.Run("wait 6", "show song-6", "click song-6/BtnDelete", "wait 1", "show DeleteSong(Clone)", "click 4.BtnDelete", "wait 1", "show song-6");
        run.Has("SongName: My Own Song");
        run.Has("3.Name: My Own Song");
        // Once deleted, song-6 can no longer be found, and the script reports that as an error
        // line.
        run.Has("error: no active object song-6");
        Assert.False(File.Exists(Path.Combine(songs, "6.mp3")));
        Assert.False(File.Exists(Path.Combine(songs, "6.bin")));
        Assert.DoesNotContain("My Own Song", File.ReadAllText(config));
        // Rows of other songs must survive the rewrite of the config file.
        Assert.Contains("5,song5,Crystal Rain", File.ReadAllText(config));
    }

    [Fact]
    public void MidiSheetWaitsForItsFileThenPreparesTheRun()
    {
        var run = new PlayerRun();
        // 480 ticks a quarter at 120 bpm: notes at 1 s (a chord of two), 1.01 s, then 2, 3, 4, 5, 6 and 7 s.
        string mid = Path.Combine(run.Server, "sheet.mid"), target = Path.Combine(run.DataDir, "Songs", "sheet.mid");
        // The sheet is written to the server folder, so the target in the data folder only appears
        // when CopyFile runs after the read has started.
        File.WriteAllBytes(mid, Convert.FromHexString("4d546864000000060000000101e04d54726b0000005a8740903c64009040640a903e648166803c00008040000a803e00854690436481708043008550903c648170803c008550903d648170803d008550903e648170803e008550903f648170803f008550904064817080400000ff2f00"));
        run.Run("wait 8", "call SongController.ReadMidiFile " + target, "wait 1", "call UISupport.CopyFile " + mid + " " + target, "wait 2");
        // The reader prints the target path on each try, so three or more such lines show it kept
        // retrying until the copy arrived.
        Assert.True(run.Output.Split('\n').Count(l => l == target) >= 3, "it waits for the file: " + run.Tail());
        // Seven notes are kept (the chord and the note 0.01 s later are dropped): the roads split at the 3rd and 5th.
        run.Has("Road 0: 0 - 2.5 - 1");
        run.Has("Road 1: 3.5 - 4.5 - 1");
        run.Has("Road 2: 5.5 - 14 - 0");
    }

    [Fact]
    public void BrowserLeavesOutListedSongsAndShowsEmptyFolders()
    {
        var (run, sdcard) = Returning();
        string music = Path.Combine(sdcard, "Music");
        Directory.CreateDirectory(Path.Combine(music, "Empty"));
        Song(music, "Short");
        // The full mp3 path of Listed goes into songconfig below, which keeps that file out of the
        // browser.
        string listed = Song(music, "Listed");
        File.Copy(Bundled + ".mp3", Path.Combine(music, "Upper.MP3"));
        File.AppendAllText(Path.Combine(run.DataDir, "songconfig.csv"), $"6,{listed},Listed,0,NONE,50,50,50,3,1,1\n");
        run.Run("wait 6", "click btnSelect", "wait 1", "click Content/0", "wait 1", "show FileSelector", "click Content/1", "wait 1", "show FileSelector");
        run.Has("1.lb: Short.mp3");
        run.Has("1.lb: Upper.MP3");
        run.HasNot("1.lb: Listed.mp3");
        // Only the output after the last show is the Empty folder's listing, so the earlier Music
        // listing is left out of these checks.
        string empty = run.Output.Substring(run.Output.LastIndexOf("> show FileSelector"));
        Assert.Contains("1.lb: ...", empty);
        Assert.DoesNotContain("Short", empty);
    }

    [Fact]
    public void APathThatIsNotAFolderFallsBackToTheRoots()
    {
        var (run, sdcard) = Returning();
        string second = Path.Combine(run.Server, "card2");
        Directory.CreateDirectory(second);
        // Two roots joined by a colon; Env is applied after the default, so it replaces the single
        // sdcard root.
        run.Env["EXTERNAL_STORAGE"] = sdcard + ":" + second;
        var prefs = JsonNode.Parse(run.Prefs);
        // The saved folder path is set to an mp3 file rather than a folder, so the browser must
        // fall back to the roots.
        prefs["strings"]["CurrentFolderPath"] = Song(Path.Combine(sdcard, "Music"), "Song");
        File.WriteAllText(Path.Combine(run.DataDir, "PlayerPrefs.json"), prefs.ToJsonString());
        run.Run("wait 6", "click btnSelect", "wait 1", "show FileSelector");
        run.Has("Step 1\n");
        run.Has("1.lb: Storage 0");
        run.Has("1.lb: Storage 1");
        run.HasNot("1.lb: ...");
        Assert.DoesNotContain("CurrentFolderPath\": \"/", run.Prefs);
    }

    [Fact]
    public void AnMp3WithoutItsBinImportsNothing()
    {
        var (run, sdcard) = Returning();
        Song(Path.Combine(sdcard, "Music"), "Lonely", withBin: false, mp3: ".MP3");
        string config = File.ReadAllText(Path.Combine(run.DataDir, "songconfig.csv"));
        run.Run("wait 6", "click btnSelect", "wait 1", "click Content/0", "wait 1", "click Content/1", "wait 1", "click 4.BtnImport", "wait 2", "show NoticeMessage(Clone)");
        run.Has("2.Message: MISSING BIN FILE!");
        Assert.Equal(config, File.ReadAllText(Path.Combine(run.DataDir, "songconfig.csv")));
        // The file names are sorted because Directory.GetFiles returns no fixed order; only the
        // tutorial pair may remain.
        Assert.Equal(new[] { "tutorial.bin", "tutorial.mp3" }, Array.ConvertAll(Directory.GetFiles(Path.Combine(run.DataDir, "Songs")), Path.GetFileName).OrderBy(f => f).ToArray());
    }
}
