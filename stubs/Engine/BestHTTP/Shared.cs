// Stand-in for the Best.HTTP v3 namespaces the game names in `using` directives without calling much:
// Best.HTTP.Shared.PlatformSupport.Memory (BufferPool), Best.HTTP.Shared.Streams (BufferPoolMemoryStream)
// and com.Tivadar.Best.HTTP (the package's root namespace).
using System.IO;

namespace Best.HTTP.Shared.PlatformSupport.Memory
{
    public static class BufferPool
    {
        public static bool IsEnabled { get; set; } = true;
        public static byte[] Get(long size, bool canBeLarger) => new byte[size];
        public static void Release(byte[] buffer) { }
    }
}

namespace Best.HTTP.Shared.Streams
{
    public class BufferPoolMemoryStream : MemoryStream
    {
        public BufferPoolMemoryStream() { }
        public BufferPoolMemoryStream(int capacity) : base(capacity) { }
    }
}

namespace com.Tivadar.Best.HTTP
{
    public static class PackageInfo
    {
        public const string Version = "3.0";
    }
}
