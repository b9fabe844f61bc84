// Stand-in for the game's web servers: login scene (logins, device registration, SMS codes, register/password, sign-out, watchdog).
using System.Text.RegularExpressions;
using static Server.Http;

namespace Server;

public static class AccountApi
{
    public static void Map(WebApplication app)
    {
        app.On("/professional/login", q => q.Has("groupName") ? RaceLoginApi.Login(q) : q.Has("password") ? Login(q, q["username"], q["password"], "用户未注册")
                                                             : SerialLogin(q));
        app.On("/personal/login", q => Login(q, q["username"], q["password"], "首次登录需完善信息"));
        app.On("/vue/user/login", q => Login(q, q["account"], q["password"], "用户未注册"));
        app.On("/system/device/editByClientVersionAndClientName", RegisterDevice);
        foreach (var p in new[] { "/vue/user/register/send", "/vue/user/updateUser/send", "/vue/user/forget/send",
                                  "/personal/send/code", "/professional/send/code" })
            app.On(p, SendCode);
        app.On("/personal/editPassword", EditPassword);
        app.On("/professional/editPassword", EditPassword);
        app.On("/personal/verify/userName", VerifyUserName);
        app.On("/professional/verify/userName", VerifyUserName);
        app.On("/system/device/getUserName", UserNameBySerial);
        app.On("/vue/user/forget", Forget);
        app.On("/vue/user/updateUser", UpdatePasswordByCode);
        app.On("/vue/user/updateUserName", UpdateUserName);
        app.On("/vue/user/updateUserByOldPwd", UpdatePasswordByOld);
        app.On("/vue/user/logout", Logout);
        app.On("/logout", Logout);
        app.On("/userOnline/detect", q => q.User == null ? Unauthorized(q) : R(200, "操作成功"));
        app.On("/professional/verifyAccount", VerifyAccount);
    }

    static object UserObject(Account a) => new
    {
        userId = a.UserId, userName = a.Username, realName = a.DisplayName, nickName = a.NickName, uuId = a.UuId,
        phonenumber = a.Phone, status = a.Status, serviceStatus = a.ServiceStatus, advancedStatus = a.AdvancedStatus,
    };

    /// <summary>Login answer: LoginData (loginStatus "登录成功" completes the login) + EditorLoginData.token + user{} for the USB login.</summary>
    static IResult LoginOk(Account a) => R(200, "登录成功", ("token", Store.OpenSession(a)), ("loginStatus", "登录成功"),
        ("userName", a.Username), ("account", a.Username), ("userPhone", a.Phone), ("userAvatar", a.Avatar), ("uuId", a.UuId), ("realName", a.RealName),
        ("userIntegral", a.Integral), ("userFlightTime", a.FlightTime), ("user", UserObject(a)));

    /// <summary>
    /// Account + password. Unknown or not yet completed account: code 200 without loginStatus and with the message the
    /// code turns into Register() ("用户未注册" with a token; personal: "首次登录需完善信息" with the token in data).
    /// </summary>
    static IResult Login(Req q, string name, string password, string firstLoginMsg)
    {
        if (string.IsNullOrEmpty(name)) return R(500, "请输入账号");
        var a = Store.Find(name);
        if (a != null && a.Password != password) return R(500, "密码错误");
        if (a == null || !a.Registered)
        {
            var t = Store.OpenSession(a, pending: true, pendingName: name);
            return firstLoginMsg == "用户未注册" ? R(200, firstLoginMsg, ("token", t)) : R(200, firstLoginMsg, ("data", t));
        }
        if (a.Status == "1") return R(500, "账号已到期");
        return LoginOk(a);
    }

    /// <summary>UsbLoginComponent: {username: dongle serial, code: client version}. Only a serial the server has bound to an account.</summary>
    static IResult SerialLogin(Req q)
    {
        var sn = q["username"];
        var a = sn == "" ? null : Store.Accounts.FirstOrDefault(x => x.SnCode == sn);
        if (a == null) return R(500, "SN码不存在");
        if (a.Status == "1") return R(500, "账号已到期");
        return LoginOk(a);
    }

    /// <summary>EditorDevice {snNumber, clientName, clientVersion, userName, isFirstLogin} after each login.</summary>
    static IResult RegisterDevice(Req q)
    {
        var user = q.User?.Username;
        // The classic user/login path sends this with editor_Token "1": accept a user who holds a live session.
        if (user == null && Store.Sessions.Values.Any(s => !s.Pending && s.Account.Username == q["userName"])) user = q["userName"];
        if (user == null) return Unauthorized(q);
        if (q["snNumber"] == "") return R(500, "设备号不能为空");
        Store.Devices.RemoveAll(d => d.SnNumber == q["snNumber"]);
        Store.Devices.Add(new Device { SnNumber = q["snNumber"], ClientName = q["clientName"], ClientVersion = q["clientVersion"], UserName = user });
        return R(200, "操作成功");
    }

    static IResult SendCode(Req q)
    {
        var phone = q["userPhone"] != "" ? q["userPhone"] : q.User?.Phone ?? "";
        if (!Regex.IsMatch(phone, @"^1\d{10}$")) return R(500, "请输入有效的手机号！");
        if (q.Path.EndsWith("/forget/send") && Store.FindByPhone(phone) == null) return R(500, "该手机号未注册");
        Store.IssueCode(phone);
        return R(200, "短信发送成功");
    }

    static string PasswordError(string pw) => pw.Length is < 8 or > 20 ? "密码由8-20位字符组成，不能有空格！" : null;

    /// <summary>
    /// The register panel (EditorPersonalRegister {oldUserName, oldPassword, userName, nickName, password, repeatPassword,
    /// userPhone, code}): completes the first-login account (or creates it) under the new name and password.
    /// </summary>
    static IResult EditPassword(Req q)
    {
        var s = q.Session;
        var oldName = s?.Account?.Username ?? s?.PendingName ?? q["oldUserName"];
        var a = Store.Find(oldName);
        if (a != null && s == null && a.Password != q["oldPassword"]) return R(500, "原密码错误");
        var newName = q["userName"] != "" ? q["userName"] : oldName;
        var pw = q["password"];
        if (string.IsNullOrEmpty(newName)) return R(500, "用户名不能为空");
        if (PasswordError(pw) is { } e) return R(500, e);
        if (q["repeatPassword"] != "" && q["repeatPassword"] != pw) return R(500, "两次输入的密码不一致");
        var other = Store.Find(newName);
        if (other != null && other != a) return R(500, "用户名已存在");
        if (Store.UseCode(q["userPhone"], q["code"]) is { } codeError) return R(500, codeError);
        a ??= Store.Add(new Account());
        a.Username = newName; a.Password = pw; a.Phone = q["userPhone"]; a.Registered = true;
        if (q["nickName"] != "") a.NickName = q["nickName"];
        if (s is { Pending: true }) Store.Sessions.Remove(s.Token);
        return R(200, "操作成功");
    }

    static IResult VerifyUserName(Req q) => Store.Find(q["userName"]) == null ? R(200, "操作成功") : R(500, "用户名已存在");

    /// <summary>Forgot-password panel: the account bound to the dongle serial (GetUserNameBySNCode.data).</summary>
    static IResult UserNameBySerial(Req q)
    {
        var sn = q["snNumber"];
        var name = Store.Accounts.FirstOrDefault(a => sn != "" && a.SnCode == sn)?.Username
                   ?? Store.Devices.LastOrDefault(d => sn != "" && d.SnNumber == sn)?.UserName;
        return name == null ? R(500, "SN码不存在") : R(200, "查询成功", ("data", name));
    }

    /// <summary>form {userPhone, userName, code, password, clientType}; "密码修改成功" sends the panel back to login.</summary>
    static IResult Forget(Req q)
    {
        var a = q["userName"] != "" ? Store.Find(q["userName"]) : Store.FindByPhone(q["userPhone"]);
        if (a == null) return R(500, "用户不存在");
        if (a.Phone != q["userPhone"]) return R(500, "手机号与账号不匹配");
        if (PasswordError(q["password"]) is { } e) return R(500, e);
        if (Store.UseCode(q["userPhone"], q["code"]) is { } codeError) return R(500, codeError);
        a.Password = q["password"];
        return R(200, "密码修改成功");
    }

    static IResult UpdatePasswordByCode(Req q)
    {
        var a = q.User;
        if (a == null) return Unauthorized(q);
        var phone = q["userPhone"] != "" ? q["userPhone"] : a.Phone;
        if (phone != a.Phone) return R(500, "手机号与账号不匹配");
        if (PasswordError(q["password"]) is { } e) return R(500, e);
        if (Store.UseCode(phone, q["code"]) is { } codeError) return R(500, codeError);
        a.Password = q["password"];
        return R(200, "密码修改成功");
    }

    static IResult UpdateUserName(Req q)
    {
        var a = q.User;
        if (a == null) return Unauthorized(q);
        if (q["userName"] == "") return R(500, "用户名不能为空");
        if (Store.Find(q["userName"]) is { } other && other != a) return R(500, "用户名已存在");
        a.Username = q["userName"];
        return R(200, "修改成功");
    }

    static IResult UpdatePasswordByOld(Req q)
    {
        var a = q.User;
        if (a == null) return Unauthorized(q);
        if (a.Password != q["oldPassword"]) return R(500, "原密码错误");
        var pw = q["newPassword"] != "" ? q["newPassword"] : q["password"];
        if (PasswordError(pw) is { } e) return R(500, e);
        a.Password = pw;
        return R(200, "修改成功");
    }

    static IResult Logout(Req q)
    {
        if (q.Session != null) Store.Sessions.Remove(q.Session.Token);
        return R(200, "退出成功");
    }

    /// <summary>Watchdog: StatusVersion.data {status, serviceStatus, advancedStatus} from the server's record ("1" = expired).</summary>
    static IResult VerifyAccount(Req q)
    {
        if (q.User == null) return Unauthorized(q);
        var a = Store.Find(q["username"]) ?? q.User;
        return R(200, "操作成功", ("data", new { status = a.Status, serviceStatus = a.ServiceStatus, advancedStatus = a.AdvancedStatus }));
    }
}
