using System;
using UnityEngine;

/// <summary>
/// 比赛倒计时：在编辑场景按练习设置的时长开始，切换到试飞场景后继续（跨场景保留），时间到时通知各页面。
/// 同时记录试飞开始/结束时间。
/// </summary>
public class ContestTimerManager : MonoBehaviour
{
    private static ContestTimerManager instance;

    public static ContestTimerManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("ContestTimerManager");
                instance = go.AddComponent<ContestTimerManager>();
                DontDestroyOnLoad(go);
            }
            return instance;
        }
    }

    /// <summary>每帧剩余秒数</summary>
    public event Action<float> OnTimerUpdate;
    /// <summary>倒计时结束</summary>
    public event Action OnTimerExpired;

    private float remainingTime;
    private bool isRunning;

    public float RemainingTime => remainingTime;
    public bool IsTimerRunning => isRunning;

    /// <summary>试飞开始/结束时刻（Time.realtimeSinceStartup，秒）</summary>
    public float trialFlightStartTime;
    public float trialFlightEndTime;

    /// <summary>按总时长（秒）开始倒计时</summary>
    public void InitializeTimer(float totalSeconds)
    {
        remainingTime = Mathf.Max(0f, totalSeconds);
        isRunning = remainingTime > 0f;
    }

    public void PauseTimer()
    {
        isRunning = false;
    }

    /// <summary>继续倒计时（进入试飞场景），并记下试飞开始时间</summary>
    public void ResumeTimer()
    {
        trialFlightStartTime = Time.realtimeSinceStartup;
        isRunning = remainingTime > 0f;
    }

    /// <summary>记下试飞结束时间</summary>
    public void EndTrialFlightTime()
    {
        trialFlightEndTime = Time.realtimeSinceStartup;
    }

    /// <summary>秒 → "mm:ss"</summary>
    public string FormatTime(float seconds)
    {
        int total = Mathf.Max(0, Mathf.CeilToInt(seconds));
        return string.Format("{0:00}:{1:00}", total / 60, total % 60);
    }

    public void DestroyInstance()
    {
        isRunning = false;
        OnTimerUpdate = null;
        OnTimerExpired = null;
        if (instance == this) instance = null;
        Destroy(gameObject);
    }

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    private void Update()
    {
        if (!isRunning) return;
        remainingTime -= Time.unscaledDeltaTime;
        if (remainingTime <= 0f)
        {
            remainingTime = 0f;
            isRunning = false;
            OnTimerUpdate?.Invoke(remainingTime);
            OnTimerExpired?.Invoke();
            return;
        }
        OnTimerUpdate?.Invoke(remainingTime);
    }
}
