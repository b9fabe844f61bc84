/*
 * Mirrors Unity's log into a UI Text. Awake subscribes DrawLog to Application.logMessageReceived,
 * and OnDestroy removes it. DrawLog stores Error and Log messages, then PrintLog rewrites the text
 * with the newest 16 stored conditions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LogMSG : MonoBehaviour
{
    /// <summary>
    /// Must be assigned in the inspector, since PrintLog writes to it after every received message.
    /// </summary>
    [SerializeField]
    private Text myLog;

    bool isDrawGui = false;

    //定义结构体
    private struct LogMsg
    {
        public string condition;
        public string stackTrace;
        public LogType type;

        public LogMsg(string condition, string stackTrace, LogType type)
        {

            // Only the displayed condition is cut to 100 characters; stackTrace keeps the full
            // text. A 150-character message therefore shows its first 100 characters but stores
            // all 150 ahead of the trace.
            if (condition.Length > 100)
            {
                this.condition = condition.Substring(0, 100);
            }
            else
            {
                this.condition = condition;
            }

            this.stackTrace = condition + "\n" + stackTrace;
            this.type = type;
        }
    }

    private List<LogMsg> _logAllMsg = null;
    /// <summary>
    /// Lists are created on first access, so callers never see null.
    /// </summary>
    private List<LogMsg> logAllMsg
    {
        get
        {
            if (_logAllMsg == null)
            {
                _logAllMsg = new List<LogMsg>();
            }
            return _logAllMsg;
        }
    }
    private List<LogMsg> _logMsg = null;
    private List<LogMsg> logMsg
    {
        get
        {
            if (_logMsg == null)
            {
                _logMsg = new List<LogMsg>();
            }
            return _logMsg;
        }
    }
    private List<LogMsg> _logErrMsg = null;
    private List<LogMsg> logErrMsg
    {
        get
        {
            if (_logErrMsg == null)
            {
                _logErrMsg = new List<LogMsg>();
            }
            return _logErrMsg;
        }
    }
    private List<LogMsg> _logShowMsg = null;
    private List<LogMsg> logShowMsg
    {
        get
        {
            if (_logShowMsg == null)
            {
                _logShowMsg = new List<LogMsg>();
            }
            return _logShowMsg;
        }
        set
        {
            _logShowMsg = value;
        }
    }



    private void Awake()
    {
        Application.logMessageReceived += DrawLog;//注册系统事件
    }

    private void OnDestroy()
    {
        Application.logMessageReceived -= DrawLog;//移除系统事件
    }


    //接收日志数据
    private void DrawLog(string condition, string stackTrace, LogType type)
    {
        switch (type)
        {
            case LogType.Error:
                logAllMsg.Add(new LogMsg(condition, stackTrace, type));
                logErrMsg.Add(new LogMsg(condition, stackTrace, type));
                break;
            case LogType.Log:
                logAllMsg.Add(new LogMsg(condition, stackTrace, type));
                logMsg.Add(new LogMsg(condition, stackTrace, type));
                break;
            // Exceptions, and types with no case such as warnings, are not stored, yet PrintLog
            // still runs.
            case LogType.Exception:
                break;
        }

        PrintLog();
    }


    private void PrintLog()
    {
        // Starts as null, so with no stored messages the text is set to null; appending to null
        // works because string concatenation treats it as empty.
        string log = null;
        // Example: with 20 stored messages, count is 4 and entries 4 through 19 are shown; with
        // fewer than 16, all are shown.
        int count = logAllMsg.Count - 16;
        if (count < 0)
        {
            count = 0;
        }
        for (int i = count; i < logAllMsg.Count; i++)
        {
            log += logAllMsg[i].condition + "\n";
        }
        myLog.text = log;
    }

}
