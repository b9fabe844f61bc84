/*
 * Holds the serializable record types for a scored flight and a coroutine that fetches an aircraft
 * texture over HTTP. AirAllData pairs a PlaneData with an AirInfo. AirInfo carries the session
 * totals, an AircraftParameters block and a FlightData with per-phase measurements and scores, so
 * the whole record nests three levels deep. GetTexture downloads one image and writes it into
 * TexturesList at the slot given by pathIndex. It then pushes the image onto the matching
 * prototype through SetMeshTexture, drops the head of _downLoadAction and clears isDownLoad, which
 * it shares with the rest of the partial class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using UnityEngine.XR;
using Best.HTTP;
using UnityEngine.UIElements;
using static UnityEngine.GraphicsBuffer;
using DG.Tweening;
using DG.Tweening.Core;
using static InitPlane;

public partial class InitPlaneOld : MonoBehaviour
{
    /// <summary>
    /// Per-phase measurements of one flight, from ground roll through climb, level-off, cruise and
    /// approach, followed by the score fields computed from them. Every field is public so Unity's
    /// serializer includes it, and the stall counts are floats like the rest.
    /// </summary>
    [System.Serializable]
    public class FlightData
    {
        // 起飞阶段
        //地面滑跑角度
        public float runningAngle;
        //地面滑跑距离m
        public float runningDistance;
        //地面滑跑转弯前的距离m
        public float runningBeforeDistance;
        //地面滑跑转弯后距离
        public float runningBehindDistance;
        //地面滑跑转弯起始时飞机是否还在跑道上
        public bool isLeaveBefore;
        //平均加速度 m/s^2
        public float runningAveAcceleratedSpeed;
        //起飞时俯仰机动性
        public float pitchManeuverability;
        //起飞阶段平均升重比
        public float takeOffAveLiftToMass;
        /// <summary>
        /// 爬升阶段
        /// </summary>
        //爬升阶段时长（s）
        public float climbingTime;
        //爬升阶段距离
        public float climbingDistance;
        //爬升平均垂直速度
        public float aveVsSpeed;
        //爬升平均速度
        public float avepeed;
        //爬升阶段平均升重比
        public float avgClimbLiftWeightRatio;
        //爬升阶段平均升阻比
        public float avgClimbLiftDragRatio;
        //爬升阶段虚拟攻角均值
        public float climbingAngle;
        //爬升阶段失速次数
        public float stallCountTakeoffClimb;

        /// <summary>
        /// 改平阶段
        /// </summary>
        //改平阶段距离
        public float levelOffDistance;
        //改平阶段时长（s）
        public float levelOffDuration;
        //改平阶段失速次数
        public float stallCountLevelOff;

        /// <summary>
        /// 巡航阶段
        /// </summary>
        //直线飞行段内航向角变化量
        public float directionAngle ;
        //直线飞行段内滚转角
        public float flyingRoll ;
        //巡航阶段时长（s）
        public float cruiseTime ;
        //巡航阶段飞行高度（m）
        public float flyHighmins;
        //可用空速（速度估计 - 巡航参数）
        public float maxCruiseSpeed; 
        //巡航阶段平均升重比 
        public float maxCruiseLiftWeightRatio; 
        //巡航阶段平均升阻比
        public float maxCruiseLiftDragRatio; 
        //巡航阶段失速次数
        public float stallCountCruise;
        //下降准备阶段失速次数
        public float stallCountDescentPreparation;

        /// <summary>
        /// 进近着陆阶段
        /// </summary>
        //进近着陆阶段时长（s）
        public float landingTime;
        //下降阶段距离
        public float descentDistance;
        //开始下降时的飞行速度
        public float startDescentSpeed;
        //下降阶段平均升重比
        public float avgDescentLiftWeightRatio;
        //下降阶段平均升阻比
        public float avgDescentLiftDragRatio;

        //进近阶段平均虚拟攻角
        public float landingAngle;
        //进近过程中 最大G值（m/s^2）
        public float landingGvalue;

        //进近阶段平均升重比
        public float avgLandingLiftWeightRatio; 
        //结尾阶段虚拟攻角
        public float endLandingAngle;
        //起飞全过程 着陆距离 m
        public float landingDistance;
        //15m到触地进近距离（m）
        public float landingDistance15mToTouchdown;
        //滑跑段距离（m）
        public float landingDistanceRollout;

        //触地瞬间 飞机速度/（飞机重量（kg）*9.8m/s^2）进近速度安全性
        public float touchdownWeightSpeedRatio;
        //21.15米处的速度
        public float approach15mSpeed;
        //进近着陆阶段平均升阻比
        public float avgLandingLiftDragRatio; 
        //进近着陆阶段失速次数
        public float stallCountApproach;
        /// <summary>
        /// 分析结果
        /// </summary>
        public float runningAngleScore;
        //起飞滑跑用时&距离越小得分越高
        public float runningDistanceScore;
        /*
         * 里程碑5：爬升阶段分析
         */
        //爬升阶段爬升率&离地高度越高得分越高
        public float climbingTimeScore;
        //爬升率和垂直速度可以同时进行约束，越高药分越高
        public float climbingAngleScore;

        /*
         * 里程碑6：巡航阶段分析
         */
        // 巡航阶段航向稳定度 （飞机航向角逐渐稳定才是正常）
        // 飞机航向角的标准偏差（°）
        public float directionAngleScore;
        // 巡航阶段横侧稳定度 （飞机不应由大幅度侧滑等，引起机身大幅度不规则晃动）
        // 飞机滚转角标准偏差（°）
       public float flyingRollScore ;
        // 巡航阶段航向稳定度 （飞机持续巡航才是正常）
        // 巡航阶段飞行时长（s）
       public float cruiseTimeScore;
        /*
         * 里程碑7：进近着陆阶段分析
         */
        //进近着陆阶段，飞机各参数当飞机飞到15m处才会有采样点,进近角地面接近角
        //进近着陆阶段，接地距离瞄准距离进近速度,进近阶段最大G值（m/s2）
        // 进近幅度稳定度 （飞机进近稳定才是正常）
        // 飞机的虚拟攻角升高标准偏差（°）
        public float flyHighminsScore;

        // 进近效率性 （进近用时越短越好，进近距离越短不好）
        // 进近阶段时长（s）
       public float landingTimeScore;

        public float landingAngleScore;
        public float landingGvalueScore;
        public float endLandingAngleScore;
        public float landingDistanceScore;
    }

    /// <summary>
    /// Top-level result of one flight session: who flew and when (both kept as plain strings), the
    /// total score and times, the bounds flag, the aircraft parameters used and the detailed
    /// FlightData. result, flightPhase and rule are free-form strings.
    /// </summary>
    [System.Serializable]
    public class AirInfo{
        public string userAccount;
        public string dateTime;
        public float totalScore;      // 总分
        public float totalTime;       // 累计用时
        public float flyTime;         // 飞行用时
        public bool isOutOfBounds;  // 飞行是否全程小于F10界限
        public AircraftParameters aircraftParameters;
        public string result;
        public string flightPhase;
        public FlightData flightData;
        public string rule;
    }

    /// <summary>
    /// Bundles the aircraft definition with its flight record so both travel as a single
    /// serializable object.
    /// </summary>
    [System.Serializable]
    public class AirAllData
    {
        public PlaneData planeData;
        public AirInfo airInfo;
    }

    
    /// <summary>
    /// Downloads one texture and installs it in slot pathIndex; it yields until the request
    /// finishes, so callers must run it with StartCoroutine.
    /// </summary>
    IEnumerator GetTexture(string url,int pathIndex)
    {
        using UnityWebRequest www = UnityWebRequestTexture.GetTexture(url);
        yield return www.SendWebRequest();
        // An HTTP error status or a transport failure only logs the message; nothing is stored and
        // the code in the else branch does not run.
        if (www.isHttpError || www.isNetworkError)
        {
            Debug.Log(www.error);
        }
        else
        {
            try
            {
                // GetContent decodes the response body into a new Texture2D.
                Texture2D huatu = DownloadHandlerTexture.GetContent(www);
                // The four branches differ only in the index they use; a pathIndex outside 0 to 3
                // stores no texture but still reaches the unload and queue steps after them.
                if (pathIndex == 0)
                {
                    TexturesList[0] = huatu;
                    // When planeProtoTypesCopy is null, SetMeshTexture receives null as its third
                    // argument, so the copy array is never indexed.
                    if (planeProtoTypesCopy != null)
                    {
                        SetMeshTexture(planeProtoTypes[0], TexturesList[0], planeProtoTypesCopy[0]);
                    }
                    else
                    {
                        SetMeshTexture(planeProtoTypes[0], TexturesList[0], null);
                    }
                }
                else if (pathIndex == 1)
                {
                    TexturesList[1] = huatu;
                    if (planeProtoTypesCopy != null)
                    {
                        SetMeshTexture(planeProtoTypes[1], TexturesList[1], planeProtoTypesCopy[1]);
                    }
                    else
                    {
                        SetMeshTexture(planeProtoTypes[1], TexturesList[1], null);
                    }
                }
                else if (pathIndex == 2)
                {
                    TexturesList[2] = huatu;
                    if (planeProtoTypesCopy != null)
                    {
                        SetMeshTexture(planeProtoTypes[2], TexturesList[2], planeProtoTypesCopy[2]);
                    }
                    else
                    {
                        SetMeshTexture(planeProtoTypes[2], TexturesList[2], null);
                    }
                }
                else if (pathIndex == 3)
                {
                    TexturesList[3] = huatu;
                    if (planeProtoTypesCopy != null)
                    {
                        SetMeshTexture(planeProtoTypes[3], TexturesList[3], planeProtoTypesCopy[3]);
                    }
                    else
                    {
                        SetMeshTexture(planeProtoTypes[3], TexturesList[3], null);
                    }
                }
                // Lets Unity release assets that nothing references any more, such as a texture
                // that this slot held before it was overwritten.
                Resources.UnloadUnusedAssets();
                // Runs after the texture has been stored: it removes the first pending entry of
                // _downLoadAction and clears isDownLoad in the shared download state.
                _downLoadAction.RemoveAt(0);
                isDownLoad = false;
            }
            catch (System.Exception)
            {
            }
        }
    } 
}
