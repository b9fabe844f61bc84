/*
 * Handles SN-code login. The button posts the typed SN code, with the stored version name, as a
 * JSON body. The callback copies the reply into StaticHolder and FunctionCenter. A tip panel shows
 * the server message or a failure text and hides one second later. InputSNCode can fill the field
 * in advance from USBdog.
 */
using Best.HTTP;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class UsbLoginComponent : MonoBehaviour
{
    public InputField Input_SNCode;
    public Button Btn_Login;
    public GameObject Tip;
    public Text TipText;
    private void Start()
    {
        Btn_Login.onClick.AddListener(Login);
    }

    void Update()
    {

    }

    private void OnDestroy()
    {
    }

    public void InputSNCode()
    {
        Input_SNCode.text = USBdog.instance.SNCode;
    }

    private void Login()
    {
        SNUser temp = new SNUser();
        temp.username = Input_SNCode.text;
        temp.code = StaticHolder.versionName;
        // The request carries a usertype client header and a JSON body built from the SNUser
        // fields; LoginCallback handles the reply once the request ends.
        var request = HTTPRequest.CreatePost(Adress.EditorProfessional_login, LoginCallback);
        request.AddHeader("Content-Type", "application/json");
        request.AddHeader("usertype", "client");
        request.UploadSettings.UploadStream = new Best.HTTP.Request.Upload.JSonDataStream<SNUser>(temp);
        request.Send();
    }

    private void LoginCallback(HTTPRequest req, HTTPResponse resp)
    {
        Debug.Log("LoginCallback");
        // Only a Finished request with status 200 is parsed; any other status or request state
        // shows the same failure tip.
        if(req.State == HTTPRequestStates.Finished)
        {
            HTTPResponse data = req.Response;
            if(data.StatusCode == 200)
            {
                string json = data.DataAsText;


                JsonData item = JsonMapper.ToObject(json);
                TipText.text = item["msg"].ToString();
                Tip.SetActive(true);

                StaticHolder.isOpenCheckState = true;//此处是手动输入

                StaticHolder.token = item["token"].ToString();
                StaticHolder.userName = item["user"]["userName"].ToString();

                // A non-numeric userId makes int.Parse throw at this point, after the tip, token
                // and userName are already set, and before userID and the later fields are set.
                StaticHolder.userID = int.Parse(item["user"]["userId"].ToString());
                StaticHolder.serviceStatus = (item["user"]["serviceStatus"].ToString());
                StaticHolder.advancedStatus = (item["user"]["advancedStatus"].ToString());
                StaticHolder.realName = (item["user"]["realName"].ToString());
                Debug.Log("StaticHolder.token:" + StaticHolder.userID.ToString());

                FunctionCenter.Instance.OnUpdateUserInfo(item["token"].ToString(), item["user"]["realName"].ToString(), item["user"]["userName"].ToString());

                // Invoke finds HideTip by its name, so renaming that method stops the tip from
                // hiding.
                Invoke("HideTip", 1f);

            }
            else
            {
                TipText.text = "登录请求失败";
                Tip.SetActive(true);
                Invoke("HideTip", 1f);
            }
        }
        else
        {
            Debug.LogError("LoginCallback error:" + req.Exception);
            TipText.text = "登录请求失败";
            Tip.SetActive(true);
            Invoke("HideTip", 1f);
        }
    }

    public void ExitApplication()
    {
        Application.Quit();
    }

    private void HideTip()
    {
        Tip.SetActive(false);
    }
}
