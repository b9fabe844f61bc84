// The DLC edition's update icon (004 SingleDLCUpdateIcon) in the login scene, and the start of the updater that its
// button launches (the A package SingleDLCUpdateTool.exe): this same build, started with --program= and --dlccode=.
using System;
using System.IO;
using SingleDLCUpdateTool;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
    /// <summary>The icon; its updateButton is filled in as the serializer does. The updater it points at is this build.</summary>
    static void UpdateIcon()
    {
        var icon = Ui.Canvas(null, "UpdateIcon").AddComponent<SingleDLCUpdateIcon>();
        string parentDir = Path.GetFullPath(Path.Combine(Application.dataPath, "..", ".."));
        string updater = Path.Combine(Application.dataPath, OperatingSystem.IsWindows() ? "Game.exe" : "Game");
        Ui.Serialized(icon, "updaterRelativePath", Path.GetRelativePath(parentDir, updater));
    }

    /// <summary>The updater's start: its one scene holds UpdateSyncManager, which runs until it quits (no commands read).</summary>
    public static int Updater()
    {
        SceneManager.Register("SingleDLCUpdateTool", () => new GameObject("UpdateSyncManager").AddComponent<UpdateSyncManager>());
        TextPlayer.Start("SingleDLCUpdateTool");
        while (!TextPlayer.Quit) TextPlayer.Wait(1);
        return 0;
    }
}
