/*
 * Singleton that holds session fields for the current user and routes startup events. Start
 * subscribes AfterLogin to the login-result broker. When the message matches, StartDriveProcess
 * reads the current practice setting from StreamingAssets and writes the drive flags into
 * StaticHolder. Init publishes a race-group request after a one-second delay and creates the
 * color-command list that the add, clear, undo and save methods use, so Init must run before any
 * of them.
 */
using UnityEngine;
using Newtonsoft.Json;
using ZXing;
using Cysharp.Threading.Tasks;

public class AppMain : MonoSingleton<AppMain>
{
    public string userName;
    public string unitName;
    public string newToken;
    public long groupId;
    public long userId;
    public long resultId;
    public int practicesSettingListID;

    private ColorCommands colorCommands;

    public bool hasVR = false;
    // Start is called before the first frame update
    void Start()
    {
        EventManager.Instance.GetBroker<ReturnLoginResultEvent>().Subscribe(AfterLogin);
        Logger.Initialize(true, LogLevel.Debug, false, true);
    }

    public void Init()
    {
        Call();
        colorCommands = new ColorCommands();
    }

    public void SetPracticesSettingListID(int id)
    {
        practicesSettingListID = id;
    }

    public void AddColorCommand(ColorCommand cmd)
    {
        colorCommands.Commands.Add(cmd);
    }

    public void ClearColorCommand()
    {
        colorCommands.Commands.Clear();
    }

    public void UndoCommand() {
        // Undo drops only the most recently added command, and on an empty list it does nothing.
        if (colorCommands.Commands.Count > 0)
            colorCommands.Commands.RemoveAt(colorCommands.Commands.Count - 1);
    }

    public void SaveColorCommand()
    {
        SaveUtil.WriteAllText("ColorCommands.txt", JsonConvert.SerializeObject(colorCommands, new UnityTypeConverter()));
    }

    public void StartDriveProcess() {
        PracticeSettings setting = JsonUtility.FromJson<PracticeSettings>(System.IO.File.ReadAllText(System.IO.Path.Combine(Application.streamingAssetsPath, "currentPracticeSetting.json")));
        StaticHolder.IsInSimulation = true;
        StaticHolder.FlyTwiceThisTime = setting.trackFlyTwice == 1;
        // A task2 value of "-" means there is no second task, so one drive is counted; any other
        // value gives two.
        StaticHolder.TotalDriveCount = setting.task2 == "-" ? 1 : 2;
        StaticHolder.CurrentDriveIndex = 1;
    }

    private void AfterLogin(ReturnLoginResultEvent e) {

        // The drive process starts only when the message equals this exact text; any other login
        // result is ignored.
        if (e.msg == "登录成功且资源下载完毕") {
            StartDriveProcess();
        }
    }


    private async void Call() {
        var broker = EventManager.Instance.GetBroker<GetRaceGroupEvent>();
        GetRaceGroupEvent e = new GetRaceGroupEvent();
        await UniTask.Delay(1000);
        broker.Publish(e);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
