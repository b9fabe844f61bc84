using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 场景加载服务：收到 StartLoadSceneEvent 后异步加载场景，每帧发布 SceneLoadProgressEvent（LoadingUIController 显示进度）
/// </summary>
public class SceneLoadService : MonoBehaviour
{
    private System.IDisposable _startLoadSceneSubscription;

    void Start()
    {
        _startLoadSceneSubscription = EventManager.Instance.GetBroker<StartLoadSceneEvent>().Subscribe(e => StartCoroutine(LoadScene(e)));
    }

    private IEnumerator LoadScene(StartLoadSceneEvent e)
    {
        var progressBroker = EventManager.Instance.GetBroker<SceneLoadProgressEvent>();
        AsyncOperation operation = SceneManager.LoadSceneAsync(e.SceneName);
        operation.allowSceneActivation = e.AllowSceneActivation;
        while (!operation.isDone)
        {
            if (e.ShowLoadingUI)
                progressBroker.Publish(new SceneLoadProgressEvent(e.SceneName, operation.progress));
            yield return null;
        }
        if (e.ShowLoadingUI)
            progressBroker.Publish(new SceneLoadProgressEvent(e.SceneName, 1f, true));
    }

    private void OnDestroy()
    {
        _startLoadSceneSubscription?.Dispose();
    }
}
