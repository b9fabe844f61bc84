/*
 * Queues published values in an unbounded single-reader channel and delivers them to subscribers
 * from one read loop started in the constructor, so Publish returns before any observer runs.
 * Subscribe adds to a shared list and returns a token whose disposal removes that observer.
 * Dispose closes the channel, completes every current subscriber and empties the list.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Diagnostics;

public class AsyncMessageBroker<T> : IDisposable
{
    private readonly Channel<T> _channel;
    private readonly List<IObserver<T>> _subscribers = new List<IObserver<T>>();

    public AsyncMessageBroker()
    {
        // A single-consumer channel fits because the read loop started on the next line is the
        // only reader; Forget runs it without awaiting, so the constructor returns at once.
        _channel = Channel.CreateSingleConsumerUnbounded<T>();
        StartPublishing().Forget(); // 启动异步处理循环
    }

    // 异步消息处理循环
    private async UniTaskVoid StartPublishing()
    {
        var reader =  _channel.Reader.ReadAllAsync();
        // The loop ends only when the writer is completed by Dispose; until then it waits for each
        // new message.
        await foreach (var message in reader)
        {
            // 主动推送到所有观察者（在监听的线程上下文中执行）
            for (int i = _subscribers.Count - 1; i >= 0; i--)
            {
                try
                {
                    _subscribers[i].OnNext(message);
                }
                catch(Exception e)
                {
                    // A throwing observer is logged and skipped, so the rest still receive the
                    // message.
                    UnityEngine.Debug.LogError($"Error notifying subscriber for {typeof(T).Name}: {e}");
                }
            }
        }
    }

    #region 核心订阅逻辑（复用原有Rx风格）

    public IDisposable Subscribe(IObserver<T> observer)
    {
        if (observer == null) throw new ArgumentNullException(nameof(observer));
        _subscribers.Add(observer);
        return new SubscriptionToken(this, observer);
    }

    // 简化版回调订阅
    public IDisposable Subscribe(Action<T> onNext)
    {
        var observer = new AnonymousObserver<T>(onNext);
        return Subscribe(observer);
    }

    #endregion

    // 发布异步消息
    public void Publish(T value)
    {
        // The channel is unbounded, so the write never waits; once Dispose has completed the
        // writer, the write is refused and the message is dropped without error.
        _channel.Writer.TryWrite(value); // 写入无锁通道
    }

    // 释放资源
    public void Dispose()
    {
        _channel.Writer.TryComplete(); // 关闭通道
        foreach (var sub in _subscribers)
        {
            sub.OnCompleted();
        }

        _subscribers.Clear();
    }

    private class SubscriptionToken : IDisposable
    {
        private readonly AsyncMessageBroker<T> _broker;
        private readonly IObserver<T> _observer;
        private bool _disposed;

        public SubscriptionToken(AsyncMessageBroker<T> broker, IObserver<T> observer)
        {
            _broker = broker;
            _observer = observer;
        }

        public void Dispose()
        {
            // The flag makes repeated Dispose calls no-ops, so the observer is removed and
            // completed once.
            if (!_disposed)
            {
                _broker._subscribers.Remove(_observer);
                _observer.OnCompleted();
                _disposed = true;
            }
        }
    }

    /// <summary>
    /// Adapts a plain callback to IObserver; completion and error notifications are ignored.
    /// </summary>
    private class AnonymousObserver<T1> : IObserver<T1>
    {
        private readonly Action<T1> _onNext;

        public AnonymousObserver(Action<T1> onNext) => _onNext = onNext;

        public void OnNext(T1 value) => _onNext(value);
        public void OnCompleted() { }
        public void OnError(Exception error) { }
    }
}
