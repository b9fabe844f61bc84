using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 场景加载器：按序号选择加载背景图（0 登录/主页，1 编辑器，2 机库，3 试飞），然后加载场景
/// </summary>
public class SceneLoader : MonoBehaviour
{
    private static SceneLoader instance;
    public int loadingImageIndex;

    public static SceneLoader Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("SceneLoader");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<SceneLoader>();
            }
            return instance;
        }
    }

    public void LoadScene(string sceneName, int loadingImageIndex = 0)
    {
        this.loadingImageIndex = loadingImageIndex;
        SceneManager.LoadScene(sceneName);
    }
}
