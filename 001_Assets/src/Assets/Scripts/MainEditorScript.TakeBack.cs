/*
 * Puts an assembled aircraft part back out of the scene by name. TakeBackPart matches the name to
 * one part, deactivates it, sets that part's slot in moduleIndex to -1, clears the body's
 * readiness and pass-through flags for it and hides the connection tips. Each matched branch
 * records the removal through AddHiddenStep, which stores the part's transform as a hiddenObject
 * step on the RecordEditor. Whatever the name, the method then notifies CollisionLimitation, hides
 * the rth object and plays a clip.
 */
using RuntimeHandle;
using UnityEngine;

public partial class MainEditorScript : MonoBehaviour
{
    //零件回收
    void TakeBackPart(string name)
    {
        // The body is matched with Equals, but every other part is matched with Contains, so names
        // with extra text still select those parts. The first branch that matches wins.
        if (name.Equals("机身"))
        {
            PlaneBody.gameObject.SetActive(false);
            PlaneBody.transform.Find("CubeJ").GetComponent<CheckTouchDistance>().ClosePole();
            // Setting -1 marks the body slot as empty in moduleIndex, the same value each branch
            // below writes for its own part.
            moduleIndex.BodyIndex = -1;
            AddHiddenStep(PlaneBody);
            UIroot.Find("PartToCloseFloorTip").gameObject.SetActive(false);
        }

        else if (name.Contains("左机翼"))
        {
            // Clearing this flag on the body's CheckObjTouch marks the left wing as no longer
            // attached. Each wing and tail branch below repeats the pattern with its own flag.
            PlaneBody.GetComponent<CheckObjTouch>().isLeftWingReady = false;
            LeftWing.gameObject.SetActive(false);
            LeftWing.transform.Find("CubeJ").GetComponent<CheckTouchDistance>().ClosePole();
            moduleIndex.LeftWingIndex = -1;

            AddHiddenStep(LeftWing);
            // The pass-through flag is read from the body's first child, so the CheckThough
            // component must stay on the child at index 0 under PlaneBody.
            PlaneBody.GetChild(0).GetComponent<CheckThough>().isLeftWingThough = false;
            // Every part branch except the body's resets the outline to this same fixed colour.
            LeftWing.GetComponent<Outline>().OutlineColor = new Color(0.6156863f, 0.8313726f, 0.05098039f);
            UIroot.Find("PartConnetTip").gameObject.SetActive(false);
            UIroot.Find("PartConnetAngleErrorTip").gameObject.SetActive(false);
            UIroot.Find("PartToCloseFloorTip").gameObject.SetActive(false);

            // WarningTitle is shown again after any non-body part is taken back. The body branch
            // leaves it unchanged.
            WarningTitle.SetActive(true);
        }

        else if (name.Contains("右机翼"))
        {
            PlaneBody.GetComponent<CheckObjTouch>().isRightWingReady = false;
            RightWing.gameObject.SetActive(false);
            RightWing.transform.Find("CubeJ").GetComponent<CheckTouchDistance>().ClosePole();
            moduleIndex.RightWingIndex = -1;

            AddHiddenStep(RightWing);
            PlaneBody.GetChild(0).GetComponent<CheckThough>().isRightWingThough = false;
            RightWing.GetComponent<Outline>().OutlineColor = new Color(0.6156863f, 0.8313726f, 0.05098039f);
            UIroot.Find("PartConnetTip").gameObject.SetActive(false);
            UIroot.Find("PartConnetAngleErrorTip").gameObject.SetActive(false);
            UIroot.Find("PartToCloseFloorTip").gameObject.SetActive(false);

            WarningTitle.SetActive(true);

        }

        else if (name.Contains("左尾翼"))
        {
            PlaneBody.GetComponent<CheckObjTouch>().isTailHLReady = false;
            Tail_H_L.gameObject.SetActive(false);
            moduleIndex.TailHLIndex = -1;

            AddHiddenStep(Tail_H_L);
            PlaneBody.GetChild(0).GetComponent<CheckThough>().isTailHLThough = false;
            Tail_H_L.GetComponent<Outline>().OutlineColor = new Color(0.6156863f, 0.8313726f, 0.05098039f);
            UIroot.Find("PartConnetTip").gameObject.SetActive(false);
            UIroot.Find("PartConnetAngleErrorTip").gameObject.SetActive(false);
            UIroot.Find("PartToCloseFloorTip").gameObject.SetActive(false);

            WarningTitle.SetActive(true);

        }

        else if (name.Contains("右尾翼"))
        {
            PlaneBody.GetComponent<CheckObjTouch>().isTailHRReady = false;
            Tail_H_R.gameObject.SetActive(false);
            moduleIndex.TailHRIndex = -1;

            AddHiddenStep(Tail_H_R);
            PlaneBody.GetChild(0).GetComponent<CheckThough>().isTailHRThough = false;
            Tail_H_R.GetComponent<Outline>().OutlineColor = new Color(0.6156863f, 0.8313726f, 0.05098039f);
            UIroot.Find("PartConnetTip").gameObject.SetActive(false);
            UIroot.Find("PartConnetAngleErrorTip").gameObject.SetActive(false);
            UIroot.Find("PartToCloseFloorTip").gameObject.SetActive(false);

            WarningTitle.SetActive(true);
        }

        else if (name.Contains("垂直尾翼"))
        {
            PlaneBody.GetComponent<CheckObjTouch>().isTailVReady = false;
            Tail_V.gameObject.SetActive(false);
            moduleIndex.TailVIndex = -1;

            AddHiddenStep(Tail_V);
            PlaneBody.GetChild(0).GetComponent<CheckThough>().isTailVThough = false;
            Tail_V.GetComponent<Outline>().OutlineColor = new Color(0.6156863f, 0.8313726f, 0.05098039f);
            UIroot.Find("PartConnetTip").gameObject.SetActive(false);
            UIroot.Find("PartConnetAngleErrorTip").gameObject.SetActive(false);
            UIroot.Find("PartToCloseFloorTip").gameObject.SetActive(false);

            WarningTitle.SetActive(true);
        }

        else if (name.Contains("螺旋桨"))
        {
            // The propeller has no readiness or pass-through flag on the body, so only its active
            // state, slot, outline and tips are reset.
            ThrustObj.gameObject.SetActive(false);
            moduleIndex.ThrustObjIndex = -1;

            AddHiddenStep(ThrustObj);
            ThrustObj.GetComponent<Outline>().OutlineColor = new Color(0.6156863f, 0.8313726f, 0.05098039f);
            UIroot.Find("PartConnetTip").gameObject.SetActive(false);
            UIroot.Find("PartConnetAngleErrorTip").gameObject.SetActive(false);
            UIroot.Find("PartToCloseFloorTip").gameObject.SetActive(false);

            WarningTitle.SetActive(true);
        }

        // This runs even when no branch matched the name, so CollisionLimitation receives every
        // name passed in.
        PlaneBody.GetComponent<CollisionLimitation>().recevepart(name);

        // The rth object is hidden and the clip at index 2 is played after every call, whichever
        // part was removed.
        rth.transform.gameObject.SetActive(false);
        _AudioSource.PlayOneShot(AudioClips[2]);

    }

    /// <summary>
    /// Callers invoke this after SetActive(false). Deactivating an object leaves its position,
    /// rotation and local scale unchanged, so the step stores the pose the part had when it was
    /// removed.
    /// </summary>
    private void AddHiddenStep(Transform obj)
    {
        // RecordEditor is looked up on this same GameObject, so it must be attached alongside the
        // editor script.
        RecordEditor recordEditor = transform.GetComponent<RecordEditor>();

        DoStep doStep = new DoStep()
        {
            optObject = obj,
            isChangeActive = true,
            stepPostion = obj.position,
            stepRotation = obj.rotation,
            stepScale = obj.localScale
        };

        recordEditor.AddNewEditorStep(OptType.hiddenObject, doStep, null);
        // isRedo is set to false after each new step is recorded.
        recordEditor.isRedo = false;
    }
}
