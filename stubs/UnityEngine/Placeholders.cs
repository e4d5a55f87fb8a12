// Stand-in for what Unity's scene and prefab files would hold (no Unity counterpart as a class): the
// placeholders of DESIGN.md ("Placeholders") — missing paths, children and components made blank on
// first use, and the serialized fields of stand-in-made components filled — and Instantiate's clone.
#pragma warning disable SYSLIB0050 // FieldInfo.IsNotSerialized: Unity's [NonSerialized] rule
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Placeholders
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        // How deep in script templates a component sits (a template's template...), while building.
        static readonly Dictionary<Component, int> templateDepth = new Dictionary<Component, int>();

        internal static void Reset() => templateDepth.Clear();
        internal static void EndBuild() => templateDepth.Clear();

        /// <summary>GameObject.Find with no match: the path made as placeholders in the scene.</summary>
        internal static GameObject MakePath(string path)
        {
            string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            return Engine.Build(() =>
            {
                // A missing root is made as a plain GameObject, not flagged placeholder like the
                // children made below it, while Unity's GameObject.Find gives null for any path it
                // cannot match.
                GameObject root = Engine.Roots().FirstOrDefault(g => g.name == parts[0]) ?? new GameObject(parts[0]);
                Transform t = root.transform;
                foreach (string part in parts.Skip(1)) t = t.FindPath(part, false) ?? MakeChild(t, part);
                return t.gameObject;
            });
        }

        internal static Transform MakeChild(Transform parent, string name) => Engine.Build(() =>
        {
            var g = new GameObject(name) { placeholder = true };
            g.transform.SetParent(parent, false);
            return g.transform;
        });

        static bool IsBaseType(Type t) => t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);

        /// <summary>GetComponent on a placeholder that found nothing: a blank component of a concrete
        /// type, its fields filled, alive at once if its object is.</summary>
        internal static Component AddBlank(GameObject g, Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface ||
                type.ContainsGenericParameters || IsBaseType(type)) return null;
            return Engine.Build(() => g.AddComponent(type));
        }

        internal static bool IsGameScript(Type t)
        {
            if (!typeof(MonoBehaviour).IsAssignableFrom(t)) return false;
            string asm = t.Assembly.GetName().Name;
            return asm != "UnityEngine" && asm != "DOTween" && asm != "Water2D";
        }

        /// <summary>The fields Unity would serialize, from the type down to (not including) its
        /// engine base (Component/Behaviour/MonoBehaviour).</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && !IsBaseType(t) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (!f.IsInitOnly && !f.IsNotSerialized && !f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute)) &&
                        (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        yield return f;
        }

        /// <summary>Fills each null serialized field of an engine object type (or empty array/list
        /// of one) of a component the stand-in made. Runs while building, before its Awake.</summary>
        internal static void Fill(Component c)
        {
            if (c.gameObject == null || c is Transform) return;
            templateDepth.TryGetValue(c, out int depth);
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                Type ft = f.FieldType;
                try
                {
                    if (ft.IsArray && ft.GetArrayRank() == 1 && IsObjectType(ft.GetElementType()))
                    {
                        var arr = (Array)f.GetValue(c);
                        if (arr != null && arr.Length > 0) continue;
                        Type et = ft.GetElementType();
                        arr = Array.CreateInstance(et, 10);
                        // An empty or null array field always gets ten made entries, so a field
                        // named spawns holds spawns_1 to spawns_10, where Unity keeps the length
                        // the scene stored, empty included.
                        for (int i = 0; i < 10; i++) arr.SetValue(Make(c, et, f.Name + "_" + (i + 1), depth), i);
                        f.SetValue(c, arr);
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsObjectType(ft.GetGenericArguments()[0]))
                    {
                        var list = (IList)f.GetValue(c);
                        if (list != null && list.Count > 0) continue;
                        list ??= (IList)Activator.CreateInstance(ft);
                        for (int i = 0; i < 10; i++) list.Add(Make(c, ft.GetGenericArguments()[0], f.Name + "_" + (i + 1), depth));
                        f.SetValue(c, list);
                    }
                    else if (IsObjectType(ft) && Object.IsNull(f.GetValue(c) as Object))
                    {
                        Object v = Make(c, ft, f.Name, depth);
                        if (v != null) f.SetValue(c, v);
                    }
                }
                catch (Exception ex) { Debug.LogWarning($"placeholder for {c.GetType().Name}.{f.Name}: {ex.Message}"); }
            }
        }

        static bool IsObjectType(Type t) => typeof(Object).IsAssignableFrom(t) && t != typeof(Object);

        static Object Make(Component owner, Type t, string name, int depth)
        {
            if (!typeof(GameObject).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t))
                return Resources.BlankAsset(t, name);
            if (t.IsAbstract || t.IsInterface || IsBaseType(t)) return null;
            bool script = IsGameScript(t);
            // Game-script fields two template levels down stay null, so scripts whose fields name
            // scripts do not build an endless chain of made children; Unity leaves an unset field
            // null at any depth.
            if (script && depth >= 2) return null;
            Transform child = FindDescendant(owner.transform, name);
            if (child == null)
            {
                child = MakeChild(owner.transform, name);
                if (script) child.gameObject.SetActive(false);
            }
            if (t == typeof(GameObject)) return child.gameObject;
            if (typeof(Transform).IsAssignableFrom(t)) return child;
            Component comp = child.gameObject.components.FirstOrDefault(t.IsInstanceOfType) ?? child.gameObject.AddComponent(t);
            if (script) templateDepth[comp] = depth + 1;
            return comp;
        }

        static Transform FindDescendant(Transform t, string name)
        {
            var queue = new Queue<Transform>(t.children);
            while (queue.Count > 0)
            {
                Transform c = queue.Dequeue();
                if (c.destroyed) continue;
                if (c.name == name) return c;
                foreach (Transform cc in c.children) queue.Enqueue(cc);
            }
            return null;
        }
    }

    /// <summary>Instantiate: the hierarchy and its components copied, references into the copied
    /// hierarchy pointing at the copies. Engine components keep all their state; game scripts are
    /// constructed anew and get their serialized fields, as Unity's serialization would copy them.</summary>
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent = null)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            GameObject root;
            Engine.suspended++;
            try
            {
                root = CopyObject(src, map, pairs);
                root.name = src.name + "(Clone)";
                foreach (var (from, to) in pairs) CopyFields(from, to, map);
                if (!Object.IsNull(parent)) root.transform.SetParent(parent, false);
                else
                {
                    root.transform.position = position ?? src.transform.position;
                    root.transform.rotation = rotation ?? src.transform.rotation;
                }
            }
            finally { Engine.suspended--; }
            Engine.Reconcile(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CopyObject(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name) { placeholder = src.placeholder, tag = src.tag, layer = src.layer };
            g.SetActive(src.activeSelf);
            Transform st = src.transform, gt = g.transform;
            gt.localPosition = st.localPosition; gt.localRotation = st.localRotation; gt.localScale = st.localScale;
            if (st is RectTransform sr && gt is RectTransform gr)
            { gr.sizeDelta = sr.sizeDelta; gr.pivot = sr.pivot; gr.anchorMin = sr.anchorMin; gr.anchorMax = sr.anchorMax; }
            map[src] = g; map[st] = gt;
            foreach (Component c in src.components.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = Placeholders.IsGameScript(c.GetType())
                    ? (Component)Activator.CreateInstance(c.GetType(), true)
                    : (Component)c.ShallowCopy();
                copy.go = g;
                if (copy is Behaviour b) b.isEnabled = ((Behaviour)c).isEnabled;
                if (copy is MonoBehaviour mb) { mb.awoken = mb.awaking = mb.enabledCalled = mb.started = false; Engine.behaviours.Add(mb); }
                g.components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in st.children.ToArray())
            {
                if (child.destroyed) continue;
                Transform ct = CopyObject(child.gameObject, map, pairs).transform;
                ct.parentT = gt;
                gt.children.Add(ct);
            }
            return g;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool script = Placeholders.IsGameScript(from.GetType());
            IEnumerable<FieldInfo> fields = script ? Placeholders.SerializedFields(from.GetType()).Where(f => Serializable(f.FieldType))
                : AllFields(from.GetType());
            foreach (FieldInfo f in fields)
                f.SetValue(to, Copy(f.GetValue(from), map, script, 0));
        }

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields)) yield return f;
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            // Arrays and lists whose elements are arrays or lists also count as serializable here
            // and are copied, while Unity does not serialize such nested collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
            string asm = t.Assembly.GetName().Name;
            return t.IsDefined(typeof(SerializableAttribute), false) && !asm.StartsWith("System") && asm != "LitJson" && !typeof(Delegate).IsAssignableFrom(t);
        }

        static object Copy(object v, Dictionary<Object, Object> map, bool script, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case UnityEventBase e: return e.CloneFor(map);
                case string _: return v;
                case Array a:
                    {
                        Array r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                        for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, script, depth + 1), i);
                        return r;
                    }
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    {
                        var r = (IList)Activator.CreateInstance(v.GetType());
                        foreach (object x in l) r.Add(Copy(x, map, script, depth + 1));
                        return r;
                    }
            }
            Type t = v.GetType();
            // Past eight levels of nested serializable objects the value is shared with the
            // original rather than copied, while Unity's serializer stops at ten levels of depth.
            if (!script || t.IsPrimitive || t.IsEnum || t.IsValueType || depth > 7 || !Serializable(t)) return v;
            object copy = Activator.CreateInstance(t, true);
            foreach (FieldInfo f in Placeholders.SerializedFields(t).Where(f => Serializable(f.FieldType)))
                f.SetValue(copy, Copy(f.GetValue(v), map, true, depth + 1));
            return copy;
        }
    }
}
