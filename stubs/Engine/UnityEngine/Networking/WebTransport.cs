// Stand-in for the engine's native web transport (libcurl in Unity, the socket layer in Best.HTTP): one shared
// HttpClient used by UnityWebRequest, WWW and Best.HTTP. Requests run on a worker thread; the result is handed
// back on the main thread between frames (EngineLoop.WhenDone). EngineLoop.RequestStarted/RequestEnded bracket each one.
// SERVER_URL (e.g. http://127.0.0.1:5080) receives every http(s) request, path and query kept, the original host
// in the header X-Original-Host. Without SERVER_URL every http(s) request fails at once as unreachable.
// file:// URLs and plain local paths read the local file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    internal sealed class WebCall
    {
        public string Url;
        public string Method = "GET";
        public readonly List<KeyValuePair<string, string>> Headers = new List<KeyValuePair<string, string>>();
        public byte[] Body;
        public string DefaultContentType;
        public double TimeoutSeconds;
        public Func<Stream> OpenSink;
        public readonly CancellationTokenSource AbortSource = new CancellationTokenSource();

        // progress, written by the worker
        public long Sent, Received, Expected = -1;

        // outcome
        public volatile bool Finished;
        public bool Reached, Aborted, TimedOut;
        public string Error;
        public int Status;
        public string Reason;
        public byte[] Data;
        public readonly Dictionary<string, List<string>> ResponseHeaders = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        public void Abort() { try { AbortSource.Cancel(); } catch (ObjectDisposedException) { } }
    }

    internal static class WebTransport
    {
        public const string CannotConnect = "Cannot connect to destination host";
        public const string CannotResolve = "Cannot resolve destination host";

        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler
        {
            UseCookies = false,
            AllowAutoRedirect = true,
            AutomaticDecompression = DecompressionMethods.All,
            ConnectTimeout = TimeSpan.FromSeconds(15),
        }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        static readonly HashSet<string> contentHeaders = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "Content-Type", "Content-Length", "Content-Encoding", "Content-Language", "Content-Disposition", "Content-MD5", "Content-Range", "Content-Location", "Expires", "Last-Modified", "Allow" };

        /// Starts the call on a worker; `finished` runs on the main thread between frames once it is over.
        public static void Start(WebCall call, Action finished)
        {
            EngineLoop.RequestStarted();
            Task.Run(() => Run(call)).ContinueWith(_ =>
            {
                call.Finished = true;
                EngineLoop.RequestEnded();
            }, TaskScheduler.Default);
            EngineLoop.WhenDone(() => call.Finished, finished);
        }

        static async Task Run(WebCall c)
        {
            try
            {
                string url = (c.Url ?? "").Trim();
                if (TryLocalPath(url, out string path)) { await ReadFile(c, path); return; }
                if (!TryHttpUri(url, out Uri uri)) { c.Error = CannotResolve; return; }
                string server = Environment.GetEnvironmentVariable("SERVER_URL");
                if (string.IsNullOrWhiteSpace(server)) { c.Error = CannotConnect; return; }
                var target = new Uri(server.Trim().TrimEnd('/') + uri.PathAndQuery);

                using var msg = new HttpRequestMessage(new HttpMethod(string.IsNullOrEmpty(c.Method) ? "GET" : c.Method.ToUpperInvariant()), target);
                msg.Headers.TryAddWithoutValidation("X-Original-Host", uri.Authority);
                if (c.Body != null) msg.Content = new ByteArrayContent(c.Body);
                bool typed = false;
                foreach (var h in c.Headers)
                {
                    if (contentHeaders.Contains(h.Key))
                    {
                        if (msg.Content == null || h.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
                        msg.Content.Headers.Remove(h.Key);
                        msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) typed = true;
                    }
                    else msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                if (msg.Content != null && !typed && !string.IsNullOrEmpty(c.DefaultContentType))
                    msg.Content.Headers.TryAddWithoutValidation("Content-Type", c.DefaultContentType);

                using var limit = CancellationTokenSource.CreateLinkedTokenSource(c.AbortSource.Token);
                if (c.TimeoutSeconds > 0) limit.CancelAfter(TimeSpan.FromSeconds(c.TimeoutSeconds));
                using var resp = await client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, limit.Token);
                c.Sent = c.Body?.Length ?? 0;
                c.Status = (int)resp.StatusCode;
                c.Reason = resp.ReasonPhrase ?? "";
                foreach (var h in resp.Headers) c.ResponseHeaders[h.Key] = new List<string>(h.Value);
                foreach (var h in resp.Content.Headers) c.ResponseHeaders[h.Key] = new List<string>(h.Value);
                c.Expected = resp.Content.Headers.ContentLength ?? -1;
                using var body = await resp.Content.ReadAsStreamAsync(limit.Token);
                await Receive(c, body, limit.Token);
                c.Reached = true;
            }
            catch (OperationCanceledException)
            {
                if (c.AbortSource.IsCancellationRequested) { c.Aborted = true; c.Error = "Request aborted"; }
                else { c.TimedOut = true; c.Error = "Request timeout"; }
            }
            catch (HttpRequestException e)
            {
                c.Error = e.HttpRequestError == HttpRequestError.NameResolutionError ? CannotResolve
                        : e.HttpRequestError == HttpRequestError.ConnectionError || e.HttpRequestError == HttpRequestError.Unknown ? CannotConnect
                        : e.HttpRequestError == HttpRequestError.SecureConnectionError ? "Unable to complete SSL connection"
                        : "Failed to receive data";
            }
            catch (IOException) { c.Error = "Failed to receive data"; }
            catch (Exception e) { c.Error = e.Message; }
        }

        static async Task Receive(WebCall c, Stream body, CancellationToken token)
        {
            Stream sink = c.OpenSink?.Invoke();
            var memory = sink == null ? new MemoryStream() : null;
            try
            {
                var buffer = new byte[81920];
                int n;
                while ((n = await body.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                {
                    (sink ?? memory).Write(buffer, 0, n);
                    Interlocked.Add(ref c.Received, n);
                }
                if (memory != null) c.Data = memory.ToArray();
            }
            finally { sink?.Dispose(); }
        }

        static async Task ReadFile(WebCall c, string path)
        {
            if (!File.Exists(path)) { c.Error = CannotConnect; return; }
            using var file = File.OpenRead(path);
            c.Expected = file.Length;
            await Receive(c, file, c.AbortSource.Token);
            c.Status = 200;
            c.Reason = "OK";
            c.Reached = true;
        }

        /// file:// URLs and rooted local paths.
        internal static bool TryLocalPath(string url, out string path)
        {
            path = null;
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                string rest = url.Substring(5).Replace('\\', '/');
                string trimmed = rest.TrimStart('/');
                if (trimmed.Length >= 2 && trimmed[1] == ':' && char.IsLetter(trimmed[0])) path = trimmed;   // file:///C:/x
                else path = "/" + trimmed;
                if (!File.Exists(path) && path.Contains('%')) path = Uri.UnescapeDataString(path);
                return true;
            }
            if (url.Contains("://")) return false;
            if (Path.IsPathRooted(url) && !url.StartsWith("//")) { path = url; return true; }
            return false;
        }

        /// http(s) URLs; a URL without a scheme is taken as http://, as Unity does.
        internal static bool TryHttpUri(string url, out Uri uri)
        {
            uri = null;
            if (string.IsNullOrEmpty(url)) return false;
            if (url.StartsWith("//")) url = "http:" + url;
            else if (!url.Contains("://")) url = "http://" + url;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) return false;
            return (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) && !string.IsNullOrEmpty(uri.Host);
        }
    }
}
