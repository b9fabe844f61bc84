// Stand-in for Unity's DownloadHandler family (UnityEngine.Networking): DownloadHandler, DownloadHandlerBuffer
// (bytes and text in memory), DownloadHandlerFile (written to disk as it arrives) and DownloadHandlerTexture
// (decoded into a Texture2D on the main thread when the request is over).
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] bytes;
        internal string contentTypeHeader;
        public bool isDone { get; internal set; }
        public string error { get; internal set; }
        public byte[] data => GetData();
        public string text => GetText();

        protected virtual byte[] GetData() => bytes;
        protected virtual string GetText()
        {
            var d = GetData();
            return d != null && d.Length > 0 ? GetTextEncoder().GetString(d, 0, d.Length) : "";
        }

        Encoding GetTextEncoder()
        {
            string ct = contentTypeHeader;
            int i = ct?.IndexOf("charset", StringComparison.OrdinalIgnoreCase) ?? -1;
            if (i >= 0)
            {
                int eq = ct.IndexOf('=', i);
                if (eq > 0)
                {
                    string cs = ct.Substring(eq + 1).Split(';')[0].Trim().Trim('"', '\'');
                    try { return Encoding.GetEncoding(cs); } catch (ArgumentException) { }
                }
            }
            return Encoding.UTF8;
        }

        /// Where the worker writes the body (null: kept in memory).
        internal virtual Stream OpenSink() => null;
        /// Main thread, request over. Returns an error when the data cannot be processed.
        internal virtual string Complete(WebCall call, bool success)
        {
            bytes = call.Data ?? Array.Empty<byte>();
            isDone = true;
            return null;
        }
        internal virtual void Aborted() { isDone = true; }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public DownloadHandlerBuffer() { }
        public static string GetContent(UnityWebRequest www) => UnityWebRequest.GetCheckedDownloader<DownloadHandlerBuffer>(www).text;
    }

    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        readonly bool append;
        public bool removeFileOnAbort { get; set; }
        public DownloadHandlerFile(string path) : this(path, false) { }
        public DownloadHandlerFile(string path, bool append)
        {
            if (string.IsNullOrEmpty(path)) throw new ArgumentException("Path cannot be null or empty");
            this.path = path;
            this.append = append;
        }
        protected override byte[] GetData() => throw new NotSupportedException("Raw data access is not supported");
        protected override string GetText() => throw new NotSupportedException("String access is not supported");
        internal override Stream OpenSink()
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            return new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write);
        }
        internal override string Complete(WebCall call, bool success)
        {
            isDone = true;
            if (!call.Reached && removeFileOnAbort) Remove();
            return null;
        }
        internal override void Aborted()
        {
            isDone = true;
            if (removeFileOnAbort) Remove();
        }
        void Remove() { try { if (File.Exists(path)) File.Delete(path); } catch (IOException) { } }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        readonly bool readable;
        Texture2D tex;
        public DownloadHandlerTexture() : this(true) { }
        public DownloadHandlerTexture(bool readable) { this.readable = readable; }
        public Texture2D texture => tex;
        internal override string Complete(WebCall call, bool success)
        {
            base.Complete(call, success);
            if (!success) return null;
            var t = new Texture2D(2, 2);
            if (bytes.Length == 0 || !t.LoadImage(bytes)) { error = "Failed to decode texture data"; return error; }
            tex = t;
            return null;
        }
        public static Texture2D GetContent(UnityWebRequest www) => UnityWebRequest.GetCheckedDownloader<DownloadHandlerTexture>(www).texture;
    }
}
