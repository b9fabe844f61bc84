/*
 * Selects, swaps or deselects one airframe part in the editor when its button is pressed, and
 * paints a generated texture onto the current body. ShowPlanePart first, in contest mode, may
 * replace the requested index with a stored random choice. It then updates the transform gizmo,
 * the parameter panel and the tool buttons, and runs one branch per part type. Each branch
 * compares the index with the one held in moduleIndex: a match hides that part and records an
 * undoable hiding step; otherwise every visible copy of that part across planeProtoTypes is
 * hidden, the chosen copy becomes the gizmo target and the shared field for that part, and
 * HideOrShowPlaneBody receives a snapshot of the last copy hidden. The propeller branch depends on
 * a body already being chosen, because it always shows the propeller that belongs to
 * moduleIndex.BodyIndex.
 */
using UnityEngine;
using UnityEngine.UI;
using RuntimeHandle;
using System;
using UnityEngine.SceneManagement;

public partial class MainEditorScript : MonoBehaviour
{
    /// <summary>
    /// index is a position in planeProtoTypes and put picks which part of that prototype is
    /// affected. For every part except the propeller, passing the index that is already stored for
    /// that slot deselects the part instead of selecting it again.
    /// </summary>
    private void ShowPlanePart(int index, PlaneUnitType put, int thrustType = 0)
    {
        // 根据模式设置随机值
        string currentMode = NetworkManager.isContest && netManager != null && netManager.practiceSettings != null ? netManager.practiceSettings.mode : "";

         //机身难度大于普通则放开控制 普通难度中关闭抬高改变
        if (NetworkManager.isContest && put == PlaneUnitType.Body)
        {
            // Only in these two modes is the body choice forced. If randomBodyIndex holds a value,
            // whatever body the user clicked is replaced by it, so every body click goes to the
            // same prototype. If randomBodyIndex is empty, the click passes through unchanged.
            if (currentMode == "普通" || currentMode == "困难")
            {
                if (randomBodyIndex.HasValue)
                {
                    index = randomBodyIndex.Value;            
                }
            }
        }
       
        if (NetworkManager.isContest)
        {
             //机翼难度大于中则放开建模选择控制      
            if (put == PlaneUnitType.LeftWing || put == PlaneUnitType.RightWing)
            {
                // In these two modes each wing side gets its own random model the first time it is
                // shown. Later calls for that side reuse the stored draw, so the left and right
                // wings can end up on different prototypes.
                if (currentMode == "中等" || currentMode == "困难")
                {
                    PlaneUnitType partType = put;
                    if (!randomPartIndices.ContainsKey(partType))
                    {
                        System.Random random = new System.Random();
                        // Next(0, 4) returns a value from 0 to 3, so planeProtoTypes must hold at
                        // least four entries or the lookups below go out of range.
                        randomPartIndices[partType] = random.Next(0, 4);
                    }
                    if (randomPartIndices[partType].HasValue)
                    {
                        // The forced index also decides the deselect test further down. Example:
                        // the stored left draw is 2, LeftWingIndex is already 2, and the user
                        // clicks wing 0. index becomes 2, matches, and the left wing is hidden
                        // instead of being swapped.
                        index = randomPartIndices[partType].Value;
                    }
                }
            }

        }


        //其物体提示消失
        floorBox.gameObject.GetComponent<CheckToCloseFloor>().ResetTips();


        //编辑记录组件
        RecordEditor editorRecord = transform.GetComponent<RecordEditor>();

        // The gizmo is switched on at the start of every call. The deselect paths and the
        // propeller branch switch it off again further down, so its final state depends on which
        // branch runs.
        rth.transform.gameObject.SetActive(true);
        //参数面板显示高亮
        if (put!=PlaneUnitType.thrust)
        {
            // The position, rotation and scale rows and their three backgrounds are shown for
            // every part type except the propeller. Transform.Find returns null for a missing
            // child, so the panel must contain all six children or this line throws.
            ParameterPanel.transform.Find("backg").gameObject.SetActive(true);
            ParameterPanel.transform.Find("backg1").gameObject.SetActive(true);
            ParameterPanel.transform.Find("backg2").gameObject.SetActive(true);
            ParameterPanel.transform.Find("pos").gameObject.SetActive(true);
            ParameterPanel.transform.Find("rot").gameObject.SetActive(true);
            ParameterPanel.transform.Find("sca").gameObject.SetActive(true);
        }
        else
        {
            // Hiding the rows for the propeller matches the propeller branch below, which also
            // disables all three tool buttons and hides the gizmo.
            ParameterPanel.transform.Find("backg").gameObject.SetActive(false);
            ParameterPanel.transform.Find("backg1").gameObject.SetActive(false);
            ParameterPanel.transform.Find("backg2").gameObject.SetActive(false);
            ParameterPanel.transform.Find("pos").gameObject.SetActive(false);
            ParameterPanel.transform.Find("rot").gameObject.SetActive(false);
            ParameterPanel.transform.Find("sca").gameObject.SetActive(false);
        }


        if(put == PlaneUnitType.Body)
        {
            HighLightPlaneBth("机身");

            //归位
            PositionEditorState();

            //碰撞组件重置
            PlaneBody.GetComponent<CollisionLimitation>().recevepart("左机翼");//机翼操作状态重置  
            PlaneBody.GetComponent<CheckObjTouch>().isLeftWingReady = false;
            PlaneBody.GetChild(0).GetComponent<CheckThough>().isLeftWingThough = false;

            //机翼操作状态重置
            PlaneBody.GetComponent<CollisionLimitation>().recevepart("右机翼");
            PlaneBody.GetComponent<CheckObjTouch>().isRightWingReady = false;
            PlaneBody.GetChild(0).GetComponent<CheckThough>().isRightWingThough = false;

            //尾翼重置
            PlaneBody.GetComponent<CollisionLimitation>().recevepart("左尾翼");
            PlaneBody.GetComponent<CheckObjTouch>().isTailHLReady = false;
            PlaneBody.GetChild(0).GetComponent<CheckThough>().isTailHLThough = false;

            PlaneBody.GetComponent<CollisionLimitation>().recevepart("右尾翼");
            PlaneBody.GetComponent<CheckObjTouch>().isTailHRReady = false;
            PlaneBody.GetChild(0).GetComponent<CheckThough>().isTailHRThough = false;

            //垂尾
            PlaneBody.GetComponent<CollisionLimitation>().recevepart("垂直尾翼");
            PlaneBody.GetComponent<CheckObjTouch>().isTailVReady = false;
            PlaneBody.GetChild(0).GetComponent<CheckThough>().isTailVThough = false;

            //旋转不可用
            //移动可用
            RotateBtn.interactable = false;
            // Bodies can never be rotated from here, in any mode, but moving is always allowed.
            MoveBtn.interactable = true;

            // Scaling is locked in the same two modes that force the body choice. This matches the
            // random scale that is applied to the body further down in contest mode.
            if (NetworkManager.isContest && (currentMode == "普通" || currentMode == "困难"))
            {
                ScaleBtn.interactable = false;
            }
            else
            {
                ScaleBtn.interactable = true;
            }

            MoveBtn.gameObject.SetActive(true);
            ScaleBtn.gameObject.SetActive(true);

            //重复点击同一个零件取消操作
            if (index == moduleIndex.BodyIndex)
            {
                // This is the deselect path. The body is hidden and its position, rotation and
                // scale are captured in a DoStep, so RecordEditor can reverse the hiding.
                // Capturing the transform after SetActive(false) does not change the captured
                // values.
                planeProtoTypes[index].PlaneBody.gameObject.SetActive(false);

                //执行步骤
                DoStep doStep = new DoStep
                {
                    optObject = planeProtoTypes[index].PlaneBody, isChangeActive = true,
                    stepPostion = planeProtoTypes[index].PlaneBody.gameObject.transform.position,
                    stepRotation = planeProtoTypes[index].PlaneBody.gameObject.transform.rotation,
                    stepScale = planeProtoTypes[index].PlaneBody.gameObject.transform.localScale
                };
                editorRecord.AddNewEditorStep(OptType.hiddenObject, doStep);
                // isRedo is cleared after each step this method records directly through
                // AddNewEditorStep.
                editorRecord.isRedo = false;
                _AudioSource.PlayOneShot(AudioClips[2]);

                //移动旋转缩放初始化
                rth.transform.gameObject.SetActive(false);
           
                // -1 marks that no body is selected. The propeller branch checks for a negative
                // BodyIndex and stops early when it finds one.
                moduleIndex.BodyIndex = -1;


                //隐藏空间大小变化提示
                UIroot.Find("PartToCloseFloorTip").gameObject.SetActive(false);
               
            }
            else
            {
                _AudioSource.PlayOneShot(AudioClips[1]);

                DoStep doStep = null;
                // Every prototype whose body is visible is snapshotted and hidden. doStep ends up
                // holding only the last one found. It stays null if no body was visible, and that
                // null is what HideOrShowPlaneBody then receives.
                for (int i = 0; i < planeProtoTypes.Count; i++)
                {
                    if (planeProtoTypes[i].PlaneBody.gameObject.activeInHierarchy)
                    {
                        doStep = new DoStep
                        {
                            optObject = planeProtoTypes[i].PlaneBody, isChangeActive = true,
                            stepPostion = planeProtoTypes[i].PlaneBody.gameObject.transform.position,
                            stepRotation = planeProtoTypes[i].PlaneBody.gameObject.transform.rotation,
                            stepScale = planeProtoTypes[i].PlaneBody.gameObject.transform.localScale
                        };
                        planeProtoTypes[i].PlaneBody.gameObject.SetActive(false);
                        //如果有起落架隐藏起落架
                        planeProtoTypes[i].proto_type_root.Find("起落架_前").gameObject.SetActive(false);
                        planeProtoTypes[i].proto_type_root.Find("前轮").gameObject.SetActive(false);
                    }
                }

                //显示当前机身，激活操作
                rth.target = planeProtoTypes[index].PlaneBody;
                CloseAllOutline();
                rth.target.GetComponent<Outline>().enabled = true;
                // PlaneBody is the shared field that the wing and tail branches and
                // AddPaintTexture read, so from here on their flag resets target the new body.
                // ThrustObjIndex is set to the body index because each prototype's propeller is
                // tied to its own body.
                PlaneBody = planeProtoTypes[index].PlaneBody;
                moduleIndex.BodyIndex = index;
                moduleIndex.ThrustObjIndex = moduleIndex.BodyIndex;


                // 如果是竞赛模式且还没有生成随机缩放值，则生成
                if (NetworkManager.isContest && !randomBodyScale.HasValue)
                {
                    // A scale is drawn only while randomBodyScale is empty, using whichever body
                    // is selected at that moment. Later switches reuse that scale even if the new
                    // body falls in the other group. Bodies 1 and 2 get x and y draws between 10
                    // and 13; other bodies get x and y draws between 10 and 16. The z draw always
                    // uses 10 to 13.
                    if (moduleIndex.BodyIndex == 1 || moduleIndex.BodyIndex == 2)
                    {
                        float randomX = getRandomFloat(10, 13);
                        float randomY = getRandomFloat(10, 13);
                        float randomZ = getRandomFloat(10, 13);
                        // The draws are placed as (x, z, y), so the value named randomZ becomes
                        // the y component. Example for body 0: draws of x 14, y 15 and z 11 give
                        // (14, 11, 15), which means the y component always comes from the 10 to 13
                        // range.
                        randomBodyScale = new Vector3(randomX, randomZ, randomY);
                    }
                    else
                    {
                        float randomX = getRandomFloat(10, 16);
                        float randomY = getRandomFloat(10, 16);
                        float randomZ = getRandomFloat(10, 13);
                        randomBodyScale = new Vector3(randomX, randomZ, randomY);
                    }
                }

                //隐藏其他机身,并且记录操作可撤回
                HideOrShowPlaneBody(PlaneBody.gameObject, doStep);

                // 如果是竞赛模式且有随机缩放值，应用随机值
                if (NetworkManager.isContest && randomBodyScale.HasValue)
                {
                   // SetStandValue turns the stored vector into the chosen body's localScale. This
                   // runs on every body selection in contest mode, whatever the difficulty. Any
                   // manual scaling done in modes that leave the scale button enabled is therefore
                   // replaced when a body is chosen again.
                   planeProtoTypes[index].PlaneBody.localScale = SetStandValue(planeProtoTypes[index].PlaneBody, randomBodyScale.Value);
                }

                //打开对应的螺旋桨
                for (int i = 0; i < planeProtoTypes.Count; i++)
                {
                    // For the propeller swap, the first visible propeller found is hidden. If the
                    // new body is visible, its own propeller is then shown, stored in ThrustObj,
                    // and the whole method returns at once, skipping later prototypes. Example:
                    // propeller 0 is visible and body 2 is chosen and visible, so propeller 0 is
                    // hidden, propeller 2 is shown, and the loop ends at i = 0. If no propeller is
                    // visible, none is shown.
                    if (planeProtoTypes[i].ThrustObj.gameObject.activeInHierarchy)
                    {
                        planeProtoTypes[i].ThrustObj.gameObject.SetActive(false);
                        if (planeProtoTypes[moduleIndex.BodyIndex].PlaneBody.gameObject.activeInHierarchy)
                        {
                            planeProtoTypes[moduleIndex.BodyIndex].ThrustObj.gameObject.SetActive(true);
                            ThrustObj = planeProtoTypes[moduleIndex.BodyIndex].ThrustObj;
                            return;
                        }                     
                    }
                }

            }
        }//End机身
        else if (put == PlaneUnitType.LeftWing)
        {
            HighLightPlaneBth("左机翼");

            // Unlike bodies, wings allow moving, rotating and scaling in every mode.
            RotateBtn.interactable = true;
            MoveBtn.interactable = true;
            ScaleBtn.interactable = true;

            MoveBtn.gameObject.SetActive(true);
            ScaleBtn.gameObject.SetActive(true);

            //重复点击同一个零件取消操作
            if (index == moduleIndex.LeftWingIndex)
            {
                // This is the left-wing deselect path: the wing is hidden, recorded as an undoable
                // hiding step, the gizmo is switched off, the index is reset to -1 and
                // WarningTitle is shown. The collision flags on the body are left as they are on
                // this path.
                planeProtoTypes[index].LeftWing.gameObject.SetActive(false);
                //执行步骤
                DoStep doStep = new DoStep
                {
                    optObject = planeProtoTypes[index].LeftWing, isChangeActive = true,
                    stepPostion = planeProtoTypes[index].LeftWing.gameObject.transform.position,
                    stepRotation = planeProtoTypes[index].LeftWing.gameObject.transform.rotation,
                    stepScale = planeProtoTypes[index].LeftWing.gameObject.transform.localScale
                };
                editorRecord.AddNewEditorStep(OptType.hiddenObject, doStep);
                editorRecord.isRedo = false;
                _AudioSource.PlayOneShot(AudioClips[2]);

                //移动旋转缩放初始化
                rth.transform.gameObject.SetActive(false);
                moduleIndex.LeftWingIndex = -1;

                //视觉提醒
                WarningTitle.SetActive(true);
            }
            else
            {
                //机翼操作状态重置
                PlaneBody.GetComponent<CollisionLimitation>().recevepart("左机翼");
                // Choosing a left wing clears only the left-wing ready and passing-through flags
                // on PlaneBody. The other surfaces keep their attachment state.
                PlaneBody.GetComponent<CheckObjTouch>().isLeftWingReady = false;
                PlaneBody.GetChild(0).GetComponent<CheckThough>().isLeftWingThough = false;


                planeProtoTypes[index].LeftWing.GetComponent<Outline>().OutlineColor = new Color(0.6156863f, 0.8313726f, 0.05098039f);

                // The connection, angle and floor tips are cleared so that none of them still
                // refers to the outgoing wing.
                UIroot.Find("PartConnetTip").gameObject.SetActive(false);
                UIroot.Find("PartConnetAngleErrorTip").gameObject.SetActive(false);
                UIroot.Find("PartToCloseFloorTip").gameObject.SetActive(false);
                _AudioSource.PlayOneShot(AudioClips[1]);
                DoStep doStep = null;
                for (int i = 0; i < planeProtoTypes.Count; i++)
                {
                    // Each outgoing left wing also hides that prototype's left gear and wheel, and
                    // both children must exist. doStep keeps only the last visible wing found, or
                    // stays null if there was none.
                    if (planeProtoTypes[i].LeftWing.gameObject.activeInHierarchy)
                    {
                        doStep = new DoStep
                        {
                            optObject = planeProtoTypes[i].LeftWing, isChangeActive = true,
                            stepPostion = planeProtoTypes[i].LeftWing.gameObject.transform.position,
                            stepRotation = planeProtoTypes[i].LeftWing.gameObject.transform.rotation,
                            stepScale = planeProtoTypes[i].LeftWing.gameObject.transform.localScale
                        };
                        planeProtoTypes[i].LeftWing.gameObject.SetActive(false);
                        //如果有起落架隐藏起落架
                        planeProtoTypes[i].proto_type_root.Find("起落架_左").gameObject.SetActive(false);
                        planeProtoTypes[i].proto_type_root.Find("左轮").gameObject.SetActive(false);
                    }
                }

                //显示当前机翼，激活操作
                planeProtoTypes[index].LeftWing.gameObject.SetActive(true);
                // Unlike the body branch, the wing is activated explicitly here before it becomes
                // the gizmo target.
                rth.target = planeProtoTypes[index].LeftWing;
                CloseAllOutline();
                rth.target.GetComponent<Outline>().enabled = true;

                // LeftWing is the shared field for the current left wing. It is assigned before
                // HideOrShowPlaneBody so that the call receives the new object.
                LeftWing = planeProtoTypes[index].LeftWing;

                HideOrShowPlaneBody(LeftWing.gameObject, doStep);


                // The index is stored last, so the next click that arrives with this same index
                // takes the deselect path.
                moduleIndex.LeftWingIndex = index;


            }
        }
        else if (put == PlaneUnitType.RightWing)
        {
            HighLightPlaneBth("右机翼");
            RotateBtn.interactable = true;
            MoveBtn.interactable = true;
            ScaleBtn.interactable = true;

            MoveBtn.gameObject.SetActive(true);
            ScaleBtn.gameObject.SetActive(true);

            //重复点击同一个零件取消操作
            if (index == moduleIndex.RightWingIndex)
            {
                // This mirrors the left-wing deselect path, using RightWingIndex and the right
                // wing of the same prototype.
                planeProtoTypes[index].RightWing.gameObject.SetActive(false);
                //执行步骤
                DoStep doStep = new DoStep
                {
                    optObject = planeProtoTypes[index].RightWing, isChangeActive = true,
                    stepPostion = planeProtoTypes[index].RightWing.gameObject.transform.position,
                    stepRotation = planeProtoTypes[index].RightWing.gameObject.transform.rotation,
                    stepScale = planeProtoTypes[index].RightWing.gameObject.transform.localScale
                };
                editorRecord.AddNewEditorStep(OptType.hiddenObject, doStep);
                editorRecord.isRedo = false;
                _AudioSource.PlayOneShot(AudioClips[2]);

                //移动旋转缩放初始化
                rth.transform.gameObject.SetActive(false);
                moduleIndex.RightWingIndex = -1;

                //视觉提醒
                WarningTitle.SetActive(true);


            }
            else
            {
                //机翼操作状态重置
                PlaneBody.GetComponent<CollisionLimitation>().recevepart("右机翼");
                // The right-wing flags are cleared on the current body, so the incoming right wing
                // starts out unattached as far as these flags are concerned.
                PlaneBody.GetComponent<CheckObjTouch>().isRightWingReady = false;
                PlaneBody.GetChild(0).GetComponent<CheckThough>().isRightWingThough = false;

                planeProtoTypes[index].RightWing.GetComponent<Outline>().OutlineColor = new Color(0.6156863f, 0.8313726f, 0.05098039f);

                UIroot.Find("PartConnetTip").gameObject.SetActive(false);
                UIroot.Find("PartConnetAngleErrorTip").gameObject.SetActive(false);
                UIroot.Find("PartToCloseFloorTip").gameObject.SetActive(false);
                _AudioSource.PlayOneShot(AudioClips[1]);
                DoStep doStep = null;
                for (int i = 0; i < planeProtoTypes.Count; i++)
                {
                    // Outgoing right wings take that prototype's right gear and wheel with them.
                    // As on the left side, only the last visible wing's snapshot reaches
                    // HideOrShowPlaneBody.
                    if (planeProtoTypes[i].RightWing.gameObject.activeInHierarchy)
                    {
                        doStep = new DoStep
                        {
                            optObject = planeProtoTypes[i].RightWing, isChangeActive = true,
                            stepPostion = planeProtoTypes[i].RightWing.gameObject.transform.position,
                            stepRotation = planeProtoTypes[i].RightWing.gameObject.transform.rotation,
                            stepScale = planeProtoTypes[i].RightWing.gameObject.transform.localScale
                        };
                        planeProtoTypes[i].RightWing.gameObject.SetActive(false);
                        //如果有起落架隐藏起落架
                        planeProtoTypes[i].proto_type_root.Find("起落架_右").gameObject.SetActive(false);
                        planeProtoTypes[i].proto_type_root.Find("右轮").gameObject.SetActive(false);
                    }
                }

                //显示当前机翼，激活操作
                planeProtoTypes[index].RightWing.gameObject.SetActive(true);
                rth.target = planeProtoTypes[index].RightWing;
                CloseAllOutline();
                rth.target.GetComponent<Outline>().enabled = true;

                RightWing = planeProtoTypes[index].RightWing;

                HideOrShowPlaneBody(RightWing.gameObject, doStep);

                // Storing RightWingIndex makes a repeated click on this right wing deselect it.
                moduleIndex.RightWingIndex = index;
            }
        }
        else if (put == PlaneUnitType.LeftTail)
        {
            HighLightPlaneBth("左尾翼");

            // Tail branches follow the wing pattern, with two differences: they leave landing gear
            // alone, and they do not set the move and scale buttons' GameObjects active.
            MoveBtn.interactable = true;
            ScaleBtn.interactable = true;
            RotateBtn.interactable = true;

            //重复点击同一个零件取消操作
            if (index == moduleIndex.TailHLIndex)
            {
                // This is the left horizontal tail deselect path. TailHLIndex is reset to -1 and
                // the warning title is shown.
                planeProtoTypes[index].Tail_H_L.gameObject.SetActive(false);
                //执行步骤
                DoStep doStep = new DoStep
                {
                    optObject = planeProtoTypes[index].Tail_H_L, isChangeActive = true,
                    stepPostion = planeProtoTypes[index].Tail_H_L.gameObject.transform.position,
                    stepRotation = planeProtoTypes[index].Tail_H_L.gameObject.transform.rotation,
                    stepScale = planeProtoTypes[index].Tail_H_L.gameObject.transform.localScale
                };
                editorRecord.AddNewEditorStep(OptType.hiddenObject, doStep);
                editorRecord.isRedo = false;
                _AudioSource.PlayOneShot(AudioClips[2]);

                //移动旋转缩放初始化
                rth.transform.gameObject.SetActive(false);
                moduleIndex.TailHLIndex = -1;

                //视觉提醒
                WarningTitle.SetActive(true);

            }
            else
            {
                //尾翼操作状态重置
                PlaneBody.GetComponent<CollisionLimitation>().recevepart("左尾翼");
                // Only the left horizontal tail's ready and passing-through flags are cleared;
                // wings and the other tails keep theirs.
                PlaneBody.GetComponent<CheckObjTouch>().isTailHLReady = false;
                PlaneBody.GetChild(0).GetComponent<CheckThough>().isTailHLThough = false;

                planeProtoTypes[index].Tail_H_L.GetComponent<Outline>().OutlineColor =new Color(0.6156863f, 0.8313726f, 0.05098039f);

                UIroot.Find("PartConnetTip").gameObject.SetActive(false);
                UIroot.Find("PartToCloseFloorTip").gameObject.SetActive(false);
                UIroot.Find("PartConnetAngleErrorTip").gameObject.SetActive(false);
                _AudioSource.PlayOneShot(AudioClips[1]);

                DoStep doStep = null;
                for (int i = 0; i < planeProtoTypes.Count; i++)
                {
                    // Every visible left tail is snapshotted and hidden. If none was visible,
                    // doStep stays null.
                    if (planeProtoTypes[i].Tail_H_L.gameObject.activeInHierarchy)
                    {
                        doStep = new DoStep
                        {
                            optObject = planeProtoTypes[i].Tail_H_L, isChangeActive = true,
                            stepPostion = planeProtoTypes[i].Tail_H_L.gameObject.transform.position,
                            stepRotation = planeProtoTypes[i].Tail_H_L.gameObject.transform.rotation,
                            stepScale = planeProtoTypes[i].Tail_H_L.gameObject.transform.localScale
                        };
                        planeProtoTypes[i].Tail_H_L.gameObject.SetActive(false);
                    }
                }

                //显示当前尾翼，激活操作
                planeProtoTypes[index].Tail_H_L.gameObject.SetActive(true);
                rth.target = planeProtoTypes[index].Tail_H_L;
                CloseAllOutline();
                rth.target.GetComponent<Outline>().enabled = true;

                Tail_H_L = planeProtoTypes[index].Tail_H_L;

                HideOrShowPlaneBody(Tail_H_L.gameObject, doStep);

                // TailHLIndex now matches the shown tail, which enables the deselect test on the
                // next click.
                moduleIndex.TailHLIndex = index;
            }
        }
        else if (put == PlaneUnitType.RightTail)
        {
            HighLightPlaneBth("右尾翼");

            MoveBtn.interactable = true;
            ScaleBtn.interactable = true;
            RotateBtn.interactable= true;
            //重复点击同一个零件取消操作
            if (index == moduleIndex.TailHRIndex)
            {
                // This is the right horizontal tail deselect path, mirroring the left tail with
                // TailHRIndex.
                planeProtoTypes[index].Tail_H_R.gameObject.SetActive(false);
                //执行步骤
                DoStep doStep = new DoStep
                {
                    optObject = planeProtoTypes[index].Tail_H_R, isChangeActive = true,
                    stepPostion = planeProtoTypes[index].Tail_H_R.gameObject.transform.position,
                    stepRotation = planeProtoTypes[index].Tail_H_R.gameObject.transform.rotation,
                    stepScale = planeProtoTypes[index].Tail_H_R.gameObject.transform.localScale
                };
                editorRecord.AddNewEditorStep(OptType.hiddenObject, doStep);
                editorRecord.isRedo = false;
                _AudioSource.PlayOneShot(AudioClips[2]);

                //移动旋转缩放初始化
                rth.transform.gameObject.SetActive(false);
                moduleIndex.TailHRIndex = -1;

                //视觉提醒
                WarningTitle.SetActive(true);

            }
            else
            {
                //尾翼操作状态重置
                PlaneBody.GetComponent<CollisionLimitation>().recevepart("右尾翼");
                // Only the right horizontal tail's flags on the current body are cleared.
                PlaneBody.GetComponent<CheckObjTouch>().isTailHRReady = false;
                PlaneBody.GetChild(0).GetComponent<CheckThough>().isTailHRThough = false;

                planeProtoTypes[index].Tail_H_R.GetComponent<Outline>().OutlineColor = new Color(0.6156863f, 0.8313726f, 0.05098039f);

                UIroot.Find("PartConnetTip").gameObject.SetActive(false);
                UIroot.Find("PartToCloseFloorTip").gameObject.SetActive(false);
                UIroot.Find("PartConnetAngleErrorTip").gameObject.SetActive(false);
                _AudioSource.PlayOneShot(AudioClips[1]);

                DoStep doStep = null;
                for (int i = 0; i < planeProtoTypes.Count; i++)
                {
                    if (planeProtoTypes[i].Tail_H_R.gameObject.activeInHierarchy)
                    {
                        doStep = new DoStep
                        {
                            optObject = planeProtoTypes[i].Tail_H_R, isChangeActive = true,
                            stepPostion = planeProtoTypes[i].Tail_H_R.gameObject.transform.position,
                            stepRotation = planeProtoTypes[i].Tail_H_R.gameObject.transform.rotation,
                            stepScale = planeProtoTypes[i].Tail_H_R.gameObject.transform.localScale
                        };
                        planeProtoTypes[i].Tail_H_R.gameObject.SetActive(false);
                      
                    }
                }

                //显示当前尾翼，激活操作
                planeProtoTypes[index].Tail_H_R.gameObject.SetActive(true);
                rth.target = planeProtoTypes[index].Tail_H_R;
                CloseAllOutline();
                rth.target.GetComponent<Outline>().enabled = true;

                Tail_H_R = planeProtoTypes[index].Tail_H_R;

                HideOrShowPlaneBody(Tail_H_R.gameObject, doStep);

                // Storing TailHRIndex pairs this tail with the deselect test at the top of the
                // branch.
                moduleIndex.TailHRIndex = index;
            }
        }
        else if (put == PlaneUnitType.Tail)
        {
            HighLightPlaneBth("垂直尾翼");

            MoveBtn.interactable = true;
            ScaleBtn.interactable = true;
            RotateBtn.interactable =true;

            //重复点击同一个零件取消操作
            if (index == moduleIndex.TailVIndex)
            {
                // This is the vertical tail deselect path, using TailVIndex and the same hiding
                // step as the other parts.
                planeProtoTypes[index].Tail_V.gameObject.SetActive(false);
                //执行步骤
                DoStep doStep = new DoStep
                {
                    optObject = planeProtoTypes[index].Tail_V, isChangeActive = true,
                    stepPostion = planeProtoTypes[index].Tail_V.gameObject.transform.position,
                    stepRotation = planeProtoTypes[index].Tail_V.gameObject.transform.rotation,
                    stepScale = planeProtoTypes[index].Tail_V.gameObject.transform.localScale
                };
                editorRecord.AddNewEditorStep(OptType.hiddenObject, doStep);
                editorRecord.isRedo = false;
                _AudioSource.PlayOneShot(AudioClips[2]);

                //移动旋转缩放初始化
                rth.transform.gameObject.SetActive(false);
                moduleIndex.TailVIndex = -1;

                //视觉提醒
                WarningTitle.SetActive(true);

            }
            else
            {
                //尾翼操作状态重置
                PlaneBody.GetComponent<CollisionLimitation>().recevepart("垂直尾翼");
                // Only the vertical tail's flags are cleared, so the wings and horizontal tails
                // stay attached.
                PlaneBody.GetComponent<CheckObjTouch>().isTailVReady = false;
                PlaneBody.GetChild(0).GetComponent<CheckThough>().isTailVThough = false;

                planeProtoTypes[index].Tail_V.GetComponent<Outline>().OutlineColor =new Color(0.6156863f, 0.8313726f, 0.05098039f);

                UIroot.Find("PartConnetTip").gameObject.SetActive(false);
                UIroot.Find("PartToCloseFloorTip").gameObject.SetActive(false);
                UIroot.Find("PartConnetAngleErrorTip").gameObject.SetActive(false);
                _AudioSource.PlayOneShot(AudioClips[1]);

                DoStep doStep = null;
                for (int i = 0; i < planeProtoTypes.Count; i++)
                {
                    if (planeProtoTypes[i].Tail_V.gameObject.activeInHierarchy)
                    {
                        doStep = new DoStep
                        {
                            optObject = planeProtoTypes[i].Tail_V, isChangeActive = true,
                            stepPostion = planeProtoTypes[i].Tail_V.gameObject.transform.position,
                            stepRotation = planeProtoTypes[i].Tail_V.gameObject.transform.rotation,
                            stepScale = planeProtoTypes[i].Tail_V.gameObject.transform.localScale
                        };
                        planeProtoTypes[i].Tail_V.gameObject.SetActive(false);

                    }
                }

                //显示当前尾翼，激活操作
                planeProtoTypes[index].Tail_V.gameObject.SetActive(true);
                rth.target = planeProtoTypes[index].Tail_V;
                CloseAllOutline();
                rth.target.GetComponent<Outline>().enabled = true;

                Tail_V = planeProtoTypes[index].Tail_V;

                HideOrShowPlaneBody(Tail_V.gameObject, doStep);

                // Storing TailVIndex lets the next click with this index hide the vertical tail.
                moduleIndex.TailVIndex = index;
            }
        }
        else if (put == PlaneUnitType.thrust)
        {
            HighLightPlaneBth("螺旋桨");

            // All three tool buttons are disabled and the gizmo is hidden further down, so the
            // propeller can only be swapped here, not moved, rotated or scaled.
            RotateBtn.interactable = false;
            MoveBtn.interactable = false;
            ScaleBtn.interactable = false;
            

            print("螺旋桨:" + index.ToString() + "---" + moduleIndex.ThrustObjIndex.ToString());

            // A propeller cannot be shown without a body. When BodyIndex is negative, for example
            // after a body was deselected, the gizmo is hidden and nothing else changes.
            if (moduleIndex.BodyIndex < 0)
            {
                rth.gameObject.SetActive(false);
                return;
            }

            // The outline colour is set on the propeller of the selected body, not on
            // planeProtoTypes[index]. The index argument only ends up in ThrustObjIndex.
            planeProtoTypes[moduleIndex.BodyIndex].ThrustObj.GetComponent<Outline>().OutlineColor = new Color(0.6156863f, 0.8313726f, 0.05098039f);

            UIroot.Find("PartConnetTip").gameObject.SetActive(false);
            UIroot.Find("PartToCloseFloorTip").gameObject.SetActive(false);
            UIroot.Find("PartConnetAngleErrorTip").gameObject.SetActive(false);
            _AudioSource.PlayOneShot(AudioClips[1]);

            DoStep doStep = null;
            //保存之前的记录
            for (int i = 0; i < planeProtoTypes.Count; i++)
            {
                // Unlike the propeller loop in the body branch, this loop has no early return, so
                // every visible propeller is hidden. doStep keeps the last one found.
                if (planeProtoTypes[i].ThrustObj.gameObject.activeInHierarchy)
                {
                    doStep = new DoStep
                    {
                        optObject = planeProtoTypes[i].ThrustObj, isChangeActive = true,
                        stepPostion = planeProtoTypes[i].ThrustObj.gameObject.transform.position,
                        stepRotation = planeProtoTypes[i].ThrustObj.gameObject.transform.rotation,
                        stepScale = planeProtoTypes[i].ThrustObj.gameObject.transform.localScale
                    };
                    planeProtoTypes[i].ThrustObj.gameObject.SetActive(false);

                }
            }

            //显示当前身体对应的螺旋桨，激活操作
            planeProtoTypes[moduleIndex.BodyIndex].ThrustObj.gameObject.SetActive(true);
            print("回收：" + moduleIndex.BodyIndex.ToString() + "---");
            CloseAllOutline();
            // ThrustObj is the shared field for the current propeller, and it always comes from
            // BodyIndex.
            ThrustObj = planeProtoTypes[moduleIndex.BodyIndex].ThrustObj;
            ThrustObj.GetComponent<Outline>().enabled = true;
            rth.target = ThrustObj;
            // The gizmo gets its target but stays hidden, which matches the disabled tool buttons.
            rth.gameObject.SetActive(false);


            //隐藏多余的螺旋桨,记录操作可撤回
            HideOrShowPlaneBody(ThrustObj.gameObject, doStep);

            // ThrustObjIndex takes the clicked index even though the propeller shown belongs to
            // the body. Example: with BodyIndex 1 and index 3, propeller 1 is visible and
            // ThrustObjIndex becomes 3. There is no deselect path here, so clicking the same
            // propeller again runs this branch again.
            moduleIndex.ThrustObjIndex = index;
        }
    }

    //在选中部件上贴一层贴图
    private void AddPaintTexture()
    {
        //获取渲染组件
        Renderer render =PlaneBody.GetComponent<Renderer>();
        // Only PlaneBody is painted; wings and tails are left untouched. If PlaneBody has no
        // Renderer, nothing happens.
        if (render != null)
        {
            // sharedMaterials returns the shared material objects, so setting mainTexture on them
            // changes every renderer that uses the same materials, not just this body.
            Material[] paints= render.sharedMaterials;
            for (int i = 0; i < paints.Length; i++)
            {
                // getTranslateTexture2D is called once per material slot, each time with a size of
                // 2048 by 2048.
                paints[i].mainTexture = getTranslateTexture2D(2048, 2048); //贴图
            }
            // The same array, now holding textured materials, is assigned back to the renderer.
            render.materials = paints;
        }
    }

}
