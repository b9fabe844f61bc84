// The program's start: reads the options, registers each scene's set-up and starts the text player.
//   dotnet run --project Program.csproj -- [--scene NAME] [--edition NAME]
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        if (Array.Exists(args, a => a.StartsWith("--program="))) return Scenes.Updater();   // the DLC updater (Start/UpdateIcon.cs)
        string scene = "Pre";
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--scene") scene = args[++i];
            else if (args[i] == "--edition")
            {
                if (!Enum.TryParse(args[++i], true, out ProjectEnum edition))
                {
                    Console.Error.WriteLine("unknown edition: " + args[i] + "\neditions: " + string.Join(", ", Enum.GetNames(typeof(ProjectEnum))));
                    return 2;
                }
                ProjectSettingInit.projectEnum = edition;
            }
        }
        Scenes.Register();
        TextPlayer.Start(scene);
        TextPlayer.RunConsole(Console.In);
        return 0;
    }
}
