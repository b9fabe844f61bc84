// Stand-in for UniTask's UniTaskCompletionSource and UniTaskCompletionSource<T> (Cysharp.Threading.Tasks).
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    public class UniTaskCompletionSource
    {
        readonly TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
        public UniTask Task => new UniTask(tcs.Task);
        public UniTaskStatus UnsafeGetStatus() => UniTask.ToStatus(tcs.Task);
        public bool TrySetResult() => tcs.TrySetResult(true);
        public bool TrySetException(Exception exception) => tcs.TrySetException(exception);
        public bool TrySetCanceled(CancellationToken cancellationToken = default) => tcs.TrySetCanceled(cancellationToken);
    }

    public class UniTaskCompletionSource<T>
    {
        readonly TaskCompletionSource<T> tcs = new TaskCompletionSource<T>();
        public UniTask<T> Task => new UniTask<T>(tcs.Task);
        public UniTaskStatus UnsafeGetStatus() => UniTask.ToStatus(tcs.Task);
        public bool TrySetResult(T result) => tcs.TrySetResult(result);
        public bool TrySetException(Exception exception) => tcs.TrySetException(exception);
        public bool TrySetCanceled(CancellationToken cancellationToken = default) => tcs.TrySetCanceled(cancellationToken);
    }
}
