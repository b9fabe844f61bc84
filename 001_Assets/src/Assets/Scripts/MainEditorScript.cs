/*
 * Manages an aircraft editor scene. It returns the assembled plane to editing after physics setup,
 * runs per-physics-step checks and keeps the centre-of-mass sphere in place. It also switches the
 * runtime transform handle between move, rotate and scale, wires up the colour palette, reloads a
 * saved PlaneData layout, builds per-prototype paint textures and captures screenshots. Most
 * methods walk planeProtoTypes, where each entry bundles the body, wings, tails and engine of one
 * prototype, and act on every part in turn. State shared between methods includes moduleIndex,
 * which picks the active body variant, plus the sphere marker, the handle rth and the
 * PlaneDataManager singleton. InitColorTexture needs at least four prototypes and four slots in
 * TexturesList before it runs.
 */
using System.IO;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using System;
using UnityEngine.Networking;
using RuntimeHandle;
using LitJson;
public partial class MainEditorScript : MonoBehaviour
{
    /// <summary>
    /// Undoes the flight setup on the assembled plane. It removes physics components from
    /// PlanesObject, resets colliders and helper objects, gives every prototype part a kinematic,
    /// gravity-free Rigidbody, and moves the plane back to showpostion with no rotation. Destroy
    /// only takes effect at the end of the frame, so the removed components still exist for the
    /// rest of this call.
    /// </summary>
    private void RestorePlanesObj()
    {
        ///组装飞机的时候删除的脚本恢复
        Destroy(PlanesObject.GetComponent<AircraftPhysics>());
        Destroy(PlanesObject.GetComponent<Rigidbody>());
        //碰撞盒恢复
        for (int i = 0; i < meshColliders.Count; i++)
        {
            // Every collider in meshColliders goes back to solid, non-trigger collision.
            meshColliders[i].isTrigger = false;
        }
        // The five wing and tail mesh colliders of the current assembly are switched back on; the
        // body's collider is not among them.
        LeftWing.GetComponent<MeshCollider>().enabled = true;
        RightWing.GetComponent<MeshCollider>().enabled = true;
        Tail_H_L.GetComponent<MeshCollider>().enabled = true;
        Tail_H_R.GetComponent<MeshCollider>().enabled = true;
        Tail_V.GetComponent<MeshCollider>().enabled = true;
        // Hiding the sphere also stops FixedUpdate from reading PlanesObject's Rigidbody, which
        // was queued for destruction above.
        sphere.SetActive(false);
        // The vertex list is emptied before the triangle is hidden, so it starts with no points
        // when shown again.
        TriPlane.transform.GetComponent<Drawtriangle>().Vertexs.Clear();
        TriPlane.SetActive(false);
        // 恢复组件
        for (int i = 0; i < planeProtoTypes.Count; i++)
        {
            // Each part below follows the same rule: reuse its Rigidbody if present, otherwise add
            // one, and in both cases make it kinematic with gravity off. The editor can then move
            // parts by transform without the physics engine pushing them.
            Rigidbody rigidbody = planeProtoTypes[i].PlaneBody.gameObject.GetComponent<Rigidbody>();
            if (rigidbody == null)
            {
                rigidbody = planeProtoTypes[i].PlaneBody.gameObject.AddComponent<Rigidbody>();
                rigidbody.useGravity = false;
                rigidbody.isKinematic = true;
            }
            else
            {
                rigidbody.useGravity = false;
                rigidbody.isKinematic = true;
            }

            // The body's first child is switched back on and gets the same kinematic, gravity-free
            // Rigidbody as the other parts.
            planeProtoTypes[i].PlaneBody.GetChild(0).gameObject.SetActive(true);
            Rigidbody rigidbody_sphere = planeProtoTypes[i].PlaneBody.GetChild(0).gameObject.GetComponent<Rigidbody>();
            if (rigidbody_sphere == null)
            {
                rigidbody_sphere = planeProtoTypes[i].PlaneBody.GetChild(0).gameObject.AddComponent<Rigidbody>();
                rigidbody_sphere.useGravity = false;
                rigidbody_sphere.isKinematic = true;
            }
            else
            {
                rigidbody_sphere.useGravity = false;
                rigidbody_sphere.isKinematic = true;
            }
            
            Rigidbody rigidbody1 = planeProtoTypes[i].LeftWing.gameObject.GetComponent<Rigidbody>();
            if (rigidbody1 == null)
            {
                rigidbody1 = planeProtoTypes[i].LeftWing.gameObject.AddComponent<Rigidbody>();
                rigidbody1.useGravity = false;
                rigidbody1.isKinematic = true;
            }
            else
            {
                rigidbody1.useGravity = false;
                rigidbody1.isKinematic = true;
            }

            Rigidbody rigidbody2 = planeProtoTypes[i].RightWing.gameObject.GetComponent<Rigidbody>();
            if (rigidbody2 == null)
            {
                rigidbody2 = planeProtoTypes[i].RightWing.gameObject.AddComponent<Rigidbody>();
                rigidbody2.useGravity = false;
                rigidbody2.isKinematic = true;
            }
            else
            {
                rigidbody2.useGravity = false;
                rigidbody2.isKinematic = true;
            }

            Rigidbody rigidbody3 = planeProtoTypes[i].Tail_H_L.gameObject.GetComponent<Rigidbody>();
            if (rigidbody3 == null)
            {
                Rigidbody rigidbody4 = planeProtoTypes[i].Tail_H_L.gameObject.AddComponent<Rigidbody>();
                rigidbody4.useGravity = false;
                rigidbody4.isKinematic = true;
            }
            else
            {
                rigidbody3.useGravity = false;
                rigidbody3.isKinematic = true;
            }

            Rigidbody rigidbody4_ = planeProtoTypes[i].Tail_H_R.gameObject.GetComponent<Rigidbody>();
            if (rigidbody4_ == null)
            {
                rigidbody4_ = planeProtoTypes[i].Tail_H_R.gameObject.AddComponent<Rigidbody>();
                rigidbody4_.useGravity = false;
                rigidbody4_.isKinematic = true;
            }
            else
            {
                rigidbody4_.useGravity = false;
                rigidbody4_.isKinematic = true;
            }

            Rigidbody rigidbody5 = planeProtoTypes[i].Tail_V.gameObject.GetComponent<Rigidbody>();
            if (rigidbody5 == null)
            {
                rigidbody5 = planeProtoTypes[i].Tail_V.gameObject.AddComponent<Rigidbody>();
                rigidbody5.useGravity = false;
                rigidbody5.isKinematic = true;
            }
            else
            {
                rigidbody5.useGravity = false;
                rigidbody5.isKinematic = true;
            }
            
            //移除胶囊体和box
            for (int j = 0; j < planeProtoTypes[i].PlaneBody.gameObject.GetComponents<CapsuleCollider>().Length; j++)
            {
                planeProtoTypes[i].PlaneBody.gameObject.GetComponents<CapsuleCollider>()[j].enabled = false;
            }

            Destroy(planeProtoTypes[i].LeftWing.gameObject.GetComponent<BoxCollider>());
            Destroy(planeProtoTypes[i].RightWing.gameObject.GetComponent<BoxCollider>());
            Destroy(planeProtoTypes[i].Tail_H_L.gameObject.GetComponent<BoxCollider>());
            Destroy(planeProtoTypes[i].Tail_H_R.gameObject.GetComponent<BoxCollider>());
            Destroy(planeProtoTypes[i].Tail_V.gameObject.GetComponent<BoxCollider>());
        }

        //修正飞机位置
        PlanesObject.transform.position = showpostion;
        PlanesObject.transform.rotation = Quaternion.identity;
        //地板开启
        floorBox.SetActive(true);
    }
    /// <summary>
    /// Runs the editor checks once per physics step. It handles the contest timer, part errors,
    /// connection tips, outlines and an optional floor close, and keeps the sphere marker under the
    /// plane's centre of mass.
    /// </summary>
    void FixedUpdate()
    {
        if(isTimerExpired)
        {
            // While the title reads "配置起落架", the flag stays set and only the cancel button is
            // disabled, so the time-up panel appears on the first step after the title changes. In
            // any other state the flag is cleared at once, so the panel is shown a single time.
            if(titleText.text=="配置起落架")
            {
                UIroot.Find("SelectEdit").Find("CancelButton").GetComponent<Button>().interactable=false;
            }
            else  
            {
                isTimerExpired=false;
                if (ContestTimeUpPanel != null)
                {
                    ContestTimeUpPanel.SetActive(true);
                }
            } 
        }
        // These three checks run on every step, whatever the timer state.
        CheckPartError();

        CheckPartConnectTips();

        ChangeOutLine();


        // CheckToCloseFloorRunOnce is called on each step for as long as the shared isToCloseFloor
        // flag stays true, so running only once depends on that flag being cleared.
        if (PlaneDataManager.Instance._PlaneData.isToCloseFloor)
        {
            CheckToCloseFloorRunOnce();
        }


        
        ///球体同机身大小
        if(sphere.activeInHierarchy)
        {
            // PlanesObject must have a Rigidbody whenever the sphere is active, because its world
            // centre of mass sets the sphere's x and z.
            Vector3 com = PlanesObject.GetComponent<Rigidbody>().worldCenterOfMass;
            float height= 0.9f;
            // Height is 0.9 plus the local y of the chosen body's first child, minus a fixed
            // offset per body variant. Example: BodyIndex 1 with that child at y = 2.0 gives 0.9 +
            // 2.0 - 1.86 = 1.04. A BodyIndex outside 0 to 3, including the -1 set by
            // InitModuleIndex, leaves height at 0.9 and does not move the sphere.
            if(moduleIndex.BodyIndex==0)
            {
                height = 0.9f + PlanesObject.transform.GetChild(moduleIndex.BodyIndex).GetChild(0).localPosition.y - 1.56f;
                sphere.transform.position = new Vector3(com.x, height, com.z);
            }
            else if(moduleIndex.BodyIndex==1)
            {
                height = 0.9f + PlanesObject.transform.GetChild(moduleIndex.BodyIndex).GetChild(0).localPosition.y - 1.86f;
                sphere.transform.position = new Vector3(com.x, height, com.z);
            }
            else if(moduleIndex.BodyIndex==2)
            {
                height = 0.9f + PlanesObject.transform.GetChild(moduleIndex.BodyIndex).GetChild(0).localPosition.y - 1.67f;
                sphere.transform.position = new Vector3(com.x, height, com.z);
            }
            else if(moduleIndex.BodyIndex==3)
            {
                height =  0.9f + PlanesObject.transform.GetChild(moduleIndex.BodyIndex).GetChild(0).localPosition.y - 1.39f;
                sphere.transform.position = new Vector3(com.x, height, com.z);
            }

            // Child 1 of the sphere is placed and sized from the same height: its local y becomes
            // -1.2 * height and its y scale 1.2 * height, so a height of 0.9 gives -1.08 and 1.08.
            sphere.transform.GetChild(1).transform.localPosition = new Vector3(sphere.transform.GetChild(1).transform.localPosition.x, -height * 1.2f, sphere.transform.GetChild(1).transform.localPosition.z);
            sphere.transform.GetChild(1).transform.localScale = new Vector3(sphere.transform.GetChild(1).transform.localScale.x, height *1.2f, sphere.transform.GetChild(1).transform.localScale.z);
        }

    }
    /// <summary>
    /// Hides the six children named "起落架_前", "起落架_左", "起落架_右", "前轮", "左轮" and "右轮" under each
    /// prototype root. Transform.Find returns null for a missing name, so every root must contain
    /// all six or this call throws.
    /// </summary>
    void ClearPole()
    {
        for (int i = 0; i < planeProtoTypes.Count; i++)
        {
            planeProtoTypes[i].proto_type_root.Find("起落架_前").gameObject.SetActive(false);
            planeProtoTypes[i].proto_type_root.Find("起落架_左").gameObject.SetActive(false);
            planeProtoTypes[i].proto_type_root.Find("起落架_右").gameObject.SetActive(false);
            planeProtoTypes[i].proto_type_root.Find("前轮").gameObject.SetActive(false);
            planeProtoTypes[i].proto_type_root.Find("左轮").gameObject.SetActive(false);
            planeProtoTypes[i].proto_type_root.Find("右轮").gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Puts the handle into move mode in world space. Only a target named "机身" has its axes forced
    /// to XYZ; other targets keep whatever axes were set before. rth.target must be set, or the
    /// name check throws.
    /// </summary>
    void PositionEditorState()
    {
        if(rth.target.name.Equals("机身"))
        {
            rth.axes = HandleAxes.XYZ;
        }
        rth.type = RuntimeHandle.HandleType.POSITION;
        rth.space = RuntimeHandle.HandleSpace.WORLD;

        // The cursor hotspot is the image's top-left corner.
        Cursor.SetCursor(MoveCursor, new Vector2(0, 0), CursorMode.Auto);
        ToZeroBtn.gameObject.SetActive(false);
    }
    /// <summary>
    /// Rotation works in the part's local space, and this is the only mode that shows ToZeroBtn;
    /// the move and scale modes hide it again.
    /// </summary>
    void RotationEditorState()
    {
        rth.type = RuntimeHandle.HandleType.ROTATION;
        rth.space = RuntimeHandle.HandleSpace.LOCAL;

        Cursor.SetCursor(RotateCursor, new Vector2(0, 0), CursorMode.Auto);
        ToZeroBtn.gameObject.SetActive(true);

    }
    /// <summary>
    /// Scale mode uses local space and, like move mode, forces XYZ axes only for a target named
    /// "机身".
    /// </summary>
    void ScaleEditorState()
    {
        if (rth.target.name.Equals("机身"))
        {
            rth.axes = HandleAxes.XYZ;
        }
        rth.type = RuntimeHandle.HandleType.SCALE;

        rth.space = RuntimeHandle.HandleSpace.LOCAL;
        Cursor.SetCursor(ScaleCursor, new Vector2(0, 0), CursorMode.Auto);
        ToZeroBtn.gameObject.SetActive(false);

    }

    /// <summary>
    /// Hooks every palette button to its action. The seven fixed colours set
    /// _ColorAreaManager.color directly, custom00 to custom06 pass their index to
    /// OnCustomButtonClick, and each custom button's "replace" child opens the replace panel for
    /// that index. AddListener adds to any existing listeners, so calling this more than once would
    /// run each handler more than once per click.
    /// </summary>
    void InitColorButtons()
    {
        ColorPanel.transform.Find("red").GetComponent<Button>().onClick.AddListener(
            () => {
                 _ColorAreaManager.color= new Color(1, 0, 0);
            }
             );
        ColorPanel.transform.Find("orange").GetComponent<Button>().onClick.AddListener(
         () => {
             _ColorAreaManager.color= new Color(1, 0.5f, 0);
         }
         );

        ColorPanel.transform.Find("yellow").GetComponent<Button>().onClick.AddListener(
         () => {
             _ColorAreaManager.color = new Color(1, 1, 0);
         }
         );

        ColorPanel.transform.Find("blue").GetComponent<Button>().onClick.AddListener(
         () => {
            _ColorAreaManager.color= new Color(0, 0.2265503f, 1);
         }
         );

        ColorPanel.transform.Find("green").GetComponent<Button>().onClick.AddListener(
         () => {
            _ColorAreaManager.color = new Color(0.02107935f, 0.66f, 0.003113215f);
         }
         );
        ColorPanel.transform.Find("purple").GetComponent<Button>().onClick.AddListener(
         () => {
             _ColorAreaManager.color = new Color(0.3771808f, 0f, 0.66f);
         }
         );
        ColorPanel.transform.Find("black").GetComponent<Button>().onClick.AddListener(
         () => {
            
             _ColorAreaManager.color = new Color(0,0,0);
         }
         );
        ColorPanel.transform.Find("custom00").GetComponent<Button>().onClick.AddListener(
         () => {
             OnCustomButtonClick(0);
         }
         );
        ColorPanel.transform.Find("custom01").GetComponent<Button>().onClick.AddListener(
         () => {
             OnCustomButtonClick(1);
         }
         );
        ColorPanel.transform.Find("custom02").GetComponent<Button>().onClick.AddListener(
         () => {
             OnCustomButtonClick(2);
         }
         );
        ColorPanel.transform.Find("custom03").GetComponent<Button>().onClick.AddListener(
         () => {
             OnCustomButtonClick(3);
         }
         );
        ColorPanel.transform.Find("custom04").GetComponent<Button>().onClick.AddListener(
         () => {
             OnCustomButtonClick(4);
         }
         );
        ColorPanel.transform.Find("custom05").GetComponent<Button>().onClick.AddListener(
         () => {
             OnCustomButtonClick(5);
         }
         );
        ColorPanel.transform.Find("custom06").GetComponent<Button>().onClick.AddListener(
         () => {
             OnCustomButtonClick(6);
         }
         );
        ColorPanel.transform.Find("custom00").Find("replace").GetComponent<Button>().onClick.AddListener(
         () => {
             ShowColorReplacePanel(0);
         }
         );
        ColorPanel.transform.Find("custom01").Find("replace").GetComponent<Button>().onClick.AddListener(
         () => {
            ShowColorReplacePanel(1);
         }
         );
        ColorPanel.transform.Find("custom02").Find("replace").GetComponent<Button>().onClick.AddListener(
         () => {
            ShowColorReplacePanel(2);
         }
         );
        ColorPanel.transform.Find("custom03").Find("replace").GetComponent<Button>().onClick.AddListener(
         () => {
             ShowColorReplacePanel(3);
         }
         );
        ColorPanel.transform.Find("custom04").Find("replace").GetComponent<Button>().onClick.AddListener(
         () => {
            ShowColorReplacePanel(4);
         }
         );
        ColorPanel.transform.Find("custom05").Find("replace").GetComponent<Button>().onClick.AddListener(
         () => {
            ShowColorReplacePanel(5);
         }
         );
        ColorPanel.transform.Find("custom06").Find("replace").GetComponent<Button>().onClick.AddListener(
         () => {
            ShowColorReplacePanel(6);
         }
         );
        //调色板的确定按钮
        ColorPanel.transform.Find("ColorPanel").Find("OKBtn").GetComponent<Button>().onClick.AddListener(
              () => {
                Debug.Log("color pick ok button click");
                  // isReplaceColor is read at click time. When set, the picked colour overwrites
                  // slot replaceCustomColorIndex; otherwise it is appended to the custom list.
                  if (isReplaceColor)
                  {
                    ReplaceColorToColorList(replaceCustomColorIndex);
                      Debug.Log("color pick ok button click 111");
                  }
                  else
                  {
                      AddColorToColorList();
                      Debug.Log("color pick ok button click 222");
                  }
              }
              );

        ColorPanel.transform.Find("ColorPanel").Find("CloseBtn").GetComponent<Button>().onClick.AddListener(
              () => {
                  CloseColorSelectPanel();
              }
              );
        InitCustomColorButtons();
    }

    /// <summary>
    /// Rebuilds a saved plane for editing. Each part variant is shown from the saved moduleIndex
    /// values, and only after all seven ShowPlanePartBack calls does CheckAndAujustData write the
    /// saved transforms onto the part fields.
    /// </summary>
    void InitReEditorPlane(PlaneData _PlaneData)
    {
        ShowPlanePartBack(_PlaneData.moduleIndex.BodyIndex, PlaneUnitType.机身);
        ShowPlanePartBack(_PlaneData.moduleIndex.LeftWingIndex, PlaneUnitType.左翼);
        ShowPlanePartBack(_PlaneData.moduleIndex.RightWingIndex, PlaneUnitType.右翼);
        ShowPlanePartBack(_PlaneData.moduleIndex.TailHLIndex, PlaneUnitType.尾翼);
        ShowPlanePartBack(_PlaneData.moduleIndex.TailHRIndex, PlaneUnitType.右垂尾);
        ShowPlanePartBack(_PlaneData.moduleIndex.TailVIndex, PlaneUnitType.尾垂);
        ShowPlanePartBack(_PlaneData.moduleIndex.ThrustObjIndex, PlaneUnitType.发动机);
        CheckAndAujustData(_PlaneData);
    }

    /// <summary>
    /// Copies local position, rotation and scale from the saved data onto the body, both wings and
    /// the three tail parts, then stores the saved thrustType in the shared PlaneDataManager data.
    /// The engine object's transform is not restored here.
    /// </summary>
    void CheckAndAujustData(PlaneData _PlaneData)
    {
        PlaneBody.transform.localPosition = _PlaneData.PlaneBody.localPosition;
        PlaneBody.transform.localRotation = _PlaneData.PlaneBody.localRotation;
        PlaneBody.transform.localScale = _PlaneData.PlaneBody.localScale;

        LeftWing.transform.localPosition = _PlaneData.LeftWing.localPosition;
        LeftWing.transform.localRotation = _PlaneData.LeftWing.localRotation;
        LeftWing.transform.localScale = _PlaneData.LeftWing.localScale;

        RightWing.transform.localPosition = _PlaneData.RightWing.localPosition;
        RightWing.transform.localRotation = _PlaneData.RightWing.localRotation;
        RightWing.transform.localScale = _PlaneData.RightWing.localScale;

        Tail_H_L.transform.localPosition = _PlaneData.Tail_H_L.localPosition;
        Tail_H_L.transform.localRotation = _PlaneData.Tail_H_L.localRotation;
        Tail_H_L.transform.localScale = _PlaneData.Tail_H_L.localScale;

        Tail_H_R.transform.localPosition = _PlaneData.Tail_H_R.localPosition;
        Tail_H_R.transform.localRotation = _PlaneData.Tail_H_R.localRotation;
        Tail_H_R.transform.localScale = _PlaneData.Tail_H_R.localScale;

        Tail_V.transform.localPosition = _PlaneData.Tail_V.localPosition;
        Tail_V.transform.localRotation = _PlaneData.Tail_V.localRotation;
        Tail_V.transform.localScale = _PlaneData.Tail_V.localScale;

        PlaneDataManager.Instance._PlaneData.thrustType = _PlaneData.thrustType;
    }

    /// <summary>
    /// Gives each of the four prototypes its own writable paint texture. Four 2048 x 2048 ARGB32
    /// textures without mipmaps are filled with the pixels of the matching prototype's body texture
    /// and then assigned to all of its parts. SetPixels needs exactly width times height colours,
    /// 2048 * 2048 = 4,194,304, so each source texture must be that size and readable.
    /// </summary>
    void InitColorTexture()
    {
      
        TexturesList[0] = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
        TexturesList[1] = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
        TexturesList[2] = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
        TexturesList[3] = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
        // Prototype 0 takes its body as the root's first child, while the other three find the
        // child named "机身". mainTexture must really be a Texture2D, or the as-cast yields null and
        // GetPixels throws.
        Color[] c0 = (planeProtoTypes[0].proto_type_root.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture as Texture2D).GetPixels();
        Color[] c1 = (planeProtoTypes[1].proto_type_root.Find("机身").GetComponent<MeshRenderer>().material.mainTexture as Texture2D).GetPixels();
        Color[] c2 = (planeProtoTypes[2].proto_type_root.Find("机身").GetComponent<MeshRenderer>().material.mainTexture as Texture2D).GetPixels();
        Color[] c3 = (planeProtoTypes[3].proto_type_root.Find("机身").GetComponent<MeshRenderer>().material.mainTexture as Texture2D).GetPixels();
        print("444");
        SetTexture2DToColor(c0, TexturesList[0]);
        SetTexture2DToColor(c1, TexturesList[1]);
        SetTexture2DToColor(c2, TexturesList[2]);
        SetTexture2DToColor(c3, TexturesList[3]);

        SetMeshTexture(planeProtoTypes[0], TexturesList[0]);
        SetMeshTexture(planeProtoTypes[1], TexturesList[1]);
        SetMeshTexture(planeProtoTypes[2], TexturesList[2]);
        SetMeshTexture(planeProtoTypes[3], TexturesList[3]);
    }

    /// <summary>
    /// Writes the colour array into the texture, then uploads it with Apply; without Apply the
    /// change stays in CPU memory and is not rendered.
    /// </summary>
    void SetTexture2DToColor(Color[] colors,Texture2D t)
    {
        t.SetPixels(colors);
        t.Apply();
    }

    /// <summary>
    /// Points every listed renderer of one prototype at the same texture, so a later edit to that
    /// texture followed by Apply shows on all of them. Wings and horizontal tails use child 0 and
    /// the first child of child 1, while the vertical tail uses child 0 and child 1 itself.
    /// </summary>
    void SetMeshTexture(PlaneProtoType _ProtoTypeRoot, Texture2D texture2D)
    {
        // Reading .material gives each renderer its own material instance, so this change does not
        // reach the shared material asset.
        _ProtoTypeRoot.PlaneBody.GetComponent<MeshRenderer>().material.mainTexture= texture2D;

        _ProtoTypeRoot.LeftWing.GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.LeftWing.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.LeftWing.GetChild(1).GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;

        _ProtoTypeRoot.RightWing.GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.RightWing.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.RightWing.GetChild(1).GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;

        _ProtoTypeRoot.Tail_H_L.GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.Tail_H_R.GetComponent<MeshRenderer>().material.mainTexture = texture2D;

        _ProtoTypeRoot.Tail_H_L.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.Tail_H_L.GetChild(1).GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;

        _ProtoTypeRoot.Tail_H_R.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.Tail_H_R.GetChild(1).GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;

        _ProtoTypeRoot.Tail_V.GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.Tail_V.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.Tail_V.GetChild(1).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
    }


    /// <summary>
    /// Sets every part index to -1, a value that matches none of the 0 to 3 branches FixedUpdate
    /// uses to place the sphere.
    /// </summary>
    void InitModuleIndex()
    {
        moduleIndex.BodyIndex = -1;
        moduleIndex.LeftWingIndex = -1;
        moduleIndex.RightWingIndex = -1;
        moduleIndex.TailHLIndex = -1;
        moduleIndex.TailHRIndex = -1;
        moduleIndex.TailVIndex = -1;
        moduleIndex.ThrustObjIndex = -1;
    }

    /// <summary>
    /// Turns off the Outline on all seven parts of every prototype, engine included. Each part must
    /// carry an Outline component, or GetComponent returns null and the call throws.
    /// </summary>
    public void CloseAllOutline()
    {
        for (int i = 0; i < planeProtoTypes.Count; i++)
        {
            planeProtoTypes[i].PlaneBody.GetComponent<Outline>().enabled = false;
            planeProtoTypes[i].LeftWing.GetComponent<Outline>().enabled = false;
            planeProtoTypes[i].RightWing.GetComponent<Outline>().enabled = false;
            planeProtoTypes[i].Tail_H_L.GetComponent<Outline>().enabled = false;
            planeProtoTypes[i].Tail_H_R.GetComponent<Outline>().enabled = false;
            planeProtoTypes[i].Tail_V.GetComponent<Outline>().enabled = false;
            planeProtoTypes[i].ThrustObj.GetComponent<Outline>().enabled = false;

        }
    }
    //动态生成图片区域

    #region 截图功能

    Texture2D CaptureCamera(Camera camera, Rect rect)
    {
        // 创建一个RenderTexture对象
        RenderTexture rt = new RenderTexture((int)rect.width, (int)rect.height, 0);
        // 临时设置相关相机的targetTexture为rt, 并手动渲染相关相机
        camera.targetTexture = rt;
        // The camera renders once into a RenderTexture the size of rect, with no depth buffer
        // (depth 0), instead of rendering to the screen.
        camera.Render();

        // 激活这个rt, 并从中中读取像素。
        RenderTexture.active = rt;
        // ReadPixels copies the rect area of the active RenderTexture into an RGB24 texture, and
        // Apply then uploads it.
        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
        screenShot.ReadPixels(rect, 0, 0);// 注：这个时候，它是从RenderTexture.active中读取像素
        screenShot.Apply();

        // 重置相关参数，以使用camera继续在屏幕上显示
        camera.targetTexture = null;
        // targetTexture and the active RenderTexture are both cleared before rt is destroyed, so
        // nothing still refers to it.
        RenderTexture.active = null; // added to avoid errors
        GameObject.Destroy(rt);
        // 保存这个Texture2D为图片

        Texture2D texture = GenerateThumbnail(screenShot, 480, 270);
        // Only a 480 x 270 thumbnail is saved, as Screenshot.png under streamingAssetsPath,
        // overwriting any earlier file; the caller still receives the full-size capture.
        var screenShot1 = texture.EncodeToPNG();


        File.WriteAllBytes(Application.streamingAssetsPath + "/Screenshot.png", screenShot1);
        return screenShot;
    }

    #endregion
}
