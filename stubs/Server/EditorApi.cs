// Stand-in for the game's web servers: the plane editor's uploads (paint textures and the plane's thumbnail).
// Custom colours (getOrUpdateCustomInfo/updateCustomInfo) and the hangar list are answered by MainPageApi.
using static Server.Http;

namespace Server;

public static class EditorApi
{
    public static void Map(WebApplication app)
    {
        app.On("/professional/service/upload/chartlet", Chartlet);
        app.On("/personal/service/upload/chartlet", Chartlet);
    }

    /// <summary>multipart {folder, chartlet (PNG)}: kept under /profile/{folder}, its address answered as "chartlet".</summary>
    static IResult Chartlet(Req q)
    {
        if (q.User == null) return Unauthorized(q);
        if (!q.Files.TryGetValue("chartlet", out var png) || png.Length == 0) return R(500, "上传文件不能为空");
        var address = "/profile/" + (q["folder"] == "" ? "upload/" : q["folder"]) + Store.NewToken() + ".png";
        Store.Files[address] = png;
        return R(200, "上传成功", ("chartlet", address));
    }
}
