// Stand-in for Unity's ImageConversion (LoadImage, EncodeToPNG, EncodeToJPG) and its image codec: a real PNG
// decoder (grey, grey+alpha, RGB, RGBA, palette; bit depths 1-16; Adam7 too) and encoder (8-bit RGB or RGBA).
// A JPEG is not decoded: its size is read from its header and the picture is a blank placeholder of that size.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data) => tex.LoadImage(data, false);
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable) => tex.LoadImage(data, markNonReadable);
        public static byte[] EncodeToPNG(this Texture2D tex) => tex.EncodeToPNG();
        public static byte[] EncodeToJPG(this Texture2D tex) => tex.EncodeToJPG();
        public static byte[] EncodeToJPG(this Texture2D tex, int quality) => tex.EncodeToJPG(quality);
        public static byte[] EncodeToTGA(this Texture2D tex) => tex.EncodeToTGA();
    }

    internal static class ImageCodec
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        // Pixels come out bottom row first, as Texture2D keeps them.
        public static bool Decode(byte[] data, out int w, out int h, out Color32[] px, out bool alpha)
        {
            w = h = 0; px = null; alpha = false;
            if (data == null || data.Length < 8) return false;
            try
            {
                if (data.AsSpan(0, 8).SequenceEqual(Signature)) return DecodePng(data, out w, out h, out px, out alpha);
                if (data[0] == 0xFF && data[1] == 0xD8 && JpegSize(data, out w, out h))
                {
                    px = new Color32[w * h];
                    Array.Fill(px, new Color32(128, 128, 128, 255));
                    return true;
                }
            }
            catch (Exception) { }
            return false;
        }

        static bool JpegSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            int i = 2;
            while (i + 9 < d.Length)
            {
                if (d[i] != 0xFF) { i++; continue; }
                byte m = d[i + 1];
                if (m == 0xFF) { i++; continue; }
                if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { i += 2; continue; }
                int len = (d[i + 2] << 8) | d[i + 3];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    h = (d[i + 5] << 8) | d[i + 6];
                    w = (d[i + 7] << 8) | d[i + 8];
                    return w > 0 && h > 0;
                }
                i += 2 + len;
            }
            return false;
        }

        static int BE(byte[] d, int o) => (d[o] << 24) | (d[o + 1] << 16) | (d[o + 2] << 8) | d[o + 3];

        static bool DecodePng(byte[] d, out int w, out int h, out Color32[] px, out bool alpha)
        {
            w = h = 0; px = null; alpha = false;
            int depth = 0, type = -1, interlace = 0;
            byte[] palette = null, trns = null;
            var idat = new MemoryStream();
            for (int o = 8; o + 8 <= d.Length;)
            {
                int len = BE(d, o);
                string kind = System.Text.Encoding.ASCII.GetString(d, o + 4, 4);
                int p = o + 8;
                if (len < 0 || p + len > d.Length) return false;
                if (kind == "IHDR") { w = BE(d, p); h = BE(d, p + 4); depth = d[p + 8]; type = d[p + 9]; interlace = d[p + 12]; }
                else if (kind == "PLTE") palette = d.AsSpan(p, len).ToArray();
                else if (kind == "tRNS") trns = d.AsSpan(p, len).ToArray();
                else if (kind == "IDAT") idat.Write(d, p, len);
                else if (kind == "IEND") break;
                o = p + len + 4;
            }
            int channels = type switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
            if (w <= 0 || h <= 0 || channels == 0 || (depth != 1 && depth != 2 && depth != 4 && depth != 8 && depth != 16)) return false;
            if (type == 3 && palette == null) return false;
            idat.Position = 0;
            byte[] raw;
            using (var z = new ZLibStream(idat, CompressionMode.Decompress))
            using (var outp = new MemoryStream()) { z.CopyTo(outp); raw = outp.ToArray(); }

            alpha = type == 4 || type == 6 || trns != null;
            var top = new Color32[w * h];   // top row first while decoding
            int pos = 0;
            int[][] passes = interlace == 1
                ? new[] { new[] { 0, 0, 8, 8 }, new[] { 4, 0, 8, 8 }, new[] { 0, 4, 4, 8 }, new[] { 2, 0, 4, 4 }, new[] { 0, 2, 2, 4 }, new[] { 1, 0, 2, 2 }, new[] { 0, 1, 1, 2 } }
                : new[] { new[] { 0, 0, 1, 1 } };
            int bitsPerPixel = channels * depth, bpp = Math.Max(1, bitsPerPixel / 8);
            int maxSample = (1 << Math.Min(depth, 8)) - 1;
            foreach (var pass in passes)
            {
                int pw = (w - pass[0] + pass[2] - 1) / pass[2], ph = (h - pass[1] + pass[3] - 1) / pass[3];
                if (pw <= 0 || ph <= 0) continue;
                int stride = (pw * bitsPerPixel + 7) / 8;
                var prev = new byte[stride];
                var row = new byte[stride];
                for (int y = 0; y < ph; y++)
                {
                    int filter = raw[pos++];
                    Array.Copy(raw, pos, row, 0, stride); pos += stride;
                    Unfilter(filter, row, prev, bpp);
                    int rowStart = (pass[1] + y * pass[3]) * w + pass[0];
                    if (depth == 8 && trns == null && type != 3)
                    {
                        for (int x = 0, k = 0; x < pw; x++, k += channels)
                            top[rowStart + x * pass[2]] = type switch
                            {
                                6 => new Color32(row[k], row[k + 1], row[k + 2], row[k + 3]),
                                2 => new Color32(row[k], row[k + 1], row[k + 2], 255),
                                4 => new Color32(row[k], row[k], row[k], row[k + 1]),
                                _ => new Color32(row[k], row[k], row[k], 255),
                            };
                        (prev, row) = (row, prev);
                        continue;
                    }
                    for (int x = 0; x < pw; x++)
                    {
                        int s0 = Sample(row, x, 0, channels, depth);
                        Color32 c;
                        switch (type)
                        {
                            case 0:
                                {
                                    byte g = Scale(s0, depth, maxSample);
                                    bool clear = trns != null && trns.Length >= 2 && s0 == ((trns[0] << 8) | trns[1]);
                                    c = new Color32(g, g, g, (byte)(clear ? 0 : 255)); break;
                                }
                            case 2:
                                {
                                    int s1 = Sample(row, x, 1, channels, depth), s2 = Sample(row, x, 2, channels, depth);
                                    bool clear = trns != null && trns.Length >= 6 && s0 == ((trns[0] << 8) | trns[1]) && s1 == ((trns[2] << 8) | trns[3]) && s2 == ((trns[4] << 8) | trns[5]);
                                    c = new Color32(Scale(s0, depth, maxSample), Scale(s1, depth, maxSample), Scale(s2, depth, maxSample), (byte)(clear ? 0 : 255)); break;
                                }
                            case 3:
                                c = s0 * 3 + 2 < palette.Length ? new Color32(palette[s0 * 3], palette[s0 * 3 + 1], palette[s0 * 3 + 2], trns != null && s0 < trns.Length ? trns[s0] : (byte)255) : new Color32(0, 0, 0, 255);
                                break;
                            case 4:
                                {
                                    byte g = Scale(s0, depth, maxSample);
                                    c = new Color32(g, g, g, Scale(Sample(row, x, 1, channels, depth), depth, maxSample)); break;
                                }
                            default:
                                c = new Color32(Scale(s0, depth, maxSample), Scale(Sample(row, x, 1, channels, depth), depth, maxSample),
                                                Scale(Sample(row, x, 2, channels, depth), depth, maxSample), Scale(Sample(row, x, 3, channels, depth), depth, maxSample));
                                break;
                        }
                        top[rowStart + x * pass[2]] = c;
                    }
                    (prev, row) = (row, prev);
                }
            }
            px = new Color32[w * h];
            for (int y = 0; y < h; y++) Array.Copy(top, y * w, px, (h - 1 - y) * w, w);
            return true;
        }

        // 16-bit samples keep their full value (for tRNS matching); Scale takes the high byte.
        static int Sample(byte[] row, int x, int ch, int channels, int depth)
        {
            if (depth == 8) return row[x * channels + ch];
            if (depth == 16) { int k = (x * channels + ch) * 2; return (row[k] << 8) | row[k + 1]; }
            int bit = (x * channels + ch) * depth;
            return (row[bit >> 3] >> (8 - depth - (bit & 7))) & ((1 << depth) - 1);
        }
        static byte Scale(int s, int depth, int max) => depth == 16 ? (byte)(s >> 8) : depth == 8 ? (byte)s : (byte)(s * 255 / max);

        static void Unfilter(int filter, byte[] row, byte[] prev, int bpp)
        {
            int n = row.Length;
            switch (filter)
            {
                case 1: for (int i = bpp; i < n; i++) row[i] += row[i - bpp]; break;
                case 2: for (int i = 0; i < n; i++) row[i] += prev[i]; break;
                case 3:
                    for (int i = 0; i < bpp && i < n; i++) row[i] += (byte)(prev[i] >> 1);
                    for (int i = bpp; i < n; i++) row[i] += (byte)((row[i - bpp] + prev[i]) >> 1);
                    break;
                case 4:
                    for (int i = 0; i < bpp && i < n; i++) row[i] += prev[i];
                    for (int i = bpp; i < n; i++) row[i] += (byte)Paeth(row[i - bpp], prev[i], prev[i - bpp]);
                    break;
            }
        }
        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        public static byte[] EncodePng(int w, int h, Color32[] px, bool alpha)
        {
            int n = alpha ? 4 : 3, stride = w * n;
            var raw = new byte[(stride + 1) * h];
            for (int y = 0; y < h; y++)
            {
                int o = y * (stride + 1);
                raw[o] = 1; // Sub filter
                int src = (h - 1 - y) * w;
                for (int x = 0; x < w; x++)
                {
                    var c = px[src + x];
                    int k = o + 1 + x * n;
                    raw[k] = c.r; raw[k + 1] = c.g; raw[k + 2] = c.b;
                    if (alpha) raw[k + 3] = c.a;
                }
                for (int i = stride; i >= n + 1; i--) raw[o + i] = (byte)(raw[o + i] - raw[o + i - n]);
            }
            var ms = new MemoryStream();
            ms.Write(Signature);
            var ihdr = new byte[13];
            Put(ihdr, 0, w); Put(ihdr, 4, h);
            ihdr[8] = 8; ihdr[9] = (byte)(alpha ? 6 : 2);
            Chunk(ms, "IHDR", ihdr);
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw);
            Chunk(ms, "IDAT", z.ToArray());
            Chunk(ms, "IEND", Array.Empty<byte>());
            return ms.ToArray();
        }
        static void Put(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static void Chunk(Stream s, string kind, byte[] data)
        {
            var head = new byte[8];
            Put(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)kind[i];
            s.Write(head);
            s.Write(data);
            uint crc = Crc(Crc(0xFFFFFFFF, head, 4, 4), data, 0, data.Length) ^ 0xFFFFFFFF;
            var t = new byte[4];
            Put(t, 0, (int)crc);
            s.Write(t);
        }
        static uint[] crcTable;
        static uint Crc(uint crc, byte[] b, int o, int n)
        {
            if (crcTable == null)
            {
                var t = new uint[256];
                for (uint i = 0; i < 256; i++) { uint c = i; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; t[i] = c; }
                crcTable = t;
            }
            for (int i = o; i < o + n; i++) crc = crcTable[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }
    }
}
