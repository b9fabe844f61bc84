// Builds the UI objects of a scene's set-up (what the scene file would hold).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Ui
{
    public static GameObject Canvas(Transform parent, string name, float alpha = 1f)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent, false);
        go.AddComponent<Canvas>();
        if (alpha < 1f) { var g = go.AddComponent<CanvasGroup>(); g.alpha = alpha; g.interactable = false; g.blocksRaycasts = false; }
        return go;
    }

    public static CanvasGroup Group(GameObject go, float alpha)
    {
        var g = go.GetComponent<CanvasGroup>() ?? go.AddComponent<CanvasGroup>();
        g.alpha = alpha; g.interactable = alpha > 0; g.blocksRaycasts = alpha > 0;
        return g;
    }

    public static GameObject Panel(Transform parent, string name, bool active = true)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    public static Text Label(Transform parent, string name, string text)
    {
        var t = Panel(parent, name).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Button Button(Transform parent, string name, string text, UnityAction onClick = null)
    {
        var go = Panel(parent, name);
        Label(go.transform, "Text", text);
        go.AddComponent<Image>();
        var b = go.AddComponent<Button>();
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    public static InputField Field(Transform parent, string name, UnityAction<string> onEndEdit = null, InputField.ContentType type = InputField.ContentType.Standard)
    {
        var go = Panel(parent, name);
        var placeholder = Label(go.transform, "Placeholder", name);
        var text = Label(go.transform, "Text", "");
        go.AddComponent<Image>();
        var f = go.AddComponent<InputField>();
        f.textComponent = text;
        f.placeholder = placeholder;
        f.contentType = type;
        if (onEndEdit != null) f.onEndEdit.AddListener(onEndEdit);
        return f;
    }

    public static Toggle Toggle(Transform parent, string name, string label, UnityAction<bool> onChanged = null)
    {
        var go = Panel(parent, name);
        Label(go.transform, "Label", label);
        var t = go.AddComponent<Toggle>();
        t.isOn = false;
        if (onChanged != null) t.onValueChanged.AddListener(onChanged);
        return t;
    }

    /// <summary>A private [SerializeField] field, as the scene file's serializer sets it.</summary>
    public static void Serialized(object target, string field, object value) =>
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
}
