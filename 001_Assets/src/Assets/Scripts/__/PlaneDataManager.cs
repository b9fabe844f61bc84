/*
 * A singleton MonoBehaviour kept across scene loads that holds plane-editor state. Most of its
 * properties forward to static fields on StaticHolder, so their values live outside this
 * component. At Start, four named pixel files under StreamingAssets are parsed on separate threads
 * into _PixelsListsArray. Loadfile queues further loads as actions, and Update starts them one at
 * a time as coroutines while showing Canvas/Loadingbg until the queue is empty. Static helpers
 * round position, rotation and scale data to a fixed number of decimals.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.Collections;
using UnityEngine.Networking;

public class PlaneDataManager : MonoBehaviour
{

    /// <summary>
    /// Set by Awake for the first manager, or looked up by Instance with FindObjectOfType when
    /// still null.
    /// </summary>
    private static PlaneDataManager instance;
    /// <summary>
    /// 是否要等到加载完毕，否则不写入
    /// </summary>
    private bool isfileLoad = false;
    public bool isEditorMode = false;

    public bool isHangerMode = false;
    public bool isInstitutionVer = false;//判断是否为研究所版本。true为研究所版本，在编辑器里给它打上钩
    /// <summary>
    /// Raised by one for each pixel file that thLoadfile finds and parses, so starting from 0 it
    /// reaches 4 only when all four files load.
    /// </summary>
    public int PlaneColorAreaCount;//其实可以用数组的长度代替count

    /// <summary>
    /// A FIFO queue of pending loads; the head stays in the list while it runs and is removed only
    /// by StartLoadfile when it finishes.
    /// </summary>
    List<Action> _fileloadAction;

    //在进场景的时候要保证线程的存在
    Thread _thread01;
    Thread _thread02;
    Thread _thread03;
    Thread _thread04;

    /// <summary>
	/// 音量值
	/// </summary>
	public float volume = 0.5f;


    /// <summary>
    /// Falls back to a scene search when nothing is cached, so it returns null when no manager
    /// exists.
    /// </summary>
    public static PlaneDataManager Instance
    {
        get
        {
            if (instance == null)
                instance = GameObject.FindObjectOfType(typeof(PlaneDataManager)) as PlaneDataManager;
            return instance;
        }
    }
    /// <summary>
    /// A later manager destroys its own GameObject; origional is static, so only the first Awake
    /// registers an instance and marks it to survive scene loads.
    /// </summary>
    void Awake()
    {
        isEditorMode = false;
        isHangerMode = false;
        if (instance != null)
        {
            Destroy(this.gameObject);

        }
        else if (origional)
        {
            instance = this;

            origional = false;
            DontDestroyOnLoad(this.gameObject);
        }
        isfileLoad = false;

        _fileloadAction = new List<Action>();
    }
    /// <summary>
    /// One thread per file, with the name passed as the thread's object argument; the four parses
    /// run in parallel and each writes its own array slot.
    /// </summary>
    void Start()
    {
        _thread01 = new Thread(thLoadfile);
        _thread02 = new Thread(thLoadfile);
        _thread03 = new Thread(thLoadfile);
        _thread04 = new Thread(thLoadfile);
        _thread01.Start("CJ-6");
        _thread02.Start("P51");
        _thread03.Start("BF109");
        _thread04.Start("Huixing");

    }
    void OnApplicationQuit()
    {
        
        // Aborting ends any parse still running when the application quits.
        _thread01.Abort();
        _thread02.Abort();
        _thread03.Abort();
        _thread04.Abort();
    }

    void Update()
    {
        // Polled every frame to advance the load queue.
        checkUPloadquene();
       
    }

	/// <summary>
	/// Forwards to StaticHolder, like the properties below, so the value is shared through a static
	/// field and not stored on this component.
	/// </summary>
	public bool isFromnNewHanger {
		get {
            return StaticHolder.isFromNewHanger;
        }
        set {
            StaticHolder.isFromNewHanger = value;
        }
	}

    public bool isFromHanger
    {
        get
        {
            return StaticHolder.isFromHanger;
        }
        set
        {
            StaticHolder.isFromHanger = value;
        }
    }

    public bool isBackToEditor
    {
        get
        {
            return StaticHolder.isBackToEditor;
        }
        set
        {
            StaticHolder.isBackToEditor = value;
        }
    }



    public string thumbnailPath
    {
        get
        {
            return StaticHolder.thumbnailPath;
        }
        set
        {
            StaticHolder.thumbnailPath = value;
        }
    }

    public PlaneData _PlaneData
    {
        get
        {
            return StaticHolder._PlaneData;
        }
        set
        {
            StaticHolder._PlaneData = value;
        }
    }
    public string currentPlaneName
    {
        get
        {
            return StaticHolder.planeName;
        }
        set
        {
            StaticHolder.planeName = value;
        }
    }




    #region 记录风洞分享的文件名

    /// <summary>
    /// Static, so once the first Awake clears it, it stays false for the rest of the process.
    /// </summary>
    public static bool origional = true;
    /// <summary>
    /// 风洞分享的文件名
    /// </summary>
    public static string WindTunnelTestName = "";

    /// <summary>
    /// 是否为风洞测试分享
    /// </summary>
    public static bool HasWindTunnelTestName
    {
        get { return !string.IsNullOrEmpty(PlaneDataManager.WindTunnelTestName); }
    }

    #endregion
   
    
    /// <summary>
    /// Each frame this shows Loadingbg, starts the head action when none is running, and hides
    /// Loadingbg once the queue is empty. For a queue [A, B], A starts in one frame, B starts in
    /// the first frame after A's coroutine dequeues it, and the frame after B is dequeued hides the
    /// loading panel.
    /// </summary>
    void checkUPloadquene()
    {
        if (_fileloadAction != null)
        {
            //在子线程加载文件的时候，不每帧打开loading界面，而是每帧检查加载文件状态
            if (GameObject.Find("Canvas") != null)
            {
                if (GameObject.Find("Canvas").transform.Find("Loadingbg") != null)
                {
                    GameObject.Find("Canvas").transform.Find("Loadingbg").gameObject.SetActive(true);
                }
            }

            // isfileLoad blocks a new start until StartLoadfile clears it, so queued loads run
            // strictly one after another.
            if (!isfileLoad && _fileloadAction.Count != 0)
            {
                isfileLoad = true;
                // The head is invoked but not removed, so the count stays non-zero until the
                // coroutine finishes.
                _fileloadAction[0]();
                return;
            }

            if (_fileloadAction.Count == 0)//也就是加载完毕
            {
                if (GameObject.Find("Canvas") != null)
                {
                    if (GameObject.Find("Canvas").transform.Find("Loadingbg") != null)
                    {
                        GameObject.Find("Canvas").transform.Find("Loadingbg").gameObject.SetActive(false);
                    }
                }
            }
        }
            
    }
    public void Loadfile(string name)
    {
        // Null or empty names are ignored, while a repeated name is queued again.
        if (string.IsNullOrEmpty(name)) return;

        //将方法压入方法栈中，顺序遍历下面的方法
        _fileloadAction.Add(() => {
            // The lambda captures name and starts the coroutine only when checkUPloadquene reaches
            // it.
            StartCoroutine(StartLoadfile(name));
        });
    }

    /// <summary>
    /// 启动加载文件，1.判断文件存在，2.使用json库加载文件，3.退出当前协程加载下一次数据
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    IEnumerator StartLoadfile(string name)
    {
        // A missing file is skipped but still dequeued below, so the queue keeps moving.
        if (File.Exists(Application.streamingAssetsPath + "/" + name + ".txt"))
        {
            // Parsing runs on the main thread here, and only the first line of the file is parsed,
            // because ReadData returns just that line.
            List<PixelsList> pixelsLists = Newtonsoft.Json.JsonConvert.DeserializeObject<List<PixelsList>>(ReadData(name));
            // Only the four known names map to slots 0 to 3; any other name is parsed and then
            // discarded.
            if (name.Equals("CJ-6"))
            {
                _PixelsListsArray[0] = pixelsLists;
            }
            else if (name.Equals("P51"))
            {
                _PixelsListsArray[1] = pixelsLists;
            }
            else if (name.Equals("BF109"))
            {
                _PixelsListsArray[2] = pixelsLists;
            }
            else if (name.Equals("Huixing"))
            {
                _PixelsListsArray[3] = pixelsLists;
            }
        }

        yield return new WaitForEndOfFrame();

        // Removing index 0 matches this coroutine, because only the head action can be running.
        _fileloadAction.RemoveAt(0);
        isfileLoad = false;
    }

    /// <summary>
    /// The thread body used by Start: it uses the same name-to-slot mapping as StartLoadfile and
    /// also counts into PlaneColorAreaCount, but it never touches the queue.
    /// </summary>
    public void thLoadfile(object name)
    {
        // name arrives as object; the path concatenation and the Equals checks work because Start
        // always passes strings.
        if (File.Exists(Application.streamingAssetsPath + "/" + name + ".txt"))
        {
            List<PixelsList> pixelsLists = Newtonsoft.Json.JsonConvert.DeserializeObject<List<PixelsList>>(ReadData(name.ToString()));
            if (name.Equals("CJ-6"))
            {
                _PixelsListsArray[0] = pixelsLists;
                PlaneColorAreaCount++;
            }
            else if (name.Equals("P51"))
            {
                _PixelsListsArray[1] = pixelsLists;
                PlaneColorAreaCount++;
            }
            else if (name.Equals("BF109"))
            {
                _PixelsListsArray[2] = pixelsLists;
                PlaneColorAreaCount++;
            }
            else if (name.Equals("Huixing"))
            {
                _PixelsListsArray[3] = pixelsLists;
                PlaneColorAreaCount++;
            }
        }
       
    }
    /// <summary>
    /// Reads every line but returns only the first, so each file must keep its JSON on one line; an
    /// empty file makes allData[0] throw.
    /// </summary>
    string ReadData(string filename)
    {
        StreamReader reader;
        reader = new StreamReader(Application.streamingAssetsPath + "/" + filename + ".txt");
        List<string> allData = new List<string>();
        string newLine;
        while ((newLine = reader.ReadLine()) != null)
        {
            allData.Add(newLine);
        }

        if (allData == null)
        {
            Debug.Log("没有数据");
        }

        reader.Dispose();
        reader.Close();

        return allData[0];
    }

    /// <summary>
    /// Slot 0 is CJ-6, 1 is P51, 2 is BF109 and 3 is Huixing; a slot stays null until its file
    /// loads.
    /// </summary>
    public List<PixelsList>[] _PixelsListsArray = new List<PixelsList>[4];


    public float totalWeight;
    public float thurstForce;

    public Texture2D planeTexture01;
    public Texture2D planeTexture02;
    public Texture2D planeTexture03;
    public Texture2D planeTexture04;


    /// <summary>
    /// 本地缩略图字典区域
    /// </summary>
    public Dictionary<string, Texture2D> aircraftImages = new Dictionary<string, Texture2D>();

    /// <summary>
    /// 机库信息。转机库传数据时用
    /// </summary>
    public List<HangerData> HangerDatas;
    public List<string> planeNames;
    /// <summary>
    /// 编辑器界面传过来的数据
    /// </summary>
    public List<HangerData> tempHangerDatas = new List<HangerData>();
    public List<string> tempPlaneNames = new List<string>();


    public bool isFromEditor = false;
    public int planedataCount;

    #region 坐标四舍五入方法


    /// <summary>
    /// 坐标四舍五入
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public static Vector3 RoundLocalPosition(Vector3 pos)
    {
        // Rounds through a "0.00" string and back, e.g. 1.2345 becomes "1.23" and then 1.23;
        // ToString and Parse both use the current culture.
        float x = float.Parse(pos.x.ToString("0.00"));
        float y = float.Parse(pos.y.ToString("0.00"));
        float z = float.Parse(pos.z.ToString("0.00"));
        return new Vector3(x, y, z);
    }

    /// <summary>
    /// 旋转四舍五入
    /// </summary>
    /// <param name="rot"></param>
    /// <returns></returns>
    public static Quaternion RoundLocalRotation(Quaternion rot)
    {
        // Rounds the Euler angles rather than the quaternion components; eulerAngles lie in
        // 0..360, so an angle of -10 is rounded as 350.00.
        var euler = rot.eulerAngles;
        float x = float.Parse(euler.x.ToString("0.00"));
        float y = float.Parse(euler.y.ToString("0.00"));
        float z = float.Parse(euler.z.ToString("0.00"));
        return Quaternion.Euler(x, y, z);
    }

    /// <summary>
    /// 缩放四舍五入
    /// </summary>
    /// <param name="scale"></param>
    /// <returns></returns>
    public static Vector3 RoundLocalScale(Vector3 scale)
    {
        // Scale keeps three decimals instead of two, e.g. 0.12345 becomes 0.123.
        float x = float.Parse(scale.x.ToString("0.000"));
        float y = float.Parse(scale.y.ToString("0.000"));
        float z = float.Parse(scale.z.ToString("0.000"));
        return new Vector3(x, y, z);
    }

    /// <summary>
    /// 使用LocalPosition, LocalRotation, LocalScale生成一个新的TransData
    /// </summary>
    /// <param name="data"></param>
    /// <param name="localPosition"></param>
    /// <param name="localRotation"></param>
    /// <param name="localScale"></param>
    public static void SetModifyTransData(ModifyTransData data, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
    {
        // Overwrites the three fields of data with rounded values, so data must not be null here,
        // unlike in RoundModifyTransData.
        data.localPosition = RoundLocalPosition(localPosition);
        data.localRotation = RoundLocalRotation(localRotation);
        data.localScale = RoundLocalScale(localScale);
    }


    /// <summary>
    /// 四舍五入（防止各种各样的小数算出来）
    /// </summary>
    /// <param name="data"></param>
    public static void RoundModifyTransData(ModifyTransData data)
    {
        // A null part is skipped, so a PlaneData with missing parts can still be rounded.
        if (data != null)
        {
            data.localPosition = RoundLocalPosition(data.localPosition);
            data.localRotation = RoundLocalRotation(data.localRotation);
            data.localScale = RoundLocalScale(data.localScale);

        }
    }


    /// <summary>
    /// 四舍五入（防止各种各样的小数算出来）
    /// </summary>
    /// <param name="planeData"></param>
    public static void RoundPlaneData(PlaneData planeData)
    {
        if (planeData != null)
        {
            // Rounds the six part transforms in place, each through the same rules as
            // SetModifyTransData.
            RoundModifyTransData(planeData.PlaneBody);
            RoundModifyTransData(planeData.LeftWing);
            RoundModifyTransData(planeData.RightWing);
            RoundModifyTransData(planeData.Tail_H_L);
            RoundModifyTransData(planeData.Tail_H_R);
            RoundModifyTransData(planeData.Tail_V);
        }
    }


    #endregion


}

/// <summary>
/// Serializable so it can be filled in the Inspector: a name, a root, the six part transforms with
/// the same names as PlaneData's parts, and a thrust object.
/// </summary>
[Serializable]
public class PlaneProtoType
{
    public string proto_type_name;
    public Transform proto_type_root;
    public Transform PlaneBody;
    public Transform LeftWing;
    public Transform RightWing;
    public Transform Tail_H_L;
    public Transform Tail_H_R;
    public Transform Tail_V;
    public Transform ThrustObj;
}
