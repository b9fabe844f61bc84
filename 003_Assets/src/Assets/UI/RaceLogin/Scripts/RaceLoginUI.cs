using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 赛事登录界面：启动时由 AppMain.Init 获取比赛分组并填入下拉框，点击登录发布 LoginRaceEvent(用户名, 分组)，显示登录结果
/// </summary>
public class RaceLoginUI : MonoBehaviour
{
    public InputField userNameInput;
    public Dropdown groupDropdown;
    public Button loginButton;
    public Text tipText;

    private System.IDisposable _initRaceGroupSubscription;
    private System.IDisposable _loginResultSubscription;

    void Start()
    {
        _initRaceGroupSubscription = EventManager.Instance.GetBroker<InitRaceGroupEvent>().Subscribe(InitRaceGroup);
        _loginResultSubscription = EventManager.Instance.GetBroker<ReturnLoginResultEvent>().Subscribe(ShowLoginResult);
        AppMain.Instance.Init();
    }

    private void InitRaceGroup(InitRaceGroupEvent e)
    {
        groupDropdown.ClearOptions();
        groupDropdown.AddOptions(e.RaceGroups);
    }

    public void Login()
    {
        string groupName = groupDropdown.options.Count > 0 ? groupDropdown.options[groupDropdown.value].text : "";
        loginButton.interactable = false;
        tipText.text = "登录中...";
        EventManager.Instance.GetBroker<LoginRaceEvent>().Publish(new LoginRaceEvent(userNameInput.text, groupName));
    }

    private void ShowLoginResult(ReturnLoginResultEvent e)
    {
        tipText.text = e.msg;
        if (e.needActiveBtn)
            loginButton.interactable = true;
    }

    private void OnDestroy()
    {
        _initRaceGroupSubscription?.Dispose();
        _loginResultSubscription?.Dispose();
    }
}
