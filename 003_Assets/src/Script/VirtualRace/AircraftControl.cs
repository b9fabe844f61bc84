using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 比赛飞机（"Aircrafts" 下的飞机）：碰撞探头、过载、爆炸和音效。
/// objAction 为机身探头，objAction1 为每种机体的探头（按 aircraftIndex = 所选机体号取用），nose 为每种机体的机头轨迹点。
/// </summary>
public class AircraftControl : MonoBehaviour
{
    public ObjAction objAction;
    public List<ObjAction> objAction1 = new List<ObjAction>();
    public int aircraftIndex;
    /// <summary>机翼/尾翼碰到障碍物</summary>
    public bool isTouchPart;
    public List<GameObject> nose = new List<GameObject>();

    public AudioSource engineAudio;   //发动机
    public AudioSource throughAudio;  //穿圈
    public AudioSource hitAudio;      //撞气柱
    public AudioSource explosionAudio;
    public GameObject explosionEffect;

    private Rigidbody rb;
    private float lastVelocityY;
    private float gLoad = 1f;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    private void Start()
    {
        aircraftIndex = Information.aircraftIndex;
        if (aircraftIndex < 0 || aircraftIndex >= objAction1.Count) aircraftIndex = 0;
        if (explosionEffect != null) explosionEffect.SetActive(false);
    }

    private void FixedUpdate()
    {
        if (rb == null) return;
        float vy = rb.velocity.y;
        gLoad = 1f + (vy - lastVelocityY) / (Time.fixedDeltaTime * Physics.gravity.magnitude);
        lastVelocityY = vy;
    }

    /// <summary>法向过载 (g)：1 + 竖直加速度 / g，按上一物理帧计算</summary>
    public float GetAcceleration()
    {
        return gLoad;
    }

    /// <summary>坠毁：显示爆炸效果、播放爆炸声，飞机停止受力</summary>
    public void Explosion()
    {
        if (explosionEffect != null) explosionEffect.SetActive(true);
        if (explosionAudio != null) explosionAudio.Play();
        var controller = GetComponent<AirplaneController>();
        if (controller != null)
        {
            controller.SetThrust(0f);
            controller.enabled = false;
        }
        var physics = GetComponent<AircraftPhysics>();
        if (physics != null) physics.enabled = false;
        if (rb != null)
        {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
        }
    }

    public void OpenAllAudio()
    {
        if (engineAudio != null)
        {
            engineAudio.loop = true;
            engineAudio.Play();
        }
    }

    public void CloseAllAudio()
    {
        foreach (var audio in new[] { engineAudio, throughAudio, hitAudio })
        {
            if (audio != null) audio.Stop();
        }
    }

    public void PlayThroughAudio()
    {
        if (throughAudio != null) throughAudio.Play();
    }

    public void PlayHitAudio()
    {
        if (hitAudio != null) hitAudio.Play();
    }
}
