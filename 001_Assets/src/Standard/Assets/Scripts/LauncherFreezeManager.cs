/*
 * Puts a Unity launcher into a low-power wait while a child game process runs, and restores it
 * when that process ends. FreezeAndWaitForExit checks the process and then calls FreezeLauncher,
 * which lowers the frame rate, pauses audio and can hide the window. StartWaitForGameExit then
 * starts a background thread that polls the process. That thread only sets the volatile
 * _resumeRequested flag; Update sees the flag on the main thread and calls ResumeLauncher, so all
 * Unity API calls stay on the main thread. _frozen guards both entry points, so a second freeze,
 * or a resume while not frozen, is ignored.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// 启动器冻结管理器。
///
/// 用途：启动器启动游戏后，降低帧率、暂停音频、卸载资源、可选隐藏窗口，
/// 直到游戏进程退出再恢复。
///
/// 使用流程：
///   1. 启动器拿到游戏进程的 Process 后，调用 FreezeAndWaitForExit(proc)
///   2. 后台线程轮询游戏进程是否退出
///   3. 游戏退出后，主线程在 Update 中调用 ResumeLauncher() 恢复帧率和窗口
///
/// 注意：
///   - Unity 编辑器内（Application.isEditor）不冻结
/// </summary>
public class LauncherFreezeManager : MonoBehaviour
{
    [Header("冻结行为")]
    [Tooltip("冻结时是否隐藏启动器窗口（隐藏后 GPU 停止绘制）")]
    public bool hideWindowWhileFrozen = true;

    [Tooltip("游戏退出、启动器恢复后的目标帧率")]
    public int resumeFrameRate = 60;

    // ========== 运行时状态 ==========

    /// <summary>当前正在冻结、等待退出的游戏进程</summary>
    private Process _gameProcess;

    /// <summary>当前正在等待的游戏进程名，用于给上层提供可读反馈</summary>
    private string _currentGameName = "";

    /// <summary>监控线程：轮询游戏进程是否退出</summary>
    private Thread _waitThread;

    /// <summary>监控线程 → 主线程的恢复请求，只能在 Update 里执行 Unity API</summary>
    private volatile bool _resumeRequested;

    /// <summary>是否处于冻结状态</summary>
    private bool _frozen;

    /// <summary>冻结前的 Application.runInBackground，恢复时还原</summary>
    private bool _prevRunInBackground;

    /// <summary>是否处于冻结状态（低功耗待机中）</summary>
    public bool IsFrozen => _frozen;

    /// <summary>当前是否真正在等待游戏进程退出</summary>
    public bool IsWaitingForGameExit => _frozen && _gameProcess != null;

    /// <summary>当前正在挂起等待的目标进程名；未冻结时为空字符串</summary>
    public string CurrentGameName => _currentGameName;

    // ========== 生命周期 ==========

    void Update()
    {
        // 监控线程检测到游戏退出后置位，这里切回主线程安全地执行 Unity API
        if (_resumeRequested)
        {
            // Cleared before resuming so each request from the thread triggers ResumeLauncher
            // once.
            _resumeRequested = false;
            ResumeLauncher();
        }
    }

    void OnDestroy()
    {
        // 释放并置空，让监控线程的轮询循环能退出
        if (_gameProcess != null)
        {
            // With _gameProcess null, the polling loop's while condition fails on its next pass
            // and the thread ends.
            _gameProcess.Dispose();
            _gameProcess = null;
        }
    }

    // ========== 对外操作 ==========

    /// <summary>
    /// 冻结启动器，转入等待模式。
    /// 启动器把拿到的游戏进程交给管理器。
    /// 当进程退出时自动恢复。
    /// </summary>
    public void FreezeAndWaitForExit(Process gameProcess)
    {
        if (_frozen)
        {
            Debug.LogWarning("[启动器] 已在冻结待机中，忽略本次调用");
            return;
        }

        // ---- 编辑器内跳过冻结 ----
        if (Application.isEditor)
        {
            Debug.LogWarning("[启动器] 当前在 Unity 编辑器内运行，跳过冻结（请打包后测试）。编辑器不会挂起，子程序照常启动。");
            return;
        }
        // EXE 里可以进入冻结；编辑器内保留原行为，避免切前台/隐藏窗口影响开发调试。

        // ---- 检查游戏进程 ----
        if (gameProcess == null)
        {
            Debug.LogError("[启动器] FreezeAndWaitForExit 收到空进程");
            return;
        }

        // Stored before the exit check so the polling thread can read it; it is cleared again if
        // the process has already exited.
        _gameProcess = gameProcess;

        bool exited = false;
        try
        {
            // If HasExited throws, exited stays false and the launcher freezes anyway, leaving the
            // polling thread to work out the process state.
            exited = gameProcess.HasExited;
        }
        catch (Exception e)
        {
            // 读取进程状态失败时仍继续挂起等待
            Debug.LogWarning($"[启动器] 读取进程状态异常，仍继续挂起等待：{e.Message}");
        }

        if (exited)
        {
            Debug.LogWarning("[启动器] 进程已退出，无需挂起");
            _gameProcess = null;
            return;
        }

        // 记录进程名，恢复时可用
        try { _currentGameName = gameProcess.ProcessName; }
        catch { _currentGameName = ""; }

        // The freeze must come first: FreezeLauncher sets _frozen, and ResumeLauncher, which the
        // thread eventually triggers, does nothing unless _frozen is set.
        FreezeLauncher();
        StartWaitForGameExit();
    }

    // ========== 冻结实现 ==========

    /// <summary>
    /// 冻结启动器主线程 —— 降低所有"主动刷新"。
    ///
    /// 降低的项：
    ///   1. targetFrameRate=1（1fps）  → 不主动渲染
    ///   2. runInBackground=true       → 游戏在前台时启动器也继续执行 Update，
    ///                                   以便处理恢复请求
    ///   3. AudioListener.pause=true   → 关掉音频
    ///   4. vSync=0                    → 关掉 vsync
    ///   5. 可选 SetWindowVisible(false) → GPU 完全停止绘制
    ///   6. 卸载未使用的资源并回收内存
    /// </summary>
    void FreezeLauncher()
    {
        _frozen = true;
        // Saved so ResumeLauncher can restore the previous runInBackground value instead of
        // leaving it forced on.
        _prevRunInBackground = Application.runInBackground;

        // 保持后台运行，失去焦点时 Update() 仍能处理恢复请求
        Application.runInBackground = true;

        // 降到 1fps：不主动渲染
        Application.targetFrameRate = 1;

        // 关掉音频
        AudioListener.pause = true;

        // 关掉垂直同步
        QualitySettings.vSyncCount = 0;

        Debug.Log($"[启动器] 冻结中, hideWindowWhileFrozen={hideWindowWhileFrozen}");

        // ---- 窗口：需要时隐藏 ----
        if (hideWindowWhileFrozen)
            SetWindowVisible(false);

        // ---- 残余资源清理 ----
        Resources.UnloadUnusedAssets();
        GC.Collect();

        Debug.Log($"[启动器] 已冻结（低功耗待机），正在等待进程 \"{_currentGameName}\" 退出");
    }

    // ========== 等待游戏退出（后台线程） ==========

    /// <summary>
    /// 在后台线程里轮询游戏进程状态。
    /// </summary>
    void StartWaitForGameExit()
    {
        // Reset before the thread starts, so only this thread finishing can request a resume.
        _resumeRequested = false;
        // IsBackground lets the application exit without waiting for this polling thread.
        _waitThread = new Thread(WaitForGameExit)
        {
            IsBackground = true
        };
        _waitThread.Start();
    }

    /// <summary>在监控线程中执行 —— 不能调 Unity API</summary>
    void WaitForGameExit()
    {
        // Counts read failures in a row; each successful HasExited read resets it to zero.
        int consecutiveErrors = 0;

        // 循环直到游戏进程退出或进程对象被释放
        while (_gameProcess != null)
        {
            try
            {
                if (_gameProcess.HasExited)
                    break;

                // 能正常读到进程状态说明本次检测没有出异常，重置计数
                consecutiveErrors = 0;
            }
            catch (Exception e)
            {
                // 读取进程状态失败，累计连续异常次数
                consecutiveErrors++;
                // Logs on the first failure and then on every 120th; at one poll per 500 ms that
                // is about one warning per minute.
                if (consecutiveErrors == 1 || consecutiveErrors % 120 == 0)
                    Debug.LogWarning($"[启动器] 等待游戏退出时读取状态失败，仍继续等待：{e.Message}");
            }

            // 兜底：连续异常超过阈值后，用 GetProcessesByName 反向确认游戏进程是否还存在，
            // 避免权限不足或句柄异常导致启动器永远被冻住；探活失败也会继续等待。
            if (consecutiveErrors > 3 && !string.IsNullOrEmpty(_currentGameName))
            {
                // From the fourth failure in a row, a name lookup that returns no processes counts
                // as an exit. Errors from the lookup itself are swallowed, and polling continues.
                try
                {
                    if (Process.GetProcessesByName(_currentGameName).Length == 0)
                        break;
                }
                catch { }
            }

            // 防死循环兜底：长时间完全读不到进程状态时放弃等待，恢复启动器
            if (consecutiveErrors >= 1200)
            {
                // 1200 failures at 500 ms each is about ten minutes of unreadable state before
                // giving up.
                Debug.LogError("[启动器] 长时间无法读取进程状态，强制恢复启动器");
                break;
            }

            Thread.Sleep(500);
        }

        // Reached on a normal exit, on any break, or when OnDestroy nulls the process; the request
        // only takes effect if Update still runs.
        _resumeRequested = true;
    }

    /// <summary>
    /// 主线程恢复入口：恢复帧率、后台运行设置、音频，可选恢复窗口。
    /// </summary>
    public void ResumeLauncher()
    {
        if (!_frozen)
            return;   // 没在挂起状态，直接忽略

        _frozen = false;

        // 还原降频
        Application.targetFrameRate = resumeFrameRate;
        Application.runInBackground = _prevRunInBackground;
        AudioListener.pause = false;

        // 若曾隐藏了窗口，现在恢复 —— 游戏退出后启动器主窗口必须重新可见
        if (hideWindowWhileFrozen)
        {
            SetWindowVisible(true);
            // ShowWindow 只恢复窗口状态，焦点仍不确定，再强制置前一次
            BringToFront();
        }

        Debug.Log($"[启动器] 启动器已恢复（上次等待进程：\"{_currentGameName}\"）");
    }

    // ========== Win32 P/Invoke：窗口句柄 / hWnd ==========

    // 用类名 UnityWndClass 找窗口句柄，找不到时回退用 Application.productName 作为窗口标题。
    [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

    [DllImport("user32.dll")]
    static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll")]
    static extern bool SetForegroundWindow(IntPtr hWnd);

    /// <summary>
    /// Cached window handle. A failed lookup leaves it at zero, so the next call searches again.
    /// </summary>
    IntPtr _windowHandle = IntPtr.Zero;

    IntPtr GetUnityWindowHandle()
    {
        if (_windowHandle != IntPtr.Zero) return _windowHandle;

        // 1) 优先类名
        _windowHandle = FindWindow("UnityWndClass", null);

        // 2) 回退：用产品名当窗口标题
        if (_windowHandle == IntPtr.Zero)
        {
            string productName = Application.productName;
            if (!string.IsNullOrEmpty(productName))
                _windowHandle = FindWindow(null, productName);
        }

        if (_windowHandle == IntPtr.Zero)
        {
            Debug.LogWarning($"[启动器] 找不到主窗口句柄（UnityWndClass / {Application.productName}），错误码 {Marshal.GetLastWin32Error()}");
            return IntPtr.Zero;
        }

        return _windowHandle;
    }

    void SetWindowVisible(bool visible)
    {
        IntPtr hwnd = GetUnityWindowHandle();
        // With no handle, showing or hiding is skipped, and the lookup's own warning is the only
        // trace.
        if (hwnd == IntPtr.Zero)
        {
            return;
        }
        // SW_SHOWNOACTIVATE = 5（显示但不抢焦点） / SW_HIDE = 0（隐藏）
        bool ok = ShowWindow(hwnd, visible ? 5 : 0);
        Debug.Log($"[启动器] {(visible ? "显示" : "隐藏")}窗口, hWnd={hwnd}, ShowWindow返回={ok}, 错误码={Marshal.GetLastWin32Error()}");
    }

    /// <summary>将启动器窗口拉到前台 —— 游戏退出后避免它被压在其他窗口后面</summary>
    void BringToFront()
    {
        IntPtr hwnd = GetUnityWindowHandle();
        if (hwnd == IntPtr.Zero) return;

        ShowWindow(hwnd, 9);   // SW_RESTORE，把可能被最小化的窗口还原
        // Called after SetWindowVisible(true) in ResumeLauncher, so the shown window is also
        // brought to the foreground.
        SetForegroundWindow(hwnd);
    }
}
