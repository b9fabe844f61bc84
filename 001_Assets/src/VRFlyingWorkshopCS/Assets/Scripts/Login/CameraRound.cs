using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;

public class CameraRound : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(0, 0.001f, 0);
    }
}
