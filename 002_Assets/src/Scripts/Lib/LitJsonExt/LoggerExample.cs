/*
 * Demonstrates the Logger calls: Start initializes once at Info level and logs samples, Update
 * switches level on keys 1 and 2 and logs an error on key 3, and quitting shuts it down.
 */
using UnityEngine;

/// <summary>
/// 日志使用示例
/// </summary>
public class LoggerExample : MonoBehaviour
{
    void Start()
    {
        // 初始化日志系统（在游戏启动时调用一次）
        Logger.Initialize(
            enable: true,
            level: LogLevel.Info,
            enableFileLog: false,
            showCallerInfo: true
        );

        // 测试日志输出
        TestLogging();
    }

    void Update()
    { 
        // 根据配置的等级输出日志，这里设置的为info（下面代码按键1和按键2）,那么info及info以上的（warn error exception）级别的都会输出

        //按键1设置为info输出等级
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            Logger.SetLogLevel(LogLevel.Info);
        }
        // 按键2设置为Error输出等级
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            Logger.SetLogLevel(LogLevel.Error);
        }

        // 日志分类
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            // Error meets both thresholds set by keys 1 and 2, so this line is printed either way.
            Logger.Error("Logger", "这是一条报错信息");
        }
    }

    private void TestLogging()
    {
        Logger.Error("这是一个错误信息");
        Logger.Error("Network", "网络连接断开");

        // 测试异常
        try
        {
            int[] arr = new int[1];
            // Index 2 on a length-1 array always throws IndexOutOfRangeException, caught below to
            // show Logger.Exception.
            var a = arr[2];
        }
        catch (System.Exception ex)
        {
            Logger.Exception("数组访问异常", ex);
        }
    }

    private void OnApplicationQuit()
    {
        // 游戏退出时清理日志系统
        Logger.Shutdown();
    }
}
