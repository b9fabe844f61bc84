// The hangars, the wind-tunnel menu and sharing a plane's archive, reached from the main page after the editor login.
// That login calls the dongle check itself, so each job runs as the README starts the game, in the three seconds of
// game time before the refusal ends it (GameProcess), against the server stand-in.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("server")]
public class HangarTests
{
    static ServerFixture server;
    const string Login = "type Account pilot0001\ntype Password secret123\nclick EditorLoginButton\nwait 0.3\n";

    public HangarTests(ServerFixture fixture)
    {
        server = fixture;
        server.Post("/test/reset", "");
        server.Post("/test/accounts", "{\"username\":\"pilot0001\",\"password\":\"secret123\",\"phone\":\"13912345678\",\"snCode\":\"1234\"}");
    }

    static string Part(string x) => "{\"localPosition\":{\"x\":" + x + ",\"y\":0,\"z\":0},\"localRotation\":{\"x\":0,\"y\":0,\"z\":0,\"w\":1},\"localScale\":{\"x\":1,\"y\":1,\"z\":1}}";
    /// <summary>A plane of prototype type (0 CJ-6 … 3 Huixing) as the editor saves it.</summary>
    static string PlaneInfo(int type, int weight) =>
        "{\"moduleIndex\":{\"BodyIndex\":" + type + ",\"LeftWingIndex\":" + type + ",\"RightWingIndex\":" + type + ",\"TailHLIndex\":" + type +
        ",\"TailHRIndex\":" + type + ",\"TailVIndex\":" + type + "},\"thrustType\":1,\"totalWeight\":" + weight + ",\"PolesWeight\":12.5,\"BodyWeight\":150," +
        "\"LwingWeight\":40.5,\"RwingWeight\":40.5,\"PlaneBody\":" + Part("0") + ",\"LeftWing\":" + Part("-2.5") + ",\"RightWing\":" + Part("2.5") +
        ",\"Tail_H_L\":" + Part("-1") + ",\"Tail_H_R\":" + Part("1") + ",\"Tail_V\":" + Part("0") + "}";
    static byte[] Png(int w, int h) { var t = new Texture2D(w, h); return t.EncodeToPNG(); }
    static void CloudPlane(int slot, string name, int type, int weight)
    {
        server.Http.PostAsync(server.Url + "/test/files/profile/thumb" + slot + ".png", new System.Net.Http.ByteArrayContent(Png(40 + slot, 30))).Wait();
        server.Post("/test/hangar", "{\"username\":\"pilot0001\",\"slot\":" + slot + ",\"name\":\"" + name + "\",\"chartlet\":\"/profile/thumb" + slot +
            ".png\",\"planeInfo\":" + PlaneInfo(type, weight) + "}");
    }
    static string Run(string commands, string edition = "", string dataDir = null) =>
        GameProcess.Run(Login + commands, edition == "" ? "" : "--edition " + edition, dataDir);
    // the plane's four paint textures load one after the other (one request per wait): until then the strip is locked
    const string Settle = "wait 0.05\nwait 0.05\nwait 0.05\nwait 0.05\nwait 0.05\n";
    static string After(string text, string mark) => text.Substring(text.LastIndexOf(mark));

    [Theory]
    [InlineData("", "professional")]
    [InlineData("PersonalFTD", "personal")]
    public void CloudHangarListsPlanesWithThumbnails(string edition, string api)
    {
        CloudPlane(1, "蓝鹰", 0, 300);
        CloudPlane(2, "红隼", 1, 420);
        server.Post("/test/hangar", "{\"username\":\"pilot0001\",\"slot\":3,\"name\":\"草稿\",\"chartlet\":\"\",\"planeInfo\":" + PlaneInfo(2, 100) + "}");
        var text = Run("click MyHangerButton\nwait 0.3\nshow\n", edition);
        var shown = After(text, "scene: ");
        Assert.Contains("scene: MyHanger", shown);
        Assert.Contains("POST /dev-api/" + api + "/service/getHangarByUUID -> 200", server.Console);
        Assert.Contains("Items/0 | Button \"蓝鹰\"", shown);
        Assert.Contains("Items/1 | Button \"红隼\"", shown);
        Assert.Contains("下载了图片：https://editor-api.example/dev-api/profile/thumb1.png", text);
        Assert.Contains("下载了图片：https://editor-api.example/dev-api/profile/thumb2.png", text);
        Assert.Contains("Items/2 | Button \"3\"", shown);   // a plane saved without a thumbnail keeps only its number
        Assert.Contains("PlaneName | Text \"蓝鹰\"", shown);
        Assert.Contains("weight | Text \"质量   飞机总重 300.00KG\"", shown);
    }

    // the local hangar lists the planes the main page synced into StreamingAssets/LocalAircraftInfo, in sort.txt's order,
    // offers no 管理机库 outside manage mode, and its wind-tunnel menu returns to it
    [Fact]
    public void LocalHangarListsSyncedPlanesWithThumbnails()
    {
        string root = Path.Combine(GameProcess.StreamingAssets, "LocalAircraftInfo");
        string paint = Convert.ToBase64String(Png(2048, 2048));   // the paint textures' size, as the editor saves them
        foreach (var (id, number, name) in new[] { (7, 2, "银燕"), (8, 1, "雪鸮") })
            server.Post("/test/planes", "{\"id\":" + id + ",\"name\":\"" + name + "\",\"number\":" + number + ",\"files\":[" +
                string.Join(",", Enumerable.Range(0, 5).Select(i => "\"" + (i < 4 ? paint : Convert.ToBase64String(Png(48, 27))) + "\"")) +
                "],\"dataText\":" + System.Text.Json.JsonSerializer.Serialize(PlaneInfo(id - 7, 200 + id)) + "}");
        try
        {
            var text = Run(Settle + "click LocalHangerButton\n" + Settle + "show\nclick FinishButton\nwait 0.1\nshow\nclick CloseButton\nwait 0.1\nshow\n");
            var shows = text.Split("scene: ").Skip(1).ToArray();
            var shown = shows[0];
            Assert.True(shown.StartsWith("MyLocalHanger"), text);
            Assert.Contains("Items/0 | Button \"雪鸮\"", shown);
            Assert.Contains("Items/1 | Button \"银燕\"", shown);
            Assert.Contains("weight | Text \"质量   飞机总重 208.00KG\"", shown);
            Assert.DoesNotContain("ManageHangerButton", shown);   // its delete knows only the cloud hangar: not offered here
            Assert.DoesNotContain("加载本地纹理失败", text);
            Assert.Contains("NameImage/NameText | Text \"雪鸮\"", shows[1]);   // the paint textures and the thumbnail go with it
            Assert.Contains("下载了图片：" + Path.Combine(root, "8", "Screenshot.png"), text);
            Assert.StartsWith("MyLocalHanger", shows[2]);
        }
        finally { if (Directory.Exists(root)) Directory.Delete(root, true); }
    }

    // a part shows its own size and mass, anything else the plane's totals
    [Fact]
    public void InspectPartThenTotalsThenOtherPlane()
    {
        CloudPlane(1, "蓝鹰", 0, 300);
        CloudPlane(2, "红隼", 2, 420);
        var text = Run("click MyHangerButton\n" + Settle + "click CJ-6/左机翼\nshow\nclick Floor\nshow\n");
        var shows = text.Split("scene: ").Skip(1).ToArray();
        Assert.Contains("sca | Text \"尺寸 宽:4.00，高:0.20，长:1.50\"", shows[0]);
        Assert.Contains("weight | Text \"质量   左机翼 40.50KG\"", shows[0]);
        Assert.Contains("weight | Text \"质量   飞机总重 300.00KG\"", shows[1]);
        Assert.Contains("pole | Text \"起落架 12.50KG\"", shows[1]);
        Assert.Contains("sca | Text \"尺寸 宽:9.00，高:2.70，长:7.00\"", shows[1]);
        Assert.Contains("总翼展 | Text \"9.00m\"", shows[1]);
        Assert.Contains("展弦比 | Text \"6.75\"", shows[1]);   // span² / wing area: 9² / 12
    }

    // cancel keeps the plane; OK deletes that slot and reloads; clearing empties the hangar
    // LongPressTrigger on a plane: a press held 1 s opens the hangar's management, a shorter one does not
    [Fact]
    public void LongPressOnAPlaneOpensHangarManagement()
    {
        CloudPlane(1, "蓝鹰", 0, 300);
        var text = Run("click MyHangerButton\nwait 0.3\npress Items/0 0.5\nshow\npress Items/0 1.1\nshow\n");
        var shows = text.Split("scene: ").Skip(1).ToArray();
        Assert.Contains("ManageHangerButton | Button \"管理机库\"", shows[0]);
        Assert.Contains("ManageHangerButton | Button \"完成\"", shows[1]);
        Assert.Contains("ClearHangerButton", shows[1]);
    }

    [Fact]
    public void DeleteOnePlaneThenClearHangar()
    {
        CloudPlane(1, "蓝鹰", 0, 300);
        CloudPlane(2, "红隼", 1, 420);
        CloudPlane(3, "白鹭", 2, 380);
        var text = Run("click MyHangerButton\nwait 0.3\nclick ManageHangerButton\nclick Items/1/remove\nclick ClearOnePlanePanel/CancelButton\nshow\n" +
            "click Items/1/remove\nclick ClearOnePlanePanel/OKButton\nwait 0.3\nshow\n");
        var shows = text.Split("scene: ").Skip(1).ToArray();
        Assert.Contains("Items/1 | Button \"红隼\"", shows[0]);
        Assert.Contains("POST /dev-api/professional/service/delhangar -> 200", server.Console);
        Assert.Contains("Items/0 | Button \"蓝鹰\"", shows[1]);
        Assert.Contains("Items/1 | Button \"白鹭\"", shows[1]);
        Assert.DoesNotContain("红隼", shows[1]);
        Assert.DoesNotContain("ClearOnePlanePanel", shows[1]);

        text = Run("click MyHangerButton\nwait 0.3\nclick ManageHangerButton\nclick ClearHangerButton\nclick ClearAllPlanePanel/OKButton\nwait 0.3\nshow\n");
        var shown = After(text, "scene: ");
        Assert.DoesNotContain("Items/", shown);
        Assert.Contains("FinishButton | Button \"试飞\" (not interactable)", shown);
        Assert.Contains("\"data\":[]", server.Get("/test/hangar/pilot0001").Replace(" ", ""));
    }

    // the chosen plane goes to the wind-tunnel menu (its name and thumbnail, rule pages, start) or back to the editor
    [Fact]
    public void TestFlyThroughWindTunnelMenuOrEditPlane()
    {
        CloudPlane(1, "蓝鹰", 0, 300);
        CloudPlane(2, "红隼", 1, 420);
        var text = Run("click MyHangerButton\n" + Settle + "choose ThrustDropdown 2\nclick FinishButton\nwait 0.2\nshow\n" +
            "click LeftArrowButton\nclick RightArrowButton\nclick RuleImage\nshow\nclick StartGameButton\nwait 0.1\nshow\n");
        var shows = text.Split("scene: ").Skip(1).ToArray();
        Assert.StartsWith("PlaneTestMenu", shows[0]);
        Assert.Contains("NameImage/NameText | Text \"蓝鹰\"", shows[0]);
        Assert.Contains("RulePage1/Text", shows[0]);
        Assert.Contains("下载了图片：https://server.example/dev-api/profile/thumb1.png", text);
        Assert.Contains("RulePage2/Text", shows[1]);
        Assert.Contains("MaxImage/MaxImageClose | Button", shows[1]);
        Assert.StartsWith("PlaneTestScene 3", shows[2]);

        text = Run("click MyHangerButton\n" + Settle + "click FinishButton\nwait 0.1\nclick CloseButton\n" + Settle + "show\nclick EditorButton\nwait 0.1\nshow\n");
        shows = text.Split("scene: ").Skip(1).ToArray();
        Assert.StartsWith("MyHanger", shows[0]);
        Assert.Contains("PlaneName | Text \"蓝鹰\"", shows[0]);
        Assert.StartsWith("EditPlane", shows[1]);
        Assert.Contains("跳转场景MyHanger->EditPlane", text);
    }

    // H4 into the test flight and back: the flight starts with the hangar's plane (its engine; its base paint, copied at
    // the paint size) and its way back is that hangar
    [Fact]
    public void HangarPlaneStartsInTheTestFlightAndGoesBackToTheHangar()
    {
        CloudPlane(1, "蓝鹰", 2, 300);
        var text = Run("click MyHangerButton\n" + Settle + "click FinishButton\nwait 0.2\nclick StartGameButton\nwait 1.2\nshow\nclick CloseButton\nwait 0.1\nshow\n");
        var shows = text.Split("scene: ").Skip(1).ToArray();
        Assert.StartsWith("PlaneTestScene 3", shows[0]);
        Assert.Contains("PowerText | Text \"中功率发动机\"", shows[0]);
        Assert.Contains("Canvas/StartButton | Button \"开始试飞\"", shows[0]);
        Assert.DoesNotContain("Exception", text.Substring(text.IndexOf("->PlaneTestScene 3")));
        Assert.StartsWith("MyHanger", shows[1]);
        Assert.Contains("PlaneName | Text \"蓝鹰\"", shows[1]);
    }

    // manage mode (ThirdParty, whose editor login asks for no dongle: in-process): the hangar lists the account's planes,
    // a marked plane is imported and comes back marked, one is test-flown and comes back, a delete removes the chosen
    // one from the hangar, and the other is re-edited
    [Fact]
    public void ManageModeHangarImportsFliesDeletesAndReEdits()
    {
        CloudPlane(1, "蓝鹰", 0, 300);
        CloudPlane(2, "红隼", 1, 420);
        using var game = new GameRun(ProjectEnum.ThirdParty);
        string Do(string commands) => game.Run(commands.Split('\n', StringSplitOptions.RemoveEmptyEntries));
        var shows = Do(Login + "click MyHangerButton\n" + Settle + "click Items/1\n" + Settle + "show\nclick Items/1/Toggle\nclick ManageHangerButton\n" +
            "click ManageHangerButton\nwait 0.1\nclick FinishButton\nwait 0.2\nclick StartGameButton\nwait 1.2\nshow\nclick CloseButton\n" + Settle +
            "show\nclick ManageHangerButton\nclick Items/0/remove\nclick ClearOnePlanePanel/OKButton\n" + Settle + "show\nclick EditorButton\nwait 0.1\nshow\n")
            .Split("scene: ").Skip(1).ToArray();
        Assert.Contains("POST /dev-api/system/plane/listPlane -> 200", server.Console);
        Assert.Contains("Items/0 | Button \"蓝鹰\"", shows[0]);
        Assert.Contains("Items/1 | Button \"红隼\"", shows[0]);
        Assert.Contains("weight | Text \"质量   飞机总重 420.00KG\"", shows[0]);
        Assert.Contains("POST /dev-api/system/plane/importPlane -> 200", server.Console);
        Assert.StartsWith("PlaneTestScene 3", shows[1]);
        Assert.StartsWith("MyHanger", shows[2]);
        Assert.Contains("Items/0/Toggle | Toggle off", shows[2]);
        Assert.Contains("Items/1/Toggle | Toggle on", shows[2]);   // the server holds the import
        Assert.Contains("Items/0 | Button \"红隼\"", shows[3]);
        Assert.DoesNotContain("Button \"蓝鹰\"", shows[3]);
        Assert.StartsWith("EditPlane", shows[4]);
        Assert.Contains("跳转场景MyHanger->EditPlane", game.Output);
    }

    // the archive card is filled, rendered and uploaded; its page address comes back as a QR code
    [Fact]
    public void ArchiveCardUploadedAndShownAsQrCode()
    {
        CloudPlane(1, "蓝鹰", 0, 300);
        var text = Run("click MyHangerButton\nwait 0.1\nclick AirInfoButton\ntype AirNameInput \nshow\n" +
            "type AirNameInput 蓝鹰二号\nclick AirInfoSureButton\nwait 0.1\nwait 0.6\nshow\n");
        var shows = text.Split("scene: ").Skip(1).ToArray();
        Assert.Contains("UserNameInput | InputField \"pilot0001\"", shows[0]);
        Assert.Contains("AirInfoSureButton | Button \"确认\" (not interactable)", shows[0]);
        Assert.Contains("POST /dev-api/system/file/planPath -> 200", server.Console);
        var url = System.Text.RegularExpressions.Regex.Match(text, @"\[BarcodeCam\] 二维码已生成: (https://pro-api\.example(/dev-api/profile/plan/pilot0001/\w+\.png))");
        Assert.True(url.Success, text);
        var card = new Texture2D(2, 2);
        Assert.True(card.LoadImage(server.Http.GetByteArrayAsync(server.Url + url.Groups[2].Value).Result));
        Assert.Equal((1920, 1080), (card.width, card.height));
        Assert.Contains("QRCode | RawImage", shows[1]);
        Assert.Contains("飞机名称 | Text \"蓝鹰二号\"", shows[1]);
        Assert.Contains("机师姓名 | Text \"pilot0001\"", shows[1]);
    }

    // the personal edition shares the archive to the community: images captured, title and introduction typed,
    // multipart upload, the returned publish page opened; no title is refused, an upload repeated at once is rate limited
    const string SharePanel = "click MyHangerButton\n" + Settle + "click AirInfoButton\nwait 0.1\nclick ShareToCommunityButton\nwait 0.1\nwait 0.1\n";
    [Fact]
    public void ShareToCommunityOpensPublishPage()
    {
        CloudPlane(1, "蓝鹰", 0, 300);
        var text = Run(SharePanel + "type TitleInput \nclick PublishButton\nshow\ntype TitleInput 蓝鹰试飞\ntype IntroInput 双翼设计\nclick PublishButton\nwait 0.1\nshow\n" +
            "click PublishButton\nwait 0.1\nshow\n", "PersonalFTD");
        var shows = text.Split("scene: ").Skip(1).ToArray();
        Assert.Contains("ShareStatus | Text \"请先填写帖子标题\"", shows[0]);
        var draft = System.Text.Json.JsonDocument.Parse(server.Get("/test/share")).RootElement.EnumerateArray().Single();
        Assert.Contains("Application.OpenURL: https://test.share-api.example/p/" + draft.GetProperty("Key").GetString(), text);
        Assert.Contains("ShareStatus | Text \"已上传，请在浏览器里登录后完成发布\"", shows[1]);
        Assert.Equal(4, draft.GetProperty("Images").GetInt32());   // cover, two more views, the archive card
        var payload = System.Text.Json.JsonDocument.Parse(draft.GetProperty("Payload").GetString()).RootElement;
        Assert.Equal("蓝鹰试飞", payload.GetProperty("title").GetString());
        Assert.Equal("双翼设计", payload.GetProperty("intro").GetString());
        Assert.Equal(draft.GetProperty("ArchiveId").GetString(), payload.GetProperty("archiveId").GetString());
        var fields = payload.GetProperty("fields").EnumerateArray().ToDictionary(f => f.GetProperty("label").GetString(), f => f.GetProperty("value").GetString() + "|" + f.GetProperty("unit").GetString());
        Assert.Equal("9.00|m", fields["总翼展"]);
        Assert.Equal("6.75|", fields["展弦比"]);
        Assert.Equal("300.00|kg", fields["质量"]);
        Assert.Matches("ShareStatus \\| Text \"操作太频繁，请 (29|30) 秒后再试\"", shows[2]);
    }

    // offline the archive is previewed locally; an upload that meets no server is queued and sent on the next start
    [Fact]
    public void OfflinePreviewThenQueuedUploadResentOnNextStart()
    {
        CloudPlane(1, "蓝鹰", 0, 300);
        var data = Directory.CreateTempSubdirectory("workshop-share-").FullName;
        try
        {
            File.WriteAllText(Path.Combine(data, "playerprefs.json"), "{\"ArchiveShare_Offline\":\"1\"}");
            var text = Run(SharePanel + "click PublishButton\nwait 0.1\nshow\n", "PersonalFTD", data);
            var page = Directory.GetFiles(Path.Combine(data, "ArchiveShare", "preview"), "index.html", SearchOption.AllDirectories).Single();
            Assert.Contains("<h1>蓝鹰</h1>", File.ReadAllText(page));
            Assert.Contains("Application.OpenURL: file://" + page, text);
            Assert.Contains("ShareStatus | Text \"未连接网站，已生成本地预览\"", text);

            File.Delete(Path.Combine(data, "playerprefs.json"));
            server.Post("/test/share/down", "{\"down\":true}");
            text = Run(SharePanel + "click PublishButton\nwait 0.1\nshow\n", "PersonalFTD", data);
            Assert.Contains("ShareStatus | Text \"网络异常，已保存到本地，下次进入时自动重新上传\"", text);
            var queue = Path.Combine(data, "ArchiveShare", "queue");
            Assert.Single(Directory.GetDirectories(queue));
            Assert.Equal("[]", server.Get("/test/share"));

            server.Post("/test/share/down", "{\"down\":false}");
            text = Run("click MyHangerButton\nwait 0.2\n", "PersonalFTD", data);
            Assert.Contains("[ArchiveShare] 重传成功", text);
            Assert.Empty(Directory.GetDirectories(queue));
            Assert.Contains("\"Kind\":\"draft\"", server.Get("/test/share"));
        }
        finally { Directory.Delete(data, true); }
    }

    // a bound WeChat shares to Moments: the post goes to the Moments page and its address comes back as a QR code
    [Fact]
    public void BoundWechatSharesToMomentsWithQrCode()
    {
        CloudPlane(1, "蓝鹰", 0, 300);
        server.Post("/test/accounts/pilot0001", "{\"wechatOpenid\":\"wx-openid-1\"}");
        var text = Run("click MyHangerButton\n" + Settle + "click AirInfoButton\nwait 0.1\nclick ShareToMomentsButton\nwait 0.1\nwait 0.1\n" +
            "click PublishButton\nwait 0.1\nshow\n", "PersonalFTD");
        var page = System.Text.Json.JsonDocument.Parse(server.Get("/test/share")).RootElement.EnumerateArray().Single();
        Assert.Equal("moments", page.GetProperty("Kind").GetString());
        Assert.Equal("wx-openid-1", page.GetProperty("WxOpenid").GetString());
        Assert.Contains("[ArchiveShare] 朋友圈二维码地址: https://test.share-api.example/p/" + page.GetProperty("Key").GetString(), text);
        var shown = After(text, "scene: ");
        Assert.Contains("MomentsTitle | Text \"分享到朋友圈\"", shown);
        Assert.Contains("MomentsStatus | Text \"请用手机微信扫码打开分享页\"", shown);
    }

    /// <summary>Opens the bind QR after the password check, lets the test's WeChat scan it, then runs on.</summary>
    static string Bind(string scan, string after)
    {
        using var game = new GameProcess("--edition PersonalFTD");
        game.Send(Login + "click MyHangerButton\nwait 0.1\nclick AirInfoButton\nclick ShareToMomentsButton\nshow\n" +
            "type VerifyPassword secret123\nclick VerifyConfirmButton\nwait 0.05\nwait 0.05\nshow\n");
        for (int i = 0; i < 200 && !server.Post("/test/wechat/pilot0001/scan", scan).Contains("ticket"); i++) System.Threading.Thread.Sleep(50);
        game.Send(after);
        return game.Finish();
    }

    // a wrong password is refused before any bind QR code is asked for; cancel closes the check
    [Fact]
    public void WrongPasswordRefusedBeforeBinding()
    {
        CloudPlane(1, "蓝鹰", 0, 300);
        int from = server.Console.Length;
        var text = Run("click MyHangerButton\nwait 0.1\nclick AirInfoButton\nclick ShareToMomentsButton\ntype VerifyPassword wrong1234\n" +
            "click VerifyConfirmButton\nwait 0.05\nwait 0.05\nshow\nclick VerifyCancelButton\nshow\n", "PersonalFTD");
        var shows = text.Split("scene: ").Skip(1).ToArray();
        Assert.Contains("VerifyStatus | Text \"账号或密码错误\"", shows[0]);
        Assert.DoesNotContain("WechatVerifyPanel", shows[1]);
        Assert.DoesNotContain("/personal/wechat/qrcode", server.Console.Substring(from));
    }

    // not bound: the password is checked, the bind QR shown, the scan polled, the WeChat bound, then shared to Moments
    [Fact]
    public void UnboundWechatIsBoundFirstThenShares()
    {
        CloudPlane(1, "蓝鹰", 0, 300);
        var text = Bind("{\"openid\":\"wx-openid-9\"}", "wait 1.1\nwait 0.1\nwait 0.1\nwait 0.1\nshow\n");
        var shows = text.Split("scene: ").Skip(1).ToArray();
        Assert.Contains("VerifyUserName | InputField \"pilot0001\" (not interactable)", shows[0]);
        Assert.Contains("MomentsTitle | Text \"绑定微信\"", shows[1]);
        Assert.Contains("MomentsStatus | Text \"请用手机微信扫码，并在手机上确认绑定\"", shows[1]);
        Assert.Contains("\"wechatOpenid\":\"wx-openid-9\"", server.Get("/test/accounts/pilot0001"));
        Assert.Contains("\"WxOpenid\":\"wx-openid-9\"", server.Get("/test/share"));
        Assert.Contains("MomentsStatus | Text \"请用手机微信扫码打开分享页\"", shows[2]);
    }

    // the bind poll: scanned but not yet confirmed waits on; a WeChat bound to another account gets a new QR code
    [Theory]
    [InlineData("{\"openid\":\"wx-openid-9\",\"confirmed\":false}", "已扫码，请在手机上确认绑定…", 1)]
    [InlineData("{\"openid\":\"wx-taken\"}", "请用手机微信扫码，并在手机上确认绑定", 2)]
    public void BindPollStates(string scan, string status, int qrCodes)
    {
        CloudPlane(1, "蓝鹰", 0, 300);
        server.Post("/test/accounts", "{\"username\":\"other0001\",\"password\":\"secret123\",\"wechatOpenid\":\"wx-taken\"}");
        var text = Bind(scan, "wait 1.1\nwait 0.1\nshow\n");
        Assert.Contains("MomentsStatus | Text \"" + status + "\"", After(text, "scene: "));
        Assert.Equal(qrCodes, text.Split("/personal/wechat/qrcode →").Length - 1);
        Assert.DoesNotContain("wx-openid-9", server.Get("/test/accounts/pilot0001"));
    }

    // the payload's value/unit split of the archive texts and the stable archive id
    [Theory]
    [InlineData("9.00m", "9.00", "m")]
    [InlineData("-1.5㎡", "-1.5", "㎡")]
    [InlineData("6.75", "6.75", "")]
    [InlineData(" 321.50kg ", "321.50", "kg")]
    [InlineData("NaN", "NaN", "")]
    [InlineData("", "", "")]
    public void ArchiveTextSplitsIntoValueAndUnit(string raw, string value, string unit)
    {
        AircraftArchiveShareService.SplitValueAndUnit(raw, out var v, out var u);
        Assert.Equal((value, unit), (v, u));
    }

    [Fact]
    public void ArchiveIdIsStablePerPlane()
    {
        string a = PlaneInfo(0, 300), b = PlaneInfo(1, 300);
        var id = AircraftArchiveShareService.MakeStableArchiveId(a);
        Assert.Matches("^AC[0-9a-f]{16}$", id);
        Assert.Equal(id, AircraftArchiveShareService.MakeStableArchiveId(a));
        Assert.NotEqual(id, AircraftArchiveShareService.MakeStableArchiveId(b));
        Assert.Matches("^AC[0-9]{14}$", AircraftArchiveShareService.MakeStableArchiveId(null));
    }

    // the test flight's result page blocks sharing after a crash: both entries are hidden,
    // an entry still reached says why, and unblocking shows them again
    [Fact]
    public void CrashBlocksSharing()
    {
        using var game = new GameRun();
        var go = new GameObject("ShareHost");
        var s = go.AddComponent<AircraftArchiveShareService>();
        Button Entry(string name) { var b = new GameObject(name).AddComponent<Button>(); b.transform.SetParent(go.transform); return b; }
        s.uiShareEntryButton = Entry("Community");
        s.uiMomentsEntryButton = Entry("Moments");
        s.uiTipsPanel = new GameObject("Tips");
        s.uiTipsText = s.uiTipsPanel.AddComponent<UnityEngine.UI.Text>();
        s.Setup(null, null, null, () => new System.Collections.Generic.List<UnityEngine.UI.Text>(), () => "pilot0001", () => "蓝鹰", () => "AC1", null, new Camera[0], null);
        s.SetShareBlocked(true, "本次试飞飞机已碰撞爆炸，无法分享");
        Assert.False(s.uiShareEntryButton.gameObject.activeSelf || s.uiMomentsEntryButton.gameObject.activeSelf);
        s.uiMomentsEntryButton.onClick.Invoke();
        Assert.StartsWith("本次试飞飞机已碰撞爆炸", s.uiTipsText.text);
        s.SetShareBlocked(false);
        Assert.True(s.uiShareEntryButton.gameObject.activeSelf && s.uiMomentsEntryButton.gameObject.activeSelf);
    }
}
