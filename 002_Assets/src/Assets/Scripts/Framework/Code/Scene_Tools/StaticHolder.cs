/*
 * Process-wide static state shared between scenes: login results, the project mode, flight
 * counters and scores, the plane being edited, its texture sets, and lists of local and server
 * plane records. Other classes read and write the fields directly, so values last across scene
 * loads until overwritten. ClearTempData is the only method, and it resets the editor's temporary
 * files.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class StaticHolder
{
    public static bool isInnerOpenSoft = false;
    public static string dlcCode = "1234";
    public static int CurrentDriveIndex;//正在飞第几次（初级单次）
    public static int TotalDriveCount;//共飞几次（初级单次）
    public static long id = 0;//上传给服务器的行数
    public static float BestFlyScore = 0;
    public static bool FlyTwiceThisTime = false;
    public static string CurrentGroupName = "";
    public static int RingCount;
    public static float StuntFlyTime;
    public static float StuntPunishTime;
    public static bool IsInSimulation = false;

    public static ProjectEnum projectEnum;
    public static bool isPro;
    public static string serviceStatus;
    public static string advancedStatus;
    public static string status;
    public static int version = 0;
    public static bool isEditorToFly;
    public static bool isFromHanger;
    public static bool isFromNewHanger;
    public static string planeName;
    public static string userName;
    public static string realName;
    public static int userID;
    public static float volume = 0.5f;
    public static string token;
    public static string UUID;
    public static string versionName;//方便检测有没有清空LocalPlaneData

    public static bool isOpenCheckState;
    public static string thumbnailPath = null;//缩略图的网络路径
    public static bool isBuilding = false;//返回上级时的UI逻辑
    /// <summary>
    /// 是否处于飞行状态
    /// </summary>
    public static bool isDriving;
    public static List<string> firstFlyScoreList = new List<string>();//记录第i次练习的分数

    public static bool isDownLoadedPlane = false;//通过从服务器下载的飞机,
    public static bool isClearRaceInformation = false;//回到主页面时要清除一部分的数据
    public static bool isBackToEditor = false;
    public static void ClearTempData()//点击新建的时候一系列的操作
    {
        // tempdata.txt is truncated to empty rather than deleted, and created if absent; the four
        // extensionless tempcolor files are then deleted only where present.
        File.WriteAllText(Application.streamingAssetsPath + "/tempdata.txt", "");
        string tempColor01Path = Application.streamingAssetsPath + "/" + "tempcolor01";
        if(File.Exists(tempColor01Path))
        {
            File.Delete(tempColor01Path);
        }
        string tempColor02Path = Application.streamingAssetsPath + "/" + "tempcolor02";
        if(File.Exists(tempColor02Path))
        {
            File.Delete(tempColor02Path);
        }
        string tempColor03Path = Application.streamingAssetsPath + "/" + "tempcolor03";
        if(File.Exists(tempColor03Path))
        {
            File.Delete(tempColor03Path);
        }
        string tempColor04Path = Application.streamingAssetsPath + "/" + "tempcolor04";
        if(File.Exists(tempColor04Path))
        {
            File.Delete(tempColor04Path);
        }
    }
    public static PlaneUploadData planeUploadData_1 = new PlaneUploadData();
    public static PlaneUploadDataVR planeUploadDataVR_1 = new PlaneUploadDataVR();
    public static PlaneData _PlaneData = new PlaneData();
    /// <summary>
    /// UISwitcher_MainPage.OriginBack sets this back to -1, its initial value.
    /// </summary>
    public static int versionState = -1;

    /// <summary>
    /// Five texture sets, indexed 0 to 4, each holding four null texture slots; an index of 5 or
    /// more throws.
    /// </summary>
    public static PlaneTexture4[] planeTexture4Array = new PlaneTexture4[] { new PlaneTexture4(), new PlaneTexture4(),
        new PlaneTexture4(), new PlaneTexture4(), new PlaneTexture4() };

    /// <summary>
    /// Both lists start empty and a List does not reject duplicates, so code that refills them must
    /// clear old entries itself.
    /// </summary>
    public static List<LocalPlaneDataMD5> localPlaneDataMD5s = new List<LocalPlaneDataMD5>();//本地所有的数据，因为是局部变量无法放入LocalPlaneData类中
    public static List<LocalPlaneDataMD5> onlinePlaneDataMD5s = new List<LocalPlaneDataMD5>();//服务器上获取的飞机
}
