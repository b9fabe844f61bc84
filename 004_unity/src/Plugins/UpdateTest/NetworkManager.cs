/*
 * A MonoBehaviour singleton that runs UnityWebRequest coroutines for GET, JSON POST and file
 * downloads, and reports each result through callbacks. The Instance getter creates a persistent
 * GameObject on first use, and Awake also assigns instance, so whichever component woke last
 * becomes the static reference. Each public method only starts a coroutine on this object, so
 * callbacks arrive on later frames.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace SingleDLCUpdateTool
{
    /// <summary>
    /// 独立网络请求单例（A 包）。
    /// 不依赖 Common 里的 MonoSingleton，自身懒创建常驻 GameObject。
    /// </summary>
    public class NetworkManager : MonoBehaviour
    {
        private static NetworkManager instance;
        public static NetworkManager Instance
        {
            get
            {
                // Unity's overloaded null check is also true for a destroyed object, so a
                // destroyed instance is created again.
                if (instance == null)
                {
                    // AddComponent runs Awake at once, and Awake also sets instance and
                    // DontDestroyOnLoad.
                    var go = new GameObject("[SingleDLC]NetworkManager");
                    instance = go.AddComponent<NetworkManager>();
                    DontDestroyOnLoad(go);
                }
                return instance;
            }
        }

        void Awake()
        {
            // Each Awake overwrites instance without destroying any earlier component.
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public void Get(string url, Action<string> onSuccess, Action<string> onError, int timeoutSeconds = 0)
        {
            StartCoroutine(GetCoroutine(url, onSuccess, onError, timeoutSeconds));
        }

        private IEnumerator GetCoroutine(string url, Action<string> onSuccess, Action<string> onError, int timeoutSeconds)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                // A timeout of 0 or less leaves the request's timeout untouched.
                if (timeoutSeconds > 0) request.timeout = timeoutSeconds;
                yield return request.SendWebRequest();
                // Any result other than Success, such as a connection, protocol or data-processing
                // error, goes to onError with request.error.
                if (request.result == UnityWebRequest.Result.Success)
                {
                    onSuccess?.Invoke(request.downloadHandler.text);
                }
                else
                {
                    onError?.Invoke(request.error);
                }
            }
        }

        /// <summary>POST 一个 JSON body，结果为响应文本。</summary>
        public void Post(string url, string jsonBody, Action<string> onSuccess, Action<string> onError, int timeoutSeconds = 0)
        {
            StartCoroutine(PostCoroutine(url, jsonBody, onSuccess, onError, timeoutSeconds));
        }

        private IEnumerator PostCoroutine(string url, string jsonBody, Action<string> onSuccess, Action<string> onError, int timeoutSeconds)
        {
            using (UnityWebRequest request = new UnityWebRequest(url, "POST"))
            {
                // A null body is sent as an empty body. Otherwise the text is encoded as UTF-8.
                byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(jsonBody ?? "");
                request.uploadHandler = new UploadHandlerRaw(bodyRaw);
                request.downloadHandler = new DownloadHandlerBuffer();
                // The header marks the raw body as JSON for the server.
                request.SetRequestHeader("Content-Type", "application/json");
                if (timeoutSeconds > 0) request.timeout = timeoutSeconds;

                yield return request.SendWebRequest();
                if (request.result == UnityWebRequest.Result.Success)
                {
                    onSuccess?.Invoke(request.downloadHandler.text);
                }
                else
                {
                    Debug.LogError("[SingleDLC POST失败] URL: " + url + ", 错误: " + request.error + ", 结果: " + request.result);
                    onError?.Invoke(request.error);
                }
            }
        }

        /// <summary>
        /// 下载完整文件（UnityWebRequest.DownloadHandlerFile 边收边写磁盘），带进度回调（0~1）。
        /// 失败时会清理已写出的不完整文件，避免残缺 zip 被下次当成有效产物。
        /// </summary>
        public void DownloadFile(string url, string savePath, Action<bool> onComplete, Action<float> onProgress = null)
        {
            StartCoroutine(DownloadFileCoroutine(url, savePath, onComplete, onProgress));
        }

        private IEnumerator DownloadFileCoroutine(string url, string savePath, Action<bool> onComplete, Action<float> onProgress)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                DownloadHandlerFile handler = new DownloadHandlerFile(savePath);
                // removeFileOnAbort deletes the partial file if the request is aborted. The
                // failure branch below also deletes it for the other failures.
                handler.removeFileOnAbort = true;
                request.downloadHandler = handler;
                // The send is not yielded on, so the loop can report progress each frame while the
                // request runs.
                request.SendWebRequest();
                while (!request.isDone)
                {
                    // Progress is a value from 0 to 1, reported once per frame.
                    onProgress?.Invoke(request.downloadProgress);
                    yield return null;
                }
                // The final 1 is sent even when the download failed. onComplete is what tells
                // success apart.
                onProgress?.Invoke(1f);
                if (request.result == UnityWebRequest.Result.Success)
                {
                    onComplete?.Invoke(true);
                }
                else
                {
                    Debug.LogError("[SingleDLC 下载失败] URL: " + url + ", 错误: " + request.error + ", 结果: " + request.result);
                    // Deleting the file on failure keeps an incomplete file from staying on disk
                    // as if it were a finished download.
                    if (File.Exists(savePath)) File.Delete(savePath);
                    onComplete?.Invoke(false);
                }
            }
        }
    }
}
