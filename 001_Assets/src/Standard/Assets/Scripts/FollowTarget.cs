using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FollowTarget : MonoBehaviour
{
    public Transform target;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        transform.rotation = target.rotation;
        transform.localScale = target.lossyScale;
        transform.position = target.position;
    }
}
