// Stand-in for Unity's UnityEngine.GameObject, Component, Behaviour and MonoBehaviour: the object
// model (components, active flags, tags, Find, SendMessage), with the lifecycle, coroutines and
// Invoke driven by Engine. On a placeholder (see Placeholders) GetComponent adds a blank component.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Each object registers with Engine when built and is a placeholder if Engine.Building is set
    /// at that moment. Its transform is always its first component, and later ones are appended in
    /// the order added. Changing an active or enabled flag passes the object to Engine.Reconcile.
    /// Messages, coroutines and Invoke go through Engine as well.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool placeholder, keepOnLoad, assetRoot;
        bool active = true;
        readonly Transform tr;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            placeholder = Engine.Building;
            // Every object gets a RectTransform here, where Unity gives a plain Transform unless a
            // RectTransform is asked for.
            tr = new RectTransform();
            tr.go = this;
            this.components.Add(tr);
            Engine.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag in this stub; Unity throws when the tag is not defined
        /// in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (tr.parent == null || tr.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;
        internal bool IsAsset => tr.root.gameObject.assetRoot;

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Engine.Reconcile(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed.");
            if (typeof(Transform).IsAssignableFrom(type)) return tr;
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return placeholder ? Placeholders.AddBlank(this, type) : null;
        }
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            foreach (GameObject g in Walk(includeInactive))
                foreach (Component c in g.components) if (type.IsInstanceOfType(c)) return c;
            return placeholder ? Placeholders.AddBlank(this, type) : null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Walk(includeInactive).SelectMany(g => g.components).OfType<T>().ToArray();

        /// <summary>This object, then its descendants (depth first); inactive ones only when asked.</summary>
        internal IEnumerable<GameObject> Walk(bool includeInactive = true)
        {
            yield return this;
            foreach (Transform child in tr.children.ToArray())
                if (!child.destroyed && (includeInactive || child.gameObject.activeSelf))
                    foreach (GameObject g in child.gameObject.Walk(includeInactive)) yield return g;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
            {
                MethodInfo m = Engine.FindMessage(mb.GetType(), methodName, value != null ? 1 : -1);
                if (m == null) continue;
                received = true;
                object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
                Engine.Call(mb, m, args);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        /// <summary>A name anywhere in the scene (active objects), or a path "a/b/c" from a root.
        /// No match: the path is made as placeholders in the current scene.</summary>
        public static GameObject Find(string name)
        {
            GameObject found = Engine.Lookup(name, activeOnly: true);
            if (found != null || string.IsNullOrEmpty(name)) return found;
            if (Engine.Lookup(name, activeOnly: false) != null) return null; // exists, but inactive
            return Placeholders.MakePath(name);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public bool CompareTag(string t) => go.CompareTag(t);
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set { if (isEnabled == value) return; isEnabled = value; if (go != null) Engine.Reconcile(go); }
        }
        public bool isActiveAndEnabled => isEnabled && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        // Lifecycle state kept by Engine.
        internal bool awoken, awaking, enabledCalled, started;

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (go == null || destroyed || !go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => c.root == routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, c => c == routine);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1);
        public void CancelInvoke() => Engine.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
        public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);
    }

    public class MissingReferenceException : Exception { public MissingReferenceException(string m) : base(m) { } }
}
