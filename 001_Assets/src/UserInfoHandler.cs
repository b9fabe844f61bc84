using UnityEngine;
using UnityEngine.UI;
using TexDrawLib;

public class UserInfoHandler : MonoBehaviour
{
    Button copyBtn;
    Text contentText;
    TEXDraw contentTextDraw;

    // Start is called before the first frame update
    void Start()
    {
        copyBtn = transform.Find("CopyBtn").GetComponent<Button>();
        contentText = transform.Find("Info-User-Base/Text").GetComponent<Text>();
        contentTextDraw = transform.Find("Info-User-Base/TEXDraw").GetComponent<TEXDraw>();
        copyBtn.onClick.AddListener(CopyContent);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void CopyContent(){
        ClipboardHelper.CopyToClipboard(contentText.text);
    }
}
