// The text player's eyes and hands on the UI (not a Unity type): describes a UI element in one line, tells whether
// it is shown, and acts as a user would with the pointer and keyboard. A click moves the pointer onto the object
// (exit/enter events), presses and releases it (deselecting what was selected if the press selects something else)
// and sends a click to the handler above the pointer, as Unity's input module does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public static class UIPlayer
    {
        static readonly List<GameObject> s_Hovered = new List<GameObject>();

        static T Live<T>(GameObject go) where T : Component
        {
            foreach (var c in go.GetComponents<T>())
                if (!(c is Behaviour b) || b.enabled) return c;
            return null;
        }
        static string Num(float v) => v.ToString("0.###", CultureInfo.InvariantCulture);
        static string Quote(string s, bool rich = true)
        {
            s ??= "";
            if (rich) s = TextLayout.Strip(s);
            s = s.Replace("\r", "").Replace("\n", "\\n");
            if (s.Length > 200) s = s.Substring(0, 200) + "...";
            return "\"" + s + "\"";
        }
        static string LabelIn(GameObject go)
        {
            foreach (var g in go.GetComponentsInChildren<Graphic>())
            {
                if (!g.enabled) continue;
                if (g is Text t && !string.IsNullOrEmpty(t.text)) return Quote(t.text, t.supportRichText);
                if (g is TMP_Text tt && !string.IsNullOrEmpty(tt.text)) return Quote(tt.text, tt.richText);
            }
            return null;
        }
        static string Placeholder(Graphic g)
        {
            if (g == null || !g.enabled) return "";
            if (g is Text t && !string.IsNullOrEmpty(t.text)) return " (placeholder " + Quote(t.text) + ")";
            if (g is TMP_Text tt && !string.IsNullOrEmpty(tt.text)) return " (placeholder " + Quote(tt.text) + ")";
            return "";
        }
        static string Options(IList<string> options)
        {
            var shown = options.Take(30).Select((o, i) => i + " " + (o ?? ""));
            return " [" + string.Join(" | ", shown) + (options.Count > 30 ? " | ..." : "") + "]";
        }
        static bool Clickable(GameObject go) => go.GetComponents<Component>().Any(c => (c is IPointerClickHandler || c is IPointerDownHandler) && !(c is Selectable) && (!(c is Behaviour b) || b.enabled));

        public static string Describe(GameObject go)
        {
            if (go == null) return null;
            string line;
            Selectable sel = null;
            if (Live<Button>(go) is Button b) { sel = b; line = "Button" + (LabelIn(go) is string l ? " " + l : ""); }
            else if (Live<Toggle>(go) is Toggle t) { sel = t; line = "Toggle " + (t.isOn ? "on" : "off") + (LabelIn(go) is string l ? " " + l : ""); }
            else if (Live<InputField>(go) is InputField f)
            {
                sel = f;
                string shown = f.inputType == InputField.InputType.Password ? new string(f.asteriskChar, f.text.Length) : f.text;
                line = "InputField " + Quote(shown, false) + (string.IsNullOrEmpty(f.text) ? Placeholder(f.placeholder) : "");
            }
            else if (Live<TMP_InputField>(go) is TMP_InputField tf)
            {
                sel = tf;
                string shown = tf.inputType == TMP_InputField.InputType.Password ? new string(tf.asteriskChar, tf.text.Length) : tf.text;
                line = "TMP_InputField " + Quote(shown, false) + (string.IsNullOrEmpty(tf.text) ? Placeholder(tf.placeholder) : "");
            }
            else if (Live<Dropdown>(go) is Dropdown d)
            {
                sel = d;
                var opts = d.options.Select(o => o.text).ToList();
                string caption = d.value >= 0 && d.value < opts.Count ? opts[d.value] : "";
                line = "Dropdown " + d.value + ": " + Quote(caption) + Options(opts);
            }
            else if (Live<TMP_Dropdown>(go) is TMP_Dropdown td)
            {
                sel = td;
                var opts = td.options.Select(o => o.text).ToList();
                string caption = td.value >= 0 && td.value < opts.Count ? opts[td.value] : "";
                line = "TMP_Dropdown " + td.value + ": " + Quote(caption) + Options(opts);
            }
            else if (Live<Slider>(go) is Slider s) { sel = s; line = "Slider " + Num(s.value) + " (" + Num(s.minValue) + ".." + Num(s.maxValue) + ")"; }
            else if (Live<Selectable>(go) is Selectable other) { sel = other; line = other.GetType().Name; }
            else if (Live<ScrollRect>(go) is ScrollRect sr) line = "ScrollRect " + Num(sr.horizontalNormalizedPosition) + "," + Num(sr.verticalNormalizedPosition);
            else if (Live<Text>(go) is Text tx) line = "Text " + Quote(tx.text, tx.supportRichText);
            else if (Live<TMP_Text>(go) is TMP_Text tt) line = "TMP_Text " + Quote(tt.text, tt.richText);
            else if (Clickable(go)) line = "Clickable" + (LabelIn(go) is string l ? " " + l : "");
            else if (Live<Image>(go) is Image img)
            {
                line = "Image" + (img.sprite != null && !string.IsNullOrEmpty(img.sprite.name) ? " " + img.sprite.name : "");
                if (img.type == Image.Type.Filled) line += " (fill " + Num(img.fillAmount) + ")";
            }
            else if (Live<RawImage>(go) is RawImage raw) line = "RawImage" + (raw.texture != null && !string.IsNullOrEmpty(raw.texture.name) ? " " + raw.texture.name : "");
            else if (Live<CanvasGroup>(go) is CanvasGroup cg) line = "CanvasGroup alpha " + Num(cg.alpha) + (cg.interactable ? "" : " (not interactable)");
            else return null;
            if (sel != null && !sel.IsInteractable()) line += " (not interactable)";
            return line;
        }

        public static bool IsShown(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var c in t.GetComponents<Canvas>()) if (!c.enabled) return false;
            if (CanvasGroup.EffectiveAlpha(go.transform) > 0.001f) return true;
            // Invisible, yet still there for a user who can reach it.
            if (!CanvasGroup.AllowsRaycasts(go.transform)) return false;
            var sel = Live<Selectable>(go);
            if (sel != null) return sel.IsInteractable();
            return Clickable(go);
        }

        // ---------------------------------------------------------------- the pointer
        static Vector2 ScreenPoint(GameObject go)
        {
            if (!(go.transform is RectTransform rt)) return Vector2.zero;
            var r = rt.rect;
            var world = rt.TransformPoint(new Vector3(r.center.x, r.center.y, 0));
            Camera cam = null;
            for (var t = go.transform; t != null; t = t.parent)
            {
                var c = t.GetComponent<Canvas>();
                if (c != null && c.enabled) cam = c.renderMode == RenderMode.WorldSpace ? c.worldCamera : null;
            }
            return RectTransformUtility.WorldToScreenPoint(cam, world);
        }

        static string Reachable(GameObject go)
        {
            if (go == null) return "no such object";
            if (!go.activeInHierarchy) return "not active";
            if (!CanvasGroup.AllowsRaycasts(go.transform)) return "does not take clicks (a CanvasGroup above blocks no raycasts)";
            return null;
        }

        static void MovePointer(GameObject go, PointerEventData ev)
        {
            var chain = new List<GameObject>();
            for (var t = go.transform; t != null; t = t.parent) chain.Add(t.gameObject);
            foreach (var old in s_Hovered.ToArray())
                if (old != null && !chain.Contains(old)) ExecuteEvents.Execute(old, ev, ExecuteEvents.pointerExitHandler);
            foreach (var g in chain)
                if (!s_Hovered.Contains(g)) ExecuteEvents.Execute(g, ev, ExecuteEvents.pointerEnterHandler);
            s_Hovered.Clear();
            s_Hovered.AddRange(chain);
            ev.pointerEnter = go;
            ev.hovered.AddRange(chain);
        }

        static void PressAndRelease(GameObject go, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            var es = EventSystem.current;
            var pos = ScreenPoint(go);
            var ev = new PointerEventData(es) { button = button, pointerId = -1, position = pos, pressPosition = pos, clickCount = 1, clickTime = Time.unscaledTime, eligibleForClick = true };
            var hit = new RaycastResult { gameObject = go, screenPosition = pos, worldPosition = go.transform.position, module = go.GetComponentInParent<BaseRaycaster>() };
            ev.pointerCurrentRaycast = hit; ev.pointerPressRaycast = hit;
            MovePointer(go, ev);

            var selectHandler = ExecuteEvents.GetEventHandler<ISelectHandler>(go);
            if (selectHandler != es.currentSelectedGameObject && !es.alreadySelecting) es.SetSelectedGameObject(null, ev);

            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            var pressed = ExecuteEvents.ExecuteHierarchy(go, ev, ExecuteEvents.pointerDownHandler) ?? clickHandler;
            ev.pointerPress = pressed; ev.rawPointerPress = go; ev.pointerClick = clickHandler;

            if (pressed != null) ExecuteEvents.Execute(pressed, ev, ExecuteEvents.pointerUpHandler);
            if (pressed != null && pressed == clickHandler && ev.eligibleForClick) ExecuteEvents.Execute(clickHandler, ev, ExecuteEvents.pointerClickHandler);
            ev.eligibleForClick = false; ev.pointerPress = null; ev.rawPointerPress = null;
        }

        public static string Click(GameObject go, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            var why = Reachable(go);
            if (why != null) return why;
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            var downHandler = ExecuteEvents.GetEventHandler<IPointerDownHandler>(go);
            if (clickHandler == null && downHandler == null) return Click3D(go, button) ? null : "nothing to click";
            var target = clickHandler ?? downHandler;
            var sel = Live<Selectable>(target);
            PressAndRelease(go, button);
            if (sel != null && !sel.IsInteractable()) return "not interactable";
            return null;
        }

        /// <summary>The pointer goes down on an object and stays down; the returned action releases it there (a click if
        /// the pressed object takes clicks), as a long press would.</summary>
        public static string Press(GameObject go, out Action release)
        {
            release = null;
            var why = Reachable(go);
            if (why != null) return why;
            var pos = ScreenPoint(go);
            var ev = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, pointerId = -1, position = pos, pressPosition = pos, clickCount = 1, eligibleForClick = true };
            MovePointer(go, ev);
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            var pressed = ExecuteEvents.ExecuteHierarchy(go, ev, ExecuteEvents.pointerDownHandler) ?? clickHandler;
            if (pressed == null) return "nothing to press";
            ev.pointerPress = pressed;
            release = () =>
            {
                ExecuteEvents.Execute(pressed, ev, ExecuteEvents.pointerUpHandler);
                if (pressed == clickHandler) ExecuteEvents.Execute(clickHandler, ev, ExecuteEvents.pointerClickHandler);
            };
            return null;
        }

        /// <summary>A scene object under the mouse: the pointer moves onto its collider as the main camera sees it and
        /// the left button goes down for one frame (what Input.mousePosition and GetMouseButtonDown read).</summary>
        static bool Click3D(GameObject go, PointerEventData.InputButton button)
        {
            var col = go.GetComponent<Collider>();
            if (col == null || Camera.main == null) return false;
            Input.mousePosition = Camera.main.WorldToScreenPoint(col.bounds.center);
            Input.HoldKey(KeyCode.Mouse0 + (int)button);
            return true;
        }

        public static string Type(GameObject go, string text)
        {
            var why = Reachable(go);
            if (why != null) return why;
            var f = Live<InputField>(go) ?? go.GetComponentInChildren<InputField>();
            var tf = f == null ? Live<TMP_InputField>(go) ?? go.GetComponentInChildren<TMP_InputField>() : null;
            if (f == null && tf == null) return "not an input field";
            var sel = (Selectable)f ?? tf;
            if (sel.Unusable() is string unusable) return unusable;
            PressAndRelease(sel.gameObject);
            return f != null ? f.PlayerType(text ?? "") : tf.PlayerType(text ?? "");
        }

        public static string Choose(GameObject go, int n)
        {
            var why = Reachable(go);
            if (why != null) return why;
            var d = Live<Dropdown>(go);
            var td = d == null ? Live<TMP_Dropdown>(go) : null;
            if (d == null && td == null) return "not a dropdown";
            var sel = (Selectable)d ?? td;
            if (sel.Unusable() is string unusable) return unusable;
            PressAndRelease(sel.gameObject);
            return d != null ? d.PlayerChoose(n) : td.PlayerChoose(n);
        }

        public static string Slide(GameObject go, float v)
        {
            var why = Reachable(go);
            if (why != null) return why;
            var s = Live<Slider>(go);
            if (s == null) return "not a slider";
            var sel = (Selectable)s;
            if (sel.Unusable() is string unusable) return unusable;
            var es = EventSystem.current;
            var pos = ScreenPoint(sel.gameObject);
            var ev = new PointerEventData(es) { button = PointerEventData.InputButton.Left, position = pos, pressPosition = pos };
            MovePointer(sel.gameObject, ev);
            ExecuteEvents.Execute(sel.gameObject, ev, ExecuteEvents.pointerDownHandler);
            var result = s.PlayerSlide(v);
            ExecuteEvents.Execute(sel.gameObject, ev, ExecuteEvents.pointerUpHandler);
            return result;
        }
    }
}
