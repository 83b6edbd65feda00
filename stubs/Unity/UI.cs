// Stand-in for Unity UI (UnityEngine.UI), TextMeshPro (TMPro), the event system (UnityEngine.EventSystems)
// and UnityEvent (UnityEngine.Events): widgets keep their state and raise their events as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    /// <summary>
    /// Imitates the Unity UI, TextMeshPro, event-system and UnityEvent classes in plain C#. Widgets
    /// keep their values in fields and raise their UnityEvents from setters. Pointer clicks reach
    /// them through ExecuteEvents.Execute, and selection and screen-point hits go through
    /// EventSystem.current. Each event invokes a copy of its listener list, so a listener may add
    /// or remove listeners while it runs.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 a);
    public delegate void UnityAction<T0, T1>(T0 a, T1 b);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Copy();
        public void RemoveAllListeners() => Clear();
        internal abstract void Clear();
    }
    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction a) => calls.Add(a);
        public void RemoveListener(UnityAction a) => calls.Remove(a);
        public void Invoke() { foreach (var c in calls.ToList()) c(); }
        internal override UnityEventBase Copy() => new UnityEvent { calls = calls.ToList() };
        internal override void Clear() => calls.Clear();
    }
    public class UnityEvent<T> : UnityEventBase
    {
        List<UnityAction<T>> calls = new List<UnityAction<T>>();
        public void AddListener(UnityAction<T> a) => calls.Add(a);
        public void RemoveListener(UnityAction<T> a) => calls.Remove(a);
        public void Invoke(T v) { foreach (var c in calls.ToList()) c(v); }
        internal override UnityEventBase Copy() { var e = (UnityEvent<T>)MemberwiseClone(); e.calls = calls.ToList(); return e; }
        internal override void Clear() => calls.Clear();
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
    public class BaseEventData { public BaseEventData(EventSystem es) { } }
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem es) : base(es) { }
        public Vector2 position;
        public GameObject pointerPress, pointerEnter;
    }
    public struct RaycastResult { public GameObject gameObject; }
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData e); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData e); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData e); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData e); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData e); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData e); }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T>(T handler, BaseEventData e);
        public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, e) => h.OnPointerClick((PointerEventData)e);
        public static EventFunction<IPointerEnterHandler> pointerEnterHandler => (h, e) => h.OnPointerEnter((PointerEventData)e);
        public static EventFunction<IPointerExitHandler> pointerExitHandler => (h, e) => h.OnPointerExit((PointerEventData)e);
        public static bool Execute<T>(GameObject target, BaseEventData e, EventFunction<T> f) where T : IEventSystemHandler
        {
            if (!target || !target.activeInHierarchy) return false;
            var handlers = target.GetComponents<T>().Where(h => !(h is Behaviour b) || b.enabled).ToList();
            foreach (var h in handlers) f(h, e);
            return handlers.Count > 0;
        }
    }

    // Le système d'événements : l'objet sélectionné, et ce qui se trouve sous un point de l'écran.
    public class EventSystem : UIBehaviour
    {
        static EventSystem current_;
        public static EventSystem current
        {
            get
            {
                // Unlike Unity, where EventSystem.current is null when no active EventSystem
                // exists, this getter finds one or creates a new EventSystem object on first use.
                if (!current_) current_ = FindObjectOfType<EventSystem>() ?? new GameObject("EventSystem").AddComponent<EventSystem>();
                return current_;
            }
            set => current_ = value;
        }
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject g)
        {
            if (currentSelectedGameObject == g) return;
            var old = currentSelectedGameObject;
            currentSelectedGameObject = g;
            if (old) foreach (var h in old.GetComponents<IDeselectHandler>()) h.OnDeselect(new BaseEventData(this));
            if (g) foreach (var h in g.GetComponents<ISelectHandler>()) h.OnSelect(new BaseEventData(this));
        }
        // Le dernier objet d'interface actif dont le rectangle contient le point (le plus haut dessiné).
        public void RaycastAll(PointerEventData e, List<RaycastResult> results)
        {
            // Only interactable Selectables whose RectTransform contains the point count as hits
            // here, in reverse of the order they were found. Unity's raycasters test every graphic
            // with raycastTarget set and sort the hits by depth.
            results.AddRange(FindObjectsOfType<UI.Selectable>().Where(s => s.interactable && s.transform is RectTransform && RectTransformUtility.RectangleContainsScreenPoint((RectTransform)s.transform, e.position))
                .Reverse().Select(s => new RaycastResult { gameObject = s.gameObject }));
        }
        /// <summary>
        /// Always false in this stub, whereas Unity reports whether the pointer is over a UI
        /// object.
        /// </summary>
        public bool IsPointerOverGameObject() => false;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform => transform as RectTransform;
        public Material material;
        /// <summary>
        /// Sets the color's alpha at once and ignores the duration and the flag. Unity fades the
        /// CanvasRenderer alpha over the duration and leaves color unchanged.
        /// </summary>
        public void CrossFadeAlpha(float a, float d, bool i) => color.a = a;
    }
    public class MaskableGraphic : Graphic { }
    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
        public bool preserveAspect;
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Type type;
    }
    public class RawImage : MaskableGraphic { public Texture texture; }
    public class Text : MaskableGraphic { public string text = ""; public int fontSize = 14; }
    public class Outline : UIBehaviour { public Color effectColor; }
    public class Mask : UIBehaviour { }
    public class LayoutElement : UIBehaviour { }
    public class HorizontalLayoutGroup : UIBehaviour { public float spacing; }
    public class GridLayoutGroup : UIBehaviour { }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        public void Select() => EventSystem.current.SetSelectedGameObject(gameObject);
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public void OnPointerClick(PointerEventData e) { if (isActiveAndEnabled && interactable) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        ToggleGroup m_Group;
        public Graphic graphic;
        public ToggleGroup group
        {
            get => m_Group;
            set { m_Group = value; if (value && m_IsOn) value.NotifyOn(this); }
        }
        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool v) => Set(v, false);
        void Set(bool v, bool notify)
        {
            if (m_IsOn == v) return;
            if (!v && m_Group && !m_Group.allowSwitchOff && m_Group.ActiveToggles().Count() == 1 && notify && isActiveAndEnabled) return;
            m_IsOn = v;
            if (v && m_Group) m_Group.NotifyOn(this);
            if (notify) onValueChanged.Invoke(v);
        }
        public void OnPointerClick(PointerEventData e) { if (isActiveAndEnabled && interactable) isOn = !isOn; }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        IEnumerable<Toggle> Members => FindObjectsOfType<Toggle>(true).Where(t => t.group == this);
        internal void NotifyOn(Toggle on) { foreach (var t in Members.Where(t => t != on && t.isOn).ToList()) t.isOn = false; }
        public IEnumerable<Toggle> ActiveToggles() => Members.Where(t => t.isOn && t.isActiveAndEnabled);
        public bool AnyTogglesOn() => ActiveToggles().Any();
        public void SetAllTogglesOff(bool notify = true) { foreach (var t in Members.ToList()) if (notify) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue = 0, maxValue = 1;
        public bool wholeNumbers;
        [SerializeField] float m_Value;
        public float value
        {
            get => m_Value;
            set { var v = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, minValue, maxValue); if (v == m_Value) return; m_Value = v; onValueChanged.Invoke(v); }
        }
        /// <summary>
        /// Clamps without the rounding that the value setter applies when wholeNumbers is set,
        /// whereas Unity's SetValueWithoutNotify rounds as well.
        /// </summary>
        public void SetValueWithoutNotify(float v) => m_Value = Mathf.Clamp(v, minValue, maxValue);
    }

    public class Scrollbar : Selectable { public float value; }
    public class ScrollRect : UIBehaviour { public float verticalNormalizedPosition, horizontalNormalizedPosition; public RectTransform content; }
    public class CanvasScaler : UIBehaviour { }
    /// <summary>
    /// Both methods do nothing here, whereas Unity recalculates the layout under the given
    /// RectTransform.
    /// </summary>
    public static class LayoutRebuilder { public static void MarkLayoutForRebuild(RectTransform r) { } public static void ForceRebuildLayoutImmediate(RectTransform r) { } }
    public class GraphicRaycaster : UIBehaviour { }
}

namespace TMPro
{
    using UnityEngine;
    using UnityEngine.UI;

    public enum TextAlignmentOptions { Left, Center, Right, Justified, TopLeft, Top, TopRight, MidlineLeft, Midline }
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4 }

    public class TMP_FontAsset : Object { }

    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public float fontSize = 36;
        public TextAlignmentOptions alignment;
        public FontStyles fontStyle;
        public TMP_FontAsset font;
        public bool enableAutoSizing;
        public bool richText = true;
        public Color faceColor { get => color; set => color = value; }
        public void SetText(string t) => text = t;
        public void ForceMeshUpdate() { }
    }
    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable, ISelectHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public class OnChangeEvent : UnityEngine.Events.UnityEvent<string> { }
        public class SubmitEvent : UnityEngine.Events.UnityEvent<string> { }
        public class SelectionEvent : UnityEngine.Events.UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public SubmitEvent onSubmit = new SubmitEvent();
        public SelectionEvent onSelect = new SelectionEvent();
        public SelectionEvent onDeselect = new SelectionEvent();
        [SerializeField] string m_Text = "";
        public ContentType contentType;
        public TMP_Text textComponent;
        public Graphic placeholder;
        public int caretPosition, characterLimit;
        public bool readOnly;
        public string text
        {
            get => m_Text;
            set { var v = value ?? ""; if (v == m_Text) return; m_Text = v; onValueChanged.Invoke(v); }
        }
        public bool isFocused => EventSystem.current.currentSelectedGameObject == gameObject;
        public void ActivateInputField() { EventSystem.current.SetSelectedGameObject(gameObject); }
        public void DeactivateInputField() { if (isFocused) EventSystem.current.SetSelectedGameObject(null); }
        public void OnSelect(BaseEventData e) => onSelect.Invoke(m_Text);
        public void SetTextWithoutNotify(string v) => m_Text = v ?? "";
        public void ForceLabelUpdate() { }
    }
}
