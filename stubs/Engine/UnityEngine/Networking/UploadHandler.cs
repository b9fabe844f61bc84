// Stand-in for Unity's UploadHandler and UploadHandlerRaw (UnityEngine.Networking):
// the bytes a UnityWebRequest sends and the Content-Type they carry when the request sets none.
using System;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        internal byte[] payload;
        internal float progressValue;
        internal UploadHandler() { }
        public byte[] data => payload;
        public string contentType { get; set; }
        public float progress => progressValue;
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { payload = data; }
    }
}
