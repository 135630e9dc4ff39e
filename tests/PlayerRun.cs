using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

/// <summary>Runs the player as a process with a command script on a data folder.</summary>
public class PlayerRun
{
    public string DataDir;
    public string Output = "";
    /// <summary>The content server: a local folder that ConfigPath and DataPath point at through remote config.</summary>
    public string Server;
    public Dictionary<string, string> Env = new Dictionary<string, string>();
    /// <summary>Remote config keys served by the Firebase stand-in (JSON values), besides ConfigPath and DataPath.</summary>
    public Dictionary<string, string> Remote = new Dictionary<string, string>();
    /// <summary>The player program to start (PaidPlayer.dll: the test-only launcher whose purchases are paid).</summary>
    public string Dll = "Player.dll";

    public PlayerRun(string dataDir = null)
    {
        DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Server = DataDir + "-server";
        Directory.CreateDirectory(Path.Combine(Server, "Songs"));
    }

    /// <summary>Runs the commands (one a line) and keeps the output; each run is a new start on the same folder.</summary>
    public PlayerRun Run(params string[] commands)
    {
        var psi = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, Dll)}\" --data \"{DataDir}\"")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            UseShellExecute = false, WorkingDirectory = AppContext.BaseDirectory,
        };
        var rc = new List<string> { $"\"ConfigPath\": \"file://{Server}/\"", $"\"DataPath\": \"file://{Server}/Songs/\"" };
        foreach (var kv in Remote) rc.Add($"\"{kv.Key}\": {kv.Value}");
        File.WriteAllText(Server + ".json", "{" + string.Join(", ", rc) + "}");
        psi.Environment["REMOTE_CONFIG"] = Server + ".json";
        psi.Environment["EXTERNAL_STORAGE"] = Path.Combine(Server, "sdcard");
        foreach (var kv in Env) psi.Environment[kv.Key] = kv.Value;
        using var p = Process.Start(psi);
        var err = p.StandardError.ReadToEndAsync();
        var outp = p.StandardOutput.ReadToEndAsync();
        foreach (var c in commands) p.StandardInput.WriteLine(c);
        p.StandardInput.Close();
        Assert.True(p.WaitForExit(240000), "player did not finish");
        Output = outp.Result + err.Result;
        return this;
    }

    /// <summary>The PlayerPrefs the game saved at quit.</summary>
    public string Prefs => File.ReadAllText(Path.Combine(DataDir, "PlayerPrefs.json"));

    /// <summary>A saved PlayerPrefs value (an int, float or string) as text, "" when it isn't saved.</summary>
    public string Pref(string key)
    {
        var prefs = System.Text.Json.Nodes.JsonNode.Parse(Prefs);
        foreach (var kind in new[] { "ints", "floats", "strings" })
            if (prefs[kind]?[key] is System.Text.Json.Nodes.JsonNode v) return v.ToString();
        return "";
    }

    public void Has(string text) => Assert.True(Output.Contains(text), $"expected \"{text}\" in output:\n{Tail()}");
    public void HasNot(string text) => Assert.False(Output.Contains(text), $"unexpected \"{text}\" in output:\n{Tail()}");
    public string Tail() => Output.Length > 6000 ? Output.Substring(Output.Length - 6000) : Output;
}
