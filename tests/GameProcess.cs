// Runs the built game as its own process, as the README starts it: commands on standard input, the log on standard
// output. Used where a run must end the program (the dongle refusal) or where the next start must be a new process.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

public static class GameProcess
{
    static string GameDll([CallerFilePath] string here = "") =>
        Environment.GetEnvironmentVariable("GAME_DLL") ?? Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(here)), "bin", "Debug", "net10.0", "Game.dll");

    public static string Run(string commands, string args = "", string dataDir = null)
    {
        var info = new ProcessStartInfo("dotnet", "\"" + GameDll() + "\" " + args)
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        };
        if (dataDir != null) info.Environment["UNITY_PERSISTENT_DATA_PATH"] = dataDir;
        using var p = Process.Start(info);
        var error = p.StandardError.ReadToEndAsync();
        p.StandardInput.Write(commands);
        p.StandardInput.Close();
        string output = p.StandardOutput.ReadToEnd();
        if (!p.WaitForExit(60000)) p.Kill(true);
        return output + error.Result;
    }
}
