// Stand-in for the game's web servers: the in-memory store (accounts, sessions, SMS codes, devices, hangars, planes, orders).
using System.Reflection;
using System.Security.Cryptography;
using System.Text.Json;

namespace Server;

public class Account
{
    public int UserId;
    public string UuId = Guid.NewGuid().ToString("N");
    public string Username = "", Password = "", Phone = "", RealName = "", NickName = "", Avatar = "";
    public bool Registered = true;            // false: first login sends the user to the register panel
    public string SnCode = "";                // dongle serial bound to the account (USB login by serial)
    public string Status = "0", ServiceStatus = "0", AdvancedStatus = "0";   // "1" = expired (verifyAccount)
    public int FreeModule = 0, OneModuleDate = 0, TimeLimitModule = 1, TwoModuleDate = 0, VipModule = 2, ThreeModuleDate = 0;
    public int TimeOfRegistration = 0, Integral = 0, FlightTime = 0;
    public string WechatOpenid = "", CustomInfo = "";
    public string DisplayName => RealName != "" ? RealName : NickName != "" ? NickName : Username;
}

public class Session { public string Token; public Account Account; public string PendingName; public bool Pending; }
public class SmsCode { public string Phone, Code; public DateTime Expires; public bool Used; }
public class Device { public string SnNumber, ClientName, ClientVersion, UserName; }
public class HangarPlane { public long Id; public int Slot, Number; public string Name = "", ChartletName = "", Chartlet = "", PlaneInfo = ""; }
public class LocalPlane { public long Id; public string Name = ""; public int Number; public string[] Addresses = new string[6], Md5 = new string[6]; }
public class Order { public string OrderNo, UserName; public string ProductId; public bool Paid; }

public static class Store
{
    public static readonly object Gate = new();
    public static readonly TimeSpan SmsLifetime = TimeSpan.FromMinutes(5);
    public static List<Account> Accounts = new();
    public static Dictionary<string, Session> Sessions = new();
    public static Dictionary<string, SmsCode> Sms = new();              // by phone: the last code sent
    public static List<Device> Devices = new();
    public static Dictionary<string, List<HangarPlane>> Hangars = new(); // by account uuId
    public static List<LocalPlane> Planes = new();
    public static Dictionary<string, byte[]> Files = new();              // by address ("/profile/...")
    public static Dictionary<string, Order> Orders = new();
    public static List<object> Products = new();
    static int nextUserId = 1;
    /// <summary>Each API's own store empties itself here (POST /test/reset).</summary>
    public static event Action Resetting;

    static Store() => Reset();

    public static void Reset()
    {
        Accounts.Clear(); Sessions.Clear(); Sms.Clear(); Devices.Clear(); Hangars.Clear();
        Planes.Clear(); Files.Clear(); Orders.Clear(); Products.Clear(); nextUserId = 1;
        Products.Add(new { id = 1, productName = "VIP服务", originalPrice = 19900, currentPrice = 19900, expirationDate = "365", expirationModel = "天" });
        Resetting?.Invoke();
    }

    public static Account Find(string name) => string.IsNullOrEmpty(name) ? null : Accounts.FirstOrDefault(a => a.Username == name);
    public static Account FindByPhone(string phone) => string.IsNullOrEmpty(phone) ? null : Accounts.FirstOrDefault(a => a.Phone == phone);
    public static Account Add(Account a) { a.UserId = nextUserId++; Accounts.Add(a); return a; }

    public static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

    public static string OpenSession(Account a, bool pending = false, string pendingName = null)
    {
        var s = new Session { Token = NewToken(), Account = a, Pending = pending, PendingName = pendingName ?? a?.Username };
        Sessions[s.Token] = s;
        return s.Token;
    }

    public static void IssueCode(string phone)
    {
        var code = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
        Sms[phone] = new SmsCode { Phone = phone, Code = code, Expires = DateTime.UtcNow + SmsLifetime };
        Console.WriteLine($"SMS code for {phone}: {code}");
    }

    /// <summary>Checks and spends the code last sent to the phone; returns the refusal message or null.</summary>
    public static string UseCode(string phone, string code)
    {
        if (!Sms.TryGetValue(phone ?? "", out var c) || c.Used || c.Code != code) return "验证码错误";
        if (DateTime.UtcNow > c.Expires) return "验证码已过期";
        c.Used = true;
        return null;
    }

    public static string Md5(byte[] b) => b == null ? "" : Convert.ToHexString(MD5.HashData(b)).ToLowerInvariant();

    /// <summary>Sets the public fields of target named by the JSON object's properties (names case-insensitive).</summary>
    public static void Patch(object target, JsonElement patch)
    {
        foreach (var p in patch.EnumerateObject())
        {
            var f = target.GetType().GetField(p.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (f == null || p.Value.ValueKind == JsonValueKind.Null) continue;
            f.SetValue(target, f.FieldType == typeof(string) && p.Value.ValueKind != JsonValueKind.String
                ? p.Value.GetRawText() : p.Value.Deserialize(f.FieldType));
        }
    }
}
