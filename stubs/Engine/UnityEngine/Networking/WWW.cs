// Stand-in for Unity's legacy WWW class (UnityEngine), built on UnityWebRequest as Unity 2018+ builds it:
// a yieldable instruction that waits until the download is over.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        UnityWebRequest _uwr;

        public WWW(string url)
        {
            _uwr = UnityWebRequest.Get(url);
            _uwr.SendWebRequest();
        }

        public WWW(string url, WWWForm form)
        {
            _uwr = UnityWebRequest.Post(url, form);
            _uwr.chunkedTransfer = false;
            _uwr.SendWebRequest();
        }

        public WWW(string url, byte[] postData)
        {
            _uwr = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST);
            _uwr.chunkedTransfer = false;
            _uwr.uploadHandler = new UploadHandlerRaw(postData) { contentType = "application/x-www-form-urlencoded" };
            _uwr.downloadHandler = new DownloadHandlerBuffer();
            _uwr.SendWebRequest();
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            _uwr = new UnityWebRequest(url, postData == null ? UnityWebRequest.kHttpVerbGET : UnityWebRequest.kHttpVerbPOST);
            _uwr.chunkedTransfer = false;
            _uwr.uploadHandler = postData == null ? null : new UploadHandlerRaw(postData);
            _uwr.downloadHandler = new DownloadHandlerBuffer();
            if (headers != null) foreach (var h in headers) _uwr.SetRequestHeader(h.Key, h.Value);
            _uwr.SendWebRequest();
        }

        public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);
        public static string EscapeURL(string s, Encoding e) => UnityWebRequest.EscapeURL(s, e);
        public static string UnEscapeURL(string s) => UnEscapeURL(s, Encoding.UTF8);
        public static string UnEscapeURL(string s, Encoding e) => UnityWebRequest.UnEscapeURL(s, e);

        public string url => _uwr.url;
        public bool isDone => _uwr == null || _uwr.isDone;
        public override bool keepWaiting => _uwr != null && !_uwr.isDone;
        public float progress => Math.Max(0f, _uwr.downloadProgress);
        public float uploadProgress => Math.Max(0f, _uwr.uploadProgress);
        public int bytesDownloaded => (int)_uwr.downloadedBytes;

        bool WaitUntilDoneIfPossible()
        {
            if (_uwr.isDone || _uwr.WaitLocal()) return true;
            Debug.LogError("You are trying to load data from a www stream which has not completed the download yet.\nYou need to yield the download or wait until isDone returns true.");
            return false;
        }

        public string error
        {
            get
            {
                if (!_uwr.isDone) return null;
                if (_uwr.result == UnityWebRequest.Result.ConnectionError) return _uwr.error;
                if (_uwr.responseCode >= 400) return (_uwr.responseCode + " " + _uwr.reasonPhrase).TrimEnd();
                return null;
            }
        }

        public byte[] bytes
        {
            get
            {
                if (!WaitUntilDoneIfPossible() || _uwr.result == UnityWebRequest.Result.ConnectionError || _uwr.downloadHandler == null) return new byte[0];
                return _uwr.downloadHandler.data ?? new byte[0];
            }
        }

        public string text
        {
            get
            {
                if (!WaitUntilDoneIfPossible() || _uwr.result == UnityWebRequest.Result.ConnectionError || _uwr.downloadHandler == null) return "";
                return _uwr.downloadHandler.text;
            }
        }

        public Dictionary<string, string> responseHeaders => isDone ? _uwr.GetResponseHeaders() ?? new Dictionary<string, string>() : new Dictionary<string, string>();

        public Texture2D texture => CreateTextureFromDownloadedData();
        public Texture2D textureNonReadable => CreateTextureFromDownloadedData();
        Texture2D CreateTextureFromDownloadedData()
        {
            if (!WaitUntilDoneIfPossible()) return new Texture2D(2, 2);
            if (_uwr.result == UnityWebRequest.Result.ConnectionError || _uwr.downloadHandler == null) return null;
            var t = new Texture2D(2, 2);
            t.LoadImage(_uwr.downloadHandler.data);
            return t;
        }

        public void Dispose()
        {
            _uwr?.Dispose();
            _uwr = null;
        }
    }
}
