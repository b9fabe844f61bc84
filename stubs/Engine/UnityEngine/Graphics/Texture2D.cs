// Stand-in for Unity's Texture2D: real RGBA pixel storage (row 0 at the bottom, as in Unity), pixel get/set,
// resize, PNG/JPG decoding (StbImageSharp) and PNG/JPG encoding (StbImageWriteSharp), ReadPixels from the
// active RenderTexture's placeholder pixels.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;
using Components = StbImageWriteSharp.ColorComponents;

namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        internal Color32[] px;
        TextureFormat _format;
        bool readable = true, mips;

        // Art loaded from Resources: a blank placeholder of a default size.
        Texture2D() : this(8, 8) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) => Init(width, height, textureFormat, mipChain);
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) => Init(width, height, textureFormat, mipChain);
        public Texture2D(int width, int height, TextureFormat textureFormat, int mipCount, bool linear) => Init(width, height, textureFormat, mipCount != 1);

        void Init(int width, int height, TextureFormat format, bool mipChain)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture dimensions must be positive");
            w = width; h = height; _format = format; mips = mipChain;
            px = new Color32[w * h];
            var c = new Color32(205, 205, 205, (byte)(HasAlpha(format) ? 205 : 255));
            Array.Fill(px, c);
        }

        static bool HasAlpha(TextureFormat f) => f switch
        {
            TextureFormat.RGB24 or TextureFormat.RGB565 or TextureFormat.R8 or TextureFormat.R16 or TextureFormat.RG16 or TextureFormat.DXT1
                or TextureFormat.RHalf or TextureFormat.RGHalf or TextureFormat.RFloat or TextureFormat.RGFloat or TextureFormat.ETC_RGB4
                or TextureFormat.ETC2_RGB or TextureFormat.BC4 or TextureFormat.BC5 or TextureFormat.BC6H or TextureFormat.DXT1Crunched => false,
            _ => true,
        };
        internal bool hasAlpha => HasAlpha(_format);

        public override int width { get => w; set => throw new NotSupportedException("Texture2D width cannot be set; use Reinitialize"); }
        public override int height { get => h; set => throw new NotSupportedException("Texture2D height cannot be set; use Reinitialize"); }
        public TextureFormat format => _format;
        public override bool isReadable => readable;
        public override int mipmapCount => mips ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(w, h)), 2)) : 1;
        public bool alphaIsTransparency { get; set; }

        static Texture2D white, black;
        public static Texture2D whiteTexture => white ??= Filled(new Color32(255, 255, 255, 255), "UnityWhite");
        public static Texture2D blackTexture => black ??= Filled(new Color32(0, 0, 0, 0), "UnityBlack");
        static Texture2D Filled(Color32 c, string name)
        {
            var t = new Texture2D(4, 4) { name = name };
            Array.Fill(t.px, c);
            return t;
        }

        Color32 Fix(Color32 c) { if (!hasAlpha) c.a = 255; return c; }
        int Wrap(int v, int size, TextureWrapMode mode)
        {
            if (size <= 0) return 0;
            switch (mode)
            {
                case TextureWrapMode.Repeat: v %= size; return v < 0 ? v + size : v;
                case TextureWrapMode.Mirror:
                    int p = size * 2; v %= p; if (v < 0) v += p;
                    return v < size ? v : p - 1 - v;
                case TextureWrapMode.MirrorOnce: v = v < 0 ? -v - 1 : v; return Math.Min(v, size - 1);
                default: return Math.Clamp(v, 0, size - 1);
            }
        }

        public Color GetPixel(int x, int y) => w == 0 || h == 0 ? default : (Color)px[Wrap(y, h, wrapModeV) * w + Wrap(x, w, wrapModeU)];
        public Color GetPixel(int x, int y, int mipLevel) => GetPixel(x, y);
        public Color GetPixelBilinear(float u, float v)
        {
            if (w == 0 || h == 0) return default;
            float fx = u * w - 0.5f, fy = v * h - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            Color b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Color.Lerp(a, b, ty);
        }
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= w || y >= h) return;
            px[y * w + x] = Fix(color);
        }
        public void SetPixel(int x, int y, Color color, int mipLevel) => SetPixel(x, y, color);

        public Color[] GetPixels() => GetPixels(0, 0, w, h);
        public Color[] GetPixels(int miplevel) => GetPixels();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel = 0)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = px[(y + j) * w + x + i];
            return r;
        }
        public Color32[] GetPixels32() => (Color32[])px.Clone();
        public Color32[] GetPixels32(int miplevel) => GetPixels32();

        public void SetPixels(Color[] colors) => SetPixels(0, 0, w, h, colors);
        public void SetPixels(Color[] colors, int miplevel) => SetPixels(colors);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel = 0)
        {
            if (colors == null) throw new ArgumentNullException(nameof(colors));
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) px[(y + j) * w + x + i] = Fix(colors[j * blockWidth + i]);
        }
        public void SetPixels32(Color32[] colors) => SetPixels32(0, 0, w, h, colors);
        public void SetPixels32(Color32[] colors, int miplevel) => SetPixels32(colors);
        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors, int miplevel = 0)
        {
            if (colors == null) throw new ArgumentNullException(nameof(colors));
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) px[(y + j) * w + x + i] = Fix(colors[j * blockWidth + i]);
        }
        void CheckBlock(int x, int y, int bw, int bh)
        {
            if (x < 0 || y < 0 || bw < 0 || bh < 0 || x + bw > w || y + bh > h)
                throw new ArgumentException($"Texture rectangle is out of bounds ({x},{y},{bw},{bh}) for a {w}x{h} texture");
        }

        public void Apply() => Apply(true, false);
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { if (makeNoLongerReadable) readable = false; updateCount++; }

        public bool Reinitialize(int width, int height) => Reinitialize(width, height, _format, mips);
        public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            Init(width, height, format, hasMipMap);
            return true;
        }
        public bool Resize(int width, int height) => Reinitialize(width, height);
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) => Reinitialize(width, height, format, hasMipMap);

        // Copies from the active RenderTexture's placeholder pixels (opaque black for the screen).
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            var rt = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y, sw = (int)source.width, sh = (int)source.height;
            for (int j = 0; j < sh; j++)
                for (int i = 0; i < sw; i++)
                {
                    int dx = destX + i, dy = destY + j;
                    if (dx < 0 || dy < 0 || dx >= w || dy >= h) continue;
                    int x = sx + i, y = sy + j;
                    Color32 c = new Color32(0, 0, 0, 255);
                    if (rt != null && x >= 0 && y >= 0 && x < rt.width && y < rt.height) c = rt.Pixels[y * rt.width + x];
                    px[dy * w + dx] = Fix(c);
                }
        }

        public byte[] GetRawTextureData()
        {
            var d = new byte[px.Length * (hasAlpha ? 4 : 3)];
            int k = 0;
            foreach (var c in px)
            {
                if (_format == TextureFormat.ARGB32) { d[k++] = c.a; d[k++] = c.r; d[k++] = c.g; d[k++] = c.b; continue; }
                if (_format == TextureFormat.BGRA32) { d[k++] = c.b; d[k++] = c.g; d[k++] = c.r; d[k++] = c.a; continue; }
                d[k++] = c.r; d[k++] = c.g; d[k++] = c.b;
                if (hasAlpha) d[k++] = c.a;
            }
            return d;
        }
        public void LoadRawTextureData(byte[] data)
        {
            int n = hasAlpha ? 4 : 3;
            if (data == null || data.Length < px.Length * n) throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
            for (int i = 0, k = 0; i < px.Length; i++, k += n)
                px[i] = _format == TextureFormat.ARGB32 ? new Color32(data[k + 1], data[k + 2], data[k + 3], data[k])
                      : _format == TextureFormat.BGRA32 ? new Color32(data[k + 2], data[k + 1], data[k], data[k + 3])
                      : new Color32(data[k], data[k + 1], data[k + 2], n == 4 ? data[k + 3] : (byte)255);
        }

        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            ImageResult img;
            try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { Init(8, 8, TextureFormat.RGBA32, mips); return false; }
            w = img.Width; h = img.Height; px = new Color32[w * h];
            _format = img.SourceComp is StbImageSharp.ColorComponents.GreyAlpha or StbImageSharp.ColorComponents.RedGreenBlueAlpha ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            for (int i = 0; i < px.Length; i++) { int k = ((h - 1 - i / w) * w + i % w) * 4; px[i] = new Color32(img.Data[k], img.Data[k + 1], img.Data[k + 2], img.Data[k + 3]); }
            if (markNonReadable) readable = false;
            updateCount++;
            return true;
        }
        public byte[] EncodeToPNG() => Encode((d, c, s) => new ImageWriter().WritePng(d, w, h, c, s));
        public byte[] EncodeToJPG(int quality) => Encode((d, c, s) => new ImageWriter().WriteJpg(d, w, h, c, s, quality));
        // The writer takes the top row first.
        byte[] Encode(Action<byte[], Components, Stream> write)
        {
            int n = hasAlpha ? 4 : 3;
            var d = new byte[px.Length * n];
            for (int i = 0; i < px.Length; i++)
            {
                var c = px[(h - 1 - i / w) * w + i % w];
                d[i * n] = c.r; d[i * n + 1] = c.g; d[i * n + 2] = c.b;
                if (n == 4) d[i * n + 3] = c.a;
            }
            var ms = new MemoryStream();
            write(d, n == 4 ? Components.RedGreenBlueAlpha : Components.RedGreenBlue, ms);
            return ms.ToArray();
        }
    }
}
