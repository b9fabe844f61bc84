/*
 * Validates a form made of InputFieldType rows, marking each row red or normal and setting its
 * isFinish flag, then enabling the finish button only once the rows are done. UI events call
 * CheckInputFieldLimit with a row index. That method picks one check from the row's flags (mobile,
 * username, password, confirmation, or plain length) and ends by calling CheckFinish. The username
 * check also posts the name through NetworkManager, and one second later ReturnRepeatName reads
 * the static isRepeatName flag to mark row 1. Update re-runs CheckFinish every five seconds, and
 * the agreement toggle re-runs it when clicked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;
using System.Text.RegularExpressions;

public class CheckInputField : MonoBehaviour
{
    public GameObject finishButton;
    /// <summary>
    /// Rows are addressed by index from UI callbacks. ReturnRepeatName treats row 1 as the username
    /// row, and CheckFinish skips row 0.
    /// </summary>
    public List <InputFieldType> inputFieldsList=new List<InputFieldType>();
    /// <summary>
    /// Start replaces this with the first NetworkManager found in the scene, overwriting any
    /// inspector value. VerifyUserName and the password check both read it, so they need Start to
    /// have run.
    /// </summary>
    public NetworkManager netCeShi;
    /// <summary>
    /// Holds the last username that passed the length and not-all-digits check. VerifyUserName
    /// sends nothing while it is empty or shorter than 8 characters.
    /// </summary>
    private string userName = "";
    /// <summary>
    /// Static, so all instances share it. ReturnRepeatName reads it, but no code in this class
    /// writes it.
    /// </summary>
    public static bool isRepeatName = false;
    private float checkRepeatNameTime;

    public Sprite redSprite;
    public Sprite normalSprite;
    public GameObject agreePanel;

    /// <summary>
    /// Optional: when null, CheckFinish enables the button without requiring any agreement.
    /// </summary>
    public Toggle agreeToggle;
    /// <summary>
    /// Accumulates frame time so that Update calls CheckFinish about every five seconds.
    /// </summary>
    private float checkFinishTime; 

    
    // Start is called before the first frame update
    void Start()
    {
        netCeShi = FindObjectOfType<NetworkManager>();
    }

    private void OnEnable()
    {
        // Each time the object is enabled, the button starts disabled with grey label text. This
        // expects child 0 of the button to have a legacy UI Text component.
        if (finishButton!=null)
        {
            finishButton.GetComponent<Button>().interactable=false;

            if (finishButton.transform.childCount>0)
            {
                finishButton.transform.GetChild(0).GetComponent<Text>().color = new Color(0.5f,0.5f,0.5f,1);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        checkFinishTime += Time.deltaTime;

        // Polling picks up isFinish changes made after the last CheckFinish, such as the username
        // result that ReturnRepeatName sets one second after the edit. At worst the button lags by
        // five seconds.
        if (checkFinishTime > 5)
        {
            checkFinishTime = 0;
            CheckFinish();
        }
        
    }

    //打开同意服务协议
    public void OpenAgreePanel()
    {
        agreePanel.SetActive(true);
    }

    //关闭同意服务协议
    public void CancelAgreePanel()
    {
        agreePanel.SetActive(false);
    }

    //勾选了同意服务协议
    public void OnClickAgreePanelToggle(bool isTrue)
    {
        // The isTrue argument is ignored; CheckFinish reads agreeToggle.isOn itself.
        CheckFinish();
    }
    
    //验证用户名是否重复
    public void VerifyUserName()
    {
        print("VerifyUserName");
        // Requires at least 8 characters even if the row's minLimit is lower. Shorter names send
        // no request, yet the ReturnRepeatName call scheduled by CheckInputFieldLimit still runs
        // on the current flag.
        if (userName!="" && userName.ToCharArray().Length>=8)
        {
            WWWForm form = new WWWForm();
            form.AddField("userName", userName);

            // The endpoint depends on version: 0 uses Adress.EditorProfessional_verifyUserName, 1
            // or 2 use Adress.EditorPersonal_verifyUserName, and any other value sends no request.
            if (netCeShi.version==0)
            {
                StartCoroutine(netCeShi.Get(Adress.EditorProfessional_verifyUserName, form));

            }
            else if(netCeShi.version == 2 || netCeShi.version == 1)
            {
                StartCoroutine(netCeShi.Get(Adress.EditorPersonal_verifyUserName, form));
            }
        }
    }

    //输入正确后去掉红色状态
    public void ClearrRed(int i)
    {
        // Resets only the visuals and leaves isFinish as it was, so the button state does not
        // change.
        inputFieldsList[i].inputField.image.sprite = normalSprite;
        inputFieldsList[i].redPrompt.SetActive(false);
        inputFieldsList[i].promptText.text = "";
    }

    //用户名重复返回
    public void ReturnRepeatName()
    {
        // Always writes row 1, whichever row triggered the check, and this is where the username
        // row's isFinish is set.
        if (isRepeatName)
        {
            inputFieldsList[1].inputField.image.sprite = redSprite;
            inputFieldsList[1].redPrompt.SetActive(true);
            inputFieldsList[1].isFinish = false;
            inputFieldsList[1].promptText.text = "用户名已被使用";
        }
        else
        {
            inputFieldsList[1].inputField.image.sprite = normalSprite;
            inputFieldsList[1].redPrompt.SetActive(false);
            inputFieldsList[1].isFinish = true;
            inputFieldsList[1].promptText.text = "";
        }
    }

    //判断输入框内东西是否合法
    public void CheckInputFieldLimit(int i)
    {
        print("CheckInputFieldLimit");
        // Only the first matching flag applies, in the order mobile, username, password,
        // confirmation. Rows with none of these flags get the plain length check at the end.
        if (inputFieldsList[i].isMobile)
        {
            print("inputFieldsList[i].isMobile");
            if (CheckMobileNumber(inputFieldsList[i].inputField.text))
            {
                inputFieldsList[i].inputField.image.sprite = normalSprite;
                inputFieldsList[i].redPrompt.SetActive(false);
                inputFieldsList[i].isFinish = true;
                inputFieldsList[i].promptText.text = "";
            }
            else
            {
                inputFieldsList[i].inputField.image.sprite = redSprite;
                inputFieldsList[i].redPrompt.SetActive(true);
                inputFieldsList[i].isFinish = false;
                inputFieldsList[i].promptText.text = "这可不是手机号";
            }
            
        }
        else if (inputFieldsList[i].isGetUser)
        {
            // Passes when the length lies in [minLimit, maxLimit] and the text is not all digits.
            // With limits 8 and 20, "abc12345" passes and "12345678" fails.
            if (inputFieldsList[i].inputField.text.ToCharArray().Length >= inputFieldsList[i].minLimit && inputFieldsList[i].inputField.text.ToCharArray().Length <= inputFieldsList[i].maxLimit && !CheckOnlyNumber(inputFieldsList[i].inputField.text))
            {
                if (inputFieldsList[i].inputField!=null)
                {
                    userName = inputFieldsList[i].inputField.text;
                }

                // On a pass, this branch does not set isFinish itself. ReturnRepeatName does that
                // one second later, so the CheckFinish call at the end of this method still sees
                // the old value.
                VerifyUserName();
                Invoke("ReturnRepeatName",1);
            }
            else
            {
                inputFieldsList[i].inputField.image.sprite = redSprite;
                inputFieldsList[i].redPrompt.SetActive(true);
                inputFieldsList[i].isFinish = false;
                inputFieldsList[i].promptText.text = "新名称8-20位英文字母或数字，不能是纯数字";
            }
        }
        else if (inputFieldsList[i].isPassword)
        {
            if (inputFieldsList[i].inputField.text.ToCharArray().Length >= inputFieldsList[i].minLimit && inputFieldsList[i].inputField.text.ToCharArray().Length <= inputFieldsList[i].maxLimit)
            {
                // The password row must equal the password of netCeShi.loginuser, not just fit the
                // length limits.
                if (inputFieldsList[i].inputField.text==netCeShi.loginuser.password)
                {
                    inputFieldsList[i].inputField.image.sprite = normalSprite;
                    inputFieldsList[i].redPrompt.SetActive(false); 
                    inputFieldsList[i].isFinish = true;
                    inputFieldsList[i].promptText.text = "";
                }
                else
                {
                    inputFieldsList[i].inputField.image.sprite = redSprite;
                    inputFieldsList[i].redPrompt.SetActive(true);
                    inputFieldsList[i].isFinish = false;
                    inputFieldsList[i].promptText.text = "密码与激活码不一致";
                }
            }
            else
            {
                inputFieldsList[i].inputField.image.sprite = redSprite;
                inputFieldsList[i].redPrompt.SetActive(true);
                inputFieldsList[i].isFinish = false; 
                inputFieldsList[i].promptText.text = "密码由8-20位英文字母或数字组成";
            }
        }
        else if (inputFieldsList[i].isAgree)
        {
            if (inputFieldsList[i].inputField.text.ToCharArray().Length >= inputFieldsList[i].minLimit && inputFieldsList[i].inputField.text.ToCharArray().Length <= inputFieldsList[i].maxLimit)
            {
                // The confirmation row is compared with the text of its isAgreeInputField, the row
                // it must repeat.
                if (inputFieldsList[i].inputField.text!= inputFieldsList[i].isAgreeInputField.text)
                {
                    inputFieldsList[i].inputField.image.sprite = redSprite;
                    inputFieldsList[i].redPrompt.SetActive(true);
                    inputFieldsList[i].isFinish = false;
                    inputFieldsList[i].promptText.text = "与原密码不一致";
                }
                else
                {
                    inputFieldsList[i].inputField.image.sprite = normalSprite;
                    inputFieldsList[i].redPrompt.SetActive(false); 
                    inputFieldsList[i].isFinish = true;
                    inputFieldsList[i].promptText.text = "";
                }
            }
            else
            {
                inputFieldsList[i].inputField.image.sprite = redSprite;
                inputFieldsList[i].redPrompt.SetActive(true);
                inputFieldsList[i].isFinish = false;
                inputFieldsList[i].promptText.text = "密码由8-20位英文字母或数字组成";
            }
        } 
        else if (inputFieldsList[i].inputField.text.ToCharArray().Length >= inputFieldsList[i].minLimit && inputFieldsList[i].inputField.text.ToCharArray().Length <= inputFieldsList[i].maxLimit)
        {
            inputFieldsList[i].inputField.image.sprite = normalSprite;
            inputFieldsList[i].redPrompt.SetActive(false);
            inputFieldsList[i].isFinish = true;
            inputFieldsList[i].promptText.text = "";
        }
        else
        {
            inputFieldsList[i].inputField.image.sprite = redSprite;
            inputFieldsList[i].redPrompt.SetActive(true);
            inputFieldsList[i].isFinish = false; 
            inputFieldsList[i].promptText.text = "密码由8-20位英文字母或数字组成";
        }
        // Runs after every branch so the button reflects the row just checked.
        CheckFinish();
    }

    //判断是否都填写了
    public void CheckFinish()
    {
        // Starts at index 1, so row 0's isFinish plays no part. The loop breaks on the first
        // unfinished row, or when a toggle exists and is off; otherwise each finished row
        // re-enables the button. The button therefore ends enabled only when rows 1 to Count-1 are
        // all finished. With fewer than two rows the loop never runs and the button is left as it
        // was.
        for (int i = 1; i < inputFieldsList.Count; i++)
        {
            if (inputFieldsList[i].isFinish)
            {
                if (agreeToggle!=null)
                {
                    if (agreeToggle.isOn)
                    {
                        finishButton.GetComponent<Button>().interactable = true;

                        if (finishButton.transform.childCount > 0)
                        {
                            finishButton.transform.GetChild(0).GetComponent<Text>().color = new Color(1, 1, 1, 1);
                        }
                    }
                    else
                    {
                        finishButton.GetComponent<Button>().interactable = false;

                        if (finishButton.transform.childCount > 0)
                        {
                            finishButton.transform.GetChild(0).GetComponent<Text>().color = new Color(0.5f, 0.5f, 0.5f, 1);
                        }
                        break;
                    }
                }
                else
                {
                    finishButton.GetComponent<Button>().interactable = true;

                    if (finishButton.transform.childCount > 0)
                    {
                        finishButton.transform.GetChild(0).GetComponent<Text>().color = new Color(1, 1, 1, 1);
                    }
                }
                
            }
            else
            {
                finishButton.GetComponent<Button>().interactable = false;

                if (finishButton.transform.childCount > 0)
                {
                    finishButton.transform.GetChild(0).GetComponent<Text>().color =new Color(0.5f,0.5f,0.5f,1);
                }
                break;
            }
        }
    }

    //判断输入的是否全是数字
    public bool CheckOnlyNumber(string s)
    {
        char[] chars = s.ToCharArray();

        for (int i = 0; i < chars.Length; i++)
        {
            // 48 to 57 are the ASCII codes of '0' to '9'. An empty string returns true because the
            // loop never runs.
            if (chars[i]<48|| chars[i] > 57)
            {
                return false;
            }
        }

        return true;
    }

    //判断手机号格式是否正确
    public bool CheckMobileNumber(string s)
    {
        // Together the three patterns accept 11 digits starting with 1, where the second digit is
        // 3, 4, 5, 7, 8 or 9 with any third digit, or the second digit is 6 and the third is 0, 1,
        // 2, 5 or 6. For example, 13800000000 matches the second alternative of regex2, while
        // 16300000000 and the 10-digit 1380000000 both fail. The Regex objects are rebuilt on
        // every call.
        Regex  regex = new Regex("^1[345789][01379]\\d{8}$");
        Regex regex1 = new Regex("^1[345678][01256]\\d{8}$");
        Regex regex2 = new Regex("^(134[012345678]\\d{7}|1[345789][0123456789]\\d{8})$");
        if (regex.IsMatch(s)|| regex1.IsMatch(s)|| regex2.IsMatch(s))
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
