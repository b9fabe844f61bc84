/*
 * Keeps a short history of visited parent scenes by listening for active-scene changes. Arriving
 * at the main page clears the history, and because the main page is itself a parent scene, the
 * list then holds only MainPage. Arriving at the editor or a hangar appends that scene, and
 * GetSelect2DGOBackTarget returns the newest one as a back target. Arriving at the login or main
 * page also makes that scene's UISwitcher rebuild its UI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneRecorder : PersistentSingleton<SceneRecorder>
{
    string PreSceneName = SceneEnum.Pre;
    public List<string> SceneList;

    private List<string> ParentScene;

    private List<string> SwitchUIScenes;
    void Start()
    {
        SceneManager.activeSceneChanged += OnActiveSceneChanged;// 订阅激活场景变化的事件
    }

    void Update()
    {

    }

    public SceneRecorder()
    {
        SceneList = new List<string>();
        List<string> tempList = new List<string>();
        tempList.Add(SceneEnum.EditPlane);
        tempList.Add(SceneEnum.MyHanger);
        tempList.Add(SceneEnum.MyLocalHanger);
        tempList.Add(SceneEnum.MainPage);//主页面也要加入列表
        ParentScene = tempList;
        List<string> SwitchUITempList = new List<string>();//因为有一部分场景结算后跳转返回时的UI模式是2D，所以需要切换
        SwitchUITempList.Add(SceneEnum.Login);
        SwitchUITempList.Add(SceneEnum.MainPage);
        SwitchUIScenes = SwitchUITempList;
    }
    void OnActiveSceneChanged(Scene oldScene, Scene newScene)
    {
        if(newScene.name == SceneEnum.MainPage)
        {
            SceneList.Clear();
        }
        else
        {
            // Only one entry is trimmed, and before the add, so the list tops out at 11: with 11
            // entries one is removed, then an add brings it back to 11.
            if(SceneList.Count > 10)
            {
                SceneList.RemoveAt(0);
            }
        }
        if(ParentScene.Contains(newScene.name))//只有离开父场景才进行记录，进行常用场景的记录
        {
            if(GameObject.Find("Rewired Input Manager"))//如果此物品存在则销毁，防止出现重复生成，目前不知道是Rewired链接的Bug
            {
                Destroy(GameObject.Find("Rewired Input Manager"));
            }
            SceneList.Add(newScene.name);
        }
        Debug.Log("跳转场景" + PreSceneName + "->" + newScene.name);
        if(SwitchUIScenes.Contains(newScene.name))
        {
            Debug.Log("进入UI");
            UseUI();
        }
        PreSceneName = newScene.name;//进入在后
    }

    /// <summary>
    /// Scans from newest to oldest and returns the first parent scene, or null when the list is
    /// empty.
    /// </summary>
    public string GetSelect2DGOBackTarget()
    {
        for(int i = SceneList.Count - 1; i >= 0; i--)
        {
            if(ParentScene.Contains(SceneList[i]))
            {
                return SceneList[i];
            }
        }
        return null;
    }

    private void UseUI()
    {
        // The new scene needs a GameObject named UISwitcher with a UISwitcher component; otherwise
        // this throws. The virtual call runs that scene's subclass.
        GameObject.Find("UISwitcher").GetComponent<UISwitcher>().InitContent();
    }
}
