using UnityEngine;

public class SceneCollider : MonoBehaviour
{
    private StuntRace _StuntRace;
    // Start is called before the first frame update
    private void Start()
    {
        if (GameObject.Find("RaceManage") != null && GameObject.Find("RaceManage").GetComponent<StuntRace>() != null)
        {
            _StuntRace = GameObject.Find("RaceManage").GetComponent<StuntRace>();
        }
    }

    // Update is called once per frame
    private void Update()
    {

    }

    /// <summary>
    /// 飞机触发器碰触
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Body" && _StuntRace != null)
        {
            _StuntRace.isEnd = true;
            _StuntRace.isFall = true;
            Debug.Log("飞机触碰");
        }
    }
    /// <summary>
    /// 飞机硬物碰撞碰触
    /// </summary>
    /// <param name="collision"></param>
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.transform.tag == "Body" && _StuntRace != null)
        {
            _StuntRace.isEnd = true;
            _StuntRace.isFall = true;
            Debug.Log("飞机撞击");
        }
    }
}
