/*
 * Builds the chat transcript inside a scrolling `content` RectTransform. Each user message or LLM
 * reply is instantiated from a prefab, placed below the earlier children by summing their heights,
 * and resized to fit its text. `GenerateDefaultLLMInfo` adds a placeholder bubble and stores its
 * RectTransform and Text in fields, and `TypewriterLLMInfo` later fills that same bubble, so the
 * placeholder must exist first. `loadLLMTextDraw` is shared by both bubble kinds: `InstPreafab`
 * overwrites it on every instantiation, so it always points at the newest bubble's TEXDraw. After
 * each layout change `AdjustContentHeight` resizes `content` and scrolls to the bottom, and the
 * typewriter path ends by releasing `DialogueManager`'s lock.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TexDrawLib;

namespace Tea
{
    /// <summary>
    /// TTS聊天信息管理类
    /// 负责管理聊天界面中的信息展示,包括用户输入和AI响应的显示
    /// </summary>
    public class Tea_TTS_ChatInfos : MonoBehaviour
    {

        /// <summary>
        /// LLM信息预制体
        /// </summary>
        public GameObject prefab_Info_LLM;

        /// <summary>
        /// 用户信息预制体
        /// </summary>
        public GameObject prefab_Info_User;

        /// <summary>
        /// 内容容器
        /// </summary>
        public RectTransform content;
        /// <summary>
        /// 用于定位LLM信息的位置
        /// </summary>
        private RectTransform loadLLMInfo;

        /// <summary>
        /// 用于加载过程表现的文本组件，处理时间中显示
        /// </summary>
        private Text loadLLMText;

        /// <summary>
        /// 打字机加载过程表现的文本组件, 加载完成时显示
        /// </summary>
        private TEXDraw loadLLMTextDraw;

        /// <summary>
        /// Padding added to the LLM Text's preferred size: y is added to the height on every
        /// typewriter step, and `ResizeParent` reads it through `Instance`.
        /// </summary>
        public Vector2 LLMInfoAdd;

        /// <summary>
        /// Upper limit on LLM bubble width; `InstPreafab` also caps the starting width of every new
        /// bubble with it, user bubbles included.
        /// </summary>
        public float LLMInfoXMax;

        /// <summary>
        /// Padding for user bubbles: x is added to the text width before the `UserInfoXMax` cap,
        /// and y is added to the height.
        /// </summary>
        public Vector2 UserInfoAdd;

        /// <summary>
        /// Width a user bubble is clamped to; reaching it switches the text to left alignment.
        /// </summary>
        public float UserInfoXMax;

        /// <summary>
        /// Assigned in `Awake`; if several instances exist, the last one to wake is the one
        /// referenced here.
        /// </summary>
        public static Tea_TTS_ChatInfos Instance;

        private void Awake()
        {
            // `ResizeParent` reads `LLMInfoAdd` through this reference rather than through `this`.
            Instance = this;
        }
        /// <summary>
        /// Runs every frame: while the big chat panel's parent is inactive, it stops every
        /// coroutine on this component (typewriter and resizes) and calls `UnLock` again on each
        /// such frame.
        /// </summary>
        private void Update()
        {
            //当主UI收起或为左侧栏
            if (!DialogueManager.Instance.GetComponent<DialogueUIController>().BigChatPanel.transform.parent.gameObject.activeInHierarchy)
            {
                //提前终止锁死
                StopAllCoroutines();
                DialogueManager.Instance.UnLock();
            }
        }


        /// <summary>
        /// 生成用户信息
        /// </summary>
        public void GenerateUserInfo(string message)
        {
            // The offset is taken before instantiating, so it covers only the existing children,
            // and the new bubble is placed directly below them at a negative y.
            float offset = CalculateOffset();
            InstPreafab(prefab_Info_User, out RectTransform info, out Text text, message);
            info.anchoredPosition = new Vector2(info.anchoredPosition.x, -offset);


            // If the text is already taller than the box at its starting width, the width jumps to
            // `UserInfoXMax`.
            if (text.preferredHeight > info.sizeDelta.y)
            {
                info.sizeDelta = new Vector2(UserInfoXMax, info.sizeDelta.y);
            }
            Vector2 newSize = new Vector2(info.sizeDelta.x, text.preferredHeight + UserInfoAdd.y);
            // For example, with width 300, `UserInfoAdd.x` 40 and `UserInfoXMax` 500, the result
            // is 340, so the text stays right aligned; a width of 480 gives 500, which is capped,
            // so the text becomes left aligned.
            newSize.x = Mathf.Min(newSize.x + UserInfoAdd.x, UserInfoXMax);
            if (newSize.x == UserInfoXMax)
            {
                //固定宽度时为了居左
                text.alignment = TextAnchor.UpperLeft;
                // At this point `loadLLMTextDraw` is the TEXDraw that `InstPreafab` just found in
                // the new user bubble.
                loadLLMTextDraw.alignment = new Vector2(0, 1);
            }
            else
            {
                //不固定时为了居右
                text.alignment = TextAnchor.UpperRight;
                loadLLMTextDraw.alignment = new Vector2(1, 0.5f);
            }
            // Final sizing happens one frame later; the coroutine measures from the Text's
            // `preferredWidth` instead of the current box width.
            StartCoroutine(AdjustHeightAfterFrame(info, text));
        }

        private IEnumerator AdjustHeightAfterFrame(RectTransform info, Text text)
        {
            // 等待一帧
            yield return null;

            if (text.preferredHeight > info.sizeDelta.y)
            {
                info.sizeDelta = new Vector2(UserInfoXMax, info.sizeDelta.y);
            }

            // For example, a `preferredWidth` of 200 plus `UserInfoAdd.x` 40 gives 240, under a
            // 500 cap, so the text is middle-right aligned.
            Vector2 newSize = new Vector2(text.preferredWidth, text.preferredHeight);
            newSize.x = Mathf.Min(newSize.x + UserInfoAdd.x, UserInfoXMax);
            if (newSize.x == UserInfoXMax)
            {
                text.alignment = TextAnchor.UpperLeft;
            }
            else
            {
                text.alignment = TextAnchor.MiddleRight;
            }
            newSize.y = newSize.y + UserInfoAdd.y;
            Debug.Log(newSize);
            // 设置LoadLLMInfo的大小
            info.sizeDelta = newSize;

            //负责处理最后行末无法正确压缩的问题
            ContentSizeFitter csf = loadLLMTextDraw.gameObject.AddComponent<ContentSizeFitter>();
            //设置垂直方向的适应模式为PreferredSize，即根据文本的preferredHeight自动调整高度
            csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            //手动触发一次布局更新，强制刷新大小
            csf.SetLayoutVertical();

            //刷新父类大小
            StartCoroutine(ResizeParent(info, loadLLMTextDraw.GetComponent<RectTransform>(), content.childCount - 1, true));
            // This runs with the interim size; `ResizeParent` calls it again after its own
            // one-frame wait.
            AdjustContentHeight();
        }

        /// <summary>
        /// 生成默认的LLM思考中信息
        /// </summary>
        public void GenerateDefaultLLMInfo()
        {
            float offset = CalculateOffset();
            // Stores this bubble's RectTransform and Text for the later typewriter pass; calling
            // this again redirects that pass to the newer bubble.
            InstPreafab(prefab_Info_LLM, out loadLLMInfo, out loadLLMText, "思考中...");
            loadLLMInfo.anchoredPosition = new Vector2(loadLLMInfo.anchoredPosition.x, -offset);
            AdjustContentHeight();
        }

        /// <summary>
        /// 打字机效果生成LLM响应信息
        /// </summary>
        /// <param name="message">完整的LLM响应文本</param>
        public void TypewriterLLMInfo(string message)
        {
            // Fills whichever bubble the last `GenerateDefaultLLMInfo` call stored.
            StartCoroutine(TypewriterEffect(message));
        }

        private IEnumerator TypewriterEffect(string message)
        {
            loadLLMText.text = "";
            float timer = 0;
            // Starting height for the per-character height deltas below.
            float previousHeight = loadLLMInfo.sizeDelta.y;

            // Both displays start empty; right after this, the TEXDraw's width shrinks by
            // `GlobalSetting.NewMSGWidth` each time a reply starts.
            loadLLMTextDraw.text = "";
            //目前不知道为什么TexDrawLib依赖于下面这个widht，目前先设置成和加载过程的文本一致
            loadLLMTextDraw.GetComponent<RectTransform>().sizeDelta = new Vector2(loadLLMTextDraw.GetComponent<RectTransform>().sizeDelta.x - GlobalSetting.NewMSGWidth, loadLLMTextDraw.GetComponent<RectTransform>().sizeDelta.y);

            //负责处理最后行末无法正确压缩的问题
            ContentSizeFitter f = loadLLMTextDraw.gameObject.AddComponent<ContentSizeFitter>();
            //设置垂直方向的适应模式为PreferredSize，即根据文本的preferredHeight自动调整高度
            f.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            //手动触发一次布局更新，强制刷新大小
            f.SetLayoutVertical();

            // 在生成最终文本前进行预处理
            message = GlobalSetting.FormatPre(message);

            // 开始生成文本

            foreach (char c in message)
            {
                // The Text and the TEXDraw grow together one character at a time, and `FormatPre`
                // is re-applied to the whole accumulated TEXDraw text on each step.
                loadLLMText.text += c;
                loadLLMTextDraw.text += c;
                loadLLMTextDraw.text = GlobalSetting.FormatPre(loadLLMTextDraw.text);

                // The bubble is sized from the plain Text's preferred size, not from the TEXDraw.
                Vector2 addSize = new Vector2(loadLLMText.preferredWidth, loadLLMText.preferredHeight);

                addSize.x = Mathf.Min(addSize.x + LLMInfoAdd.x, LLMInfoXMax);
                // The width ends up as min(`messageBoxWidth`, `LLMInfoXMax`) whatever the text;
                // for example, 600 and 500 give 500.
                addSize.x = Mathf.Min(GlobalSetting.messageBoxWidth, LLMInfoXMax);
                addSize.y += LLMInfoAdd.y;
                loadLLMInfo.sizeDelta = addSize;
                //负责调整所有容器的位置
                float deltaHeight = loadLLMInfo.sizeDelta.y - previousHeight;
                previousHeight = loadLLMInfo.sizeDelta.y;
                content.anchoredPosition = new Vector2(content.anchoredPosition.x, content.anchoredPosition.y + deltaHeight);

                // Only one frame's `deltaTime` is added per character, so with frames of about
                // 0.02 s the full relayout runs roughly every 50 characters.
                timer += Time.deltaTime;
                if (timer >= 1f)
                {
                    AdjustContentHeight();
                    timer = 0f;
                }
                // A 100-character reply takes at least 2 s.
                yield return new WaitForSeconds(0.02f);
            }


            // 打字机效果结束后的后处理
            loadLLMTextDraw.text = GlobalSetting.FormatMsg(loadLLMTextDraw.text);
            // 重新调整大小
            StartCoroutine(ResizeParent(loadLLMInfo, loadLLMTextDraw.GetComponent<RectTransform>(), content.childCount - 1, false));
            AdjustContentHeight();

            // The lock is released only after the last character; stopping the coroutine early
            // leaves the unlocking to `Update`.
            DialogueManager.Instance.UnLock();
        }

        /// <summary>
        /// Waits one frame, then sets the bubble's height from the child TEXDraw's height using
        /// fixed constants. It moves the bubble below the children before `index`, relayouts
        /// `content` and calls `GiveBackNewDialogueBtn`.
        /// </summary>
        private IEnumerator ResizeParent(RectTransform parent, RectTransform son, int index, bool isUser)
        {
            yield return null; // 等待本帧结束

            Debug.Log(son.sizeDelta.y);

            // 更新父元素的高度
            parent.sizeDelta = new Vector2(parent.sizeDelta.x,
                son.sizeDelta.y + Instance.LLMInfoAdd.y);

            // With a child height of 100, a user bubble becomes 88.2 + 68.8 = 157, and an LLM
            // bubble becomes 146.3435 + 40 = 186.3435.
            if (isUser)
            {
                //这个数值处理是因为AssistBtns的存在
                parent.sizeDelta = new Vector2(parent.sizeDelta.x, 88.2f + (son.sizeDelta.y - 31.2f));
            }
            else
            {
                parent.sizeDelta = new Vector2(parent.sizeDelta.x, 146.3435f + (son.sizeDelta.y - 60));
            }
            // 计算最终偏移量
            float offset = CalculateOffset(index);
            // 更新位置
            parent.anchoredPosition = new Vector2(parent.anchoredPosition.x, -offset);
            Debug.Log(-offset);
            AdjustContentHeight();
            DialogueManager.Instance.dialogueUIController.GiveBackNewDialogueBtn();
        }

        /// <summary>
        /// Sums the heights of children 0 to index-1, skipping any named NewDialogueBtn; for
        /// heights 80, 40 (NewDialogueBtn) and 120 with index 3, the result is 200.
        /// </summary>
        private float CalculateOffset(int index)
        {
            float offset = 0;
            for (int i = 0; i < index; i++)
            {
                //部分个体没有NewDialogueBtn，想要成功实现NewDialogueBtn需要它们占位
                if (content.GetChild(i).name == "NewDialogueBtn")
                    continue;
                offset += content.GetChild(i).GetComponent<RectTransform>().sizeDelta.y;
            }
            return offset;
        }
        /// <summary>
        /// Same sum over every child, used to place a bubble that is about to be appended.
        /// </summary>
        private float CalculateOffset()
        {
            float offset = 0;
            foreach (RectTransform rt in content)
            {
                //部分个体没有NewDialogueBtn，想要成功实现NewDialogueBtn需要它们占位
                if (rt.name == "NewDialogueBtn")
                    continue;
                offset += rt.sizeDelta.y;
            }
            return offset;
        }
        private void InstPreafab(GameObject prefab, out RectTransform info, out Text text, string message)
        {
            // The new bubble becomes the last child of `content`, which is why callers pass
            // `childCount - 1` as its index.
            info = Instantiate(prefab, content).transform.GetComponent<RectTransform>();

            //为了满足和TEXDraw的要求
            info.sizeDelta = new Vector2(Mathf.Min(GlobalSetting.messageBoxWidth, LLMInfoXMax), info.sizeDelta.y);
            text = FindFirstTextComponent(info);
            // The TEXDraw is searched from the Text's parent downward, and the shared field is
            // overwritten for both bubble kinds.
            loadLLMTextDraw = text.transform.parent.GetComponentInChildren<TEXDraw>();
            if (text == null)
            {
                Debug.LogError("[Tea_TTS_ChatInfos] 未找到Text组件!");
                return;
            }
            text.text = message;
            loadLLMTextDraw.text = message;
        }
        /// <summary>
        /// 递归查找第一个Text组件
        /// </summary>
        /// <param name="parent">父节点Transform</param>
        /// <returns>找到的第一个Text组件,未找到返回null</returns>
        private Text FindFirstTextComponent(Transform parent)
        {
            // 遍历所有子节点
            foreach (Transform child in parent)
            {
                // 检查当前子节点是否有Text组件
                if (child.TryGetComponent<Text>(out Text text))
                {
                    return text;
                }

                // 递归查找子节点的子节点
                Text foundText = FindFirstTextComponent(child);
                if (foundText != null)
                {
                    return foundText;
                }
            }

            // 如果没找到Text组件返回null
            return null;
        }

        /// <summary>
        /// Unlike `CalculateOffset`, this sum includes NewDialogueBtn children, and 50 is added
        /// below the last one.
        /// </summary>
        private void AdjustContentHeight()
        {
            float totalHeight = 0;
            foreach (RectTransform child in content)
            {
                totalHeight += child.sizeDelta.y;
            }
            // 设置content的高度，加上额外的padding
            content.sizeDelta = new Vector2(content.sizeDelta.x, totalHeight + 50);

            //让右边框跟随新content移动
            UnityEngine.UI.ScrollRect rect = content.GetComponentInParent<ScrollRect>(true);
            // 将滚动条位置设置到最下方
            rect.verticalNormalizedPosition = 0f;

            //暂时的解决方案是延迟200ms再刷新一下
            Invoke("RefreshContentParentHeight", 0.2f);
        }

        /// <summary>
        /// Second scroll-to-bottom pass, run 0.2 s after each relayout.
        /// </summary>
        private void RefreshContentParentHeight()
        {
            // 将滚动条位置设置到最下方
            content.GetComponentInParent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition = 0f;
        }

        private void OnDisable()
        {

        }
    }
}
