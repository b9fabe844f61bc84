using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialogueListItem : MonoBehaviour
{
    [Header("UI References")]
    public TextMeshProUGUI titleText;
    public Button editButton;
    public Button DeleteButton;
    public GameObject normalView;
    public GameObject editView;
    public TMP_InputField nameInputField;

    private string currentDialogueId;
    private bool isRenaming;

    public void Setup(Dialogue dialogue, string searchTerm)
    {
        currentDialogueId = dialogue.dialogueId;
        isRenaming = dialogue.isRenaming;

        normalView.SetActive(!isRenaming);
        editView.SetActive(isRenaming);

        if (isRenaming)
        {
            StartCoroutine(SelectInputFieldAfterDelay());
        }

        titleText.text = dialogue.title;
        nameInputField.text = dialogue.title;

        editButton.onClick.RemoveAllListeners();
        editButton.onClick.AddListener(OnEditClicked);

        nameInputField.onEndEdit.RemoveAllListeners();
        nameInputField.onEndEdit.AddListener(OnNameEditEnd);

        nameInputField.onDeselect.RemoveAllListeners();
        nameInputField.onDeselect.AddListener(OnNameEditEnd);
    }

    // 点击编辑按钮，进入重命名状态
    private void OnEditClicked()
    {
        isRenaming = true;
        DialogueManager.Instance.StartRenamingDialogue(currentDialogueId);
        DialogueManager.Instance.dialogueUIController.RefreshDialogueList();
    }

    // 等待一帧后激活输入框
    private IEnumerator SelectInputFieldAfterDelay()
    {
        yield return null;
        nameInputField.Select();
        nameInputField.ActivateInputField();
    }

    // 结束编辑：按下Esc取消，否则保存新名称
    private void OnNameEditEnd(string newName)
    {
        Debug.Log("OnNameEditEnd or OnDeselect");
        isRenaming = false;

        if (Input.GetKey(KeyCode.Escape))
        {
            DialogueManager.Instance.CancelRenamingDialogue(currentDialogueId);
            Debug.Log("取消");
            RefreshItem(false);
        }
        else
        {
            DialogueManager.Instance.FinishRenamingDialogue(currentDialogueId, newName);
            Debug.Log("完成");
            RefreshItem(true);
        }

        GetComponentInParent<DialogueUIController>()?.RefreshDialogueList();
    }

    private void RefreshItem(bool update)
    {
        if (update)
        {
            titleText.text = nameInputField.text;
        }

        normalView.SetActive(!isRenaming);
        editView.SetActive(isRenaming);
    }
}
