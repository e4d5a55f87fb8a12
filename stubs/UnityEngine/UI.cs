// Stand-in for Unity's uGUI (UnityEngine.UI), its events (UnityEngine.Events) and pointer events
// (UnityEngine.EventSystems): nothing is drawn; a Text's or InputField's text change prints
// "<path>: <text>"; Button and Toggle answer a pointer click as in Unity; the console's click/down
// reach IPointer*Handler components through ExecuteEvents.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners added while the start builds a scene or prefab are "persistent" (as if
    /// wired in the inspector): Instantiate copies them, re-aimed at the clone when their target is
    /// an object of the cloned hierarchy. Listeners added at run time are not copied.</summary>
    public abstract class UnityEventBase
    {
        internal List<Delegate> persistent = new List<Delegate>(), runtime = new List<Delegate>();
        protected void Add(Delegate d) { if (d != null) (Engine.Building ? persistent : runtime).Add(d); }
        /// <summary>
        /// This stub also removes persistent listeners, whereas Unity's RemoveListener removes only
        /// those added at run time.
        /// </summary>
        protected void Remove(Delegate d) { runtime.Remove(d); persistent.Remove(d); }
        protected Delegate[] Listeners() => persistent.Concat(runtime).ToArray();
        /// <summary>Removes every listener (the persistent ones too: the game relies on it).</summary>
        public void RemoveAllListeners() { runtime.Clear(); persistent.Clear(); }

        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var e = (UnityEventBase)MemberwiseClone();
            e.runtime = new List<Delegate>();
            var closures = new Dictionary<object, object>();
            e.persistent = persistent.Select(d => d.Target == null ? d : Delegate.CreateDelegate(d.GetType(), Retarget(d.Target, map, closures), d.Method)).ToList();
            return e;
        }

        /// <summary>An object of the cloned hierarchy → its clone; a lambda's closure → a copy whose
        /// captured objects are re-aimed the same way; anything else stays.</summary>
        static object Retarget(object target, Dictionary<Object, Object> map, Dictionary<object, object> closures)
        {
            if (target is Object o) return map.TryGetValue(o, out Object to) ? to : o;
            Type t = target.GetType();
            if (!t.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false) || t.IsValueType) return target;
            if (closures.TryGetValue(target, out object done)) return done;
            object copy = closures[target] = typeof(object).GetMethod("MemberwiseClone", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(target, null);
            foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                if (f.GetValue(target) is object v) f.SetValue(copy, Retarget(v, map, closures));
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (UnityAction a in Listeners()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg) { foreach (UnityAction<T0> a in Listeners()) a(arg); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem placeholder;
        /// <summary>The scene's EventSystem, else a plain one kept outside any object.</summary>
        public static EventSystem current => Object.FindObjectOfType<EventSystem>() ?? (placeholder ??= new EventSystem());
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { currentInputModule = eventSystem; }
        public EventSystem currentInputModule { get; }
        public bool used { get; private set; }
        public void Use() => used = true;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerEnter { get; set; }
        /// <summary>
        /// Fixed to Camera.main, whereas Unity gives the camera that took the press, which is null
        /// for an overlay canvas.
        /// </summary>
        public Camera pressEventCamera => Camera.main;
        public int clickCount { get; set; }
        public bool eligibleForClick { get; set; }
        public bool dragging { get; set; }
    }

    /// <summary>Sends a pointer event as the EventSystem would: to the first object from target
    /// upwards that has an active handler of that kind; an exception in a handler is logged.</summary>
    public static class ExecuteEvents
    {
        internal static bool Dispatch<T>(GameObject target, PointerEventData ev, Action<T> call) where T : IEventSystemHandler
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                T[] handlers = t.gameObject.components
                    .Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToArray();
                if (handlers.Length == 0) continue;
                if (typeof(T) == typeof(IPointerDownHandler) || typeof(T) == typeof(IPointerClickHandler)) ev.pointerPress = t.gameObject;
                foreach (T h in handlers) Engine.Guard(() => call(h));
                return true;
            }
            return false;
        }
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
    }

    public static class RectTransformUtility
    {
        /// <summary>The screen point mapped through the camera (plain mapping), onto the rectangle's plane.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Object.IsNull(cam) ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint);
            worldPoint.z = Object.IsNull(rect) ? 0 : rect.position.z;
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }
    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string value = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public float lineSpacing { get; set; } = 1f;
        /// <summary>Each change prints "&lt;path&gt;: &lt;text&gt;" (the screen).</summary>
        public virtual string text
        {
            get => value;
            set
            {
                value ??= "";
                if (value == this.value) return;
                this.value = value;
                UIPrint.Show(this, value);
            }
        }
        /// <summary>Lines (explicit, and wrapped at the width) × the line height.</summary>
        public float preferredHeight
        {
            get
            {
                float width = (transform as RectTransform)?.sizeDelta.x ?? 100f;
                int perLine = Math.Max(1, (int)(width / Math.Max(1, fontSize)));
                int lines = value.Split('\n').Sum(l => Math.Max(1, (l.Length + perLine - 1) / perLine));
                return lines * fontSize * 1.15f * lineSpacing;
            }
        }
    }

    internal static class UIPrint
    {
        internal static void Show(Component c, string text)
        {
            if (c.gameObject == null || c.gameObject.IsAsset || Engine.Building) return;
            Debug.Log(c.transform.Path + ": " + text);
        }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public Material material { get; set; }
        /// <summary>Sizes the rectangle to the sprite's pixel size.</summary>
        public void SetNativeSize()
        {
            if (sprite != null && transform is RectTransform rt) rt.sizeDelta = sprite.rect.size;
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public bool IsInteractable() => interactable && isActiveAndEnabled;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        bool on;
        ToggleGroup toggleGroup;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        /// <summary>Setting a new value fires onValueChanged; turning on turns the group's others off.</summary>
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                if (!value && toggleGroup != null && !toggleGroup.allowSwitchOff && toggleGroup.ActiveToggles().All(t => t == this) && isActiveAndEnabled) return;
                on = value;
                if (on && toggleGroup != null) toggleGroup.TurnOthersOff(this);
                onValueChanged.Invoke(on);
            }
        }
        public ToggleGroup group
        {
            get => toggleGroup;
            set
            {
                toggleGroup?.toggles.Remove(this);
                toggleGroup = value;
                if (toggleGroup == null) return;
                if (!toggleGroup.toggles.Contains(this)) toggleGroup.toggles.Add(this);
                if (on) toggleGroup.TurnOthersOff(this);
            }
        }
        internal void SetIsOnWithoutNotify(bool value) => on = value;
        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable()) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }
        internal void TurnOthersOff(Toggle keep)
        {
            foreach (Toggle t in toggles.ToArray()) if (t != keep && !t.destroyed && t.isOn) t.SetOff();
        }
        internal IEnumerable<Toggle> ActiveToggles() => toggles.Where(t => !t.destroyed && t.isOn);
    }

    public static class ToggleExtensions
    {
        internal static void SetOff(this Toggle t)
        {
            if (!t.isOn) return;
            t.SetIsOnWithoutNotify(false);
            t.onValueChanged.Invoke(false);
        }
    }

    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        string value = "";
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        /// <summary>Each change prints "&lt;path&gt;: &lt;text&gt;" and fires onValueChanged.</summary>
        public string text
        {
            get => value;
            set
            {
                value ??= "";
                if (value == this.value) return;
                this.value = value;
                UIPrint.Show(this, value);
                onValueChanged.Invoke(value);
            }
        }
        /// <summary>The player typed text and left the field (console "type").</summary>
        internal void Submit(string typed)
        {
            text = typed;
            onEndEdit.Invoke(value);
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float v;
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float value
        {
            get => v;
            set
            {
                float n = Mathf.Clamp(value, minValue, maxValue);
                if (n == v) return;
                v = n;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class LayoutGroup : UIBehaviour { }
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;
    }

    public class GraphicRaycaster : UIBehaviour { }
}
