/*
 * Runs one step of a scripted flight. It reads the aircraft's height and pitch, updates the
 * on-screen readouts and the stall bookkeeping, and applies extra forces. It then drives a phase
 * machine held in _airPlaneState through takeoff roll, climb, level-off, cruise, descent
 * preparation, landing and rollout. Each phase steers by writing airplaneController.pitch and
 * thrustPercent, records times, distances and angles once through flag fields, and moves on when a
 * height, distance or speed threshold is crossed. Timers advance by Time.fixedDeltaTime, so each
 * call counts as one physics step. Three stalls, a forward speed of 205.8 or more, or a hard
 * touchdown call runboom, and leaving the area tested by isINTheLandingArea calls PauseGame.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using DG.Tweening;
using LitJson;
using UnityEngine.Video;
using ZXing;

public partial class InitPlaneOld : MonoBehaviour
{
    /// <summary> 判断飞机状态 </summary>
    private void CheckAirPlaneState()
    {
        // curHigh is the height above the start point. pitchAngle is read once here and used for
        // steering by every phase below, so all phases see the pose from the start of this step.
        curHigh = airCraft.transform.position.y - planestartpoint.y;
        pitchAngle = GetPitchAngleYZ(airCraft.transform);



        if (startCTime)
        {
            // During the first five seconds of the run, the rotation is logged on every step under
            // the same label.
            if (totalTime > 0f && totalTime < 5)
            {
                RecordAircraftRotation("in 5 seconds");
            }
            // The clock is held at 240 seconds before the stall check reads it. It is capped again
            // after it advances further down.
            if (totalTime >= 4 * 60)
            {
                totalTime = 4 * 60;
            }
            //失速判断
            var rigidbodyStall = isStall_L || isStall_R || isStall_L1 || isStall_R1;
            // Once the touchdown capture height has been passed (isEndJudgeStall is set in
            // end_of_flight), the four stall flags are ignored. No stall can be counted during the
            // flare or the rollout.
            if (isEndJudgeStall)
            {
                //结束判断失速状态   
                rigidbodyStall = false;
            }
            // isJudgeStatll holds the previous step's stall result, because it is assigned only
            // after this block. The counters therefore advance only on the step where stall turns
            // from false to true, and a stall lasting many steps counts once. Stalls in the first
            // five seconds are not counted. The single & is a non-short-circuit bool AND and gives
            // the same result as &&.
            if (totalTime > 5 & rigidbodyStall && !isJudgeStatll)//此处加个计时器判断，一个电平判断的状态中可能会出现多次
            {

                //失速  
                stallTimerActive = true;
                // A new stall restarts the half-second display hold from zero.
                showTime = 0;

                // isStallTimes is cleared on entering cruise and landing. isStallTotalTimes is not
                // cleared here and feeds the three-stall limit further down.
                isStallTimes++;
                isStallTotalTimes++;

                // Each stall is charged to one phase bucket. init, taking_off and Climb count as
                // takeoff and climb, Climb1 as level-off, level_flight as cruise, and
                // level_flight1 as descent preparation. landing and end_of_flight fall through to
                // the approach bucket.
                if (_airPlaneState == AirPlaneState.init || _airPlaneState == AirPlaneState.taking_off || _airPlaneState == AirPlaneState.Climb)
                {
                    stallCountTakeoffClimb++;
                }
                else if (_airPlaneState == AirPlaneState.Climb1)
                {
                    stallCountLevelOff++;
                }
                else if (_airPlaneState == AirPlaneState.level_flight)
                {
                    stallCountCruise++;
                }
                else if (_airPlaneState == AirPlaneState.level_flight1)
                {
                    stallCountDescentPreparation++;
                }
                else
                {
                    stallCountApproach++;
                }
                print("失速");
            }

            // With a fixedDeltaTime of 0.02, the hold reaches 0.5 after 25 steps. Even a one-step
            // stall keeps the banner visible for about half a second.
            if (stallTimerActive)
            {
                showTime += Time.fixedDeltaTime;
                if (showTime >= 0.5f)
                {
                    stallTimerActive = false;
                }
            }

            // The stall banner is the parent object of loseSpeedText. It shows while the previous
            // step's stall flag is set or during the half-second hold, and never in the first five
            // seconds.
            if ((isJudgeStatll || stallTimerActive) && totalTime > 5)
            {
                loseSpeedText.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                loseSpeedText.transform.parent.gameObject.SetActive(false);
            }

            //添加重力
            rigidbody.AddForce(new Vector3(0, -rigidbody.mass * 9.81f, 0), ForceMode.Force);
            // Stores this step's stall result for the edge test on the next call.
            isJudgeStatll = rigidbodyStall;
            //
            totalTime += Time.fixedDeltaTime;
            // The run clock is capped at 240 seconds, so the displayed time stops at four minutes.
            if (totalTime >= 4 * 60)
            {
                totalTime = 4 * 60;
            }
            // The Text on TotalTime shows the clock with two decimals, so 12.3456 becomes 12.35.
            TotalTime.GetComponent<Text>().text = totalTime.ToString("0.00");
            // StallText shows the total stall count for the run, not the per-phase count.
            StallText.text = isStallTotalTimes.ToString();

            //显示速度
            var curSpeed = 0f;
            // The velocity at the body's own position is converted into local axes, so z is the
            // speed along the aircraft's nose. It is negative when the aircraft moves backwards.
            Vector3 localVelocity = rigidbody.transform.InverseTransformDirection(rigidbody.GetPointVelocity(rigidbody.transform.position));
            curSpeed = localVelocity.z;
            // The shown value is forward speed divided by 0.5144, so 10.288 displays as 20.00.
            SpeedText.text = (curSpeed / 0.5144f).ToString("0.00");


            //起飞滑跑距离（航空米）
            var distrance = Vector3.Distance(new Vector3(planestartpoint.x, 0, planestartpoint.z), new Vector3(airCraft.transform.position.x, 0, airCraft.transform.position.z));
            // Ground distance ignores height: both points are flattened to y = 0 before measuring
            // from planestartpoint.
            distanceText.text = distrance.ToString("0.00");
            //高度（航空米）
            HeightText.text = flightLevel.ToString("0.00");

            //垂直速度  
            climbText.text = rigidbody.velocity.y.ToString("0.00");

            //滚转角度
            showflyingRoll = GetRollAngleXY(airCraft.transform);
            //推力
            PowerValue.fillAmount = Mathf.Lerp(PowerValue.fillAmount, airplaneController.thrustPercent, Time.fixedDeltaTime);
            // The fill eases toward thrustPercent by a fraction of the remaining gap equal to
            // fixedDeltaTime. With a step of 0.02 and a gap from 0 to 1, the fill reaches 0.02
            // after one step, so the gauge lags the real throttle. The text shows the fill as a
            // percentage with one decimal, so 0.653 gives "65.3%".
            PowerValueText.text = (PowerValue.fillAmount * 100).ToString("0.0") + "%";

            // planeAngle is used only for the pitch readout. Steering below uses pitchAngle, read
            // at the top of the method.
            planeAngle = GetPitchAngleYZ(airCraft.transform);
            //俯仰角度   
            angleText.text = planeAngle.ToString("0.00");
            //飞机的滚转（横侧）角度  
            rollText.text = showflyingRoll.ToString("0.00");
            //飞机的航向（偏航）角度
            directText.text = GetYawAngleXZ(airCraft.transform).ToString("0.00");
            // The displayed force is engine thrust times throttle, with negative values shown as
            // 0. A thrust of 20000 at thrustPercent 0.65 shows "13000牛".
            var resValue = aircraftPhysics.thrust * airplaneController.thrustPercent;
            if (resValue < 0)
            {
                resValue = 0;
            }
            forceText.text = resValue.ToString("0") + "牛";
            //摸拟阻力
            if (!(flightLevel > 0.2f))
            {
                // While flightLevel is at or below 0.2, a force of 0.02 × mass × 9.8 is applied
                // against the direction of travel. At rest, Unity's normalized returns the zero
                // vector, so no force is added.
                var backforce = rigidbody.velocity.normalized * -0.02f;
                rigidbody.AddForce(backforce * rigidbody.mass * 9.8f);
            }

        }
        else
        {
            // Before the run starts, the rotation is logged on every step and the throttle gauge
            // is forced to empty.
            RecordAircraftRotation("startBefore");
            //推力
            PowerValue.fillAmount = 0;
            PowerValueText.text = (PowerValue.fillAmount * 100).ToString("0.0") + "%";
        }

        // After the third counted stall, the crash sequence runs once. boomonce stops both this
        // check and the overspeed check below from firing again, and boomStatus 7 records the
        // cause.
        if (isStallTotalTimes >= 3 && !boomonce)
        {
            boomonce = true;
            runboom();
            unNormalStop = true;
            boomStatus = 7;
        }
        //计时器
        if (culaClimb)
        {
            // These timers are switched by the phase machine: culaClimb runs from lift-off to the
            // end of climb, culFlying during cruise, and culaLanding from the start of descent to
            // landingHeightCoef.
            climbTime += Time.fixedDeltaTime;
        }

        if (culFlying)
        {

            flyingTime += Time.fixedDeltaTime;
        }
        if (culaLanding)
        {

            landingTime += Time.fixedDeltaTime;
        }
        if (culaTotalTime)
        {

            // When culaTotalTime is set, totalTime gains another fixedDeltaTime here. This is
            // separate from the advance inside the startCTime block, and this increment has no
            // 240-second cap.
            totalTime += Time.fixedDeltaTime;
        }




        //飞机最大速度
        var thrust = 0.0f;
        // Despite its name, thrust holds the forward speed along the nose in local axes, not a
        // force. It is computed even when startCTime is false, and every phase below compares
        // speeds against it.
        Vector3 maxlocalVelocity = rigidbody.transform.InverseTransformDirection(rigidbody.GetPointVelocity(rigidbody.transform.position));
        thrust = maxlocalVelocity.z;
        // maxSpeed only ever rises, so the readout holds the peak forward speed of the run.
        if (thrust > maxSpeed)
        {
            maxSpeed = thrust;
            maxSpeedText.text = maxSpeed.ToString("0.00");
        }
        //如果速度大于205.8
        if (thrust >= 205.8 && !boomonce)
        {
            boomonce = true;
            runboom();
            unNormalStop = true;
            boomStatus = 5;
        }


        // Exactly one phase runs per call, chosen by _airPlaneState. A phase change written here
        // takes effect on the next call, although the transition step usually also sets the
        // throttle.
        switch (_airPlaneState)
        {
            case AirPlaneState.init:
                break;
            case AirPlaneState.taking_off:
                {
                    // While vertical speed is below 0.1, the takeoff banner is shown and the climb
                    // readout is pinned at 0.
                    if (rigidbody.velocity.y < 0.1f)
                    {
                        StatuBg.gameObject.SetActive(true);
                        StatuBg1.gameObject.SetActive(false);

                        StatuText.text = "起飞和爬升阶段";
                        climbText.text = (0).ToString("0.00");
                    }
                    // Full throttle is commanded on every step of the takeoff phase, overriding
                    // any other value.
                    airplaneController.thrustPercent = 1f;
                    // Pitch smaller than 0.5 in either direction is shown as 0, so small jitter on
                    // the ground does not appear in the readout.
                    if (System.Math.Abs(pitchAngle) < 0.5f)
                    {
                        angleText.text = (0).ToString("0.00");
                    }

                    // Above speedCoef4 the aircraft is in the rotation part of the roll and pitch
                    // is steered. At or below it, the else branch only checks for lift-off and
                    // tracks peak lift.
                    if (thrust > speedCoef4)
                    {
                        if (!ismore30)
                        {
                            // On the first step above speedCoef4, upTime3 marks the start of
                            // rotation. The flat distance from the start point is shown and stored
                            // as runningBeforeDistance, and ismore30 latches so this runs once.
                            if (!isUpTime3)
                            {
                                RecordAircraftRotation("taking_off");
                                isUpTime3 = true;
                                upTime3 = totalTime;
                            }
                            takeOff30DisText.text = Vector3.Distance(new Vector3(planestartpoint.x, 0, planestartpoint.z), new Vector3(airCraft.transform.position.x, 0, airCraft.transform.position.z)).ToString("0.00") + "米";
                            ismore30 = true;
                            var distance = Vector3.Distance(new Vector3(planestartpoint.x, 0, planestartpoint.z), new Vector3(airCraft.transform.position.x, 0, airCraft.transform.position.z));
                            runningBeforeDistance = distance;
                        }


                        // upTime1 is the first moment pitch exceeds 0.1. Its text shows the delay
                        // since upTime3.
                        if (pitchAngle > 0.1f + 0 && !isUpTime1)
                        {
                            isUpTime1 = true;
                            upTime1 = totalTime;
                            upTimeText1.text = (upTime1 - upTime3).ToString("0.00") + "s";
                        }
                        // isInUpTime stays true for 2.5 seconds after upTime1.
                        if (totalTime - upTime1 < 2.5f)
                        {
                            isInUpTime = true;
                        }
                        else
                        {
                            isInUpTime = false;
                        }

                        // pitchManeuverability is the time from upTime3 until pitch first passes
                        // 1, clamped so it is never negative.
                        if (pitchAngle > 1f && !isUpTime7)
                        {
                            isUpTime7 = true;
                            upTime7 = totalTime;
                            pitchManeuverability = upTime7 - upTime3;
                            if (pitchManeuverability < 0)
                            {
                                pitchManeuverability = 0;
                            }
                        }

                        // upTime2 is when pitch first reaches 14.9, the lower edge of the target
                        // band. Its text shows the time since upTime1.
                        if (pitchAngle >= 14.9f && !isUpTime2)
                        {
                            isUpTime2 = true;
                            upTime2 = totalTime;
                            upTimeText.text = (upTime2 - upTime1).ToString("0.00") + "s";
                        }
                        currentV = rigidbody.velocity;

                        // This is a three-band pitch hold around 15, and the later phases use the
                        // same pattern with their own targets. Above 15.1 the command is
                        // +sensitivity × precentCoef1. Between 14.9 and 15.1 it is −0.5 ×
                        // sensitivity × precentCoef. Below 14.9 it is −sensitivity × precentCoef.
                        // At exactly 14.9 or 15.1 no branch matches, so precent keeps its previous
                        // value.
                        var maxAngle = 15 + 0.1f;
                        var minAngle = 15 - 0.1f;

                        if (pitchAngle > maxAngle)
                        {
                            precent = -1f * precentCoef1;
                        }
                        else if (pitchAngle < maxAngle && pitchAngle > minAngle)
                        {
                            precent = 0.5f * precentCoef;
                        }
                        else if (pitchAngle < minAngle)
                        {
                            precent = 1f * precentCoef;
                        }
                        airplaneController.pitch = airplaneController.pitchControlSensitivity * (precent * -1);
                    }
                    else
                    {
                        // When lift-off happens without exceeding speedCoef4, this branch handles
                        // it. Once flightLevel exceeds 0.2, the roll distance and heading change
                        // are recorded, the climb timer starts, and the phase switches to Climb at
                        // 95% throttle.
                        if (flightLevel > 0.2f)
                        {
                            isLeaveBefore = true;
                            upTime4 = totalTime;
                            upTimeText2.text = (upTime4 - upTime3).ToString("0.00") + "s";
                            isOnceRecordStartTakeOff = true;
                            var distance = Vector3.Distance(new Vector3(planestartpoint.x, 0, planestartpoint.z), new Vector3(airCraft.transform.position.x, 0, airCraft.transform.position.z));
                            runningDistance = distance;

                            // runningAngle is the heading change since orignalAngleDynamic,
                            // wrapped into (−180, 180): 350 − 10 = 340 becomes −20. The current
                            // heading then becomes the new reference for the climb.
                            runningAngle = GetYawAngleXZ(airCraft.transform) - orignalAngleDynamic;
                            orignalAngleDynamic = GetYawAngleXZ(airCraft.transform);
                            if (runningAngle >= 180)
                            {
                                runningAngle -= 360;
                            }
                            else if (runningAngle <= -180)
                            {
                                runningAngle += 360;
                            }
                            Debug.LogFormat("滑跑距离为{0},滑跑偏离角度为{1}", runningDistance, runningAngle);
                            culaClimb = true;
                            RecordAircraftRotation("Climb");
                            _airPlaneState = AirPlaneState.Climb;
                            lastAircraftPos = airCraft.transform.position;
                            airplaneController.thrustPercent = 0.95f;
                            isUseThrust = false;




                        }
                        // maxLiftForce tracks peak lift only while forward speed is at or below
                        // speedCoef4.
                        if (aircraftPhysics.liftForce > maxLiftForce)
                        {
                            maxLiftForce = aircraftPhysics.liftForce;
                        }
                    }

                    // After rotation has started, lift-off is handled here instead.
                    // isOnceRecordStartTakeOff prevents a second recording if the else branch
                    // above already ran this step. The return ends the call immediately.
                    if (ismore30)
                    {
                        if (flightLevel > 0.2f && !isOnceRecordStartTakeOff)
                        {
                            upTime4 = totalTime;
                            upTimeText2.text = (upTime4 - upTime3).ToString("0.00") + "s";
                            isOnceRecordStartTakeOff = true;
                            var distance = Vector3.Distance(new Vector3(planestartpoint.x, 0, planestartpoint.z), new Vector3(airCraft.transform.position.x, 0, airCraft.transform.position.z));
                            runningDistance = distance;
                            runningAngle = GetYawAngleXZ(airCraft.transform) - orignalAngleDynamic;
                            orignalAngleDynamic = GetYawAngleXZ(airCraft.transform);
                            if (runningAngle >= 180)
                            {
                                runningAngle -= 360;
                            }
                            else if (runningAngle <= -180)
                            {
                                runningAngle += 360;
                            }
                            Debug.LogFormat("滑跑距离为{0},滑跑偏离角度为{1}", runningDistance, runningAngle);
                            culaClimb = true;
                            _airPlaneState = AirPlaneState.Climb;
                            lastAircraftPos = airCraft.transform.position;
                            airplaneController.thrustPercent = 0.95f;
                            isUseThrust = false;
                            return;
                        }
                        // Until lift-off, lift divided by weight is added every step. A value of 1
                        // means lift equals weight on that step, and the field is a running sum
                        // rather than an average.
                        takeOffAveLiftToMass += aircraftPhysics.liftForce / rigidbody.mass / 9.8f;
                        // Every step of the roll runs the area test. Outside the area, PauseGame
                        // is called and isSafeLanding is cleared. The test is the same whether or
                        // not rotation has started.
                        if (isINTheLandingArea(10000d, 31d) == false)
                        {
                            PauseGame();
                            isSafeLanding = false;
                        }
                        else
                        {
                            isSafeLanding = true;
                        }
                    }
                    else
                    {
                        if (isINTheLandingArea(10000d, 31d) == false)
                        {
                            PauseGame();
                            isSafeLanding = false;
                        }
                        else
                        {
                            isSafeLanding = true;
                        }
                    }

                    break;
                }
            case AirPlaneState.Climb:
                {
                    // Below heightCoef2, the climb holds pitch around climbAngle with the
                    // three-band rule. It also adds lift/weight, lift/drag and vertical speed
                    // every step for later averages.
                    if (flightLevel < heightCoef2)
                    {


                        totalAvgClimbLiftWeightRatio += aircraftPhysics.liftForce / rigidbody.mass / 9.8f;
                        totalAvgClimbLiftDragRatio += aircraftPhysics.liftForce / aircraftPhysics.airDrag.magnitude;

                        // In the climb, isInUpTime is true within 1 second of upTime1 or within 2
                        // seconds of upTime3.
                        if (totalTime - upTime1 < 1f || totalTime - upTime3 < 2)
                        {
                            isInUpTime = true;
                        }
                        else
                        {
                            isInUpTime = false;
                        }

                        // This catches the 14.9 pitch mark if the aircraft did not reach it during
                        // the takeoff roll.
                        if (pitchAngle >= 14.9f && !isUpTime2)
                        {
                            print("记录15俯仰角度");
                            isUpTime2 = true;
                            upTime2 = totalTime;
                            upTimeText.text = (upTime2 - upTime1).ToString("0.00") + "s";
                        }

                        // totalVS and timerV give the average climb rate shown when the climb
                        // ends.
                        totalVS += rigidbody.velocity.y;
                        timerV++;

                        // maxVS keeps the highest vertical speed seen during the climb.
                        if (maxVS < rigidbody.velocity.y)
                        {
                            maxVS = rigidbody.velocity.y;
                            maxVSText.text = maxVS.ToString("0.0") + "m/s";
                        }
                        var maxAngle = climbAngle + 0.1f;
                        var minAngle = climbAngle - 0.1f;

                        if (pitchAngle > maxAngle)
                        {
                            precent = -1f * precentCoef1;
                        }
                        else if (pitchAngle < maxAngle && pitchAngle > minAngle)
                        {
                            precent = 0.5f * precentCoef;
                        }
                        else if (pitchAngle < minAngle)
                        {
                            precent = 1f * precentCoef;
                        }
                        airplaneController.pitch = airplaneController.pitchControlSensitivity * (precent * -1);

                    }
                    else if (flightLevel >= heightCoef2)
                    {
                        //爬升结束
                        _audio01.clip = Clips[5];
                        _audio01.loop = true;
                        _audio01.Play();

                        // The average climb rate is summed vertical speed over the step count, so
                        // 300 over 60 steps shows "5.0m/s".
                        aveVSText.text = (totalVS / timerV).ToString("0.0") + "m/s";
                        // When the climb ends, throttle drops to 75% and the phase switches to
                        // Climb1. upTime8 marks the start of level-off.
                        airplaneController.thrustPercent = 0.75f;
                        RecordAircraftRotation("Climb1");
                        _airPlaneState = AirPlaneState.Climb1;
                        if (!isUpTime8)
                        {
                            isUpTime8 = true;
                            upTime8 = totalTime;
                        }
                        // Formatting with "0" and parsing back rounds to whole metres, so 123.6
                        // becomes 124. Both calls use the current culture, so the round trip
                        // matches. The climb distance is this value minus the roll distance.
                        recordClimbDistance = float.Parse(Vector3.Distance(new Vector3(planestartpoint.x, 0, planestartpoint.z), new Vector3(airCraft.transform.position.x, 0, airCraft.transform.position.z)).ToString("0"));
                        climbingDistance = recordClimbDistance - runningDistance;

                        culaClimb = false;
                        // climbTime stops growing once culaClimb is cleared, so climbingTime is
                        // the time from lift-off to heightCoef2.
                        climbingTime = climbTime;

                        // climbingAngle is the heading change since lift-off, wrapped into (−180,
                        // 180). orignalAngleDynamic is not moved here.
                        climbingAngle = GetYawAngleXZ(airCraft.transform) - orignalAngleDynamic;
                        if (climbingAngle >= 180)
                        {
                            climbingAngle -= 360;
                        }
                        else if (climbingAngle <= -180)
                        {
                            climbingAngle += 360;
                        }
                    }

                    // Descending below a flightLevel of 3 during the climb triggers the area test,
                    // which pauses if the aircraft is outside.
                    if (flightLevel < 3 && rigidbody.velocity.y < 0)
                    {
                        if (isINTheLandingArea(10000d, 31d) == false)
                        {
                            PauseGame();
                            isSafeLanding = false;
                        }
                        else
                        {
                            isSafeLanding = true;
                        }
                    }

                    break;
                }
            case AirPlaneState.Climb1:
                {
                    // During level-off, pitch is held between 0 and 2, with a zero command inside
                    // the band.
                    StatuBg.gameObject.SetActive(false);
                    StatuBg1.gameObject.SetActive(true);

                    StatuText.text = "改平阶段";

                    var maxAngle = 0 + 2;
                    var minAngle = 0 + 0;
                    if (pitchAngle > maxAngle)
                    {
                        precent = -1f * precentCoef1;
                    }
                    else if (pitchAngle < maxAngle && pitchAngle > minAngle)
                    {
                        precent = 0f * precentCoef;
                    }
                    else if (pitchAngle < minAngle)
                    {
                        precent = 1f * precentCoef;
                    }


                    airplaneController.pitch = airplaneController.pitchControlSensitivity * (precent * -1);

                    // The first step with pitch strictly between 0 and 2 ends level-off. upTime9
                    // gives levelOffDuration measured from upTime8. planestartuppoint becomes the
                    // origin for the cruise and descent distances.
                    if (pitchAngle < 0 + 2 && pitchAngle > 0)
                    {
                        if (!isUpTime9)
                        {
                            isUpTime9 = true;
                            upTime9 = totalTime;
                            levelOffDuration = upTime9 - upTime8;
                        }
                        recordlevelOffDistance = float.Parse(Vector3.Distance(new Vector3(planestartpoint.x, 0, planestartpoint.z), new Vector3(airCraft.transform.position.x, 0, airCraft.transform.position.z)).ToString("0"));
                        _airPlaneState = AirPlaneState.level_flight;
                        RecordAircraftRotation("level_flight");
                        planestartuppoint = airCraft.transform.position;


                        // flyingRoll1 is the roll at cruise entry, compared with the roll at
                        // cruise exit.
                        flyingRoll1 = GetRollAngleXY(airCraft.transform);
                    }
                    break;
                }
            case AirPlaneState.level_flight:
                {
                    // maxCruiseSpeed keeps the peak forward speed in cruise, together with the
                    // lift ratios at that moment.
                    if (maxCruiseSpeed < thrust)
                    {
                        maxCruiseLiftWeightRatio = aircraftPhysics.liftForce / rigidbody.mass / 9.8f;
                        maxCruiseLiftDragRatio = aircraftPhysics.liftForce / aircraftPhysics.airDrag.magnitude;
                        maxCruiseSpeed = thrust;
                    }

                    totalAvgCruiseLiftWeightRatio += aircraftPhysics.liftForce / rigidbody.mass / 9.8f;
                    totalAvgCruiseLiftDragRatio += aircraftPhysics.liftForce / aircraftPhysics.airDrag.magnitude;
                    culFlying = true;

                    // On the first cruise step, the phase stall count is cleared. The start height
                    // fHins and the heading reference are stored, and throttle is set to 65%.
                    if (!isOnceRecordfHins)
                    {
                        isStallTimes = 0;
                        StatuBg.gameObject.SetActive(true);
                        StatuBg1.gameObject.SetActive(false);

                        StatuText.text = "巡航阶段";
                        isOnceRecordfHins = true;
                        fHins = airCraft.transform.position.y;
                        orignalAngleDynamic = GetYawAngleXZ(airCraft.transform);
                        print("airCraft.transform.eulerAngles巡航阶段:" + airCraft.transform.eulerAngles);
                        airplaneController.thrustPercent = 0.65f;
                    }


                    var distanceTemp = Vector3.Distance(new Vector3(planestartuppoint.x, 0, planestartuppoint.z), new Vector3(airCraft.transform.position.x, 0, airCraft.transform.position.z));

                    // Until the flat distance from planestartuppoint reaches distanceCoef1, pitch
                    // is held in the 0 to 2 band. At exactly distanceCoef1 the first branch wins.
                    if (distanceTemp <= distanceCoef1)//不动高度
                    {
                        var maxAngle = 0 + 2;
                        var minAngle = 0 + 0;
                        if (pitchAngle > maxAngle)
                        {
                            precent = -1f * precentCoef1;
                        }
                        else if (pitchAngle < maxAngle && pitchAngle > minAngle)
                        {
                            precent = 0f * precentCoef;
                        }
                        else if (pitchAngle < minAngle)
                        {
                            precent = 1f * precentCoef;
                        }


                        airplaneController.pitch = airplaneController.pitchControlSensitivity * (precent * -1);
                    }
                    else if (distanceTemp >= distanceCoef1)//开始下降
                    {
                        //巡航最大最小高度
                        if (!isOnceRecordfHmax)
                        {
                            isUseThrust = false;

                            // fHmax − fHins is the height change over the cruise leg. Throttle
                            // drops to 20% once.
                            isOnceRecordfHmax = true;
                            fHmax = airCraft.transform.position.y;
                            flyHighmins = fHmax - fHins;

                            airplaneController.thrustPercent = 0.2f;
                        }
                        if (!isUpTime10)
                        {
                            isUpTime10 = true;
                            upTime10 = totalTime;
                        }

                        // The phase switches to descent preparation. recordCuriseDistance is
                        // measured from planestartpoint, not from planestartuppoint.
                        _airPlaneState = AirPlaneState.level_flight1;
                        RecordAircraftRotation("level_flight1");
                        recordCuriseDistance = Vector3.Distance(new Vector3(planestartpoint.x, 0, planestartpoint.z), new Vector3(airCraft.transform.position.x, 0, airCraft.transform.position.z));

                        flyingRoll2 = GetRollAngleXY(airCraft.transform);
                        // Roll drift over the cruise is wrapped the same way: flyingRoll1 = 170
                        // and flyingRoll2 = −170 give −340, which becomes 20.
                        flyingRoll = flyingRoll2 - flyingRoll1;

                        if (flyingRoll >= 180)
                        {
                            flyingRoll -= 360;
                        }
                        else if (flyingRoll <= -180)
                        {
                            flyingRoll += 360;
                        }

                        // directionAngle is the heading change since the first cruise step.
                        directionAngle = GetYawAngleXZ(airCraft.transform) - orignalAngleDynamic;
                        if (directionAngle >= 180)
                        {
                            directionAngle -= 360;
                        }
                        else if (directionAngle <= -180)
                        {
                            directionAngle += 360;
                        }

                        print("airCraft.transform.eulerAngles:" + airCraft.transform.eulerAngles + "---orignalAngleDynamic:" + orignalAngleDynamic);

                        Debug.LogFormat("航迹偏离角度为{0},飞行姿态滚转角度为{1}", directionAngle, flyingRoll);
                        // Clearing culFlying stops flyingTime.
                        culFlying = false;
                    }



                    if (flightLevel < 3 && rigidbody.velocity.y < 0)
                    {
                        if (isINTheLandingArea(10000d, 31d) == false)
                        {
                            PauseGame();
                            isSafeLanding = false;
                        }
                        else
                        {
                            isSafeLanding = true;
                        }
                    }
                    break;
                }
            case AirPlaneState.level_flight1:
                {
                    StatuBg.gameObject.SetActive(false);
                    StatuBg1.gameObject.SetActive(true);

                    StatuText.text = "降落准备阶段";

                    // distanceCoef2 is the length of the descent-preparation leg beyond the cruise
                    // distance, again measured from planestartuppoint.
                    var distanceTemp = Vector3.Distance(new Vector3(planestartuppoint.x, 0, planestartuppoint.z), new Vector3(airCraft.transform.position.x, 0, airCraft.transform.position.z));

                    // Between distanceCoef1 and distanceCoef1 + distanceCoef2, pitch is held at 0
                    // to 2. Below distanceCoef1 neither branch runs, and the controls keep their
                    // last values.
                    if (distanceTemp >= distanceCoef1 && distanceTemp < distanceCoef1 + distanceCoef2)
                    {
                        var maxAngle = 0 + 2;
                        var minAngle = 0 + 0;
                        if (pitchAngle > maxAngle)
                        {
                            precent = -1f * precentCoef1;
                        }
                        else if (pitchAngle < maxAngle && pitchAngle > minAngle)
                        {
                            precent = 0f * precentCoef;
                        }
                        else if (pitchAngle < minAngle)
                        {
                            precent = 1f * precentCoef;
                        }


                        airplaneController.pitch = airplaneController.pitchControlSensitivity * (precent * -1);
                    }
                    else if (distanceTemp >= distanceCoef1 + distanceCoef2)//开始下降
                    {
                        // At the end of the leg, the height is shown and the heading reference is
                        // reset for landing deviation. The phase enters landing at 10% throttle
                        // and starts landingTime.
                        landheightText.text = flightLevel.ToString("0.0") + "米";
                        orignalAngleDynamic = GetYawAngleXZ(airCraft.transform);
                        _airPlaneState = AirPlaneState.landing;
                        RecordAircraftRotation("landing");
                        isUseThrust = false;
                        isStallTimes = 0;
                        StatuBg.gameObject.SetActive(true);
                        StatuBg1.gameObject.SetActive(false);

                        StatuText.text = "降落阶段";
                        culaLanding = true;
                        airplaneController.thrustPercent = 0.1f;
                    }
                    break;
                }
            case AirPlaneState.landing:
                {
                    // The descent continues while flightLevel is at or above landingHeightCoef.
                    // Its first step records speed, height, time upTime11 and distance from
                    // planestartuppoint.
                    if (flightLevel >= landingHeightCoef && landingState == 0)
                    {
                        if (!isUpTime11)
                        {
                            recordDescentVelocity = thrust;
                            isUpTime11 = true;
                            upTime11 = totalTime;
                            recordDescentHeight = flightLevel;
                            recordDescentDistance1 = Vector3.Distance(new Vector3(planestartuppoint.x, 0, planestartuppoint.z), new Vector3(airCraft.transform.position.x, 0, airCraft.transform.position.z));

                        }
                        totalAvgDescentLiftWeightRatio += aircraftPhysics.liftForce / rigidbody.mass / 9.8f;
                        totalAvgDescentLiftDragRatio += aircraftPhysics.liftForce / aircraftPhysics.airDrag.magnitude;
                        // landingVS and landingtimerV are the sums for the descent sink rate.
                        // minLandingVS keeps the most negative vertical speed seen.
                        landingVS += rigidbody.velocity.y;
                        landingtimerV++;
                        if (rigidbody.velocity.y < minLandingVS)
                        {
                            minLandingVS = rigidbody.velocity.y;
                            minLandingVSText.text = minLandingVS.ToString() + "m/s";
                        }
                        // The zero pitch set here is overwritten by the hold below in the same
                        // step. The target is −5 ± 0.1, with a zero command inside the band.
                        airplaneController.pitch = 0;
                        land20TimeText.text = (landingTime).ToString("0.0") + "s";

                        var maxAngle = -5 + 0.1f;
                        var minAngle = -5 - 0.1f;
                        if (pitchAngle > maxAngle)
                        {
                            precent = -1f * precentCoef1;
                        }
                        else if (pitchAngle < maxAngle && pitchAngle > minAngle)
                        {
                            precent = 0f * precentCoef;
                        }
                        else if (pitchAngle < minAngle)
                        {
                            precent = 1f * precentCoef;
                        }


                        airplaneController.pitch = airplaneController.pitchControlSensitivity * (precent * -1);

                        if (airplaneController.thrustPercent < 0)
                        {
                            airplaneController.thrustPercent = 0;
                        }
                    }
                    else if (flightLevel < landingHeightCoef)
                    {
                        // Below landingHeightCoef, upTime12 and approach15mSpeed are recorded
                        // once. landingState restarts at 0 and the phase becomes end_of_flight.
                        if (!isUpTime12)
                        {
                            isUpTime12 = true;
                            upTime12 = totalTime;
                            recordDescentDistance2 = Vector3.Distance(new Vector3(planestartuppoint.x, 0, planestartuppoint.z), new Vector3(airCraft.transform.position.x, 0, airCraft.transform.position.z));
                            approach15mSpeed = thrust;
                        }
                        RecordAircraftRotation("end_of_flight");
                        _airPlaneState = AirPlaneState.end_of_flight;
                        culaLanding = false;
                        landingState = 0;
                    }
                    break;
                }
            case AirPlaneState.end_of_flight:
                {
                    if (landingState == 0)
                    {
                        // In the flare (landingState 0), throttle is landingThrustCoef and pitch
                        // is held around landingAngleCoef. The first step stores
                        // landingStartPosition, which is the origin of the rollout distance.
                        totalAvgLandingLiftWeightRatio += aircraftPhysics.liftForce / rigidbody.mass / 9.8f;
                        totalAvgLandingLiftDragRatio += aircraftPhysics.liftForce / aircraftPhysics.airDrag.magnitude;
                        if (!isOnceRecord30HeightLanding)
                        {

                            isUseThrust = false;

                            landingStartPosition = airCraft.transform.position;
                            isOnceRecord30HeightLanding = true;
                            land20SpeedText.text = thrust.ToString("0.0") + "m/s";

                        }
                        airplaneController.thrustPercent = landingThrustCoef;
                        //俯仰角
                        var maxAngle = landingAngleCoef + 0.1f;
                        var minAngle = landingAngleCoef - 0.1f;
                        if (pitchAngle > maxAngle)
                        {
                            precent = -1f * precentCoef1;
                        }
                        else if (pitchAngle < maxAngle && pitchAngle > minAngle)
                        {
                            precent = 0.5f * precentCoef;
                        }
                        else if (pitchAngle < minAngle)
                        {
                            precent = 1f * precentCoef;
                        }

                        // upTime20 is the first step after upTime12 with pitch at or above 0.
                        if (pitchAngle >= 0 && !isUpTime20)
                        {
                            isUpTime20 = true;
                            upTime20 = totalTime;
                            land20To0TimeText.text = (upTime20 - upTime12).ToString("0.00") + "s";
                        }


                        airplaneController.pitch = airplaneController.pitchControlSensitivity * (precent * -1);
                        // The height for capturing touchdown sink rate depends on how long the
                        // descent took: 2 if landingTime is under 16 seconds, otherwise 1.2.
                        if (landingTime < 16)
                        {
                            judgeLandingValueHeight = 2;
                        }
                        else
                        {
                            judgeLandingValueHeight = 1.2f;
                        }

                        // landingY is captured once, as the vertical speed just before touchdown,
                        // for the G estimate. Setting isEndJudgeStall stops stall counting from
                        // here on.
                        if (flightLevel < judgeLandingValueHeight && !isGetLandingY)
                        {
                            isEndJudgeStall = true;
                            isGetLandingY = true;
                            landingY = rigidbody.velocity.y;
                        }

                        // Dropping below landingHeight counts as touchdown. The first time, it
                        // records upTime13, the distance from planestartuppoint and mass divided
                        // by forward speed. Throttle is cut, the landing sound plays and the state
                        // moves to 1.
                        if (flightLevel < landingHeight)
                        {
                            if (!isUpTime13)
                            {
                                isUpTime13 = true;
                                upTime13 = totalTime;
                                //记录20m到接地时的距离
                                landingDistance20mToTouchdown = Vector3.Distance(new Vector3(planestartuppoint.x, 0, planestartuppoint.z), new Vector3(airCraft.transform.position.x, 0, airCraft.transform.position.z));
                                touchdownWeightSpeedRatio = rigidbody.mass / thrust;
                                massToSpeeedText.text = touchdownWeightSpeedRatio.ToString("0.00");
                            }
                            RecordAircraftRotation("landingState1");
                            playLandingSound();
                            airplaneController.thrustPercent = 0;
                            landingState = 1;
                        }

                    }
                    else if (landingState == 1)
                    {
                        // landingState 1 normally lasts one step. It reports touchdown speed and
                        // angles and then moves to rollout, or pauses if the aircraft is outside
                        // the area.
                        if (pitchAngle > 0 && !isUpTime20)
                        {
                            isUpTime20 = true;
                            upTime20 = totalTime;
                            land20To0TimeText.text = (upTime20 - upTime12).ToString("0.00") + "s";
                        }
                        //接地速度
                        landSpeedText.text = thrust.ToString("0.0") + "m/s";

                        //落地偏离跑道角度
                        landingAngle = GetYawAngleXZ(airCraft.transform) - orignalAngleDynamic;
                        landingorignalAngle = GetYawAngleXZ(airCraft.transform);
                        if (landingAngle >= 180)
                        {
                            landingAngle -= 360;
                        }
                        else if (landingAngle <= -180)
                        {
                            landingAngle += 360;
                        }

                        // landingGvalue is |landingY / landingGCoef5 / 9.8|. For example, a
                        // landingY of −5.88 with landingGCoef5 at 0.2 gives 3.0, which reaches the
                        // limit and runs the crash with boomStatus 4. Unlike the other crash
                        // checks, this one does not test boomonce first.
                        landingGvalue = Mathf.Abs(landingY / landingGCoef5 / 9.8f);
                        landVSpeedText.text = landingY.ToString("0.000") + "m/s";
                        landingClimbVSText.text = rigidbody.velocity.y.ToString("0.00") + "m/s";
                        //触地重力大
                        if (landingGvalue >= 3)
                        {
                            boomonce = true;
                            runboom();
                            unNormalStop = true;
                            boomStatus = 4;

                        }

                        // Outside the area at touchdown, the landing is flagged with
                        // isLandingUnNormalStop and paused. Inside the area, the state moves to
                        // rollout.
                        if (isINTheLandingArea(10000d, 31d) == false)
                        {
                            isLandingUnNormalStop = true;
                            isSafeLanding = false;
                            print("isLandingUnNormalStop出界");
                            PauseGame();
                        }
                        else
                        {
                            RecordAircraftRotation("landingState2");
                            print("没出界");
                            landingState = 2;
                            isSafeLanding = true;
                        }
                    }
                    else if (landingState == 2)
                    {
                        var maxAngle = 0 + 0.1f;
                        var minAngle = 0 + -0.1f;
                        if (pitchAngle > maxAngle)
                        {
                            precent = -1f * precentCoef1;
                        }
                        else if (pitchAngle < maxAngle && pitchAngle > minAngle)
                        {
                            precent = 0f * precentCoef;
                        }
                        else if (pitchAngle < minAngle)
                        {
                            precent = 1f * precentCoef;
                        }

                        // During rollout the pitch command is zero, small vertical speed and pitch
                        // readouts are pinned at 0, and the area is checked on every step.
                        if (rigidbody.velocity.y < 0.1f)
                        {
                            climbText.text = (0).ToString("0.00");
                        }
                        if (System.Math.Abs(pitchAngle) < 0.5f)
                        {
                            angleText.text = (0).ToString("0.00");
                        }

                        airplaneController.pitch = 0;
                        if (!isOnceRecordStartisLanding)
                        {
                            isOnceRecordStartisLanding = true;
                        }

                        if (isINTheLandingArea(10000d, 31d) == false)
                        {
                            PauseGame();
                            isSafeLanding = false;
                        }
                        else
                        {
                            isSafeLanding = true;
                        }

                        // A forward speed under 1 ends the rollout. Otherwise the else branch
                        // keeps braking.
                        if ((thrust) < 1)
                        {
                            if (!isOnceRecordisLanding)
                            {
                                _audio01.Stop();
                                _audio02.Stop();
                                isOnceRecordisLanding = true;
                                // endLandingAngle is the heading change since touchdown. The
                                // comparisons here are strict, so exactly ±180 is left unwrapped.
                                endLandingAngle = GetYawAngleXZ(airCraft.transform) - landingorignalAngle;
                                if (endLandingAngle > 180)
                                {
                                    endLandingAngle -= 360;
                                }
                                else if (endLandingAngle < -180)
                                {
                                    endLandingAngle += 360;
                                }
                                var pos1 = new Vector3(landingStartPosition.x, 0, landingStartPosition.z);
                                var pos2 = new Vector3(airCraft.transform.position.x, 0, airCraft.transform.position.z);
                                // landingDistance is the flat distance from the start of the flare
                                // to the stop point.
                                landingDistance = (pos1 - pos2).magnitude;


                            }



                            if (isINTheLandingArea(10000d, 31d) == false)
                            {
                                PauseGame();
                                isSafeEnding = false;
                            }
                            else
                            {
                                isSafeEnding = true;
                            }


                            // runPauseOnce makes the stop happen once. flyTotalTime is capped at
                            // 240, the body is frozen in all axes, and startCTime is cleared so
                            // the readout block above stops updating.
                            if (!runPauseOnce)
                            {
                                runPauseOnce = true;
                                flyTotalTime = totalTime;
                                if (flyTotalTime >= 4 * 60)
                                {
                                    flyTotalTime = 4 * 60;
                                }

                                //停止飞行
                                rigidbody.constraints = RigidbodyConstraints.FreezeAll;
                                isPause = true;
                                startCTime = false;
                                stopTime = 3f;


                            }
                        }
                        else
                        {
                            //添加摩拟阻力   继续滑行
                            Vector3 backforce = rigidbody.velocity.normalized * -0.3f;
                            // The braking force is 0.3 × mass × 9.8 against the velocity, fifteen
                            // times the ground drag used above. A mass of 1000 gives 2940.
                            rigidbody.AddForce(backforce * rigidbody.mass * 9.8f);

                        }
                    }

                    break;
                }

        }
    }



    /// <summary>
    /// Returns the smallest of three values, with ties going to the earlier argument: (2, 1, 1)
    /// returns num2.
    /// </summary>
    float GetMinValue(float num1, float num2, float num3)
    {
        if (num1 <= num2 && num1 <= num3)
            return num1;
        else if (num2 <= num1 && num2 <= num3)
            return num2;
        else
            return num3;
    }

    /// <summary>
    /// float类型数据 显示数据类型转换（2位小数）
    /// </summary>
    /// <param name="number"></param>
    /// <returns></returns>
    private float RoundFloat(float number)
    {
        // Rounds through text to two decimals, so 3.14159 gives 3.14. Formatting and parsing both
        // use the current culture. The result is a float nearest to that text, not an exact
        // decimal.
        return float.Parse(number.ToString("0.00"));


    }

    /// <summary>
    /// Vector3数据 显示数据类型转换（3为小数）
    /// </summary>
    /// <returns></returns>
    private Vector3 RoundVector3(Vector3 vec)
    {
        // Each component is rounded through text to three decimals, so 1.23456 becomes 1.235,
        // using the current culture for both steps.
        float x = float.Parse(vec.x.ToString("0.000"));
        float y = float.Parse(vec.y.ToString("0.000"));
        float z = float.Parse(vec.z.ToString("0.000"));
        return new Vector3(x, y, z);
    }
}
