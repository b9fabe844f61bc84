/*
 * Switches the XR Management system between its current loader and OpenVR at runtime. Disabling
 * stops and deinitializes an active OpenVR loader and asks the manager to remove it. Enabling and
 * forced restart run as coroutines: they tear down the current loader, add a freshly created
 * OpenVRLoader, initialize it and start its subsystems. The isInitializing flag is shared by these
 * paths, so no enable, disable or restart begins while a coroutine is mid-way. The query and
 * logging methods only read XRGeneralSettings.Instance.Manager.
 */
using UnityEngine;
using Unity.XR.OpenVR;
using UnityEngine.XR.Management;
using System.Collections;

/// <summary>
/// OpenVR加载器控制工具
/// 用于在运行时动态启用/禁用OpenVR 2.5.2.2版本的XR Plugin加载器
/// 添加了初始化状态检查和等待机制以防止加载器被意外禁用
/// </summary>
public class OpenVRController : MonoBehaviour
{
    /// <summary>
    /// True for the whole run of either coroutine. Entry points return silently while it is set, so
    /// calls made during that time are dropped, not queued.
    /// </summary>
    private bool isInitializing;

    /// <summary>
    /// 禁用OpenVR加载器 (用于内置设备输入渲染)
    /// </summary>
    public void DisableOpenVRLoader()
    {
        if (isInitializing)
        {
            return;
        }

        var xrGeneralSettings = XRGeneralSettings.Instance;
        if (xrGeneralSettings != null && xrGeneralSettings.Manager != null)
        {
            var managerSettings = xrGeneralSettings.Manager;

            // Only an active OpenVR loader is torn down; any other active loader is left running.
            if (managerSettings.activeLoader is OpenVRLoader)
            {
                Debug.Log("正在禁用 OpenVR 加载器...");

                // 先停止所有子系统
                if (managerSettings.activeLoader != null)
                {
                    // Subsystems are stopped before the loader is deinitialized, the same order
                    // the enable path uses for the old loader.
                    managerSettings.StopSubsystems();
                    managerSettings.DeinitializeLoader();
                }

                // 尝试移除活跃的OpenVR加载器
                bool removeResult = managerSettings.TryRemoveLoader(managerSettings.activeLoader);
                Debug.Log($"OpenVR 加载器移除结果: {removeResult}");

                if (removeResult)
                {
                    Debug.Log("OpenVR 加载器已成功禁用");
                }
                else
                {
                    Debug.LogWarning("OpenVR 加载器移除失败");
                }
            }
            else
            {
                Debug.Log("OpenVR 加载器当前未激活");
            }
        }
        else
        {
            Debug.LogWarning("XR 管理器未初始化");
        }
    }

    /// <summary>
    /// 启用OpenVR加载器
    /// </summary>
    public void EnableOpenVRLoader()
    {
        if (isInitializing)
        {
            return;
        }

        // The coroutine sets the flag in its first step, which runs inside StartCoroutine, so a
        // second call in the same frame is already refused.
        StartCoroutine(EnableOpenVRLoaderCoroutine());
    }

    /// <summary>
    /// 启用OpenVR加载器的协程方法
    /// </summary>
    private IEnumerator EnableOpenVRLoaderCoroutine()
    {
        isInitializing = true;
        var xrGeneralSettings = XRGeneralSettings.Instance;
        if (xrGeneralSettings != null && xrGeneralSettings.Manager != null)
        {
            var managerSettings = xrGeneralSettings.Manager;

            Debug.Log("正在启用 OpenVR 加载器...");

            // 先停止当前活跃的加载器
            if (managerSettings.activeLoader != null)
            {
                Debug.Log("停止当前 XR 系统...");
                managerSettings.StopSubsystems();
                managerSettings.DeinitializeLoader();

                // 等待一帧确保系统完全停止
                yield return null;
            }

            // 创建OpenVR加载器（在2.5.2.2版本中，OpenVRLoader继承自XRLoader）
            var openvrLoader = ScriptableObject.CreateInstance<OpenVRLoader>();
            Debug.Log($"OpenVR 加载器创建成功: {openvrLoader != null}");

            // 添加OpenVR加载器到管理器
            bool addResult = managerSettings.TryAddLoader(openvrLoader, -1); // 使用-1让系统决定位置
            Debug.Log($"OpenVR 加载器添加结果: {addResult}");

            if (addResult)
            {
                // 初始化加载器
                Debug.Log("正在初始化 OpenVR 加载器...");
                // Yielding this enumerator runs initialization as a nested coroutine. Afterwards,
                // a null activeLoader is the only sign that it failed.
                yield return managerSettings.InitializeLoader();

                // 检查初始化是否成功
                if (managerSettings.activeLoader != null)
                {
                    // 启动子系统
                    managerSettings.StartSubsystems();
                    Debug.Log("OpenVR 加载器已成功启用并启动");
                }
                else
                {
                    Debug.LogError("OpenVR 加载器初始化失败");
                }
            }
            else
            {
                Debug.LogError("无法添加 OpenVR 加载器");
                // 清理创建的实例
                if (openvrLoader != null)
                {
                    // The refused instance is referenced only by this local, so it is destroyed at
                    // once.
                    DestroyImmediate(openvrLoader);
                }
            }
        }
        else
        {
            Debug.LogError("XR 管理器未初始化");
        }
        // Reached on every path through the coroutine, including when the XR manager is missing.
        isInitializing = false;
    }

    /// <summary>
    /// 检查OpenVR是否已启用
    /// </summary>
    public bool IsOpenVREnabled()
    {
        var xrGeneralSettings = XRGeneralSettings.Instance;
        return xrGeneralSettings != null &&
               xrGeneralSettings.Manager != null &&
               xrGeneralSettings.Manager.activeLoader is OpenVRLoader;
    }

    /// <summary>
    /// 检查XR系统是否已初始化并活跃
    /// </summary>
    public bool IsXRSystemActive()
    {
        var xrGeneralSettings = XRGeneralSettings.Instance;
        return xrGeneralSettings != null &&
               xrGeneralSettings.Manager != null &&
               xrGeneralSettings.Manager.activeLoader != null;
    }

    /// <summary>
    /// 切换OpenVR加载器状态
    /// </summary>
    public void ToggleOpenVR()
    {
        // When OpenVR is not the active loader, the enable path replaces whatever loader is
        // active.
        if (IsOpenVREnabled())
        {
            DisableOpenVRLoader();
        }
        else
        {
            EnableOpenVRLoader();
        }
    }

    /// <summary>
    /// 强制重启XR系统（高级用法）
    /// </summary>
    public void ForceRestartXR()
    {
        if (isInitializing)
        {
            return;
        }

        StartCoroutine(ForceRestartXRCoroutine());
    }

    /// <summary>
    /// 强制重启XR系统的协程方法
    /// </summary>
    private IEnumerator ForceRestartXRCoroutine()
    {
        isInitializing = true;
        var xrGeneralSettings = XRGeneralSettings.Instance;
        if (xrGeneralSettings != null && xrGeneralSettings.Manager != null)
        {
            var managerSettings = xrGeneralSettings.Manager;

            Debug.Log("强制重启 XR 系统...");

            // 停止并移除所有加载器
            if (managerSettings.activeLoader != null)
            {
                managerSettings.StopSubsystems();
                managerSettings.DeinitializeLoader();

                // 移除所有加载器
                while (managerSettings.activeLoader != null)
                {
                    // One loader is removed per frame until the manager reports no active loader.
                    managerSettings.TryRemoveLoader(managerSettings.activeLoader);
                    yield return null; // 等待一帧
                }
            }

            // 等待一段时间确保系统完全清理
            yield return new WaitForSeconds(0.1f);

            // 重新启用OpenVR
            yield return EnableOpenVRLoaderCoroutine();
        }
        // The nested enable coroutine has already cleared the flag by this point. When the manager
        // is missing, this line alone resets it.
        isInitializing = false;
    }

    /// <summary>
    /// 获取当前XR系统状态信息（用于调试）
    /// </summary>
    public void LogXRStatus()
    {
        var xrGeneralSettings = XRGeneralSettings.Instance;
        if (xrGeneralSettings != null && xrGeneralSettings.Manager != null)
        {
            var managerSettings = xrGeneralSettings.Manager;
            Debug.Log($"XR 系统状态:");
            Debug.Log($"- 活跃加载器: {managerSettings.activeLoader?.GetType().Name ?? "无"}");
            // This line reflects only whether a loader is active; it does not query the
            // subsystems.
            Debug.Log($"- 子系统运行: {managerSettings.activeLoader != null}");

            if (managerSettings.activeLoader is OpenVRLoader)
            {
                Debug.Log($"- OpenVR 加载器状态: 活跃");
            }
            else
            {
                Debug.Log($"- OpenVR 加载器状态: 非活跃");
            }
        }
        else
        {
            Debug.Log("XR 管理器未初始化");
        }
    }
}
