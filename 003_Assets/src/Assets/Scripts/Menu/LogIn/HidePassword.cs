/*
 * Switches an InputField between masked and plain text when the Button on this object is clicked,
 * tinting the button grey for masked and cyan for plain. Start wires the click only when both the
 * Button and inputField exist; each click hands the field's current contentType to
 * ChangePasswordState.
 */
using UnityEngine;
using UnityEngine.UI;

// 隐藏/显示密码工具
public class HidePassword : MonoBehaviour
{
    public InputField inputField;
    private Button button;

    void Start()
    {
        // 获取挂载该脚本的按钮
        if (GetComponent<Button>() != null && inputField != null)
        {
            button = GetComponent<Button>();
            // 添加监听
            button.onClick.AddListener(() =>
            {
                ChangePasswordState(inputField.contentType);
            });
            // 按钮隐藏状态
            button.GetComponent<Image>().color = new Color(0.66f, 0.66f, 0.66f, 1f);
        }
    }

    void Update()
    {
      
    }

    public void ChangePasswordState(InputField.ContentType type)
    {
        if (inputField != null)
        {
           
            // Only Password and Standard are swapped; any other content type stays as it is,
            // though the field is still refocused.
            if (type == InputField.ContentType.Password)
            {
                // 设置为显示
                inputField.contentType = InputField.ContentType.Standard;
             
                if (button != null)
                {
                    // 设置为蓝色按钮
                    button.GetComponent<Image>().color = new Color(0f, 0.9f, 1f, 1f);
                }
            }
            else if (type == InputField.ContentType.Standard)
            {
                // 设置为隐藏
                inputField.contentType = InputField.ContentType.Password;
     
                if (button != null)
                {
                    // 设置为灰色按钮
                    button.GetComponent<Image>().color = new Color(0.66f, 0.66f, 0.66f, 1f);
                }
            }
            inputField.ActivateInputField();
        }
    }
}
