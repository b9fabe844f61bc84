/*
 * A Unity component on a chat message item that replays its text with a typewriter effect and
 * copies it to the clipboard. Start finds the child buttons, both text components and the parent
 * rect, then wires the copy and refresh clicks. Refresh runs a coroutine that clears both texts
 * and adds one character every 0.02 seconds. At each step it regrows this item's height and shifts
 * the parent by the same amount. While it runs, GlobalSetting.Locked is set and both buttons are
 * disabled; at the end it re-enables them and calls DialogueManager.Instance.UnLock.
 */
using System.Collections;
using System.Collections.Generic;
using TexDrawLib;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class SmallChatInfoHandle : MonoBehaviour
{
    private Button                  copyBtn;
    private Button                  refreshBtn;
    
    
    private Text                    contentText;
    private TEXDraw                 contentTextDraw;
    private string                  contentStr;

    private RectTransform           loadLLMInfo;            // loadllm物体
    private RectTransform           content;                // 内容

    private DialogueSmallChatPanelController scpController;


    private void Start() 
    {
        copyBtn = transform.Find("CopyBtn").GetComponent<Button>();
        refreshBtn = transform.Find("RefreshBtn").GetComponent<Button>();
        contentText = transform.Find("Base/Text").GetComponent<Text>();
        contentTextDraw = transform.Find("Base/TEXDraw").GetComponent<TEXDraw>();
        // loadLLMInfo is this item's own rect, and content is its parent's rect, whose height
        // AdjustContentHeight recomputes.
        loadLLMInfo = GetComponent<RectTransform>();
        content = transform.parent.GetComponent<RectTransform>();
        
        scpController = DialogueSmallChatPanelController.Instance;

        copyBtn.onClick.AddListener(CopyContent);
        refreshBtn.onClick.AddListener(RefreshContent);
    }

    private void Update() 
    {
    }


    private void RefreshContent() 
    {
        // A refresh is refused with a tip while any locked operation is running.
        if (GlobalSetting.Locked)
        {
            DialogueManager.Instance.ShowTip("请稍后操作");
            return;
        }
        
        // The text is captured before the coroutine clears both components, since otherwise it
        // would be lost.
        contentStr = contentTextDraw.text;

        StartCoroutine(TypewriterEffect());
    }
    /// <summary>
    /// 重新进行内容的打字机效果
    /// </summary>
    /// <returns></returns>
    private IEnumerator TypewriterEffect() 
    {
        GlobalSetting.Locked = true;
        copyBtn.interactable = false;
        refreshBtn.interactable = false;
        
        contentText.text = "";
        contentTextDraw.text = "";
        
        
        float timer = 0;

        float previousHeight = loadLLMInfo.sizeDelta.y;
        float orginWidth = loadLLMInfo.sizeDelta.x;

        foreach (char c in contentStr) 
        {
            contentText.text += c.ToString();
            contentTextDraw.text += c.ToString();
            
            Vector2 sizeDelta = new Vector2(contentText.preferredWidth, contentTextDraw.GetComponent<RectTransform>().sizeDelta.y);
            
            sizeDelta.x = Mathf.Min(sizeDelta.x + scpController.LLMMsgBoxAdd.x, scpController.LLMMsgXMax);
            sizeDelta.x = orginWidth;
            // The height follows the TEXDraw rect plus the controller's LLMMsgBoxAdd.y padding.
            sizeDelta.y = sizeDelta.y + scpController.LLMMsgBoxAdd.y;
            
            loadLLMInfo.sizeDelta = sizeDelta;
            
            float currentHeight = loadLLMInfo.sizeDelta.y;
            
            // If the item grows from 100 to 120, content's anchored y rises by 20.
            float height = currentHeight - previousHeight;

            previousHeight = loadLLMInfo.sizeDelta.y;
            
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, content.anchoredPosition.y + height);

            // On each resume the timer adds that frame's delta, so the parent is resized about
            // once per second.
            timer += Time.deltaTime;
            if (timer >= 1) 
            {
                AdjustContentHeight();
                timer = 0;
            }

            yield return new WaitForSeconds(0.02f);
        }
        
        // A final resize makes the parent fit the completed text.
        AdjustContentHeight();
        
        copyBtn.interactable = true;
        refreshBtn.interactable = true;

        DialogueManager.Instance.UnLock();
    }

    /// <summary>
    /// 调整content的大小，让内容显示全
    /// </summary>
    private void AdjustContentHeight()
    {
        float totalHeight = 0;
        // Only direct children are summed, and an empty parent gets height 0.
        foreach (RectTransform child in content)
        {
            totalHeight += child.sizeDelta.y;
        }
        
        content.sizeDelta = new Vector2(content.sizeDelta.x, totalHeight);
    }

    /// <summary>
    /// 复制字符串
    /// </summary>
    private void CopyContent()
    {
        // Pressed mid-animation, this copies only the characters shown so far.
        ClipboardHelper.CopyToClipboard(contentText.text);
    }
}
