// Starts the game the way the program does (its own scene set-ups) and captures what it prints.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameRun : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter original = Console.Out;
    public readonly string DataDir = Path.Combine(Path.GetTempPath(), "workshop-tests-" + Guid.NewGuid().ToString("N"));

    /// <summary>Behind the licence check: the game's scenes, with the USBdog switched off before its first frame.</summary>
    public GameRun(ProjectEnum edition = ProjectEnum.None, string scene = "Pre", bool dongleOff = true)
    {
        Directory.CreateDirectory(DataDir);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataDir);
        Console.SetOut(output);
        ProjectSettingInit.projectEnum = edition;
        Scenes.Register();
        if (dongleOff) SceneManager.afterSetup += SwitchOffDongle;
        TextPlayer.Start(scene);
        TextPlayer.Frame();
    }

    static void SwitchOffDongle(string scene)
    {
        var dog = UnityEngine.Object.FindObjectOfType<USBdog>();
        if (dog != null) dog.enabled = false;
    }

    public string Output => output.ToString();
    public string Run(params string[] commands)
    {
        int from = output.GetStringBuilder().Length;
        foreach (var c in commands) TextPlayer.Run(c);
        return output.ToString().Substring(from);
    }

    public void Dispose()
    {
        SceneManager.afterSetup -= SwitchOffDongle;
        EngineLoop.Reset();
        Console.SetOut(original);
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}
