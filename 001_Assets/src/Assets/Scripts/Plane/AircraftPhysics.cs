using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 飞机的简易气动模型：每个物理帧对各气动面求升力与阻力，加上发动机推力，作用在飞机的 Rigidbody 上（重力由 Rigidbody 自己施加）。
/// 起落架停在出生点高度的跑道上：在跑道高度以下不再下沉，滑跑时受滚动摩擦（刹车时更大）。
/// 同时给出失速标志（InitPlane/InitPlaneOld.isStall_*）和是否离地（isFlying）。
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class AircraftPhysics : MonoBehaviour
{
    /// <summary>左侧机翼+左平尾面积、右侧机翼+右平尾面积（由 InitPlane 按设计算出）</summary>
    public static float planeAreaL, planeAreaR;
    /// <summary>全机展弦比 = 翼展² / 机翼面积</summary>
    public static float zhanxianbi;
    /// <summary>飞机是否已离地</summary>
    public static bool isFlying;

    /// <summary>操纵面：由 AirplaneController 按输入类型偏转</summary>
    [Serializable]
    public class ControlSurface
    {
        public enum InputType { Pitch, Roll, Yaw, Flap }
        public AeroSurface surface;
        public InputType inputType;
        public float inputMultiplier = 1f;

        public ControlSurface(InputType type, float multiplier) { inputType = type; inputMultiplier = multiplier; }
    }

    /// <summary>最大推力 (N)，按动力类型设置</summary>
    public float thrust = 7000f;

    /// <summary>0,1 副翼 L/R；2,3 平尾 L/R；4 垂尾；5,6 机身 Body_1/2；7,8 襟翼 L/R</summary>
    public List<AeroSurface> aerodynamicSurfaces = new List<AeroSurface>(new AeroSurface[9]);

    /// <summary>0,1 副翼 L/R；2,3 平尾 L/R；4 垂尾；5,6 襟翼 L/R</summary>
    public List<ControlSurface> controlSurfaces = new List<ControlSurface>
    {
        new ControlSurface(ControlSurface.InputType.Roll, 1f),
        new ControlSurface(ControlSurface.InputType.Roll, -1f),
        new ControlSurface(ControlSurface.InputType.Pitch, 1f),
        new ControlSurface(ControlSurface.InputType.Pitch, 1f),
        new ControlSurface(ControlSurface.InputType.Yaw, 1f),
        new ControlSurface(ControlSurface.InputType.Flap, 1f),
        new ControlSurface(ControlSurface.InputType.Flap, 1f),
    };

    /// <summary>上一物理帧的总升力 (N) 与总阻力 (N, 世界坐标)</summary>
    [HideInInspector] public float liftForce;
    [HideInInspector] public Vector3 airDrag;

    const float AirDensity = 1.2f;
    const float RollingFriction = 0.03f;
    const float BrakeFriction = 0.5f;

    private Rigidbody rb;
    private AirplaneController controller;
    private float groundHeight;
    private bool inertiaSet;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
        controller = GetComponent<AirplaneController>();
        groundHeight = transform.position.y; //出生点即跑道上
        isFlying = false;
    }

    private void OnDisable()
    {
        isFlying = false;
        liftForce = 0f;
        airDrag = Vector3.zero;
    }

    private void FixedUpdate()
    {
        if (rb == null || rb.isKinematic) return;
        if (!inertiaSet) SetInertiaFromSurfaces();
        if (controller == null) controller = GetComponent<AirplaneController>();

        float thrustPercent = controller != null ? Mathf.Clamp01(controller.thrustPercent) : 0f;
        rb.AddForce(transform.forward * (thrust * thrustPercent));

        //按设计面积修正左右两侧的气动面积
        float sumL = 0f, sumR = 0f;
        foreach (var s in aerodynamicSurfaces)
        {
            if (s == null || !s.gameObject.activeInHierarchy || IsCentre(s)) continue;
            if (IsLeft(s)) sumL += s.Area; else sumR += s.Area;
        }
        float scaleL = planeAreaL > 0f && sumL > 0f ? planeAreaL / sumL : 1f;
        float scaleR = planeAreaR > 0f && sumR > 0f ? planeAreaR / sumR : 1f;

        Vector3 totalLift = Vector3.zero, totalDrag = Vector3.zero;
        bool[] stalled = new bool[aerodynamicSurfaces.Count];
        for (int i = 0; i < aerodynamicSurfaces.Count; i++)
        {
            var s = aerodynamicSurfaces[i];
            if (s == null || !s.gameObject.activeInHierarchy) continue;
            Vector3 air = -rb.GetPointVelocity(s.transform.position);
            s.CalculateForces(air, AirDensity, IsCentre(s) ? 1f : IsLeft(s) ? scaleL : scaleR, zhanxianbi, out Vector3 lift, out Vector3 drag);
            rb.AddForceAtPosition(lift + drag, s.transform.position);
            totalLift += lift;
            totalDrag += drag;
            stalled[i] = s.isStalled;
        }
        liftForce = Vector3.Dot(totalLift, Vector3.up);
        airDrag = totalDrag;

        ApplyGround();

        isFlying = transform.position.y > groundHeight + 0.5f;
        //左右机翼（副翼 0/1、襟翼 7/8）失速；离地后才算
        bool l = isFlying && stalled.Length > 0 && stalled[0];
        bool r = isFlying && stalled.Length > 1 && stalled[1];
        bool l1 = isFlying && stalled.Length > 7 && stalled[7];
        bool r1 = isFlying && stalled.Length > 8 && stalled[8];
        InitPlane.isStall_L = InitPlaneOld.isStall_L = l;
        InitPlane.isStall_R = InitPlaneOld.isStall_R = r;
        InitPlane.isStall_L1 = InitPlaneOld.isStall_L1 = l1;
        InitPlane.isStall_R1 = InitPlaneOld.isStall_R1 = r1;
    }

    /// <summary>跑道：机轮不陷入跑道以下，着地时受滚动摩擦，并保持机翼水平</summary>
    private void ApplyGround()
    {
        Vector3 pos = transform.position;
        Vector3 v = rb.velocity;
        float nextY = pos.y + v.y * Time.fixedDeltaTime;
        if (nextY > groundHeight) return;

        if (pos.y < groundHeight) transform.position = new Vector3(pos.x, groundHeight, pos.z);
        float vertical = Mathf.Min(0f, v.y);
        //跑道支撑力抵消向下的合力
        float down = -Vector3.Dot(Physics.gravity, Vector3.up) * rb.mass - liftForce;
        float normal = Mathf.Max(0f, down);
        rb.velocity = new Vector3(v.x, v.y - vertical, v.z);
        rb.AddForce(Vector3.up * normal);

        Vector3 horizontal = new Vector3(v.x, 0f, v.z);
        float speed = horizontal.magnitude;
        if (speed > 0.01f)
        {
            float mu = controller != null && controller.brake ? BrakeFriction : RollingFriction;
            float friction = Mathf.Min(mu * normal, speed * rb.mass / Time.fixedDeltaTime);
            rb.AddForce(-horizontal / speed * friction);
        }
        //机轮着地时不绕纵轴滚转，不向下低头
        Vector3 w = transform.InverseTransformDirection(rb.angularVelocity);
        w.z = 0f;
        if (w.x > 0f && transform.forward.y <= 0f) w.x = 0f;
        rb.angularVelocity = transform.TransformDirection(w);
    }

    private bool IsLeft(AeroSurface s)
    {
        return transform.InverseTransformPoint(s.transform.position).x < 0f;
    }

    /// <summary>垂尾等位于机身中线上的气动面不属于左右任一侧</summary>
    private bool IsCentre(AeroSurface s)
    {
        return Mathf.Abs(transform.InverseTransformPoint(s.transform.position).x) < 0.05f;
    }

    /// <summary>按各气动面相对重心的位置估算转动惯量（Unity 会按飞机各部件的碰撞体算出）</summary>
    private void SetInertiaFromSurfaces()
    {
        inertiaSet = true;
        int count = 0;
        Vector3 sum = Vector3.zero;
        foreach (var s in aerodynamicSurfaces)
        {
            if (s == null) continue;
            Vector3 p = transform.InverseTransformPoint(s.transform.position) - rb.centerOfMass;
            sum += new Vector3(p.y * p.y + p.z * p.z, p.x * p.x + p.z * p.z, p.x * p.x + p.y * p.y);
            count++;
        }
        if (count == 0) return;
        Vector3 tensor = sum * (rb.mass / count);
        float min = rb.mass * 0.5f;
        rb.inertiaTensor = new Vector3(Mathf.Max(tensor.x, min), Mathf.Max(tensor.y, min), Mathf.Max(tensor.z, min));
    }
}
