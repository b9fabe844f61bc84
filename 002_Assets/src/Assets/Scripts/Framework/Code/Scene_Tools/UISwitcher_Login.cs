/*
 * Login-scene UI switcher: when SceneRecorder calls InitContent, it reveals the login UI that
 * matches StaticHolder.projectEnum. Each mode finds its canvas by object name, makes it visible
 * and interactive, and returns, so only the first matching branch takes effect. A mode that
 * matches no branch changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISwitcher_Login : UISwitcher
{
    public string uuidPath = "";
    public GameObject departmentModeObj;
    void Start()
    {
        StaticHolder.isDownLoadedPlane = false;
    }

    // Update is called once per frame
    void Update()
    {

    }
    public override void InitContent()
    {
        base.InitContent();
        if(StaticHolder.projectEnum==ProjectEnum.isAppleMode||
            StaticHolder.projectEnum==ProjectEnum.isManageMode)
        {
            CanvasGroup cv = GameObject.Find("飞机智造Pro").GetComponent<CanvasGroup>();
            GameObject.Find("飞机智造Pro").transform.Find("LoginPanels").gameObject.SetActive(true);
            cv.alpha = 1;
            cv.interactable = true;
            cv.blocksRaycasts = true;
            return;
        }
        if(StaticHolder.projectEnum == ProjectEnum.isServer)
        {
            CanvasGroup cgg = GameObject.Find("飞机智造").GetComponent<CanvasGroup>();
            cgg.alpha = 1;
            cgg.interactable = true;
            cgg.blocksRaycasts = true;
            // Server mode also copies the SN code from USBdog.instance into the input field, ready
            // for the user to press login.
            cgg.GetComponent<UsbLoginComponent>().InputSNCode();
            return;
        }
        if(StaticHolder.projectEnum == ProjectEnum.isDepartmentMode||StaticHolder.projectEnum == ProjectEnum.isProDLC)
        {
            // departmentModeObj must be assigned in the inspector, or this throws before the
            // canvas is shown.
            departmentModeObj.SetActive(true);
            CanvasGroup cgg = GameObject.Find("竞赛模拟").GetComponent<CanvasGroup>();
            cgg.alpha = 1;
            cgg.interactable = true;
            cgg.blocksRaycasts = true;
            return;
        }
        if(StaticHolder.projectEnum == ProjectEnum.isPersonal)
        {
            GameObject.Find("飞机智造Pro").transform.Find("LoginPanels").gameObject.SetActive(true);
            return;
        }
      
    }


}
