/*
 * Scores a finished flight from thirteen measured values, stores rounded measurements and derived
 * phase averages in airInfo.flightData, and shows everything on the completion panel. Each
 * measurement becomes a sub-score that is full up to a threshold, loses points linearly beyond it
 * and is clamped at zero. The maximums add up to 30 for takeoff, 30 for cruise and 40 for landing,
 * so the total tops out at 100. Next, _airPlaneState at the moment the flight ended decides which
 * phases were reached; the rest are voided as NaN values and zero scores. After that the method
 * picks a result label from boomStatus, timeout, bounds and the score band, serializes the plane
 * and result data and posts them, and schedules CloseEffect.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public partial class InitPlaneOld
{
    // 获取飞行情况
    private void ShowMissionComplete(float runningDistance, float runningAngle, float ClimbingTime, float climbingAngle,
        float flyingAngle, float flyingRoll, float flyingTime, float flyHighmins, float landingTime, float landingAngle,
        float landingGvalue, float endLandingAngle, float landingdistance)
    {
        // This runs before any value is scored or stored, so the logs are saved whatever the later
        // state branches do to the report.
        SaveAircraftRotationLogs();
        print("flyingRoll:" + flyingRoll);
        float runningDistanceScore;
        // Takeoff run distance is rounded to whole metres and loses 0.02 points per metre past
        // 350. For example, 400 gives 10 - 50 * 0.02 = 9.00. Anything from 850 upward computes to
        // 0 or less and is clamped to 0 below.
        if (Mathf.Round(runningDistance) > 350)
        {
            runningDistanceScore = 10 - Mathf.Abs(Mathf.Round(runningDistance) - 350) * 0.02f;
            runningDistanceScore = (float)Math.Round(runningDistanceScore, 2);
        }
        else
        {
            runningDistanceScore = 10;
        }

        // Every sub-score gets this same floor, so a very bad measurement costs at most that
        // item's own maximum and never drags down the other items.
        if (runningDistanceScore < 0)
        {
            runningDistanceScore = 0;
        }

        float runningAngleScore;
        // The run angle is rounded to two decimals and compared by magnitude, so left and right
        // deviations cost the same. For -1.3 the score is 5 - (1.3 - 0.1) = 3.80. Any magnitude of
        // 0.1 or less keeps the full 5, and 5.1 or more ends at 0.
        if (Mathf.Abs((float)Math.Round(runningAngle, 2)) > 0.1f)
        {
            runningAngleScore = 5 - Mathf.Abs(Mathf.Abs((float)Math.Round(runningAngle, 2)) - 0.1f);
            runningAngleScore = (float)Math.Round(runningAngleScore, 2);
        }
        else
        {
            runningAngleScore = 5;
        }

        if (runningAngleScore < 0)
        {
            runningAngleScore = 0;
        }

        float climbingTimeScore;
        // Climb time loses one point per second over 20, with no absolute value, so a negative
        // time keeps full marks. For example, 23.5 s gives 10 - 3.5 = 6.50, and 30 s or more
        // clamps to 0.
        if ((float)Math.Round(ClimbingTime, 2) > 20)
        {
            climbingTimeScore = 10 - Mathf.Abs((float)Math.Round(ClimbingTime, 2) - 20);
            climbingTimeScore = (float)Math.Round(climbingTimeScore, 2);
        }
        else
        {
            climbingTimeScore = 10;
        }

        if (climbingTimeScore < 0)
        {
            climbingTimeScore = 0;
        }

        float climbingAngleScore;
        // The climb angle is scored like the run angle: full 5 within ±0.1, minus one point per
        // unit beyond that. For example, 2.6 gives 5 - 2.5 = 2.50.
        if (Mathf.Abs((float)Math.Round(climbingAngle, 2)) > 0.1f)
        {
            climbingAngleScore = 5 - Mathf.Abs(Mathf.Abs((float)Math.Round(climbingAngle, 2)) - 0.1f);
            climbingAngleScore = (float)Math.Round(climbingAngleScore, 2);
        }
        else
        {
            climbingAngleScore = 5;
        }

        if (climbingAngleScore < 0)
        {
            climbingAngleScore = 0;
        }

        // This takeoff sum is computed before the state branches can zero any sub-score, and it is
        // recomputed further down. Only that later sum reaches the panel and the upload.
        float takeOffScore = runningDistanceScore + runningAngleScore + climbingTimeScore + climbingAngleScore;


        float directionAngleScore;
        // The heading angle uses the same ±0.1 band and one-point-per-unit slope as the other
        // angle items. For example, 0.6 gives 4.50.
        if (Mathf.Abs((float)Math.Round(flyingAngle, 2)) > 0.1f)
        {
            directionAngleScore = 5 - Mathf.Abs(Mathf.Abs(((float)Math.Round(flyingAngle, 2))) - 0.1f);
            directionAngleScore = (float)Math.Round(directionAngleScore, 2);
        }
        else
        {
            directionAngleScore = 5;
        }

        if (directionAngleScore < 0)
        {
            directionAngleScore = 0;
        }


        float flyingRollScore;
        // The roll angle uses the same rule with a full mark of 5. For example, a roll of -3.1
        // gives 5 - 3.0 = 2.00.
        if (Mathf.Abs((float)Math.Round(flyingRoll, 2)) > 0.1)
        {
            flyingRollScore = 5 - Mathf.Abs(Mathf.Abs(((float)Math.Round(flyingRoll, 2))) - 0.1f);
            flyingRollScore = (float)Math.Round(flyingRollScore, 2);
        }
        else
        {
            flyingRollScore = 5;
        }

        if (flyingRollScore < 0)
        {
            flyingRollScore = 0;
        }

        // This cruise value covers only heading and roll. Like the takeoff sum, it is replaced
        // later by a four-item sum taken after the state-based zeroing.
        float cruiseScore = directionAngleScore + flyingRollScore;
        float cruiseTimeScore;
        // The condition tests the magnitude, but the penalty uses the signed time minus 7, at two
        // points per second. For example, 9 s gives 10 - 2 * 2 = 6.00 and 12 s gives 0. A time of
        // -8 gives 10 - 15 * 2 = -20, which is clamped to 0.
        if (Mathf.Abs((float)Math.Round(flyingTime, 2)) > 7)
        {
            cruiseTimeScore = 10 - Mathf.Abs((float)Math.Round(flyingTime, 2) - 7) * 2;
            cruiseTimeScore = (float)Math.Round(cruiseTimeScore, 2);
        }
        else
        {
            cruiseTimeScore = 10;
        }

        if (cruiseTimeScore < 0)
        {
            cruiseTimeScore = 0;
        }

        float flyHighminsScore;
        // The altitude measure is rounded to whole metres and loses 0.2 per metre of magnitude
        // beyond 5. The result is rounded to one decimal rather than two. For example, 30 gives 10
        // - 25 * 0.2 = 5.0, and 55 or more gives 0.
        if (Mathf.Abs(Mathf.Round(flyHighmins)) > 5)
        {
            flyHighminsScore = 10 - Mathf.Abs(Mathf.Abs(Mathf.Round(flyHighmins)) - 5) * 0.2f;
            flyHighminsScore = (float)Math.Round(flyHighminsScore, 1);
        }
        else
        {
            flyHighminsScore = 10f;
        }

        if (flyHighminsScore < 0)
        {
            flyHighminsScore = 0;
        }


        float landingTimeScore;
        // Descent time is scored like climb time, but with a 22 s threshold and the magnitude
        // tested first. For example, 25 s gives 7.00, and 32 s or more gives 0.
        if (Mathf.Abs((float)Math.Round(landingTime, 2)) > 22)
        {
            landingTimeScore = 10 - Mathf.Abs((float)Math.Round(landingTime, 2) - 22);
            landingTimeScore = (float)Math.Round(landingTimeScore, 2);
        }
        else
        {
            landingTimeScore = 10f;
        }

        if (landingTimeScore < 0)
        {
            landingTimeScore = 0;
        }

        float LandingAngleScore;
        if (Mathf.Abs((float)Math.Round(landingAngle, 2)) > 0.1f)
        {
            LandingAngleScore = 5 - Mathf.Abs(Mathf.Abs(((float)Math.Round(landingAngle, 2))) - 0.1f);
            LandingAngleScore = (float)Math.Round(LandingAngleScore, 2);
        }
        else
        {
            LandingAngleScore = 5;
        }

        if (LandingAngleScore < 0)
        {
            LandingAngleScore = 0;
        }


        float landingGvalueScore;
        // The landing load value loses ten points per unit above 1.5 and is rounded to one
        // decimal. Values at or below 1.5, including negatives, keep 10. For example, 1.8 gives 10
        // - 0.3 * 10 = 7.0, and 2.5 or more gives 0.
        if ((float)Math.Round(landingGvalue, 2) > 1.5f)
        {
            landingGvalueScore = 10 - Mathf.Abs((float)Math.Round(landingGvalue, 2) - 1.5f) * 10;
            landingGvalueScore = (float)Math.Round(landingGvalueScore, 1);
        }
        else
        {
            landingGvalueScore = 10f;
        }

        if (landingGvalueScore < 0)
        {
            landingGvalueScore = 0;
        }

        float endLandingAngleScore;
        if (Mathf.Abs((float)Math.Round(endLandingAngle, 2)) > 0.1f)
        {
            endLandingAngleScore = 5 - Mathf.Abs(Mathf.Abs((float)Math.Round(endLandingAngle, 2)) - 0.1f);
            endLandingAngleScore = (float)Math.Round(endLandingAngleScore, 2);
        }
        else
        {
            endLandingAngleScore = 5;
        }

        if (endLandingAngleScore < 0)
        {
            endLandingAngleScore = 0;
        }

        float landingDistanceScore;
        // The rollout distance is rounded, tested by magnitude against 1000 and penalised 0.02 per
        // metre over. For example, 1200 gives 10 - 200 * 0.02 = 6.00, and 1500 or more gives 0.
        if (Mathf.Abs(Mathf.Round(landingdistance)) > 1000)
        {
            landingDistanceScore = 10 - Mathf.Abs(Mathf.Round(landingdistance) - 1000) * 0.02f;
            landingDistanceScore = (float)Math.Round(landingDistanceScore, 2);
        }
        else
        {
            landingDistanceScore = 10f;
        }

        if (landingDistanceScore < 0)
        {
            landingDistanceScore = 0;
        }

        // The stored measurements are rounded by formatting and parsing back. "0" gives whole
        // numbers, so 352.6 becomes 353, and "0.00" keeps two decimals. These stored values can
        // later be overwritten with NaN by the state branches.
        airInfo.flightData.runningDistance = float.Parse(runningDistance.ToString("0"));
        airInfo.flightData.runningAngle = float.Parse(runningAngle.ToString("0.00"));
        airInfo.flightData.climbingTime = float.Parse(ClimbingTime.ToString("0.00"));
        airInfo.flightData.climbingAngle = float.Parse(climbingAngle.ToString("0.00"));

        airInfo.flightData.directionAngle = float.Parse(flyingAngle.ToString("0.00"));
        airInfo.flightData.flyingRoll = float.Parse(flyingRoll.ToString("0.00"));
        airInfo.flightData.cruiseTime = float.Parse(flyingTime.ToString("0.00"));
        airInfo.flightData.flyHighmins = float.Parse(flyHighmins.ToString("0"));

        airInfo.flightData.landingTime = float.Parse(landingTime.ToString("0.00"));
        airInfo.flightData.landingAngle = float.Parse(landingAngle.ToString("0.00"));
        airInfo.flightData.landingGvalue = float.Parse(landingGvalue.ToString("0.00"));
        airInfo.flightData.endLandingAngle = float.Parse(endLandingAngle.ToString("0.00"));
        airInfo.flightData.landingDistance = float.Parse(landingdistance.ToString("0"));

        // =================================================================
        // 飞行时才补全的详细数据
        airInfo.flightData.isLeaveBefore = isLeaveBefore;
        // These detailed fields come from class members filled while the plane was flying, not
        // from the parameters. The state branches below void them for phases the flight never
        // reached.
        airInfo.flightData.runningBeforeDistance = float.Parse(runningBeforeDistance.ToString("0"));
        // Both operands are rounded before subtracting, so the two stored run segments add up
        // exactly to the stored run distance. For example, 353 - 120 gives 233.
        airInfo.flightData.runningBehindDistance =
            float.Parse(runningDistance.ToString("0")) - float.Parse(runningBeforeDistance.ToString("0"));
        // The value is 60 divided by upTime3, rounded to two decimals. For example, upTime3 = 12
        // stores 5.00.
        airInfo.flightData.runningAveAcceleratedSpeed = float.Parse((60f / upTime3).ToString("0.00"));
        airInfo.flightData.pitchManeuverability = float.Parse(pitchManeuverability.ToString("0.00"));

        // If the end mark of this window was never set past its start, the window is closed at
        // totalTime. The average below then covers from upTime3 to the end of the flight.
        if (upTime4 < upTime3)
        {
            upTime4 = totalTime;
        }

        // Dividing an accumulated total by the window length and multiplying by
        // Time.fixedDeltaTime divides it by the number of physics steps in the window. For
        // example, a total of 300 over 4 s with a 0.02 s step is 300 / 200 = 1.50.
        airInfo.flightData.takeOffAveLiftToMass =
            float.Parse((takeOffAveLiftToMass / (upTime4 - upTime3) * Time.fixedDeltaTime).ToString("0.00"));


        // 2. 距离 (推导)
        airInfo.flightData.climbingDistance = float.Parse(climbingDistance.ToString("0"));

        // 3. 垂直速度
        airInfo.flightData.aveVsSpeed = float.Parse((heightCoef2 / ClimbingTime).ToString("0.00"));

        // 4. 速度
        airInfo.flightData.avepeed =
            float.Parse(((recordClimbDistance - runningDistance) / ClimbingTime).ToString("0.00"));

        // 5. 载重比和升阻比
        airInfo.flightData.avgClimbLiftWeightRatio =
            float.Parse((totalAvgClimbLiftWeightRatio / ClimbingTime * Time.fixedDeltaTime).ToString("0.00"));
        // The climb averages use ClimbingTime as their window. The vertical speed and ground speed
        // divide a height or a distance by that same time, so all climb figures describe one
        // interval.
        airInfo.flightData.avgClimbLiftDragRatio =
            float.Parse((totalAvgClimbLiftDragRatio / ClimbingTime * Time.fixedDeltaTime).ToString("0.00"));

        // 6. 失速警告
        airInfo.flightData.stallCountTakeoffClimb = float.Parse(stallCountTakeoffClimb.ToString("0"));
        // Stall counts are whole numbers, so they are rounded with "0" like the distances.
        airInfo.flightData.stallCountCruise = float.Parse(stallCountCruise.ToString("0"));
        airInfo.flightData.stallCountDescentPreparation = float.Parse(stallCountDescentPreparation.ToString("0"));
        airInfo.flightData.stallCountLevelOff = float.Parse(stallCountLevelOff.ToString("0"));
        airInfo.flightData.stallCountApproach = float.Parse(stallCountApproach.ToString("0"));
        // The level-off distance is the difference between two recorded distance marks, taken at
        // the end of climb and at the end of level-off. The print logs both marks for checking.
        print("recordClimbDistance:" + recordClimbDistance + "--recordlevelOffDistance" + recordlevelOffDistance);
        airInfo.flightData.levelOffDistance =
            float.Parse((recordlevelOffDistance - recordClimbDistance).ToString("0"));
        airInfo.flightData.levelOffDuration = float.Parse(levelOffDuration.ToString("0.00"));

        // This is the same fallback as for the takeoff window: an unclosed window ends at
        // totalTime.
        if (upTime10 <= upTime9)
        {
            upTime10 = totalTime;
        }

        // The maximum cruise figures are peak values rather than window averages, so no step-count
        // division is applied.
        airInfo.flightData.maxCruiseSpeed = float.Parse(maxCruiseSpeed.ToString("0.00"));
        airInfo.flightData.maxCruiseLiftWeightRatio = float.Parse(maxCruiseLiftWeightRatio.ToString("0.00"));
        airInfo.flightData.maxCruiseLiftDragRatio = float.Parse(maxCruiseLiftDragRatio.ToString("0.00"));

        // This closes the descent window at totalTime if it never ended, before the window is used
        // as a divisor below.
        if (upTime12 < upTime11)
        {
            upTime12 = totalTime;
        }

        // The descent distance is the gap between the two descent distance marks. The second mark
        // is also the start point for the approach distance further down.
        airInfo.flightData.descentDistance =
            float.Parse((recordDescentDistance2 - recordDescentDistance1).ToString("0"));
        airInfo.flightData.startDescentSpeed = float.Parse(recordDescentVelocity.ToString("0.00"));
        // The descent ratios use the same total-to-mean conversion, with the window from upTime11
        // to upTime12.
        airInfo.flightData.avgDescentLiftWeightRatio =
            float.Parse((totalAvgDescentLiftWeightRatio / (upTime12 - upTime11) * Time.fixedDeltaTime).ToString("0.00"));
        airInfo.flightData.avgDescentLiftDragRatio =
            float.Parse((totalAvgDescentLiftDragRatio / (upTime12 - upTime11) * Time.fixedDeltaTime).ToString("0.00"));

        // The landing window starts where the descent window ends (upTime12). It falls back to
        // totalTime the same way if it never closed.
        if (upTime13 < upTime12)
        {
            upTime13 = totalTime;
        }

        airInfo.flightData.avgLandingLiftWeightRatio =
            float.Parse((totalAvgLandingLiftWeightRatio / (upTime13 - upTime12) * Time.fixedDeltaTime).ToString("0.00"));
        airInfo.flightData.avgLandingLiftDragRatio =
            float.Parse((totalAvgLandingLiftDragRatio / (upTime13 - upTime12) * Time.fixedDeltaTime).ToString("0.00"));

        // This is the distance from the landing-distance mark back to the second descent mark. The
        // rollout below is the landing distance minus this approach part.
        airInfo.flightData.landingDistance15mToTouchdown =
            float.Parse((landingDistance20mToTouchdown - recordDescentDistance2).ToString("0"));
        airInfo.flightData.landingDistanceRollout =
            airInfo.flightData.landingDistance - airInfo.flightData.landingDistance15mToTouchdown;

        // A negative rollout (for example 800 - 950 = -150) is stored as NaN, so the report shows
        // no value instead of an impossible negative length.
        if (airInfo.flightData.landingDistanceRollout < 0)
        {
            airInfo.flightData.landingDistanceRollout = float.NaN;
        }

        // Touchdown and 15 m approach figures are copied as recorded, rounded to two decimals.
        airInfo.flightData.touchdownWeightSpeedRatio = float.Parse(touchdownWeightSpeedRatio.ToString("0.00"));
        airInfo.flightData.approach15mSpeed = float.Parse(approach15mSpeed.ToString("0.00"));

        // =================================================================



        //出坞飞行结束
        if (_airPlaneState == AirPlaneState.ready)
        {
            // 出坞报告: 全部赋值 NaN / 0
            runningDistance = float.NaN;
            // In the ready state nothing was flown, so every measurement becomes NaN and every
            // score becomes 0. The parameters are value copies, so setting them to NaN only
            // affects this method's panel text. These two run segments are not locals of this
            // method, so their NaN outlives the call.
            runningBeforeDistance = float.NaN;
            runningBehindDistance = float.NaN;
            runningAngle = float.NaN;
            ClimbingTime = float.NaN;
            climbingAngle = float.NaN;
            flyingTime = float.NaN;
            flyHighmins = float.NaN;
            flyingAngle = float.NaN;
            flyingRoll = float.NaN;
            landingTime = float.NaN;
            landingGvalue = float.NaN;
            landingAngle = float.NaN;
            endLandingAngle = float.NaN;
            landingdistance = float.NaN;
            // These zeros replace the full marks the threshold rules would otherwise give. For NaN
            // inputs every comparison above is false, so each item would otherwise score its
            // maximum.
            runningDistanceScore = 0;
            runningAngleScore = 0;
            climbingTimeScore = 0;
            climbingAngleScore = 0;
            directionAngleScore = 0;
            flyingRollScore = 0;
            cruiseTimeScore = 0;
            flyHighminsScore = 0;
            landingTimeScore = 0;
            LandingAngleScore = 0;
            landingGvalueScore = 0;
            endLandingAngleScore = 0;
            landingDistanceScore = 0;
            airInfo.flightData.runningDistance = float.NaN;
            airInfo.flightData.runningAngle = float.NaN;
            airInfo.flightData.climbingTime = float.NaN;
            airInfo.flightData.climbingAngle = float.NaN;
            airInfo.flightData.directionAngle = float.NaN;
            airInfo.flightData.flyingRoll = float.NaN;
            airInfo.flightData.cruiseTime = float.NaN;
            airInfo.flightData.flyHighmins = float.NaN;
            airInfo.flightData.landingTime = float.NaN;
            airInfo.flightData.landingAngle = float.NaN;
            airInfo.flightData.landingGvalue = float.NaN;
            airInfo.flightData.endLandingAngle = float.NaN;
            airInfo.flightData.landingDistance = float.NaN;
            airInfo.flightData.runningBeforeDistance = float.NaN;
            airInfo.flightData.runningBehindDistance = float.NaN;
            airInfo.flightData.runningAveAcceleratedSpeed = float.NaN;
            airInfo.flightData.pitchManeuverability = float.NaN;
            airInfo.flightData.takeOffAveLiftToMass = float.NaN;
            airInfo.flightData.aveVsSpeed = float.NaN;
            airInfo.flightData.avepeed = float.NaN;
            airInfo.flightData.avgClimbLiftWeightRatio = float.NaN;
            airInfo.flightData.climbingDistance = float.NaN;
            airInfo.flightData.avgClimbLiftDragRatio = float.NaN;
            airInfo.flightData.levelOffDistance = float.NaN;
            airInfo.flightData.levelOffDuration = float.NaN;
            airInfo.flightData.maxCruiseSpeed = float.NaN;
            airInfo.flightData.maxCruiseLiftWeightRatio = float.NaN;
            airInfo.flightData.maxCruiseLiftDragRatio = float.NaN;
            airInfo.flightData.descentDistance = float.NaN;
            airInfo.flightData.startDescentSpeed = float.NaN;
            airInfo.flightData.avgDescentLiftWeightRatio = float.NaN;
            airInfo.flightData.avgDescentLiftDragRatio = float.NaN;
            airInfo.flightData.avgLandingLiftWeightRatio = float.NaN;
            airInfo.flightData.avgLandingLiftDragRatio = float.NaN;
            airInfo.flightData.landingDistance15mToTouchdown = float.NaN;
            airInfo.flightData.landingDistanceRollout = float.NaN;
            airInfo.flightData.touchdownWeightSpeedRatio = float.NaN;
            airInfo.flightData.approach15mSpeed = float.NaN;
            // Even an unflown attempt is labelled with the first phase, so a report always carries
            // a phase name.
            airInfo.flightPhase = "takeoffClimbPhase";
        }
        //起飞阶段，在爬升阶段飞机坠毁
        else if (_airPlaneState == AirPlaneState.taking_off)
        {
            // When the flight ends while still taking off, the run is treated as incomplete and
            // the report is voided exactly as in the ready state.
            runningDistance = float.NaN;
            runningBeforeDistance = float.NaN;
            runningBehindDistance = float.NaN;
            runningAngle = float.NaN;
            ClimbingTime = float.NaN;
            climbingAngle = float.NaN;
            flyingTime = float.NaN;
            flyHighmins = float.NaN;
            flyingAngle = float.NaN;
            flyingRoll = float.NaN;
            landingTime = float.NaN;
            endLandingAngle = float.NaN;
            landingGvalue = float.NaN;
            landingAngle = float.NaN;
            landingdistance = float.NaN;
            airInfo.flightData.runningDistance = float.NaN;
            airInfo.flightData.runningAngle = float.NaN;
            airInfo.flightData.climbingTime = float.NaN;
            airInfo.flightData.climbingAngle = float.NaN;
            airInfo.flightData.directionAngle = float.NaN;
            airInfo.flightData.flyingRoll = float.NaN;
            airInfo.flightData.cruiseTime = float.NaN;
            airInfo.flightData.flyHighmins = float.NaN;
            airInfo.flightData.landingTime = float.NaN;
            airInfo.flightData.landingAngle = float.NaN;
            airInfo.flightData.landingGvalue = float.NaN;
            airInfo.flightData.endLandingAngle = float.NaN;
            airInfo.flightData.landingDistance = float.NaN;
            airInfo.flightData.runningBeforeDistance = float.NaN;
            airInfo.flightData.runningBehindDistance = float.NaN;
            airInfo.flightData.runningAveAcceleratedSpeed = float.NaN;
            airInfo.flightData.pitchManeuverability = float.NaN;
            airInfo.flightData.takeOffAveLiftToMass = float.NaN;
            airInfo.flightData.aveVsSpeed = float.NaN;
            airInfo.flightData.avepeed = float.NaN;
            airInfo.flightData.climbingDistance = float.NaN;
            airInfo.flightData.avgClimbLiftWeightRatio = float.NaN;
            airInfo.flightData.avgClimbLiftDragRatio = float.NaN;
            airInfo.flightData.levelOffDistance = float.NaN;
            airInfo.flightData.levelOffDuration = float.NaN;
            airInfo.flightData.maxCruiseSpeed = float.NaN;
            airInfo.flightData.maxCruiseLiftWeightRatio = float.NaN;
            airInfo.flightData.maxCruiseLiftDragRatio = float.NaN;
            airInfo.flightData.descentDistance = float.NaN;
            airInfo.flightData.startDescentSpeed = float.NaN;
            airInfo.flightData.avgDescentLiftWeightRatio = float.NaN;
            airInfo.flightData.avgDescentLiftDragRatio = float.NaN;
            airInfo.flightData.avgLandingLiftWeightRatio = float.NaN;
            airInfo.flightData.avgLandingLiftDragRatio = float.NaN;
            airInfo.flightData.landingDistance15mToTouchdown = float.NaN;
            airInfo.flightData.landingDistanceRollout = float.NaN;
            airInfo.flightData.touchdownWeightSpeedRatio = float.NaN;
            airInfo.flightData.approach15mSpeed = float.NaN;
            directionAngleScore = 0;
            flyingRollScore = 0;
            cruiseTimeScore = 0;
            flyHighminsScore = 0;
            landingTimeScore = 0;
            LandingAngleScore = 0;
            landingGvalueScore = 0;
            endLandingAngleScore = 0;
            landingDistanceScore = 0;

            airInfo.flightPhase = "takeoffClimbPhase";

            // The takeoff scores are cleared after the phase label is set. The order here has no
            // effect because every value is simply overwritten.
            runningDistanceScore = 0;
            runningAngleScore = 0;
            climbingTimeScore = 0;
            climbingAngleScore = 0;
        }
        //爬升阶段结束
        else if (_airPlaneState == AirPlaneState.Climb)
        {
            // When the flight ends in the climb, the run measurements and their stored copies stay
            // in the report. Everything from the climb onward is voided.
            airInfo.flightPhase = "takeoffClimbPhase";
            // The run scores survive only when the flight ended by timeout. Any other ending
            // during the climb zeroes them, even though the run values themselves are still
            // displayed.
            if (!isTimeOut)
            {
                runningDistanceScore = 0;
                runningAngleScore = 0;
            }

            climbingTimeScore = 0;
            climbingAngleScore = 0;
            ClimbingTime = float.NaN;
            climbingAngle = float.NaN;
            flyingTime = float.NaN;
            flyHighmins = float.NaN;
            flyingAngle = float.NaN;
            flyingRoll = float.NaN;
            landingTime = float.NaN;
            endLandingAngle = float.NaN;
            landingGvalue = float.NaN;
            landingAngle = float.NaN;
            landingdistance = float.NaN;
            directionAngleScore = 0;
            flyingRollScore = 0;
            cruiseTimeScore = 0;
            flyHighminsScore = 0;
            landingTimeScore = 0;
            LandingAngleScore = 0;
            landingGvalueScore = 0;
            endLandingAngleScore = 0;
            landingDistanceScore = 0;
            // Takeoff-run fields in flightData are not listed here, so the run distance, run
            // split, run acceleration, pitch figure and takeoff lift average keep the values
            // written above.
            airInfo.flightData.climbingTime = float.NaN;
            airInfo.flightData.climbingAngle = float.NaN;
            airInfo.flightData.directionAngle = float.NaN;
            airInfo.flightData.flyingRoll = float.NaN;
            airInfo.flightData.cruiseTime = float.NaN;
            airInfo.flightData.flyHighmins = float.NaN;
            airInfo.flightData.landingTime = float.NaN;
            airInfo.flightData.landingAngle = float.NaN;
            airInfo.flightData.landingGvalue = float.NaN;
            airInfo.flightData.endLandingAngle = float.NaN;
            airInfo.flightData.landingDistance = float.NaN;
            airInfo.flightData.climbingDistance = float.NaN;
            airInfo.flightData.aveVsSpeed = float.NaN;
            airInfo.flightData.avepeed = float.NaN;
            airInfo.flightData.avgClimbLiftWeightRatio = float.NaN;
            airInfo.flightData.avgClimbLiftDragRatio = float.NaN;
            airInfo.flightData.levelOffDistance = float.NaN;
            airInfo.flightData.levelOffDuration = float.NaN;
            airInfo.flightData.maxCruiseSpeed = float.NaN;
            airInfo.flightData.maxCruiseLiftWeightRatio = float.NaN;
            airInfo.flightData.maxCruiseLiftDragRatio = float.NaN;
            airInfo.flightData.descentDistance = float.NaN;
            airInfo.flightData.startDescentSpeed = float.NaN;
            airInfo.flightData.avgDescentLiftWeightRatio = float.NaN;
            airInfo.flightData.avgDescentLiftDragRatio = float.NaN;
            airInfo.flightData.avgLandingLiftWeightRatio = float.NaN;
            airInfo.flightData.avgLandingLiftDragRatio = float.NaN;
            airInfo.flightData.landingDistance15mToTouchdown = float.NaN;
            airInfo.flightData.landingDistanceRollout = float.NaN;
            airInfo.flightData.touchdownWeightSpeedRatio = float.NaN;
            airInfo.flightData.approach15mSpeed = float.NaN;
        }
        //平飞或爬升转平飞阶段结束
        else if (_airPlaneState == AirPlaneState.level_flight || _airPlaneState == AirPlaneState.Climb1)
        {
            // Ending during the climb-to-level transition keeps all takeoff and climb results. It
            // additionally voids the level-off figures, because that phase did not finish. Ending
            // in level flight keeps them.
            if (_airPlaneState == AirPlaneState.Climb1)
            {
                airInfo.flightPhase = "levelOffPhase";
                airInfo.flightData.levelOffDistance = float.NaN;
                airInfo.flightData.levelOffDuration = float.NaN;
            }
            else
            {
                airInfo.flightPhase = "cruisePhase";
            }

            // From cruise onward every value and score is voided in both sub-states. This means
            // cruise is only graded once the flight has moved past it.
            flyingTime = float.NaN;
            flyHighmins = float.NaN;
            flyingAngle = float.NaN;
            flyingRoll = float.NaN;
            landingTime = float.NaN;
            endLandingAngle = float.NaN;
            landingGvalue = float.NaN;
            landingAngle = float.NaN;
            landingdistance = float.NaN;
            directionAngleScore = 0;
            flyingRollScore = 0;
            cruiseTimeScore = 0;
            flyHighminsScore = 0;
            landingTimeScore = 0;
            LandingAngleScore = 0;
            landingGvalueScore = 0;
            endLandingAngleScore = 0;
            landingDistanceScore = 0;
            airInfo.flightData.directionAngle = float.NaN;
            airInfo.flightData.flyingRoll = float.NaN;
            airInfo.flightData.cruiseTime = float.NaN;
            airInfo.flightData.flyHighmins = float.NaN;
            airInfo.flightData.landingTime = float.NaN;
            airInfo.flightData.landingAngle = float.NaN;
            airInfo.flightData.landingGvalue = float.NaN;
            airInfo.flightData.endLandingAngle = float.NaN;
            airInfo.flightData.landingDistance = float.NaN;
            airInfo.flightData.maxCruiseSpeed = float.NaN;
            airInfo.flightData.maxCruiseLiftWeightRatio = float.NaN;
            airInfo.flightData.maxCruiseLiftDragRatio = float.NaN;
            airInfo.flightData.descentDistance = float.NaN;
            airInfo.flightData.startDescentSpeed = float.NaN;
            airInfo.flightData.avgDescentLiftWeightRatio = float.NaN;
            airInfo.flightData.avgDescentLiftDragRatio = float.NaN;
            airInfo.flightData.avgLandingLiftWeightRatio = float.NaN;
            airInfo.flightData.avgLandingLiftDragRatio = float.NaN;
            airInfo.flightData.landingDistance15mToTouchdown = float.NaN;
            airInfo.flightData.landingDistanceRollout = float.NaN;
            airInfo.flightData.touchdownWeightSpeedRatio = float.NaN;
            airInfo.flightData.approach15mSpeed = float.NaN;
        }
        //下降或进近降落结束进入平飞
        else if (_airPlaneState == AirPlaneState.landing || _airPlaneState == AirPlaneState.level_flight1)
        {
            // In these two states the takeoff and cruise results all stand. Only the landing group
            // can be voided, and only when the condition below holds.
            if (_airPlaneState == AirPlaneState.level_flight1)
            {
                airInfo.flightPhase = "descentPreparationPhase";
            }
            else
            {
                airInfo.flightPhase = "approachPhase";
            }

            // Landing results are dropped if the plane is outside the area tested by
            // isINTheLandingArea with these arguments, if it stopped abnormally, or if it timed
            // out. Otherwise the landing scores computed from the parameters remain.
            if (!isINTheLandingArea(10000, 31) || unNormalStop || isTimeOut)
            {
                landingTime = float.NaN;
                endLandingAngle = float.NaN;
                landingGvalue = float.NaN;
                landingAngle = float.NaN;
                landingdistance = float.NaN;
                landingTimeScore = 0;
                LandingAngleScore = 0;
                landingGvalueScore = 0;
                endLandingAngleScore = 0;
                landingDistanceScore = 0;
                airInfo.flightData.landingTime = float.NaN;
                airInfo.flightData.landingAngle = float.NaN;
                airInfo.flightData.landingGvalue = float.NaN;
                airInfo.flightData.endLandingAngle = float.NaN;
                airInfo.flightData.landingDistance = float.NaN;
                airInfo.flightData.descentDistance = float.NaN;
                airInfo.flightData.startDescentSpeed = float.NaN;
                airInfo.flightData.avgDescentLiftWeightRatio = float.NaN;
                airInfo.flightData.avgDescentLiftDragRatio = float.NaN;
                airInfo.flightData.avgLandingLiftWeightRatio = float.NaN;
                airInfo.flightData.avgLandingLiftDragRatio = float.NaN;
                airInfo.flightData.landingDistance15mToTouchdown = float.NaN;
                airInfo.flightData.landingDistanceRollout = float.NaN;
                airInfo.flightData.touchdownWeightSpeedRatio = float.NaN;
                airInfo.flightData.approach15mSpeed = float.NaN;
            }
        }
        else if (_airPlaneState == AirPlaneState.end_of_flight)
        {
            // In the final state, the report is labelled with the approach phase in every
            // sub-case.
            airInfo.flightPhase = "approachPhase";
            if (isTimeOut)
            {
                // When landingState is 0 on a timeout, everything but the descent time is voided.
                // When landingState is not 0, the touchdown readings stay and only the final angle
                // and rollout distance are cleared.
                if (landingState == 0)
                {
                    endLandingAngle = float.NaN;
                    landingGvalue = float.NaN;
                    landingAngle = float.NaN;
                    landingdistance = float.NaN;
                    LandingAngleScore = 0;
                    landingGvalueScore = 0;
                    endLandingAngleScore = 0;
                    landingDistanceScore = 0;
                    airInfo.flightData.landingAngle = float.NaN;
                    airInfo.flightData.landingGvalue = float.NaN;
                    airInfo.flightData.endLandingAngle = float.NaN;
                    airInfo.flightData.landingDistance = float.NaN;
                }
                else
                {
                    endLandingAngle = float.NaN;
                    landingdistance = float.NaN;
                    endLandingAngleScore = 0;
                    landingDistanceScore = 0;
                    airInfo.flightData.endLandingAngle = float.NaN;
                    airInfo.flightData.landingDistance = float.NaN;
                }
            }
            else
            {
                // A landing or stop that fails either safety flag always loses the final angle and
                // rollout items. The rollout computed earlier is also reset to NaN.
                if (!isSafeEnding || !isSafeLanding)
                {
                    // If that unsafe ending was an abnormal landing stop, the descent time, angle
                    // and load scores go to zero too. Their measured values stay on the panel.
                    if (isLandingUnNormalStop)
                    {
                        landingTimeScore = 0;
                        LandingAngleScore = 0;
                        landingGvalueScore = 0;
                    }

                    endLandingAngle = float.NaN;
                    landingdistance = float.NaN;
                    airInfo.flightData.endLandingAngle = float.NaN;
                    airInfo.flightData.landingDistance = float.NaN;
                    airInfo.flightData.landingDistanceRollout = float.NaN;
                    endLandingAngleScore = 0;
                    landingDistanceScore = 0;
                }

                // An abnormal stop zeroes all five landing scores, whether or not the safety check
                // above already ran. The descent time, angle and load values are still displayed.
                if (unNormalStop)
                {
                    endLandingAngle = float.NaN;
                    landingdistance = float.NaN;
                    landingTimeScore = 0;
                    LandingAngleScore = 0;
                    landingGvalueScore = 0;
                    endLandingAngleScore = 0;
                    landingDistanceScore = 0;
                    airInfo.flightData.endLandingAngle = float.NaN;
                    airInfo.flightData.landingDistance = float.NaN;
                    // Without a touchdown, as landingState 0 indicates here, the
                    // approach-to-touchdown distance and touchdown ratio are voided as well.
                    if (landingState == 0)
                    {
                        airInfo.flightData.landingDistance15mToTouchdown = float.NaN;
                        airInfo.flightData.touchdownWeightSpeedRatio = float.NaN;
                    }

                    airInfo.flightData.landingDistanceRollout = float.NaN;
                }
            }
        }

        // The score buttons are enabled only once the report exists, so they can work on a
        // finished result.
        zhinengTiFenButton.interactable = true;
        zhinengTiFenButtonB.interactable = true;
        ApplyWindTunnelNameOnCompletePanel();
        RestoreCrashedPlaneVisualsIfNeeded();
        // The panel is activated before its texts are filled. Every Find below requires the named
        // child objects to exist under completePanel.
        completePanel.SetActive(true); // 完整面板 激活
                                       // 设置占位符文本
        for (int i = 0; i < placeHolderList.Count; i++)
        {
            // Every placeholder gets the same fixed prompt, which points the user to the score
            // button enabled just above.
            placeHolderList[i].text = "点击“智能提分”，和Ai助手一起调整当前飞机！";
        }

        // Crash codes 1 to 3 share one branch. isInUpTime only chooses between the pitch-up and
        // the ordinary collision label and text. Codes not tested here leave airInfo.result as it
        // was.
        if (boomStatus == 1 || boomStatus == 2
                            || boomStatus == 3)
        {
            print("isStallTimes:" + isStallTimes);
            // UIRoot must contain a "boomtip" object with a "StatuText" child holding a Text.
            // Transform.Find returns null otherwise, and the GetComponent call would then fail.
            if (isInUpTime)
            {
                airInfo.result = "pitchOverCollisionExplosion";
                UIRoot.Find("boomtip").gameObject.SetActive(true);
                UIRoot.Find("boomtip").Find("StatuText").GetComponent<Text>().text =
                    "飞机抬头碰撞爆炸";
            }
            else
            {
                airInfo.result = "normalCollisionExplosion";
                UIRoot.Find("boomtip").gameObject.SetActive(true);
                UIRoot.Find("boomtip").Find("StatuText").GetComponent<Text>().text = "飞机碰撞爆炸";
            }
        }

        // Code 4 is the over-limit touchdown load case, and its text is shown in the same tip
        // object.
        if (boomStatus == 4)
        {
            airInfo.result = "overloadLandingExplosion";
            UIRoot.Find("boomtip").gameObject.SetActive(true);
            UIRoot.Find("boomtip").Find("StatuText").GetComponent<Text>().text =
                "接地过载值大于3爆炸";
        }

        // Codes 5 and 7 each get their own label, so later checks must not rely on result being
        // unset after a crash.
        if (boomStatus == 5)
        {
            airInfo.result = "speedLimitExplosion";
            UIRoot.Find("boomtip").gameObject.SetActive(true);
            UIRoot.Find("boomtip").Find("StatuText").GetComponent<Text>().text = "飞机速度过大解体爆炸";
        }

        if (boomStatus == 7)
        {
            airInfo.result = "tripleStallExplosion";
            UIRoot.Find("boomtip").gameObject.SetActive(true);
            UIRoot.Find("boomtip").Find("StatuText").GetComponent<Text>().text = "飞机失速结构受损爆炸";
        }

        // Each measurement is shown with its unit, or as "-" when a state branch set it to NaN.
        // This is why the branches void the parameters as well as the stored fields.
        if (!float.IsNaN(runningDistance))
        {
            //滑跑距离
            completePanel.transform.Find("Score01").GetComponent<Text>().text =
                runningDistance.ToString("0") + "m";
        }
        else
        {
            completePanel.transform.Find("Score01").GetComponent<Text>().text = "-";
        }

        // Angles use two decimals and a degree sign, and times use two decimals and "s". Distances
        // and the altitude measure use whole numbers and "m".
        if (!float.IsNaN(runningAngle))
        {
            //滑跑角度
            completePanel.transform.Find("Score02").GetComponent<Text>().text =
                runningAngle.ToString("0.00") + "°";
        }
        else
        {
            completePanel.transform.Find("Score02").GetComponent<Text>().text = "-";
        }

        if (!float.IsNaN(ClimbingTime))
        {
            //爬升时间
            completePanel.transform.Find("Score03").GetComponent<Text>().text =
                ClimbingTime.ToString("0.00") + "s";
        }
        else
        {
            completePanel.transform.Find("Score03").GetComponent<Text>().text = "-";
        }

        if (!float.IsNaN(climbingAngle))
        {
            //爬升坡度
            completePanel.transform.Find("Score04").GetComponent<Text>().text =
                climbingAngle.ToString("0.00") + "°";
        }
        else
        {
            completePanel.transform.Find("Score04").GetComponent<Text>().text = "-";
        }

        if (!float.IsNaN(flyingAngle))
        {
            //飞行方向角
            completePanel.transform.Find("Score05").GetComponent<Text>().text =
                flyingAngle.ToString("0.00") + "°";
        }
        else
        {
            completePanel.transform.Find("Score05").GetComponent<Text>().text = "-";
        }

        if (!float.IsNaN(flyingRoll))
        {
            //飞行滚转角
            completePanel.transform.Find("Score06").GetComponent<Text>().text =
                flyingRoll.ToString("0.00") + "°";
        }
        else
        {
            completePanel.transform.Find("Score06").GetComponent<Text>().text = "-";
        }

        if (!float.IsNaN(flyingTime))
        {
            //巡航时间
            completePanel.transform.Find("Score07").GetComponent<Text>().text =
                flyingTime.ToString("0.00") + "s";
        }
        else
        {
            completePanel.transform.Find("Score07").GetComponent<Text>().text = "-";
        }

        if (!float.IsNaN(flyHighmins))
        {
            //巡航高度
            completePanel.transform.Find("Score08").GetComponent<Text>().text =
                flyHighmins.ToString("0") + "m";
        }
        else
        {
            completePanel.transform.Find("Score08").GetComponent<Text>().text = "-";
        }

        if (!float.IsNaN(landingTime))
        {
            //下降时间
            completePanel.transform.Find("Score09").GetComponent<Text>().text =
                landingTime.ToString("0.00") + "s";
        }
        else
        {
            completePanel.transform.Find("Score09").GetComponent<Text>().text = "-";
        }

        if (!float.IsNaN(landingAngle))
        {
            //下降角度
            completePanel.transform.Find("Score10").GetComponent<Text>().text =
                landingAngle.ToString("0.00") + "°";
        }
        else
        {
            completePanel.transform.Find("Score10").GetComponent<Text>().text = "-";
        }


        if (!float.IsNaN(landingGvalue))
        {
            //过载值
            completePanel.transform.Find("Score11").GetComponent<Text>().text =
                landingGvalue.ToString("0.00");
        }
        else
        {
            completePanel.transform.Find("Score11").GetComponent<Text>().text = "-";
        }

        if (!float.IsNaN(endLandingAngle))
        {
            //终止点角度
            completePanel.transform.Find("Score12").GetComponent<Text>().text =
                endLandingAngle.ToString("0.00") + "°";
        }
        else
        {
            completePanel.transform.Find("Score12").GetComponent<Text>().text = "-";
        }

        // The displayed landing distance comes from the parameter. It is therefore blank exactly
        // when a branch voided landingdistance, even if flightData.landingDistance holds a value.
        if (!float.IsNaN(landingdistance))
        {
            //滑跑距离
            completePanel.transform.Find("Score13").GetComponent<Text>().text =
                landingdistance.ToString("0") + "m";
        }
        else
        {
            completePanel.transform.Find("Score13").GetComponent<Text>().text = "-";
        }

        ///////////////滑跑距离////
        completePanel.transform.Find("GetScore01").GetComponent<Text>().text = runningDistanceScore.ToString("0.00");
        ////////////////////////滑跑角度////
        completePanel.transform.Find("GetScore02").GetComponent<Text>().text = runningAngleScore.ToString("0.00");
        ////////////////////爬升时间////
        completePanel.transform.Find("GetScore03").GetComponent<Text>().text = climbingTimeScore.ToString("0.00");
        //////////////////////爬升坡度////
        completePanel.transform.Find("GetScore04").GetComponent<Text>().text = climbingAngleScore.ToString("0.00");
        ////////////////飞行方向角////
        completePanel.transform.Find("GetScore05").GetComponent<Text>().text = directionAngleScore.ToString("0.00");
        //////////////////////飞行滚转角////
        completePanel.transform.Find("GetScore06").GetComponent<Text>().text = flyingRollScore.ToString("0.00");
        /////////////////////////巡航时间////
        completePanel.transform.Find("GetScore07").GetComponent<Text>().text = cruiseTimeScore.ToString("0.00");
        //////////////////巡航高度////
        completePanel.transform.Find("GetScore08").GetComponent<Text>().text = flyHighminsScore.ToString("0.00");
        /////////////////////////下降时间////
        completePanel.transform.Find("GetScore09").GetComponent<Text>().text = landingTimeScore.ToString("0.00");
        ////////////////////////下降角度////
        completePanel.transform.Find("GetScore10").GetComponent<Text>().text = LandingAngleScore.ToString("0.00");
        ///////////////////////过载值////
        completePanel.transform.Find("GetScore11").GetComponent<Text>().text = landingGvalueScore.ToString("0.00");
        ///////////////////////终止点角度////
        completePanel.transform.Find("GetScore12").GetComponent<Text>().text = endLandingAngleScore.ToString("0.00");
        ////////////////////////滑跑距离////
        completePanel.transform.Find("GetScore13").GetComponent<Text>().text = landingDistanceScore.ToString("0.00");

        // The phase sums are recomputed here, after all zeroing. A voided phase therefore
        // contributes 0, and the cruise sum now includes time and altitude, for at most 30 per
        // phase group and 40 for landing.
        takeOffScore = runningDistanceScore + runningAngleScore + climbingTimeScore + climbingAngleScore;
        cruiseScore = directionAngleScore + flyingRollScore + cruiseTimeScore + flyHighminsScore;
        float landingScore = landingTimeScore + LandingAngleScore + landingGvalueScore + endLandingAngleScore +
                       landingDistanceScore;

        completePanel.transform.Find("Score14").GetComponent<Text>().text =
            takeOffScore.ToString("0.00");
        completePanel.transform.Find("Score15").GetComponent<Text>().text =
            cruiseScore.ToString("0.00");
        completePanel.transform.Find("Score16").GetComponent<Text>().text =
            landingScore.ToString("0.00");
        // aircraftInfoTextList must have at least 18 entries. Indexes 13 to 17 hold the total
        // score, the total time and the three phase scores.
        aircraftInfoTextList[15].text = takeOffScore.ToString("0.00");
        aircraftInfoTextList[16].text = cruiseScore.ToString("0.00");
        aircraftInfoTextList[17].text = landingScore.ToString("0.00");
        float totalScore = takeOffScore + cruiseScore + landingScore;

        completePanel.transform.Find("TotalScore").GetComponent<Text>().text =
            totalScore.ToString("0.00");
        aircraftInfoTextList[13].text = totalScore.ToString("0.00");

        // The stored total goes through the same two-decimal text round trip as the panel value,
        // so the two always agree.
        airInfo.totalScore = float.Parse(totalScore.ToString("0.00"));

        // The out-of-bounds flag depends only on the area test. The unsafe-ending branch below can
        // also set it; nothing here clears it.
        if (!isINTheLandingArea(10000, 31))
        {
            airInfo.isOutOfBounds = true;
        }

        string flyTimeText;
        string totalTimeText;
        // Timeout has priority over abnormal stop and unsafe ending, because this is an else-if
        // chain. It also replaces any crash label with the timeout label.
        if (isTimeOut)
        {
            // On timeout the panel shows a fixed 240.00 s with no added time, while the stored
            // times still use the measured flyTotalTime.
            completePanel.transform.Find("TotalTime").GetComponent<Text>().text =
                240.ToString("0.00") + "s";
            completePanel.transform.Find("TotalTimeA").GetComponent<Text>().text =
                240.ToString("0.00") + "s";
            completePanel.transform.Find("TotalTimeB").GetComponent<Text>().text = "0s";
            UIRoot.Find("boomtip").gameObject.SetActive(true);
            UIRoot.Find("boomtip").Find("StatuText").GetComponent<Text>().text =
                "飞机超出规定时间结束";
            airInfo.result = "timeoutTermination";
            flyTimeText = flyTotalTime.ToString("0.00");
            totalTimeText = flyTotalTime.ToString("0.00");
        }
        else if (unNormalStop)
        {
            string.Format("{0}s {1}120.00",
                (flyTotalTime + 120).ToString("0.00"), flyTotalTime.ToString("0.00") + "s");
            // An abnormal stop adds a fixed 120 s to the displayed and stored total, with the
            // added part shown separately. For example, flyTotalTime 95.5 gives a total of 215.50
            // s.
            completePanel.transform.Find("TotalTime").GetComponent<Text>().text =
                (flyTotalTime + 120).ToString("0.00") + "s";
            completePanel.transform.Find("TotalTimeA").GetComponent<Text>().text =
                flyTotalTime.ToString("0.00") + "s";
            completePanel.transform.Find("TotalTimeB").GetComponent<Text>().text = "120.00s";
            flyTimeText = flyTotalTime.ToString("0.00");
            totalTimeText = (flyTotalTime + 120).ToString("0.00");
        }
        else if (!isSafeEnding || !isSafeLanding)
        {
            // An unsafe ending gets the same 120 s addition and overrides any crash label with the
            // out-of-bounds result. This branch does not run when an abnormal stop was already
            // handled above.
            airInfo.isOutOfBounds = true;
            airInfo.result = "outOfBoundsTermination";
            UIRoot.Find("boomtip").gameObject.SetActive(true);
            UIRoot.Find("boomtip").Find("StatuText").GetComponent<Text>().text =
                "飞机超出可停机区域结束";
            string.Format("{0}s {1}120.00",
                (flyTotalTime + 120).ToString("0.00"), flyTotalTime.ToString("0.00") + "s");
            completePanel.transform.Find("TotalTime").GetComponent<Text>().text =
                (flyTotalTime + 120).ToString("0.00") + "s";
            completePanel.transform.Find("TotalTimeA").GetComponent<Text>().text =
                flyTotalTime.ToString("0.00") + "s";
            completePanel.transform.Find("TotalTimeB").GetComponent<Text>().text = "120.00s";
            flyTimeText = flyTotalTime.ToString("0.00");
            totalTimeText = (flyTotalTime + 120).ToString("0.00");
        }
        else
        {
            // Only a clean finish reports the total as the measured flight time with nothing
            // added.
            completePanel.transform.Find("TotalTime").GetComponent<Text>().text =
                flyTotalTime.ToString("0.00") + "s";
            completePanel.transform.Find("TotalTimeA").GetComponent<Text>().text =
                flyTotalTime.ToString("0.00") + "s";
            completePanel.transform.Find("TotalTimeB").GetComponent<Text>().text = "0s";
            flyTimeText = flyTotalTime.ToString("0.00");
            totalTimeText = flyTotalTime.ToString("0.00");
        }

        aircraftInfoTextList[14].text = totalTimeText;
        // Both stored times are parsed back from the two-decimal texts, so they match what the
        // panel and the list show.
        airInfo.totalTime = float.Parse(totalTimeText);
        airInfo.flyTime = float.Parse(flyTimeText);
        // In contest mode, each phase total and each sub-score is copied into aircraftGrade as
        // two-decimal text. These are the final values after all zeroing.
        if (NetworkManager.isContest)
        {
            //圆梦计划数据上传
            netManager.aircraftGrade.phase1 = takeOffScore.ToString("0.00");
            netManager.aircraftGrade.runningDistance = runningDistanceScore.ToString("0.00");
            netManager.aircraftGrade.runningAngle = runningAngleScore.ToString("0.00");
            netManager.aircraftGrade.climbingTime = climbingTimeScore.ToString("0.00");
            netManager.aircraftGrade.climbingAngle = climbingAngleScore.ToString("0.00");

            netManager.aircraftGrade.phase2 = cruiseScore.ToString("0.00");
            netManager.aircraftGrade.directionAngle = directionAngleScore.ToString("0.00");
            netManager.aircraftGrade.flyingRoll = flyingRollScore.ToString("0.00");
            netManager.aircraftGrade.flyingTime = cruiseTimeScore.ToString("0.00");
            netManager.aircraftGrade.flyHighmins = flyHighminsScore.ToString("0.00");

            netManager.aircraftGrade.phase3 = landingScore.ToString("0.00");
            netManager.aircraftGrade.landingTime = landingTimeScore.ToString("0.00");
            netManager.aircraftGrade.landingAngle = LandingAngleScore.ToString("0.00");
            netManager.aircraftGrade.landingGvalue = landingGvalueScore.ToString("0.00");
            netManager.aircraftGrade.endLandingAngle = endLandingAngleScore.ToString("0.00");
            netManager.aircraftGrade.landingDistance = landingDistanceScore.ToString("0.00");

            netManager.aircraftGrade.propertyTotalScore = totalScore.ToString("0.00");
            netManager.aircraftGrade.propertyTotalTime = totalTimeText;

            // Fields unrelated to this aircraft flight are filled with "-" rather than left unset.
            netManager.aircraftGrade.task = "-";
            netManager.aircraftGrade.trackName = "-";
            netManager.aircraftGrade.pilotTotalTime = "-";
            netManager.aircraftGrade.pilotTotalScore = "-";
        }




        // The score bands choose the celebration effects and sounds regardless of how the flight
        // ended. The settlement label is written only for a clean finish, so crash, timeout and
        // bounds labels stay otherwise.
        if (totalScore >= 70 && totalScore < 80)
        {
            if (!unNormalStop && isSafeEnding && isSafeLanding && !isTimeOut)
            {
                airInfo.result = "fairSettlement";
            }

            // _Effects needs at least six entries and AudioClips at least six clips. Each band
            // uses its own pair, indexes 0–1, 2–3 and 4–5.
            _Effects[0].SetActive(true);
            _Effects[1].SetActive(true);
            _Audio.PlayOneShot(AudioClips[0]);
            _Audio.PlayOneShot(AudioClips[1]);
        }
        else if (totalScore >= 80 && totalScore < 90)
        {
            if (!unNormalStop && isSafeEnding && isSafeLanding && !isTimeOut)
            {
                airInfo.result = "goodSettlement";
            }

            _Effects[2].SetActive(true);
            _Effects[3].SetActive(true);
            _Audio.PlayOneShot(AudioClips[2]);
            _Audio.PlayOneShot(AudioClips[3]);
        }
        else if (totalScore >= 90 && totalScore <= 100)
        {
            if (!unNormalStop && isSafeEnding && isSafeLanding && !isTimeOut)
            {
                airInfo.result = "excellentSettlement";
            }

            _Effects[4].SetActive(true);
            _Effects[5].SetActive(true);
            _Audio.PlayOneShot(AudioClips[4]);
            _Audio.PlayOneShot(AudioClips[5]);
        }
        else
        {
            // Below 70 no effect or sound plays. A clean finish is still labelled as failing the
            // settlement.
            if (!unNormalStop && isSafeEnding && isSafeLanding && !isTimeOut)
            {
                airInfo.result = "unfairSettlement";
            }
        }

        airInfo.userAccount = netManager.userAccount;
        // In a .NET custom format, "/" is the current culture's date separator, so the separator
        // in this text follows the machine's culture settings.
        airInfo.dateTime = string.Format("{0:yyyy/MM/dd}", DateTime.Now);
        airInfo.rule = "2";


        // 特有各项分数赋值（由 ShowMissionComplete 计算得出的预机评分）
        airInfo.flightData.runningDistanceScore = runningDistanceScore;
        // The scores are copied into airInfo here, before airInfo is serialized below. Moving
        // these assignments after the serialization would leave them out of the uploaded result.
        airInfo.flightData.runningAngleScore = runningAngleScore;
        airInfo.flightData.climbingTimeScore = climbingTimeScore;
        airInfo.flightData.climbingAngleScore = climbingAngleScore;
        airInfo.flightData.directionAngleScore = directionAngleScore;
        airInfo.flightData.flyingRollScore = flyingRollScore;
        airInfo.flightData.cruiseTimeScore = cruiseTimeScore;
        airInfo.flightData.flyHighminsScore = flyHighminsScore;
        airInfo.flightData.landingTimeScore = landingTimeScore;
        airInfo.flightData.landingAngleScore = LandingAngleScore;
        airInfo.flightData.landingGvalueScore = landingGvalueScore;
        airInfo.flightData.endLandingAngleScore = endLandingAngleScore;
        airInfo.flightData.landingDistanceScore = landingDistanceScore;

        // Json.NET serializes the plane data with UnityTypeConverter so that Unity value types are
        // written by that converter.
        string planData =
            Newtonsoft.Json.JsonConvert.SerializeObject(_PlaneData,
                new Newtonsoft.Json.JsonConverter[] {new UnityTypeConverter()});
        // The result snapshot is taken at this point, so every field of airInfo must already be
        // final.
        string resultData =
            Newtonsoft.Json.JsonConvert.SerializeObject(airInfo, new Newtonsoft.Json.JsonConverter[] { new UnityTypeConverter() });
        AIPlaneInfo aiPlaneInfo = new AIPlaneInfo();
        // Version 0 posts only outside manage mode. Versions 1 to 3 always post. Any other version
        // posts nothing. Each upload differs only in its version number and label.
        if (netManager.version == 0 && !NetworkManager.isManageMode)
        {
            aiPlaneInfo.version = "0";
            aiPlaneInfo.versionName = "飞机智造ProE3.0.0";
            aiPlaneInfo.planInfo = planData;
            aiPlaneInfo.resultInfo = resultData;
            aiPlaneInfo.rule = "2";
            StartCoroutine(netManager.PostAIPlaneData(Adress.aiInfo, JsonUtility.ToJson(aiPlaneInfo), 0));
        }
        else if (netManager.version == 1)
        {
            aiPlaneInfo.version = "1";
            aiPlaneInfo.versionName = "蔚蓝穿越家庭版C5.0.0";
            aiPlaneInfo.planInfo = planData;
            aiPlaneInfo.resultInfo = resultData;
            aiPlaneInfo.rule = "2";
            StartCoroutine(netManager.PostAIPlaneData(Adress.aiInfo, JsonUtility.ToJson(aiPlaneInfo), 0));
        }
        else if (netManager.version == 2)
        {
            aiPlaneInfo.version = "2";
            aiPlaneInfo.versionName = "蔚蓝穿越VR飞行工坊机构版B3.0.0";
            aiPlaneInfo.planInfo = planData;
            aiPlaneInfo.resultInfo = resultData;
            aiPlaneInfo.rule = "2";
            StartCoroutine(netManager.PostAIPlaneData(Adress.aiInfo, JsonUtility.ToJson(aiPlaneInfo), 0));
        }
        else if (netManager.version == 3)
        {
            aiPlaneInfo.version = "3";
            aiPlaneInfo.versionName = "蔚蓝穿越社团版BL3.0.0";
            aiPlaneInfo.planInfo = planData;
            aiPlaneInfo.resultInfo = resultData;
            aiPlaneInfo.rule = "2";
            StartCoroutine(netManager.PostAIPlaneData(Adress.aiInfo, JsonUtility.ToJson(aiPlaneInfo), 0));
        }

        // Local saving runs after the upload coroutine is started and does not wait for it to
        // finish.
        DataToJson();

        // Invoke calls the method by its name string after 5 s. Renaming CloseEffect without
        // changing this text would stop the effects from being switched off.
        Invoke("CloseEffect", 5f);
    }
}
