/*
 * Shows the "PartToCloseFloorTip" UI element when the part targeted by script.rth is touching this
 * trigger, and raises the shared isToCloseFloor flag on PlaneDataManager. OnTriggerStay sets one
 * ready flag per part name. LateUpdate reads those flags each frame to drive the tip.
 * OnTriggerExit clears them all through ResetTips.
 */
using Newtonsoft.Json.Bson;
using UnityEngine;

public class CheckToCloseFloor : MonoBehaviour
{
    public MainEditorScript script;
    /// <summary>
    /// One flag per part. A flag is set while a collider with the matching name stays in the
    /// trigger, and only ResetTips clears it.
    /// </summary>
    public bool isBodyReady;
    public bool isLeftWingReady;
    public bool isRightWingReady;
    public bool isTailHLReady;
    public bool isTailHRReady;
    public bool isTailVReady;

    private void OnTriggerStay(Collider other)
    {
        // Matching is by exact GameObject name, so a part whose name differs at all, such as one
        // with a "(Clone)" suffix, never sets a flag.
        if (other.gameObject.name.Equals("机身"))
        {
            isBodyReady = true;
        }
        else if (other.gameObject.name.Equals("左机翼"))
        {
            isLeftWingReady = true;
        }
        else if (other.gameObject.name.Equals("右机翼"))
        {
            isRightWingReady = true;
        }
        else if (other.gameObject.name.Equals("左尾翼"))
        {
            isTailHLReady = true;
        }
        else if (other.gameObject.name.Equals("右尾翼"))
        {
            isTailHRReady = true;
        }
        else if (other.gameObject.name.Equals("垂直尾翼"))
        {
            isTailVReady = true;
        }
    }

    private void LateUpdate()
    {
        // The tip shows only when the targeted part is itself touching; if a different part
        // touches, the final else hides the tip.
        if (script.rth.target.name.Equals("机身") && isBodyReady)
        {
            Debug.Log("嘿嘿LW");
            script.UIroot.Find("PartToCloseFloorTip").gameObject.SetActive(true);
        }
        else if (script.rth.target.name.Equals("左机翼") && isLeftWingReady)
        {
            script.UIroot.Find("PartToCloseFloorTip").gameObject.SetActive(true);
        }
        else if (script.rth.target.name.Equals("右机翼") && isRightWingReady)
        {
            script.UIroot.Find("PartToCloseFloorTip").gameObject.SetActive(true);
        }
        else if (script.rth.target.name.Equals("左尾翼") && isTailHLReady)
        {
            script.UIroot.Find("PartToCloseFloorTip").gameObject.SetActive(true);
        }
        else if (script.rth.target.name.Equals("右尾翼") && isTailHRReady)
        {
            script.UIroot.Find("PartToCloseFloorTip").gameObject.SetActive(true);
        }
        else if (script.rth.target.name.Equals("垂直尾翼") && isTailVReady)
        {
            script.UIroot.Find("PartToCloseFloorTip").gameObject.SetActive(true);
        }
        else
        {
            script.UIroot.Find("PartToCloseFloorTip").gameObject.SetActive(false);
        }

        // isToCloseFloor is set true only here and set false only in ResetTips, so it stays raised
        // until some collider leaves.
        if (isBodyReady || isLeftWingReady || isRightWingReady || isTailHLReady || isTailHRReady || isTailVReady)
        {
            PlaneDataManager.Instance._PlaneData.isToCloseFloor = true;
        }
        else
        {
            script.CheckToCloseFloorRunOnceCheck = false;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Any collider leaving clears all six flags, not just the departing part's.
        ResetTips();
    }

    public void ResetTips()
    {
        PlaneDataManager.Instance._PlaneData.isToCloseFloor = false;
        isBodyReady = false;
        isLeftWingReady = false;
        isRightWingReady = false;
        isTailHLReady = false;
        isTailHRReady = false;
        isTailVReady = false;
        script.UIroot.Find("PartToCloseFloorTip").gameObject.SetActive(false);
    }
}
