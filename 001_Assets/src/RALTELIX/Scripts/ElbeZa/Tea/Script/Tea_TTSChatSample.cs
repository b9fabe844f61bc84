/*
 * Connects a TMP input field and two buttons to an LLM chat. `Start` creates a `ChatDeepSeek`
 * component with the token and system prompt, hooks up the buttons, and takes the
 * `Tea_TTS_ChatInfos` found in its children. A send or suggestion click is refused while
 * `GlobalSetting.Locked` is set. Otherwise it records the user text, shows a user bubble and,
 * after 0.2 s, an LLM placeholder, then posts the request through `ChatDeepSeek` or the sibling
 * "LogicAdd" `UploadJson`, and sets the lock. `HandleResponse` records the reply and starts the
 * typewriter, whose end calls `DialogueManager.UnLock`.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static ChatDeepSeek;
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace Tea
{
    /// <summary>
    /// TTS聊天示例类
    /// 负责管理聊天UI交互、消息处理和AI响应展示
    /// </summary>
    public class Tea_TTSChatSample : MonoBehaviour
    {
        #region 序列化字段
        /// <summary>
        /// API认证令牌
        /// </summary>
        [Header("API设置")]
        [SerializeField] private string m_ApiToken = string.Empty;

        /// <summary>
        /// AI系统提示词
        /// </summary>
        [TextArea]
        [SerializeField] private string m_SystemPrompt = string.Empty;

        /// <summary>
        /// 聊天输入框组件
        /// </summary>
        [Header("UI组件")]
        [SerializeField] private TMP_InputField m_InputField;

        /// <summary>
        /// 发送按钮
        /// </summary>
        [SerializeField] private Button m_SendButton;

        /// <summary>
        /// Public, and wired in `SetupUI` without a null check, unlike the send button.
        /// </summary>
        public Button m_SuggestionButton;

        /// <summary>
        /// 聊天信息显示组件(统一管理输出)
        /// </summary>
        [Header("聊天信息显示")]
        [SerializeField] private Tea_TTS_ChatInfos m_ChatInfos;

        /// <summary>
        /// 文字显示间隔时间
        /// </summary>
        [Header("文字显示设置")]
        [SerializeField] private float m_TextDisplayInterval = 0.05f;
        #endregion

        #region 私有字段
        /// <summary>
        /// 聊天模型实例
        /// </summary>
        private ChatDeepSeek m_ChatModel;

        /// <summary>
        /// 显示协程引用
        /// </summary>
        private Coroutine m_DisplayCoroutine;

        /// <summary>
        /// 存储聊天历史记录
        /// </summary>
        private readonly List<string> m_ChatHistory = new List<string>();

        /// <summary>
        /// 最新的LLM消息
        /// </summary>
        private string m_LatestLLMInfo;
        #endregion

        #region 生命周期方法
        /// <summary>
        /// 初始化
        /// </summary>
        private void Start()
        {
            // The model is created before the UI is wired, and an empty token leaves `m_ChatModel`
            // null, which makes both clicks stop before posting.
            InitializeChatModel();
            SetupUI();
            // Replaces any Inspector-assigned value with the component found on this object or its
            // children; if none is found the field becomes null and bubbles are skipped.
            m_ChatInfos = GetComponentInChildren<Tea_TTS_ChatInfos>();
            if (m_ChatInfos == null)
            {
                Debug.LogError("[Tea_TTSChatSample] 未找到 Tea_TTS_ChatInfos 组件!");
            }
        }
        #endregion

        #region 初始化方法
        /// <summary>
        /// 初始化聊天模型
        /// </summary>
        private void InitializeChatModel()
        {
            if (string.IsNullOrEmpty(m_ApiToken))
            {
                Debug.LogError("[Tea_TTSChatSample] API Token未设置!");
                return;
            }

            try
            {
                // The `ChatDeepSeek` component is added to this same GameObject.
                m_ChatModel = gameObject.AddComponent<ChatDeepSeek>();
                m_ChatModel.model = ChatModel.SELF;
                m_ChatModel.m_SystemSetting = m_SystemPrompt;

                // 使用反射设置私有的api_key字段
                var apiKeyField = typeof(ChatDeepSeek).GetField("api_key",
                    System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.Instance);
                // If no private instance field named api_key exists, `GetField` returns null and
                // `SetValue` throws; the catch logs it, and `m_ChatModel` stays assigned.
                apiKeyField.SetValue(m_ChatModel, m_ApiToken);
            }
            catch (Exception e)
            {
                Debug.LogError($"[Tea_TTSChatSample] 初始化聊天模型时发生错误: {e.Message}");
            }
        }

        /// <summary>
        /// 设置UI组件
        /// </summary>
        private void SetupUI()
        {
            // A missing input field or send button leaves both buttons without listeners.
            if (m_InputField == null)
            {
                Debug.LogError("[Tea_TTSChatSample] 输入框组件未赋值!");
                return;
            }

            if (m_SendButton == null)
            {
                Debug.LogError("[Tea_TTSChatSample] 发送按钮组件未赋值!");
                return;
            }

            m_SendButton.onClick.AddListener(() => { OnSendButtonClick(); });
            m_SuggestionButton.onClick.AddListener(OnGetSuggestionClick);
        }
        #endregion

              #region 事件处理
              /// <summary>
              /// 发送按钮点击处理
              /// </summary>
        private void OnSendButtonClick()
        {

            // The lock is set at the end of a successful send and is not cleared by this class.
            if (GlobalSetting.Locked)
            {

                DialogueManager.Instance.ShowTip("请稍后操作");
                return;
            }

            // 检查输入是否为空
            if (string.IsNullOrEmpty(m_InputField.text.Trim()))
            {
                Debug.Log("[Tea_TTSChatSample] 输入内容为空，取消发送");
                return;
            }
            //发送消息时有时会出现奇怪的尾部换行符'\v'，下面替换掉
            m_InputField.text = m_InputField.text.Replace("\v", "\n");

            //发送消息时有时会出现奇怪的尾部换行符, 我搞不清楚输入框的逻辑
            //比如---第一次输入八个换行再1、1、1、3，上面那行会接收到4，第一次发送会相当于发了123个换行，下面发送会记成空白，物理输出为一个换行，且再也去不掉

            string k = "";
            // For example, "hi \n" drops its one final newline to give "hi ", and the `Trim` below
            // makes it "hi".
            if (m_InputField.text.EndsWith("\n"))
            {
                k = m_InputField.text[0..(m_InputField.text.Length - 1)];
            }
            else
            {
                k = m_InputField.text;
            }
            k = k.Trim();


            Debug.Log($"[Tea_TTSChatSample] 发送消息: {k}");
            // `m_ChatHistory` collects user inputs and replies in order; `HandleResponse` reads
            // only its count.
            m_ChatHistory.Add(k);  // 记录用户输入
            DialogueManager.Instance.AddMessageToCurrentDialogue(k, "U:");

            m_InputField.text = "";
            if (m_ChatInfos != null)
            {
                m_ChatInfos.GenerateUserInfo(k);
            }
            // The user bubble is already shown by this point; a missing model returns without a
            // placeholder and without setting the lock.
            if (m_ChatModel == null)
            {
                Debug.LogError("[Tea_TTSChatSample] 聊天模型未初始化!");
                return;
            }

            Debug.Log("[Tea_TTSChatSample] 开始请求AI响应");
            //开始生成LLM信息
            StartCoroutine(GenerateThinkingLLMInfo());
            // Chat dialogues go through `ChatDeepSeek`; any other type goes through the
            // `UploadJson` on the sibling "LogicAdd".
            if (DialogueManager.Instance.GetCurrentDialogueType() == DialogueType.Chat)
            {
                List<string> currentMessages = DialogueManager.Instance.GetCurrentMessages();
                // The message list is read after the new message was added to the current
                // dialogue.
                m_ChatModel.PostMsg(k, HandleResponse, currentMessages);
            }
            else
            {
                transform.parent.Find("LogicAdd").GetComponent<UploadJson>().PostMsg(HandleResponse);
            }
            // Set after the request is issued; `HandleResponse` is the callback for both routes.
            GlobalSetting.Locked = true;
        }

        private void OnGetSuggestionClick()
        {
            if (GlobalSetting.Locked)
            {
                DialogueManager.Instance.ShowTip("请稍后操作");
                return;
            }


            // Fixed prompt text, sent without reading the input field.
            string userInput = "你好，这是我的飞行数据，请帮我分析一下。";
            Debug.Log($"[Tea_TTSChatSample] 发送消息: {userInput}");
            m_ChatHistory.Add(userInput);  // 记录用户输入

            // The new GetSuggestion dialogue is created and loaded before the message is added, so
            // the message lands in it.
            string tempID = DialogueManager.Instance.CreateNewDialogue(null, DialogueType.GetSuggestion);
            transform.parent.Find("LogicAdd").GetComponent<DialogueUIController>().RefreshDialogueList();
            transform.parent.Find("LogicAdd").GetComponent<DialogueUIController>().LoadDialogue(tempID);
            DialogueManager.Instance.AddMessageToCurrentDialogue(userInput, "U:");

            m_InputField.text = "";
            if (m_ChatInfos != null)
            {
                m_ChatInfos.GenerateUserInfo(userInput);
            }
            if (m_ChatModel == null)
            {
                Debug.LogError("[Tea_TTSChatSample] 聊天模型未初始化!");
                return;
            }

            Debug.Log("[Tea_TTSChatSample] 开始请求AI响应");
            //开始生成LLM信息
            StartCoroutine(GenerateThinkingLLMInfo());
            // The request goes through `UploadJson`, yet the `m_ChatModel` check above still stops
            // this path when the model is missing.
            transform.parent.Find("LogicAdd").GetComponent<UploadJson>().UploadLocalJson(HandleResponse);
            DialogueManager.Instance.dialogueUIController.RefreshTitle();
            DialogueManager.Instance.dialogueUIController.RefreshDialogueList();

            // The title and list were refreshed just before the lock is set.
            GlobalSetting.Locked = true;
        }

        private IEnumerator GenerateThinkingLLMInfo()
        {
            // The 0.2 s delay places the placeholder after the user bubble; its one-frame resize
            // has run by then.
            yield return new WaitForSeconds(0.2f);
            if (m_ChatInfos != null)
            {
                m_ChatInfos.GenerateDefaultLLMInfo();
            }
        }

        /// <summary>
        /// 处理AI响应
        /// </summary>
        private void HandleResponse(string response)
        {
            // An empty or null reply is only logged: no history entry, no bubble text, and no
            // typewriter, so the unlock at its end does not happen.
            if (string.IsNullOrEmpty(response))
            {
                Debug.LogWarning("[Tea_TTSChatSample] 收到空响应");
                return;
            }

            Debug.Log($"[Tea_TTSChatSample] 收到AI响应: {response}");
            m_ChatHistory.Add(response);  // 记录AI响应
            DialogueManager.Instance.AddMessageToCurrentDialogue(response, "M:");
            //逐字输出回答
            if (m_ChatInfos != null)
            {
                // The typewriter fills the placeholder made by `GenerateThinkingLLMInfo` and
                // releases the lock when it finishes.
                m_ChatInfos.TypewriterLLMInfo(response);
            }

            if (m_DisplayCoroutine != null)
            {
                StopCoroutine(m_DisplayCoroutine);
            }
            Debug.Log($"[Tea_TTSChatSample] 当前对话历史记录数: {m_ChatHistory.Count}");
        }
        #endregion

        #region 清理方法
        private void OnDestroy()
        {
            if (m_SendButton != null)
            {
                m_SendButton.onClick.RemoveListener(OnSendButtonClick);
            }

            if (m_DisplayCoroutine != null)
            {
                StopCoroutine(m_DisplayCoroutine);
            }
        }
        #endregion
    }

}
