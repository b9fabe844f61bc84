// Stand-in for Unity's UnityWebRequest, UnityWebRequestAsyncOperation and UnityWebRequestTexture
// (UnityEngine.Networking). Requests go out for real through WebTransport (shared HttpClient, SERVER_URL redirect);
// the outcome lands on the main thread between frames, which flips isDone for coroutines and awaiters.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> responseHeaders;
        WebCall call;
        bool sent, done, aborted, disposed;
        Result res = Result.InProgress;
        string err;
        long code;
        internal string reasonPhrase = "";

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public bool chunkedTransfer { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public bool isDone => done;
        public Result result => res;
        public string error => err;
        public long responseCode => code;
        public bool isNetworkError => res == Result.ConnectionError;
        public bool isHttpError => res == Result.ProtocolError;
        public float downloadProgress
        {
            get
            {
                if (done) return 1f;
                if (call == null) return -1f;
                long expected = call.Expected, received = ReadLong(ref call.Received);
                return expected > 0 ? Math.Min(1f, (float)received / expected) : 0f;
            }
        }
        public float uploadProgress => done ? 1f : call == null ? -1f : 0f;
        public ulong downloadedBytes => call == null ? 0UL : (ulong)ReadLong(ref call.Received);
        static long ReadLong(ref long v) => System.Threading.Interlocked.Read(ref v);

        // ---------------------------------------------------------------- factories
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        /// As Unity: the string is URL-escaped and sent as application/x-www-form-urlencoded.
        public static UnityWebRequest Post(string uri, string postData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST) { downloadHandler = new DownloadHandlerBuffer() };
            if (!string.IsNullOrEmpty(postData))
                r.uploadHandler = new UploadHandlerRaw(WWWTranscoder.DataEncode(Encoding.UTF8.GetBytes(postData))) { contentType = "application/x-www-form-urlencoded" };
            return r;
        }

        public static UnityWebRequest Post(string uri, string postData, string contentType)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST) { downloadHandler = new DownloadHandlerBuffer() };
            if (!string.IsNullOrEmpty(postData))
                r.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData)) { contentType = contentType };
            return r;
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST) { downloadHandler = new DownloadHandlerBuffer() };
            if (formData == null) return r;
            byte[] payload = formData.data;
            if (payload.Length > 0) r.uploadHandler = new UploadHandlerRaw(payload);
            foreach (var h in formData.headers) r.SetRequestHeader(h.Key, h.Value);
            return r;
        }

        public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);
        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            if (s == "") return "";
            if (e == null) return null;
            return Encoding.ASCII.GetString(WWWTranscoder.DataEncode(e.GetBytes(s)));
        }
        public static string UnEscapeURL(string s) => UnEscapeURL(s, Encoding.UTF8);
        public static string UnEscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            if (s.IndexOf('%') == -1 && s.IndexOf('+') == -1) return s;
            return e.GetString(WWWTranscoder.Decode(Encoding.ASCII.GetBytes(s)));
        }

        public static byte[] GenerateBoundary()
        {
            const string chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
            var b = new byte[40];
            for (int i = 0; i < b.Length; i++) b[i] = (byte)chars[System.Random.Shared.Next(chars.Length)];
            return b;
        }

        // ---------------------------------------------------------------- headers
        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            if (value == null) throw new ArgumentException("Cannot set a Request header with a null");
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent and its request headers cannot be altered");
            requestHeaders[name] = value;
        }
        public string GetResponseHeader(string name) => responseHeaders != null && responseHeaders.TryGetValue(name, out var v) ? v : null;
        public Dictionary<string, string> GetResponseHeaders() => responseHeaders == null ? null : new Dictionary<string, string>(responseHeaders, StringComparer.OrdinalIgnoreCase);

        // ---------------------------------------------------------------- sending
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (disposed) throw new ObjectDisposedException(nameof(UnityWebRequest));
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; its properties cannot be altered");
            sent = true;
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            op.doneCheck = () => done;
            byte[] body = uploadHandler?.data;
            call = new WebCall
            {
                Url = url,
                Method = string.IsNullOrEmpty(method) ? kHttpVerbGET : method,
                Body = body,
                TimeoutSeconds = timeout,
                DefaultContentType = body == null ? null : uploadHandler.contentType ?? "application/octet-stream",
            };
            foreach (var h in requestHeaders) call.Headers.Add(h);
            var dh = downloadHandler;
            if (dh != null) call.OpenSink = dh.OpenSink;
            var c = call;
            WebTransport.Start(c, () => Finish(c, dh));
            return op;
        }

        void Finish(WebCall c, DownloadHandler dh)
        {
            if (aborted) { dh?.Aborted(); return; }
            if (done) return;
            responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var h in c.ResponseHeaders) responseHeaders[h.Key] = string.Join(", ", h.Value);
            if (dh != null) dh.contentTypeHeader = GetResponseHeader("Content-Type");
            if (uploadHandler != null) uploadHandler.progressValue = 1f;
            if (!c.Reached)
            {
                code = 0;
                res = Result.ConnectionError;
                err = c.Error ?? WebTransport.CannotConnect;
                dh?.Complete(c, false);
            }
            else
            {
                code = c.Status;
                reasonPhrase = c.Reason ?? "";
                if (code >= 400)
                {
                    res = Result.ProtocolError;
                    err = ("HTTP/1.1 " + code + " " + c.Reason).TrimEnd();
                    dh?.Complete(c, false);
                }
                else
                {
                    string e = dh?.Complete(c, true);
                    res = e == null ? Result.Success : Result.DataProcessingError;
                    err = e;
                }
            }
            done = true;
        }

        /// For a local file (WWW reads them synchronously): waits for the worker and applies the outcome now.
        internal bool WaitLocal()
        {
            if (done) return true;
            if (call == null || !WebTransport.TryLocalPath((url ?? "").Trim(), out _)) return false;
            System.Threading.SpinWait.SpinUntil(() => call.Finished, 10000);
            if (call.Finished) Finish(call, downloadHandler);
            return done;
        }

        public void Abort()
        {
            if (!sent || done) return;
            aborted = true;
            call.Abort();
            res = Result.ConnectionError;
            err = "Request aborted";
            if (downloadHandler != null) downloadHandler.isDone = true;
            done = true;
        }

        public void Dispose()
        {
            if (disposed) return;
            Abort();
            disposed = true;
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }

        internal static T GetCheckedDownloader<T>(UnityWebRequest www) where T : DownloadHandler
        {
            if (www == null) throw new NullReferenceException("Cannot get content from a null UnityWebRequest object");
            if (!www.isDone) throw new InvalidOperationException("Cannot get content from an unfinished UnityWebRequest object");
            if (www.result == Result.ConnectionError) throw new InvalidOperationException(www.error);
            return (T)www.downloadHandler;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override float progress => webRequest == null ? 0f : webRequest.isDone ? 1f : Math.Max(0f, webRequest.downloadProgress);
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) =>
            new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
    }
}
