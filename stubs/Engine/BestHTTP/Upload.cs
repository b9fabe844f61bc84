// Stand-in for Best.HTTP v3's upload streams: UploadSettings, UploadStreamBase and JSonDataStream<T>
// (namespace Best.HTTP.Request.Upload; the object is serialised with Best.HTTP's LitJson, public fields and
// properties), and MultipartFormDataStream (namespace Best.HTTP.Request.Upload.Forms; a multipart/form-data body).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Best.HTTP.Request.Upload
{
    public sealed class UploadSettings
    {
        public Stream UploadStream { get; set; }
        public bool DisposeStream { get; set; } = true;
    }

    public abstract class UploadStreamBase : Stream
    {
        MemoryStream built;
        MemoryStream Built => built ??= new MemoryStream(Build(), false);
        internal abstract byte[] Build();
        public virtual void BeforeSendHeaders(HTTPRequest request) { }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => Built.Length;
        public override long Position { get => Built.Position; set => throw new NotSupportedException(); }
        public override int Read(byte[] buffer, int offset, int count) => Built.Read(buffer, offset, count);
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    }

    public sealed class JSonDataStream<T> : UploadStreamBase
    {
        readonly T obj;
        public JSonDataStream(T obj) { this.obj = obj; }
        public override void BeforeSendHeaders(HTTPRequest request) => request.SetHeader("Content-Type", "application/json; charset=utf-8");
        internal override byte[] Build() => Encoding.UTF8.GetBytes(Best.HTTP.JSON.LitJson.JsonMapper.ToJson(obj));
    }
}

namespace Best.HTTP.Request.Upload.Forms
{
    public sealed class MultipartFormDataStream : UploadStreamBase
    {
        readonly string boundary;
        readonly List<(string name, Stream data, string fileName, string mimeType)> fields = new List<(string, Stream, string, string)>();

        public MultipartFormDataStream() : this("com.Tivadar.Best.HTTP.boundary." + Guid.NewGuid().ToString("N").Substring(0, 16)) { }
        public MultipartFormDataStream(string boundary) { this.boundary = boundary; }

        public string Boundary => boundary;

        public MultipartFormDataStream AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);
        public MultipartFormDataStream AddField(string fieldName, string value, Encoding encoding)
        {
            var enc = encoding ?? Encoding.UTF8;
            return AddStreamField(fieldName, new MemoryStream(enc.GetBytes(value ?? "")), null, "text/plain; charset=" + enc.WebName);
        }
        public MultipartFormDataStream AddStreamField(string fieldName, Stream data, string fileName = null, string mimeType = null)
        {
            fields.Add((fieldName, data, fileName, mimeType));
            return this;
        }

        public override void BeforeSendHeaders(HTTPRequest request) => request.SetHeader("Content-Type", "multipart/form-data; boundary=" + boundary);

        internal override byte[] Build()
        {
            using var mem = new MemoryStream();
            void W(string s) { var b = Encoding.UTF8.GetBytes(s); mem.Write(b, 0, b.Length); }
            foreach (var f in fields)
            {
                byte[] content;
                using (var part = new MemoryStream()) { f.data.CopyTo(part); content = part.ToArray(); }
                f.data.Dispose();
                W("--" + boundary + "\r\n");
                W("Content-Disposition: form-data; name=\"" + f.name + "\"" + (f.fileName != null ? "; filename=\"" + f.fileName + "\"" : "") + "\r\n");
                if (f.mimeType != null) W("Content-Type: " + f.mimeType + "\r\n");
                W("Content-Length: " + content.Length + "\r\n\r\n");
                mem.Write(content, 0, content.Length);
                W("\r\n");
            }
            W("--" + boundary + "--\r\n");
            return mem.ToArray();
        }
    }
}
