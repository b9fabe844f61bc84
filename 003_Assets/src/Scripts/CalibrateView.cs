/*
 * Recentres a VR camera rig on a target when the Rewired "Calibrate" button is pressed. Awake
 * registers the static instance and fetches the Rewired player. Update polls input every frame.
 * While UIManage.isVR is set, a press moves CamParent so Cam lands on TargetPos, then turns
 * CamParent by the yaw gap between them.
 */
using UnityEngine;
using Rewired;
using DG.Tweening;

/// <summary>
/// 校准 不需要回呼中心 讀取當前位置(使用者頭部位置座標)
/// 並拿此座標突顯正中央
/// </summary>
public class CalibrateView : MonoBehaviour
{
    private static CalibrateView instance;
    private Player player; 
    public int playerId = 0; //Player Id

    public GameObject CamParent, Cam, TargetPos;
    Vector3 PosDif, RotDif;   
    float timer;
    bool isEnd = true;
    public static CalibrateView Instance { get => instance; set => instance = value; }
    private void Awake()
    {
        Instance = this;
        GetInputPlayer();
    }

    private void OnEnable()
    {
        
    }

    /// <summary>
    /// This should be called from Awake
    /// </summary>
    public void GetInputPlayer()
    {
        // playerId must be set before Awake runs, because the player is fetched only once here.
        player = ReInput.players.GetPlayer(playerId);
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;
        if (isEnd) isEnd = false;
        GetInput();
    }

    public void CalibratePos()
    {
        PosDif = TargetPos.transform.position - Cam.transform.position;
        CamParent.transform.position += PosDif;
    }

    public void CalibrateRot()
    {
        RotDif = TargetPos.transform.eulerAngles - Cam.transform.eulerAngles;
        // Only the heading is corrected. With target yaw 90 and camera yaw 30, RotDif becomes (0,
        // 60, 0), and pitch and roll are left as they are.
        RotDif = new Vector3(0f, RotDif.y, 0f);//無視地面上下角度
        CamParent.transform.eulerAngles += RotDif;
    }
    
    
    void GetInput()
    {
        if (UIManage.isVR && player.GetButtonDown("Calibrate"))
        { 
            CalibratePos();
            CalibrateRot();
        }
    }
}
