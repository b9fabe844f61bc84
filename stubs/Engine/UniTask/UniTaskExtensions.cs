// Stand-in for UniTask's extension methods (Cysharp.Threading.Tasks): Forget, Task <-> UniTask, awaiting
// AsyncOperation / UnityWebRequestAsyncOperation (ToUniTask, GetAwaiter; a failed web request throws
// UnityWebRequestException), and GetCancellationTokenOnDestroy (Triggers.AsyncDestroyTrigger).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks.Triggers;
using UnityEngine;
using UnityEngine.Networking;

namespace Cysharp.Threading.Tasks
{
    public static class UniTaskExtensions
    {
        public static void Forget(this UniTask task)
        {
            var t = task.Inner;
            if (t.IsCompleted) { if (t.IsFaulted) UniTaskScheduler.PublishUnobservedTaskException(t.Exception.InnerException); return; }
            t.ContinueWith(x => { if (x.IsFaulted) UniTaskScheduler.PublishUnobservedTaskException(x.Exception.InnerException); },
                CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }
        public static void Forget<T>(this UniTask<T> task) => task.AsUniTask().Forget();

        public static UniTask AsUniTask(this Task task, bool useCurrentSynchronizationContext = true) => new UniTask(task);
        public static UniTask<T> AsUniTask<T>(this Task<T> task, bool useCurrentSynchronizationContext = true) => new UniTask<T>(task);
        public static Task AsTask(this UniTask task) => task.Inner;
        public static Task<T> AsTask<T>(this UniTask<T> task) => task.Inner;
        public static async UniTask<bool> SuppressCancellationThrow(this UniTask task)
        {
            try { await task; return false; } catch (OperationCanceledException) { return true; }
        }
    }

    public static class UnityAsyncExtensions
    {
        public static UniTask ToUniTask(this AsyncOperation asyncOperation, IProgress<float> progress = null, PlayerLoopTiming timing = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            if (asyncOperation == null) throw new ArgumentNullException(nameof(asyncOperation));
            if (asyncOperation.isDone) return cancellationToken.IsCancellationRequested ? UniTask.FromCanceled(cancellationToken) : UniTask.CompletedTask;
            return UniTask.Until(() => asyncOperation.isDone, cancellationToken, progress == null ? null : () => progress.Report(asyncOperation.progress));
        }
        public static UniTask WithCancellation(this AsyncOperation asyncOperation, CancellationToken cancellationToken) => asyncOperation.ToUniTask(cancellationToken: cancellationToken);
        public static UniTask.Awaiter GetAwaiter(this AsyncOperation asyncOperation) => asyncOperation.ToUniTask().GetAwaiter();

        public static UniTask<UnityWebRequest> ToUniTask(this UnityWebRequestAsyncOperation asyncOperation, IProgress<float> progress = null,
            PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            if (asyncOperation == null) throw new ArgumentNullException(nameof(asyncOperation));
            return Finish(asyncOperation, ((AsyncOperation)asyncOperation).ToUniTask(progress, timing, cancellationToken));
        }
        static async UniTask<UnityWebRequest> Finish(UnityWebRequestAsyncOperation op, UniTask wait)
        {
            try { await wait; }
            catch (OperationCanceledException) { op.webRequest.Abort(); throw; }
            var r = op.webRequest;
            if (r.result == UnityWebRequest.Result.ConnectionError || r.result == UnityWebRequest.Result.ProtocolError || r.result == UnityWebRequest.Result.DataProcessingError)
                throw new UnityWebRequestException(r);
            return r;
        }
        public static UniTask<UnityWebRequest> WithCancellation(this UnityWebRequestAsyncOperation asyncOperation, CancellationToken cancellationToken) =>
            asyncOperation.ToUniTask(cancellationToken: cancellationToken);
        public static UniTask<UnityWebRequest>.Awaiter GetAwaiter(this UnityWebRequestAsyncOperation asyncOperation) => asyncOperation.ToUniTask().GetAwaiter();

        public static CancellationToken GetCancellationTokenOnDestroy(this GameObject gameObject)
        {
            if (gameObject == null) return new CancellationToken(true);
            var trigger = gameObject.GetComponent<AsyncDestroyTrigger>() ?? gameObject.AddComponent<AsyncDestroyTrigger>();
            return trigger.CancellationToken;
        }
        public static CancellationToken GetCancellationTokenOnDestroy(this Component component) =>
            component == null ? new CancellationToken(true) : component.gameObject.GetCancellationTokenOnDestroy();
        public static CancellationToken GetCancellationTokenOnDestroy(this MonoBehaviour monoBehaviour) => GetCancellationTokenOnDestroy((Component)monoBehaviour);
    }

    public class UnityWebRequestException : Exception
    {
        public UnityWebRequest UnityWebRequest { get; }
        public UnityWebRequest.Result Result { get; }
        public string Error { get; }
        public string Text { get; }
        public long ResponseCode { get; }
        public Dictionary<string, string> ResponseHeaders { get; }
        public UnityWebRequestException(UnityWebRequest unityWebRequest)
        {
            UnityWebRequest = unityWebRequest;
            Result = unityWebRequest.result;
            Error = unityWebRequest.error;
            ResponseCode = unityWebRequest.responseCode;
            ResponseHeaders = unityWebRequest.GetResponseHeaders();
            if (unityWebRequest.downloadHandler is DownloadHandlerBuffer dh) Text = dh.text;
        }
        public override string Message => string.IsNullOrEmpty(Text) ? Error : Error + Environment.NewLine + Text;
    }
}

namespace Cysharp.Threading.Tasks.Triggers
{
    /// Added to a GameObject by GetCancellationTokenOnDestroy: cancels the token when the object is destroyed.
    [DisallowMultipleComponent]
    public sealed class AsyncDestroyTrigger : MonoBehaviour
    {
        readonly CancellationTokenSource source = new CancellationTokenSource();
        bool called;
        public CancellationToken CancellationToken => called ? new CancellationToken(true) : source.Token;
        void OnDestroy()
        {
            if (called) return;
            called = true;
            source.Cancel();
        }
    }
}
