/*
 * Reports aircraft-part contacts to the aircraft's control component. On each trigger or collision
 * it fetches AircraftControl from the first child of the object named Aircrafts. A contact named
 * 机身 sets objAction.isFall, and a listed wing or tail part sets isTouchPart. ThroughRingManage's
 * FixedUpdate reads both flags to end the run as a crash.
 */
using UnityEngine;

public class CheckPlaneCrackBuild : MonoBehaviour
{
    private AircraftControl aircraftControl;
    private void OnTriggerEnter(Collider other)
    {
        // The lookup repeats on every contact, so it always uses whichever aircraft is the first
        // child at that moment.
        aircraftControl = GameObject.Find("Aircrafts").transform.GetChild(0).GetComponent<AircraftControl>();
        if (other.name.Equals("机身"))
        {
            aircraftControl.objAction.isFall = true;
        }
        if (other.name.Equals("左机翼") || other.name.Equals("右机翼") ||
            other.name.Equals("左尾翼") || other.name.Equals("左尾翼_1") ||
            other.name.Equals("右尾翼") || other.name.Equals("右尾翼_1"))
        {
            aircraftControl.isTouchPart = true;
        }
    }

    private void OnCollisionEnter(Collision other)
    {
        aircraftControl = GameObject.Find("Aircrafts").transform.GetChild(0).GetComponent<AircraftControl>();
        if (other.collider.name.Equals("机身"))
        {
            aircraftControl.objAction.isFall = true;
        }
        // The collision path also accepts 垂直尾翼, which the trigger path does not.
        if (other.collider.name.Equals("左机翼") || other.collider.name.Equals("右机翼") ||
            other.collider.name.Equals("左尾翼") || other.collider.name.Equals("左尾翼_1") ||
            other.collider.name.Equals("右尾翼") || other.collider.name.Equals("右尾翼_1") ||
            other.collider.name.Equals("垂直尾翼"))
        {
            print("碰撞aircraftControl.objAction.isFall:"+other.collider.transform.name);
            aircraftControl.isTouchPart = true;
        }
    }
}
