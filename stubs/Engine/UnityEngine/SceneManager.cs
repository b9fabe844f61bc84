// Stand-in for Unity's SceneManager: a scene is a set-up registered by name and build index (what the scene
// file would hold). Loading destroys the objects not kept by DontDestroyOnLoad, runs the set-up and raises
// activeSceneChanged and sceneLoaded; the load happens at the start of the next frame, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly string _name;
        internal Scene(string name) { _name = name; }
        public string name => _name;
        public string path => _name == null ? null : "Assets/Scenes/" + _name + ".unity";
        public int buildIndex => SceneManager.IndexOf(_name);
        public bool isLoaded => _name != null && (_name == SceneManager.ActiveSceneName || _name == SceneManager.DontDestroyOnLoadName);
        public bool IsValid() => _name != null;
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects() { var n = _name; return GameObject.AllObjects().Where(g => g.transform.parent == null && g.sceneName == n).ToArray(); }
        public static bool operator ==(Scene a, Scene b) => a._name == b._name;
        public static bool operator !=(Scene a, Scene b) => a._name != b._name;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => _name?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        public const string DontDestroyOnLoadName = "DontDestroyOnLoad";
        static readonly List<(string name, Action setup)> scenes = new List<(string, Action)>();
        static readonly List<(string name, AsyncOperation op)> pending = new List<(string, AsyncOperation)>();
        public static string ActiveSceneName { get; private set; } = "";
        internal static float LoadedAt;
        /// <summary>True while a scene's set-up runs: added components get their Inspector references filled.</summary>
        public static bool FillSerializedFields { get; private set; }
        /// <summary>Runs right after a scene's set-up, before its objects' first frame (tests use it to reach in).</summary>
        public static event Action<string> afterSetup;

        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;
        public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;

        /// <summary>Registers a scene's set-up under its name; the order of registration is the build index.</summary>
        public static void Register(string name, Action setup) => scenes.Add((name, setup));
        public static void ClearRegistrations() { scenes.Clear(); pending.Clear(); ActiveSceneName = ""; }
        /// <summary>A fresh run: nothing is subscribed to the scene events yet.</summary>
        internal static void ResetEvents() { sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; pending.Clear(); }
        internal static int IndexOf(string name) => scenes.FindIndex(s => s.name == name);
        public static int sceneCountInBuildSettings => scenes.Count;
        public static int sceneCount => 1;

        public static Scene GetActiveScene() => new Scene(ActiveSceneName);
        public static Scene GetSceneByName(string name) => new Scene(IndexOf(name) >= 0 ? name : null);
        public static Scene GetSceneByBuildIndex(int index) => new Scene(index >= 0 && index < scenes.Count ? scenes[index].name : null);
        public static Scene GetSceneAt(int index) => GetActiveScene();
        public static bool SetActiveScene(Scene scene) => scene.name == ActiveSceneName;

        static string NameOf(int index)
        {
            if (index < 0 || index >= scenes.Count) { Debug.LogError("Scene with build index: " + index + " couldn't be loaded because it has not been added to the build settings"); return null; }
            return scenes[index].name;
        }
        public static void LoadScene(int sceneBuildIndex) { var n = NameOf(sceneBuildIndex); if (n != null) LoadScene(n); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(sceneBuildIndex);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(sceneName);
        public static void LoadScene(string sceneName) => Queue(sceneName, null);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            bool done = false;
            var op = new AsyncOperation { waitingProgress = 0.9f };
            op.doneCheck = () => done;
            Queue(sceneName, op);
            EngineLoop.WhenDone(() => ActiveSceneName == sceneName && !pending.Any(p => p.op == op), () => done = true);
            return op;
        }
        public static AsyncOperation LoadSceneAsync(int index) { var n = NameOf(index); return n == null ? null : LoadSceneAsync(n); }
        public static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode) => LoadSceneAsync(index);
        public static AsyncOperation UnloadSceneAsync(string name) => new AsyncOperation();
        public static AsyncOperation UnloadSceneAsync(Scene scene) => new AsyncOperation();

        static void Queue(string name, AsyncOperation op)
        {
            if (pending.Count > 0 && pending[pending.Count - 1].name == name && op == null) return;
            if (IndexOf(name) < 0) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded."); return; }
            pending.Add((name, op));
        }

        internal static bool ProcessPendingLoads()
        {
            bool loaded = false;
            while (pending.Count > 0)
            {
                var (name, op) = pending[0];
                if (op != null && !op.allowSceneActivation) break;
                pending.RemoveAt(0);
                LoadNow(name);
                loaded = true;
            }
            return loaded;
        }

        /// <summary>Loads a scene at once (the first scene of a run).</summary>
        public static void LoadNow(string name)
        {
            var old = GetActiveScene();
            foreach (var go in GameObject.AllObjects())
                if (go.transform.parent == null && go.sceneName != DontDestroyOnLoadName) EngineLoop.DestroyNow(go);
            if (old.IsValid()) sceneUnloaded?.Invoke(old);
            ActiveSceneName = name;
            LoadedAt = EngineLoop.GameTime;
            FillSerializedFields = true;
            try { EngineLoop.Guard(scenes[IndexOf(name)].setup); }
            finally { FillSerializedFields = false; }
            EngineLoop.AwakenDeferred();
            afterSetup?.Invoke(name);
            var scene = GetActiveScene();
            EngineLoop.Guard(() => activeSceneChanged?.Invoke(old, scene));
            EngineLoop.Guard(() => sceneLoaded?.Invoke(scene, LoadSceneMode.Single));
        }
    }
}
