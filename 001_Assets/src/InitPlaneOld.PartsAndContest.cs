/*
 * Activates the chosen aircraft parts, checks that paired parts mirror each other, and downloads
 * textures onto the parts. It also drives the contest countdown and saves results when the player
 * submits. ShowPlanePart turns on a part from planeProtoTypes, and from planeProtoTypesCopy when
 * that list exists, and stores it in the shared PlaneBody/LeftWing/Tail fields that isBalaceWing
 * and isBalaceTail read. Downloads run one at a time: LoadTexture queues a coroutine starter in
 * _downLoadAction, checkDownloadquene runs the head only while isDownLoad is false, and
 * StartLoadTexture removes the head and starts the next one when it finishes. The contest timer
 * listens to ContestTimerManager events. Submitting writes JSON files to StreamingAssets, then
 * posts the grade or loads the next scene.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using static StaticHolder;

public partial class InitPlaneOld : MonoBehaviour
{

    /// <summary>
    /// Indexed by the part index given to ShowPlanePart and by pathIndex 0–3 in StartLoadTexture.
    /// Each entry exposes body, wing and tail transforms.
    /// </summary>
    public List<PlaneProtoType> planeProtoTypes = new List<PlaneProtoType>();
    /// <summary>
    /// ShowPlanePart activates the same index here whenever this list is non-null, so a non-null
    /// list needs an entry for every index it is asked to show.
    /// </summary>
    public List<PlaneProtoType> planeProtoTypesCopy = new List<PlaneProtoType>();
    public List<AudioClip> AudioClips = new List<AudioClip>();
    public int selectSlotIndex = 1;
    public float rawprecentCoef = 0.6f;
    public float rawprecentCoef1 = 0.6f;

    public int screenshotWidth = 256;
    public int screenshotHeight = 256;
    public List<Text> aircraftInfoTextList = new List<Text>();
    public List<TMPro.TextMeshProUGUI> placeHolderList = new List<TMPro.TextMeshProUGUI>();

    public float minLandingHeight = 2000f;

    public float judgeLandingValueHeight = 1.2f;

    public List<GameObject> manageModeOpenList = new List<GameObject>();


    public List<Material> lanGanMaterailList = new List<Material>();
    public List<Material> T1List = new List<Material>();
    public List<Material> T2List = new List<Material>();
    public List<Material> groundMaterialList = new List<Material>();
    public List<Material> cityMaterialList = new List<Material>();
    public List<Material> paodaoMaterialList = new List<Material>();

    public float chordFact = 1.2f;

    /// ai 赋值参数 1-1000
    //左机翼
    public static float precentUpCoef1 = Mathf.Clamp01(1f);
    //右机翼
    public static float precentUpCoef2 = Mathf.Clamp01(1f);
    //左平尾
    public static float precentUpCoef3 = Mathf.Clamp01(1f);
    //右平尾
    public static float precentUpCoef4 = Mathf.Clamp01(1f);
    //机身左右
    public static float precentCoef = Mathf.Clamp01(1f);
    /// <summary>
    /// Mathf.Clamp01(1f) yields 1, so this and the neighbouring coefficients all start at 1. The
    /// clamp runs only at initialisation, so later assignments are not limited to 0–1. Being
    /// static, they are shared by every InitPlaneOld rather than held per component.
    /// </summary>
    public static float precentCoef1 = Mathf.Clamp01(1f);
    public static float precentCoefa = Mathf.Clamp01(1f);
    public static float precentCoefb = Mathf.Clamp01(1f);
    //垂尾upcoef
    public static float precentCoefc = Mathf.Clamp01(1f);
    public static float precentCoefd = Mathf.Clamp01(1f);
    //14飞机高度对升力的影响
    public static float heightCoef2 = 450;
    //23飞机起飞高度判断可离地范围
    public static float distanceCoef1 = 1000f;
    //飞机落地高度判断范围
    public static float distanceCoef2 = 1000f;
    //动力1档推力
    public static float lowPowerCoef = 7000f;
    //动力2档推力
    public static float mediumPowerCoef = 12000f;
    //动力3档推力
    public static float highPowerCoef = 18000f;
    /// <summary>
    /// A thrust value above the third tier's 18000.
    /// </summary>
    public static float highestPowerCoef = 30000f;
    //阻力系数
    public static float DragCoef3 = 0.025f;
    public static float speedCoef4 = 59;
    //爬升角度
    public static float climbAngle = 15f;
    public static float landingGCoef5 = 0.5f;
    //决定飞机落地姿态的高度值(测试过最低为15f)
    public static float landingHeightCoef = 15f;
    //决定飞机落地姿态的角度值（测试过最低为6°）；
    public static float landingAngleCoef = 6f;
    //降落时候是否有推力
    public static float landingThrustCoef = 0;
    /// <summary>
    /// Four separate static weight values, shared across instances like the coefficients above.
    /// </summary>
    public static float a1Addweight = 2.5f;
    public static float a2Addweight = 2.06f;
    public static float a3Addweight = 2.1f;
    public static float a4Addweight = 1.9f;
    //机翼密度
    public static float densityCoef = 350f;
    //降落抵抗力
    public static float landingHeight = 0.2f;
    //下降阻力系数
    public static float tailCoef = 2f;
    //升力差参数
    public static float precentCoef11 = 0f;

    public static float precentCoef12 = 0f;

    //左机翼展弦比
    public static float totalAspectRatioL = 2.1f;
    //右机翼展弦比
    public static float totalAspectRatioR = 2.1f;



    //记录飞机时间码
    List<string> aircraftRotationLogs = new List<string>();

    /// <summary>
    /// 实验室模式 Windward Sorting Experimental
    /// </summary>
    private static readonly string[] WindTunnelItemLabels = new[]
          {
                            "滑跑距离", "滑跑偏离角度", "爬升时间", "爬升偏离角度", "航迹偏离角度",
                            "飞行姿态滚转角度", "飞行时间", "飞行高度", "降落时间", "降落角度",
                            "飞机过载值", "接地角度", "降落距离"
                        };

    // 检测机翼是否平衡（对称性）
    public bool isBalaceWing()
    {
        // The body is read first because its x position is the extra argument for both wing reads.
        // The body's rotation and scale are not used after this.
        GetTramsformParameter(PlaneBody.transform, out Vector3 bodyPos, out Vector3 bodyRot, out Vector3 bodyScale, 0);
        GetTramsformParameter(LeftWing.transform, out Vector3 leftWingPos, out Vector3 leftWingRot, out Vector3 leftWingScale, bodyPos.x);
        GetTramsformParameter(RightWing.transform, out Vector3 rightWingPos, out Vector3 rightWingRot, out Vector3 rightWingScale, bodyPos.x);


        //左右机翼X轴位置镜像
        if (leftWingPos.x == -rightWingPos.x
             && leftWingPos.y == rightWingPos.y
             && leftWingPos.z == rightWingPos.z
             && leftWingRot.x == -rightWingRot.x
             && leftWingRot.y == -rightWingRot.y
             && leftWingRot.z == rightWingRot.z
             && leftWingScale.x == rightWingScale.x
             && leftWingScale.y == rightWingScale.y
             && leftWingScale.z == rightWingScale.z)
        {
            // Reached only when position x and rotation x and y are exact negatives of each other
            // and the other six components are exactly equal. Left x −1.5 against right x 1.5
            // passes; against 1.5000001 it fails, because no tolerance is applied.
            return true;
        }
        return false;
    }
    // 检测尾翼是否平衡（对称性）
    public bool isBalaceTail()
    {
        // Same mirror test as isBalaceWing, applied to the two horizontal tail halves. The local
        // names still say wing.
        GetTramsformParameter(PlaneBody.transform, out Vector3 bodyPos, out Vector3 bodyRot, out Vector3 bodyScale, 0);
        GetTramsformParameter(Tail_H_L.transform, out Vector3 leftWingPos, out Vector3 leftWingRot, out Vector3 leftWingScale, bodyPos.x);
        GetTramsformParameter(Tail_H_R.transform, out Vector3 rightWingPos, out Vector3 rightWingRot, out Vector3 rightWingScale, bodyPos.x);

        //左右机翼X轴位置镜像
        if (leftWingPos.x == -rightWingPos.x
             && leftWingPos.y == rightWingPos.y
             && leftWingPos.z == rightWingPos.z
             && leftWingRot.x == -rightWingRot.x
             && leftWingRot.y == -rightWingRot.y
             && leftWingRot.z == rightWingRot.z
             && leftWingScale.x == rightWingScale.x
             && leftWingScale.y == rightWingScale.y
             && leftWingScale.z == rightWingScale.z)
        {
            return true;
        }
        return false;
    }



    /// <summary>
    /// 组成飞机
    /// </summary>
    // 显示指定部件并绑定相关逻辑
    private void ShowPlanePart(int index, PlaneUnitType put)
    {
        // A negative index means nothing is shown. Indices past the end of the list are not
        // checked here.
        if (index < 0) return;
        if (put == PlaneUnitType.Body)
        {
            // The chosen part is only activated. Nothing in this method hides a previously shown
            // part.
            planeProtoTypes[index].PlaneBody.gameObject.SetActive(true);
            // The propeller lookup that follows goes through GameObject.Find("InitPlaneObject")
            // and reads that component's PlaneBody. It matches this field only when this component
            // is the one on that object, and it needs a child named "螺旋桨" with a Rotator.
            PlaneBody = planeProtoTypes[index].PlaneBody.gameObject;
            // 绑定螺旋桨
            airplaneController.propeller = GameObject.Find("InitPlaneObject").GetComponent<InitPlaneOld>().PlaneBody.transform.Find("螺旋桨").GetComponent<Rotator>();
            // When the copy list exists, the propeller binding is assigned again from the copy
            // body. The controller therefore ends up holding the copy's Rotator, not the primary
            // one.
            if (planeProtoTypesCopy != null)
            {
                planeProtoTypesCopy[index].PlaneBody.gameObject.SetActive(true);
                PlaneBodyCopy = planeProtoTypesCopy[index].PlaneBody.gameObject;
                // 绑定螺旋桨
                airplaneController.propeller = GameObject.Find("InitPlaneObject").GetComponent<InitPlaneOld>().PlaneBodyCopy.transform.Find("螺旋桨").GetComponent<Rotator>();
            }
        }
        else if (put == PlaneUnitType.LeftWing)
        {
            // Each remaining branch repeats the pattern: activate the part, record it in the
            // shared field, then do the same for the copy when present. A PlaneUnitType not
            // matched by any branch has no effect.
            planeProtoTypes[index].LeftWing.gameObject.SetActive(true);
            LeftWing = planeProtoTypes[index].LeftWing.gameObject;
            if (planeProtoTypesCopy != null)
            {
                planeProtoTypesCopy[index].LeftWing.gameObject.SetActive(true);
                LeftWingCopy = planeProtoTypesCopy[index].LeftWing.gameObject;
            }
        }
        else if (put == PlaneUnitType.RightWing)
        {
            planeProtoTypes[index].RightWing.gameObject.SetActive(true);
            RightWing = planeProtoTypes[index].RightWing.gameObject;
            if (planeProtoTypesCopy != null)
            {
                planeProtoTypesCopy[index].RightWing.gameObject.SetActive(true);
                RightWingCopy = planeProtoTypesCopy[index].RightWing.gameObject;
            }
        }

        else if (put == PlaneUnitType.Tail_H_L)
        {
            planeProtoTypes[index].Tail_H_L.gameObject.SetActive(true);
            Tail_H_L = planeProtoTypes[index].Tail_H_L.gameObject;
            if (planeProtoTypesCopy != null)
            {
                planeProtoTypesCopy[index].Tail_H_L.gameObject.SetActive(true);
                Tail_H_LCopy = planeProtoTypesCopy[index].Tail_H_L.gameObject;
            }
        }

        else if (put == PlaneUnitType.Tail_H_R)
        {
            planeProtoTypes[index].Tail_H_R.gameObject.SetActive(true);
            Tail_H_R = planeProtoTypes[index].Tail_H_R.gameObject;
            if (planeProtoTypesCopy != null)
            {
                planeProtoTypesCopy[index].Tail_H_R.gameObject.SetActive(true);
                Tail_H_RCopy = planeProtoTypesCopy[index].Tail_H_R.gameObject;
            }
        }
        else if (put == PlaneUnitType.Tail_V)
        {
            planeProtoTypes[index].Tail_V.gameObject.SetActive(true);
            Tail_V = planeProtoTypes[index].Tail_V.gameObject;
            if (planeProtoTypesCopy != null)
            {
                planeProtoTypesCopy[index].Tail_V.gameObject.SetActive(true);
                Tail_VCopy = planeProtoTypesCopy[index].Tail_V.gameObject;
            }
        }
    }
    // 设置部件材质贴图
    private void SetMeshTexture(PlaneProtoType _ProtoTypeRoot, Texture2D texture2D, PlaneProtoType _ProtoTypeRootCopy = null)
    {
        // Writing through .material gives each renderer its own material instance, so this texture
        // does not spread to other objects using the same material asset.
        _ProtoTypeRoot.PlaneBody.GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.LeftWing.GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        // The child indices fix the expected hierarchy. Wings and horizontal tails need a renderer
        // on child 0 and on the first child of child 1; the vertical tail needs one directly on
        // children 0 and 1. A prefab laid out differently throws here.
        _ProtoTypeRoot.LeftWing.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.LeftWing.GetChild(1).GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.RightWing.GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.RightWing.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.RightWing.GetChild(1).GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.Tail_H_L.GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.Tail_H_R.GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.Tail_H_L.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.Tail_H_L.GetChild(1).GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.Tail_H_R.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.Tail_H_R.GetChild(1).GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.Tail_V.GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.Tail_V.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.Tail_V.GetChild(1).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        // The copy is optional. StartLoadTexture never passes it, so downloaded textures reach
        // only the primary prototypes.
        if (_ProtoTypeRootCopy != null)
        {
            _ProtoTypeRootCopy.PlaneBody.GetComponent<MeshRenderer>().material.mainTexture = texture2D;
            _ProtoTypeRootCopy.LeftWing.GetComponent<MeshRenderer>().material.mainTexture = texture2D;
            _ProtoTypeRootCopy.LeftWing.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
            _ProtoTypeRootCopy.LeftWing.GetChild(1).GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
            _ProtoTypeRootCopy.RightWing.GetComponent<MeshRenderer>().material.mainTexture = texture2D;
            _ProtoTypeRootCopy.RightWing.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
            _ProtoTypeRootCopy.RightWing.GetChild(1).GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
            _ProtoTypeRootCopy.Tail_H_L.GetComponent<MeshRenderer>().material.mainTexture = texture2D;
            _ProtoTypeRootCopy.Tail_H_R.GetComponent<MeshRenderer>().material.mainTexture = texture2D;
            _ProtoTypeRootCopy.Tail_H_L.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
            _ProtoTypeRootCopy.Tail_H_L.GetChild(1).GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
            _ProtoTypeRootCopy.Tail_H_R.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
            _ProtoTypeRootCopy.Tail_H_R.GetChild(1).GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
            _ProtoTypeRootCopy.Tail_V.GetComponent<MeshRenderer>().material.mainTexture = texture2D;
            _ProtoTypeRootCopy.Tail_V.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
            _ProtoTypeRootCopy.Tail_V.GetChild(1).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        }
    }
    // 返回主编辑场景
    private void OnGoBackToEditor()
    {
    }

    //Vector3 计算最大值
    private float getMaxVectorValue(Vector3 v)
    {
        // Starts from x and replaces it only with a strictly larger component, so (1, 3, 2) gives
        // 3 and (4, 4, 1) keeps x.
        float _max = v.x;
        if (_max < v.y) { _max = v.y; }
        if (_max < v.z) { _max = v.z; }
        return _max;
    }

    // 加载贴图资源
    public void LoadTexture(string url, int pathIndex)
    {
        // A null or empty url queues nothing.
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        // Only a starter lambda is queued. The download begins when checkDownloadquene invokes the
        // head entry, and this method does not call it.
        _downLoadAction.Add(() => StartCoroutine(StartLoadTexture(url, pathIndex)));
    }


    /// <summary>
    /// 加载贴图
    /// </summary>
    //下载url中的图片
    private IEnumerator StartLoadTexture(string url, int pathIndex)
    {
        //创建下载源
        UnityWebRequest request;
        //判断是否为图片
        if (url.Contains(".png") || url.Contains(".jpg"))   //从网络中下载图片并以Texture2D形式保存
        {
            // Placeholder that is replaced only on a successful response.
            Texture2D texture2D = new Texture2D(64, 64);
            request = UnityWebRequestTexture.GetTexture(url);
            yield return request.SendWebRequest();
            // A failed request is only logged. The queue still advances at the end of the
            // coroutine.
            if (request.isHttpError || request.isNetworkError)
            {
                UnityEngine.Debug.Log(request.error);
            }
            else
            {
                texture2D = ((DownloadHandlerTexture)request.downloadHandler).texture;
                // pathIndex selects both the TexturesList slot and the prototype to retexture. A
                // value outside 0–3 still downloads, but the texture is discarded.
                if (pathIndex == 0)
                {
                    TexturesList[0] = texture2D;
                    SetMeshTexture(planeProtoTypes[0], texture2D);
                }
                else if (pathIndex == 1)
                {
                    SetMeshTexture(planeProtoTypes[1], TexturesList[1] = texture2D);
                }
                else if (pathIndex == 2)
                {
                    SetMeshTexture(planeProtoTypes[2], TexturesList[2] = texture2D);
                }
                else if (pathIndex == 3)
                {
                    SetMeshTexture(planeProtoTypes[3], TexturesList[3] = texture2D);
                }
            }
        }

        // Runs for every outcome, including a url with no ".png" or ".jpg" substring (which skips
        // the request), a failure, or a success. It removes the head entry, assuming this
        // coroutine was started from that head. Clearing isDownLoad then lets checkDownloadquene
        // start the next entry.
        _downLoadAction.RemoveAt(0);
        isDownLoad = false;
        checkDownloadquene();
    }

    private void checkDownloadquene()
    {
        // isDownLoad is set before the head runs, so a second call while a download is in flight
        // does nothing. The next download is started from the end of StartLoadTexture.
        if (!isDownLoad && _downLoadAction.Count > 0)
        {
            isDownLoad = true;
            _downLoadAction[0]();
        }
    }


    /// <summary>
    /// 拉力和训练页面初始化计时器
    /// </summary>
    private void InitializeContestTimer()
    {
        print("InitializeContestTimer");
        // 显示倒计时面板
        if (ContestTimerPanel != null)
        {
            ContestTimerPanel.SetActive(true);
        }

        // 直接从ContestTimerManager获取时间信息，不再从PlayerPrefs读取
        var timerManager = ContestTimerManager.Instance;
        // The timer is resumed before the handlers below are attached.
        timerManager.ResumeTimer();

        // 订阅计时器事件
        timerManager.OnTimerUpdate += OnTimerUpdate;
        // OnTimerExpired is subscribed here and may also be called directly below when no time is
        // left.
        timerManager.OnTimerExpired += OnTimerExpired;

        // 如果计时器已停止（剩余时间为0），则手动调用超时处理
        if (timerManager != null && timerManager.RemainingTime <= 0f)
        {
            // 计时器已经超时，手动调用超时处理
            if (ContestTimerText != null)
            {
                // With no time remaining, the display is set to its final red 00:00 state here,
                // and the expiry handler runs at once instead of waiting for an event.
                ContestTimerText.text = "00:00";
                ContestTimerText.color = Color.red;
            }
            if (ContestTimerImage != null && netManager != null && netManager.practiceSettings != null)
            {
                // The fill is cleared only under the same conditions that OnTimerUpdate uses for
                // its progress fill.
                ContestTimerImage.fillAmount = 0f;
            }
            OnTimerExpired();
        }

        // 初始化提交按钮
        if (ContestSubmitBtn != null)
        {
            ContestSubmitBtn.gameObject.SetActive(true);
            // Clearing listeners first keeps repeated initialisation from stacking several submit
            // handlers on the button.
            ContestSubmitBtn.onClick.RemoveAllListeners();
            ContestSubmitBtn.onClick.AddListener(() =>
            {
                SaveAircraftGradeAndExit();
            });
        }
    }

    /// <summary>
    /// 更新拉力比赛页面一级菜单计时器显示
    /// </summary>
    private void UpdateContestTimer()
    {
        // 比赛通用页面统一显示时间
        if (!NetworkManager.isContest || ContestTimerText == null)
        {
            // Only contest mode with a bound text updates. When the timer is not running, the text
            // keeps its last value.
            return;
        }
        var timerManager = ContestTimerManager.Instance;
        if (timerManager != null && timerManager.IsTimerRunning)
        {
            float remainingTime = timerManager.RemainingTime;
            if (remainingTime <= 0f)
            {
                // Zero or negative remaining time shows red 00:00 and skips formatting.
                ContestTimerText.text = "00:00";
                ContestTimerText.color = Color.red;
                return;
            }

            // 双重检查：确保计时器正在运行且有有效的时间数据
            if (timerManager.IsTimerRunning)
            {
                // Colour threshold: above 180 seconds is white, and 180 or below is red. So 181
                // shows white and 180 shows red.
                string t = timerManager.FormatTime(remainingTime);
                ContestTimerText.text = t;

                // 根据剩余时间改变文字颜色
                if (remainingTime <= 180f) // 最后3分钟
                {
                    ContestTimerText.color = Color.red;
                }
                else
                {
                    ContestTimerText.color = Color.white;
                }
            }
        }
    }

    /// <summary>
    /// 计时器更新回调
    /// </summary>
    /// <param name="remainingTime">剩余时间（秒）</param>
    private void OnTimerUpdate(float remainingTime)
    {
        // 更新倒计时图片（如果有配置）
        if (ContestTimerImage != null && netManager != null && netManager.practiceSettings != null)
        {
            // The fill is remaining time over the configured practice time. For example, 150 of
            // 600 seconds gives a fill of 0.25.
            float progress = remainingTime / netManager.practiceSettings.time;
            ContestTimerImage.fillAmount = progress;
        }

        // 更新倒计时文本
        if (ContestTimerText != null)
        {
            // Text uses the same formatter and the same 180-second red threshold as
            // UpdateContestTimer.
            var timerManager = ContestTimerManager.Instance;
            if (timerManager != null)
            {
                string timeText = timerManager.FormatTime(remainingTime);
                ContestTimerText.text = timeText;

                // 根据剩余时间改变文字颜色
                if (remainingTime <= 180f) // 最后3分钟
                {
                    ContestTimerText.color = Color.red;
                }
                else
                {
                    ContestTimerText.color = Color.white;
                }
            }
        }
    }

    /// <summary>
    /// 计时器超时回调
    /// </summary>
    private void OnTimerExpired()
    {
        // 禁用completePanel中的返回按钮
        if (completePanel != null)
        {
            // Buttons are found by child name. A missing child or a missing Button component is
            // skipped without error. The submit button is not touched, so submitting stays
            // possible after expiry.
            Transform backButtonTransform = completePanel.transform.Find("BackToEditor");

            if (backButtonTransform != null)
            {
                Button backButton = backButtonTransform.GetComponent<Button>();
                if (backButton != null)
                {
                    backButton.interactable = false;
                }
            }


            // The second back button is looked up only for the two ProjectX project variants.
            if (StaticHolder.projectEnum == ProjectEnum.Work_ProjectX || StaticHolder.projectEnum == ProjectEnum.Work_ProjectX_Simple)
            {
                Transform backButton_1Transform = completePanel.transform.Find("BackToEditor_1");

                if (backButton_1Transform != null)
                {
                    Button backButton_1 = backButton_1Transform.GetComponent<Button>();
                    if (backButton_1 != null)
                    {
                        backButton_1.interactable = false;
                    }
                }
            }

        }

        // 禁用confirmExitPanel中的Exit按钮
        if (confirmExitPanel != null)
        {
            // The confirm-exit panel's Exit button is disabled the same way, by name lookup.
            Transform exitButtonTransform = confirmExitPanel.transform.Find("Exit");

            if (exitButtonTransform != null)
            {
                Button exitButton = exitButtonTransform.GetComponent<Button>();
                if (exitButton != null)
                {
                    exitButton.interactable = false;
                }
            }
        }
    }

    /// <summary>
    /// 保存aircraftGrade并退出场景
    /// </summary>
    private void SaveAircraftGradeAndExit()
    {
        // Without a NetworkManager or a grade object, submitting does nothing.
        if (netManager != null && netManager.aircraftGrade != null)
        {
            // Any exception from timing, file writes, encoding, posting or scene loading is caught
            // and only logged. The scene then stays as it is.
            try
            {
                // 停止试飞时间计时器并计算试飞时间
                ContestTimerManager.Instance.EndTrialFlightTime();
                
                // 计算试飞时间：结束时间 - 开始时间
                float trialFlightTime = ContestTimerManager.Instance.trialFlightEndTime - ContestTimerManager.Instance.trialFlightStartTime;
                
                // 将试飞时间保存到netManager.aircraftGrade.trialFlightTime
                netManager.aircraftGrade.trialFlightTime = trialFlightTime.ToString("0.00");
                
                // Trial time is end minus start, read after EndTrialFlightTime has been called.
                // For example, start 12.5 and end 95.0 give "82.50". That string is set on the
                // grade before it is serialised here.
                string aircraftGradeJson = JsonConvert.SerializeObject(netManager.aircraftGrade);

                // 保存到文件
                string aircraftGradePath = Path.Combine(Application.streamingAssetsPath, "aircraftGrade.json");
                // Overwrites aircraftGrade.json in StreamingAssets on every submit.
                File.WriteAllText(aircraftGradePath, aircraftGradeJson, System.Text.Encoding.UTF8);
                Debug.Log($"已保存aircraftGrade到: {aircraftGradePath}");


                //保存当前飞机数据
                if (PlaneDataManager.Instance != null && PlaneDataManager.Instance._PlaneData != null)
                {

                    // The plane data is serialised with UnityTypeConverter added, while the grade
                    // above uses the default settings.
                    List<JsonConverter> converters = new List<JsonConverter>();
                    converters.Add(new UnityTypeConverter());
                    // 将原始 planeData 数据模型转化为Json串
                    string planeDataJson = JsonConvert.SerializeObject(PlaneDataManager.Instance._PlaneData, converters.ToArray());
                    string savePath = Path.Combine(Application.streamingAssetsPath, "currentAircraft.json");
                    // All four plane textures are PNG-encoded and handed off before the JSON is
                    // written. EncodeToPNG needs textures readable on the CPU.
                    PlaneDataSaveForFly.SaveToAircraftTexture(PlaneDataManager.Instance.planeTexture01.EncodeToPNG(), PlaneDataManager.Instance.planeTexture02.EncodeToPNG(), PlaneDataManager.Instance.planeTexture03.EncodeToPNG(), PlaneDataManager.Instance.planeTexture04.EncodeToPNG());
                    File.WriteAllText(savePath, planeDataJson, System.Text.Encoding.UTF8);
                    Debug.Log($"已保存currentAircraft到: {savePath}");
                }
                // A task of "-" takes the branch that posts the grade and returns to MainPage. Any
                // other value continues to StartMenu2D for the drive sequence.
                if (netManager.practiceSettings.task == "-")
                {
                    if (ContestTimerManager.Instance != null)
                    {
                        ContestTimerManager.Instance.DestroyInstance();
                    }

                    //拉力赛添加dlc码
                    if (NetworkManager.isDepartmentMode || NetworkManager.isProDLC)
                    {
                        // dlcCode is set after aircraftGrade.json was written, so it reaches only
                        // the posted grade, not that file.
                        netManager.aircraftGrade.dlcCode = StaticHolder.dlcCode;
                    }
                    else
                    {
                        netManager.aircraftGrade.dlcCode = "";
                    }

                    // The posted body is built with JsonUtility, not with the Newtonsoft
                    // serialiser used for the saved file.
                    print("netManager.aircraftGrade:" + JsonUtility.ToJson(netManager.aircraftGrade));
                    // The request coroutine starts before the scene change is requested.
                    StartCoroutine(Get(Adress.AddGradelist, JsonUtility.ToJson(netManager.aircraftGrade), 0));

                    SceneLoader.Instance.LoadScene("MainPage", GetImageIndexBySceneIndex(1));
                }
                else
                {
                    if (ContestTimerManager.Instance != null)
                    {
                        ContestTimerManager.Instance.DestroyInstance();
                    }
                    
                    // A second task of "-" means a single drive; anything else means two. The
                    // drive index always restarts at 1.
                    if (netManager.practiceSettings.task2 == "-")
                    {
                        StaticHolder.TotalDriveCount = 1;
                    }
                    else
                    {
                        StaticHolder.TotalDriveCount = 2;
                    }
                    StaticHolder.CurrentDriveIndex = 1;

                    SceneLoader.Instance.LoadScene(SceneEnum.StartMenu2D, GetImageIndexBySceneIndex(1));
                    RaceManage.isSubmitGrade = true;
                }

            }
            catch (Exception e)
            {
                Debug.LogError($"保存失败: {e.Message}");
            }
        }
    }



    /// <summary>
    /// Despite the name, this sends a POST whose body is the given string as UTF-8 JSON.
    /// </summary>
    public IEnumerator Get(string adress, string form, int numbers)
    {
        using (UnityWebRequest www = UnityWebRequest.Post(adress, form))
        {
            // The login and payment addresses are sent without the Authorization header; every
            // other address carries NetworkManager.token.
            if (adress != Adress.EditorProfessional_login && adress != Adress.EditorPersonal_login && adress != Adress.codePay)
            {
                www.SetRequestHeader("Authorization", NetworkManager.token);
            }


            // The buffer download handler and the raw upload handler replace the ones created by
            // UnityWebRequest.Post, so the form string is sent as-is rather than form-encoded.
            DownloadHandler downloadHandler = new DownloadHandlerBuffer();
            www.downloadHandler = downloadHandler;
            www.SetRequestHeader("userType", "client_professional");
            www.SetRequestHeader("content-type", "application/json;charset=UTF-8");

            byte[] postBytes = Encoding.UTF8.GetBytes(form);

            UploadHandler uploadHandler = new UploadHandlerRaw(postBytes);
            www.uploadHandler = uploadHandler;

            yield return www.SendWebRequest();

            // On failure, only the error and the address are printed, and DataChange is not
            // called.
            if (www.isNetworkError || www.isHttpError)
            {
                print(www.error + adress);
            }

            else
            {
                print(www.downloadHandler.text);
                // The numbers argument is passed through unchanged to DataChange.
                DataChange(adress, $"{www.downloadHandler.text}", numbers);
            }
        }
    }

    /// <summary>
    /// 记录飞机机身角度到CSV文件
    /// </summary>
    private void RecordAircraftRotation(string stageName)
    {
        // Without an aircraft, no row is recorded.
        if (airCraft == null)
        {
            return;
        }

        // 获取飞机机身角度
        Vector3 rotation = airCraft.transform.eulerAngles;
        Vector3 position = airCraft.transform.position;

        // 格式：stage,time,RotationX,RotationY,RotationZ,PosX,PosY,PosZ
        string record = $"{stageName},{totalTime},{rotation.x:F6},{rotation.y:F6},{rotation.z:F6},{position.x:F6},{position.y:F6},{position.z:F6}";
        // Each row matches the header written by SaveAircraftRotationLogs. Unity reports euler
        // angles in 0–360, so a slight left roll appears as about 359 rather than −1.
        aircraftRotationLogs.Add(record);
    }

    /// <summary>
    /// 保存飞机旋转数据到CSV文件
    /// </summary>
    private void SaveAircraftRotationLogs()
    {
        // An empty or null log writes no file.
        if (aircraftRotationLogs == null || aircraftRotationLogs.Count == 0)
        {
            return;
        }

        // 保存到StreamingAssets下的FlightLogs文件夹
        string flightLogsDir = Path.Combine(Application.streamingAssetsPath, "FlightLogs");
        if (!Directory.Exists(flightLogsDir))
        {
            Directory.CreateDirectory(flightLogsDir);
        }

        // The file name has one-second resolution, so two saves within the same second share a
        // path and the second one overwrites the first.
        string fileName = $"AircraftRotation_{DateTime.Now:yyyyMMdd_HHmmss}.csv";
        string filePath = Path.Combine(flightLogsDir, fileName);

        List<string> allRecords = new List<string>();
        allRecords.Add("stage,time,RotationX,RotationY,RotationZ,PosX,PosY,PosZ");
        allRecords.AddRange(aircraftRotationLogs);

        // The in-memory list is not cleared here, so a later save writes these rows again along
        // with newer ones.
        File.WriteAllLines(filePath, allRecords);
        UnityEngine.Debug.Log($"飞机旋转数据已保存: {filePath}");
    }




    /// <summary>
    /// Returns for AddGradelist and has no effect for any other address either.
    /// </summary>
    public void DataChange(string adress, string s, int numbers)
    {
        if (adress == Adress.AddGradelist)
        {
            return;
        }
    }

    /// <summary>
    /// [Serializable] lets JsonUtility and Unity serialise these public string fields.
    /// </summary>
    [Serializable]
    public class AIPlaneInfo
    {
        public string versionName;
        public string planInfo;
        public string resultInfo;
        public string version;
        public string rule;
    }

    /// <summary>
    /// A flat serializable record of part rotations, symmetry flags, and mass and area figures for
    /// one aircraft.
    /// </summary>
    [Serializable]
    public class AircraftParameters
    {
        // 1.翼和尾翼的左右的转角角度（6个参数）
        // 左机翼
        public float leftWingRotX;
        public float leftWingRotY;
        public float leftWingRotZ;

        // 右机翼
        public float rightWingRotX;
        public float rightWingRotY;
        public float rightWingRotZ;

        // 左平尾
        public float lefthTailRotX;
        public float lefthTailRotY;
        public float lefthTailRotZ;

        // 右平尾
        public float righthTailRotX;
        public float righthTailRotY;
        public float righthTailRotZ;

        // 垂尾（单体）
        public float vTailRotX;
        public float vTailRotY;
        public float vTailRotZ;

        // 2.配重组件 左右翼 尾翼是否平衡（9个参数）
        public bool isBalanced;

        //机翼
        public bool isBalancedPosY_wing; // 判断两机翼坐标系上下是否平衡
        public bool isBalancedPosZ_wing; // 判断两机翼坐标系前后是否平衡
        public bool isBalancedPosX_wing; // 判断两机翼坐标系左右是否平衡
        public bool isSame_wing; // 判断两机翼是否为同一机翼
        public bool isSameScale_wing; // 判断两机翼大小是否一致

        public bool isBalancedRotY_wing; // 判断两机翼绕Y轴是否对称
        public bool isBalancedRotZ_wing; // 判断两机翼绕Z轴是否对称
        public bool isBalancedRotX_wing; // 判断两机翼绕X轴是否对称

        //平尾
        public bool isBalancedPosY_hTail; // 判断两平尾坐标系上下是否平衡
        public bool isBalancedPosZ_hTail; // 判断两平尾坐标系前后是否平衡
        public bool isBalancedPosX_hTail; // 判断两平尾坐标系左右是否平衡
        public bool isSame_hTail; // 判断两平尾是否为同一部件
        public bool isSameScale_hTail; // 判断两平尾大小是否一致

        public bool isBalancedRotY_hTail; // 判断两平尾绕Y轴是否对称
        public bool isBalancedRotZ_hTail; // 判断两平尾绕Z轴是否对称
        public bool isBalancedRotX_hTail; // 判断两平尾绕X轴是否对称

        //垂尾
        public bool isBalancedPosX_vTail; // 判断垂尾与机身是否平衡

        //其他
        public bool isAgreedRotY; // 判断尾翼绕Y轴是否对称
        public bool isAgreedRotX; // 判断尾翼绕X轴是否对称

        // 3.推重比 机身，发动机，机翼，平尾，垂直尾翼的重量参数 （6个参数）
        public float thrustToMass;
        /// <summary>
        /// Along with thrustToMass and mass, these are plain values with no validation in this
        /// class.
        /// </summary>
        public float power;
        public float mass;
        /// <summary>
        /// Indices of the chosen body and wings, in the same index space that ShowPlanePart uses
        /// for planeProtoTypes.
        /// </summary>
        public int BodyIndex;
        public int LeftWingIndex;
        public int RightWingIndex;

        /// <summary>
        /// Single z-rotation summaries for the wing and the tail, separate from the per-side
        /// rotation fields above.
        /// </summary>
        public float rotZ_wing;
        public float rotZ_tail;

        /// <summary>
        /// Lift-point distance for the wing, alongside the horizontal tail's capacity and area and
        /// the tail's own distance below.
        /// </summary>
        public float liftPointDisMCenter_wing;
        public float capacity_hTail;
        public float area_h;
        public float liftPointDisMCenter_tail;

        // 4.升阻比 投影面的面积，机身的长宽高，弦长，升阻比 （6个参数）
        public float massToArea;
        /// <summary>
        /// Wing area, aspect ratio and chord lengths, following the mass-to-area ratio.
        /// </summary>
        public float area_wing;
        public float aspectRatio;
        public float chordLength_wing;
        public float chordLength_body;

    }
}
