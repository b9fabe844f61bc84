using System;
using UnityEngine;

/// <summary>
/// 一块气动面（副翼、襟翼、平尾、垂尾、机身升降面）。
/// 局部坐标：x 为展向，z 为弦向（机头方向），y 为法向。
/// 迎角由来流在 y-z 平面内的方向求出；升力垂直于来流，阻力沿来流；超过失速角后升力下降、阻力增大。
/// </summary>
public class AeroSurface : MonoBehaviour
{
    [Serializable]
    public class AeroSurfaceConfig
    {
        public float liftSlope = 6.28f;      //二维升力线斜率 (1/rad)
        public float skinFriction = 0.02f;   //零升阻力系数
        public float zeroLiftAoA = 0f;       //零升迎角 (度)
        public float stallAngle = 15f;       //失速迎角 (度)
        public float chord = 1f;             //弦长 (m)
        public float aspectRatio = 2f;       //展弦比
        public float flapFraction = 0.4f;    //舵面占弦长比例
    }

    public AeroSurfaceConfig Config = new AeroSurfaceConfig();

    /// <summary>舵面偏角 (rad)，由 AirplaneController 设置</summary>
    internal float flapAngle;
    /// <summary>上一次计算时是否失速</summary>
    internal bool isStalled;

    const float MaxFlapAngle = 50f * Mathf.Deg2Rad;

    /// <summary>面积 = 弦长 × 展长，展长 = 展弦比 × 弦长</summary>
    internal float Area => Mathf.Abs(Config.chord * Config.chord * Config.aspectRatio);

    /// <summary>
    /// 计算本气动面在来流 airVelocity（世界坐标，空气相对飞机的速度）下的升力和阻力。
    /// areaScale 为面积修正（按设计面积缩放），fallbackAspectRatio 在本面未设展弦比时使用。
    /// </summary>
    internal void CalculateForces(Vector3 airVelocity, float airDensity, float areaScale, float fallbackAspectRatio,
        out Vector3 lift, out Vector3 drag)
    {
        lift = Vector3.zero;
        drag = Vector3.zero;
        isStalled = false;

        Vector3 local = transform.InverseTransformDirection(airVelocity);
        local.x = 0f; //只考虑弦向平面内的来流
        float speed = local.magnitude;
        if (speed < 0.01f) return;

        float aspectRatio = Config.aspectRatio > 0.01f ? Config.aspectRatio : Mathf.Max(fallbackAspectRatio, 0.5f);
        //有限翼展修正后的升力线斜率
        float slope = Config.liftSlope * aspectRatio / (aspectRatio + 2f * (aspectRatio + 4f) / (aspectRatio + 2f));

        float aoa = Mathf.Atan2(local.y, -local.z);                       //迎角 (rad)
        float flap = Mathf.Clamp(flapAngle, -MaxFlapAngle, MaxFlapAngle);
        float effective = aoa - Config.zeroLiftAoA * Mathf.Deg2Rad + flap * Config.flapFraction;
        float stall = Config.stallAngle * Mathf.Deg2Rad;

        float cl, cd;
        float induced;
        if (Mathf.Abs(effective) <= stall)
        {
            cl = slope * effective;
            induced = cl * cl / (Mathf.PI * aspectRatio * 0.85f);
            cd = Config.skinFriction + induced;
        }
        else
        {
            //失速：升力随迎角超出量下降到平板值，阻力按平板法向力增大
            isStalled = true;
            float clMax = slope * stall * Mathf.Sign(effective);
            float plate = 0.9f * Mathf.Sin(2f * effective);
            float t = Mathf.Clamp01((Mathf.Abs(effective) - stall) / (10f * Mathf.Deg2Rad));
            cl = Mathf.Lerp(clMax * 0.8f, plate, t);
            cd = Config.skinFriction + 1.2f * Mathf.Sin(effective) * Mathf.Sin(effective) + cl * cl / (Mathf.PI * aspectRatio * 0.85f);
        }

        float q = 0.5f * airDensity * speed * speed * Mathf.Abs(Config.chord * Config.chord * aspectRatio) * areaScale;
        Vector3 airDir = transform.TransformDirection(local / speed);
        Vector3 liftDir = Vector3.Cross(transform.right, airDir).normalized;
        lift = liftDir * (cl * q);
        drag = airDir * (cd * q);
    }
}
