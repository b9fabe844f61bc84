/*
 * Keeps one globally reachable component per subclass T. Awake registers the first instance, may
 * mark it to survive scene loads, and destroys the GameObject of any later duplicate, so
 * OnInitialized runs only for the kept one. Instance returns the cached reference or searches
 * loaded scenes for one, and returns null once the application is quitting. OnDestroy clears the
 * cache so the next lookup searches again.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Unity 单例基类（兼容 DontDestroyOnLoad）
/// 特性：
/// 1. 销毁重复实例
/// 2. 兼容场景重载
/// </summary>
/// <typeparam name="T">必须继承自 MonoBehaviour</typeparam>
public class PersistentSingleton<T> : MonoBehaviour where T : PersistentSingleton<T>
{
    [Header("单例设置")]
    [SerializeField] private bool autoCreate = true;        // 自动创建实例
    [SerializeField] private bool persistBetweenScenes = true; // 跨场景保持
    [SerializeField] private bool logEvents = false;         // 调试日志开关

    /// <summary>
    /// Static fields exist once per closed generic type, so each subclass T has its own cached
    /// instance and its own quitting flag.
    /// </summary>
    private static T _instance;             // 静态实例缓存
    private static bool _isQuitting;        // 应用退出标记

    /// <summary>
    /// 全局访问点：自动查找实例
    /// </summary>
    public static T Instance
    {
        get
        {
            // 退出时直接返回null（防止重建实例）
            if(_isQuitting)
            {
                if(_instance != null && _instance.logEvents)
                {
                    Debug.LogWarning($"[{typeof(T).Name}] 应用退出中，返回 null");
                }
                return null;
            }

            // 缓存失效时重新查找
            if(_instance == null)
            {
                // FindObjectOfType sees only active objects. The fallback below also finds
                // inactive ones, but keeps only those whose scene has a name, so assets outside
                // any loaded scene are skipped.
                _instance = FindObjectOfType<T>();
                if(_instance == null)
                {
                    var loadedInstance = Resources.FindObjectsOfTypeAll<T>().FirstOrDefault(x => x.gameObject.scene.name != null);

                    if(loadedInstance != null)
                    {
                        _instance = loadedInstance;
                    }
                    else
                    {
                        Debug.LogError($"[{typeof(T).Name}] 未找到实例且不允许自动创建！");
                        return null;
                    }
                }
            }
            return _instance;
        }
    }
    /// <summary>
    /// 判断实例是否存在（安全检查）
    /// </summary>
    public static bool HasInstance => _instance != null && !_isQuitting;

    #region 核心生命周期
    /// <summary>
    /// Unity Awake：初始化单例
    /// </summary>
    protected virtual void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// 初始化逻辑
    /// </summary>
    private void Initialize()
    {
        // 情况1：场景中第一个实例
        if(_instance == null || _instance == this)
        {
            _instance = this as T;

            // 跨场景保持
            if(persistBetweenScenes && transform.parent == null)
            {
                // DontDestroyOnLoad works only on root GameObjects, hence the parent check. An
                // instance placed under a parent stays tied to its scene.
                DontDestroyOnLoad(gameObject);
            }

            if(logEvents)
                Debug.Log($"[{typeof(T).Name}] 单例初始化完成");
        }
        // 情况2：已存在其他实例 → 销毁自己
        else if(_instance != this)
        {
            if(logEvents)
                Debug.Log($"[{typeof(T).Name}] 销毁重复实例");

    
                // Destroy takes effect at the end of the frame. Returning here stops the duplicate
                // from running OnInitialized, and its OnDestroy leaves the cached instance
                // untouched.
                Destroy(gameObject); // 强制销毁重复对象（而非仅销毁组件）
                return; // 直接返回，跳过后续逻辑

        }

        // 调用自定义初始化
        OnInitialized();
    }

    /// <summary>
    /// 子类重写此方法实现自定义初始化
    /// 示例：加载配置/初始化服务
    /// </summary>
    protected virtual void OnInitialized()
    {
        // 默认为空，子类按需实现
    }

    /// <summary>
    /// 应用退出时标记
    /// </summary>
    protected virtual void OnApplicationQuit()
    {
        // Once set, Instance returns null and HasInstance returns false, so code running during
        // shutdown does not start a new search.
        _isQuitting = true;
    }

    /// <summary>
    /// 销毁时解除静态引用
    /// </summary>
    protected virtual void OnDestroy()
    {
        if(_instance == this)
        {
            _instance = null; // 解除静态引用
        }
    }
    #endregion

    #region 安全调用
    public static bool TryCall(System.Action<T> action)
    {
        // HasInstance checks only the cache, so this returns false without searching when no
        // instance has registered yet.
        if(HasInstance && action != null)
        {
            action(Instance);
            return true;
        }
        return false;
    }
    #endregion
}
