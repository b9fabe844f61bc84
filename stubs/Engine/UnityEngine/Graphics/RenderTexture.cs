// Stand-in for Unity's RenderTexture, Graphics (Blit, DrawTexture, CopyTexture), GL, GraphicsBuffer and ScreenCapture.
// Nothing is drawn: a render texture holds placeholder pixels that a camera clears to its background colour,
// that Blit fills by resampling its source, and that Texture2D.ReadPixels reads back.
using System;

namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        Color32[] px;
        bool created;
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { w = width; h = height; this.depth = depth; this.format = format; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth, format) { }
        public RenderTexture(RenderTexture textureToCopy) : this(textureToCopy.width, textureToCopy.height, textureToCopy.depth, textureToCopy.format) { }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; } = true;
        public bool enableRandomWrite { get; set; }
        public override int width { get => w; set { w = value; px = null; } }
        public override int height { get => h; set { h = value; px = null; } }

        internal Color32[] Pixels
        {
            get
            {
                if (px == null || px.Length != w * h) px = new Color32[Math.Max(0, w * h)];
                return px;
            }
        }
        internal void Fill(Color32 c) => Array.Fill(Pixels, c);

        public bool Create() { created = true; return true; }
        public bool IsCreated() => created;
        public void Release() { created = false; px = null; }
        public void DiscardContents() { }
        public void MarkRestoreExpected() { }

        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height, 0);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => new RenderTexture(width, height, depthBuffer);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) => new RenderTexture(width, height, depthBuffer, format);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) => new RenderTexture(width, height, depthBuffer, format);
        public static void ReleaseTemporary(RenderTexture temp) { temp?.Release(); }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) => Copy(source, dest);
        public static void Blit(Texture source, RenderTexture dest, Material mat) => Copy(source, dest);
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) => Copy(source, dest);
        public static void Blit(Texture source, RenderTexture dest, Vector2 scale, Vector2 offset) => Copy(source, dest);
        public static void Blit(Texture source, Material mat) { }
        public static void CopyTexture(Texture src, Texture dst) => Copy(src, dst);

        static Color32 Read(Texture t, int x, int y) => t switch
        {
            Texture2D t2 => t2.px[y * t2.width + x],
            RenderTexture rt => rt.Pixels[y * rt.width + x],
            _ => new Color32(0, 0, 0, 255),
        };

        // Nearest-sample resampling of the source into the destination.
        static void Copy(Texture src, Texture dst)
        {
            if (src == null || dst == null || src.width <= 0 || src.height <= 0) return;
            Color32[] target = dst is RenderTexture r ? r.Pixels : (dst as Texture2D)?.px;
            if (target == null) return;
            for (int y = 0; y < dst.height; y++)
                for (int x = 0; x < dst.width; x++)
                    target[y * dst.width + x] = Read(src, Math.Min(src.width - 1, x * src.width / dst.width), Math.Min(src.height - 1, y * src.height / dst.height));
        }

        public static void DrawTexture(Rect screenRect, Texture texture) { }
        public static void DrawTexture(Rect screenRect, Texture texture, Material mat) { }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) => Clear(clearDepth, clearColor, backgroundColor, 1f);
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth)
        {
            if (clearColor) RenderTexture.active?.Fill(backgroundColor);
        }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void LoadPixelMatrix() { }
    }

    // A GPU buffer; the scripts only import its nested names.
    public sealed class GraphicsBuffer : IDisposable
    {
        [Flags] public enum Target { Vertex = 1, Index = 2, CopySource = 4, CopyDestination = 8, Structured = 16, Raw = 32, Append = 64, Counter = 128, IndirectArguments = 256, Constant = 512 }
        public GraphicsBuffer(Target target, int count, int stride) { this.target = target; this.count = count; this.stride = stride; }
        public Target target { get; }
        public int count { get; }
        public int stride { get; }
        public bool IsValid() => true;
        public void Release() { }
        public void Dispose() { }
    }
}

namespace UnityEngine
{
    // Stand-in for Unity's ScreenCapture: the screen of this player is blank (opaque black) at Screen's size.
    public static class ScreenCapture
    {
        public enum StereoScreenCaptureMode { LeftEye = 1, RightEye = 2, BothEyes = 3 }
        public static Texture2D CaptureScreenshotAsTexture() => CaptureScreenshotAsTexture(1);
        public static Texture2D CaptureScreenshotAsTexture(int superSize)
        {
            int k = System.Math.Max(1, superSize);
            var t = new Texture2D(Screen.width * k, Screen.height * k, TextureFormat.RGBA32, false);
            System.Array.Fill(t.px, new Color32(0, 0, 0, 255));
            return t;
        }
        public static void CaptureScreenshot(string filename) => CaptureScreenshot(filename, 1);
        public static void CaptureScreenshot(string filename, int superSize)
        {
            var t = CaptureScreenshotAsTexture(superSize);
            System.IO.File.WriteAllBytes(filename, t.EncodeToPNG());
        }
    }
}
