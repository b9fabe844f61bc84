// The launchers' jobs against the server stand-in. The DLC panel of 飞机智造Pro (FlightWisdom) on the main page: the
// installed DLC programs under the build's PATH folder with their licences, card-key activation (always refused),
// launching one (a shell script of the test's own stands for the DLC program) and uninstalling; licences are bound to
// the dongle serial, which only a run with the dongle check running holds (a process, in its three seconds). The title
// bar's WeChat Pay purchase (personal edition). The department launcher 航空科创平台 (ProDepartment) in the login scene.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

[Collection("server")]
public class DlcTests : IDisposable
{
    static ServerFixture server;
    static readonly string Root = Path.Combine(Application.dataPath, "PATH");
    static readonly string GameRoot = Path.Combine(Path.GetDirectoryName(GameProcess.StreamingAssets), "PATH");

    public DlcTests(ServerFixture fixture)
    {
        server = fixture;
        server.Post("/test/reset", "");
        server.Post("/test/accounts", "{\"username\":\"pilot0001\",\"password\":\"secret123\",\"phone\":\"13912345678\",\"snCode\":\"1234\"}");
    }

    public void Dispose()
    {
        foreach (var root in new[] { Root, GameRoot }) if (Directory.Exists(root)) Directory.Delete(root, true);
    }

    /// <summary>A DLC program installed as the launcher finds it: PATH/&lt;soft&gt;/&lt;soft&gt;_Data/StreamingAssets/DLCInfo.txt.</summary>
    static string Install(string root, string soft, string key, string name)
    {
        var assets = Directory.CreateDirectory(Path.Combine(root, soft, soft + "_Data", "StreamingAssets")).FullName;
        File.WriteAllText(Path.Combine(assets, "DLCInfo.txt"), "DLCKey: " + key + "\nDLCName: " + name + "\n");
        return Path.Combine(root, soft);
    }

    static void Licence(string key, string name, string extra = "") =>
        server.Post("/test/dlc", "{\"dlcCode\":\"" + key + "\",\"dlcName\":\"" + name + "\"" + extra + "}");

    const string Login = "type Account pilot0001\ntype Password secret123\nclick LoginButton\nwait 0.1\nwait 0.6\n";

    /// <summary>In-process behind the licence check: no dongle serial reaches the panel, so no licence matches.</summary>
    static GameRun DlcPanel()
    {
        var game = new GameRun(ProjectEnum.FlightWisdom);
        game.Run(Login.TrimEnd().Split('\n'));
        return game;
    }

    // With the dongle check running (a process: its three seconds), the panel sends the serial the USBdog holds.
    [Fact]
    public void ListsInstalledDlcsWithTheirLicenceFromServer()
    {
        Install(GameRoot, "CompetitionSimulation_A", "DLC-A", "本地A");
        Install(GameRoot, "CompetitionSimulation_B", "DLC-B", "本地B");
        Install(GameRoot, "OtherTool", "DLC-C", "不是仿真");
        Install(GameRoot, "CompetitionSimulation_D", "DLC-D", "");
        Licence("DLC-A", "翼型风洞", ",\"snNumber\":\"1234\",\"expires\":\"2099-12-31\"");
        Licence("DLC-B", "机翼设计");
        var text = GameProcess.Run(Login + "show\n", "--edition FlightWisdom");
        Assert.Contains("{\"dlcCodes\":[", text);
        Assert.Contains("\"snNumber\":\"1234\"", text);
        Assert.Contains("\"dlcCode\":\"DLC-A\",\"dlcName\":\"翼型风洞\",\"statusValue\":\"有效期至2099-12-31\",\"sourceValue\":\"正常\"", text);
        Assert.Contains("\"dlcCode\":\"DLC-B\",\"dlcName\":\"机翼设计\",\"statusValue\":\"未激活\"", text);
        Assert.Contains("DLCButtons/DLCButton(Clone) | Button \"翼型风洞\"", text);
        Assert.Contains("DLCButtons/DLCButton(Clone) | Button \"机翼设计\"", text);
        Assert.DoesNotContain("DLC-C", text);
        Assert.DoesNotContain("DLC-D", text);
        Assert.Contains("DLCPanel/SNText | Text \"1234\"", text);
        Assert.Contains("DLCPanel/UserNameText | Text \"pilot0001\"", text);
    }

    [Fact]
    public void NoDlcShowsPromptManyArePagedFourAPage()
    {
        using (var game = DlcPanel())
            Assert.Contains("DLCPanel/EmptyDlcPrompt/Text | Text \"未检测到已安装的DLC\"", game.Run("show"));
        for (int i = 1; i <= 5; i++) Install(Root, "CompetitionSimulation_" + i, "DLC-" + i, "模块" + i);
        using (var game = DlcPanel())
        {
            var shown = game.Run("show");
            Assert.Equal(4, Regex.Matches(shown, "DLCButton\\(Clone\\) \\| Button \"模块").Count);
            Assert.Contains("RightArrow | Button \">\"\n", shown.Replace("\r", ""));
            shown = game.Run("click RightArrow", "show");
            Assert.Single(Regex.Matches(shown, "DLCButton\\(Clone\\) \\| Button \"模块"));
            Assert.Contains("RightArrow | Button \">\" (not interactable)", shown);
            Assert.DoesNotContain("EmptyDlcPrompt", shown);
        }
    }

    [Fact]
    public void CardKeyIsFilteredCheckedForLengthThenRefusedByServer()
    {
        Install(Root, "CompetitionSimulation_A", "DLC-A", "翼型风洞");
        using var game = DlcPanel();
        int from = server.Console.Length;
        var shown = game.Run("click DLCButton(Clone)", "wait 0.2", "type CardKey ab-c1", "show");
        Assert.Contains("ActivatePanel/CardKey | InputField \"ABC1\"", shown);
        game.Run("click ConfirmButton", "wait 0.2");
        Assert.Equal("卡密格式错误，请输入12位字母或数字", NetworkManager.Instance.returnInfo);
        Assert.DoesNotContain("activeDlc", server.Console.Substring(from));
        shown = game.Run("type CardKey abcd-1234-efgh-5678", "show", "click ConfirmButton", "wait 0.2");
        Assert.Contains("ActivatePanel/CardKey | InputField \"ABCD1234EFGH\"", shown);
        Assert.Contains("/client/dcl/activeDlc -> 200", server.Console);
        Assert.Equal("卡密无效", NetworkManager.Instance.returnInfo);
        Assert.Contains("ActivatePanel/ConfirmButton", game.Run("show"));
        Assert.DoesNotContain("ActivatePanel", game.Run("click CancelButton", "show"));
    }

    // what a click does with the licence the server holds for this dongle
    [Theory]
    [InlineData(",\"expires\":\"2020-01-01\"", "已过期", "ActivatePanel/ConfirmButton")]
    [InlineData(",\"expires\":\"2099-12-31\",\"disabled\":true", "该DLC已停用", "Tips/Text | Text \"该DLC已停用\"")]
    public void LicenceStateDecidesActivationOrTip(string licence, string hint, string expected)
    {
        Install(GameRoot, "CompetitionSimulation_A", "DLC-A", "翼型风洞");
        Licence("DLC-A", "翼型风洞", ",\"snNumber\":\"1234\"" + licence);
        var text = GameProcess.Run(Login + "click DLCButton(Clone)\nwait 0.2\nshow\n", "--edition FlightWisdom");
        Assert.True(text.Contains(expected), text);
        Assert.Contains("ExpireHintImage/ExpireHintText | Text \"" + hint + "\"", text);
        Assert.DoesNotContain("启动：", text);
    }

    // The DLC program is the test's own shell script: it keeps the hand-off file it was given and runs until told to quit.
    [Fact]
    public void LaunchHandsOffLoginAndFreezesLauncherUntilProgramExits()
    {
        var dir = Install(GameRoot, "CompetitionSimulation_A", "DLC-A", "翼型风洞");
        var exe = Path.Combine(dir, "CompetitionSimulation_A.exe");
        File.WriteAllText(exe, "#!/bin/sh\nd=$(dirname \"$0\")\ncp \"$d/CompetitionSimulation_A_Data/StreamingAssets/uuId.json\" \"$d/seen.json\"\n" +
                               "while [ ! -f \"$d/quit\" ]; do sleep 0.05; done\n");
        File.SetUnixFileMode(exe, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        Licence("DLC-A", "翼型风洞", ",\"snNumber\":\"1234\"");
        int from = server.Console.Length;
        using var game = new GameProcess("--edition FlightWisdom");
        game.Send(Login + "click DLCButton(Clone)\nwait 0.1\nshow\n");
        var seen = Path.Combine(dir, "seen.json");
        for (int i = 0; i < 100 && !File.Exists(seen); i++) Thread.Sleep(100);
        var handOff = JsonUtility.FromJson<UUID1>(File.ReadAllText(seen));
        Assert.Equal("pilot0001", handOff.username);
        Assert.True(string.IsNullOrEmpty(handOff.password));
        Assert.False(string.IsNullOrEmpty(handOff.token));
        File.WriteAllText(Path.Combine(dir, "quit"), "");
        // the launcher's watcher looks every 0.5 s; once it sees the exit the panel asks for the list again
        for (int i = 0; i < 25 && Regex.Matches(server.Console.Substring(from), "getDlcUser").Count < 2; i++) { game.Send("wait 0.02"); Thread.Sleep(200); }
        game.Send("show");
        var text = game.Finish();
        Assert.Contains("[启动器] 已冻结（低功耗待机）", text);
        var frozen = text.Substring(text.IndexOf("scene: MainPage"));
        Assert.Contains("DLCPanel/SecurityMask | Image", frozen.Substring(0, frozen.IndexOf("[启动器] 启动器已恢复")));
        Assert.Contains("[DLC] 子程序已关闭，启动器已恢复", text);
        Assert.DoesNotContain("SecurityMask", text.Substring(text.LastIndexOf("scene: MainPage")));
    }

    [Fact]
    public void NoProgramThereFailsToStartThenUninstallRemovesIt()
    {
        var dir = Install(GameRoot, "CompetitionSimulation_A", "DLC-A", "翼型风洞");
        Licence("DLC-A", "翼型风洞", ",\"snNumber\":\"1234\"");
        var text = GameProcess.Run(Login + "click DLCButton(Clone)\nwait 0.1\nshow\nrclick DLCButton(Clone)\n" +
                                   "click ContextUninstallButton\nclick UninstallConfirmButton\nshow\n", "--edition FlightWisdom");
        Assert.Contains("未找到 DLC 主程序：" + Path.Combine(dir, "CompetitionSimulation_A.exe"), text);
        Assert.DoesNotContain("SecurityMask", text);
        Assert.DoesNotContain("冻结", text);
        Assert.False(Directory.Exists(dir));
        Assert.Contains("DLCPanel/EmptyDlcPrompt/Text | Text \"未检测到已安装的DLC\"", text);
    }

    // The personal edition's title bar: the service is bought by WeChat Pay; the order stays unpaid until the test pays it.
    [Fact]
    public void BuysServiceWithWeChatPayQrPolledUntilPaid()
    {
        using var game = new GameRun(ProjectEnum.PersonalFTD);
        game.Run(Login.TrimEnd().Split('\n'));
        var shown = game.Run("click PayButton", "show");
        Assert.True(shown.Contains("TitleBar/PayStateText | Text \"未开通\""), shown + game.Output);
        Assert.Contains("PayPanel/Product0 | Text \"VIP服务  ￥199.00（原价￥199.00）  365\"", shown);
        shown = game.Run("click Product0/BuyButton", "wait 0.2", "show");
        var order = NetworkManager.Instance.orderNo;
        Assert.Contains("CodePayPanel/PayPriceText | Text \"￥199.00\"", shown);
        var qr = (Texture2D)GameObject.Find("PayQRCode").GetComponent<UnityEngine.UI.RawImage>().texture;
        var pixels = qr.GetPixels32().SelectMany(c => new[] { c.r, c.g, c.b, c.a }).ToArray();
        var read = new ZXing.BarcodeReaderGeneric().Decode(new ZXing.RGBLuminanceSource(pixels, qr.width, qr.height, ZXing.RGBLuminanceSource.BitmapFormat.RGBA32));
        Assert.Equal("weixin://wxpay/bizpayurl?pr=" + order, read.Text);
        int from = server.Console.Length;
        shown = game.Run("wait 3.1", "show");
        Assert.Contains("/vue/wx-pay/byOrderNo -> 200", server.Console.Substring(from));
        Assert.Contains("CodePayPanel/PayQRCode", shown);
        server.Post("/test/orders/" + order + "/paid", "");
        shown = game.Run("wait 3.1", "show");
        Assert.Contains("TitleBar/PayStateText | Text \"已开通\"", shown);
        Assert.DoesNotContain("CodePayPanel", shown);
        Assert.DoesNotContain("PayButton", shown);
    }

    [Fact]
    public void CouponMustBeGivenAndIsRefusedPriceStays()
    {
        using var game = new GameRun(ProjectEnum.PersonalFTD);
        game.Run(Login.TrimEnd().Split('\n'));
        game.Run("click PayButton", "click CutCodeButton", "wait 0.1");
        Assert.Equal("请输入优惠券码", NetworkManager.Instance.returnInfo);
        int from = server.Console.Length;
        var shown = game.Run("type CutCodeInput SAVE50", "click CutCodeButton", "wait 0.2", "show");
        Assert.Contains("/system/coupon/verifyCode -> 200", server.Console.Substring(from));
        Assert.Equal("优惠券无效", NetworkManager.Instance.returnInfo);
        Assert.False(NetworkManager.Instance.isUseCutCode);
        Assert.Contains("PayPanel/CutCodeButton | Button \"使用优惠券\"\n", shown.Replace("\r", ""));
        Assert.Contains("PayPanel/Product0 | Text \"VIP服务  ￥199.00", shown);
    }

    // The department launcher reads its installed version from config.ini beside the program's folder.
    static readonly string Config = Path.Combine(Path.GetDirectoryName(Application.dataPath), "config.ini");

    static GameRun Department(string version = "1.0.0")
    {
        File.WriteAllText(Config, "[config]\nversion=" + version + "\n");
        var game = new GameRun(ProjectEnum.ProDepartment);
        game.Run("wait 0.5", "type DepartmentAccount pilot0001", "type DepartmentPassword secret123", "click DepartmentLoginButton", "wait 0.5");
        return game;
    }

    [Fact]
    public void DepartmentLauncherLogsInRegistersDeviceShowsModulesAndNewVersion()
    {
        server.Post("/test/version", "{\"versionName\":\"1.1.0\",\"address\":\"https://train.example/download/1.1.0.zip\"}");
        var address = Path.Combine(Path.GetDirectoryName(Application.dataPath), "Address.txt");
        try
        {
            using var game = Department();
            var shown = game.Run("show");
            Assert.True(shown.Contains("DepartmentMain/DepartmentUserName | Text \"pilot0001\""), shown + game.Output);
            Assert.Contains("/system/device/editByClientVersionAndClientName -> 200", server.Console);
            Assert.Contains("Titles/DepartmentTitle(Clone) | Button \"飞机设计\"", shown);
            Assert.Contains("Titles/DepartmentTitle(Clone) | Button \"竞赛\"", shown);
            Assert.Equal(2, Regex.Matches(shown, "Normal/Lock \\| Image").Count);
            Assert.Contains("Modules/DepartmentModule(Clone) | Button \"VR飞行工坊\"", shown);
            Assert.DoesNotContain("我的机库", shown);
            Assert.Contains("我的机库", game.Run("click ModuleRightArrow", "show"));
            shown = game.Run("click OpenRefreshButton", "wait 0.2", "show");
            Assert.Contains("UpdatePanel/CurrentVersionText | Text \"当前版本:1.0.0\"", shown);
            Assert.Contains("UpdatePanel/NewestVersionText | Text \"最新版本:1.1.0\"", shown);
            game.Run("click StartDownLoadButton");
            Assert.Equal("https://train.example/download/1.1.0.zip", File.ReadAllText(address));
            Assert.Contains("SlicenUpdata.exe", game.Output);
        }
        finally { File.Delete(Config); File.Delete(address); }
    }

    [Theory]
    [InlineData("1.0.0", false, null)]
    [InlineData("0.9.0", false, "最新版本:1.0.0")]
    [InlineData("1.0.0", true, "该版本未完全下载完成，请继续更新")]
    public void VersionCheckAgainstInstalledAndUnfinishedDownload(string installed, bool loading, string expected)
    {
        var marker = Path.Combine(Path.GetDirectoryName(Application.dataPath), "isLoading.txt");
        if (loading) File.WriteAllText(marker, "");
        try
        {
            using var game = Department(installed);
            var shown = game.Run("show");
            Assert.Equal(expected != null, shown.Contains("RefreshTip/OpenRefreshButton"));
            if (expected != null) Assert.Contains("NewestVersionText | Text \"" + expected + "\"", game.Run("click OpenRefreshButton", "show"));
        }
        finally { File.Delete(Config); File.Delete(marker); }
    }

    [Theory]
    [InlineData("ab c", "密码由8-20位字符组成，不能有空格！")]
    [InlineData("wrongpass1", "密码错误")]
    public void DepartmentLoginRefusedStaysOnLogin(string password, string tip)
    {
        File.WriteAllText(Config, "[config]\nversion=1.0.0\n");
        try
        {
            using var game = new GameRun(ProjectEnum.ProDepartment);
            var shown = game.Run("wait 0.5", "type DepartmentAccount pilot0001", "type DepartmentPassword " + password, "click DepartmentLoginButton", "wait 0.2", "show");
            Assert.Equal(tip, GameObject.FindObjectOfType<DeparmentManage>().returnInfo);
            Assert.Contains("DepartmentLogin/DepartmentLoginButton", shown);
            Assert.DoesNotContain("DepartmentMain", shown);
        }
        finally { File.Delete(Config); }
    }

    [Fact]
    public void HeartbeatEveryTenSecondsUntilAccountIsChanged()
    {
        try
        {
            using var game = Department();
            int from = server.Console.Length;
            game.Run("wait 10.2");
            Assert.Single(Regex.Matches(server.Console.Substring(from), "POST /dev-api/userOnline/detect -> 200"));
            var shown = game.Run("click AccountSecurityButton", "click ChangeAccountButton", "wait 0.2", "show");
            Assert.Contains("GET /dev-api/logout -> 200", server.Console.Substring(from));
            Assert.Contains("DepartmentLogin/DepartmentLoginButton", shown);
            from = server.Console.Length;
            game.Run("wait 10.2");
            Assert.DoesNotContain("userOnline", server.Console.Substring(from));
        }
        finally { File.Delete(Config); }
    }

    // A module is a scene of this program or an outside program given the login; the test's script stands for the latter.
    [Fact]
    public void DepartmentModulesOpenSceneOrStartProgramWithLogin()
    {
        var dir = Path.Combine(Root, "VRFlyingWorkshop");
        Directory.CreateDirectory(Path.Combine(dir, "VRFlyingWorkshop_Data", "StreamingAssets"));
        var exe = Path.Combine(dir, "VRFlyingWorkshop.exe");
        File.WriteAllText(exe, "#!/bin/sh\ntouch \"$(dirname \"$0\")/started\"\n");
        File.SetUnixFileMode(exe, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        try
        {
            using (var game = Department())
            {
                var modules = GameObject.FindObjectsOfType<UnityEngine.UI.Button>().Where(b => b.name == "DepartmentModule(Clone)" && b.gameObject.activeInHierarchy).ToList();
                UnityEngine.UI.UIPlayer.Click(modules.Single(b => b.GetComponentInChildren<UnityEngine.UI.Text>().text == "VR飞行工坊").gameObject);
                var shown = game.Run("wait 0.2", "show");
                var handOff = JsonUtility.FromJson<UUID1>(File.ReadAllText(Path.Combine(dir, "VRFlyingWorkshop_Data", "StreamingAssets", "uuId.json")));
                Assert.Equal("pilot0001", handOff.username);
                Assert.True(string.IsNullOrEmpty(handOff.password));
                Assert.False(string.IsNullOrEmpty(handOff.token) || string.IsNullOrEmpty(handOff.uuId));
                for (int i = 0; i < 50 && !File.Exists(Path.Combine(dir, "started")); i++) Thread.Sleep(100);
                Assert.True(File.Exists(Path.Combine(dir, "started")));
                Assert.Contains("DepartmentMode | CanvasGroup alpha 0.7 (not interactable)", shown);
                Assert.Contains("DepartmentSecurityMask | Image", shown);
            }
            using (var game = Department())
                Assert.Contains("scene: EditPlane", game.Run("click DepartmentModule(Clone)", "wait 0.1", "show"));
        }
        finally { File.Delete(Config); }
    }
}
