// Stand-in for the game's web servers: main page (account info, modules, cloud hangar, local-hangar plane list and files),
// the manage mode's plane store on the cloud hangar (system/plane/listPlane, addPlane, delPlane, importPlane), custom info,
// and the payment answers (unpaid, coupons refused). The DLC answers: DlcApi.cs.
using System.Text.Json;
using static Server.Http;

namespace Server;

public static class MainPageApi
{
    public static void Map(WebApplication app)
    {
        app.On("/professional/getInfo", q => Info(q, "loginProfessionalUser"));
        app.On("/personal/getInfo", q => Info(q, "loginPersonalUser"));
        app.On("/vue/user/getUserInfo", UserInfo);
        app.On("/vue/user/front/TimeofRegistration", q => q.User is { } a ? R(200, "查询成功", ("data", a.TimeOfRegistration)) : Unauthorized(q));
        app.On("/professional/service/getHangarByUUID", Hangar);
        app.On("/personal/service/getHangarByUUID", Hangar);
        app.On("/system/plane/listPlan", ListPlan);
        // manage mode (ThirdParty): the same hangar; listPlane's number is the import mark (0 = not imported)
        app.On("/system/plane/listPlane", Hangar);
        app.On("/system/plane/addPlane", FlightApi.SaveToSlot);
        app.On("/system/plane/delPlane", HangarApi.DeleteSlot);
        app.On("/system/plane/importPlane", Import);
        app.MapGet("/dev-api/profile/{**rest}", (string rest) =>
        {
            lock (Store.Gate)
                return Store.Files.TryGetValue("/profile/" + rest, out var b)
                    ? Results.Bytes(b, rest.EndsWith(".png") ? "image/png" : "application/octet-stream")
                    : Results.NotFound();
        });
        app.On("/customInfo/getOrUpdateCustomInfo", CustomInfo);
        app.On("/initial/account/updateCustomInfo", CustomInfo);

        // Payment: products are listed, an order gets a QR url but stays unpaid; coupons are refused.
        app.On("/system/products/listClient", q => R(200, "查询成功", ("rows", Store.Products), ("total", Store.Products.Count)));
        app.On("/vue/wx-pay/native", NewOrder);
        app.On("/vue/wx-pay/byOrderNo", q => Store.Orders.TryGetValue(q["orderNo"], out var o) && o.Paid ? R(200, "支付成功") : R(500, "订单未支付"));
        app.On("/vue/wx-pay/updateCouponStatus", q => R(500, "优惠券无效"));
        app.On("/system/coupon/verifyCode", q => R(500, "优惠券无效"));
    }

    /// <summary>GetUserInfo in NetworkManager: {loginProfessionalUser|loginPersonalUser: {personalUser: {uuId, userAccount, userName}}}.</summary>
    static IResult Info(Req q, string key)
    {
        if (q.User is not { } a) return Unauthorized(q);
        var personalUser = new { uuId = a.UuId, userAccount = a.Username, userName = a.DisplayName, nickName = a.NickName, userPhone = a.Phone, userId = a.UserId };
        return R(200, "操作成功", (key, new { personalUser, token = q.Token }));
    }

    /// <summary>GetUserInfo DTO: modules (0 permanent, else limited) and their remaining time (&gt; 0 valid).</summary>
    static IResult UserInfo(Req q)
    {
        if (q.User is not { } a) return Unauthorized(q);
        return R(200, "查询成功", ("userIntergral", a.Integral), ("flightTime", a.FlightTime), ("uuId", a.UuId),
            ("freeModule", a.FreeModule), ("oneModuleDate", a.OneModuleDate), ("timeLimitModule", a.TimeLimitModule),
            ("twoModuleDate", a.TwoModuleDate), ("vipModule", a.VipModule), ("threeModuleDate", a.ThreeModuleDate),
            ("wechatOpenid", a.WechatOpenid));
    }

    /// <summary>form {uuId}: data [{id, slot, number, name, chartletName, chartlet, planeInfo (PlaneData JSON string)}].</summary>
    static IResult Hangar(Req q)
    {
        if (q.User is not { } a) return Unauthorized(q);
        if (q["uuId"] != "" && q["uuId"] != a.UuId) return R(500, "没有权限访问该机库");
        var rows = Store.Hangars.GetValueOrDefault(a.UuId, new()).OrderBy(p => p.Slot).Select(p => new
        {
            id = p.Id, slot = p.Slot, number = p.Number, name = p.Name, chartletName = p.ChartletName,
            chartlet = p.Chartlet, planeInfo = p.PlaneInfo,
        }).ToList();
        return R(200, "查询成功", ("data", rows));
    }

    /// <summary>JSON {"del":"2"}: HangarListResponse rows [{id, name, number, planeAddresses[6], planeEncryptMD5[6]}].</summary>
    static IResult ListPlan(Req q)
    {
        if (q.User == null) return Unauthorized(q);
        var rows = Store.Planes.OrderBy(p => p.Number).Select(p => new
        {
            id = p.Id, name = p.Name, number = p.Number.ToString(), planeAddresses = p.Addresses, planeEncryptMD5 = p.Md5,
        }).ToList();
        return R(200, "查询成功", ("rows", rows), ("total", rows.Count));
    }

    /// <summary>form {ids: "3,5"}, the ids of the planes marked in the manage list: those are imported, the account's others not.</summary>
    static IResult Import(Req q)
    {
        if (q.User is not { } a) return Unauthorized(q);
        var ids = q["ids"].Split(',', StringSplitOptions.TrimEntries);
        foreach (var p in Store.Hangars.GetValueOrDefault(a.UuId, new())) p.Number = ids.Contains(p.Id.ToString()) ? 1 : 0;
        return R(200, "导入成功");
    }

    /// <summary>form {UUID, customInfo} or JSON {userId, customInfo}: an empty customInfo reads, else it stores.</summary>
    static IResult CustomInfo(Req q)
    {
        if (q.User is not { } a) return Unauthorized(q);
        if (q["customInfo"] != "") a.CustomInfo = q["customInfo"];
        return R(200, "操作成功", ("data", new { customInfo = a.CustomInfo, uuId = a.UuId, userId = a.UserId }));
    }

    static IResult NewOrder(Req q)
    {
        if (q.User is not { } a) return Unauthorized(q);
        var o = new Order { OrderNo = Store.NewToken()[..20], UserName = a.Username, ProductId = q["productid"] != "" ? q["productid"] : q["productId"] };
        Store.Orders[o.OrderNo] = o;
        return R(200, "操作成功", ("data", new { codeUrl = "weixin://wxpay/bizpayurl?pr=" + o.OrderNo, orderNo = o.OrderNo }));
    }
}
