// Stand-in for Unity's player loop (no Unity counterpart as a class): keeps every object, runs the
// lifecycle (Awake/OnEnable/Start/FixedUpdate/Update/LateUpdate/OnGUI/OnDisable/OnDestroy, found by
// name at any visibility), coroutines, Invoke, end-of-frame Destroy and scene loads; Step runs one
// frame, Run the paced interactive loop with the console (Console.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Inv> invokes = new List<Inv>();
        static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
        static readonly List<Component> made = new List<Component>();
        static int buildDepth;
        internal static int suspended; // Instantiate copying: no lifecycle yet
        internal static bool inFrame;

        /// <summary>Runs once a frame after Update and the coroutines (DOTween's tweens hang here).</summary>
        public static event Action FrameUpdate;
        /// <summary>Runs in Reset, after the world is gone (DOTween drops its tweens here).</summary>
        public static event Action Resetting;

        class Inv { public MonoBehaviour mb; public string name; public float due, repeat; }

        // ---------------------------------------------------------------- registry and building

        internal static void Register(GameObject go) => objects.Add(go);

        /// <summary>Live objects of the scene (DontDestroyOnLoad ones included; prefab assets not).</summary>
        internal static IEnumerable<GameObject> SceneObjects() =>
            objects.ToArray().Where(g => !g.destroyed && !g.IsAsset);
        internal static IEnumerable<GameObject> Roots() => SceneObjects().Where(g => g.transform.parent == null);

        internal static bool Building => buildDepth > 0;
        /// <summary>Objects made until the matching EndBuild are placeholders; components added are
        /// "made by the stand-in" (fields filled at EndBuild); their lifecycle waits for EndBuild.</summary>
        internal static void BeginBuild() => buildDepth++;
        internal static void EndBuild()
        {
            if (buildDepth > 1) { buildDepth--; return; }
            try
            {
                while (made.Count > 0)
                {
                    Component[] batch = made.ToArray(); made.Clear();
                    foreach (Component c in batch) if (!c.destroyed) Placeholders.Fill(c);
                }
            }
            finally { buildDepth = 0; Placeholders.EndBuild(); }
            foreach (GameObject root in objects.ToArray())
                if (!root.destroyed && root.transform.parent == null) Reconcile(root);
        }
        /// <summary>Runs build inside BeginBuild/EndBuild.</summary>
        internal static T Build<T>(Func<T> build)
        {
            BeginBuild();
            try { return build(); }
            finally { EndBuild(); }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (Building) made.Add(c); else Reconcile(c.gameObject);
        }

        /// <summary>Brings each behaviour under go in line with its object's state: Awake and
        /// OnEnable when it comes alive (active in the scene, not building), OnDisable when it stops.
        /// A behaviour still inside its Awake gets OnEnable from the outer call, once Awake returns.</summary>
        internal static void Reconcile(GameObject go)
        {
            if (Building || suspended > 0 || Object.IsNull(go)) return;
            foreach (GameObject g in go.Walk(true).ToArray())
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.destroyed || mb.go != g) continue;
                    bool running = !g.destroyed && g.activeInHierarchy && !g.IsAsset;
                    if (running && !mb.awoken) { mb.awoken = mb.awaking = true; CallMessage(mb, "Awake"); mb.awaking = false; running = !g.destroyed && g.activeInHierarchy && !g.IsAsset; }
                    if (running && mb.enabled && !mb.enabledCalled && !mb.destroyed && !mb.awaking) { mb.enabledCalled = true; CallMessage(mb, "OnEnable"); }
                    else if ((!running || !mb.enabled) && mb.enabledCalled) { mb.enabledCalled = false; CallMessage(mb, "OnDisable"); }
                    if (!running) StopCoroutines(mb, c => true);
                }
        }

        // ---------------------------------------------------------------- messages by name

        static readonly Dictionary<(Type, string, int), MethodInfo> messageCache = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The most derived method of that name, any visibility. args: 0 = none, 1 = one
        /// (or none), -1 = none preferred, else one.</summary>
        internal static MethodInfo FindMessage(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (messageCache.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                MethodInfo[] ms = t.GetMethods(AnyInstance).Where(m => m.Name == name && m.GetParameters().Length <= 1).ToArray();
                found = args == 0 ? ms.FirstOrDefault(m => m.GetParameters().Length == 0)
                      : args == 1 ? ms.FirstOrDefault(m => m.GetParameters().Length == 1) ?? ms.FirstOrDefault()
                      : ms.FirstOrDefault(m => m.GetParameters().Length == 0) ?? ms.FirstOrDefault();
            }
            return messageCache[key] = found;
        }

        internal static void CallMessage(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMessage(mb.GetType(), name, 0);
            if (m != null) Call(mb, m, null);
        }

        /// <summary>Calls m; an IEnumerator result runs as a coroutine; an exception is logged.</summary>
        internal static void Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                object r = m.Invoke(mb, args);
                // An IEnumerator returned by a message on an inactive object is dropped without
                // any message. Unity's StartCoroutine logs an error when its object is inactive.
                if (r is IEnumerator e && mb.go != null && mb.go.activeInHierarchy) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            catch (Exception ex) { Debug.LogException(ex); }
        }

        internal static void Guard(Action a)
        {
            try { a(); } catch (Exception ex) { Debug.LogException(ex is TargetInvocationException t && t.InnerException != null ? t.InnerException : ex); }
        }

        // ---------------------------------------------------------------- coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, root = routine };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.owner == (object)owner && !c.done && which(c)) c.done = true;
        }

        /// <summary>Runs c until its next yield and records what it waits for.</summary>
        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); c.done = true; return; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.readyFrame = Time.frameCount + 1;
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                if (y is WaitForEndOfFrame && inFrame) c.readyFrame = Time.frameCount;
                return;
            }
        }

        enum Phase { Fixed, Frame, EndOfFrame }

        static void ResumeCoroutines(Phase phase)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                GameObject g = c.owner.go;
                if (c.owner.destroyed || (g != null && (g.destroyed || !g.activeInHierarchy))) { c.done = true; continue; }
                object w = c.wait;
                bool ready = phase == Phase.Fixed ? w is WaitForFixedUpdate
                    : phase == Phase.EndOfFrame ? w is WaitForEndOfFrame && Time.frameCount >= c.readyFrame
                    : !(w is WaitForFixedUpdate) && !(w is WaitForEndOfFrame) && Time.frameCount >= c.readyFrame && w switch
                    {
                        WaitForSeconds _ => Time.time >= c.resumeAt,
                        CustomYieldInstruction cy => !cy.keepWaiting,
                        AsyncOperation op => op.isDone,
                        Coroutine other => other.done,
                        _ => true,
                    };
                if (ready) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float repeat) =>
            invokes.Add(new Inv { mb = mb, name = name, due = Time.time + time, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour mb, string name) =>
            invokes.RemoveAll(i => i.mb == (object)mb && (name == null || i.name == name));
        internal static bool IsInvoking(MonoBehaviour mb, string name) =>
            invokes.Any(i => i.mb == (object)mb && (name == null || i.name == name));

        static void RunInvokes()
        {
            foreach (Inv i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || Time.time < i.due) continue;
                if (i.mb.destroyed) { invokes.Remove(i); continue; }
                if (i.repeat > 0) i.due += i.repeat; else invokes.Remove(i);
                MethodInfo m = FindMessage(i.mb.GetType(), i.name, 0);
                if (m == null) Debug.LogError($"Trying to Invoke method: {i.mb.GetType().Name}.{i.name} couldn't be called.");
                else Call(i.mb, m, null);
            }
        }

        // ---------------------------------------------------------------- destroying

        internal static void ScheduleDestroy(Object obj, float t) => destroys.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                GameObject[] all = go.Walk(true).ToArray();
                foreach (GameObject g in all)
                    foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
                        if (mb.enabledCalled) { mb.enabledCalled = false; CallMessage(mb, "OnDisable"); }
                foreach (GameObject g in all)
                    foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
                        if (mb.awoken && !mb.destroyed) CallMessage(mb, "OnDestroy");
                go.transform.parentT?.children.Remove(go.transform);
                go.transform.parentT = null;
                foreach (GameObject g in all)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                }
            }
            else if (obj is Transform)
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.enabledCalled) { mb.enabledCalled = false; CallMessage(mb, "OnDisable"); }
                    if (mb.awoken) CallMessage(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.go?.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void RunDestroys()
        {
            foreach (var d in destroys.ToArray())
                if (Time.time >= d.due) { destroys.Remove(d); DestroyNow(d.obj); }
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        // ---------------------------------------------------------------- the frame

        static void ForEach(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.started || !mb.enabledCalled || !mb.enabled || !mb.go.activeInHierarchy) continue;
                MethodInfo m = FindMessage(mb.GetType(), message, 0);
                if (m != null) Call(mb, m, null);
            }
        }

        /// <summary>Runs exactly one frame of frameSeconds (before Time.timeScale), unpaced.</summary>
        public static void Step(float frameSeconds = 1f / 45)
        {
            if (inFrame) throw new InvalidOperationException("Engine.Step called from inside a frame");
            inFrame = true;
            try
            {
                Time.BeginFrame(frameSeconds);
                foreach (MonoBehaviour mb in behaviours.ToArray())
                    if (!mb.destroyed && !mb.started && mb.enabledCalled) { mb.started = true; CallMessage(mb, "Start"); }
                // The catch-up loop runs at most ten fixed steps a frame and then drops the rest
                // of the backlog by setting fixedTime to time. Unity limits catch-up through
                // Time.maximumDeltaTime instead, which this stub does not have. With the default
                // 1/45 s frame and 0.02 s fixed step, each frame runs about 1.11 fixed steps, so
                // most frames run one and roughly every ninth runs two.
                for (int n = 0; Time.fixedTime + Time.fixedDeltaTime <= Time.time; n++)
                {
                    if (n == 10) { Time.fixedTime = Time.time; break; }
                    Time.fixedTime += Time.fixedDeltaTime;
                    Time.inFixed = true;
                    ForEach("FixedUpdate");
                    ResumeCoroutines(Phase.Fixed);
                    Time.inFixed = false;
                }
                ForEach("Update");
                RunInvokes();
                ResumeCoroutines(Phase.Frame);
                SceneManagement.SceneManager.Tick();
                Guard(() => FrameUpdate?.Invoke());
                ForEach("LateUpdate");
                // OnGUI is called once a frame with no GUI event behind it. Unity calls it at
                // least twice a frame, for layout and for repaint, and again for each input event.
                ForEach("OnGUI");
                ResumeCoroutines(Phase.EndOfFrame);
                RunDestroys();
                SceneManagement.SceneManager.EndOfFrame();
                Input.EndFrame();
                ReleaseKeys();
            }
            finally { inFrame = false; Time.inFixed = false; }
        }

        /// <summary>Steps frames (unpaced, 1/45 s each) until done() or maxSeconds of real time,
        /// sleeping a moment between frames so HTTP replies can land.</summary>
        public static bool StepUntil(Func<bool> done, float maxSeconds = 30)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            while (sw.Elapsed.TotalSeconds < maxSeconds)
            {
                if (done()) return true;
                Step();
                System.Threading.Thread.Sleep(1);
            }
            return done();
        }

        /// <summary>A fresh world: every object, declaration, pending call and setting goes.</summary>
        public static void Reset()
        {
            // OnDestroy may make new objects (a singleton's Instance): a few passes, then the rest
            // goes without callbacks.
            for (int pass = 0; pass < 3; pass++)
                foreach (GameObject g in objects.ToArray())
                    if (!g.destroyed && g.transform.parent == null) DestroyNow(g);
            foreach (GameObject g in objects)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); made.Clear();
            buildDepth = 0; suspended = 0; inFrame = false; keyReleases.Clear(); requestedWait = 0; quitRequested = false;
            Placeholders.Reset();
            Resources.ResetAll();
            SceneManagement.SceneManager.ResetAll();
            Time.ResetAll();
            Input.ResetAll();
            Application.ResetAll();
            Camera.ResetAll();
            Guard(() => Resetting?.Invoke());
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int readyFrame;
        internal float resumeAt;
        internal bool done;
    }
}
