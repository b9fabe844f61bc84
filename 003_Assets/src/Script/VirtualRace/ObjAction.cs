/*
 * Turns physics contacts into two flags that other scripts poll. A layer 3 contact sets isTrigger
 * and a layer 4 contact sets isFall, by trigger or by collision alike. Leaving a layer 3 object
 * clears both flags, while leaving a layer 4 object clears neither. So isFall stays set until a
 * layer 3 exit or an outside reset. ThroughRingManage reads these flags through
 * AircraftControl.objAction.
 */
using UnityEngine;

public class ObjAction : MonoBehaviour
{
    public bool isTrigger = false;
    public bool isFall = false;

    void Start()
    {
        
    }

   
    void Update()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        // A layer 3 contact returns early, so that same object is never also tested for layer 4.
        if (other.gameObject.layer == 3)
        {
            Debug.Log(transform.name+"collider3:" + other.gameObject.name);
            isTrigger = true;
            return;
        }
        if (other.gameObject.layer == 4)
        {
            Debug.Log(transform.name + "collider4:" + other.gameObject.name);
            isFall = true;
        }
    }
    private void OnTriggerStay(Collider other)
    {
    }
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.layer == 3)
        {
            isTrigger = true;
            return;
        }
        if (collision.gameObject.layer == 4)
        {
            isFall = true;
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == 3)
        {
            isTrigger = false;
            isFall = false;
            Debug.Log(transform.name+"collider3:" + other.gameObject.name);
        }
    }
    private void OnCollisionExit(Collision collision)
    {
       
            if (collision.gameObject.layer == 3)
            {
                Debug.Log("collider3:" + collision.gameObject.name);
                isTrigger = false;
                isFall = false;
            }
        

    }
}
