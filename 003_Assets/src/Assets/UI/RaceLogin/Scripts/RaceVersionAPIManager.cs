/*
 * Drives a race login flow against an HTTP server. It listens for group-lookup, login and
 * result-upload events, posts JSON bodies built from the request classes, and answers through
 * further events. A successful login stores the token and user details on AppMain, then fetches a
 * plan. The plan's settings are written as JSON files under StreamingAssets, and its preview and
 * texture images are downloaded in parallel. A round counter ties each batch of image callbacks to
 * its batch, so one failure schedules a single delayed retry of the whole plan download and the
 * batch's later callbacks are ignored. When the counted image saves reach the limit, it reports
 * success and loads the start menu scene.
 */
using System.Collections.Generic;
using Best.HTTP;
using Best.HTTP.Request.Upload;
using Best.HTTP.Request.Upload.Forms;
using LitJson;
using System.IO;
using UnityEngine;
using System;
using Best.HTTP.Shared.Streams;
using Cysharp.Threading.Tasks;

public class RaceVersionAPIManager : MonoBehaviour
{
    /// <summary>
    /// Base address prefixed to every endpoint below and to each image path the plan returns; the
    /// endpoint properties are rebuilt on each read, so a change applies to the next request.
    /// </summary>
    public string ServerURL;
    public string API_URL_GetRaceGroup => ServerURL + "/system/groups/getGroupsByName";
    public string API_URL_LoginRace => ServerURL + "/professional/login";
    public string API_URL_UploadResult => ServerURL + "/system/flyingScore";
    public string API_URL_UploadDataForOther => ServerURL + "/system/flyingScore/edit";
    public string API_URL_DownloadAllRes => ServerURL + "/system/flyingScore/selectPlan";

    /// <summary>
    /// Sent with both the group lookup and the login; a unitName.txt in StreamingAssets replaces
    /// it, but only when a group lookup runs.
    /// </summary>
    public string unitName = "赛事测试";
    // 请求数上限
    private int MaxDownloadCount = 5;
    // 已完成下载请求数目
    int currentDownloadCount = 0;
    // 当前下载轮次
    int downloadRound = 0;

    private System.IDisposable _getRaceGroupEventBroker;
    private System.IDisposable _loginRaceEventBroker;
    private System.IDisposable _uploadResultEventBroker;

    /// <summary>
    /// Set only by a successful login and sent as the Bearer header on the plan download and
    /// uploads, so those calls must come after login.
    /// </summary>
    string token;

    void Awake()
    {

    }

    // Start is called before the first frame update
    void Start()
    {
        // Subscriptions start here, so events published before this component's Start reach no
        // handler.
        SubscribeToEvents();
    }

    // Update is called once per frame
    void Update()
    {
    }
    private void SubscribeToEvents()
    {

        _loginRaceEventBroker = EventManager.Instance.GetBroker<LoginRaceEvent>().Subscribe(LoginRace);
        _getRaceGroupEventBroker = EventManager.Instance.GetBroker<GetRaceGroupEvent>().Subscribe(GetRaceGroup);
        _uploadResultEventBroker = EventManager.Instance.GetBroker<UploadResultEvent>().Subscribe(UploadResult);
    }

    void CheckLocalUnitNameSetting() {
        string checkPath = Path.Combine(Application.streamingAssetsPath, "unitName.txt");

        // The whole file text is used unchanged, including any trailing newline; without the file
        // the previous unitName stays.
        if (File.Exists(checkPath)) {
            string rawUnitName = File.ReadAllText(checkPath);

            unitName = rawUnitName;
        }

    }


    // 获取比赛分组
    private void GetRaceGroup(GetRaceGroupEvent e)
    {
        // The override file is re-read on each lookup, and the later login reuses the same field,
        // so the lookup must run first for the file's name to reach the login.
        CheckLocalUnitNameSetting();
        HTTPRequest get = HTTPRequest.CreatePost(API_URL_GetRaceGroup, GetRaceGroupCallback);
        get.AddHeader("Content-Type", "application/json");
        GetRaceGroupParas paras = new GetRaceGroupParas();
        paras.unitName = unitName;
        get.UploadSettings.UploadStream = new JSonDataStream<GetRaceGroupParas>(paras);
        get.Send();
    }

    // 获取比赛分组 回调
    private void GetRaceGroupCallback(HTTPRequest req, HTTPResponse resp)
    {
        if (req.State == HTTPRequestStates.Finished)
        {
            HTTPResponse response = req.Response;
            if (response.StatusCode == 200)
            {
                JsonData jd = JsonMapper.ToObject(response.DataAsText);

                InitRaceGroupEvent e = new InitRaceGroupEvent();
                // Group names are added in the order the server lists them, and the published
                // event carries them all at once.
                foreach (JsonData item in jd["data"])
                {
                    e.RaceGroups.Add(item["name"].ToString());
                }
                EventManager.Instance.GetBroker<InitRaceGroupEvent>().Publish(e);
            }
            else
            {
                Logger.Error("APIManager", response.Message);
            }
        }
        else
        {
            Logger.Error("APIManager", "获取比赛分组失败");
        }
    }

    private void LoginRace(LoginRaceEvent e)
    {
        HTTPRequest get = HTTPRequest.CreatePost(API_URL_LoginRace, LoginRaceCallback);
        get.AddHeader("Content-Type", "application/json");
        LoginParams lp = new LoginParams();
        lp.username = e.username;
        lp.groupName = e.groupName;
        lp.unitName = unitName;
        bool isVR = UIManage.isVR;
        // The plan download maps the same flag differently, to "2" for VR and "1" otherwise.
        int type = isVR == true ? 3 : 2;
        lp.type = type;
        get.UploadSettings.UploadStream = new JSonDataStream<LoginParams>(lp);

        get.Send();
    }

    private void LoginRaceCallback(HTTPRequest req, HTTPResponse resp)
    {
        if (req.State == HTTPRequestStates.Finished)
        {
            HTTPResponse response = req.Response;
            if (response.StatusCode == 200)
            {
                JsonData jd = JsonMapper.ToObject(response.DataAsText);
                // Missing keys or unparsable ids inside this block land in the catch, which
                // reports the HTTP message instead of the server's msg.
                try
                {
                    string msg = jd["msg"].ToString();
                    // Only this exact message counts as success; any other msg is passed back
                    // through the login result event as the failure text.
                    if (msg == "操作成功")
                    {
                        token = jd["token"].ToString();
                        AppMain.Instance.newToken = token;
                        AppMain.Instance.groupId = long.Parse(jd["groupId"].ToString());
                        AppMain.Instance.userId = long.Parse(jd["userId"].ToString());
                        AppMain.Instance.userName = jd["realName"].ToString();
                        AppMain.Instance.unitName = jd["unitName"].ToString();

                        // Success is not reported yet; the success event is published only after
                        // all images are saved.
                        DownloadAllResPre();
                    }
                    else
                    {
                        ReturnLoginResultEvent e = new ReturnLoginResultEvent(msg);
                        EventManager.Instance.GetBroker<ReturnLoginResultEvent>().Publish(e);
                    }
                }
                catch
                {
                    Logger.Error("APIManager", "登录请求失败");
                    ReturnLoginResultEvent e = new ReturnLoginResultEvent(response.Message);
                    EventManager.Instance.GetBroker<ReturnLoginResultEvent>().Publish(e);
                }
            }
            else
            {
                Logger.Error("APIManager", response.Message);
                ReturnLoginResultEvent e = new ReturnLoginResultEvent(response.Message);
                EventManager.Instance.GetBroker<ReturnLoginResultEvent>().Publish(e);
            }
        }
        else
        {
            Logger.Error("APIManager", "登录请求失败");
            ReturnLoginResultEvent e = new ReturnLoginResultEvent("登录请求失败");
            EventManager.Instance.GetBroker<ReturnLoginResultEvent>().Publish(e);
        }
    }

    private void UploadResult(UploadResultEvent e)
    {
        HTTPRequest get = HTTPRequest.CreatePost(API_URL_UploadResult, UploadResultCallback);
        get.AddHeader("Content-Type", "application/json");
        // token comes from the login callback; before a login it is null and the header carries
        // only the prefix.
        get.AddHeader("Authorization", "Bearer " + token);
        get.AddHeader("userType", "client");

        get.UploadSettings.UploadStream = new JSonDataStream<PlaneUploadData>(e.Data);
        get.Send();
    }

    // 上传处理结果 回调
    private void UploadResultCallback(HTTPRequest req, HTTPResponse resp)
    {
        if (req.State == HTTPRequestStates.Finished)
        {
            HTTPResponse response = req.Response;
            if (response.StatusCode == 200)
            {
                JsonData jd = JsonMapper.ToObject(response.DataAsText);
                // The server's data field is kept on AppMain as the id of the stored result.
                AppMain.Instance.resultId = long.Parse(jd["data"].ToString());
            }
            else
            {
                Logger.Error("APIManager", response.Message);
            }
        }
        else
        {
            Logger.Error("APIManager", "上传请求失败");
        }
    }

    // 下载所有资源
    private void DownloadAllResPre()
    {
        // Each attempt, retries included, counts from zero so that only saves from this attempt
        // add up to MaxDownloadCount.
        currentDownloadCount = 0;
        HTTPRequest get = HTTPRequest.CreatePost(API_URL_DownloadAllRes, DownloadAllResCallback);
        get.AddHeader("Content-Type", "application/json");

        get.AddHeader("Authorization", "Bearer " + token);
        get.AddHeader("userType", "client");
        string type = UIManage.isVR == false ? "1" : "2";
        DownloadParam param = new DownloadParam();
        param.type = type;
        get.UploadSettings.UploadStream = new JSonDataStream<DownloadParam>(param);


        get.Send();
    }

    // 下载所有资源 回调
    private void DownloadAllResCallback(HTTPRequest req, HTTPResponse resp)
    {
        if (req.State == HTTPRequestStates.Finished)
        {
            HTTPResponse response = req.Response;
            if (response.StatusCode == 200)
            {
                JsonData jd = JsonMapper.ToObject(response.DataAsText);

                // The three settings are written as raw JSON text, overwriting the files from any
                // earlier attempt.
                string aircraftInfo = jd["data"]["planInfo"].ToString();
                WriteJsonFile("currentAircraft.json", aircraftInfo);

                string totalSetting = jd["data"]["totalSetting"].ToString();
                WriteJsonFile("totalSetting.json", totalSetting);

                string trainSetting = jd["data"]["trainSetting"].ToString();

                WriteJsonFile("currentPracticeSetting.json", trainSetting);

                int id_forNewUUID = int.Parse(jd["data"]["id"].ToString());

                NewUUID theUUID = new NewUUID();
                theUUID.username = AppMain.Instance.userName;
                theUUID.id = id_forNewUUID;
                theUUID.token = token;

                // Only username, id and token come from the login and the response; the remaining
                // fields are fixed values.
                theUUID.userId = 0;
                theUUID.uuid = null;
                theUUID.phone = null;

                theUUID.isVR = false;

                string json = JsonMapper.ToJson(theUUID);

                WriteJsonFile("uuId.json", json);
                // The preview request starts before the textures and counts toward the same total.
                DownloadPreviewImg(ServerURL + jd["data"]["previewPic"]?.ToString());

                string[] aircraftNames = jd["data"]["attachPic"].ToString().Split(',');
                // Captured once so every texture callback of this batch compares against the same
                // round.
                int round = downloadRound;

                for (int i = 0; i < aircraftNames.Length; i++)
                {
                    HTTPRequest newPng = HTTPRequest.CreateGet(ServerURL + aircraftNames[i], (p, q) =>
                    {
                        if (p.State == HTTPRequestStates.Finished)
                        {
                            HTTPResponse qResponse = p.Response;
                            if (qResponse.StatusCode == 200)
                            {
                                byte[] data = qResponse.Data;
                                // The save name is the second '_'-separated piece of the full URI;
                                // for example, a URI ending in plane_front saves as
                                // AircraftTexture/front.png.
                                string position = p.Uri.ToString().Split('_')[1];

                                string savePath = Path.Combine(Application.streamingAssetsPath, "AircraftTexture/" + position + ".png");

                                // Rejects names that resolve outside AircraftTexture, such as one
                                // containing ..; such an image is neither saved nor counted.
                                if (!IsInsideFolder(Path.Combine(Application.streamingAssetsPath, "AircraftTexture"), savePath))
                                {
                                    Logger.Error("APIManager", "资源路径无效");
                                    return;
                                }

                                SavePng(savePath, data);
                                // The file is already written, but a callback from a stale round
                                // does not count toward the current total.
                                if (round != downloadRound) return;
                                currentDownloadCount++;
                                CheckToJumpScene();
                            }
                            else
                            {
                                Logger.Error("APIManager", qResponse.Message);
                                // Only the first failure in a round bumps the counter and
                                // schedules a retry; later failures from the same batch see a
                                // changed round and stop.
                                if (round != downloadRound) return;
                                downloadRound++;
                                RecallDownloadAllResPre();
                            }
                        }
                        else
                        {
                            Logger.Error("APIManager", "资源请求失败");
                            if (round != downloadRound) return;
                            downloadRound++;
                            RecallDownloadAllResPre();
                        }
                    });
                    newPng.Send();
                }
            }
            else
            {
                Logger.Error("APIManager", response.Message);
                // A failed plan request retries without changing the round, since no image
                // requests were started for it.
                RecallDownloadAllResPre();
            }
        }
        else
        {
            Logger.Error("APIManager", "资源请求失败");
            RecallDownloadAllResPre();
        }
    }

    /// <summary>
    /// The caller does not wait for this; after 5000 ms the whole plan download starts over,
    /// rewriting the JSON files and fetching every image again.
    /// </summary>
    async void RecallDownloadAllResPre()
    {
        await UniTask.Delay(5000);
        DownloadAllResPre();
    }


    private void WriteJsonFile(string filename, string content)
    {
        // Overwrites any existing file of the same name, so the StreamingAssets folder must be
        // writable where the app runs.
        File.WriteAllText(Path.Combine(Application.streamingAssetsPath, filename), content);
    }

    private void DownloadPreviewImg(string url)
    {
        // The wrapper drops the whole callback for a stale round, so an old preview is neither
        // saved nor counted.
        int round = downloadRound;
        HTTPRequest newPng = HTTPRequest.CreateGet(url, (p, q) =>
        {
            if (round == downloadRound) DownloadPreviewImgCallback(p, q);
        });
        newPng.Send();
    }

    private void DownloadPreviewImgCallback(HTTPRequest req, HTTPResponse resp)
    {
        if (req.State == HTTPRequestStates.Finished)
        {
            HTTPResponse response = req.Response;
            if (response.StatusCode == 200)
            {
                byte[] data = response.Data;
                string savePath = Path.Combine(Application.streamingAssetsPath, "shot.png");
                SavePng(savePath, data);
                currentDownloadCount++;
                CheckToJumpScene();
            }
            else
            {
                Logger.Error("APIManager", response.Message);
                // Bumping the round here makes the texture callbacks of the same batch stop before
                // the retry begins.
                downloadRound++;
                RecallDownloadAllResPre();
            }
        }
        else
        {
            Logger.Error("APIManager", "截图请求失败");
            downloadRound++;
            RecallDownloadAllResPre();
        }
    }

    void SavePng(string path, byte[] data)
    {
        File.WriteAllBytes(path, data);
    }

    private static bool IsInsideFolder(string folder, string path)
    {
        // The appended separator keeps a sibling folder such as AircraftTextureX from passing the
        // prefix test, and the comparison ignores case.
        string baseDir = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(path);
        return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
    }

    void CheckToJumpScene()
    {
        // Because only equality fires, the event and scene load happen once per round; the count
        // resets on the next attempt.
        if (currentDownloadCount == MaxDownloadCount)
        {
            ReturnLoginResultEvent e = new ReturnLoginResultEvent("登录成功且资源下载完毕");
            EventManager.Instance.GetBroker<ReturnLoginResultEvent>().Publish(e);
            // Needs a LoadSceneManage component on the same GameObject.
            GetComponent<LoadSceneManage>().loadingScene("StartMenu2D");
        }
    }

    // 上传处理结果 给其他人使用
    private void UploadDataForOther()
    {
        HTTPRequest get = HTTPRequest.CreatePost(API_URL_UploadDataForOther, UploadDataForOtherCallback);

        get.AddHeader("Authorization", "Bearer " + token);
        get.AddHeader("userType", "client");

        var multipartForm = new MultipartFormDataStream();

        var totalSettingFi = new FileInfo(Path.Combine(Application.streamingAssetsPath, "totalSetting.json"));
        if (totalSettingFi.Exists)
            multipartForm.AddStreamField("total", totalSettingFi.OpenRead());

        // The setting field is the single entry at practicesSettingListID in
        // currentPracticeSettingList.json, re-serialized with Newtonsoft.
        string settingJsonstr = Newtonsoft.Json.JsonConvert.SerializeObject(Newtonsoft.Json.JsonConvert.DeserializeObject<CurrentPracticeSettingList>(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "currentPracticeSettingList.json"))).List[AppMain.Instance.practicesSettingListID]);
        multipartForm.AddField("setting", settingJsonstr);


        // shot.png is the preview saved by the download step, sent with the user's name as its
        // file name.
        multipartForm.AddStreamField("attachFile", File.OpenRead(Path.Combine(Application.streamingAssetsPath, "shot.png")), AppMain.Instance.userName, "image/png");

        var multipleFilesFd = new DirectoryInfo(Path.Combine(Application.streamingAssetsPath, "AircraftTexture"));
        if (multipleFilesFd.Exists)
        {
            foreach (var aircraftPngFile in multipleFilesFd.GetFiles())
            {
                // Every file currently in AircraftTexture is attached under the same multipleFiles
                // field name.
                multipartForm.AddStreamField("multipleFiles", File.OpenRead(aircraftPngFile.FullName), aircraftPngFile.Name, "application/octet-stream");
            }
        }
        get.UploadSettings.UploadStream = multipartForm;

        get.Send();
    }

    // 上传处理结果 给其他人使用 回调
    private void UploadDataForOtherCallback(HTTPRequest req, HTTPResponse resp)
    {
        if (req.State == HTTPRequestStates.Finished)
        {
            HTTPResponse response = req.Response;
            if (response.StatusCode == 200)
            {
                string rawData = response.DataAsText;
                JsonData jd = JsonMapper.ToObject(rawData);
            }
            else
            {
                Logger.Error("APIManager", response.Message);
            }
        }
        else
        {
            Logger.Error("APIManager", "上传数据请求失败");
        }
    }


    private void OnDestroy()
    {
        // Disposing ends each subscription so events stop reaching this destroyed component; the
        // null checks cover a component whose Start never ran.
        _loginRaceEventBroker?.Dispose();
        _getRaceGroupEventBroker?.Dispose();
        _uploadResultEventBroker?.Dispose();
    }
}
