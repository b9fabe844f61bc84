/*
 * Handles the end of a flight and what happens to the plane afterwards. It checks whether the
 * aircraft stopped inside a landing zone measured from its start point, and it handles a crash by
 * stopping the engine sounds, freezing the body and pausing the flight timer. It also switches the
 * completion panel's buttons. It saves the plane into a named folder under streaming assets,
 * asking before it overwrites an existing folder. It builds a PlaneInfoData record that it either
 * writes to a timestamped local file or posts over the network, then loads the main page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using DG.Tweening;
using Newtonsoft.Json;

public partial class InitPlaneOld : MonoBehaviour
{
    /// <summary>
    /// Works on the XZ plane only, so height is ignored. Any point within 10 units of the start
    /// counts as landed, and this check comes before the angle check. Otherwise the point must be
    /// no farther than dis and its bearing must lie within ang degrees of 90, which is the +Z
    /// direction. For example, an offset of (0, 500) gives distance 500 and angle 90, so the result
    /// is true. An offset of (500, 0) gives angle 0, and |0 - 90| = 90 is at least 31, so the
    /// result is false.
    /// </summary>
    bool isINTheLandingArea(double dis = 10000, double ang = 31)
    {
        Vector3 point1 = new Vector3(planestartpoint.x, 0, planestartpoint.z);
        Vector3 point2 = new Vector3(airCraft.transform.position.x, 0, airCraft.transform.position.z);
        double distance = Math.Sqrt(Math.Pow(point2.x - point1.x, 2) + Math.Pow(point2.z - point1.z, 2));
        if (distance < 10)
        {
            return true;
        }
        // Atan2 returns -180..180 degrees, so only bearings near +90 can pass the check below.
        double angle = Math.Atan2(point2.z - point1.z, point2.x - point1.x) * Mathf.Rad2Deg;
        if (distance > dis)
        {
            return false;
        }
        if (Math.Abs(angle - 90) < ang)
        {
            return true;
        }
        return false;
    }

    public void runboom()
    {
        // The crash sound plays and the engine loops stop even when dontCheckRunboom makes the
        // method return before the explosion.
        _Audio.PlayOneShot(AudioClips[6]);
        _audio01.Stop();
        _audio02.Stop();
        if (dontCheckRunboom)
        {
            return;
        }
        Instantiate(boom, airCraft.transform).SetActive(true);
        rigidbody.constraints = RigidbodyConstraints.FreezePosition;
        airCraft.gameObject.transform.GetChild(1).gameObject.SetActive(false);
        flyTotalTime = totalTime;
        // Clamps the recorded time at 240. A totalTime of 300 is stored as 240, and 120 stays 120.
        if (flyTotalTime >= 240)
        {
            flyTotalTime = 240;
        }
        airplaneController.thrustPercent = 0f;
        isPause = true;
        startCTime = false;//记录用时的开关关闭，使得变量停止变化
        stopTime = 0.3f;

    }

    public void runDelayBoom()
    {

    }

    /// <summary>
    /// Cuts thrust to zero and applies the brake so the aircraft comes to a halt.
    /// </summary>
    private void MissionFailure()
    {
        airplaneController.SetThrust(0);
        airplaneController.brake = true;
    }

    void ReturnPlayAgain()
    {
        SceneLoader.Instance.LoadScene(SceneEnum.Login, GetImageIndexBySceneIndex(0));
    }
    #region 显示隐藏按钮
    void showButtonEditor()
    {
        completePanel.transform.Find("SaveToHanger").gameObject.SetActive(true);
        completePanel.transform.Find("BackToEditor").gameObject.SetActive(true);
        completePanel.transform.Find("Exit").gameObject.SetActive(false);
        completePanel.transform.Find("BackToEditor_1").gameObject.SetActive(false);
        completePanel.transform.Find("BackToHanger_1").gameObject.SetActive(false);
        // In contest mode, SaveToHanger is hidden again right after the line above showed it.
        if (NetworkManager.isContest)
        {
            completePanel.transform.Find("SaveToHanger").gameObject.SetActive(false);
        }
    }

    void hideButtonEditor()
    {
        completePanel.transform.Find("SaveToHanger").gameObject.SetActive(false);
        completePanel.transform.Find("BackToEditor").gameObject.SetActive(false);
        completePanel.transform.Find("Exit").gameObject.SetActive(false);
        // BackToHanger_1 appears only outside FlyMode and BattleMode.
        if (StaticHolder.projectEnum != ProjectEnum.FlyMode && StaticHolder.projectEnum != ProjectEnum.BattleMode)
        {
            completePanel.transform.Find("BackToHanger_1").gameObject.SetActive(true);
        }
        completePanel.transform.Find("BackToEditor_1").gameObject.SetActive(true);

        // When the plane came from neither hangar, the hangar button is relabelled as an exit.
        if (!PlaneDataManager.Instance.isFromHanger && !PlaneDataManager.Instance.isFromnNewHanger)
        {
            completePanel.transform.Find("BackToHanger_1").transform.GetChild(0).GetComponent<Text>().text = "退出";
        }

    }
    #endregion
    //保存到适当地方
    void SavePlaneToLocal(string name)
    {
        // Listeners are cleared before they are added, so repeated saves don't stack handlers. The
        // Cover handler captures this call's name.
        Button cover = AlreadyExist.transform.Find("Cover").GetComponent<Button>();
        cover.onClick.RemoveAllListeners();
        cover.onClick.AddListener(() => { CoverFile(name); });
        Button cancel = AlreadyExist.transform.Find("Cancel").GetComponent<Button>();
        cancel.onClick.RemoveAllListeners();
        cancel.onClick.AddListener(Cancel);

        string tempPath = Path.Combine(Application.streamingAssetsPath, "ManagerModeLocalAircraftInfo/" + name);
        // Whether the folder exists decides the path. A missing folder means the files are written
        // now; an existing one opens the overwrite prompt instead.
        if (!Directory.Exists(tempPath))
        {
            Directory.CreateDirectory(tempPath);
            //txt
            string _aircraftInfo = Newtonsoft.Json.JsonConvert.SerializeObject(_PlaneData, new UnityTypeConverter());
            string txtname = name + ".txt";
            File.WriteAllText(tempPath + "/" + txtname, _aircraftInfo);

            //png
            for (int i = 0; i < TexturesList.Count; i++)
            {
                byte[] b = TexturesList[i].EncodeToPNG();
                // Textures are saved as 1.png, 2.png and so on, which is the list index plus one.
                File.WriteAllBytes(tempPath + "/" + (i + 1) + ".png", b);
            }
            // File.Copy throws if the source screenshot is missing. The destination can't clash
            // because the folder was just created.
            File.Copy(Path.Combine(Application.streamingAssetsPath, "Screenshot.png"), Path.Combine(tempPath, "Screenshot.png"));
            UIRoot.Find("PlaneNamePanelbg").gameObject.SetActive(false);
        }
        else
        {
            AlreadyExist.gameObject.SetActive(true);
        }
    }

    void CoverFile(string name)
    {
        Debug.Log("覆盖");
        // Deletes the folder recursively, so the recursive SavePlaneToLocal call finds no folder
        // and writes a fresh copy instead of prompting again.
        Directory.Delete(Path.Combine(Application.streamingAssetsPath, "ManagerModeLocalAircraftInfo/" + name), true);
        SavePlaneToLocal(name);
        AlreadyExist.gameObject.SetActive(false);
        UIRoot.Find("PlaneNamePanelbg").gameObject.SetActive(false);
    }

    void Cancel()
    {
        Debug.Log("取消");
        AlreadyExist.gameObject.SetActive(false);
    }

    void SavePlaneToHanger()
    {
        _Effects[0].SetActive(false);
        _Effects[1].SetActive(false);
        _Effects[2].SetActive(false);
        _Effects[3].SetActive(false);
        _Effects[4].SetActive(false);
        _Effects[5].SetActive(false);

        // The typed name is stored in chartletName before the slot panel opens.
        chartletName = UIRoot.Find("PlaneNamePanelbg").Find("PlaneNamePanel").transform.Find("InputField").GetComponent<InputField>().text;
        showHanegerPlanes();

    }

    void showHanegerPlanes()
    {
        UIRoot.Find("SelectSlotPanelbg").gameObject.SetActive(true);

        // The new-hangar flag chooses which thumbnail initializer fills the slot panel.
        if (PlaneDataManager.Instance.isFromnNewHanger)
        {
            InitThumbnailItem1();
        }
        else
        {
            InitThumbnailItem();
        }
    }

    void UploadPlaneMessage(string _chartletName, int _slot)
    {
        // Serializes PlaneDataManager's plane data, not the _PlaneData field that SavePlaneToLocal
        // writes.
        string _planeInfo = Newtonsoft.Json.JsonConvert.SerializeObject(PlaneDataManager.Instance._PlaneData, new UnityTypeConverter());
        Debug.Log(_planeInfo);

        PlaneInfoData _PlaneInfoData = new PlaneInfoData();

        _PlaneInfoData.uuid = netManager.UUID;
        _PlaneInfoData.chartlet = PlaneDataManager.Instance.thumbnailPath;
        _PlaneInfoData.chartletName = _chartletName;
        _PlaneInfoData.name = _chartletName;
        _PlaneInfoData.planeInfo = _planeInfo;
        _PlaneInfoData.slot = _slot;
        Debug.Log(JsonUtility.ToJson(_PlaneInfoData));
        if (NetworkManager.isLocal)
        {
            if (!Directory.Exists(Application.streamingAssetsPath + "/LocalAircraftInfo"))
            {
                Directory.CreateDirectory(Application.streamingAssetsPath + "/LocalAircraftInfo");
            }
            string result = Newtonsoft.Json.JsonConvert.SerializeObject(_PlaneInfoData, new UnityTypeConverter());
            print(result);
            // The name is timestamped to the second, so each local upload gets its own file. Two
            // uploads in the same second would share a name and the second would overwrite the
            // first.
            File.WriteAllText(Application.streamingAssetsPath + "/LocalAircraftInfo/AircraftInfo" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".txt", result);
            SceneLoader.Instance.LoadScene(SceneEnum.MainPage, GetImageIndexBySceneIndex(1));
        }
        else
        {
            // A version of 0 posts to the professional endpoint; any other value posts the full
            // record to the personal endpoint.
            if (netManager.version == 0)
            {
                // If the serialized plane JSON has a top-level planeInfo key, only that value is
                // posted. Otherwise the whole record is posted as JsonUtility JSON.
                Dictionary<string, object> data = JsonConvert.DeserializeObject<Dictionary<string, object>>(_PlaneInfoData.planeInfo);
                if (data != null && data.ContainsKey("planeInfo"))
                {
                    string planeInfoContent = data["planeInfo"].ToString();
                    StartCoroutine(netManager.PostPlaneData(Adress.EEditorProfessional_upload_planeInfo, planeInfoContent, 0, () =>
                    {
                        // The scene load is passed as the post's callback, not run straight after
                        // StartCoroutine.
                        SceneLoader.Instance.LoadScene(SceneEnum.MainPage, GetImageIndexBySceneIndex(1));
                    }));
                }
                else
                {
                    //旧版物体
                    StartCoroutine(netManager.PostPlaneData(Adress.EEditorProfessional_upload_planeInfo, JsonUtility.ToJson(_PlaneInfoData), 0, () =>
                    {
                        SceneLoader.Instance.LoadScene(SceneEnum.MainPage, GetImageIndexBySceneIndex(1));
                    }));
                }

            }
            else
            {
                StartCoroutine(netManager.PostPlaneData(Adress.EditorPersonal_upload_planeInfo, JsonUtility.ToJson(_PlaneInfoData), 0, () =>
                {
                    print("EditorPersonal_upload_planeInfo");
                    SceneLoader.Instance.LoadScene(SceneEnum.MainPage, GetImageIndexBySceneIndex(1));
                }));
            }
        }
    }
}
