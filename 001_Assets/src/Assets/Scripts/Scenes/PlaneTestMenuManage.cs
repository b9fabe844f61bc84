/*
 * Drives the pre-test menu: it wires its buttons, copies the text under a TestType parent into
 * PlaneDataManager.WindTunnelTestName on Start and again before the test scene loads, and shows a
 * plane thumbnail. The thumbnail comes from the network through NetworkManager when
 * PlaneDataManager says the user came from a hangar and not from the editor; otherwise it comes
 * from Screenshot.png in StreamingAssets. Arrow buttons page through rulesList one panel at a
 * time, and the close button loads whichever scene the PlaneDataManager flags point back to.
 */
using System;
using System.Collections.Generic;
using Best.HTTP;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using UnityEngine.Rendering;
using System.IO;
using static System.Collections.Specialized.BitVector32;
using static UnityEngine.GraphicsBuffer;
using Image = UnityEngine.UI.Image;

public class PlaneTestMenuManage : MonoBehaviour
{

    public Button startGameButton;
    public Button leftArrowButton;
    public Button rightArrowButton;

    public List<GameObject> rulesList = new List<GameObject>();

    /// <summary>
    /// Index of the visible panel in rulesList, kept between 0 and Count - 1 by the arrow handlers.
    /// </summary>
    public int rulePageIndex;

    public NetworkManager netManager;

    public RawImage rawImage;

    public Button closeButton;

    //放大显示的图片
    public Image maxImage;

    public List<Sprite> sprites = new List<Sprite>();

    public GameObject nameImage;
    public Text nameText;

    //当前风洞测试名称
    public Text testTypeText;

    void Start()
    {
        startGameButton.onClick.AddListener(OnClickStartGame);
        closeButton.onClick.AddListener(OnClickCloseButton);
        leftArrowButton.onClick.AddListener(OnClickLeftArrow);
        rightArrowButton.onClick.AddListener(OnClickRightArrow);

        // Looked up here before InitThumbnailItem runs, because that method starts its download
        // coroutine through this reference.
        netManager = FindObjectOfType<NetworkManager>();


        //进入风洞测试菜单时抓一次场景文本，保存到 PlaneDataManager.WindTunnelTestName
        CaptureWindTunnelTestName();
        InitThumbnailItem();
    }

    // 把当前场景里 "TestType/Text" 的文字赋给 PlaneDataManager.WindTunnelTestName
    public void CaptureWindTunnelTestName()
    {
        // A found Text is cached in the field, so later calls skip the search; if none is found,
        // the search repeats on each call and the name stays empty.
        if (testTypeText == null)
        {
            testTypeText = FindTestTypeText();
        }
        string val = testTypeText != null && testTypeText.text != null ? testTypeText.text.Trim() : "";
        PlaneDataManager.WindTunnelTestName = val;
        Debug.Log("[WindTunnel] 风洞测试名称 = " + (string.IsNullOrEmpty(val) ? "(空，稍后用兜底名)" : val));
    }

    // 找场景 "TestType/Text"：先在本对象的根节点下找
    private Text FindTestTypeText()
    {
        try
        {
            // Includes inactive objects and returns the first Text whose direct parent is named
            // TestType, in hierarchy order.
            Text[] allTexts = transform.root.GetComponentsInChildren<Text>(true);
            for (int i = 0; i < allTexts.Length; i++)
            {
                Text t = allTexts[i];
                if (t != null && t.transform.parent != null && t.transform.parent.name == "TestType")
                {
                    return t;
                }
            }
            //退一步：全场景找（父物体名为 TestType）
            Canvas[] canvases = FindObjectsOfType<Canvas>(true);
            foreach (Canvas c in canvases)
            {
                Text[] ts = c.GetComponentsInChildren<Text>(true);
                for (int i = 0; i < ts.Length; i++)
                {
                    Text t = ts[i];
                    if (t != null && t.transform.parent != null && t.transform.parent.name == "TestType")
                    {
                        return t;
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Any exception during the search is logged and treated as not found.
            Debug.LogWarning("[WindTunnel] 查找风洞测试名称文本失败: " + e.Message);
        }
        return null;
    }

    void Update()
    {

    }



    public void changeMaxImage(int index)
    {
        maxImage.gameObject.SetActive(true);
        maxImage.sprite = sprites[index];
    }


    public void Exit()
    {
        maxImage.gameObject.SetActive(false);
    }


    //初始化缩略图
    private void InitThumbnailItem()
    {
        // The network thumbnail is used only when a hangar flag is set and isFromEditor is false;
        // every other case falls through to the local screenshot.
        if (PlaneDataManager.Instance.isFromHanger || PlaneDataManager.Instance.isFromnNewHanger)
        {
            if (!PlaneDataManager.Instance.isFromEditor)
            {
                string serverPath = "";
                if (PlaneDataManager.Instance.isFromHanger)
                {
                    serverPath = "https://server.example/dev-api";
                }
                else
                {
                    // From the new hangar, thumbnailPath is used with no prefix.
                    serverPath = "";
                }

                print("serverpath:" + serverPath);
                // MyHangerScript.pageindex selects both the hangar entry and its name, so
                // HangerDatas and planeNames must line up.
                StartCoroutine(netManager.StartLoadTexture(serverPath + PlaneDataManager.Instance.HangerDatas[MyHangerScript.pageindex].thumbnailPath, (t) =>
                {
                    rawImage.texture = t;
                }));

                nameImage.gameObject.SetActive(true);
                nameText.text = PlaneDataManager.Instance.planeNames[MyHangerScript.pageindex];
                return;
            }
        }

        nameImage.gameObject.SetActive(false);
        string filePath = Application.streamingAssetsPath + "/Screenshot.png";
        byte[] bytes = File.ReadAllBytes(filePath);
        // LoadImage resizes the texture to the decoded image, so the 480x270 size is only a
        // starting value.
        Texture2D texture2D = new Texture2D(480, 270);
        if (texture2D.LoadImage(bytes))
        {
            rawImage.texture = texture2D;
        }
    }

    public void OnClickLeftArrow()
    {
        if (rulePageIndex > 0)
        {
            rulePageIndex--;
        }

        // All panels are hidden before the current one is shown, so exactly one stays active even
        // when the index did not move.
        for (int i = 0; i < rulesList.Count; i++)
        {
            rulesList[i].SetActive(false);
        }
        rulesList[rulePageIndex].SetActive(true);
    }

    public void OnClickRightArrow()
    {
        if (rulePageIndex < rulesList.Count - 1)
        {
            rulePageIndex++;
        }

        for (int i = 0; i < rulesList.Count; i++)
        {
            rulesList[i].SetActive(false);
        }
        rulesList[rulePageIndex].SetActive(true);
    }


    public void OnClickStartGame()
    {
        //先重新抓一次，确保进风洞场景前是当前选中的测试名称
        CaptureWindTunnelTestName();
        SceneLoader.Instance.LoadScene(SceneEnum.TestScene, GetImageIndexBySceneIndex(4));
    }


    public void OnClickCloseButton()
    {

        // isFromEditor takes precedence over the hangar flags; if no flag is set, the button does
        // nothing.
        if (PlaneDataManager.Instance.isFromEditor == true)
        {
            //如果是从编辑器来的，就返回到编辑器


            //标记返回编辑器
            PlaneDataManager.Instance.isBackToEditor = true;
            SceneLoader.Instance.LoadScene(SceneEnum.EditPlane, GetImageIndexBySceneIndex(2));
        }
        else
        {
            if (PlaneDataManager.Instance.isFromHanger == true)
            {
                SceneLoader.Instance.LoadScene(SceneEnum.MyHanger, GetImageIndexBySceneIndex(3));
            }
            else if (PlaneDataManager.Instance.isFromnNewHanger == true)
            {
                SceneLoader.Instance.LoadScene(SceneEnum.MyLocalHanger, GetImageIndexBySceneIndex(5));
            }

        }


    }

    private int GetImageIndexBySceneIndex(int sceneIndex)
    {
        // Maps the numbers passed by the callers to LoadScene's second argument: 3 and 5 both give
        // 2, 4 gives 3, and unlisted values give 0.
        switch (sceneIndex)
        {
            case 0:
            case 1:
                return 0;
            case 2:
                return 1;
            case 3:
            case 5:
                return 2;
            case 4:
                return 3;
            default:
                return 0;
        }
    }

}
