/*
 * Turns mouse clicks in the plane editor into selection changes, checked every frame. A left click
 * raycasts into the scene and, by the hit object's name, retargets the runtime transform gizmo and
 * sets outlines, tool buttons and parameter panel rows on the MainEditorScript of this same
 * GameObject. A right click on a plane part stores the part's name in take_back_part_name and
 * shows recvBtn beside the cursor. While the gizmo targets cube, nothing counts as selected, and
 * highlight, outlines, gizmo and cursor are reset. A click with the pointer over a UI element
 * changes nothing.
 */
using System;
using TMPro;
using TexDrawLib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ObjClickScript))]
public class ObjectClickSelect : MonoBehaviour
{
    /// <summary>
    /// Its transform becomes the gizmo target when a left click hits an unlisted object, and the
    /// check at the end of Update treats that target as meaning no selection.
    /// </summary>
    public GameObject cube;
    /// <summary>
    /// Shown at the cursor by a right click on a part and hidden by most left clicks; it is placed
    /// through anchoredPosition in a 1920-wide reference space.
    /// </summary>
    public RectTransform recvBtn;
    /// <summary>
    /// The gizmo whose target, type, axes and space are set here; its isHandleOvered flag keeps
    /// left clicks from reselecting while the gizmo is under the pointer.
    /// </summary>
    public RuntimeHandle.RuntimeTransformHandle rth;


    /// <summary>
    /// Fetched from this GameObject at the start of every Update; every branch below depends on it
    /// being present.
    /// </summary>
    MainEditorScript _mainEditorScript;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        _mainEditorScript = this.transform.GetComponent<MainEditorScript>();
        if (Input.GetMouseButtonDown(0))
        {
            // A left click on the gizmo itself is left to the gizmo, so dragging a handle does not
            // change the selection.
            if (!rth.isHandleOvered)
            {
                #region 鼠标选中模型部分

                RaycastHit hit;
                // Casts a ray from the main camera through the mouse for up to 1000 units against
                // layer mask 1, which is layer 0 only.
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000.0f, 1))
                {
                    // The UI check comes after a hit, so a click on a UI element over a model
                    // neither selects nor deselects; returning here also skips the cube check at
                    // the end of Update for this frame.
                    if (EventSystem.current.IsPointerOverGameObject())
                    {
                        return;
                    }

                    Debug.Log("obj click" + hit.transform.name + "---" + hit.collider.transform.name);
                    // hit.transform names the Rigidbody's object when the collider has one,
                    // otherwise the collider's own; the 螺旋桨 test below uses the collider's own
                    // name instead.
                    _mainEditorScript.HighLightPlaneBth(hit.transform.name);
                    recvBtn.gameObject.SetActive(false);
                    // The 螺旋桨 part gets an outline but no gizmo: all three tool buttons are
                    // disabled, the position, rotation and scale rows are hidden, and Update
                    // returns early.
                    if (hit.collider.transform.name == "螺旋桨")
                    {

                        recvBtn.gameObject.SetActive(false);

                        _mainEditorScript.CloseAllOutline();
                        // The outline is enabled on the collider's own transform, which needs an
                        // Outline component.
                        hit.collider.transform.GetComponent<Outline>().enabled = true;
                        _mainEditorScript.RotateBtn.interactable = false;
                        _mainEditorScript.MoveBtn.interactable = false;
                        _mainEditorScript.ScaleBtn.interactable = false;

                        // The target is set even though the gizmo is hidden, so in later frames
                        // the cube check does not clear this selection.
                        rth.target = hit.collider.transform;
                        rth.gameObject.SetActive(false);
                        _mainEditorScript.ParameterPanel.transform.Find("backg").gameObject.SetActive(false);
                        _mainEditorScript.ParameterPanel.transform.Find("backg1").gameObject.SetActive(false);
                        _mainEditorScript.ParameterPanel.transform.Find("backg2").gameObject.SetActive(false);
                        _mainEditorScript.ParameterPanel.transform.Find("pos").gameObject.SetActive(false);
                        _mainEditorScript.ParameterPanel.transform.Find("rot").gameObject.SetActive(false);
                        _mainEditorScript.ParameterPanel.transform.Find("sca").gameObject.SetActive(false);
                        // No transform tool applies to this part, so the default cursor is
                        // restored.
                        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);

                        return;
                    }

                    // A directly hit part gets the gizmo and all three tools; the cursor and gizmo
                    // space follow the current tool: world space with all axes for moving, local
                    // space for rotating and scaling.
                    if (hit.transform.name.Equals("左机翼") || hit.transform.name.Equals("右机翼") || hit.transform.name.Equals("左尾翼") ||
                        hit.transform.name.Equals("右尾翼") || hit.transform.name.Equals("垂直尾翼"))
                        {
                        rth.gameObject.SetActive(true);
                        rth.target = hit.transform;
                        _mainEditorScript.CloseAllOutline();
                        _mainEditorScript.RotateBtn.interactable = true;
                        _mainEditorScript.MoveBtn.interactable = true;
                        _mainEditorScript.ScaleBtn.interactable = true;

                        // Each listed part must carry an Outline component, or this line throws a
                        // NullReferenceException.
                        rth.target.transform.GetComponent<Outline>().enabled = true; //白色外轮廓

                        // The scale and rotation branches leave rth.axes as it already was; only
                        // moving forces XYZ.
                        if (rth.type == RuntimeHandle.HandleType.POSITION)
                        {
                            Cursor.SetCursor(_mainEditorScript.MoveCursor, new Vector2(0, 0), CursorMode.Auto);
                            rth.axes = RuntimeHandle.HandleAxes.XYZ;
                            rth.space = RuntimeHandle.HandleSpace.WORLD;
                        }
                        else if (rth.type == RuntimeHandle.HandleType.ROTATION)
                        {
                            Cursor.SetCursor(_mainEditorScript.RotateCursor, new Vector2(0, 0), CursorMode.Auto);
                            rth.space = RuntimeHandle.HandleSpace.LOCAL;
                        }
                        else if (rth.type == RuntimeHandle.HandleType.SCALE)
                        {
                            Cursor.SetCursor(_mainEditorScript.ScaleCursor, new Vector2(0, 0), CursorMode.Auto);
                            rth.space = RuntimeHandle.HandleSpace.LOCAL;
                        }

                        _mainEditorScript.ParameterPanel.transform.Find("backg").gameObject.SetActive(true);
                        _mainEditorScript.ParameterPanel.transform.Find("backg1").gameObject.SetActive(true);
                        _mainEditorScript.ParameterPanel.transform.Find("backg2").gameObject.SetActive(true);
                        _mainEditorScript.ParameterPanel.transform.Find("pos").gameObject.SetActive(true);
                        _mainEditorScript.ParameterPanel.transform.Find("rot").gameObject.SetActive(true);
                        _mainEditorScript.ParameterPanel.transform.Find("sca").gameObject.SetActive(true);
                    }
                    else if (hit.transform.name.Equals("左机翼_1") || hit.transform.name.Equals("右机翼_1") || hit.transform.name.Equals("左尾翼_1") ||
                        hit.transform.name.Equals("右尾翼_1") || hit.transform.name.Equals("垂直尾翼_1"))
                    {
                        rth.gameObject.SetActive(true);
                        // Hits on the _1-named objects select their parent, so the gizmo, outline
                        // and parameter rows act on the parent transform and not on the child.
                        rth.target = hit.transform.parent;
                        _mainEditorScript.CloseAllOutline();
                        _mainEditorScript.RotateBtn.interactable = true;
                        _mainEditorScript.MoveBtn.interactable = true;
                        _mainEditorScript.ScaleBtn.interactable = true;

                        rth.target.transform.GetComponent<Outline>().enabled = true; //白色外轮廓

                        if (rth.type == RuntimeHandle.HandleType.POSITION)
                        {
                            Cursor.SetCursor(_mainEditorScript.MoveCursor, new Vector2(0, 0), CursorMode.Auto);
                            rth.axes = RuntimeHandle.HandleAxes.XYZ;
                            rth.space = RuntimeHandle.HandleSpace.WORLD;
                        }
                        else if (rth.type == RuntimeHandle.HandleType.ROTATION)
                        {
                            Cursor.SetCursor(_mainEditorScript.RotateCursor, new Vector2(0, 0), CursorMode.Auto);
                            rth.space = RuntimeHandle.HandleSpace.LOCAL;
                        }
                        else if (rth.type == RuntimeHandle.HandleType.SCALE)
                        {
                            Cursor.SetCursor(_mainEditorScript.ScaleCursor, new Vector2(0, 0), CursorMode.Auto);
                            rth.space = RuntimeHandle.HandleSpace.LOCAL;
                        }

                        _mainEditorScript.ParameterPanel.transform.Find("backg").gameObject.SetActive(true);
                        _mainEditorScript.ParameterPanel.transform.Find("backg1").gameObject.SetActive(true);
                        _mainEditorScript.ParameterPanel.transform.Find("backg2").gameObject.SetActive(true);
                        _mainEditorScript.ParameterPanel.transform.Find("pos").gameObject.SetActive(true);
                        _mainEditorScript.ParameterPanel.transform.Find("rot").gameObject.SetActive(true);
                        _mainEditorScript.ParameterPanel.transform.Find("sca").gameObject.SetActive(true);
                    }
                    else if (hit.transform.name.Equals("机身")) //机身要加特判
                    {
                        rth.gameObject.SetActive(true);
                        rth.target = hit.transform;
                        _mainEditorScript.CloseAllOutline();
                        // This part never allows rotation; whether scaling is allowed depends on
                        // the contest mode checked below.
                        _mainEditorScript.RotateBtn.interactable = false;
                        _mainEditorScript.MoveBtn.interactable = true;
                        _mainEditorScript.ScaleBtn.interactable = true;

                        string _mode = "";
                        // _mode stays empty unless a contest is running and its practice settings
                        // exist, so outside a contest the scale lock below never applies.
                        if (NetworkManager.isContest && _mainEditorScript.netManager != null && _mainEditorScript.netManager.practiceSettings != null)
                        {
                            _mode = _mainEditorScript.netManager.practiceSettings.mode;
                        }

                        // Scaling is locked only in a contest whose mode is 普通 or 困难; for any
                        // other mode, including an empty one, it stays enabled.
                        if (NetworkManager.isContest && (_mode == "普通" || _mode == "困难"))
                        {
                            _mainEditorScript.ScaleBtn.interactable = false;
                        }
                        else
                        {
                            _mainEditorScript.ScaleBtn.interactable = true;
                        }


                        rth.target.transform.GetComponent<Outline>().enabled = true; //白色外轮廓

                        // The current tool is switched to one this part allows: a rotate tool
                        // always becomes move, and a scale tool becomes move when the contest mode
                        // locks scaling.
                        if (rth.type == RuntimeHandle.HandleType.POSITION)
                        {
                            Cursor.SetCursor(_mainEditorScript.MoveCursor, new Vector2(0, 0), CursorMode.Auto);
                            rth.axes = RuntimeHandle.HandleAxes.XYZ;
                            rth.space = RuntimeHandle.HandleSpace.WORLD;
                        }
                        else if (rth.type == RuntimeHandle.HandleType.ROTATION)
                        {
                            // Type, axes, space and cursor are all changed together so the gizmo
                            // and cursor match the move tool.
                            rth.type = RuntimeHandle.HandleType.POSITION;
                            rth.axes = RuntimeHandle.HandleAxes.XYZ;
                            rth.space = RuntimeHandle.HandleSpace.WORLD;
                            Cursor.SetCursor(_mainEditorScript.MoveCursor, new Vector2(0, 0), CursorMode.Auto);
                        }
                        else if (rth.type == RuntimeHandle.HandleType.SCALE)
                        {

                            if (NetworkManager.isContest && (_mode == "普通" || _mode == "困难"))
                            {
                                rth.type = RuntimeHandle.HandleType.POSITION;
                                rth.axes = RuntimeHandle.HandleAxes.XYZ;
                                rth.space = RuntimeHandle.HandleSpace.WORLD;
                                Cursor.SetCursor(_mainEditorScript.MoveCursor, new Vector2(0, 0), CursorMode.Auto);


                            }
                            else
                            {
                                // When scaling is allowed, it uses all axes in local space.
                                rth.axes = RuntimeHandle.HandleAxes.XYZ;
                                rth.space = RuntimeHandle.HandleSpace.LOCAL;
                                Cursor.SetCursor(_mainEditorScript.ScaleCursor, new Vector2(0, 0), CursorMode.Auto);
                            }
                        }

                        // The position, rotation and scale rows are shown again after any earlier
                        // 螺旋桨 selection hid them.
                        _mainEditorScript.ParameterPanel.transform.Find("backg").gameObject.SetActive(true);
                        _mainEditorScript.ParameterPanel.transform.Find("backg1").gameObject.SetActive(true);
                        _mainEditorScript.ParameterPanel.transform.Find("backg2").gameObject.SetActive(true);
                        _mainEditorScript.ParameterPanel.transform.Find("pos").gameObject.SetActive(true);
                        _mainEditorScript.ParameterPanel.transform.Find("rot").gameObject.SetActive(true);
                        _mainEditorScript.ParameterPanel.transform.Find("sca").gameObject.SetActive(true);
                    }
                    else
                    {
                        // Any other hit deselects: the gizmo is parked on cube and hidden, and the
                        // cube check at the end of Update repeats the reset in the same frame.
                        recvBtn.gameObject.SetActive(false);

                        rth.target = cube.transform;
                        _mainEditorScript.CloseAllOutline();
                        rth.gameObject.SetActive(false);
                        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);

                    }
                }
                else
                {
                    //没有点击物体
                    if (!EventSystem.current.IsPointerOverGameObject())
                    {
                        // Clicking empty space hides recvBtn but keeps the current gizmo target,
                        // so the selection survives.
                        recvBtn.gameObject.SetActive(false);

                    }
                }

                #endregion
            }
        }
        /// <summary>
        /// 回收小按钮
        /// </summary>
        RaycastHit hit1;
        if (Input.GetMouseButtonDown(1))
        {
            // Uses the same ray, distance and layer mask as the left-click selection.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit1, 1000.0f, 1))
            {
                if (EventSystem.current.IsPointerOverGameObject())
                {
                    return;
                }

                // For 螺旋桨 the collider's name is what gets matched, but the stored name still
                // comes from hit1.transform.
                string tempName = hit1.transform.name;

                if (hit1.collider.transform.name == "螺旋桨")
                {
                    _mainEditorScript.take_back_part_name = tempName; //存储当前编辑的物体

                    // Both axes are scaled by the width ratio, e.g. a mouse x of 960 on a
                    // 1280-pixel-wide screen becomes 960 × 1920 / 1280 = 1440, and the button is
                    // then placed 80 units to the right.
                    Vector3 posXYZ = Input.mousePosition * 1920 / Screen.width;//要考虑移动端屏幕分辨率的转换  按照理论的分辨率来
                    recvBtn.gameObject.SetActive(true);
                    recvBtn.anchoredPosition = new Vector2(posXYZ.x + 80, posXYZ.y);
                    return;

                }

                // Contains rather than Equals, so the _1-named children also match and their own
                // name is what gets stored.
                if (tempName.Contains("机身") || tempName.Contains("左机翼") || tempName.Contains("右机翼") || tempName.Contains("左尾翼") ||
                    tempName.Contains("右尾翼") || tempName.Contains("垂直尾翼"))
                {
                    _mainEditorScript.take_back_part_name = tempName; //存储当前编辑的物体

                    Vector3 posXYZ = Input.mousePosition * 1920 / Screen.width;//要考虑移动端屏幕分辨率的转换  按照理论的分辨率来
                    recvBtn.gameObject.SetActive(true);
                    recvBtn.anchoredPosition = new Vector2(posXYZ.x + 80, posXYZ.y);

                }
                else
                {
                    // A right click on any other object hides recvBtn.
                    recvBtn.gameObject.SetActive(false);
                }
            }


        }

        // This runs every frame, not only on clicks, so while cube is the target the highlight,
        // outlines, gizmo and cursor stay reset.
        if (rth.target == cube.transform)
        {
            _mainEditorScript.HighLightPlaneBth("");

            this.transform.GetComponent<MainEditorScript>().CloseAllOutline();
            rth.gameObject.SetActive(false);
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
    }
}
