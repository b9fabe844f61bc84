using Rewired;
using UnityEngine;

/// <summary>
/// 飞机操纵：俯仰/滚转/偏航/襟翼偏转 AircraftPhysics 的操纵面，油门给出推力百分比。
/// 玩家输入来自 Rewired 玩家 0 的动作（与同名的 Input 轴相同）：Pitch（推杆为正，低头）、Roll（右为正）、Yaw（右为正）、
/// Throttle（油门杆位置，负值为慢车）；空格键开/关发动机，F 键收放襟翼，B 键刹车。
/// 试飞时自动驾驶直接写 pitch 与 thrustPercent；杆在中立位置时不覆盖它们。
/// pitch / yaw 为已乘灵敏度的舵面偏角 (rad)。
/// </summary>
[RequireComponent(typeof(AircraftPhysics))]
public class AirplaneController : MonoBehaviour
{
    public float pitch;
    public float yaw;
    private float roll;
    private float flap;

    public float pitchControlSensitivity = 0.2f;
    public float rollControlSensitivity = 0.2f;
    public float yawControlSensitivity = 0.2f;

    [Range(0, 1)]
    public float thrustPercent;
    public bool brake;

    /// <summary>螺旋桨（转速随油门）</summary>
    public Rotator propeller;

    private AircraftPhysics aircraftPhysics;
    private Player player;
    private float lastPitchInput, lastRollInput, lastYawInput;

    private void Awake()
    {
        aircraftPhysics = GetComponent<AircraftPhysics>();
    }

    public void SetThrust(float percent)
    {
        thrustPercent = Mathf.Clamp01(percent);
        if (thrustPercent > 0f) brake = false;
    }

    private void Update()
    {
        if (player == null && ReInput.isReady) player = ReInput.players.GetPlayer(0);

        float pitchInput = ReadAxis("Pitch");
        float rollInput = ReadAxis("Roll");
        float yawInput = ReadAxis("Yaw");
        //杆回中时只归零一次，之后不覆盖自动驾驶写入的值
        if (pitchInput != 0f || lastPitchInput != 0f) pitch = pitchInput * pitchControlSensitivity;
        if (rollInput != 0f || lastRollInput != 0f) roll = rollInput * rollControlSensitivity;
        if (yawInput != 0f || lastYawInput != 0f) yaw = yawInput * yawControlSensitivity;
        lastPitchInput = pitchInput;
        lastRollInput = rollInput;
        lastYawInput = yawInput;

        float throttle = ReadAxis("Throttle");
        if (throttle != 0f) SetThrust(throttle);
        if (Input.GetKeyDown(KeyCode.Space)) SetThrust(thrustPercent > 0f ? 0f : 1f);
        if (Input.GetKeyDown(KeyCode.F)) flap = flap > 0f ? 0f : 0.3f;
        if (Input.GetKeyDown(KeyCode.B)) brake = !brake;
    }

    private void FixedUpdate()
    {
        if (aircraftPhysics == null) aircraftPhysics = GetComponent<AircraftPhysics>();
        if (aircraftPhysics == null) return;
        foreach (var control in aircraftPhysics.controlSurfaces)
        {
            if (control == null || control.surface == null) continue;
            float value = 0f;
            switch (control.inputType)
            {
                case AircraftPhysics.ControlSurface.InputType.Pitch: value = pitch; break;
                case AircraftPhysics.ControlSurface.InputType.Roll: value = roll; break;
                case AircraftPhysics.ControlSurface.InputType.Yaw: value = yaw; break;
                case AircraftPhysics.ControlSurface.InputType.Flap: value = flap; break;
            }
            control.surface.flapAngle = value * control.inputMultiplier;
        }
    }

    private float ReadAxis(string action)
    {
        float value = player != null ? player.GetAxis(action) : Input.GetAxis(action);
        return Mathf.Clamp(value, -1f, 1f);
    }
}
