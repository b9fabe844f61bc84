/*
 * Runs one flight session of an assembled aircraft on every physics step. After one second it
 * returns the aircraft to its start pose and shows the start button. It then tracks height above
 * the resting point, stops the run at 240 seconds, scales propeller speed and engine audio by
 * thrust, and derives acceleration from changes in velocity. Part setup puts the surfaces of the
 * loaded body, wings and tails into fixed slots of the physics arrays. Helpers measure roll, yaw
 * and pitch of a transform against world planes, and the timers and flags here are shared with
 * other methods of this partial class.
 */
using Best.HTTP;
using LitJson;
using Newtonsoft.Json;
using System.IO.Compression;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public partial class InitPlaneOld : MonoBehaviour
{
    private void FixedUpdate()
    {
        // startButtonTime keeps growing, but the reset below runs once, because isStartButton
        // stays true after it.
        startButtonTime += Time.fixedDeltaTime;
        if (startButtonTime > 1.0f && !isStartButton)
        {
            // The stored start position is copied into a new vector and rotation is cleared.
            // Making the body kinematic and zeroing both velocities freezes the aircraft, so any
            // drift from the first second of physics is thrown away.
            airCraft.transform.position = new Vector3(aircraftRawPos.x, aircraftRawPos.y, aircraftRawPos.z);
            airCraft.transform.localRotation = Quaternion.identity;
            rigidbody.isKinematic = true;
            rigidbody.velocity = Vector3.zero;
            rigidbody.angularVelocity = Vector3.zero;
            isStartButton = true;
            StartButton.gameObject.SetActive(true);
        }
        // This runs on every step, whatever the flags are.
        checkDownloadquene();

        if (isStartFly)
        {
            startFlyTime += Time.fixedDeltaTime;
            // GetAirInfo1 fires one second after isStartFly is set, and clearing the flag keeps it
            // from repeating on later steps.
            if (startFlyTime > 1.0f)
            {
                // The scene named OwnPlaneTest never requests this info.
                if (SceneManager.GetActiveScene().name != "OwnPlaneTest")
                {
                    GetAirInfo1();
                }
                isStartFly = false;
            }
        }
        if (isPause)
        {
            pauseTime += Time.fixedDeltaTime;
            // pauseTime counts up to stopTime, then PauseGame runs once and the flag is cleared.
            if (pauseTime >= stopTime)
            {
                PauseGame();
                isPause = false;
            }
        }
        //为了统一螺旋桨的旋转速度,如果要加入多种动力装置，需要另行设计
        if (totalTime > 1.0f)
        {
            // flightLevel is the height above the y recorded during the first second, clamped at
            // zero. For example, a stand height of 0.8 and a current y of 3.3 give 2.5.
            flightLevel = airCraft.transform.position.y - airCraftStandHighPoint;
            if (flightLevel <= 0) flightLevel = 0;
        }
        else
        {
            // Until totalTime passes 1, the stand height follows the aircraft, so it ends up at
            // the height where the aircraft rests.
            airCraftStandHighPoint = airCraft.transform.position.y;
            flightLevel = 0;
        }

        //提前结束
        if (totalTime >= 240.0f && !completePanel.activeInHierarchy && !failurePanel.activeInHierarchy)
        {
            // Both totals are pinned to exactly 240. Because of the panel checks, the time-out
            // only fires while neither result panel is showing.
            flyTotalTime = 240.0f;
            totalTime = 240.0f;
            isTimeOut = true;
            PauseGame();
        }
        if (airplaneController.propeller != null)
        {
            // Speed is linear in thrust, so a thrust of 0.5 gives 3000.
            airplaneController.propeller.speed = 6000.0f * airplaneController.thrustPercent;
        }

        //计算过载数据
        Vector3 currentVelocity = rigidbody.velocity;
        // With a 0.02 s step, velocity going from (0,0,10) to (0,0,10.2) gives an acceleration of
        // (0,0,10).
        acceleration = (currentVelocity - previousVelocity) / Time.fixedDeltaTime;     // 计算加速度 (v2 - v1) / Δt
        previousVelocity = currentVelocity;                                           // 更新历史速度

        if (!PauseGameRunOnce)
        {
            // Once PauseGameRunOnce is true, the state check and all audio mixing stop.
            CheckAirPlaneState();

            // isGearDown is cleared on every step before any check can set it.
            isGearDown = false;
            if (PlaneDataManager.Instance != null) //正常音量未经过修改
            {
                // Above one unit of height, source 1 follows thrust directly. Source 2 maps thrust
                // 0..1 onto 0.5..1, so a thrust of 0.4 gives 0.7. Both are then multiplied by the
                // global volume.
                if (flightLevel > 1.0f)
                {
                    if (PlaneDataManager.Instance.volume != 0)
                    {
                        audioVolume01 = airplaneController.thrustPercent;
                        audioVolume02 = airplaneController.thrustPercent;
                        _audio01.volume = audioVolume01;
                        _audio01.volume *= PlaneDataManager.Instance.volume;
                        _audio02.volume = audioVolume02 * 0.5f + 0.5f;
                        _audio02.volume *= PlaneDataManager.Instance.volume;

                    }
                    else
                    {
                        _audio01.volume = 0;
                        _audio02.volume = 0;
                    }
                }
                else
                {
                    if (PlaneDataManager.Instance.volume != 0)
                    {
                        audioVolume01 = 1.0f;
                        audioVolume02 = 1.0f;
                        // On the ground, Clips[5] uses the same thrust mix as in flight. Other
                        // clips play at 1*0.5+0.5, which is full volume times the global volume.
                        if (_audio01.clip == Clips[5])
                        {
                            audioVolume01 = airplaneController.thrustPercent;
                            audioVolume02 = airplaneController.thrustPercent;
                            _audio01.volume = audioVolume01;
                            _audio01.volume *= PlaneDataManager.Instance.volume;
                            _audio02.volume = audioVolume02 * 0.5f + 0.5f;
                            _audio02.volume *= PlaneDataManager.Instance.volume;
                        }
                        else
                        {
                            _audio01.volume = audioVolume01 * 0.5f + 0.5f;
                            _audio01.volume *= PlaneDataManager.Instance.volume;
                            _audio02.volume = audioVolume02 * 0.5f + 0.5f;
                            _audio02.volume *= PlaneDataManager.Instance.volume;
                        }
                    }
                    else
                    {
                        _audio01.volume = 0;
                        _audio02.volume = 0;
                    }
                }
            }
        }
        UpdateContestTimer();
    }

    /// <summary>
    /// Returns the vertical load in g: 1 plus the change in vertical velocity divided by deltaTime
    /// times gravity. For example, vy going from 0 to 0.196 over 0.02 s with g at 9.81 gives about
    /// 2. Each call compares against the previous call, so calling it more than once per frame
    /// skews the result.
    /// </summary>
    public float GetAcceleration()
    {
        currentVelocity = rigidbody.velocity.y;

        // V = V0 + at / t = (V - V0) / a 
        // 1 + t / t = 1 + ( V - V0 ) / at 
        // 1 + ( V - V0 ) / at = 1 + (V - V0) / (Time.deltaTime * Physics.gravity.magnitude)
        float acc = 1 + (currentVelocity - lastFrameVelocity) / (Time.deltaTime * Physics.gravity.magnitude);
        lastFrameVelocity = currentVelocity;
        return acc;
    }

    private float GetspeedAcc()
    {
        // Returns how much the speed magnitude changed since the previous call. It is not divided
        // by time.
        currentSpeed = rigidbody.velocity.magnitude - speedlast;
        speedlast = rigidbody.velocity.magnitude;
        return currentSpeed;
    }

 
    /// <summary>
    /// Each selected module is shown, and then its surfaces are wired in. An index above -1 means
    /// the part was selected; a skipped part leaves its array slots as they were.
    /// aerodynamicSurfaces uses 0-1 for ailerons, 2-3 for horizontal tails, 4 for the vertical
    /// tail, 5-6 for body children and 7-8 for flaps.
    /// </summary>
    private void InitAircraftPhysicsConnects()
    {
        // 加载主体、翼展和尾翼部件
        // 加载机身				
        ShowPlanePart(_PlaneData.moduleIndex.BodyIndex, PlaneUnitType.TypeBody);
        // 加载左右机翼
        ShowPlanePart(_PlaneData.moduleIndex.LeftWingIndex, PlaneUnitType.typeLeftWing);
        ShowPlanePart(_PlaneData.moduleIndex.RightWingIndex, PlaneUnitType.typeRightWing);
        // 加载左右水平尾翼				
        ShowPlanePart(_PlaneData.moduleIndex.TailHLIndex, PlaneUnitType.TypeTailH_L);
        ShowPlanePart(_PlaneData.moduleIndex.TailHRIndex, PlaneUnitType.typeTailH_R);      
        // 加载垂直尾翼
        ShowPlanePart(_PlaneData.moduleIndex.TailVIndex, PlaneUnitType.TypeTailV);

        if (_PlaneData.moduleIndex.BodyIndex > -1)
        {
            //左右升降舵
            aircraftPhysics.aerodynamicSurfaces[5] = PlaneBody.transform.Find("Body_1").GetComponent<AeroSurface>();
            aircraftPhysics.aerodynamicSurfaces[6] = PlaneBody.transform.Find("Body_2").GetComponent<AeroSurface>();
        }

        if (_PlaneData.moduleIndex.LeftWingIndex > -1)
        {
            //左副翼
            aircraftPhysics.aerodynamicSurfaces[0] = LeftWing.transform.Find("Aileron_L").GetComponent<AeroSurface>();
            aircraftPhysics.aerodynamicSurfaces[7] = LeftWing.transform.Find("Flap_L").GetComponent<AeroSurface>();

            // controlSurfaces 0 and 5 get the same components as aerodynamicSurfaces 0 and 7.
            aircraftPhysics.controlSurfaces[0].surface = LeftWing.transform.Find("Aileron_L").GetComponent<AeroSurface>();
            aircraftPhysics.controlSurfaces[5].surface = LeftWing.transform.Find("Flap_L").GetComponent<AeroSurface>();
        }

        if (_PlaneData.moduleIndex.RightWingIndex > -1)
        {
            //右副翼
            aircraftPhysics.aerodynamicSurfaces[1] = RightWing.transform.Find("Aileron_R").GetComponent<AeroSurface>();
            aircraftPhysics.aerodynamicSurfaces[8] = RightWing.transform.Find("Flap_R").GetComponent<AeroSurface>();

            aircraftPhysics.controlSurfaces[1].surface = RightWing.transform.Find("Aileron_R").GetComponent<AeroSurface>();
            aircraftPhysics.controlSurfaces[6].surface = RightWing.transform.Find("Flap_R").GetComponent<AeroSurface>();
        }

        if (_PlaneData.moduleIndex.TailHLIndex > -1)
        {
            //左水平尾翼
            aircraftPhysics.aerodynamicSurfaces[2] = Tail_H_L.transform.Find("Tail_H_L").GetComponent<AeroSurface>();
            aircraftPhysics.controlSurfaces[2].surface = Tail_H_L.transform.Find("Tail_H_L").GetComponent<AeroSurface>();
        }

        if (_PlaneData.moduleIndex.TailHRIndex > -1)
        {
            // 右水平尾翼
            aircraftPhysics.aerodynamicSurfaces[3] = Tail_H_R.transform.Find("Tail_H_R").GetComponent<AeroSurface>();
            aircraftPhysics.controlSurfaces[3].surface = Tail_H_R.transform.Find("Tail_H_R").GetComponent<AeroSurface>();
        }

        if (_PlaneData.moduleIndex.TailVIndex > -1)
        {
            //垂直尾翼
            aircraftPhysics.aerodynamicSurfaces[4] = Tail_V.transform.Find("Tail_V").GetComponent<AeroSurface>();
            aircraftPhysics.controlSurfaces[4].surface = Tail_V.transform.Find("Tail_V").GetComponent<AeroSurface>();
        }

        print("PlaneBody.transform.localPosition.x" + PlaneBody.transform.rotation.x);
        // This adjustment runs only after every surface is assigned. Afterwards, the aircraft's
        // child at index 1 is moved along world x by the body's local x offset.
        CheckAndAdjustData();
        airCraft.transform.GetChild(1).transform.position -= new Vector3(PlaneBody.transform.localPosition.x, 0, 0);
        // UpdateAircraftInfo runs only when netManager.version is 0, 1, 2 or 3.
        if (netManager.version == 3 || netManager.version == 2 || netManager.version == 1 || netManager.version == 0)
        {
            UpdateAircraftInfo();
        }
    }

    //播放循环播放着陆音效
    private void playLandingAudio()
    {
        _audio01.clip = Clips[3];
        _audio02.clip = Clips[4];
        _audio01.Play();
        _audio02.Play();
    }

    //播放单次着陆音效
    private void playLandingSound()
    {
        // Source 1 plays the impact clip as a one-shot and source 2 stops. After 1.8 s, Invoke
        // starts Clips[3] and Clips[4] by looking up the method by name, so renaming
        // playLandingAudio silently breaks this.
        _audio01.clip = null;
        _audio01.PlayOneShot(Clips[2], 1.0f);
        _audio02.Stop();
        Invoke("playLandingAudio", 1.8f);
    }

    /// <summary>
    /// 获取滚转角
    /// 滚转轴：X轴
    /// </summary>
    /// <param name="t"></param>
    /// <returns></returns>
    private float GetRollAngleXY(Transform t)
    {
        // 获取物体X轴在XY平面上的投影向量 
        Vector3 projection = new Vector3(t.right.x, t.right.y, 0);
        // The local right axis is projected onto XY, and the returned angle about world Z has its
        // sign flipped. If right tilts 30 degrees toward +y, the result is -30.
        if (projection.sqrMagnitude < 1e-6f)
        {
            return 0f;  // 当X轴垂直于XY平面时无意义
        }

        // 计算与世界X轴的夹角（带正负方向）
        return -Vector3.SignedAngle(Vector3.right, projection, Vector3.forward);
    }

    /// <summary>
    /// 获取偏航角
    /// 偏航轴：Y轴
    /// </summary>
    /// <param name="t"></param>
    /// <returns></returns>
    private float GetYawAngleXZ(Transform t)
    {
        // 获取物体Z轴在XZ平面上的投影向量 
        Vector3 projection = new Vector3(t.forward.x, 0, t.forward.z);
        // Otherwise the angle is measured from world forward about world up, so facing +x returns
        // 90.
        if (projection.sqrMagnitude < 1e-6f)
        {
            // 当Z轴垂直于XZ平面时判断方向 
            return t.forward.x > 0 ? 90f : t.forward.x < 0 ? -90f : 0f;
        }

        // 计算与世界Z轴的夹角（带正负方向）
        return Vector3.SignedAngle(Vector3.forward, projection, Vector3.up);
    }

    // 获取物体相对于YZ平面的俯仰角（带正负方向）
    private float GetPitchAngleYZ(Transform t)
    {
        // 获取物体Z轴在YZ平面上的投影向量 
        Vector3 projection = new Vector3(0, t.forward.y, t.forward.z);
        // Otherwise the angle is measured about world right and its sign is flipped, so a nose
        // raised 20 degrees toward +y returns 20.
        if (projection.sqrMagnitude < 1e-6f)
        {
            // 当Z轴垂直于YZ平面时判断方向 
            return t.forward.y > 0 ? -90f : t.forward.y < 0 ? 90f : 0f;
        }

        // 计算与世界Z轴的夹角（带正负方向）
        return -Vector3.SignedAngle(Vector3.forward, projection, Vector3.right);
    }
}
