// Stand-in for Best.HTTP v3's HTTPResponse (namespace Best.HTTP): status, message, headers and body of a
// finished request.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;

namespace Best.HTTP
{
    public class HTTPResponse : IDisposable
    {
        string text;

        internal HTTPResponse(HTTPRequest request, WebCall call)
        {
            Request = request;
            StatusCode = call.Status;
            Message = call.Reason ?? "";
            Data = call.Data ?? Array.Empty<byte>();
            Headers = new Dictionary<string, List<string>>(call.ResponseHeaders, StringComparer.OrdinalIgnoreCase);
        }

        public HTTPRequest Request { get; }
        public int VersionMajor => 1;
        public int VersionMinor => 1;
        public int StatusCode { get; }
        public string Message { get; }
        public bool IsSuccess => (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304;
        public bool IsFromCache => false;
        public Dictionary<string, List<string>> Headers { get; }
        public byte[] Data { get; }
        public string DataAsText => text ??= Data.Length == 0 ? string.Empty : Encoding.UTF8.GetString(Data);

        public bool HasHeader(string headerName) => Headers.ContainsKey(headerName);
        public List<string> GetHeaderValues(string name) => Headers.TryGetValue(name, out var v) ? v : null;
        public string GetFirstHeaderValue(string name) => Headers.TryGetValue(name, out var v) && v.Count > 0 ? v[0] : null;

        public void Dispose() { }
    }
}
