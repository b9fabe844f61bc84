// Stand-in for UniTask's static factory (Cysharp.Threading.Tasks.UniTask): delays in GAME time (EngineLoop.At,
// so time moves only with frames), frame waits and predicates checked each frame (EngineLoop.WhenDone),
// WhenAll/WhenAny, Run, main-thread switching and Post.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public readonly partial struct UniTask
    {
        public static readonly UniTask CompletedTask = new UniTask();

        public static UniTask<T> FromResult<T>(T value) => new UniTask<T>(value);
        public static UniTask FromException(Exception ex) => new UniTask(Task.FromException(ex));
        public static UniTask<T> FromException<T>(Exception ex) => new UniTask<T>(Task.FromException<T>(ex));
        public static UniTask FromCanceled(CancellationToken cancellationToken = default) => new UniTask(Task.FromCanceled(Canceled(cancellationToken)));
        public static UniTask<T> FromCanceled<T>(CancellationToken cancellationToken = default) => new UniTask<T>(Task.FromCanceled<T>(Canceled(cancellationToken)));
        static CancellationToken Canceled(CancellationToken t) => t.IsCancellationRequested ? t : new CancellationToken(true);

        // ---------------------------------------------------------------- time
        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
            => After(millisecondsDelay / 1000f, cancellationToken);
        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
            => After((float)delayTimeSpan.TotalSeconds, cancellationToken);
        public static UniTask Delay(int millisecondsDelay, DelayType delayType, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
            => After(millisecondsDelay / 1000f, cancellationToken);
        public static UniTask Delay(TimeSpan delayTimeSpan, DelayType delayType, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
            => After((float)delayTimeSpan.TotalSeconds, cancellationToken);

        static UniTask After(float seconds, CancellationToken ct)
        {
            if (ct.IsCancellationRequested) return FromCanceled(ct);
            if (seconds < 0) throw new ArgumentOutOfRangeException("Delay does not allow minus delayTimeSpan. delayTimeSpan:" + seconds);
            var tcs = new TaskCompletionSource<bool>();
            var reg = ct.CanBeCanceled ? ct.Register(() => tcs.TrySetCanceled(ct)) : default;
            float at = Time.time + seconds;
            MainThread.Run(() => EngineLoop.At(at, () => { reg.Dispose(); tcs.TrySetResult(true); }));
            return new UniTask(tcs.Task);
        }

        // ---------------------------------------------------------------- frames
        public static UniTask DelayFrame(int delayFrameCount, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            if (delayFrameCount < 0) throw new ArgumentOutOfRangeException("Delay does not allow minus delayFrameCount. delayFrameCount:" + delayFrameCount);
            int target = EngineLoop.FrameCount + delayFrameCount;
            return Until(() => EngineLoop.FrameCount >= target, cancellationToken);
        }
        public static UniTask NextFrame(PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
            => DelayFrame(1, timing, cancellationToken);
        public static UniTask NextFrame(CancellationToken cancellationToken, bool cancelImmediately = false) => DelayFrame(1, PlayerLoopTiming.Update, cancellationToken);
        public static YieldAwaitable Yield() => default;
        public static YieldAwaitable Yield(PlayerLoopTiming timing) => default;
        public static UniTask Yield(CancellationToken cancellationToken, bool cancelImmediately = false) => Yield(PlayerLoopTiming.Update, cancellationToken);
        public static UniTask Yield(PlayerLoopTiming timing, CancellationToken cancellationToken, bool cancelImmediately = false)
        {
            if (cancellationToken.IsCancellationRequested) return FromCanceled(cancellationToken);
            var tcs = new TaskCompletionSource<bool>();
            MainThread.Post(() => { if (cancellationToken.IsCancellationRequested) tcs.TrySetCanceled(cancellationToken); else tcs.TrySetResult(true); });
            return new UniTask(tcs.Task);
        }

        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false) => Until(predicate, cancellationToken);
        public static UniTask WaitWhile(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false) => Until(() => !predicate(), cancellationToken);

        /// Checked once a frame on the main thread; an exception in the predicate faults the task.
        internal static UniTask Until(Func<bool> done, CancellationToken ct, Action eachFrame = null)
        {
            if (ct.IsCancellationRequested) return FromCanceled(ct);
            var tcs = new TaskCompletionSource<bool>();
            Exception error = null;
            MainThread.Run(() => EngineLoop.WhenDone(() =>
            {
                if (ct.IsCancellationRequested) return true;
                try { eachFrame?.Invoke(); return done(); }
                catch (Exception e) { error = e; return true; }
            }, () =>
            {
                if (error != null) tcs.TrySetException(error);
                else if (ct.IsCancellationRequested) tcs.TrySetCanceled(ct);
                else tcs.TrySetResult(true);
            }));
            return new UniTask(tcs.Task);
        }

        // ---------------------------------------------------------------- combinators
        public static UniTask WhenAll(params UniTask[] tasks) => new UniTask(Task.WhenAll(tasks.Select(t => t.Inner)));
        public static UniTask WhenAll(IEnumerable<UniTask> tasks) => new UniTask(Task.WhenAll(tasks.Select(t => t.Inner)));
        public static UniTask<T[]> WhenAll<T>(params UniTask<T>[] tasks) => new UniTask<T[]>(Task.WhenAll(tasks.Select(t => t.Inner)));
        public static UniTask<T[]> WhenAll<T>(IEnumerable<UniTask<T>> tasks) => new UniTask<T[]>(Task.WhenAll(tasks.Select(t => t.Inner)));
        public static UniTask<int> WhenAny(params UniTask[] tasks)
        {
            var inner = tasks.Select(t => t.Inner).ToArray();
            return new UniTask<int>(Task.WhenAny(inner).ContinueWith(w => { w.Result.GetAwaiter().GetResult(); return Array.IndexOf(inner, w.Result); },
                CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default));
        }
        public static UniTask<(int winArgumentIndex, T result)> WhenAny<T>(params UniTask<T>[] tasks)
        {
            var inner = tasks.Select(t => t.Inner).ToArray();
            return new UniTask<(int, T)>(Task.WhenAny(inner).ContinueWith(w => (Array.IndexOf(inner, w.Result), w.Result.GetAwaiter().GetResult()),
                CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default));
        }

        // ---------------------------------------------------------------- threads
        public static UniTask Run(Action action, bool configureAwait = true, CancellationToken cancellationToken = default)
            => new UniTask(Task.Run(action, cancellationToken));
        public static UniTask Run(Func<UniTask> action, bool configureAwait = true, CancellationToken cancellationToken = default)
            => new UniTask(Task.Run(() => action().Inner, cancellationToken));
        public static UniTask<T> Run<T>(Func<T> func, bool configureAwait = true, CancellationToken cancellationToken = default)
            => new UniTask<T>(Task.Run(func, cancellationToken));
        public static UniTask<T> Run<T>(Func<UniTask<T>> func, bool configureAwait = true, CancellationToken cancellationToken = default)
            => new UniTask<T>(Task.Run(() => func().Inner, cancellationToken));

        public static SwitchToMainThreadAwaitable SwitchToMainThread(CancellationToken cancellationToken = default) => new SwitchToMainThreadAwaitable(cancellationToken);
        public static SwitchToThreadPoolAwaitable SwitchToThreadPool() => default;

        /// Runs the action on the main thread between frames.
        public static void Post(Action action, PlayerLoopTiming timing = PlayerLoopTiming.Update) => MainThread.Post(action);
    }

    public readonly struct YieldAwaitable
    {
        public Awaiter GetAwaiter() => default;
        public UniTask ToUniTask() => UniTask.Yield(PlayerLoopTiming.Update, CancellationToken.None);
        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            public bool IsCompleted => false;
            public void GetResult() { }
            public void OnCompleted(Action continuation) => MainThread.Post(continuation);
            public void UnsafeOnCompleted(Action continuation) => MainThread.Post(continuation);
        }
    }

    public readonly struct SwitchToMainThreadAwaitable
    {
        readonly CancellationToken token;
        public SwitchToMainThreadAwaitable(CancellationToken token) { this.token = token; }
        public Awaiter GetAwaiter() => new Awaiter(token);
        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly CancellationToken token;
            public Awaiter(CancellationToken token) { this.token = token; }
            public bool IsCompleted => MainThread.IsCurrent;
            public void GetResult() => token.ThrowIfCancellationRequested();
            public void OnCompleted(Action continuation) => MainThread.Post(continuation);
            public void UnsafeOnCompleted(Action continuation) => MainThread.Post(continuation);
        }
    }

    public readonly struct SwitchToThreadPoolAwaitable
    {
        public Awaiter GetAwaiter() => default;
        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            public bool IsCompleted => false;
            public void GetResult() { }
            public void OnCompleted(Action continuation) => ThreadPool.QueueUserWorkItem(_ => continuation());
            public void UnsafeOnCompleted(Action continuation) => ThreadPool.UnsafeQueueUserWorkItem(_ => continuation(), null);
        }
    }
}
