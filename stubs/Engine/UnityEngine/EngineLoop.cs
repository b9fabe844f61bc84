// Stand-in for Unity's player loop: the MonoBehaviour lifecycle in Unity's order (Awake, OnEnable, Start,
// FixedUpdate, Update, coroutines, LateUpdate, end of frame, OnDisable, OnDestroy), coroutines, Invoke,
// destruction at the end of the frame, and a main-thread SynchronizationContext for async code.
// Time is simulated: each frame is 0.02 s of game time.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameTime = 0.02f;
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(float at, Action action, object owner, string name, float repeat)> timers = new List<(float, Action, object, string, float)>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(Func<bool> done, Action action)> waiters = new List<(Func<bool>, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly MainThreadContext context = new MainThreadContext();
        static int pendingRequests;

        public static int FrameCount { get; private set; }
        // the clock is kept in double, as Unity keeps it: a float sum of 0.02 steps drifts (50 frames after 1 s of play
        // made 0.99998 s of Time.time)
        static double gameTime, scaledTime;
        public static float GameTime => (float)gameTime;
        /// <summary>Game time scaled by Time.timeScale, as Invoke and WaitForSeconds count it.</summary>
        public static float ScaledTime => (float)scaledTime;
        public static bool QuitRequested { get; internal set; }
        /// <summary>Web requests still running (the player's `wait` waits for them).</summary>
        public static bool RequestsPending => pendingRequests > 0 || waiters.Count > 0;
        /// <summary>Web requests on the wire (not yet answered).</summary>
        public static bool RequestsInFlight => pendingRequests > 0;
        public static void RequestStarted() => Interlocked.Increment(ref pendingRequests);
        public static void RequestEnded() => Interlocked.Decrement(ref pendingRequests);

        /// <summary>Makes the calling thread the main thread: async continuations come back to it between frames.</summary>
        public static void InstallContext() => SynchronizationContext.SetSynchronizationContext(context);

        /// <summary>Destroys every object (kept ones too) and forgets all pending work: a fresh start.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.AllObjects()) if (go.transform.parent == null) DestroyNow(go);
            pendingStart.Clear(); coroutines.Clear(); timers.Clear(); destroyQueue.Clear(); waiters.Clear();
            SceneManagement.SceneManager.ResetEvents();
            QuitRequested = false;
            Time.timeScale = 1f;
            InstallContext();
        }

        // ---------------------------------------------------------------- the frame
        public static void RunFrame()
        {
            InstallContext();
            SceneManagement.SceneManager.ProcessPendingLoads();
            RunStarts();
            Physics.Step(FrameTime);
            if (Time.timeScale > 0f)   // as in Unity, no fixed step while the game is paused
            {
                foreach (var b in Live()) if (b.enabled) Call(b, "FixedUpdate");
                RunCoroutines(c => c.waiting is WaitForFixedUpdate);
            }
            RunStarts();
            foreach (var b in Live()) if (b.enabled && b.started) Call(b, "Update");
            RunTimers();
            context.Pump();
            RunWaiters();
            RunCoroutines(c => c.waiting == null || c.waiting is WaitForSeconds || c.waiting is IEnumerator || c.waiting is Coroutine || c.waiting is AsyncOperation);
            foreach (var b in Live()) if (b.enabled && b.started) Call(b, "LateUpdate");
            RunCoroutines(c => c.waiting is WaitForEndOfFrame);
            FlushDestroy();
            if (SceneManagement.SceneManager.ProcessPendingLoads()) RunStarts();
            FrameCount++;
            gameTime += 0.02;
            scaledTime += 0.02 * Time.timeScale;
        }

        static List<MonoBehaviour> Live()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in GameObject.AllObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.components.ToArray()) if (c is MonoBehaviour m && !m.destroyed && m.awoken) list.Add(m);
            return list;
        }

        static void RunStarts()
        {
            while (true)
            {
                var ready = pendingStart.Where(b => !b.destroyed && b.isActiveAndEnabled).ToList();
                if (ready.Count == 0) return;
                foreach (var b in ready)
                {
                    pendingStart.Remove(b);
                    if (b.started) continue;
                    b.started = true;
                    var r = Call(b, "Start");
                    if (r is IEnumerator e) StartCoroutine(b, e);
                }
            }
        }

        // ---------------------------------------------------------------- lifecycle
        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour m)) { if (c is Behaviour) c.awoken = c.gameObject.activeInHierarchy; return; }
            pendingStart.Add(m);
            if (SceneManagement.SceneManager.FillSerializedFields) deferred.Add(m);
            else if (c.gameObject.activeInHierarchy) Awaken(m);
        }

        static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();
        /// <summary>After a scene's set-up has wired its objects, Awake and OnEnable run, as when a scene file loads.</summary>
        internal static void AwakenDeferred()
        {
            var list = deferred.ToArray();
            deferred.Clear();
            foreach (var m in list) if (!m.destroyed) FillSerializedFields(m);
            foreach (var m in list) if (!m.destroyed && m.gameObject.activeInHierarchy) Awaken(m);
        }

        static void Awaken(MonoBehaviour m)
        {
            if (!m.awoken)
            {
                m.awoken = true;
                Call(m, "Awake");
            }
            if (m.enabled && !m.enabledCalled && !m.destroyed && m.gameObject.activeInHierarchy)
            {
                m.enabledCalled = true;
                Call(m, "OnEnable");
            }
        }

        internal static void Activated(GameObject go)
        {
            if (SceneManagement.SceneManager.FillSerializedFields) return;
            foreach (var c in go.GetComponentsInChildren<Component>(false))
            {
                if (c is MonoBehaviour m) { if (!pendingStart.Contains(m) && !m.started) pendingStart.Add(m); Awaken(m); }
                else c.awoken = true;
            }
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (var m in go.GetComponentsInChildren<MonoBehaviour>(true))
                if (m.enabledCalled) { m.enabledCalled = false; StopAllCoroutines(m); Call(m, "OnDisable"); }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour m)) return;
            if (m.enabled) { if (m.gameObject.activeInHierarchy) Awaken(m); }
            else if (m.enabledCalled) { m.enabledCalled = false; Call(m, "OnDisable"); }
        }

        internal static void QueueDestroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }
        internal static void FlushDestroy()
        {
            var list = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (var o in list) if (!o.destroyed) DestroyNow(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
                go.transform.SetParentRaw(null);
                go.destroyed = true;
                go.transform.destroyed = true;
                GameObject.Forget(go);
            }
            else if (o is Transform t) DestroyNow(t.gameObject);
            else if (o is Component c) { DestroyComponent(c); c.gameObject.components.Remove(c); }
            else o.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour m)
            {
                if (m.enabledCalled) { m.enabledCalled = false; Call(m, "OnDisable"); }
                if (m.awoken) Call(m, "OnDestroy");
                StopAllCoroutines(m);
                CancelInvoke(m, null);
                pendingStart.Remove(m);
            }
            c.destroyed = true;
        }

        public static void ApplicationQuit()
        {
            foreach (var b in Live()) Call(b, "OnApplicationQuit");
            QuitRequested = true;
        }

        // ---------------------------------------------------------------- reflection calls
        internal static MethodInfo FindMethod(Type type, string name, int args = 0)
        {
            if (methods.TryGetValue((type, name + args), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            methods[(type, name + args)] = m;
            return m;
        }

        /// <summary>Calls a message method if the script has one; an exception is logged and the frame goes on.</summary>
        public static object Call(object target, string name)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        internal static void CallMessage(MonoBehaviour target, string name, object value)
        {
            var m = FindMethod(target.GetType(), name, value == null ? 0 : 1) ?? FindMethod(target.GetType(), name, 0);
            if (m == null) return;
            try { m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        public static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        // ---------------------------------------------------------------- serialized references
        /// <summary>What a scene file would do: each null public or [SerializeField] field of type GameObject,
        /// Transform or an engine/UI component gets a new child object named after the field, carrying that component;
        /// arrays, lists and strings are empty and serializable classes new, as Unity's serializer leaves them.</summary>
        internal static void FillSerializedFields(Component c)
        {
            for (var t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (f.IsInitOnly || f.IsNotSerialized || f.GetValue(c) != null) continue;
                    var ft = f.FieldType;
                    // as the scene file's serializer: an array, list or string is empty, a serializable class a new instance
                    if (ft.IsArray) { f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0)); continue; }
                    if (ft == typeof(string)) { f.SetValue(c, ""); continue; }
                    if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) { f.SetValue(c, Activator.CreateInstance(ft)); continue; }
                    if (ft.IsClass && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null) { f.SetValue(c, Activator.CreateInstance(ft)); continue; }
                    bool engineType = ft.Assembly == typeof(Object).Assembly && typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract;
                    if (ft != typeof(GameObject) && ft != typeof(Transform) && !engineType && ft != typeof(RectTransform)) continue;
                    var child = new GameObject(f.Name, c.transform is RectTransform, true);
                    child.transform.SetParentRaw(c.transform);
                    if (ft == typeof(GameObject)) f.SetValue(c, child);
                    else if (ft == typeof(Transform)) f.SetValue(c, child.transform);
                    else f.SetValue(c, child.AddComponent(ft));
                }
        }

        // ---------------------------------------------------------------- timers and Invoke
        public static void At(float time, Action action) => timers.Add((time, action, null, null, -1f));
        internal static void Invoke(MonoBehaviour b, string name, float delay, float repeat)
        {
            var m = FindMethod(b.GetType(), name);
            if (m == null) { Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + name + " couldn't be called."); return; }
            timers.Add((ScaledTime + Math.Max(0, delay), () => { if (!b.destroyed) Call(b, name); }, b, name, repeat));
        }
        internal static void CancelInvoke(MonoBehaviour b, string name) => timers.RemoveAll(t => t.owner == b && (name == null || t.name == name));
        internal static bool IsInvoking(MonoBehaviour b, string name) => timers.Any(t => t.owner == b && (name == null || t.name == name));
        static void RunTimers()
        {
            var due = timers.Where(t => t.at <= (t.owner != null ? ScaledTime : GameTime) + 1e-4f).ToList();
            foreach (var t in due)
            {
                if (!timers.Remove(t)) continue;
                if (t.owner is Object o && o.destroyed) continue;
                if (t.repeat > 0) timers.Add((t.at + t.repeat, t.action, t.owner, t.name, t.repeat));
                Guard(t.action);
            }
        }

        internal static void WhenDone(AsyncOperation op, Action a) => waiters.Add((() => op.isDone, a));
        public static void WhenDone(Func<bool> done, Action a) => waiters.Add((done, a));
        static void RunWaiters()
        {
            foreach (var w in waiters.ToArray())
                if (w.done()) { waiters.Remove(w); Guard(w.action); }
        }

        /// <summary>Runs queued async continuations now (used while waiting for web requests between frames).</summary>
        public static void PumpAsync() => context.Pump();

        // ---------------------------------------------------------------- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            var c = new Coroutine { owner = owner, root = routine };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }
        internal static void StopCoroutine(MonoBehaviour owner, Coroutine c) { if (c != null) { c.done = true; coroutines.Remove(c); } }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator e) { foreach (var c in coroutines.Where(c => c.owner == owner && c.root == e).ToList()) StopCoroutine(owner, c); }
        internal static void StopCoroutine(MonoBehaviour owner, string name) { foreach (var c in coroutines.Where(c => c.owner == owner && c.root.GetType().Name.Contains("<" + name + ">")).ToList()) StopCoroutine(owner, c); }
        internal static void StopAllCoroutines(MonoBehaviour owner) { foreach (var c in coroutines.Where(c => c.owner == owner).ToList()) StopCoroutine(owner, c); }

        static void RunCoroutines(Func<Coroutine, bool> phase)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || !phase(c)) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { StopCoroutine(c.owner, c); continue; }
                if (c.waiting is WaitForSeconds w && ScaledTime - c.waitStart < w.seconds) continue;   // as the script itself would count it
                if (c.waiting is Coroutine inner && !inner.done) continue;
                if (c.waiting is AsyncOperation op && !op.isDone) continue;
                Step(c);
            }
        }

        static void Step(Coroutine c)
        {
            while (c.stack.Count > 0)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; c.stack.Clear(); break; }
                if (!more) { c.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.waiting = y;
                if (y is WaitForSeconds) c.waitStart = ScaledTime;
                if (y is Coroutine inner && inner.done) continue;
                return;
            }
            c.done = true;
            coroutines.Remove(c);
        }

        sealed class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;
            public void Pump()
            {
                int n = queue.Count;
                while (n-- > 0 && queue.TryDequeue(out var item))
                {
                    try { item.Item1(item.Item2); } catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
