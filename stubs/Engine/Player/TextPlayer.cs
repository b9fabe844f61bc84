// The text player: the host's screen and hands in place of Unity's player window. It reads one command a line;
// every command is followed by one frame, and `wait` runs more. Log lines go to standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class TextPlayer
    {
        public const string Help = "commands: show | click NAME | rclick NAME | press NAME S | type NAME TEXT | choose NAME N | slide NAME V | key KEY | axis NAME V | drag BUTTON DX DY | contact A B | wait S";

        /// <summary>A fresh run: every object is destroyed and the scene is loaded at once.</summary>
        public static void Start(string scene)
        {
            EngineLoop.Reset();
            PlayerPrefs.Reload();
            SceneManager.LoadNow(scene);
        }

        public static bool Quit => EngineLoop.QuitRequested;

        /// <summary>Runs the commands of a reader until its end or until the program quits.</summary>
        public static void RunConsole(TextReader input)
        {
            Frame();
            string line;
            while (!Quit && (line = input.ReadLine()) != null)
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                Run(line);
            }
        }

        public static void Frame()
        {
            EngineLoop.RunFrame();
            Input.EndFrame();
            Input.ReleaseAll();
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n && !Quit; i++) Frame();
        }

        /// <summary>Runs S seconds of frames, then on until no web request is pending (at most 60 s more). A request on
        /// the wire takes no game time: the next frame runs once it is answered, so a run's game time does not
        /// depend on how fast the machine answers.</summary>
        public static void Wait(float seconds)
        {
            Frames((int)Math.Round(seconds / EngineLoop.FrameTime));
            var until = DateTime.UtcNow.AddSeconds(60);
            while (!Quit && EngineLoop.RequestsPending && DateTime.UtcNow < until)
            {
                System.Threading.Thread.Sleep(5);
                if (!EngineLoop.RequestsInFlight) Frame();
                if (!EngineLoop.RequestsPending && !Quit) Frame();   // the answers taken in, a script may send the next request
            }
        }

        /// <summary>Runs one command, then one frame. Returns false when the command was not understood.</summary>
        public static bool Run(string line)
        {
            var parts = line.Trim().Split(' ', 2);
            string cmd = parts[0].ToLowerInvariant(), rest = parts.Length > 1 ? parts[1].Trim() : "";
            string error = null;
            try
            {
                switch (cmd)
                {
                    case "show": Console.Out.Write(Show()); break;
                    case "click": error = With(rest, go => UIPlayer.Click(go)); break;
                    case "rclick": error = With(rest, go => UIPlayer.Click(go, UnityEngine.EventSystems.PointerEventData.InputButton.Right)); break;
                    case "type": { var (name, text) = Split(rest); error = With(name, go => UIPlayer.Type(go, text)); break; }
                    case "choose": { var (name, n) = Split(rest); error = With(name, go => UIPlayer.Choose(go, int.Parse(n))); break; }
                    case "slide": { var (name, v) = Split(rest); error = With(name, go => UIPlayer.Slide(go, float.Parse(v, CultureInfo.InvariantCulture))); break; }
                    case "key":
                        if (Enum.TryParse<KeyCode>(rest, true, out var key)) Input.HoldKey(key); else error = "no such key: " + rest;
                        break;
                    case "axis": { int cut = rest.LastIndexOf(' '); Input.HoldAxis(rest.Substring(0, Math.Max(0, cut)), float.Parse(rest.Substring(cut + 1), CultureInfo.InvariantCulture)); break; }
                    case "drag":   // a mouse button held while the mouse moves by DX, DY pixels: the button, the position and the axes Mouse X / Mouse Y for one frame
                        {
                            var d = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                            float dx = float.Parse(d[1], CultureInfo.InvariantCulture), dy = float.Parse(d[2], CultureInfo.InvariantCulture);
                            Input.HoldKey(KeyCode.Mouse0 + int.Parse(d[0]));
                            Input.HoldAxis("Mouse X", dx);
                            Input.HoldAxis("Mouse Y", dy);
                            Input.mousePosition += new Vector3(dx, dy, 0f);
                            break;
                        }
                    case "press":  // the pointer held down on NAME for S seconds of frames, then released
                        {
                            var (name, s) = Split(rest);
                            Action release = null;
                            error = With(name, go => UIPlayer.Press(go, out release));
                            if (release != null) { Wait(float.Parse(s, CultureInfo.InvariantCulture)); release(); }
                            break;
                        }
                    case "contact":
                        {
                            var (a, b) = Split(rest);
                            var ga = Find(a); var gb = Find(b);
                            if (ga == null || gb == null) error = "no such object: " + (ga == null ? a : b);
                            else Physics.ReportContact(ga, gb);
                            break;
                        }
                    case "wait":
                        Wait(float.Parse(rest.Length == 0 ? "1" : rest, CultureInfo.InvariantCulture));
                        return true;
                    default:
                        Console.Out.WriteLine("unknown command: " + line.Trim() + "\n" + Help);
                        return false;
                }
            }
            catch (FormatException) { error = "bad number in: " + line.Trim(); }
            if (error != null) Console.Out.WriteLine("> " + error);
            EngineLoop.FlushDestroy();   // the command ran in a frame's Update: what it destroyed is gone at that frame's end
            if (!Quit) Frame();
            return error == null;
        }

        static (string, string) Split(string s)
        {
            s = s.Trim();
            int cut = s.IndexOf(' ');
            return cut < 0 ? (s, "") : (s.Substring(0, cut), s.Substring(cut + 1));
        }

        static string With(string name, Func<GameObject, string> action)
        {
            var go = Find(name);
            return go == null ? "no such object: " + name : action(go);
        }

        /// <summary>An object's name (the first active match) or its path from the root.</summary>
        public static GameObject Find(string name)
        {
            var go = GameObject.Find(name);
            if (go != null) return go;
            return Walk().FirstOrDefault(g => g.activeInHierarchy && (g.name == name || Path(g) == name || Path(g).EndsWith("/" + name)));
        }

        public static string Path(GameObject go)
        {
            var names = new List<string>();
            for (var t = go.transform; t != null; t = t.parent) names.Insert(0, t.gameObject.name);
            return string.Join("/", names);
        }

        static IEnumerable<GameObject> Walk()
        {
            foreach (var root in GameObject.AllObjects().Where(g => g.transform.parent == null))
                foreach (var g in Walk(root)) yield return g;
        }
        static IEnumerable<GameObject> Walk(GameObject go)
        {
            yield return go;
            foreach (Transform c in go.transform) foreach (var g in Walk(c.gameObject)) yield return g;
        }

        /// <summary>The active scene, then each shown UI element: path, kind, text or value, interactable.</summary>
        public static string Show()
        {
            var sb = new StringBuilder();
            sb.AppendLine("scene: " + SceneManager.GetActiveScene().name);
            foreach (var go in Walk())
            {
                if (!go.activeInHierarchy || !UIPlayer.IsShown(go)) continue;
                // a label inside a button, field or toggle is shown by that element's own line
                var up = go.transform.parent;
                if (up != null && up.GetComponent<Selectable>() != null && go.GetComponent<Selectable>() == null) continue;
                var d = UIPlayer.Describe(go);
                if (d != null) sb.AppendLine("  " + Path(go) + " | " + d);
            }
            return sb.ToString();
        }
    }
}
