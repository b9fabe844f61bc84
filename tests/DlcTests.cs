// The DLC panel of 飞机智造Pro (FlightWisdom) on the main page, after the account login behind the licence check: the
// installed DLC programs under the build's PATH folder, their licences from the server stand-in, card-key activation
// (always refused), launching one (a shell script of the test's own stands for the DLC program) and uninstalling.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

[Collection("server")]
public class DlcTests : IDisposable
{
    static ServerFixture server;
    static readonly string Root = Path.Combine(Application.dataPath, "PATH");

    public DlcTests(ServerFixture fixture)
    {
        server = fixture;
        server.Post("/test/reset", "");
        server.Post("/test/accounts", "{\"username\":\"pilot0001\",\"password\":\"secret123\",\"phone\":\"13912345678\",\"snCode\":\"1234\"}");
    }

    public void Dispose() { if (Directory.Exists(Root)) Directory.Delete(Root, true); }

    /// <summary>A DLC program installed as the launcher finds it: PATH/&lt;soft&gt;/&lt;soft&gt;_Data/StreamingAssets/DLCInfo.txt.</summary>
    static string Install(string soft, string key, string name)
    {
        var assets = Directory.CreateDirectory(Path.Combine(Root, soft, soft + "_Data", "StreamingAssets")).FullName;
        File.WriteAllText(Path.Combine(assets, "DLCInfo.txt"), "DLCKey: " + key + "\nDLCName: " + name + "\n");
        return Path.Combine(Root, soft);
    }

    static void Licence(string key, string name, string extra = "") =>
        server.Post("/test/dlc", "{\"dlcCode\":\"" + key + "\",\"dlcName\":\"" + name + "\"" + extra + "}");

    static GameRun DlcPanel()
    {
        var game = new GameRun(ProjectEnum.FlightWisdom);
        game.Run("type Account pilot0001", "type Password secret123", "click LoginButton", "wait 1", "wait 1");
        return game;
    }

    [Fact]
    public void ListsInstalledDlcsWithTheirLicenceFromServer()
    {
        Install("CompetitionSimulation_A", "DLC-A", "本地A");
        Install("CompetitionSimulation_B", "DLC-B", "本地B");
        Install("OtherTool", "DLC-C", "不是仿真");
        Licence("DLC-A", "翼型风洞", ",\"snNumber\":\"1234\",\"expires\":\"2099-12-31\"");
        Licence("DLC-B", "机翼设计");
        using var game = DlcPanel();
        var shown = game.Run("show");
        Assert.Contains("/client/dcl/getDlcUser -> 200", server.Console);
        Assert.Contains("DLCButtons/DLCButton(Clone) | Button \"翼型风洞\"", shown);
        Assert.Contains("DLCButtons/DLCButton(Clone) | Button \"机翼设计\"", shown);
        Assert.DoesNotContain("不是仿真", shown);
        Assert.True(shown.Contains("SNText | Text \"1234\""), shown + game.Output);
        Assert.Contains("UserNameText | Text \"pilot0001\"", shown);
    }
}
