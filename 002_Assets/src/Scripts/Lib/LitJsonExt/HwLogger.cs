/*
 * Routes game log messages from a static Logger to the Unity console and, if enabled, to a
 * rotating UTF-8 text file under persistentDataPath/Logs; one shared LoggerConfig holds every
 * setting. Initialize must run first: until it sets _initialized, ShouldLog rejects every message,
 * and Shutdown and ResetToDefault clear that flag again. Each accepted message passes ShouldLog,
 * then LogInternal formats it twice, once as a rich-text console line and once as a plain file
 * line, and sends each to its own output. The public switches change the config and save part of
 * it to PlayerPrefs, which the parameterised Initialize reads back; ExportConfig and ImportConfig
 * move the whole config as JSON.
 */
using UnityEngine;
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Text;

/// <summary>
/// HwLogger 日志工具类
/// 在代码运行前通过配置控制日志输出，发布版本时自动屏蔽Info和Warning日志
/// </summary>
public static class Logger
{
    /// <summary>
    /// Shared by every method; Initialize(LoggerConfig) and ImportConfig replace the whole object,
    /// and a failed PlayerPrefs load resets it to a new default.
    /// </summary>
    private static LoggerConfig _config = new LoggerConfig();
    /// <summary>
    /// Null whenever no file is open. WriteToFile tests only this writer, not enableFileLogging, so
    /// lines still reach an open file after the flag is turned off.
    /// </summary>
    private static StreamWriter _logFileWriter;
    private static bool _initialized = false;
    /// <summary>
    /// Path of the active file. CheckFileSize measures this file and RotateLogFile renames it.
    /// </summary>
    private static string _logFilePath;

    // 公开属性，外部可以查询日志状态
    public static bool IsEnabled => _config.enableLogging && _config.logLevel != LogLevel.None;
    /// <summary>
    /// Reports the flag only. It can be true while no writer is open, for example before
    /// Initialize.
    /// </summary>
    public static bool IsFileLoggingEnabled => _config.enableFileLogging;
    public static LoggerConfig Config => _config;

    #region 初始化方法

    /// <summary>
    /// 初始化日志系统（在游戏启动时调用）
    /// </summary>
    /// <param name="enable">是否启用日志输出</param>
    /// <param name="level">日志输出等级</param>
    /// <param name="enableFileLog">是否启用文件输出</param>
    /// <param name="showCallerInfo">是否在日志中显示代码位置</param>
    public static void Initialize(bool enable = true, LogLevel level = LogLevel.Info,
        bool enableFileLog = false, bool showCallerInfo = true)
    {
        // The arguments are applied first so they act as defaults. LoadConfigFromPlayerPrefs then
        // overwrites them whenever a saved config exists, so saved settings win over the
        // arguments.
        _config.enableLogging = enable;
        _config.logLevel = level;
        _config.enableFileLogging = enableFileLog;
        _config.showCallerInfo = showCallerInfo;

        // If loading throws, _config becomes a fresh LoggerConfig and the arguments above are
        // lost.
        LoadConfigFromPlayerPrefs();

        if (_config.enableFileLogging)
        {
            SetupFileLogging();
        }

        _initialized = true;

    }

    /// <summary>
    /// 使用完整配置初始化
    /// </summary>
    public static void Initialize(LoggerConfig config)
    {
        // Stores the caller's object itself, since LoggerConfig is a class, so later edits to that
        // object change the logger directly. No PlayerPrefs values are read on this path, and
        // config must not be null.
        _config = config;

        if (_config.enableFileLogging)
        {
            SetupFileLogging();
        }

        _initialized = true;
    }

    /// <summary>
    /// 设置文件日志
    /// </summary>
    private static void SetupFileLogging()
    {
        try
        {
            string logDir = Path.Combine(Application.persistentDataPath, "Logs");
            if (!Directory.Exists(logDir))
            {
                Directory.CreateDirectory(logDir);
            }

            // File names carry second-level precision. Two setups in the same second get the same
            // path, and append mode (true) then adds to that file instead of replacing it.
            string timeStamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            _logFilePath = Path.Combine(logDir, $"{_config.logFileName}_{timeStamp}.txt");
            // With AutoFlush each WriteLine reaches the stream at once, so a crash loses at most
            // the line being written.
            _logFileWriter = new StreamWriter(_logFilePath, true, Encoding.UTF8) { AutoFlush = true };

            // 写入会话开始标记
            WriteToFile($"=== 日志会话开始于 {DateTime.Now:yyyy-MM-dd HH:mm:ss} ===");
            WriteToFile($"设备: {SystemInfo.deviceName}, 型号: {SystemInfo.deviceModel}");
            WriteToFile($"系统: {SystemInfo.operatingSystem}, Unity: {Application.unityVersion}");
            WriteToFile("=".PadRight(60, '='));
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError($"日志文件初始化失败: {ex.Message}");
            // Clearing the flag stops LogInternal from trying the file again. Console output is
            // unaffected.
            _config.enableFileLogging = false;
        }
    }

    #endregion

    #region 外部控制方法

    /// <summary>
    /// 启用日志输出
    /// </summary>
    public static void EnableLogging()
    {
        SetLoggingEnabled(true);
        SaveConfigToPlayerPrefs();
    }

    /// <summary>
    /// 禁用日志输出
    /// </summary>
    public static void DisableLogging()
    {
        SetLoggingEnabled(false);
        // Turning logging off also turns file logging off. DisableFileLogging saves PlayerPrefs
        // itself, and the next line saves them a second time.
        DisableFileLogging();
        SaveConfigToPlayerPrefs();
    }

    /// <summary>
    /// 设置日志等级
    /// </summary>
    public static void SetLogLevel(LogLevel level)
    {
        _config.logLevel = level;
        SaveConfigToPlayerPrefs();
    }

    /// <summary>
    /// 切换日志开关状态
    /// </summary>
    public static void ToggleLogging()
    {
        SetLoggingEnabled(!_config.enableLogging);
        SaveConfigToPlayerPrefs();
    }

    /// <summary>
    /// 启用文件日志
    /// </summary>
    public static void EnableFileLogging()
    {
        SetFileLoggingEnabled(true);
        SaveConfigToPlayerPrefs();
    }

    /// <summary>
    /// 禁用文件日志
    /// </summary>
    public static void DisableFileLogging()
    {
        SetFileLoggingEnabled(false);
        SaveConfigToPlayerPrefs();
    }

    #endregion

    #region 日志方法

    /// <summary>
    /// Conditional attributes remove every call to Info and Warning, including the evaluation of
    /// their arguments, unless UNITY_EDITOR or DEVELOPMENT_BUILD is defined. Error and Exception
    /// carry no such attribute, so they stay in all builds.
    /// </summary>
    [Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
    public static void Info(string message)
    {
        if (!ShouldLog(LogLevel.Info)) return;
        LogInternal(LogLevel.Info, null, message);
    }

    [Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
    public static void Info(string tag, string message)
    {
        if (!ShouldLog(LogLevel.Info)) return;
        LogInternal(LogLevel.Info, tag, message);
    }

    [Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
    public static void Warning(string message)
    {
        if (!ShouldLog(LogLevel.Warning)) return;
        LogInternal(LogLevel.Warning, null, message);
    }

    [Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
    public static void Warning(string tag, string message)
    {
        if (!ShouldLog(LogLevel.Warning)) return;
        LogInternal(LogLevel.Warning, tag, message);
    }

    public static void Error(string message)
    {
        if (!ShouldLog(LogLevel.Error)) return;
        LogInternal(LogLevel.Error, null, message);
    }

    public static void Error(string tag, string message)
    {
        if (!ShouldLog(LogLevel.Error)) return;
        LogInternal(LogLevel.Error, tag, message);
    }

    /// <summary>
    /// A null exception still logs, as "message - " with an empty tail.
    /// </summary>
    public static void Exception(string message, Exception exception = null)
    {
        if (!ShouldLog(LogLevel.Exception)) return;
        LogInternal(LogLevel.Exception, null, $"{message} - {exception?.Message}");

        // 异常时总是记录堆栈信息到文件
        if (exception != null)
        {
            // This goes straight to WriteToFile and skips the enableFileLogging check. The stack
            // trace is written whenever a writer is open, and it never appears in the console.
            WriteToFile($"异常堆栈: {exception.StackTrace}");
        }
    }

    #endregion

    #region 内部实现方法

    /// <summary>
    /// 检查是否应该输出日志
    /// </summary>
    private static bool ShouldLog(LogLevel messageLevel)
    {
        // Filtering depends on the ordering of LogLevel values. A message passes only when its
        // level is at or above the configured level, for example Error passes under a Warning
        // setting but Info does not.
        return _initialized && _config.enableLogging && messageLevel >= _config.logLevel;
    }

    /// <summary>
    /// 设置日志开关
    /// </summary>
    private static void SetLoggingEnabled(bool enabled)
    {
        _config.enableLogging = enabled;
        string status = enabled ? "开启" : "关闭";
        // Reaches the file if a writer is open, and the console line below is printed
        // unconditionally. Neither goes through ShouldLog.
        WriteToFile($"日志系统已{status}");

        // 这条消息会总是显示，用于提示日志状态变更
        UnityEngine.Debug.Log($"日志系统已{status}");
    }

    /// <summary>
    /// 设置文件日志开关
    /// </summary>
    private static void SetFileLoggingEnabled(bool enabled)
    {
        _config.enableFileLogging = enabled;

        if (enabled)
        {
            // Opens a new file each time file logging is enabled. If this setup fails, the flag is
            // cleared again.
            SetupFileLogging();
        }

        string status = enabled ? "开启" : "关闭";
        // On disable the writer is not closed, so this status line is still written.
        WriteToFile($"文件日志写入已{status}");
    }

    /// <summary>
    /// 核心日志方法
    /// </summary>
    private static void LogInternal(LogLevel level, string tag, string message)
    {
        // Both formats are always built, even when one output is off, and each calls GetCallerInfo
        // separately.
        string formattedMessage = FormatMessage(level, tag, message);
        string fileMessage = FormatMessageForFile(level, tag, message);

        // 控制台输出
        if (_config.enableEditorLog)
        {
            OutputToUnityConsole(level, formattedMessage);
        }

        // 文件输出
        if (_config.enableFileLogging)
        {
            WriteToFile(fileMessage);
        }
    }

    /// <summary>
    /// 格式化日志消息（带颜色）
    /// </summary>
    private static string FormatMessage(LogLevel level, string tag, string message)
    {
        // With all options on and tag "Net", the result reads like "[HH:mm:ss.fff] [INFO] [Net]
        // [File.Method:42] text", wrapped in a <color> rich-text tag below.
        string timestamp = _config.showTimestamp ?
            $"[{DateTime.Now:HH:mm:ss.fff}] " : "";

        string levelTag = _config.showLogLevel ?
            $"[{level.ToString().ToUpper()}] " : "";

        string callerInfo = _config.showCallerInfo ? GetCallerInfo() : "";

        string tagInfo = !string.IsNullOrEmpty(tag) ? $"[{tag}] " : "";

        if (_config.enableColor)
        {
            string color = GetColorForLevel(level);
            return $"<color={color}>{timestamp}{levelTag}{tagInfo}{callerInfo}{message}</color>";
        }

        return $"{timestamp}{levelTag}{tagInfo}{callerInfo}{message}";
    }

    /// <summary>
    /// 格式化日志消息（用于文件输出）
    /// </summary>
    private static string FormatMessageForFile(LogLevel level, string tag, string message)
    {
        // File lines always include a full date stamp and the level, whatever showTimestamp and
        // showLogLevel say. Only the message is set off by a space, as in "[date
        // time][ERROR][Net][File.Method:42] text".
        string timestamp = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}]";
        string levelTag = $"[{level.ToString().ToUpper()}]";
        string callerInfo = _config.showCallerInfo ? GetCallerInfo() : "";
        string tagInfo = !string.IsNullOrEmpty(tag) ? $"[{tag}]" : "";

        return $"{timestamp}{levelTag}{tagInfo}{callerInfo} {message}";
    }

    /// <summary>
    /// 获取调用者信息
    /// </summary>
    private static string GetCallerInfo()
    {
        try
        {
            // Skipping 4 frames drops GetCallerInfo, the formatter, LogInternal and the public
            // Info/Warning/Error/Exception method. Frame 0 is then the code that called the
            // logger. A new call layer in that chain would shift the reported caller.
            var stackTrace = new StackTrace(4, true);
            var callerFrame = stackTrace.GetFrame(0);
            string callerName = Path.GetFileNameWithoutExtension(callerFrame.GetFileName());
            string methodName = callerFrame.GetMethod().Name;
            int lineNumber = callerFrame.GetFileLineNumber();

            return $"[{callerName}.{methodName}:{lineNumber}]";
        }
        catch
        {
            // Any failure while reading the frame, such as missing debug info, yields this
            // placeholder and does not break the log call.
            return "[Unknown]";
        }
    }

    /// <summary>
    /// 获取等级对应的颜色
    /// </summary>
    private static string GetColorForLevel(LogLevel level)
    {
        // The values are HTML hex colours that Unity's console rich text accepts. Any level not
        // listed gets white.
        return level switch
        {
            LogLevel.Info => "#00FF00",      // 绿色
            LogLevel.Warning => "#FFFF00",   // 黄色
            LogLevel.Error => "#FF0000",     // 红色
            LogLevel.Exception => "#FF00FF", // 紫色
            _ => "#FFFFFF"                   // 白色
        };
    }

    /// <summary>
    /// 输出到Unity控制台
    /// </summary>
    private static void OutputToUnityConsole(LogLevel level, string message)
    {
        // Levels other than these four produce no console output at all.
        switch (level)
        {
            case LogLevel.Info:
                UnityEngine.Debug.Log(message);
                break;
            case LogLevel.Warning:
                UnityEngine.Debug.LogWarning(message);
                break;
            case LogLevel.Error:
            case LogLevel.Exception:
                UnityEngine.Debug.LogError(message);
                break;
        }
    }

    /// <summary>
    /// 写入文件
    /// </summary>
    private static void WriteToFile(string message)
    {
        // 检查文件写入器状态
        if (_logFileWriter != null && !_logFileWriter.BaseStream.CanWrite)
        {
            // A stream that can no longer be written is closed, and the message is dropped rather
            // than raising an exception.
            CloseFileWriter();
            return;
        }

        try
        {
            // With no open writer this does nothing, so callers never need to check the file state
            // themselves.
            _logFileWriter?.WriteLine(message);
            CheckFileSize();
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError($"写入日志文件失败: {ex.Message}");
            // After one write error the file output stays off until file logging is enabled again.
            _config.enableFileLogging = false;
            CloseFileWriter();
        }
    }

    /// <summary>
    /// 检查文件大小，必要时轮转日志文件
    /// </summary>
    private static void CheckFileSize()
    {
        if (_logFileWriter == null) return;

        try
        {
            // 刷新缓冲区
            _logFileWriter.Flush();

            // 检查文件大小
            FileInfo fileInfo = new FileInfo(_logFilePath);
            // The limit is in megabytes. The default of 10 allows 10 × 1024 × 1024 = 10,485,760
            // bytes before rotation starts.
            if (fileInfo.Length > _config.maxLogFileSizeMB * 1024 * 1024)
            {
                // Runs once the current file passes the limit, so each file ends slightly over the
                // size cap.
                RotateLogFile();
            }
        }
        catch
        {
            // 忽略检查错误
        }
    }

    /// <summary>
    /// 轮转日志文件（创建新文件）
    /// </summary>
    private static void RotateLogFile()
    {
        // The writer must be closed before File.Move, or the open handle can block the rename.
        CloseFileWriter();

        // 重命名旧文件
        string timeStamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
        // A file named "game_log_T1.txt" becomes "game_log_T1_backup_T2.txt", where T2 is the
        // rotation time.
        string newFileName = _logFilePath.Replace(".txt", $"_backup_{timeStamp}.txt");

        try
        {
            File.Move(_logFilePath, newFileName);
        }
        catch
        {
            // 忽略重命名失败
        }

        // Opens a fresh timestamped file and writes a new session header. If the rename failed,
        // the old file is simply left in place.
        SetupFileLogging();
    }

    /// <summary>
    /// 关闭文件写入器
    /// </summary>
    private static void CloseFileWriter()
    {
        if (_logFileWriter != null)
        {
            try
            {
                // 先刷新缓冲区
                _logFileWriter.Flush();
                // 关闭文件流
                _logFileWriter.Close();
                // 释放资源
                _logFileWriter.Dispose();
            }
            catch
            {
                // 忽略关闭时的错误
            }
            // Setting the writer to null turns every later WriteToFile into a no-op until
            // SetupFileLogging runs again.
            _logFileWriter = null;
        }
    }

    /// <summary>
    /// 清理资源（游戏退出时调用）
    /// </summary>
    public static void Shutdown()
    {
        // The end marker is written before the writer closes. After Shutdown, ShouldLog rejects
        // every message until Initialize is called again.
        WriteToFile($"=== 日志会话结束于 {DateTime.Now:yyyy-MM-dd HH:mm:ss} ===");
        CloseFileWriter();
        _initialized = false;
    }

    #endregion

    /// <summary>
    /// 将配置保存到PlayerPrefs
    /// </summary>
    private static void SaveConfigToPlayerPrefs()
    {
        try
        {
            // 配置保存到游戏本地设置中
            // 基础设置
            PlayerPrefs.SetInt("Logger_EnableLogging", _config.enableLogging ? 1 : 0);
            // Only these seven values are saved. showLogLevel, enableEditorLog and enableColor
            // always come from the config object and are never read from PlayerPrefs.
            PlayerPrefs.SetInt("Logger_LogLevel", (int)_config.logLevel);

            // 显示设置
            PlayerPrefs.SetInt("Logger_ShowTimestamp", _config.showTimestamp ? 1 : 0);
            PlayerPrefs.SetInt("Logger_ShowCallerInfo", _config.showCallerInfo ? 1 : 0);

            // 文件输出设置
            PlayerPrefs.SetInt("Logger_EnableFileLogging", _config.enableFileLogging ? 1 : 0);
            PlayerPrefs.SetString("Logger_LogFileName", _config.logFileName);
            PlayerPrefs.SetInt("Logger_MaxLogFileSizeMB", _config.maxLogFileSizeMB);

            // 强制写入磁盘
            PlayerPrefs.Save();
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError($"保存日志配置失败: {ex.Message}");
        }
    }

    /// <summary>
    /// 从PlayerPrefs加载配置
    /// </summary>
    private static void LoadConfigFromPlayerPrefs()
    {
        try
        {
            // 检查是否有保存的配置
            if (PlayerPrefs.HasKey("Logger_EnableLogging"))
            {
                // 基础设置
                _config.enableLogging = PlayerPrefs.GetInt("Logger_EnableLogging", 1) == 1;
                // The stored integer is cast back without a range check, so the saved value must
                // match a defined LogLevel.
                _config.logLevel = (LogLevel)PlayerPrefs.GetInt("Logger_LogLevel", (int)LogLevel.Info);

                // 显示设置
                _config.showTimestamp = PlayerPrefs.GetInt("Logger_ShowTimestamp", 1) == 1;
                _config.showCallerInfo = PlayerPrefs.GetInt("Logger_ShowCallerInfo", 1) == 1;

                // 文件输出设置
                _config.enableFileLogging = PlayerPrefs.GetInt("Logger_EnableFileLogging", 1) == 1;
                _config.logFileName = PlayerPrefs.GetString("Logger_LogFileName", _config.logFileName);
                _config.maxLogFileSizeMB = PlayerPrefs.GetInt("Logger_MaxLogFileSizeMB", _config.maxLogFileSizeMB);

                UnityEngine.Debug.Log("日志配置已从PlayerPrefs加载");
            }
            else
            {
                UnityEngine.Debug.Log("使用默认日志配置");
            }
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError($"加载日志配置失败: {ex.Message}");
            // 加载失败时使用默认配置
            _config = new LoggerConfig();
        }
    }

    /// <summary>
    /// 重置为默认配置
    /// </summary>
    public static void ResetToDefault()
    {
        // 清除保存的配置
        PlayerPrefs.DeleteKey("Logger_EnableLogging");
        PlayerPrefs.DeleteKey("Logger_LogLevel");
        PlayerPrefs.DeleteKey("Logger_ShowTimestamp");
        PlayerPrefs.DeleteKey("Logger_ShowCallerInfo");
        PlayerPrefs.DeleteKey("Logger_EnableFileLogging");
        PlayerPrefs.DeleteKey("Logger_LogFileName");
        PlayerPrefs.DeleteKey("Logger_MaxLogFileSizeMB");
        PlayerPrefs.Save();

        // 重置为默认值
        _config = new LoggerConfig();
        // Logging stays off after a reset until Initialize runs again.
        _initialized = false;

        UnityEngine.Debug.Log("日志配置已重置为默认值");
    }

    /// <summary>
    /// 导出配置到文件
    /// </summary>
    public static void ExportConfig(string filePath = null)
    {
        try
        {
            if (string.IsNullOrEmpty(filePath))
            {
                // 默认导出路径
                string exportDir = Path.Combine(Application.persistentDataPath, "LoggerConfig");
                if (!Directory.Exists(exportDir))
                {
                    Directory.CreateDirectory(exportDir);
                }

                filePath = Path.Combine(exportDir,
                    $"logger_config_{DateTime.Now:yyyyMMdd_HHmmss}.json");
            }

            // 序列化配置为JSON
            string json = JsonUtility.ToJson(_config, true);
            // JsonUtility writes the public serialized fields of LoggerConfig. The pretty-print
            // flag above makes the file readable by hand. An existing file at the same path is
            // overwritten.
            File.WriteAllText(filePath, json);

            UnityEngine.Debug.Log($"日志配置已导出到: {filePath}");
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError($"导出日志配置失败: {ex.Message}");
        }
    }

    /// <summary>
    /// 从文件导入配置
    /// </summary>
    public static void ImportConfig(string filePath)
    {
        try
        {
            if (File.Exists(filePath))
            {
                string json = File.ReadAllText(filePath);
                LoggerConfig importedConfig = JsonUtility.FromJson<LoggerConfig>(json);

                if (importedConfig != null)
                {
                    // The imported config takes effect at once and is saved to PlayerPrefs. No
                    // file writer is opened or closed here, and _initialized is left unchanged.
                    _config = importedConfig;
                    SaveConfigToPlayerPrefs();
                    UnityEngine.Debug.Log($"日志配置已从文件导入并保存");
                }
            }
            else
            {
                UnityEngine.Debug.LogError($"配置文件不存在: {filePath}");
            }
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError($"导入日志配置失败: {ex.Message}");
        }
    }
}

/// <summary>
/// 日志配置类
/// </summary>
[Serializable]
public class LoggerConfig
{
    /// <summary>
    /// Header attributes only group these fields in the Unity Inspector wherever a LoggerConfig is
    /// shown as a serialized field. They have no effect at run time.
    /// </summary>
    [Header("基础设置")]
    public bool enableLogging = true;
    public LogLevel logLevel = LogLevel.Info;

    [Header("显示设置")]
    public bool showTimestamp = true;
    public bool showCallerInfo = true;
    public bool showLogLevel = true;

    [Header("文件输出")]
    public bool enableFileLogging = false;
    public string logFileName = "game_log";
    /// <summary>
    /// This is a whole number of megabytes, which CheckFileSize converts to bytes.
    /// </summary>
    public int maxLogFileSizeMB = 10;

    /// <summary>
    /// When false, LogInternal skips the console entirely. Status messages printed directly with
    /// Debug.Log still appear.
    /// </summary>
    public bool enableEditorLog = true;
    public bool enableColor = true;
    [Header("高级设置")]
    public bool enableStackTrace = false;
}
