/*
 * Scores a drone flying through one gate of a stunt course and moves the course on to the next
 * gate. At start each gate collider finds the shared StuntRace controller, its own height
 * references and its marker. When the drone's body triggers it, it checks the pass and writes the
 * point's score into StuntRace.PerPointList, appending penalty lines to perOption and adding
 * penalty times. It then disables itself, arms the next gate chosen through trackSortList and
 * _trackList, and reveals the marker after that one. Quarter gates need two contacts, tracked in a
 * static flag shared by every instance, while sky gates only advance the track index.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One instance sits on each gate trigger. The tag (Quarter, LeftSingle, RightSingle, Double) or a
/// parent name containing "sky" selects which path OnTriggerEnter takes.
/// </summary>
public class ThroughEvents : MonoBehaviour
{
    /// <summary>
    /// Course controller found at start. It holds pointIndex, _trackIndex, trackSortList,
    /// _trackList, the penalty counters and the perOption text that this script updates.
    /// </summary>
    private StuntRace _StuntRace;

    private GameObject _colliderObj;


    /// <summary>
    /// Height references for the gate. The drone above trackRefer1 counts as too high and below
    /// trackRefer2 as too low. For single-column gates, the sign of the drone's x in trackRefer1's
    /// local space picks the side. Both stay null for gates under a sky parent, whose path never
    /// reads them.
    /// </summary>
    private Transform trackRefer1;
    private Transform trackRefer2;
    /// <summary>
    /// This gate's marker object, hidden once the gate is passed.
    /// </summary>
    private GameObject mark;
    private float currentVelocityY = 0;
    private float gForce = 0;
    private float lastFrameVelocityY = 0;
    private bool isSide = false;
    /// <summary>
    /// Holds the next entry's "collider" child, looked up only in the sky path.
    /// </summary>
    private Transform go;
    public int mode;

    /// <summary>
    /// Static, so every instance shares it. It is set on a Quarter gate's first contact and cleared
    /// on the second, and this is what makes the second contact count as the pass. While it stays
    /// true, the next Quarter trigger from any instance takes the completion branch.
    /// </summary>
    public static bool isQuarter = false;

    // Start is called before the first frame update
    void Start()
    {
        // The lookups must finish before any trigger arrives, because OnTriggerEnter reads
        // _StuntRace, mark and the height references.
        Initiate();
    }

    /// <summary>
    /// Finds the controller and the gate-relative objects that the trigger handler later reads.
    /// </summary>
    void Initiate()
    {
        // Passing true includes inactive objects in the search, so the controller is found even
        // when its object is disabled.
        _StuntRace = FindObjectOfType<StuntRace>(true);
        // Sky gates have no height references, so this lookup is skipped for them.
        if (transform.parent.name.Contains("sky") == false)
        {
            // Quarter sub-colliders (collider1 to collider4) sit under a shared "collider" object,
            // so their gate root is the grandparent; other gates use the parent.
            if (transform.tag == "Quarter")
            {
                trackRefer1 = transform.parent.parent.Find("height1");
                trackRefer2 = transform.parent.parent.Find("height2");
            }
            else
            {
                trackRefer1 = transform.parent.Find("height1");
                trackRefer2 = transform.parent.Find("height2");
            }
        }

        // The same depth rule applies to the marker: Quarter sub-colliders read it from the
        // grandparent.
        if (transform.tag == "Quarter")
        {
            mark = transform.parent.parent.Find("Mark").gameObject;
        }
        else
        {
            mark = transform.parent.Find("Mark").gameObject;
        }
    }

    private void FixedUpdate()
    {
    }

    /// <summary>
    /// Unity calls this when a collider enters the trigger. All scoring and course progress happens
    /// here, in one of three paths: Quarter tag, sky parent, or any other gate.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        // Only colliders tagged with the drone body tags count; anything else entering the trigger
        // is ignored.
        if (other.transform.tag == "MeshBody" || other.tag == "MeshBody1") //只有当物体和飞机做碰撞的时候,本次结束。
        {
            // While the recovery flag from the previous pass is set, ordinary and sky gates ignore
            // the drone. Quarter colliders act regardless, so their two-contact sequence is not
            // blocked by it.
            if (StuntRace.isRecoveryState == false || transform.tag == "Quarter")
            {
                print(other.name);

                int punishTimeIndex = 0;

                // Attitude and position checks use the first child of the hit object's root, not
                // the hit collider itself.
                Transform droneBody =
                    other.transform.root.GetChild(0)
                        .transform; //获取到与气柱区碰撞的物体。我们要判断的就是这个物体的位置与气柱位置的关系。

                // Quarter gate: the first contact sets the point's score and checks attitude; a
                // second contact on the sub-collider left enabled completes the pass.
                if (transform.tag == "Quarter")
                {
                    if (isQuarter == false)
                    {
                        // A non-negative entry is reset to the full point value: 10 in mode 0,
                        // 6.25 in mode 1, otherwise 5. A negative entry is treated as a hit
                        // instead. The point becomes 0, and the hit line is appended only if
                        // perOption does not already contain that text.
                        if (StuntRace.PerPointList[_StuntRace.pointIndex] >= 0)
                        {
                            if (Information.mode == 0)
                            {
                                // Every later penalty on this point is subtracted from this value,
                                // and the penalty sizes scale with the same mode.
                                StuntRace.PerPointList[_StuntRace.pointIndex] = 10;
                            }
                            else if (Information.mode == 1)
                            {
                                StuntRace.PerPointList[_StuntRace.pointIndex] = 6.25f;
                            }
                            else
                            {
                                StuntRace.PerPointList[_StuntRace.pointIndex] = 5f;
                            }
                        }
                        else
                        {
                            // The Contains check keeps the hit line to at most one copy in
                            // perOption, however many gates register a hit.
                            if (_StuntRace.perOption.Contains("撞气柱") == false)
                            {
                                if (Information.mode == 0)
                                {
                                    _StuntRace.perOption += "撞气柱   " + (-10f) + "\n";
                                }
                                else if (Information.mode == 1)
                                {
                                    _StuntRace.perOption += "撞气柱   " + (-6.25f) + "\n";
                                }
                                else
                                {
                                    _StuntRace.perOption += "撞气柱   " + (-5f) + "\n";
                                }
                            }

                            // A hit entry restarts at 0, so any attitude penalty below takes it
                            // negative until the clamp on completion.
                            StuntRace.PerPointList[_StuntRace.pointIndex] = 0;
                        }


                        // Each sub-collider disables itself and its two neighbours, leaving only
                        // the opposite one enabled. collider1 leaves collider3, collider2 leaves
                        // collider4, collider3 leaves collider1, and collider4 leaves collider2.
                        // The completing contact therefore has to come from the far side of the
                        // gate.
                        if (transform.name == "collider1")
                        {
                            transform.parent.transform.Find("collider1").GetComponent<BoxCollider>().enabled = false;
                            transform.parent.transform.Find("collider2").GetComponent<BoxCollider>().enabled = false;
                            transform.parent.transform.Find("collider4").GetComponent<BoxCollider>().enabled = false;
                        }


                        if (transform.name == "collider2")
                        {
                            transform.parent.transform.Find("collider1").GetComponent<BoxCollider>().enabled = false;
                            transform.parent.transform.Find("collider2").GetComponent<BoxCollider>().enabled = false;
                            transform.parent.transform.Find("collider3").GetComponent<BoxCollider>().enabled = false;
                        }

                        if (transform.name == "collider3")
                        {
                            transform.parent.transform.Find("collider2").GetComponent<BoxCollider>().enabled = false;
                            transform.parent.transform.Find("collider3").GetComponent<BoxCollider>().enabled = false;
                            transform.parent.transform.Find("collider4").GetComponent<BoxCollider>().enabled = false;
                        }

                        if (transform.name == "collider4")
                        {
                            transform.parent.transform.Find("collider1").GetComponent<BoxCollider>().enabled = false;
                            transform.parent.transform.Find("collider3").GetComponent<BoxCollider>().enabled = false;
                            transform.parent.transform.Find("collider4").GetComponent<BoxCollider>().enabled = false;
                        }

                        // Set before the attitude checks, so the next Quarter trigger from any
                        // instance goes to the completion branch.
                        isQuarter = true;

                        // In this path tempPitch comes from the z euler angle and tempRoll from x.
                        // The Double path further down takes them the other way round, and each
                        // perOption label follows its own variable.
                        float tempPitch = -droneBody.transform.eulerAngles.z;
                        float tempRoll = -droneBody.transform.eulerAngles.x;
                        // Unity euler angles lie in 0 to 360, so the negated value lies in -360 to
                        // 0 and only the +360 branch can apply. Example: x = 340 gives -340, then
                        // 20; x = 30 gives -30 and stays.
                        if (tempRoll > 180f)
                        { 
                            tempRoll -= 360f;
                        }
                        else if (tempRoll < -180f)
                        {
                            tempRoll += 360f;
                        }
                        //通过点俯仰角和滚转角超出范围
                        if (Mathf.Abs(tempRoll) > 15f && Mathf.Abs(tempRoll) < 165f)
                        {
                            // The penalty applies only when the magnitude is strictly between 15
                            // and 165 degrees, so level flight and flight within 15 degrees of
                            // inverted both pass. Example: 20 is penalised, while 10 and 170 are
                            // not. Each hit adds 2 to _punishTime5 and takes 2 points in mode 0,
                            // or 1 otherwise, with a matching perOption line.
                            _StuntRace._punishTime5 += 2f;
                            if (Information.mode == 0)
                            {
                                StuntRace.PerPointList[_StuntRace.pointIndex] -= 2;
                            }
                            else if (Information.mode == 1)
                            {
                                StuntRace.PerPointList[_StuntRace.pointIndex] -= 1;
                            }
                            else
                            {
                                StuntRace.PerPointList[_StuntRace.pointIndex] -= 1;
                            }

                            punishTimeIndex += 2;
                            if (Information.mode == 0)
                            {
                                _StuntRace.perOption += "俯仰角" + tempRoll.ToString("0.00") + "°   " + (-2f) + "\n";
                            }
                            else if (Information.mode == 1)
                            {
                                _StuntRace.perOption += "俯仰角" + tempRoll.ToString("0.00") + "°   " + (-1f) + "\n";
                            }
                            else
                            {
                                _StuntRace.perOption += "俯仰角" + tempRoll.ToString("0.00") + "°   " + (-1f) + "\n";
                            }

                            print("俯仰角度偏离");
                        }

                        // The same wrap and window apply to the angle from z. Both checks can
                        // fire, so mode 0 can lose 4 points on one contact.
                        if (tempPitch > 180f)
                        {
                            tempPitch -= 360f;
                        }
                        else if (tempPitch < -180f)
                        {
                            tempPitch += 360f;
                        }

                        if (Mathf.Abs(tempPitch) > 15f && Mathf.Abs(tempPitch) < 165f)
                        {
                            _StuntRace._punishTime5 += 2f;
                            if (Information.mode == 0)
                            {
                                StuntRace.PerPointList[_StuntRace.pointIndex] -= 2;
                            }
                            else if (Information.mode == 1)
                            {
                                StuntRace.PerPointList[_StuntRace.pointIndex] -= 1;
                            }
                            else
                            {
                                StuntRace.PerPointList[_StuntRace.pointIndex] -= 1;
                            }

                            punishTimeIndex += 2;
                            if (Information.mode == 0)
                            {
                                _StuntRace.perOption += "滚转角" + tempPitch.ToString("0.00") + "°   " + (-2f) + "\n";
                            }
                            else if (Information.mode == 1)
                            {
                                _StuntRace.perOption += "滚转角" + tempPitch.ToString("0.00") + "°   " + (-1f) + "\n";
                            }
                            else
                            {
                                _StuntRace.perOption += "滚转角" + tempPitch.ToString("0.00") + "°   " + (-1f) + "\n";
                            }

                            print("滚转角度偏离");
                        }
                    }
                    else
                    {
                        // Completion of a Quarter pass. The point score fixed on the first contact
                        // is kept and is only clamped and totalled at the end of this branch.
                        print("Quarter通过");
                        _StuntRace.aircraftControl.PlayThroughAudio();
                        // Both indices advance together, and recovery starts with its timer reset.
                        // This blocks ordinary and sky gates for as long as the flag stays set.
                        _StuntRace.pointIndex++;
                        _StuntRace._trackIndex += 1;
                        StuntRace.isRecoveryState = true;
                        StuntRace._recoveryThroughTime = 0;
                        // This remaining sub-collider turns off too, so all four are disabled
                        // until the gate is armed again.
                        GetComponent<BoxCollider>().enabled = false;
                        mark.SetActive(false);
                        // trackSortList holds signed 1-based indices into _trackList: the absolute
                        // value minus one picks the gate, and the sign gives its direction.
                        // Example: entry -3 selects _trackList[2]. The guard skips arming once the
                        // last entry has been passed.
                        if (_StuntRace._trackIndex < _StuntRace.trackSortList.Count)
                        {
                            Transform nextCollider = _StuntRace
                                ._trackList[Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex]) - 1].transform
                                .Find("collider");
                            // A Quarter gate needs all four sub-colliders re-enabled, because a
                            // previous pass left them disabled; other gates have a single
                            // BoxCollider on "collider".
                            if (nextCollider.tag.Contains("Quarter"))
                            {
                                nextCollider.Find("collider1").GetComponent<BoxCollider>().enabled = true;
                                nextCollider.Find("collider2").GetComponent<BoxCollider>().enabled = true;
                                nextCollider.Find("collider3").GetComponent<BoxCollider>().enabled = true;
                                nextCollider.Find("collider4").GetComponent<BoxCollider>().enabled = true;
                            }
                            else
                            {
                                nextCollider.GetComponent<BoxCollider>().enabled = true;
                            }
                        }

                        // Prints the whole order for debugging; it changes no state.
                        for (int i = 0; i < _StuntRace.trackSortList.Count; i++)
                        {
                            print("sort:" + _StuntRace.trackSortList[i]);
                        }

                        // The marker revealed belongs to the entry after the gate just armed. For
                        // a Quarter gate the sign of the current entry picks the marker: Mark1
                        // when positive, Mark2 when negative, and neither when zero.
                        if (_StuntRace._trackIndex < _StuntRace.trackSortList.Count - 1)
                        {
                            if (_StuntRace._trackList[
                                    Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex + 1]) - 1].transform.name
                                .Contains("Quarter"))
                            {
                                if (_StuntRace.trackSortList[_StuntRace._trackIndex] > 0)
                                {
                                    _StuntRace._trackList[
                                        Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex + 1]) - 1]
                                        .transform.Find("Mark1").gameObject.SetActive(true);
                                    // The progress label is n/(Count - 1). Entries past skyIndex
                                    // show trackIndex + 1, and entries up to it show trackIndex +
                                    // 2. Example with Count 5 and skyIndex 2: list positions 1, 3
                                    // and 4 read 2/4, 3/4 and 4/4, leaving one position uncounted.
                                    if (_StuntRace._trackIndex + 1 > StuntRace.skyIndex)
                                    {
                                        _StuntRace._trackList[Mathf.Abs(
                                                    _StuntRace.trackSortList[_StuntRace._trackIndex + 1]) - 1]
                                                .transform.Find("Mark1").transform.Find("Text")
                                            .GetComponent<Text>().text =
                                            (_StuntRace._trackIndex + 1) + "/" + (_StuntRace.trackSortList.Count - 1);
                                    }
                                    else
                                    {
                                        _StuntRace._trackList[Mathf.Abs(
                                                    _StuntRace.trackSortList[_StuntRace._trackIndex + 1]) - 1]
                                                .transform.Find("Mark1").transform.Find("Text")
                                            .GetComponent<Text>().text =
                                            (_StuntRace._trackIndex + 2) + "/" + (_StuntRace.trackSortList.Count - 1);
                                    }
                                }
                                else if (_StuntRace.trackSortList[_StuntRace._trackIndex] < 0)
                                {
                                    _StuntRace._trackList[
                                        Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex + 1]) - 1]
                                        .transform.Find("Mark2").gameObject.SetActive(true);
                                    if (_StuntRace._trackIndex + 1 > StuntRace.skyIndex)
                                    {
                                        _StuntRace._trackList[Mathf.Abs(
                                                    _StuntRace.trackSortList[_StuntRace._trackIndex + 1]) - 1]
                                                .transform.Find("Mark2").transform.Find("Text")
                                            .GetComponent<Text>().text =
                                            (_StuntRace._trackIndex + 1) + "/" + (_StuntRace.trackSortList.Count - 1);
                                    }
                                    else
                                    {
                                        _StuntRace._trackList[Mathf.Abs(
                                                    _StuntRace.trackSortList[_StuntRace._trackIndex + 1]) - 1]
                                                .transform.Find("Mark2").transform.Find("Text")
                                            .GetComponent<Text>().text =
                                            (_StuntRace._trackIndex + 2) + "/" + (_StuntRace.trackSortList.Count - 1);
                                    }
                                }
                            }
                            else
                            {
                                _StuntRace._trackList[Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex + 1]) -
                                                      1].transform.Find("Mark").gameObject.SetActive(true);
                                // Entries whose name contains "sky" get their Mark shown but no
                                // progress text.
                                if (_StuntRace._trackList[
                                        Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex + 1]) - 1].transform
                                    .name.Contains("sky") == false)
                                {
                                    if (_StuntRace._trackIndex + 1 > StuntRace.skyIndex)
                                    {
                                        _StuntRace._trackList[Mathf.Abs(_StuntRace.trackSortList[
                                                    _StuntRace._trackIndex + 1]) - 1].transform.Find("Mark")
                                                .transform.Find("Text").GetComponent<Text>().text =
                                            (_StuntRace._trackIndex + 1) + "/" + (_StuntRace.trackSortList.Count - 1);
                                    }
                                    else
                                    {
                                        _StuntRace._trackList[Mathf.Abs(_StuntRace.trackSortList[
                                                    _StuntRace._trackIndex + 1]) - 1].transform.Find("Mark")
                                                .transform.Find("Text").GetComponent<Text>().text =
                                            (_StuntRace._trackIndex + 2) + "/" + (_StuntRace.trackSortList.Count - 1);
                                    }
                                }
                            }
                        }

                        // Passing the last entry of trackSortList ends the run.
                        if (_StuntRace._trackIndex == _StuntRace.trackSortList.Count)
                        {
                            _StuntRace.isEnd = true;
                        }

                        // Penalties can push a point below zero, so it is clamped and no point
                        // lowers totalScore. Example, mode 0: a hit entry reset to 0 and then
                        // given a 2-point attitude penalty reads -2 and is stored as 0.
                        if (StuntRace.PerPointList[_StuntRace.pointIndex - 1] <= 0)
                        {
                            StuntRace.PerPointList[_StuntRace.pointIndex - 1] = 0;
                        }

                        // The point is added only here, on completion, so a Quarter gate touched
                        // once and never finished adds nothing.
                        StuntRace.totalScore += StuntRace.PerPointList[_StuntRace.pointIndex - 1];
                        // Cleared so the next Quarter gate starts again at its first contact.
                        isQuarter = false;
                    }
                }
                else if (transform.parent.name.Contains("sky"))
                {
                    // Sky gate: only _trackIndex advances. There is no point scoring, no
                    // pointIndex change and no recovery state; it then arms the next gate and
                    // reveals the marker after it.
                    _StuntRace._trackIndex += 1;
                    GetComponent<BoxCollider>().enabled = false;
                    if (_StuntRace._trackIndex < _StuntRace.trackSortList.Count)
                    {
                        if (_StuntRace._trackList[
                                Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex]) - 1].transform.name ==
                            "1")
                        {
                            go = _StuntRace
                                ._trackList[Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex]) - 1].transform
                                .Find("collider");
                        }
                        else
                        {
                            go = _StuntRace
                                ._trackList[Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex]) - 1].transform
                                .Find("collider");
                        }

                        // The Quarter test reads the tag of the found "collider" object, just as
                        // the other paths do.
                        if (go.tag.Contains("Quarter"))
                        {
                            _StuntRace._trackList[Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex]) - 1]
                                .transform.Find("collider").Find("collider1").GetComponent<BoxCollider>().enabled =
                                true;
                            _StuntRace._trackList[Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex]) - 1]
                                .transform.Find("collider").Find("collider2").GetComponent<BoxCollider>().enabled =
                                true;
                            _StuntRace._trackList[Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex]) - 1]
                                .transform.Find("collider").Find("collider3").GetComponent<BoxCollider>().enabled =
                                true;
                            _StuntRace._trackList[Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex]) - 1]
                                .transform.Find("collider").Find("collider4").GetComponent<BoxCollider>().enabled =
                                true;
                        }
                        else
                        {
                            go.GetComponent<BoxCollider>().enabled = true;
                        }

                    }

                    mark.SetActive(false);
                    // This path always shows plain Mark, with no Mark1 or Mark2 choice, and skips
                    // the label only when the name equals "sky" exactly.
                    if (_StuntRace._trackIndex < _StuntRace.trackSortList.Count - 1)
                    {
                        _StuntRace._trackList[Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex + 1]) - 1]
                            .transform.Find("Mark").gameObject.SetActive(true);
                        if (_StuntRace._trackList[Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex + 1]) - 1]
                                .transform.name != "sky")
                        {
                            if (_StuntRace._trackIndex + 1 > StuntRace.skyIndex)
                            {
                                _StuntRace._trackList[Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex + 1]) -
                                                      1].transform.Find("Mark").transform.Find("Text")
                                    .GetComponent<Text>().text =
                                    (_StuntRace._trackIndex + 1) + "/" + (_StuntRace.trackSortList.Count - 1);
                            }
                            else
                            {
                                _StuntRace._trackList[Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex + 1]) -
                                                      1].transform.Find("Mark").transform.Find("Text")
                                    .GetComponent<Text>().text =
                                    (_StuntRace._trackIndex + 2) + "/" + (_StuntRace.trackSortList.Count - 1);
                            }
                        }
                    }

                    // A sky entry in the last position ends the run here as well.
                    if (_StuntRace._trackIndex == _StuntRace.trackSortList.Count)
                    {
                        _StuntRace.isEnd = true;
                    }

                    _StuntRace.aircraftControl.PlayThroughAudio();
                }
                else
                {
                    // Direction check: the sign of the entry XOR whether the drone faces along the
                    // gate's forward. A positive entry passes only when the dot product is zero or
                    // below, and a negative entry only when it is above zero. Example: entry 2
                    // with a dot of 0.8 gives true XOR true = false, so nothing happens and the
                    // gate stays armed.
                    if ((_StuntRace.trackSortList[_StuntRace._trackIndex] > 0) ^
                        (Vector3.Dot(droneBody.forward, transform.forward) > 0)) //通过检测当前点顺序和飞机与气柱的位置判断气柱是否通过。作为触发通过的条件之一
                    {
                        print("通过");
                        _StuntRace.aircraftControl.PlayThroughAudio();

                        // The starting score is chosen exactly as on a Quarter first contact: full
                        // value by mode, or 0 plus one hit line for a negative entry.
                        if (StuntRace.PerPointList[_StuntRace.pointIndex] >= 0)
                        {
                            if (Information.mode == 0)
                            {
                                StuntRace.PerPointList[_StuntRace.pointIndex] = 10;
                            }
                            else if (Information.mode == 1)
                            {
                                StuntRace.PerPointList[_StuntRace.pointIndex] = 6.25f;
                            }
                            else
                            {
                                StuntRace.PerPointList[_StuntRace.pointIndex] = 5f;
                            }
                        }
                        else
                        {
                            if (_StuntRace.perOption.Contains("撞气柱") == false)
                            {
                                if (Information.mode == 0)
                                {
                                    _StuntRace.perOption += "撞气柱   " + (-10f) + "\n";
                                }
                                else if (Information.mode == 1)
                                {
                                    _StuntRace.perOption += "撞气柱   " + (-6.25f) + "\n";
                                }
                                else
                                {
                                    _StuntRace.perOption += "撞气柱   " + (-5f) + "\n";
                                }
                            }

                            StuntRace.PerPointList[_StuntRace.pointIndex] = 0;
                        }

                        // From here on the point just passed is PerPointList[pointIndex - 1],
                        // because pointIndex has already moved on.
                        _StuntRace.pointIndex++;
                        _StuntRace._trackIndex += 1;
                        StuntRace.isRecoveryState = true;
                        StuntRace._recoveryThroughTime = 0;

                        // Single-column gates get at most one zone penalty, checked in order D, C,
                        // B.
                        if (transform.tag == "LeftSingle" || transform.tag == "RightSingle")
                        {
                            // Zone D is the negative-x side of trackRefer1 in its local space. It
                            // costs the whole point value (10, 6.25 or 5), so a full point drops
                            // to 0; it also adds 3 to _punishTime3 and counts once in _hitTimes1.
                            if (trackRefer1.transform.InverseTransformPoint(droneBody.position).x < 0)
                            {
                                if (Information.mode == 0)
                                {
                                    StuntRace.PerPointList[_StuntRace.pointIndex - 1] -= 10;
                                    _StuntRace.perOption += "穿过D区域   " + (-10f) + "\n";
                                }
                                else if (Information.mode == 1)
                                {
                                    StuntRace.PerPointList[_StuntRace.pointIndex - 1] -= 6.25f;
                                    _StuntRace.perOption += "穿过D区域   " + (-6.25f) + "\n";
                                }
                                else
                                {
                                    StuntRace.PerPointList[_StuntRace.pointIndex - 1] -= 5;
                                    _StuntRace.perOption += "穿过D区域   " + (-5f) + "\n";
                                }

                                _StuntRace._punishTime3 += 3;
                                _StuntRace._hitTimes1 += 1;
                                punishTimeIndex += 3;
                                print("目标点单边气柱发生偏离");
                            }
                            else if (droneBody.transform.position.y > trackRefer1.position.y)
                            {
                                // Zone C, above trackRefer1 in world height, costs 5, 3 or 2 by
                                // mode and adds 2 to _punishTime4.
                                if (Information.mode == 0)
                                {
                                    StuntRace.PerPointList[_StuntRace.pointIndex - 1] -= 5;
                                    _StuntRace.perOption += "穿过C区域   " + (-5f) + "\n";
                                }
                                else if (Information.mode == 1)
                                {
                                    StuntRace.PerPointList[_StuntRace.pointIndex - 1] -= 3;
                                    _StuntRace.perOption += "穿过C区域   " + (-3f) + "\n";
                                }
                                else
                                {
                                    StuntRace.PerPointList[_StuntRace.pointIndex - 1] -= 2;
                                    _StuntRace.perOption += "穿过C区域   " + (-2f) + "\n";
                                }

                                _StuntRace._punishTime4 += 2;
                                punishTimeIndex += 2;
                                print("目标点单边气柱高度过高");
                            }
                            else if (droneBody.transform.position.y < trackRefer2.position.y)
                            {
                                // Zone B, below trackRefer2, costs the same as zone C.
                                if (Information.mode == 0)
                                {
                                    StuntRace.PerPointList[_StuntRace.pointIndex - 1] -= 5;
                                    _StuntRace.perOption += "穿过B区域   " + (-5f) + "\n";
                                }
                                else if (Information.mode == 1)
                                {
                                    StuntRace.PerPointList[_StuntRace.pointIndex - 1] -= 3;
                                    _StuntRace.perOption += "穿过B区域   " + (-3f) + "\n";
                                }
                                else
                                {
                                    StuntRace.PerPointList[_StuntRace.pointIndex - 1] -= 2;
                                    _StuntRace.perOption += "穿过B区域   " + (-2f) + "\n";
                                }

                                _StuntRace._punishTime4 += 2;
                                punishTimeIndex += 2;
                                print("目标点单边气柱高度过低");
                            }
                        }
                        else if (transform.tag == "Double" || transform.tag == "Quarter")
                        {
                            // Here pitch comes from euler x and roll from euler z, with the same
                            // wrap as above. Example: x = 350 gives -350, then 10, which is inside
                            // the window and not penalised.
                            float tempPitch = -droneBody.transform.eulerAngles.x;
                            if (tempPitch > 180f)
                            {
                                tempPitch -= 360f;
                            }
                            else if (tempPitch < -180f)
                            {
                                tempPitch += 360f;
                            }

                            // Outside ±15 degrees (and away from inverted), each angle adds 2 to
                            // _punishTime5 and costs 2 points in mode 0, or 1 otherwise.
                            if (Mathf.Abs(tempPitch) > 15f && Mathf.Abs(tempPitch) < 165f)
                            {
                                _StuntRace._punishTime5 += 2f;
                                if (Information.mode == 0)
                                {
                                    StuntRace.PerPointList[_StuntRace.pointIndex - 1] -= 2;
                                }
                                else if (Information.mode == 1)
                                {
                                    StuntRace.PerPointList[_StuntRace.pointIndex - 1] -= 1;
                                }
                                else
                                {
                                    StuntRace.PerPointList[_StuntRace.pointIndex - 1] -= 1;
                                }

                                punishTimeIndex += 2;
                                if (Information.mode == 0)
                                {
                                    _StuntRace.perOption += "俯仰角" + tempPitch.ToString("0.00") + "°   " + (-2f) + "\n";
                                }
                                else if (Information.mode == 1)
                                {
                                    _StuntRace.perOption += "俯仰角" + tempPitch.ToString("0.00") + "°   " + (-1f) + "\n";
                                }
                                else
                                {
                                    _StuntRace.perOption += "俯仰角" + tempPitch.ToString("0.00") + "°   " + (-1f) + "\n";
                                }

                                print("俯仰角度偏离");
                            }

                            float tempRoll = -droneBody.transform.eulerAngles.z;
                            if (tempRoll > 180f)
                            {
                                tempRoll -= 360f;
                            }
                            else if (tempRoll < -180f)
                            {
                                tempRoll += 360f;
                            }

                            if (Mathf.Abs(tempRoll) > 15f && Mathf.Abs(tempRoll) < 165f)
                            {
                                _StuntRace._punishTime5 += 2f;
                                if (Information.mode == 0)
                                {
                                    StuntRace.PerPointList[_StuntRace.pointIndex - 1] -= 2;
                                }
                                else if (Information.mode == 1)
                                {
                                    StuntRace.PerPointList[_StuntRace.pointIndex - 1] -= 1;
                                }
                                else
                                {
                                    StuntRace.PerPointList[_StuntRace.pointIndex - 1] -= 1;
                                }

                                punishTimeIndex += 2;
                                if (Information.mode == 0)
                                {
                                    _StuntRace.perOption += "滚转角" + tempRoll.ToString("0.00") + "°   " + (-2f) + "\n";
                                }
                                else if (Information.mode == 1)
                                {
                                    _StuntRace.perOption += "滚转角" + tempRoll.ToString("0.00") + "°   " + (-1f) + "\n";
                                }
                                else
                                {
                                    _StuntRace.perOption += "滚转角" + tempRoll.ToString("0.00") + "°   " + (-1f) + "\n";
                                }

                                print("滚转角度偏离");
                            }

                            //这里多加了一次气柱高度判断，判断目标点奇虚两边气柱高度是否合适。
                            if (droneBody.transform.position.y > trackRefer1.position.y)
                            {
                                // Above trackRefer1 is zone C and below trackRefer2 is zone B,
                                // each costing 5, 3 or 2 by mode and adding 2 to _punishTime4;
                                // only one of the two can apply. Worst case from full value in
                                // mode 0: 10 - 2 - 2 - 5 = 1.
                                _StuntRace._punishTime4 += 2;
                                if (Information.mode == 0)
                                {
                                    StuntRace.PerPointList[_StuntRace.pointIndex - 1] -= 5;
                                }
                                else if (Information.mode == 1)
                                {
                                    StuntRace.PerPointList[_StuntRace.pointIndex - 1] -= 3;
                                }
                                else
                                {
                                    StuntRace.PerPointList[_StuntRace.pointIndex - 1] -= 2;
                                }

                                punishTimeIndex += 2;
                                if (Information.mode == 0)
                                {
                                    _StuntRace.perOption += "穿过C区域   " + (-5f) + "\n";
                                }
                                else if (Information.mode == 1)
                                {
                                    _StuntRace.perOption += "穿过C区域   " + (-3f) + "\n";
                                }
                                else
                                {
                                    _StuntRace.perOption += "穿过C区域   " + (-2f) + "\n";
                                }

                                print("目标点单边气柱高度过低或过高");
                            }
                            else if (droneBody.transform.position.y < trackRefer2.position.y)
                            {
                                _StuntRace._punishTime4 += 2;
                                if (Information.mode == 0)
                                {
                                    StuntRace.PerPointList[_StuntRace.pointIndex - 1] -= 5;
                                }
                                else if (Information.mode == 1)
                                {
                                    StuntRace.PerPointList[_StuntRace.pointIndex - 1] -= 3;
                                }
                                else
                                {
                                    StuntRace.PerPointList[_StuntRace.pointIndex - 1] -= 2;
                                }

                                punishTimeIndex += 2;
                                if (Information.mode == 0)
                                {
                                    _StuntRace.perOption += "穿过B区域   " + (-5f) + "\n";
                                }
                                else if (Information.mode == 1)
                                {
                                    _StuntRace.perOption += "穿过B区域   " + (-3f) + "\n";
                                }
                                else
                                {
                                    _StuntRace.perOption += "穿过B区域   " + (-2f) + "\n";
                                }

                                print("目标点单边气柱高度过低");
                            }
                        }

                        // The collider is disabled after scoring so the same pass cannot trigger
                        // twice. The arming, marker and end logic below match the Quarter
                        // completion branch.
                        GetComponent<BoxCollider>().enabled = false;

                        // The newly current entry's collider is armed; a Quarter gate has all four
                        // sub-colliders re-enabled.
                        if (_StuntRace._trackIndex < _StuntRace.trackSortList.Count)
                        {
                            if (
                                _StuntRace._trackList[Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex]) - 1]
                                    .transform.Find("collider").tag.Contains("Quarter"))
                            {
                                _StuntRace._trackList[Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex]) - 1]
                                    .transform.Find("collider").Find("collider1").GetComponent<BoxCollider>().enabled =
                                    true;
                                _StuntRace._trackList[Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex]) - 1]
                                    .transform.Find("collider").Find("collider2").GetComponent<BoxCollider>().enabled =
                                    true;
                                _StuntRace._trackList[Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex]) - 1]
                                    .transform.Find("collider").Find("collider3").GetComponent<BoxCollider>().enabled =
                                    true;
                                _StuntRace._trackList[Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex]) - 1]
                                    .transform.Find("collider").Find("collider4").GetComponent<BoxCollider>().enabled =
                                    true;
                            }
                            else
                            {
                                _StuntRace._trackList[Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex]) - 1]
                                    .transform.Find("collider").GetComponent<BoxCollider>().enabled = true;
                            }

                        }

                        mark.SetActive(false);
                        // As before, the marker revealed is for the entry after the armed gate,
                        // with Mark1 or Mark2 for Quarter gates chosen by the sign of the current
                        // entry.
                        if (_StuntRace._trackIndex < _StuntRace.trackSortList.Count - 1)
                        {
                            if (_StuntRace._trackList[
                                    Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex + 1]) - 1].transform.name
                                .Contains("Quarter"))
                            {
                                if (_StuntRace.trackSortList[_StuntRace._trackIndex] > 0)
                                {
                                    _StuntRace._trackList[
                                        Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex + 1]) - 1]
                                        .transform.Find("Mark1").gameObject.SetActive(true);
                                    if (_StuntRace._trackIndex + 1 > StuntRace.skyIndex)
                                    {
                                        _StuntRace._trackList[Mathf.Abs(
                                                    _StuntRace.trackSortList[_StuntRace._trackIndex + 1]) - 1]
                                                .transform.Find("Mark1").transform.Find("Text")
                                            .GetComponent<Text>().text =
                                            (_StuntRace._trackIndex + 1) + "/" + (_StuntRace.trackSortList.Count - 1);
                                    }
                                    else
                                    {
                                        _StuntRace._trackList[Mathf.Abs(
                                                    _StuntRace.trackSortList[_StuntRace._trackIndex + 1]) - 1]
                                                .transform.Find("Mark1").transform.Find("Text")
                                            .GetComponent<Text>().text =
                                            (_StuntRace._trackIndex + 2) + "/" + (_StuntRace.trackSortList.Count - 1);
                                    }
                                }
                                else if (_StuntRace.trackSortList[_StuntRace._trackIndex] < 0)
                                {
                                    _StuntRace._trackList[
                                        Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex + 1]) - 1]
                                        .transform.Find("Mark2").gameObject.SetActive(true);
                                    if (_StuntRace._trackIndex + 1 > StuntRace.skyIndex)
                                    {
                                        _StuntRace._trackList[Mathf.Abs(
                                                    _StuntRace.trackSortList[_StuntRace._trackIndex + 1]) - 1]
                                                .transform.Find("Mark2").transform.Find("Text")
                                            .GetComponent<Text>().text =
                                            (_StuntRace._trackIndex + 1) + "/" + (_StuntRace.trackSortList.Count - 1);
                                    }
                                    else
                                    {
                                        _StuntRace._trackList[Mathf.Abs(
                                                    _StuntRace.trackSortList[_StuntRace._trackIndex + 1]) - 1]
                                                .transform.Find("Mark2").transform.Find("Text")
                                            .GetComponent<Text>().text =
                                            (_StuntRace._trackIndex + 2) + "/" + (_StuntRace.trackSortList.Count - 1);
                                    }
                                }
                            }
                            else
                            {
                                _StuntRace._trackList[Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex + 1]) -
                                                      1].transform.Find("Mark").gameObject.SetActive(true);
                                if (_StuntRace._trackList[
                                        Mathf.Abs(_StuntRace.trackSortList[_StuntRace._trackIndex + 1]) - 1].transform
                                    .name.Contains("sky") == false)
                                {
                                    // Labels follow the same skyIndex rule: trackIndex + 1 past
                                    // it, trackIndex + 2 up to it, over Count - 1.
                                    if (_StuntRace._trackIndex + 1 > StuntRace.skyIndex)
                                    {
                                        _StuntRace._trackList[Mathf.Abs(_StuntRace.trackSortList[
                                                    _StuntRace._trackIndex + 1]) - 1].transform.Find("Mark")
                                                .transform.Find("Text").GetComponent<Text>().text =
                                            (_StuntRace._trackIndex + 1) + "/" + (_StuntRace.trackSortList.Count - 1);
                                    }
                                    else
                                    {
                                        _StuntRace._trackList[Mathf.Abs(_StuntRace.trackSortList[
                                                    _StuntRace._trackIndex + 1]) - 1].transform.Find("Mark")
                                                .transform.Find("Text").GetComponent<Text>().text =
                                            (_StuntRace._trackIndex + 2) + "/" + (_StuntRace.trackSortList.Count - 1);
                                    }
                                }
                            }
                        }

                        // Passing the last entry sets the controller's end flag.
                        if (_StuntRace._trackIndex == _StuntRace.trackSortList.Count)
                        {
                            _StuntRace.isEnd = true;
                        }

                        // The clamp matters mainly for a hit entry set to 0 and then penalised.
                        // Example, mode 1: 0 - 3 for zone B gives -3, which is stored as 0.
                        if (StuntRace.PerPointList[_StuntRace.pointIndex - 1] <= 0)
                        {
                            StuntRace.PerPointList[_StuntRace.pointIndex - 1] = 0;
                        }

                        // The clamped point adds to the shared running total once per completed
                        // pass.
                        StuntRace.totalScore += StuntRace.PerPointList[_StuntRace.pointIndex - 1];
                    }
                }
            }
        }
    }
}
