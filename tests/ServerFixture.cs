// Starts the server stand-in (stubs/Server) on a free loopback port and points the game at it (SERVER_URL).
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Xunit;

public sealed class ServerFixture : IDisposable
{
    readonly Process process;
    public readonly string Url;
    public readonly HttpClient Http = new HttpClient();
    readonly StringBuilder console = new StringBuilder();

    public ServerFixture()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Url = "http://127.0.0.1:" + port;
        string dll = Path.Combine(RepoRoot(), "stubs", "Server", "bin", Config(), "net10.0", "Server.dll");
        process = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --urls " + Url)
        {
            RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        });
        process.OutputDataReceived += (s, e) => { lock (console) console.AppendLine(e.Data); };
        process.ErrorDataReceived += (s, e) => { lock (console) console.AppendLine(e.Data); };
        process.BeginOutputReadLine(); process.BeginErrorReadLine();
        for (int i = 0; i < 200; i++)
        {
            try { if (Http.PostAsync(Url + "/test/reset", null).Result.IsSuccessStatusCode) break; }
            catch (AggregateException) { Thread.Sleep(100); }
        }
        Environment.SetEnvironmentVariable("SERVER_URL", Url);
    }

    static string Config() => typeof(ServerFixture).Assembly.Location.Contains(Path.DirectorySeparatorChar + "Release" + Path.DirectorySeparatorChar) ? "Release" : "Debug";
    static string RepoRoot([CallerFilePath] string here = "") => Path.GetDirectoryName(Path.GetDirectoryName(here));

    public string Console { get { lock (console) return console.ToString(); } }

    public string Post(string path, string json)
    {
        var r = Http.PostAsync(Url + path, new StringContent(json ?? "", Encoding.UTF8, "application/json")).Result;
        return r.Content.ReadAsStringAsync().Result;
    }
    public string Get(string path) => Http.GetStringAsync(Url + path).Result;

    /// <summary>The SMS code last sent to a phone (or a user's phone), once the game's request has reached the server.</summary>
    public string SmsCode(string key)
    {
        for (int i = 0; i < 200; i++)
        {
            var r = Http.GetAsync(Url + "/test/sms/" + key).Result;
            if (r.IsSuccessStatusCode)
                return System.Text.Json.JsonDocument.Parse(r.Content.ReadAsStringAsync().Result).RootElement.GetProperty("code").GetString();
            Thread.Sleep(50);
        }
        throw new TimeoutException("no SMS code for " + key);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("SERVER_URL", null);
        try { process.Kill(true); process.WaitForExit(5000); } catch (InvalidOperationException) { }
    }
}

[CollectionDefinition("server")]
public class ServerCollection : ICollectionFixture<ServerFixture> { }
