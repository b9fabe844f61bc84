// Stand-in for the game's web servers (pro-api, editor-api, hub-one..four): one handler per endpoint the game calls,
// routed on the path (/dev-api/...), answering from an in-memory store. Start:
//   dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
// and run the game with SERVER_URL=http://127.0.0.1:5080. SMS codes are printed here: "SMS code for <phone>: <code>".
//
// Test hooks (only a test's own call uses them; JSON bodies, names case-insensitive):
//   POST /test/accounts               {username, password, phone, realName, nickName, registered (false = first login
//                                      goes to the register panel), snCode, status, serviceStatus, advancedStatus ("1" =
//                                      expired), freeModule, oneModuleDate, timeLimitModule, twoModuleDate, vipModule,
//                                      threeModuleDate, timeOfRegistration, ...}  -> {userId, uuId}; replaces a same name
//   POST /test/accounts/{username}    same fields, only those given are changed (e.g. {"serviceStatus":"1"})
//   GET  /test/accounts/{username}    the record (404 if none)
//   GET  /test/sms/{phone|username}   {phone, code, used, expires} of the last code sent to that phone
//   POST /test/sms/{phone|username}/expire   makes that code stale
//   POST /test/planes                 {id?, name, number, files: [6 base64: 1.png, 2.png, 3.png, 4.png, Screenshot.png,
//                                      data], dataText? (text of the data file)} -> {id, planeAddresses, planeEncryptMD5}
//   DELETE /test/planes/{id}          removes a local-hangar plane
//   POST /test/hangar                 {username, slot, name, number?, chartlet?, planeInfo (string or object)} cloud hangar
//   POST /test/orders/{orderNo}/paid  marks a payment order paid
//   POST /test/reset                  empties the store
using System.Text.Json;
using Server;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
app.Use(async (c, next) =>
{
    await next();
    Console.WriteLine($"[server] {c.Request.Method} {c.Request.Path} -> {c.Response.StatusCode} ({c.Request.Headers["X-Original-Host"]})");
});

AccountApi.Map(app);
MainPageApi.Map(app);
EditorApi.Map(app);
HangarApi.Map(app);
FlightApi.Map(app);
RaceApi.Map(app);
RaceLoginApi.Map(app);
DlcApi.Map(app);
AiApi.Map(app);
UpdateApi.Map(app);

var hookJson = new JsonSerializerOptions(Http.Json) { PropertyNamingPolicy = JsonNamingPolicy.CamelCase };
IResult Ok(object o) => Results.Json(o, hookJson);
async Task<JsonElement> Body(HttpRequest r) => (await JsonDocument.ParseAsync(r.Body)).RootElement;
SmsCode Sms(string key) => Store.Sms.GetValueOrDefault(Store.Find(key)?.Phone ?? key);

app.MapPost("/test/accounts", async (HttpRequest r) =>
{
    var body = await Body(r);
    lock (Store.Gate)
    {
        var a = new Account();
        Store.Patch(a, body);
        Store.Accounts.RemoveAll(x => x.Username == a.Username);
        Store.Add(a);
        return Ok(new { a.UserId, a.UuId });
    }
});
app.MapPost("/test/accounts/{username}", async (string username, HttpRequest r) =>
{
    var body = await Body(r);
    lock (Store.Gate)
    {
        if (Store.Find(username) is not { } a) return Results.NotFound();
        Store.Patch(a, body);
        return Ok(a);
    }
});
app.MapGet("/test/accounts/{username}", (string username) => { lock (Store.Gate) return Store.Find(username) is { } a ? Ok(a) : Results.NotFound(); });
app.MapGet("/test/sms/{key}", (string key) =>
{
    lock (Store.Gate) return Sms(key) is { } s ? Ok(new { phone = s.Phone, code = s.Code, used = s.Used, expires = s.Expires }) : Results.NotFound();
});
app.MapPost("/test/sms/{key}/expire", (string key) =>
{
    lock (Store.Gate) { if (Sms(key) is not { } s) return Results.NotFound(); s.Expires = DateTime.UtcNow.AddSeconds(-1); return Ok(new { s.Phone }); }
});
app.MapPost("/test/planes", async (HttpRequest r) =>
{
    var body = await Body(r);
    lock (Store.Gate)
    {
        var p = new LocalPlane { Id = body.TryGetProperty("id", out var id) ? id.GetInt64() : Store.Planes.Select(x => x.Id).DefaultIfEmpty(0).Max() + 1 };
        p.Name = body.TryGetProperty("name", out var n) ? n.GetString() : "飞机" + p.Id;
        p.Number = body.TryGetProperty("number", out var num) ? num.GetInt32() : (int)p.Id;
        var files = body.TryGetProperty("files", out var f) ? f.EnumerateArray().Select(e => e.GetString()).ToList() : new List<string>();
        string[] names = ["1.png", "2.png", "3.png", "4.png", "Screenshot.png", "data.txt"];
        for (int i = 0; i < 6; i++)
        {
            var bytes = i == 5 && body.TryGetProperty("dataText", out var t) ? System.Text.Encoding.UTF8.GetBytes(t.GetString())
                      : i < files.Count && !string.IsNullOrEmpty(files[i]) ? Convert.FromBase64String(files[i]) : null;
            var address = $"/profile/plane/{p.Id}/{names[i]}";
            Store.Files.Remove(address);
            if (bytes != null) Store.Files[address] = bytes;
            p.Addresses[i] = bytes == null ? "" : address;
            p.Md5[i] = Store.Md5(bytes);
        }
        Store.Planes.RemoveAll(x => x.Id == p.Id);
        Store.Planes.Add(p);
        return Ok(new { id = p.Id, planeAddresses = p.Addresses, planeEncryptMD5 = p.Md5 });
    }
});
app.MapDelete("/test/planes/{id:long}", (long id) => { lock (Store.Gate) return Ok(new { removed = Store.Planes.RemoveAll(x => x.Id == id) }); });
app.MapPost("/test/hangar", async (HttpRequest r) =>
{
    var body = await Body(r);
    lock (Store.Gate)
    {
        if (Store.Find(body.TryGetProperty("username", out var u) ? u.GetString() : null) is not { } a) return Results.NotFound();
        var p = new HangarPlane();
        Store.Patch(p, body);
        if (p.ChartletName == "") p.ChartletName = p.Name;
        var list = Store.Hangars.TryGetValue(a.UuId, out var l) ? l : Store.Hangars[a.UuId] = new();
        if (p.Id == 0) p.Id = Store.Hangars.Values.Sum(x => x.Count) + 1;
        list.RemoveAll(x => x.Slot == p.Slot);
        list.Add(p);
        return Ok(new { id = p.Id, slot = p.Slot });
    }
});
app.MapPost("/test/orders/{orderNo}/paid", (string orderNo) =>
{
    lock (Store.Gate) { if (!Store.Orders.TryGetValue(orderNo, out var o)) return Results.NotFound(); o.Paid = true; return Ok(new { o.OrderNo }); }
});
app.MapPost("/test/reset", () => { lock (Store.Gate) Store.Reset(); return Ok(new { reset = true }); });

app.MapFallback((HttpContext c) =>
{
    Console.WriteLine($"[server] no handler for {c.Request.Method} {c.Request.Path}");
    return Results.Json(new { code = 404, msg = "接口不存在" }, statusCode: 404);
});

app.Run();
