// Stand-in for Best.HTTP v3's request API (namespace Best.HTTP): HTTPRequest (CreateGet/CreatePost/CreatePut,
// headers, UploadSettings.UploadStream, Send, Abort, State, Response, Exception), HTTPMethods, HTTPRequestStates
// and OnRequestFinishedDelegate. Requests go out through the engine's shared web transport (SERVER_URL redirect);
// the callback is delivered on the main thread between frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Best.HTTP.Request.Upload;
using UnityEngine.Networking;

namespace Best.HTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest req, HTTPResponse resp);

    public enum HTTPMethods : byte { Get, Head, Post, Put, Delete, Patch, Merge, Options, Connect, Query }

    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public sealed class HTTPRequest : IEnumerator
    {
        readonly Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        WebCall call;

        public static HTTPRequest CreateGet(string url, OnRequestFinishedDelegate callback = null) => new HTTPRequest(new Uri(url), HTTPMethods.Get, callback);
        public static HTTPRequest CreateGet(Uri uri, OnRequestFinishedDelegate callback = null) => new HTTPRequest(uri, HTTPMethods.Get, callback);
        public static HTTPRequest CreatePost(string url, OnRequestFinishedDelegate callback = null) => new HTTPRequest(new Uri(url), HTTPMethods.Post, callback);
        public static HTTPRequest CreatePost(Uri uri, OnRequestFinishedDelegate callback = null) => new HTTPRequest(uri, HTTPMethods.Post, callback);
        public static HTTPRequest CreatePut(string url, OnRequestFinishedDelegate callback = null) => new HTTPRequest(new Uri(url), HTTPMethods.Put, callback);
        public static HTTPRequest CreatePut(Uri uri, OnRequestFinishedDelegate callback = null) => new HTTPRequest(uri, HTTPMethods.Put, callback);

        public HTTPRequest(string url) : this(new Uri(url), HTTPMethods.Get, null) { }
        public HTTPRequest(string url, OnRequestFinishedDelegate callback) : this(new Uri(url), HTTPMethods.Get, callback) { }
        public HTTPRequest(string url, HTTPMethods methodType, OnRequestFinishedDelegate callback = null) : this(new Uri(url), methodType, callback) { }
        public HTTPRequest(Uri url) : this(url, HTTPMethods.Get, null) { }
        public HTTPRequest(Uri url, OnRequestFinishedDelegate callback) : this(url, HTTPMethods.Get, callback) { }
        public HTTPRequest(Uri url, HTTPMethods methodType, OnRequestFinishedDelegate callback = null)
        {
            Uri = url;
            MethodType = methodType;
            Callback = callback;
        }

        public Uri Uri { get; set; }
        public Uri CurrentUri => Uri;
        public HTTPMethods MethodType { get; set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public HTTPRequestStates State { get; private set; } = HTTPRequestStates.Initial;
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; private set; }
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
        public UploadSettings UploadSettings { get; } = new UploadSettings();
        public object Tag { get; set; }
        public bool IsCancellationRequested { get; private set; }

        public void AddHeader(string name, string value)
        {
            if (!headers.TryGetValue(name, out var values)) headers[name] = values = new List<string>(1);
            values.Add(value);
        }
        public void SetHeader(string name, string value) => headers[name] = new List<string>(1) { value };
        public bool RemoveHeader(string name) => headers.Remove(name);
        public bool HasHeader(string name) => headers.ContainsKey(name);
        public List<string> GetHeaderValues(string name) => headers.TryGetValue(name, out var v) ? v : null;
        public string GetFirstHeaderValue(string name) => headers.TryGetValue(name, out var v) && v.Count > 0 ? v[0] : null;

        public HTTPRequest Send()
        {
            if (State != HTTPRequestStates.Initial) return this;
            State = HTTPRequestStates.Queued;
            byte[] body = null;
            var stream = UploadSettings.UploadStream;
            if (stream != null)
            {
                if (stream is UploadStreamBase upload) upload.BeforeSendHeaders(this);
                using (var mem = new MemoryStream()) { stream.CopyTo(mem); body = mem.ToArray(); }
                if (UploadSettings.DisposeStream) stream.Dispose();
            }
            call = new WebCall
            {
                Url = Uri.IsAbsoluteUri ? Uri.AbsoluteUri : Uri.OriginalString,
                Method = MethodType.ToString().ToUpperInvariant(),
                Body = body,
                TimeoutSeconds = Timeout.TotalSeconds,
            };
            foreach (var h in headers) foreach (var v in h.Value) call.Headers.Add(new KeyValuePair<string, string>(h.Key, v));
            State = HTTPRequestStates.Processing;
            var c = call;
            WebTransport.Start(c, () => Finish(c));
            return this;
        }

        void Finish(WebCall c)
        {
            if (c.Reached && !IsCancellationRequested)
            {
                Response = new HTTPResponse(this, c);
                State = HTTPRequestStates.Finished;
            }
            else if (c.Aborted || IsCancellationRequested) State = HTTPRequestStates.Aborted;
            else if (c.TimedOut) State = HTTPRequestStates.TimedOut;
            else
            {
                State = HTTPRequestStates.Error;
                Exception = new Exception(c.Error ?? WebTransport.CannotConnect);
            }
            Callback?.Invoke(this, Response);
        }

        public void Abort()
        {
            if (State >= HTTPRequestStates.Finished || IsCancellationRequested) return;
            IsCancellationRequested = true;
            call?.Abort();
        }

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => State < HTTPRequestStates.Finished;
        void IEnumerator.Reset() => throw new NotImplementedException();
    }
}
