/*
 * Shows a loading overlay driven by SceneLoadProgressEvent messages. OnEnable subscribes and
 * OnDisable disposes the subscription. Each event is handled directly, or posted to the Update
 * loop when it arrives on a thread-pool thread. The first event with progress above zero shows the
 * canvas, and every event refreshes the slider, percentage and scene name. A completed event hides
 * the canvas after one second, and _isShowing keeps show and hide from repeating.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;
using System.Threading;
using UnityEngine.Playables;
using System;

public class LoadingUIController : MonoBehaviour
{
    [SerializeField] private CanvasGroup loadingCanvas;
    [SerializeField] private Slider progressSlider;
    [SerializeField] private Text progressText;
    [SerializeField] private Text sceneNameText;

    private System.IDisposable _progressSubscription;
    private bool _isShowing = false;

    private void OnEnable()
    {
        // 订阅进度更新事件
        SubscribeToProgressEvents();
    }

    private void SubscribeToProgressEvents()
    {
        // 取消之前的订阅
        UnsubscribeFromEvents();
        
        // 订阅场景加载进度事件
        var progressBroker = EventManager.Instance.GetBroker<SceneLoadProgressEvent>();
        _progressSubscription = progressBroker.Subscribe(UpdateProgressUI);
    }

    private void UpdateProgressUI(SceneLoadProgressEvent progressEvent)
    {
        // 如果在后台线程，调度到主线程执行（UniTask特有的线程切换）
        if (!Thread.CurrentThread.IsThreadPoolThread)
        {
            // 已经在主线程，直接执行
            HandleProgressUpdate(progressEvent);
        }
        else
        {
            // 在后台线程，调度到主线程执行
            UniTask.Post(() =>
            {
                HandleProgressUpdate(progressEvent);
            }, PlayerLoopTiming.Update);
        }
    }

    private void HandleProgressUpdate(SceneLoadProgressEvent progressEvent)
    {
        // 首次加载时显示UI
        if (!_isShowing && progressEvent.Progress > 0)
        {
            ShowLoadingUI();
        }

        // 更新进度条和文本
        if (progressSlider != null)
        {
            progressSlider.value = progressEvent.Progress;
        }

        if (progressText != null)
        {
            // Progress is read as 0 to 1; for example, 0.456 becomes 45.6 and prints "46%" because
            // F0 rounds.
            progressText.text = $"{progressEvent.Progress * 100:F0}%";
        }

        if (sceneNameText != null)
        {
            sceneNameText.text = $"Loading: {progressEvent.SceneName}";
        }

        // 加载完成后隐藏UI
        if (progressEvent.IsComplete)
        {
            // The hide is started without awaiting it, so several complete events can each start
            // one; the flag check in HideLoadingUI turns the later ones into no-ops.
            HideLoadingUIWithDelay().Forget();
        }
    }

    private void ShowLoadingUI()
    {
        if (_isShowing) return;
        
        _isShowing = true;
        if (loadingCanvas != null)
        {
            loadingCanvas.alpha = 1;
            loadingCanvas.blocksRaycasts = true;
        }
    }

    private void HideLoadingUI()
    {
        if (!_isShowing) return;
        
        _isShowing = false;
        if (loadingCanvas != null)
        {
            loadingCanvas.alpha = 0;
            loadingCanvas.blocksRaycasts = false;
        }
    }

    private async UniTaskVoid HideLoadingUIWithDelay()
    {
        try
        {
            // 在完成后稍等一会再隐藏UI
            await UniTask.Delay(1000, cancellationToken: this.GetCancellationTokenOnDestroy());
            HideLoadingUI();
        }
        catch (OperationCanceledException)
        {
        }
    }

    private void UnsubscribeFromEvents()
    {
        _progressSubscription?.Dispose();
        _progressSubscription = null;
    }

    private void OnDisable()
    {
        UnsubscribeFromEvents();
    }
}
