/*
 * Rotates this transform away from its starting local rotation while the Rewired hold action is
 * pressed. Awake stores the starting rotation and looks up the Rewired player. Each Update reads
 * the two look axes only while the action is held and adds them to yaw and pitch totals, each
 * clamped to ±limitDegrees. It then rebuilds the rotation from those totals. ResetToInitial zeroes
 * both totals and restores the starting pose.
 */
using UnityEngine;
using Rewired;
using UnityEngine.UI;

public class CameraRotateController : MonoBehaviour
{
    [Header("鼠标灵敏度（度/像素）")]
    public float mouseSensitivity = 0.2f;

    [Header("左右/上下旋转角度限制（度，单侧）")]
    public float limitDegrees = 90f;

    [Header("是否在按住右键时锁定光标")]
    public bool lockCursorWhileRMB = true;

    [Header("Rewired")]
    public int rewiredPlayerId = 0; // 先用Player0 
    private Rewired.Player rewiredPlayer;

    [Header("Rewired Action Names")]
    public string lookHorizontalAction = "LookHorizontal";
    public string lookVerticalAction = "LookVertical";
    public string rotateHoldAction = "CameraRotateHold"; // Button，要求你在Rewired里也创建，或临时改成RMB映射的Action名

    float accumulatedYaw = 0f;
    float accumulatedPitch = 0f;
    Quaternion initialLocalRotation;

    void Awake()
    {
        initialLocalRotation = transform.localRotation;
        rewiredPlayer = ReInput.players.GetPlayer(rewiredPlayerId);
    }

    void Update()
    {
        bool rmbHeld = false;
        float mouseX = 0f, mouseY = 0f;

        // With no Rewired player, rmbHeld stays false, so the angles never change and the cursor
        // is unlocked on every frame.
        if (rewiredPlayer != null)
        {
            rmbHeld = rewiredPlayer.GetButton(rotateHoldAction);
            if (rmbHeld)
            {
                print(rmbHeld);

                mouseX = rewiredPlayer.GetAxis(lookHorizontalAction);
                mouseY = rewiredPlayer.GetAxis(lookVerticalAction);
                print(mouseX.ToString() + "DX");
                print(mouseY.ToString() + "DY");
            }
        }

        if (rmbHeld)
        {
            accumulatedYaw += mouseX * mouseSensitivity;
            // Pitch subtracts the vertical axis, so positive vertical input gives a negative X
            // rotation; at 0.2 sensitivity, an axis value of 10 moves the view 2 degrees.
            accumulatedPitch -= mouseY * mouseSensitivity;

            accumulatedYaw = Mathf.Clamp(accumulatedYaw, -limitDegrees, limitDegrees);
            accumulatedPitch = Mathf.Clamp(accumulatedPitch, -limitDegrees, limitDegrees);
        }

        // This runs every frame, even without input, so it replaces any other value written to
        // localRotation.
        transform.localRotation = initialLocalRotation * Quaternion.Euler(accumulatedPitch, accumulatedYaw, 0f);

        if (lockCursorWhileRMB)
        {
            if (rmbHeld)
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }
            else
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
        }
    }

    public void ResetToInitial()
    {
        accumulatedYaw = 0f;
        accumulatedPitch = 0f;
        transform.localRotation = initialLocalRotation;
    }
}
