/*
 * Runs a key check through an ISoftKey implementation at startup and again roughly every ten
 * seconds. On success it hides the message canvas. On failure it shows a message and quits three
 * seconds later. Start makes the newest instance the static singleton and keeps it across scene
 * loads. checkUSBDog picks the implementation from version, and on success stores the first 16
 * characters of the chip ID in SNCode.
 */
using UnityEngine;
using UnityEngine.UI;
using WindowsApplication1;

public class USBdog : MonoBehaviour
{
    /// <summary>
    /// Latch so that the check runs once per ten-second boundary, not on every fixed step while the
    /// remainder stays 0.
    /// </summary>
    private bool ischecked;
    public GameObject UIobj;
    private Text msgUItext;
    public static USBdog instance;
    public string SNCode = "1234";

    public int version;
    void Awake()
    {
     
    }
    private void Start()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // A later instance destroys the earlier one's GameObject and takes its place, so the
            // newest copy wins.
            Destroy(instance.gameObject);
            instance = this;
        }
        DontDestroyOnLoad(this);
        // Requires a Canvas/Text child; without it Find returns null and this line throws.
        msgUItext = transform.Find("Canvas/Text").GetComponent<Text>();
        UIobj = transform.Find("Canvas").gameObject;
        checkUSBDog();
    }
    private void FixedUpdate()
    {
        // Whole seconds since startup modulo 10, e.g. 20.7 becomes 20 and then 0, which triggers a
        // check.
        int time = (int)Time.realtimeSinceStartup % 10;
        if (time == 0 && !ischecked)
        {
            ischecked = true;
            checkUSBDog();
        }
        else if (time != 0 && ischecked)
        {
            ischecked = false;
        }


    }
    public void checkUSBDog()
    {
        ISoftKey softKey;
        // Versions 1 and 2 create the same type; any other value besides 0 uses
        // SoftKey_CreativePlane.
        if(version == 0)
        {
            softKey = new WindowsApplication1.SoftKey();
        }
        else if (version == 1)
        {
            softKey = new WindowsApplication1.SoftKey_Personal();
        }
        else if (version == 2)
        {
            softKey = new WindowsApplication1.SoftKey_Personal();
        }
        else
        {
            softKey = new WindowsApplication1.SoftKey_CreativePlane();
        }
        int result1;
        string decString = "";
        result1 = softKey.CheckKeyByEncstring(ref decString);
        // Only 0 is success; 1 and every other code show a message and schedule quit.
        if (result1 == 0)
        {
            string ChipID = "";
            {
                softKey.GetChipID(ref ChipID, decString);
                SNCode = ChipID;
                // Substring throws if the chip ID is shorter than 16 characters.
                SNCode = SNCode.Substring(0, 16);
            }
            UIobj.SetActive(false);
        }
        else if (result1 == 1)
        {
            UIobj.SetActive(true);
            msgUItext.text = "加密锁函数错误";
            Invoke("quit", 3f);
        }
        else
        {
            UIobj.SetActive(true);
            msgUItext.text = "无加密锁\r\n即将退出";
            Invoke("quit", 3f);
        }
    }
    private void quit()
    {
        {
            Application.Quit();
        }

    }
}
