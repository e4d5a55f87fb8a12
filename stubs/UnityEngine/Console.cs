// Stand-in for the player's hands and eyes (no Unity counterpart): the console commands of DESIGN.md
// ("click", "down", "type", "send", "key", "wait", "ls", "quit") and the paced interactive loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Engine
    {
        static readonly List<(KeyCode key, float at, int frame)> keyReleases = new List<(KeyCode, float, int)>();
        static float requestedWait;
        static bool quitRequested;
        internal static bool inCommand; // a scene loaded by a command waits for the end of the next frame

        /// <summary>A path "a/b/c" from a root (else from any object named a), or a bare name
        /// anywhere in the scene. Never makes anything.</summary>
        internal static GameObject Lookup(string path, bool activeOnly)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (path.Contains('/'))
            {
                string p = path.TrimStart('/');
                int i = p.IndexOf('/');
                string first = i < 0 ? p : p.Substring(0, i), rest = i < 0 ? "" : p.Substring(i + 1);
                var starts = Roots().Where(g => g.name == first).Concat(SceneObjects().Where(g => g.name == first && g.transform.parent != null));
                foreach (GameObject s in starts)
                {
                    Transform t = s.transform.FindPath(rest, false);
                    if (t != null && (!activeOnly || t.gameObject.activeInHierarchy)) return t.gameObject;
                }
                return null;
            }
            return SceneObjects().FirstOrDefault(g => g.name == path && (!activeOnly || g.activeInHierarchy));
        }
        static GameObject ConsoleFind(string path) => Lookup(path, true) ?? Lookup(path, false);

        static void Say(string s) => Console.Out.WriteLine(s);

        /// <summary>Runs one console command now. "wait" only records the delay that Run honours.</summary>
        public static void Execute(string commandLine)
        {
            string line = (commandLine ?? "").Trim();
            if (line.Length == 0 || line.StartsWith("#")) return;
            string[] w = line.Split(new[] { ' ', '\t' }, 2);
            string cmd = w[0].ToLowerInvariant(), rest = w.Length > 1 ? w[1].Trim() : "";
            string[] args = rest.Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
            inCommand = true;
            try
            {
                switch (cmd)
                {
                    case "quit": quitRequested = true; break;
                    case "wait": requestedWait += float.Parse(rest, CultureInfo.InvariantCulture); break;
                    case "click": case "down": Press(cmd, rest); break;
                    case "type": TypeText(args.Length > 0 ? args[0] : "", rest.Length > (args.Length > 0 ? args[0].Length : 0) ? rest.Substring(args[0].Length).TrimStart() : ""); break;
                    case "send": Send(args); break;
                    case "key": HoldKey(args); break;
                    case "ls": List(rest); break;
                    default: Say("unknown command: " + cmd); break;
                }
            }
            catch (Exception ex) { Say($"{cmd}: {ex.Message}"); }
            finally { inCommand = false; }
        }

        static GameObject Target(string cmd, string path, bool mustBeActive)
        {
            GameObject g = ConsoleFind(path);
            if (g == null) Say($"{cmd}: not found: {path}");
            else if (mustBeActive && !g.activeInHierarchy) { Say($"{cmd}: not active: {path}"); g = null; }
            return g;
        }

        static void Press(string cmd, string path)
        {
            GameObject g = Target(cmd, path, true);
            if (g == null) return;
            var ev = new PointerEventData(EventSystem.current)
            {
                position = Input.mousePosition, pressPosition = Input.mousePosition,
                pointerEnter = g, rawPointerPress = g, clickCount = 1, eligibleForClick = true,
            };
            // The named object gets the events directly: a pointer-down, and for "click" a
            // pointer-click as well. There is no raycast to find the object and no pointer-up.
            // Unity's input module does both: it raycasts to find the object under the pointer,
            // and on release it sends pointer-up before the click.
            bool handled = ExecuteEvents.Dispatch<IPointerDownHandler>(g, ev, h => h.OnPointerDown(ev));
            if (cmd == "click") handled |= ExecuteEvents.Dispatch<IPointerClickHandler>(g, ev, h => h.OnPointerClick(ev));
            if (!handled) Say($"{cmd}: nothing at {path} takes a pointer {(cmd == "click" ? "click" : "down")}");
        }

        static void TypeText(string path, string text)
        {
            GameObject g = Target("type", path, false);
            if (g == null) return;
            if (g.components.OfType<InputField>().FirstOrDefault() is InputField field) field.Submit(text);
            else if (g.components.OfType<Text>().FirstOrDefault() is Text t) t.text = text;
            else Say($"type: no InputField or Text at {path}");
        }

        static void Send(string[] a)
        {
            if (a.Length < 2) { Say("send: send <path> <method> [arg]"); return; }
            GameObject g = Target("send", a[0], false);
            if (g == null) return;
            string arg = a.Length > 2 ? a[2] : null;
            Type ptype = g.components.OfType<MonoBehaviour>()
                .Select(mb => FindMessage(mb.GetType(), a[1], arg != null ? 1 : -1))
                .Where(m => m != null).Select(m => m.GetParameters().FirstOrDefault()?.ParameterType).FirstOrDefault();
            object value = arg == null || ptype == null ? arg : ConvertArg(arg, ptype);
            g.SendMessage(a[1], value);
        }

        static object ConvertArg(string s, Type t)
        {
            if (t == typeof(string) || t == typeof(object)) return s;
            if (typeof(Object).IsAssignableFrom(t))
            {
                GameObject o = ConsoleFind(s);
                if (o == null) throw new ArgumentException("not found: " + s);
                return t == typeof(GameObject) ? o : (object)o.components.FirstOrDefault(t.IsInstanceOfType);
            }
            if (t == typeof(Collision2D)) return new Collision2D { collider = (Collider2D)ConvertArg(s, typeof(Collider2D)) };
            if (t.IsEnum) return Enum.Parse(t, s, true);
            return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }

        static void HoldKey(string[] a)
        {
            if (a.Length < 1) { Say("key: key <KeyCode> [seconds]"); return; }
            var k = (KeyCode)Enum.Parse(typeof(KeyCode), a[0], true);
            float s = a.Length > 1 ? float.Parse(a[1], CultureInfo.InvariantCulture) : 0;
            Input.SetKey(k, true);
            keyReleases.Add((k, Time.unscaledTime + s, Time.frameCount + (inFrame ? 0 : 1)));
        }

        static void ReleaseKeys()
        {
            foreach (var r in keyReleases.ToArray())
                if (Time.frameCount >= r.frame && Time.unscaledTime >= r.at) { keyReleases.Remove(r); Input.SetKey(r.key, false); }
        }

        static void List(string path)
        {
            IEnumerable<GameObject> tops = Roots();
            if (path.Length > 0)
            {
                GameObject g = Target("ls", path, false);
                if (g == null) return;
                tops = new[] { g };
            }
            var sb = new StringBuilder();
            foreach (GameObject g in tops.ToArray()) ListOne(g, "", sb);
            Console.Out.Write(sb.ToString());
        }

        static void ListOne(GameObject g, string indent, StringBuilder sb)
        {
            sb.Append(indent).Append(g.name).Append(g.activeSelf ? "" : " (inactive)");
            string[] comps = g.components.Where(c => !(c is Transform)).Select(c => c.GetType().Name).ToArray();
            if (comps.Length > 0) sb.Append(" [").Append(string.Join(", ", comps)).Append(']');
            string text = g.components.OfType<InputField>().FirstOrDefault()?.text ?? g.components.OfType<Text>().FirstOrDefault()?.text;
            if (text != null) sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
            sb.Append('\n');
            foreach (Transform c in g.transform.children.ToArray()) ListOne(c.gameObject, indent + "  ", sb);
        }

        /// <summary>The interactive loop: frames paced to Application.targetFrameRate (30 when unset),
        /// console lines read on a background thread and run between frames, until "quit" or the end
        /// of input once the waits and held keys asked for are over.</summary>
        public static void Run(TextReader console)
        {
            var queue = new ConcurrentQueue<string>();
            int eof = 0;
            var reader = new Thread(() =>
            {
                try { string l; while ((l = console.ReadLine()) != null) queue.Enqueue(l); }
                catch (Exception) { }
                Interlocked.Exchange(ref eof, 1);
            }) { IsBackground = true, Name = "console" };
            reader.Start();
            var clock = System.Diagnostics.Stopwatch.StartNew();
            double waitUntil = 0, last = 0;
            quitRequested = false;
            while (true)
            {
                double now = clock.Elapsed.TotalSeconds;
                while (now >= waitUntil && !quitRequested && queue.TryDequeue(out string line))
                {
                    requestedWait = 0;
                    Execute(line);
                    if (requestedWait > 0) waitUntil = clock.Elapsed.TotalSeconds + requestedWait;
                }
                if (quitRequested) return;
                if (Volatile.Read(ref eof) == 1 && queue.IsEmpty && now >= waitUntil && keyReleases.Count == 0) return;
                int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
                float dt = (float)Math.Min(Math.Max(now - last, 0.001), 1.0 / 3);
                last = now;
                Step(dt);
                double next = now + 1.0 / fps;
                while (clock.Elapsed.TotalSeconds < next) Thread.Sleep(1);
            }
        }
    }
}
