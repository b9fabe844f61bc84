// Runs the built game as its own process, as the README starts it: commands on standard input, the log on standard
// output. Used where a run must end the program (the dongle refusal) or where the next start must be a new process.
// Game time only moves with the commands, so a test may send some, look at the server, then send more.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

public sealed class GameProcess : IDisposable
{
    readonly Process process;
    readonly StringBuilder output = new StringBuilder();

    static string GameDll([CallerFilePath] string here = "") =>
        Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(here)), "bin", "Debug", "net10.0", "Game.dll");

    /// <summary>The built game's StreamingAssets folder.</summary>
    public static string StreamingAssets => Path.Combine(Path.GetDirectoryName(GameDll()), "StreamingAssets");

    public GameProcess(string args = "", string dataDir = null)
    {
        var info = new ProcessStartInfo("dotnet", "\"" + GameDll() + "\" " + args)
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        };
        // a run of its own: saved preferences and logs go to a fresh folder unless the test hands one on
        info.Environment["UNITY_PERSISTENT_DATA_PATH"] = dataDir ?? Directory.CreateTempSubdirectory("workshop-run-").FullName;
        process = Process.Start(info);
        process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        process.BeginOutputReadLine(); process.BeginErrorReadLine();
    }

    public static string Run(string commands, string args = "", string dataDir = null)
    {
        using var game = new GameProcess(args, dataDir);
        game.Send(commands);
        return game.Finish();
    }

    public void Send(string commands)
    {
        try { process.StandardInput.Write(commands.EndsWith("\n") ? commands : commands + "\n"); process.StandardInput.Flush(); }
        catch (IOException) { } // the program has already quit
    }

    /// <summary>Ends the input and returns all the program printed.</summary>
    public string Finish()
    {
        try { process.StandardInput.Close(); } catch (IOException) { }
        if (!process.WaitForExit(60000)) process.Kill(true);
        process.WaitForExit();
        lock (output) return output.ToString();
    }

    public void Dispose() { if (!process.HasExited) process.Kill(true); process.Dispose(); }
}
