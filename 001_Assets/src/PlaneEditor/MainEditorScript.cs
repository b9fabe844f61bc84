/*
 * Draws the plane editor's UI: the seven custom paint-colour slots, the part-library buttons,
 * engine choices and a timed hint. Colour slots are rebuilt from CustomColorList by
 * InitCustomColorButtons whenever that list changes. The add and replace flows share the colour
 * panel and its "color" image, and use isReplaceColor and replaceCustomColorIndex to know which
 * slot to write. Part buttons, wired once in InitButtons, call ShowPlanePart and record engine
 * force and type in PlaneDataManager. Contest mode hides some libraries and may fix a random body
 * index. ShowPlanePartBack shows one variant of a part across all prototypes and points the
 * transform handle at it.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LitJson;
using System;
using ZXing;
using RuntimeHandle;
using UnityEngine.Networking;
using static PlaneUnitType;

public partial class MainEditorScript : MonoBehaviour
{
    #region 飞机生成截图

    //生成缩略图
    public Texture2D GenerateThumbnail(Texture2D texture, int width, int height)
    {
        // The thumbnail always has the requested size, whatever the source size, because each
        // target pixel is filled by bilinear sampling of the source at normalized coordinates.
        Texture2D thumbnail = new Texture2D(width, height);
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                // u and v run from 0 up to just under 1; for width 4, u takes 0, 0.25, 0.5 and
                // 0.75, so the source's far edge is never sampled directly.
                float u = (float)x / width;
                float v = (float)y / height;
                Color pixel = texture.GetPixelBilinear(u, v);
                thumbnail.SetPixel(x, y, pixel);
            }
        }
        // SetPixel only changes the CPU-side copy; Apply pushes all the changes to the GPU
        // texture, so it must run after the loops and before the texture is used or uploaded.
        thumbnail.Apply();
        //上传机体截图
        if (netManager != null)
        {
            // The upload is skipped when there is no netManager, but the thumbnail is still
            // returned to the caller.
            netManager.UpLoadTexture(thumbnail, 4, null);
        }
        return thumbnail;
    }
    #endregion
    #region 页面显示 按钮功能
    /// <summary>
    /// Handles a click on one of the seven colour slots (custom00 to custom06); an index of 7 or
    /// more is ignored.
    /// </summary>
    private void OnCustomButtonClick(int index)
    {
        // Only slots 0 to 6 exist in the panel, matching the seven-colour limit kept by
        // AddColorToColorList.
        if (index < 7)
        {

            // Slot names have a single digit after "custom0", so this naming only works for
            // indices below 10.
            string str = "custom0" + index;
            // An active "Image" child marks a slot that already holds a colour (set by
            // InitCustomColorButtons); clicking it makes that colour the current paint colour.
            if (ColorPanel.transform.Find(str).Find("Image").gameObject.activeInHierarchy)
            {
                _ColorAreaManager.color = ColorPanel.transform.Find(str).Find("Image").GetComponent<Image>().color;
            }
            else
            {
                // A slot without an active Image is the add slot, so the colour panel opens to
                // pick a new colour. Greyed slots have their Button disabled and don't reach here
                // through a click.
                ShowColorSelectPanel();
            }
        }
    }

 
    //显示颜色面板
    void ShowColorSelectPanel()
    {
        ColorPanel.transform.Find("ColorPanel").gameObject.SetActive(true);
    }

    // 显示颜色替换面板
    void ShowColorReplacePanel(int index)
    {
        // The flag and index are set before the panel opens, so whatever confirms the panel knows
        // to call ReplaceColorToColorList with this slot instead of adding a colour.
        isReplaceColor = true;
        replaceCustomColorIndex = index;
        Transform colorPanel = ColorPanel.transform.Find("ColorPanel");
        colorPanel.gameObject.SetActive(true);
        // 显示当前要被替换的颜色
        if (index >= 0 && index < CustomColorList.Count)
        {
            // Presets the picker to the slot's current colour, so the user starts from the colour
            // being replaced. An out-of-range index still opens the panel and sets the flag,
            // without presetting.
            Color currentColor = CustomColorList[index];
            ColorPick colorPick = colorPanel.GetComponent<ColorPick>();
            if (colorPick == null)
            {
                // Falls back to a ColorPick on a child; passing true lets it be found even when
                // that child is inactive.
                colorPick = colorPanel.GetComponentInChildren<ColorPick>(true);
            }
            if (colorPick != null)
            {
                colorPick.SetColor(currentColor);
            }
            else
            {
                // With no ColorPick component at all, only the preview image named "color" is
                // tinted, the same image the add and replace methods later read.
                Transform colorTransform = colorPanel.Find("color");
                if (colorTransform != null)
                {
                    colorTransform.GetComponent<Image>().color = currentColor;
                }
            }
        }
    }

    /// <summary>
    /// Hides the colour panel without touching the replace flag or index; ReplaceColorToColorList
    /// resets those itself.
    /// </summary>
    public void CloseColorSelectPanel()
    {
        ColorPanel.transform.Find("ColorPanel").gameObject.SetActive(false);
    }

    /// <summary>
    /// Appends the colour showing in the panel's "color" image as a new custom colour, makes it the
    /// current paint colour and refreshes the slots.
    /// </summary>
    void AddColorToColorList()
    {
        // The list is capped at 7 entries, one for each slot; at the cap nothing changes and the
        // panel stays open.
        if (CustomColorList.Count >= 7) return;

        UnityEngine.Debug.Log("CustomColorList.Count");

        // Despite its name this variable holds whatever colour the picker preview currently shows.
        UnityEngine.Color black = ColorPanel.transform.Find("ColorPanel").Find("color").GetComponent<Image>().color;

        // 添加新颜色
        CustomColorList.Add(black);
        _ColorAreaManager.color = black;
        CloseColorSelectPanel();
        // Rebuilding the buttons after the add moves the add slot one position on, or removes it
        // once all seven are filled.
        InitCustomColorButtons();
    }

    /// <summary>
    /// Overwrites the colour at index with the panel's preview colour and makes it the current
    /// paint colour.
    /// </summary>
    void ReplaceColorToColorList(int index)
    {
        // An out-of-range index changes nothing: the panel stays open and the replace state is
        // left set.
        if (index >= 0 && index < CustomColorList.Count)
        {
            Color replacementColor = ColorPanel.transform.Find("ColorPanel").Find("color").GetComponent<Image>().color;
            // RemoveAt followed by Insert at the same index keeps the slot's position and the
            // list's length; for example, replacing index 2 in a list of 5 leaves 5 colours with
            // the new one third.
            CustomColorList.RemoveAt(index);
            CustomColorList.Insert(index,replacementColor);
            _ColorAreaManager.color = replacementColor;
            CloseColorSelectPanel();
            InitCustomColorButtons();
            // 重置替换状态
            isReplaceColor = false;
            // -1 marks "no slot being replaced" after a successful replace.
            replaceCustomColorIndex = -1;
        }
    }

    //初始化按钮
    private void InitCustomColorButtons()
    {
        // Each of the seven slots takes one of three states from CustomColorList.Count. For Count
        // = 3, slots 0–2 show their colours, slot 3 is the white add button and slots 4–6 are grey
        // and disabled. For Count = 7 every slot shows a colour and there is no add slot.
        for (int i = 0; i < 7; i++)
        {
            string str = "custom0" + i;
            if (CustomColorList.Count > i)
            {
                // 填充
                ColorPanel.transform.Find(str).GetComponent<Button>().enabled = true;
                // A filled slot hides the add icon and shows its colour swatch and the "replace"
                // control.
                ColorPanel.transform.Find(str).Find("Icon").gameObject.SetActive(false);
                ColorPanel.transform.Find(str).Find("Image").gameObject.SetActive(true);
                ColorPanel.transform.Find(str).Find("replace").gameObject.SetActive(true);
        
                // The swatch colour is what OnCustomButtonClick reads back as the paint colour, so
                // it must match the list entry.
                ColorPanel.transform.Find(str).Find("Image").GetComponent<Image>().color = CustomColorList[i];
                
            }
            // 填充添加按钮
            else if (CustomColorList.Count == i)
            {
                // Exactly one slot, the first empty one, becomes the add button; its white icon
                // marks it as usable.
                ColorPanel.transform.Find(str).GetComponent<Button>().enabled = true;
                ColorPanel.transform.Find(str).Find("Icon").gameObject.SetActive(true);
                ColorPanel.transform.Find(str).Find("Image").gameObject.SetActive(false);
             
                ColorPanel.transform.Find(str).Find("replace").gameObject.SetActive(false);
                // White here contrasts with the gray used for locked slots.
                ColorPanel.transform.Find(str).Find("Icon").GetComponent<Image>().color = Color.white;
             
            }
            else
            {
                // 置灰
                ColorPanel.transform.Find(str).Find("Icon").gameObject.SetActive(true);
                // Slots past the add slot show a grey icon and have their Button disabled, so they
                // can't be filled out of order.
                ColorPanel.transform.Find(str).Find("Image").gameObject.SetActive(false);
                ColorPanel.transform.Find(str).Find("replace").gameObject.SetActive(false);
                ColorPanel.transform.Find(str).Find("Icon").GetComponent<Image>().color = Color.gray;
                // Disabling the Button component stops clicks without hiding the slot.
                ColorPanel.transform.Find(str).GetComponent<Button>().enabled = false;
            }
        }
    }
    //初始化模块按钮
    private void InitButtons()
	{
		// ContestType is empty unless contest mode is on and practice settings exist, so the
		// contest checks below only match when those settings were loaded.
		var ContestType = (NetworkManager.isContest && netManager != null && netManager.practiceSettings != null) ? netManager.practiceSettings.mode : "";

        // 初始化机体
        Transform con = UIroot.Find("Editor").Find("机身库");
        // These lookups assume each library panel has children named Button01 to Button04; a
        // missing one makes Find return null and GetComponent throw.
        Button body01 = con.Find("Button01").GetComponent<Button>();
        Button body02 = con.Find("Button02").GetComponent<Button>();
        Button body03 = con.Find("Button03").GetComponent<Button>();
        Button body04 = con.Find("Button04").GetComponent<Button>();

        // In the contest modes "普通" and "困难" the player can't pick a body: all four body buttons
        // are hidden and a body index is drawn at random instead.
        if (NetworkManager.isContest && (ContestType == "普通" || ContestType == "困难"))
        {
            body01.gameObject.SetActive(false);
            body02.gameObject.SetActive(false);
            body03.gameObject.SetActive(false);
            body04.gameObject.SetActive(false);
            // 没有选择过索引，生成一个随机索引
            if (randomBodyIndex == null)
            {
                // Random.Next's upper bound is exclusive, so the index is 0 to 3, one for each
                // body button. It is drawn only while randomBodyIndex is null, so later calls keep
                // the first draw.
                System.Random random = new System.Random();
                randomBodyIndex = random.Next(0, 4);
            }
        }
        else
		{
			// Outside those modes all four body buttons are shown again, so a previous contest
			// hide doesn't persist.
			body01.gameObject.SetActive(true);
            body02.gameObject.SetActive(true);
            body03.gameObject.SetActive(true);
            body04.gameObject.SetActive(true);
        }
        // 初始化机翼尾翼部件
        if (NetworkManager.isContest && (ContestType == "中等" || ContestType == "困难"))
        {
            // In the modes "中等" and "困难" the left and right wing buttons are hidden; this branch
            // doesn't change the tail libraries.
            Transform LeftWingPanel = UIroot.Find("Editor").Find("左机翼库");
            Transform RightWingPanel = UIroot.Find("Editor").Find("右机翼库");
            for (int i = 1; i <= 4; i++)
            {
                string str = "Button0" + i;
                // Each button is checked for null first, so a library with fewer than four buttons
                // is skipped rather than failing.
                if (LeftWingPanel.Find(str) != null)
                {
                    LeftWingPanel.Find(str).gameObject.SetActive(false);
                }
                if (RightWingPanel.Find(str) != null) 
                {
                    RightWingPanel.Find(str).gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // Outside those modes every button in all five wing and tail libraries is shown again.
            Transform LeftWingPanel = UIroot.Find("Editor").Find("左机翼库");
            Transform RightWingPanel = UIroot.Find("Editor").Find("右机翼库");
            Transform LeftTailPanel = UIroot.Find("Editor").Find("左尾翼库");
            Transform RightTailPanel = UIroot.Find("Editor").Find("右尾翼库");
            Transform TailPanel = UIroot.Find("Editor").Find("垂尾库");
            for (int i = 1; i <= 4; i++)
            {
                string str = "Button0" + i;
                if (LeftWingPanel.Find(str) != null)
                {
                    LeftWingPanel.Find(str).gameObject.SetActive(true);
                }
                if (RightWingPanel.Find(str) != null)
                {
                    RightWingPanel.Find(str).gameObject.SetActive(true);
                }
                if (LeftTailPanel.Find(str) != null)
                {
                    LeftTailPanel.Find(str).gameObject.SetActive(true);
                }

                if (RightTailPanel.Find(str) != null)
                {
                    RightTailPanel.Find(str).gameObject.SetActive(true);
                }
                if (TailPanel.Find(str) != null)
                {
                    TailPanel.Find(str).gameObject.SetActive(true);
                }
            }
        }

        // Each body button shows its body variant, switches the transform handle to all three axes
        // and closes the body library. The listeners are wired even when the buttons are hidden
        // for a contest.
        body01.onClick.AddListener(delegate ()
        {
            ShowPlanePart(0, PlaneUnitType.Body, 0);
            // This one sets the axes after ShowPlanePart while the other three set them before;
            // the end state is the same.
            rth.axes = RuntimeHandle.HandleAxes.XYZ;
            con.gameObject.SetActive(false);
        });
        body02.onClick.AddListener(delegate ()
        {
            rth.axes = RuntimeHandle.HandleAxes.XYZ;
            ShowPlanePart(1, PlaneUnitType.Body, 0);
            con.gameObject.SetActive(false);
        });
        body03.onClick.AddListener(delegate ()
        {
            rth.axes = RuntimeHandle.HandleAxes.XYZ;
            ShowPlanePart(2, PlaneUnitType.Body, 0);
            con.gameObject.SetActive(false);
        });
        body04.onClick.AddListener(delegate ()
        {
            rth.axes = RuntimeHandle.HandleAxes.XYZ;
            ShowPlanePart(3, PlaneUnitType.Body, 0);
            con.gameObject.SetActive(false);
        });
        //左机翼
        Button leftWing01 = UIroot.Find("Editor").Find("左机翼库").Find("Button01").GetComponent<Button>();
        Button leftWing02 = UIroot.Find("Editor").Find("左机翼库").Find("Button02").GetComponent<Button>();
        Button leftWing03 = UIroot.Find("Editor").Find("左机翼库").Find("Button03").GetComponent<Button>();
        Button leftWing04 = UIroot.Find("Editor").Find("左机翼库").Find("Button04").GetComponent<Button>();

        // Wing and tail buttons follow the body pattern: the button number minus one is the
        // variant index passed to ShowPlanePart, and the library closes after a pick.
        leftWing01.onClick.AddListener(delegate ()
        {
            rth.axes = RuntimeHandle.HandleAxes.XYZ;
            ShowPlanePart(0, PlaneUnitType.LeftWing, 0);
            UIroot.Find("Editor").Find("左机翼库").gameObject.SetActive(false);
        });
        leftWing02.onClick.AddListener(delegate ()
        {
            rth.axes = RuntimeHandle.HandleAxes.XYZ;
            ShowPlanePart(1, PlaneUnitType.LeftWing, 0);
            UIroot.Find("Editor").Find("左机翼库").gameObject.SetActive(false);
        });
        leftWing03.onClick.AddListener(delegate ()
        {
            rth.axes = RuntimeHandle.HandleAxes.XYZ;
            ShowPlanePart(2, PlaneUnitType.LeftWing, 0);
            UIroot.Find("Editor").Find("左机翼库").gameObject.SetActive(false);
        });
        leftWing04.onClick.AddListener(delegate ()
        {
            rth.axes = RuntimeHandle.HandleAxes.XYZ;
            ShowPlanePart(3, PlaneUnitType.LeftWing, 0);
            UIroot.Find("Editor").Find("左机翼库").gameObject.SetActive(false);
        });

        //右机翼
        Button rightWing01 = UIroot.Find("Editor").Find("右机翼库").Find("Button01").GetComponent<Button>();
        Button rightWing02 = UIroot.Find("Editor").Find("右机翼库").Find("Button02").GetComponent<Button>();
        Button rightWing03 = UIroot.Find("Editor").Find("右机翼库").Find("Button03").GetComponent<Button>();
        Button rightWing04 = UIroot.Find("Editor").Find("右机翼库").Find("Button04").GetComponent<Button>();
        rightWing01.onClick.AddListener(delegate ()
        {
            rth.axes = RuntimeHandle.HandleAxes.XYZ;
            ShowPlanePart(0, PlaneUnitType.RightWing, 0);
            UIroot.Find("Editor").Find("右机翼库").gameObject.SetActive(false);
        });
        rightWing02.onClick.AddListener(delegate ()
        {
            rth.axes = RuntimeHandle.HandleAxes.XYZ;
            ShowPlanePart(1, PlaneUnitType.RightWing, 0);
            UIroot.Find("Editor").Find("右机翼库").gameObject.SetActive(false);
        });
        rightWing03.onClick.AddListener(delegate ()
        {
            rth.axes = RuntimeHandle.HandleAxes.XYZ;
            ShowPlanePart(2, PlaneUnitType.RightWing, 0);
            UIroot.Find("Editor").Find("右机翼库").gameObject.SetActive(false);
        });
        rightWing04.onClick.AddListener(delegate ()
        {
            rth.axes = RuntimeHandle.HandleAxes.XYZ;
            ShowPlanePart(3, PlaneUnitType.RightWing, 0);
            UIroot.Find("Editor").Find("右机翼库").gameObject.SetActive(false);
        });



        //左尾翼
        Button leftTail01 = UIroot.Find("Editor").Find("左尾翼库").Find("Button01").GetComponent<Button>();
        Button leftTail02 = UIroot.Find("Editor").Find("左尾翼库").Find("Button02").GetComponent<Button>();
        Button leftTail03 = UIroot.Find("Editor").Find("左尾翼库").Find("Button03").GetComponent<Button>();
        Button leftTail04 = UIroot.Find("Editor").Find("左尾翼库").Find("Button04").GetComponent<Button>();

        leftTail01.onClick.AddListener(delegate ()
        {
            rth.axes = RuntimeHandle.HandleAxes.XYZ;
            ShowPlanePart(0, PlaneUnitType.LeftTail, 0);
            UIroot.Find("Editor").Find("左尾翼库").gameObject.SetActive(false);
        });
        leftTail02.onClick.AddListener(delegate ()
        {
            rth.axes = RuntimeHandle.HandleAxes.XYZ;
            ShowPlanePart(1, PlaneUnitType.LeftTail, 0);
            UIroot.Find("Editor").Find("左尾翼库").gameObject.SetActive(false);
        });
        leftTail03.onClick.AddListener(delegate ()
        {
            rth.axes = RuntimeHandle.HandleAxes.XYZ;
            ShowPlanePart(2, PlaneUnitType.LeftTail, 0);
            UIroot.Find("Editor").Find("左尾翼库").gameObject.SetActive(false);
        });
        leftTail04.onClick.AddListener(delegate ()
        {
            rth.axes = RuntimeHandle.HandleAxes.XYZ;
            ShowPlanePart(3, PlaneUnitType.LeftTail, 0);
            UIroot.Find("Editor").Find("左尾翼库").gameObject.SetActive(false);
        });

        //右尾翼
        Button rightTail01 = UIroot.Find("Editor").Find("右尾翼库").Find("Button01").GetComponent<Button>();
        Button rightTail02 = UIroot.Find("Editor").Find("右尾翼库").Find("Button02").GetComponent<Button>();
        Button rightTail03 = UIroot.Find("Editor").Find("右尾翼库").Find("Button03").GetComponent<Button>();
        Button rightTail04 = UIroot.Find("Editor").Find("右尾翼库").Find("Button04").GetComponent<Button>();

        rightTail01.onClick.AddListener(delegate ()
        {
            rth.axes = RuntimeHandle.HandleAxes.XYZ;
            ShowPlanePart(0, PlaneUnitType.RightTail, 0);
            UIroot.Find("Editor").Find("右尾翼库").gameObject.SetActive(false);
        });
        rightTail02.onClick.AddListener(delegate ()
        {
            rth.axes = RuntimeHandle.HandleAxes.XYZ;
            ShowPlanePart(1, PlaneUnitType.RightTail, 0);
            UIroot.Find("Editor").Find("右尾翼库").gameObject.SetActive(false);
        });
        rightTail03.onClick.AddListener(delegate ()
        {
            rth.axes = RuntimeHandle.HandleAxes.XYZ;
            ShowPlanePart(2, PlaneUnitType.RightTail, 0);
            UIroot.Find("Editor").Find("右尾翼库").gameObject.SetActive(false);
        });
        rightTail04.onClick.AddListener(delegate ()
        {
            rth.axes = RuntimeHandle.HandleAxes.XYZ;
            ShowPlanePart(3, PlaneUnitType.RightTail, 0);
            UIroot.Find("Editor").Find("右尾翼库").gameObject.SetActive(false);
        });


        //垂尾
        Button tailV01 = UIroot.Find("Editor").Find("垂尾库").Find("Button01").GetComponent<Button>();
        Button tailV02 = UIroot.Find("Editor").Find("垂尾库").Find("Button02").GetComponent<Button>();
        Button tailV03 = UIroot.Find("Editor").Find("垂尾库").Find("Button03").GetComponent<Button>();
        Button tailV04 = UIroot.Find("Editor").Find("垂尾库").Find("Button04").GetComponent<Button>();

        tailV01.onClick.AddListener(delegate ()
        {
            rth.axes = RuntimeHandle.HandleAxes.XYZ;
            ShowPlanePart(0, PlaneUnitType.TailV, 0);
            UIroot.Find("Editor").Find("垂尾库").gameObject.SetActive(false);
        });
        tailV02.onClick.AddListener(delegate ()
        {
            rth.axes = RuntimeHandle.HandleAxes.XYZ;
            ShowPlanePart(1, PlaneUnitType.TailV, 0);
            UIroot.Find("Editor").Find("垂尾库").gameObject.SetActive(false);
        });
        tailV03.onClick.AddListener(delegate ()
        {
            rth.axes = RuntimeHandle.HandleAxes.XYZ;
            ShowPlanePart(2, PlaneUnitType.TailV, 0);
            UIroot.Find("Editor").Find("垂尾库").gameObject.SetActive(false);
        });
        tailV04.onClick.AddListener(delegate ()
        {
            rth.axes = RuntimeHandle.HandleAxes.XYZ;
            ShowPlanePart(3, PlaneUnitType.TailV, 0);
            UIroot.Find("Editor").Find("垂尾库").gameObject.SetActive(false);
        });


        //发动机
        Button thrust04 = UIroot.Find("Editor").Find("发动机库").Find("Button04").GetComponent<Button>();
        Button thrust01 = UIroot.Find("Editor").Find("发动机库").Find("Button01").GetComponent<Button>();
        Button thrust02 = UIroot.Find("Editor").Find("发动机库").Find("Button02").GetComponent<Button>();
        Button thrust03 = UIroot.Find("Editor").Find("发动机库").Find("Button03").GetComponent<Button>();

        // Engine buttons don't pick a body variant: each passes the current BodyIndex, so the
        // engine matches the selected body, and the third argument chooses the engine type.
        thrust04.onClick.AddListener(delegate ()
        {

            print("Button04moduleIndex.BodyIndex" + moduleIndex.BodyIndex);
            // Button numbers don't follow engine-type order: Button04 gives type 3 and force
            // 30000, Button01 type 2 and 10000, Button02 type 1 and 6000, Button03 type 0 and
            // 3000.
            ShowPlanePart(moduleIndex.BodyIndex, PlaneUnitType.Thrust, 3);
            // Both thrust force and thrustType are written to the shared plane data, so the
            // selected engine reaches whatever reads PlaneDataManager.
            PlaneDataManager.Instance.thurstForce = 30000;
            PlaneDataManager.Instance._PlaneData.thrustType = 3;
            // The weight label shows the engine tier's mass with two decimals, for example 12.5
            // becomes "12.50KG".
            ParameterPanel.transform.Find("weight").GetComponent<Text>().text = string.Format("质量     {0} {1}KG", "极高功率发动机", highestThrustTypeWeight.ToString("0.00"));
            Debug.Log("发动机库 Button04" + ParameterPanel.transform.Find("weight").GetComponent<Text>().text);
            UIroot.Find("Editor").Find("发动机库").gameObject.SetActive(false);
        });
        thrust01.onClick.AddListener(delegate ()
        {
            print("Button01moduleIndex.BodyIndex" + moduleIndex.BodyIndex);
            ShowPlanePart(moduleIndex.BodyIndex, PlaneUnitType.Thrust, 2);
            PlaneDataManager.Instance.thurstForce = 10000;
            PlaneDataManager.Instance._PlaneData.thrustType = 2;
            ParameterPanel.transform.Find("weight").GetComponent<Text>().text = string.Format("质量     {0} {1}KG", "高功率发动机", highThrustTypeWeight.ToString("0.00"));
            Debug.Log("发动机库 Button01" + ParameterPanel.transform.Find("weight").GetComponent<Text>().text);
            UIroot.Find("Editor").Find("发动机库").gameObject.SetActive(false);
        });
        thrust02.onClick.AddListener(delegate ()
        {
            print("Button02moduleIndex.BodyIndex" + moduleIndex.BodyIndex);
            ShowPlanePart(moduleIndex.BodyIndex, PlaneUnitType.Thrust, 1);
            PlaneDataManager.Instance.thurstForce = 6000;
            PlaneDataManager.Instance._PlaneData.thrustType = 1;
            ParameterPanel.transform.Find("weight").GetComponent<Text>().text = string.Format("质量     {0} {1}KG", "中功率发动机", mediumThrustTypeWeight.ToString("0.00"));
            Debug.Log("发动机库 Button02" + ParameterPanel.transform.Find("weight").GetComponent<Text>().text);
            UIroot.Find("Editor").Find("发动机库").gameObject.SetActive(false);
        });
        thrust03.onClick.AddListener(delegate ()
        {
            print("Button03moduleIndex.BodyIndex" + moduleIndex.BodyIndex);
            ShowPlanePart(moduleIndex.BodyIndex, PlaneUnitType.Thrust, 0);
            PlaneDataManager.Instance.thurstForce = 3000;
            PlaneDataManager.Instance._PlaneData.thrustType = 0;
            ParameterPanel.transform.Find("weight").GetComponent<Text>().text = string.Format("质量     {0} {1}KG", "低功率发动机", lowThrustTypeWeight.ToString("0.00"));
            Debug.Log("发动机库 Button03" + ParameterPanel.transform.Find("weight").GetComponent<Text>().text);
            UIroot.Find("Editor").Find("发动机库").gameObject.SetActive(false);
        });
    }
    /// <summary>
    /// Shows the chosen variant of one part type and makes it the handle's target, the field on
    /// this script and the recorded module index. The handle is activated first, so even a negative
    /// index, which changes nothing else, leaves it visible.
    /// </summary>
    void ShowPlanePartBack(int index,PlaneUnitType put)
    {
        rth.gameObject.SetActive(true);
        if (index >= 0)
        {
                // Each branch returns after handling its type, so at most one branch runs per
                // call.
                if (put == PlaneUnitType.Body)
                {
                    // Every prototype's body is hidden first so only one body variant stays
                    // visible, then the chosen one is shown.
                    for (int i = 0; i < planeProtoTypes.Count; i++)
                    {
                        planeProtoTypes[i].PlaneBody.gameObject.SetActive(false);
                    }
                    planeProtoTypes[index].PlaneBody.gameObject.SetActive(true);
                    // Pointing the handle at the chosen part makes later handle drags move that
                    // part.
                    rth.target = planeProtoTypes[index].PlaneBody;
                    this.PlaneBody = planeProtoTypes[index].PlaneBody;

                    moduleIndex.BodyIndex = index;

                    // Selecting a body also sets the engine index to the same value, keeping the
                    // engine variant tied to the body variant.
                    moduleIndex.ThrustObjIndex = index;
                    return;
                }
                if (put == PlaneUnitType.LeftWing)
                {
                    for (int i = 0; i < planeProtoTypes.Count; i++)
                    {
                        planeProtoTypes[i].LeftWing.gameObject.SetActive(false);
                    }
                    // The index is used directly to pick a prototype, so it must be less than
                    // planeProtoTypes.Count.
                    planeProtoTypes[index].LeftWing.gameObject.SetActive(true);
                    rth.target = planeProtoTypes[index].LeftWing;
                    this.LeftWing = planeProtoTypes[index].LeftWing;
                    moduleIndex.LeftWingIndex = index;
                    return;
                }
                if (put == PlaneUnitType.RightWing)
                {
                    for (int i = 0; i < planeProtoTypes.Count; i++)
                    {
                        planeProtoTypes[i].RightWing.gameObject.SetActive(false);
                    }
                    planeProtoTypes[index].RightWing.gameObject.SetActive(true);
                    rth.target = planeProtoTypes[index].RightWing;
                    this.RightWing = planeProtoTypes[index].RightWing;
                    moduleIndex.RightWingIndex = index;
                    return;
                }
                if (put == PlaneUnitType.LeftTail)
                {
                    for (int i = 0; i < planeProtoTypes.Count; i++)
                    {
                        planeProtoTypes[i].Tail_H_L.gameObject.SetActive(false);
                    }
                    planeProtoTypes[index].Tail_H_L.gameObject.SetActive(true);
                    rth.target = planeProtoTypes[index].Tail_H_L;
                    this.Tail_H_L = planeProtoTypes[index].Tail_H_L;

                    // The horizontal tails are stored as Tail_H_L and Tail_H_R, which the LeftTail
                    // and RightTail types map to here.
                    moduleIndex.TailHLIndex = index; ;return;
                }
                if (put == PlaneUnitType.RightTail)
                {
                    for (int i = 0; i < planeProtoTypes.Count; i++)
                    {
                        planeProtoTypes[i].Tail_H_R.gameObject.SetActive(false);
                    }
                    planeProtoTypes[index].Tail_H_R.gameObject.SetActive(true);
                    rth.target = planeProtoTypes[index].Tail_H_R;
                    this.Tail_H_R = planeProtoTypes[index].Tail_H_R;
                    moduleIndex.TailHRIndex = index;
                    return;
                }
                if (put == PlaneUnitType.TailV)
                {
                    for (int i = 0; i < planeProtoTypes.Count; i++)
                    {
                        planeProtoTypes[i].Tail_V.gameObject.SetActive(false);
                    }
                    planeProtoTypes[index].Tail_V.gameObject.SetActive(true);
                    rth.target = planeProtoTypes[index].Tail_V;
                    this.Tail_V = planeProtoTypes[index].Tail_V;
                    moduleIndex.TailVIndex = index;
                    return;
                }
                if (put == PlaneUnitType.Thrust)
                {
                    for (int i = 0; i < planeProtoTypes.Count; i++)
                    {
                        planeProtoTypes[i].ThrustObj.gameObject.SetActive(false);
                    }
                    // Selecting the engine on its own updates only ThrustObjIndex, not BodyIndex.
                    planeProtoTypes[index].ThrustObj.gameObject.SetActive(true);
                    rth.target = planeProtoTypes[index].ThrustObj;
                    ThrustObj = planeProtoTypes[index].ThrustObj;

                    moduleIndex.ThrustObjIndex = index;
                    return;
                }
        }
    }

    /// <summary>
    /// Shows the part movement limit hint and hides it again 2 seconds later.
    /// </summary>
    public void ShowLimit() 
    {
        UIroot.Find("PartUpMoveLimit").gameObject.SetActive(true);
        // Invoke looks up CloseLimitTips by its name string, so renaming that method without
        // changing this string stops the hint from hiding. Each call schedules its own hide, so
        // the earliest pending one hides it.
        Invoke("CloseLimitTips", 2f);
    }
    void CloseLimitTips() 
    {
        // Called only through the Invoke in ShowLimit.
        UIroot.Find("PartUpMoveLimit").gameObject.SetActive(false);
    }

    #endregion
}
