/*
 * Runs trigger checks on an aircraft body to judge whether each of five parts, found by the names
 * 左机翼, 右机翼, 左尾翼, 右尾翼 and 垂直尾翼, is fitted correctly. While a part stays inside the trigger,
 * OnTriggerStay tests it in order. First, its local rotation must be within 15 degrees of zero,
 * which marks it linked. Then its side and position relative to the body must not count as passing
 * through, a result recorded on the CheckThough of child 座舱; only then is it ready. Entering or
 * leaving by any collider not tagged floor clears flags for all five parts, and the next Stay
 * rebuilds them, keeping each part's CollisionPart.isLinkBody in step.
 */
using UnityEngine;

public class CheckObjTouch : MonoBehaviour
{
    /// <summary>
    /// Start takes this from the child named 座舱, replacing any inspector value. Every trigger
    /// handler writes its isXThough1 flags.
    /// </summary>
    public CheckThough checkThough;
    /// <summary>
    /// Becomes true only after a part has passed both the angle check and the passing-through check
    /// in OnTriggerStay.
    /// </summary>
    public bool isLeftWingReady;
    public bool isRightWingReady;
    public bool isTailHLReady;
    public bool isTailHRReady;
    public bool isTailVReady;

    /// <summary>
    /// Set when a part's local rotation is more than 15 degrees off zero on any axis.
    /// </summary>
    public bool isLeftWingAngleError;
    public bool isRightWingAngleError;
    public bool isTailHLAngleError;
    public bool isTailHRAngleError;
    public bool isTailVAngleError;

    /// <summary>
    /// Set as soon as the angle check passes, before the passing-through check runs.
    /// </summary>
    public bool isLeftWingLink;
    public bool isRightWingLink;
    public bool isTailHLLink;
    public bool isTailHRLink;
    public bool isTailVLink;


    // Start is called before the first frame update
    void Start()
    {
        checkThough = transform.Find("座舱").GetComponent<CheckThough>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnCollisionStay(Collision other)
    {
        

    }

    private void OnTriggerEnter(Collider other)
    {
        // Floor contacts are ignored in every trigger handler, so resting on the ground does not
        // reset part state.
        if (other.transform.tag == "floor")
        {
            return;
        }
        // Any other collider entering clears the state of all five parts, not just its own.
        // OnTriggerStay restores the flags on the next physics step for parts still inside.
        checkThough.isLeftWingThough1 = false;
        checkThough.isRightWingThough1 = false;
        checkThough.isTailHLThough1 = false;
        checkThough.isTailHRThough1 = false;
        checkThough.isTailVThough1 = false;

        if (other.name.Equals("左机翼") || other.name.Equals("右机翼") || other.name.Equals("左尾翼") || other.name.Equals("右尾翼") || other.name.Equals("垂直尾翼"))
        {
            // GetComponent is called only for the five base names, which are expected to carry a
            // CollisionPart.
            other.GetComponent<CollisionPart>().isLinkBody = false;
        }

        isLeftWingLink = false;
        isRightWingLink = false;
        isTailHLLink = false;
        isTailHRLink = false;
        isTailVLink = false;
        isLeftWingReady = false;
        isRightWingReady = false;
        isTailHLReady = false;
        isTailHRReady = false;
        isTailVReady = false;
        isLeftWingAngleError = false;
        isRightWingAngleError = false;
        isTailHLAngleError = false;
        isTailHRAngleError = false;
        isTailVAngleError = false;
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.transform.tag == "floor")
        {
            return;
        }
        // Cross(forward, up) is this body's left: with forward (0,0,1) and up (0,1,0) it gives
        // (-1,0,0). isLeftWing is true when the part's right axis is within 90 degrees of that
        // direction.
        bool isLeftWing = Vector3.Angle(Vector3.Cross(transform.forward, transform.up), other.transform.right) < 90;
        // Cross(right, forward) gives (0,-1,0) for right (1,0,0) and forward (0,0,1), which is
        // this body's down direction. isUp is true when the part's up axis is within 90 degrees of
        // it.
        bool isUp = Vector3.Angle(Vector3.Cross(transform.right, transform.forward), other.transform.up) < 90;

        if (other.gameObject.name.Equals("左机翼"))
        {
            // localEulerAngles lie in [0, 360), so being outside 15..345 on every axis means
            // within 15 degrees of zero: z = 350 passes as -10, while z = 20 fails. Returning here
            // skips the passing-through and ready checks for this call.
            if ((other.gameObject.transform.localEulerAngles.z > 15 && other.gameObject.transform.localEulerAngles.z < 345) || (other.gameObject.transform.localEulerAngles.x > 15 && other.gameObject.transform.localEulerAngles.x < 345) || (other.gameObject.transform.localEulerAngles.y > 15 && other.gameObject.transform.localEulerAngles.y < 345))
            {
                isLeftWingAngleError = true;
                isLeftWingReady = false;
                return;
            }
            else
            {
                isLeftWingAngleError = false;
                isLeftWingLink = true;
                other.GetComponent<CollisionPart>().isLinkBody = true;
            }
        }
        if (other.gameObject.name.Equals("右机翼"))
        {
            if ((other.gameObject.transform.localEulerAngles.z > 15 && other.gameObject.transform.localEulerAngles.z < 345) || (other.gameObject.transform.localEulerAngles.x > 15 && other.gameObject.transform.localEulerAngles.x < 345) || (other.gameObject.transform.localEulerAngles.y > 15 && other.gameObject.transform.localEulerAngles.y < 345))
            {
                isRightWingAngleError = true;
                isRightWingReady = false;
                return;
            }
            else
            {
                isRightWingAngleError = false;
                isRightWingLink = true;
                other.GetComponent<CollisionPart>().isLinkBody = true;
            }
        }
        if (other.gameObject.name.Equals("左尾翼"))
        {
            if ((other.gameObject.transform.localEulerAngles.z > 15 && other.gameObject.transform.localEulerAngles.z < 345) || (other.gameObject.transform.localEulerAngles.x > 15 && other.gameObject.transform.localEulerAngles.x < 345) || (other.gameObject.transform.localEulerAngles.y > 15 && other.gameObject.transform.localEulerAngles.y < 345))
            {
                isTailHLAngleError = true;
                isTailHLReady = false;
                return;
            }
            else
            {
                isTailHLAngleError = false;
                isTailHLLink = true;
                other.GetComponent<CollisionPart>().isLinkBody = true;
            }
        }
        if (other.gameObject.name.Equals("右尾翼"))
        {
            if ((other.gameObject.transform.localEulerAngles.z > 15 && other.gameObject.transform.localEulerAngles.z < 345) || (other.gameObject.transform.localEulerAngles.x > 15 && other.gameObject.transform.localEulerAngles.x < 345) || (other.gameObject.transform.localEulerAngles.y > 15 && other.gameObject.transform.localEulerAngles.y < 345))
            {
                isTailHRAngleError = true;
                isTailHRReady = false;
                return;
            }
            else
            {
                isTailHRAngleError = false;
                isTailHRLink = true;
                other.GetComponent<CollisionPart>().isLinkBody = true;
            }
        }
        if (other.gameObject.name.Equals("垂直尾翼"))
        {
            if ((other.gameObject.transform.localEulerAngles.z > 15 && other.gameObject.transform.localEulerAngles.z < 345) || (other.gameObject.transform.localEulerAngles.x > 15 && other.gameObject.transform.localEulerAngles.x < 345) || (other.gameObject.transform.localEulerAngles.y > 15 && other.gameObject.transform.localEulerAngles.y < 345))
            {
                isTailVAngleError = true;
                isTailVReady = false;
                return;
            }
            else
            {
                isTailVAngleError = false;
                isTailVLink = true;
                other.GetComponent<CollisionPart>().isLinkBody = true;
            }
        }



        // A collider has only one name, so each block below acts on a single part. Returning after
        // a passing-through hit keeps that part's Ready flag false.
        if (other.gameObject.name.Equals("左机翼"))
        {
            // The left wing counts as passing through when isLeftWing holds or this body's local x
            // is below the part's. The right-wing test reverses the x comparison but keeps the
            // same isLeftWing test.
            if (isLeftWing || transform.localPosition.x<other.gameObject.transform.localPosition.x)
            {
                checkThough.isLeftWingThough1 = true;
                return;
            }
            else
            {
                checkThough.isLeftWingThough1 = false;
            }
        }
        if (other.gameObject.name.Equals("右机翼"))
        {
            if (isLeftWing || transform.localPosition.x>other.gameObject.transform.localPosition.x)
            {
                checkThough.isRightWingThough1 = true;
                return;
            }
            else
            {
                checkThough.isRightWingThough1 = false;
            }
        }
        if (other.gameObject.name.Equals("左尾翼"))
        {
            if (isLeftWing || transform.localPosition.x < other.gameObject.transform.localPosition.x)
            {
                checkThough.isTailHLThough1 = true;
                return;
            }
            else
            {
                checkThough.isTailHLThough1 = false;
            }
        }
        if (other.gameObject.name.Equals("右尾翼"))
        {
            if (isLeftWing || transform.localPosition.x > other.gameObject.transform.localPosition.x)
            {
                checkThough.isTailHRThough1 = true;
                return;
            }
            else
            {
                checkThough.isTailHRThough1 = false;
            }
        }
        if (other.gameObject.name.Equals("垂直尾翼"))
        {
            // The vertical tail is judged against the TailPos child in world space. It counts as
            // passing through if isUp holds, if it lies past TailPos in +x, or if it lies below
            // TailPos in y. TailPos is looked up by name on every call.
            if (isUp || transform.Find("TailPos").transform.position.x < other.transform.position.x || transform.Find("TailPos").transform.position.y > other.transform.position.y)
            {
                checkThough.isTailVThough1 = true;
                return;
            }
            else
            {
                checkThough.isTailVThough1 = false;
            }
        }

        // Reached only when the part has passed both earlier checks.
        if (other.gameObject.name.Equals("左机翼"))
        {
            isLeftWingReady = true;
        }
        if (other.gameObject.name.Equals("右机翼"))
        {
            isRightWingReady = true;
        }
        if (other.gameObject.name.Equals("左尾翼"))
        {
            isTailHLReady = true;
        }
        if (other.gameObject.name.Equals("右尾翼"))
        {
            isTailHRReady = true;
        }
        if (other.gameObject.name.Equals("垂直尾翼"))
        {
            isTailVReady = true;
        }

        
    }

    /// <summary>
    /// Truncates to three decimals, then formats to two and parses back. For example, 1.23456
    /// becomes 1234.56, then 1234, then 1.234, then the string 1.23 and finally the float 1.23. The
    /// result is also logged.
    /// </summary>
    private float RoundFloat(float number)
    {
        number=number * 1000;
        string f = ((int)number * 0.001f).ToString("0.00");
        Debug.LogFormat("位置的数据：{0}", float.Parse(f));
        return float.Parse(f);
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.transform.tag == "floor")
        {
            return;
        }
        // Any non-floor exit clears Ready for all five parts, so OnTriggerStay rebuilds it for the
        // parts still inside.
        isLeftWingReady = false;
        isRightWingReady = false;
        isTailHLReady = false;
        isTailHRReady = false;
        isTailVReady = false;

        if (other.name.Equals("左机翼") || other.name.Equals("左机翼_1") || other.name.Equals("右机翼") || other.name.Equals("右机翼_1") || other.name.Equals("左尾翼") || other.name.Equals("左尾翼_1") ||other.name.Equals("右尾翼") || other.name.Equals("右尾翼_1") || other.name.Equals("垂直尾翼") || other.name.Equals("垂直尾翼_1"))
        {
            // Names ending in _1 belong to a child collider, so its CollisionPart is read from the
            // parent instead. Both paths clear all five link flags.
            if (other.name.Equals("左机翼") || other.name.Equals("右机翼") || other.name.Equals("左尾翼") || other.name.Equals("右尾翼") || other.name.Equals("垂直尾翼"))
            {
                other.GetComponent<CollisionPart>().isLinkBody = false;
                isLeftWingLink = false;
                isRightWingLink = false;
                isTailHLLink = false;
                isTailHRLink = false;
                isTailVLink = false;
            }
            else
            {
                other.transform.parent.GetComponent<CollisionPart>().isLinkBody = false;
                isLeftWingLink = false;
                isRightWingLink = false;
                isTailHLLink = false;
                isTailHRLink = false;
                isTailVLink = false;
            }
        }

        // Passing-through and angle flags are also cleared for every part, whichever collider
        // left.
        checkThough.isLeftWingThough1 = false;
        checkThough.isRightWingThough1 = false;
        checkThough.isTailHLThough1 = false;
        checkThough.isTailHRThough1 = false;
        checkThough.isTailVThough1 = false;
        isLeftWingAngleError = false;
        isRightWingAngleError = false;
        isTailHLAngleError = false;
        isTailHRAngleError = false;
        isTailVAngleError = false;
    }

}
