/*
 * Runs a flight test for a configured plane: on enable it loads plane data from the shared
 * manager, or else from embedded JSON, rounds it, and after one frame wires up the physics.
 * StartFly turns on thrust, the physics and controller components and looped engine audio, and
 * CountDown moves a visible timer down. PauseGame stops the audio, freezes the body and shows the
 * results. These methods share state such as _PlaneData, the timing fields and the audio sources,
 * so data must be loaded before StartFly reads module indices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class InitPlaneOld : MonoBehaviour
{
    #region 参数

    private void ShowMissionComplete(float distan, string ep, float speed, int powerscore, int flyscore, int totalscore)
    {
        ApplyWindTunnelNameOnCompletePanel();
        RestoreCrashedPlaneVisualsIfNeeded();
        completePanel.SetActive(true);
        // Distance gets three decimals and climb speed two, so 12.3456 shows as 12.346 and 3.1 as
        // 3.10; without a child named Score, Find returns null and this line throws.
        completePanel.transform.Find("Score").GetComponent<Text>().text =
            string.Format("起飞距离：{0}\n发动机功率：{1}\n爬升速度：{2}m/s\n功率得分：{3}\n起飞得分：{4}\n总分：{5}", distan.ToString("0.000"), ep,
                speed.ToString("0.00"), powerscore, flyscore, totalscore);
    }

    public void CloseEffect()
    {
        // Only entries 0, 2 and 4 are hidden; the other effects keep their state.
        _Effects[0].SetActive(false);
        _Effects[2].SetActive(false);
        _Effects[4].SetActive(false);
    }

    #endregion

    private void OnEnable()
    {
        // A coroutine is used so that the physics hookup can wait for the end of the frame.
        StartCoroutine(DelayCoroutine());
    }

    IEnumerator DelayCoroutine()
    {
        if (PlaneDataManager.Instance != null)
        {
            _PlaneData = PlaneDataManager.Instance._PlaneData;
            PlaneDataManager.RoundPlaneData(_PlaneData);
        }
        else
        {
            // Without a manager instance, the serialized planeDataJson is the fallback; both paths
            // round the data the same way.
            _PlaneData = JsonConvert.DeserializeObject<PlaneData>(planeDataJson);
            PlaneDataManager.RoundPlaneData(_PlaneData);
        }

        yield return new WaitForEndOfFrame();
        // Deserialization can yield null, so physics is connected only when data exists.
        if (_PlaneData != null)
        {
            InitAircraftPhysicsConnects();
        }
    }

    public void SavePlaneDataToStreamingAssets()
    {
        if (_PlaneData == null)
        {
            Debug.LogWarning("_PlaneData 为空，无法保存");
            return;
        }

        // 目标文件夹：项目目录下的 StreamingAssets
        string folderPath = Application.streamingAssetsPath + "/PlaneData";

        // 如果文件夹不存在就创建
        if (!Directory.Exists(folderPath))
        {
            Directory.CreateDirectory(folderPath);
        }

        //包括planeData
        AirAllData _PlaneAllData = new AirAllData()
        {
            planeData = _PlaneData,
            airInfo = airInfo,
        };

        // 序列化成 JSON
        string json = JsonConvert.SerializeObject(_PlaneAllData, Formatting.None, new UnityTypeConverter());

        // 文件名：PlaneAllData_时间.json
        string fileName = "PlaneAllData_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".json";
        // The name changes each second, so two saves within one second share a file and the later
        // write replaces the earlier.
        string filePath = folderPath + "/" + fileName;

        // 写入文件
        File.WriteAllText(filePath, json);
    }

    void CountDown()
    {
        // Counts real seconds only if this is called once per frame.
        countDownTime -= Time.deltaTime;
        countDownPanel.GetComponent<Text>().text = countDownTime.ToString("0");
        // Format "0" rounds, so 1.4 shows as 1; the panel hides once the value falls below 1, so 0
        // never appears.
        if (countDownTime < 1)
        {
            countDownPanel.SetActive(false);
        }
    }

    void StartFly()
    {
        isStartFly = true;
        startCTime = true;

        //给动力
        airplaneController.SetThrust(1f); //开启引擎

        //开启简易物理
        rigidbody.GetComponent<AircraftPhysics>().enabled = true;
        rigidbody.GetComponent<AirplaneController>().enabled = true;

        _airPlaneState = AirPlaneState.taking_off;

        // Logs the left wing's CubeJ position in the body's local space; LeftWingIndex must be a
        // valid index into planeProtoTypes.
        print("刚起飞x1:" +
              rigidbody.transform.InverseTransformPoint(planeProtoTypes[_PlaneData.moduleIndex.LeftWingIndex]
                  .LeftWing.transform.Find("CubeJ").transform.position).x +
              "y1:" +
              rigidbody.transform.InverseTransformPoint(planeProtoTypes[_PlaneData.moduleIndex.LeftWingIndex].LeftWing
                  .transform.Find("CubeJ").transform.position).y +
              "---z1:" +
              rigidbody.transform.InverseTransformPoint(planeProtoTypes[_PlaneData.moduleIndex.LeftWingIndex].LeftWing
                  .transform.Find("CubeJ").transform.position).z);
        _audio01.loop = true;
        _audio02.loop = true;

        _audio01.clip = Clips[5];
        _audio02.clip = Clips[1];
        _audio01.volume = 0.1f;
        _audio02.volume = 0.1f;
        _audio01.Play();
        _audio02.Play();
    }

    void PauseGame()
    {
        _audio01.enabled = false;
        _audio02.enabled = false;

        // Audio is disabled on every call, but the freeze and results run only once.
        if (!PauseGameRunOnce)
        {
            loseSpeedText.transform.parent.gameObject.SetActive(false);
            PauseGameRunOnce = true;

            dontCheckRunboom = true;
            startCTime = false;
            SpeedText.text = "0.00";
            flyTotalTime = totalTime;
            // Flight time is capped, so 250 seconds is recorded as 240.
            if (flyTotalTime >= 240)
            {
                flyTotalTime = 240;
            }

            //物体重力消失,不可穿透
            rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ |
                                    RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionX;
            // With every position axis and rotation frozen, the body stays still while each
            // rounded value is passed to the results panel.
            ShowMissionComplete(RoundFloat(runningDistance), RoundFloat(runningAngle),
                RoundFloat(climbingTime), RoundFloat(climbingAngle), RoundFloat(directionAngle),
                RoundFloat(flyingRoll), RoundFloat(flyingTime), RoundFloat(flyHighmins), RoundFloat(landingTime),
                RoundFloat(landingAngle), RoundFloat(landingGvalue), RoundFloat(endLandingAngle),
                RoundFloat(landingDistance));
        }
    }
}
