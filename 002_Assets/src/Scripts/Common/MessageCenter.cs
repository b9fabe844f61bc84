/*
 * Keeps one AsyncMessageBroker per event type on a scene object, creating each lazily on first
 * request and disposing them all when the object is destroyed. Instance stays null until Awake
 * runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventManager : MonoBehaviour
{
    // 单例实例
    private static EventManager _instance;
    public static EventManager Instance => _instance;

    // 存储各事件类型的广播（键: 事件类型 → 值: 对应的广播实例）
    private Dictionary<Type, object> _brokers = new Dictionary<Type, object>();

    private void Awake()
    {
        // A later copy destroys its own GameObject, so the first instance keeps serving.
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;
    }

    /// <summary>
    /// 获取指定类型的异步广播实例（我们只用它发送，不直接订阅）
    /// </summary>
    public AsyncMessageBroker<T> GetBroker<T>()  
    {
        var type = typeof(T);
        // 若不存在则创建（用类型本身作为键）
        if (!_brokers.TryGetValue(type, out var broker))
        {
            // 传入事件类型 T，实例化异步广播
            broker = new AsyncMessageBroker<T>();
            _brokers[type] = broker;
        }

        // The cast cannot fail because the key is typeof(T) and only AsyncMessageBroker<T> is
        // stored under it.
        return (AsyncMessageBroker<T> )broker;
    }
    private void OnDestroy()
    {
        // 清理所有广播资源
        foreach (var broker in _brokers.Values)
        {
            (broker as IDisposable)?.Dispose(); // 调用异步广播的释放方法
        }

        _brokers.Clear();
    }
}
