// Stand-in for Unity's WWWForm (UnityEngine) and its internal WWWTranscoder: fields only give an
// application/x-www-form-urlencoded body; any binary data makes it multipart/form-data, encoded as Unity does.
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<byte[]> formData = new List<byte[]>();
        readonly List<string> fieldNames = new List<string>();
        readonly List<string> fileNames = new List<string>();
        readonly List<string> types = new List<string>();
        readonly byte[] boundary;
        bool containsFiles;

        public WWWForm() { boundary = UnityWebRequest.GenerateBoundary(); }

        public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);
        public void AddField(string fieldName, string value, Encoding e)
        {
            fieldNames.Add(fieldName);
            fileNames.Add(null);
            formData.Add(e.GetBytes(value));
            types.Add("text/plain; charset=\"" + e.WebName + "\"");
        }
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            containsFiles = true;
            bool isPng = contents.Length > 8 && contents[0] == 0x89 && contents[1] == 0x50 && contents[2] == 0x4e && contents[3] == 0x47
                         && contents[4] == 0x0d && contents[5] == 0x0a && contents[6] == 0x1a && contents[7] == 0x0a;
            if (fileName == null) fileName = fieldName + (isPng ? ".png" : ".dat");
            if (mimeType == null) mimeType = isPng ? "image/png" : "application/octet-stream";
            fieldNames.Add(fieldName);
            fileNames.Add(fileName);
            formData.Add(contents);
            types.Add(mimeType);
        }

        public Dictionary<string, string> headers
        {
            get
            {
                var r = new Dictionary<string, string>();
                r["Content-Type"] = containsFiles
                    ? "multipart/form-data; boundary=\"" + Encoding.UTF8.GetString(boundary) + "\""
                    : "application/x-www-form-urlencoded";
                return r;
            }
        }

        public byte[] data
        {
            get
            {
                using var mem = new MemoryStream(1024);
                void W(string s) { var b = Encoding.UTF8.GetBytes(s); mem.Write(b, 0, b.Length); }
                void B(byte[] b) => mem.Write(b, 0, b.Length);
                if (containsFiles)
                {
                    for (int i = 0; i < formData.Count; i++)
                    {
                        W("\r\n--"); B(boundary); W("\r\n");
                        W("Content-Type: " + types[i] + "\r\n");
                        W("Content-disposition: form-data; name=\"" + HeaderWord(fieldNames[i]) + "\"");
                        if (fileNames[i] != null) W("; filename=\"" + HeaderWord(fileNames[i]) + "\"");
                        W("\r\n\r\n");
                        B(formData[i]);
                    }
                    W("\r\n--"); B(boundary); W("--\r\n");
                }
                else
                {
                    for (int i = 0; i < formData.Count; i++)
                    {
                        if (i > 0) W("&");
                        B(WWWTranscoder.DataEncode(Encoding.UTF8.GetBytes(fieldNames[i])));
                        W("=");
                        B(WWWTranscoder.DataEncode(formData[i]));
                    }
                }
                return mem.ToArray();
            }
        }

        // Headers carry no raw non-ASCII: such names are written as RFC 2047 Q-words, as Unity does.
        static string HeaderWord(string s)
        {
            bool clean = true;
            foreach (char c in s) if (c < 32 || c > 126) { clean = false; break; }
            if (clean && s.IndexOf("=?") < 0) return s;
            return "=?utf-8?Q?" + Encoding.ASCII.GetString(WWWTranscoder.QPEncode(Encoding.UTF8.GetBytes(s))) + "?=";
        }
    }

    internal static class WWWTranscoder
    {
        const string urlForbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
        const string qpForbidden = "&;=?\"'%+_";
        static readonly byte[] hex = Encoding.ASCII.GetBytes("0123456789abcdef");
        static readonly byte[] hexUpper = Encoding.ASCII.GetBytes("0123456789ABCDEF");

        static byte[] Encode(byte[] input, byte escape, byte space, string forbidden, bool upper)
        {
            var h = upper ? hexUpper : hex;
            using var mem = new MemoryStream(input.Length * 2);
            foreach (byte b in input)
            {
                if (b == 32) mem.WriteByte(space);
                else if (b < 32 || b > 126 || forbidden.IndexOf((char)b) >= 0)
                {
                    mem.WriteByte(escape);
                    mem.WriteByte(h[b >> 4]);
                    mem.WriteByte(h[b & 15]);
                }
                else mem.WriteByte(b);
            }
            return mem.ToArray();
        }

        public static byte[] DataEncode(byte[] input) => Encode(input, (byte)'%', (byte)'+', urlForbidden, false);
        public static byte[] QPEncode(byte[] input) => Encode(input, (byte)'=', (byte)'_', qpForbidden, true);

        public static byte[] Decode(byte[] input)
        {
            using var mem = new MemoryStream(input.Length);
            for (int i = 0; i < input.Length; i++)
            {
                byte b = input[i];
                if (b == '+') mem.WriteByte(32);
                else if (b == '%' && i + 2 < input.Length && IsHex(input[i + 1]) && IsHex(input[i + 2]))
                {
                    mem.WriteByte((byte)(Hex(input[i + 1]) * 16 + Hex(input[i + 2])));
                    i += 2;
                }
                else mem.WriteByte(b);
            }
            return mem.ToArray();
        }
        static bool IsHex(byte b) => (b >= '0' && b <= '9') || (b >= 'a' && b <= 'f') || (b >= 'A' && b <= 'F');
        static int Hex(byte b) => b <= '9' ? b - '0' : (b | 32) - 'a' + 10;
    }
}
