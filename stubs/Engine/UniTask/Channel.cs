// Stand-in for UniTask's Channel (Cysharp.Threading.Tasks): CreateSingleConsumerUnbounded<T>(), a queue whose
// reader awaits items (WaitToReadAsync, ReadAsync, ReadAllAsync as an IUniTaskAsyncEnumerable<T> for
// `await foreach`). As in UniTask, a write wakes a waiting reader at once, on the writer's thread.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    public interface IUniTaskAsyncDisposable { UniTask DisposeAsync(); }
    public interface IUniTaskAsyncEnumerator<out T> : IUniTaskAsyncDisposable
    {
        T Current { get; }
        UniTask<bool> MoveNextAsync();
    }
    public interface IUniTaskAsyncEnumerable<out T>
    {
        IUniTaskAsyncEnumerator<T> GetAsyncEnumerator(CancellationToken cancellationToken = default);
    }

    public class ChannelClosedException : InvalidOperationException
    {
        public ChannelClosedException() : base("Channel is already closed.") { }
        public ChannelClosedException(Exception innerException) : base("Channel is already closed", innerException) { }
    }

    public static class Channel
    {
        public static Channel<T> CreateSingleConsumerUnbounded<T>() => new SingleConsumerUnboundedChannel<T>();
    }

    public abstract class Channel<TWrite, TRead>
    {
        public ChannelReader<TRead> Reader { get; protected set; }
        public ChannelWriter<TWrite> Writer { get; protected set; }
        public static implicit operator ChannelReader<TRead>(Channel<TWrite, TRead> channel) => channel.Reader;
        public static implicit operator ChannelWriter<TWrite>(Channel<TWrite, TRead> channel) => channel.Writer;
    }

    public abstract class Channel<T> : Channel<T, T> { }

    public abstract class ChannelReader<T>
    {
        public abstract bool TryRead(out T item);
        public abstract UniTask<bool> WaitToReadAsync(CancellationToken cancellationToken = default);
        public abstract UniTask Completion { get; }
        public virtual async UniTask<T> ReadAsync(CancellationToken cancellationToken = default)
        {
            while (true)
            {
                if (TryRead(out var item)) return item;
                if (!await WaitToReadAsync(cancellationToken)) throw new ChannelClosedException();
            }
        }
        public abstract IUniTaskAsyncEnumerable<T> ReadAllAsync(CancellationToken cancellationToken = default);
    }

    public abstract class ChannelWriter<T>
    {
        public abstract bool TryWrite(T item);
        public abstract bool TryComplete(Exception error = null);
        public void Complete(Exception error = null)
        {
            if (!TryComplete(error)) throw new ChannelClosedException();
        }
    }

    internal sealed class SingleConsumerUnboundedChannel<T> : Channel<T>
    {
        readonly Queue<T> items = new Queue<T>();
        readonly object gate = new object();
        readonly TaskCompletionSource<bool> completion = new TaskCompletionSource<bool>();
        TaskCompletionSource<bool> waiting;
        bool closed;
        Exception closeError;

        public SingleConsumerUnboundedChannel()
        {
            Reader = new SingleReader(this);
            Writer = new SingleWriter(this);
        }

        void CompleteIfDrained()
        {
            if (!closed || items.Count > 0) return;
            if (closeError != null) completion.TrySetException(closeError); else completion.TrySetResult(true);
        }

        sealed class SingleWriter : ChannelWriter<T>
        {
            readonly SingleConsumerUnboundedChannel<T> ch;
            public SingleWriter(SingleConsumerUnboundedChannel<T> ch) { this.ch = ch; }
            public override bool TryWrite(T item)
            {
                TaskCompletionSource<bool> w;
                lock (ch.gate)
                {
                    if (ch.closed) return false;
                    ch.items.Enqueue(item);
                    w = ch.waiting;
                    ch.waiting = null;
                }
                w?.TrySetResult(true);
                return true;
            }
            public override bool TryComplete(Exception error = null)
            {
                TaskCompletionSource<bool> w;
                lock (ch.gate)
                {
                    if (ch.closed) return false;
                    ch.closed = true;
                    ch.closeError = error;
                    w = ch.waiting;
                    ch.waiting = null;
                    ch.CompleteIfDrained();
                }
                if (w != null) { if (error != null) w.TrySetException(new ChannelClosedException(error)); else w.TrySetResult(false); }
                return true;
            }
        }

        sealed class SingleReader : ChannelReader<T>
        {
            readonly SingleConsumerUnboundedChannel<T> ch;
            public SingleReader(SingleConsumerUnboundedChannel<T> ch) { this.ch = ch; }
            public override UniTask Completion => new UniTask(ch.completion.Task);
            public override bool TryRead(out T item)
            {
                lock (ch.gate)
                {
                    if (ch.items.Count > 0)
                    {
                        item = ch.items.Dequeue();
                        ch.CompleteIfDrained();
                        return true;
                    }
                }
                item = default;
                return false;
            }
            public override UniTask<bool> WaitToReadAsync(CancellationToken cancellationToken = default)
            {
                if (cancellationToken.IsCancellationRequested) return UniTask.FromCanceled<bool>(cancellationToken);
                TaskCompletionSource<bool> w;
                lock (ch.gate)
                {
                    if (ch.items.Count > 0) return UniTask.FromResult(true);
                    if (ch.closed) return ch.closeError == null ? UniTask.FromResult(false) : UniTask.FromException<bool>(new ChannelClosedException(ch.closeError));
                    w = ch.waiting = new TaskCompletionSource<bool>();
                }
                if (cancellationToken.CanBeCanceled) cancellationToken.Register(() => w.TrySetCanceled(cancellationToken));
                return new UniTask<bool>(w.Task);
            }
            public override IUniTaskAsyncEnumerable<T> ReadAllAsync(CancellationToken cancellationToken = default) => new ReadAll(this, cancellationToken);
        }

        sealed class ReadAll : IUniTaskAsyncEnumerable<T>, IUniTaskAsyncEnumerator<T>
        {
            readonly ChannelReader<T> reader;
            CancellationToken token1, token2;
            bool started;
            public ReadAll(ChannelReader<T> reader, CancellationToken token) { this.reader = reader; token1 = token; }
            public IUniTaskAsyncEnumerator<T> GetAsyncEnumerator(CancellationToken cancellationToken = default)
            {
                if (started) throw new InvalidOperationException("ReadAllAsync can not getEnumerator twice.");
                started = true;
                token2 = cancellationToken;
                return this;
            }
            public T Current { get; private set; }
            public async UniTask<bool> MoveNextAsync()
            {
                while (true)
                {
                    token1.ThrowIfCancellationRequested();
                    token2.ThrowIfCancellationRequested();
                    if (reader.TryRead(out var item)) { Current = item; return true; }
                    var token = token1.CanBeCanceled ? token1 : token2;
                    if (!await reader.WaitToReadAsync(token)) return false;
                }
            }
            public UniTask DisposeAsync() => UniTask.CompletedTask;
        }
    }
}
