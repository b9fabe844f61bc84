/*
 * Main-page UI switcher: InitContent shows the canvas for the current project mode, and OriginBack
 * shows the canvas cached in cg again. In the Apple, manage and server modes it also fires
 * CallFunc, which waits 100 ms and then asks FunctionCenter to initialise the base and pro pages.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class UISwitcher_MainPage : UISwitcher
{
    public Text titleText;

    private CanvasGroup cg;
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
    public override void InitContent()
    {
        base.InitContent();
        if(StaticHolder.projectEnum == ProjectEnum.isAppleMode || StaticHolder.projectEnum == ProjectEnum.isManageMode)
        {
            // When isBuilding is true, the canvas is left as it is and cg is not set here.
            if(StaticHolder.isBuilding == false)
            {
                cg = GameObject.Find("飞机智造Pro").GetComponent<CanvasGroup>();
                cg.transform.GetChild(0).gameObject.SetActive(true);
                cg.alpha = 1;
                cg.interactable = true;
                cg.blocksRaycasts = true;
                CallFunc();
            }
            return;
        }
        if(StaticHolder.projectEnum == ProjectEnum.isServer)
        {
            print("StaticHolder.projectEnum == ProjectEnum.isServer");
            if(StaticHolder.isBuilding == false)
            {
                cg = GameObject.Find("飞机智造").GetComponent<CanvasGroup>();
                cg.transform.GetChild(0).gameObject.SetActive(true);
                cg.alpha = 1;
                cg.interactable = true;
                cg.blocksRaycasts = true;
                CallFunc();
            }
            return;
        }
        if(StaticHolder.projectEnum == ProjectEnum.isDepartmentMode || StaticHolder.projectEnum == ProjectEnum.isProDLC)
        {
            return;
        }
        if(StaticHolder.projectEnum == ProjectEnum.isPersonal)
        {
            // Personal mode only sets the title text, so titleText must be assigned in the
            // inspector.
            titleText.text = "飞机智造";
            return;
        }


    }

    public void OriginBack()
    {
        print("OriginBack");
        // With no cached canvas, it falls back to the full mode check. Otherwise it shows the
        // cached canvas again and resets versionState to -1, and CallFunc does not run again.
        if(cg == null)//这里兼容从2D界面返回的设置
        {
            InitContent();
            return;
        }
        print("cg!=null");
       
        cg.transform.GetChild(0).gameObject.SetActive(true);
        cg.alpha = 1;
        cg.interactable = true;
        cg.blocksRaycasts = true;
        StaticHolder.versionState = -1;
    }
    /// <summary>
    /// 延迟100毫秒执行，保证cg的逻辑执行完，能找到cg
    /// </summary>
    private async UniTask CallFunc()
    {
        await UniTask.Delay(100);
        FunctionCenter.Instance.OnInitBaseAndProPage();
    }
}
