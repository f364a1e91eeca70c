// Stand-in for Unity's UI package (UnityEngine.UI, UnityEngine.EventSystems); not Unity's code, written from the app's calls.
// Controls keep their state in serialized fields (Instantiate copies them) and fire their events when a value changes;
// nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        GameObject selected;
        public GameObject currentSelectedGameObject => selected;
        public bool alreadySelecting { get; private set; }
        protected override void OnEnable() { if (current == null) current = this; }
        protected override void OnDisable() { if (current == this) current = null; }
        /// <summary>
        /// Always false in this stub, whereas Unity reports whether the pointer is over an object
        /// hit by a UI raycast.
        /// </summary>
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;
        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A nested selection during a select or deselect callback is dropped silently here,
            // where Unity logs an error before ignoring it.
            if (alreadySelecting || selected == this.selected) return;
            alreadySelecting = true;
            try
            {
                var old = this.selected;
                this.selected = selected;
                if (old != null) foreach (var h in old.GetComponents<IDeselectHandler>()) h.OnDeselect(pointer);
                if (selected != null) foreach (var h in selected.GetComponents<ISelectHandler>()) h.OnSelect(pointer);
            }
            finally { alreadySelecting = false; }
        }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped, so these event data carry no selected object or
        /// input module, unlike Unity's.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
        public bool used { get; private set; }
        public void Use() => used = true;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public InputButton button { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public abstract class BaseRaycaster : UIBehaviour { }
}

namespace UnityEngine.UI
{
    // ---- graphics ----
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] Vector4 m_RaycastPadding;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public Vector4 raycastPadding { get => m_RaycastPadding; set => m_RaycastPadding = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>(true);
        public virtual Texture mainTexture => null;
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type;
        Sprite m_OverrideSprite;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Sprite overrideSprite { get => m_OverrideSprite ?? m_Sprite; set => m_OverrideSprite = value; }
        public Type type { get => m_Type; set => m_Type = value; }
        public override Texture mainTexture => overrideSprite != null ? overrideSprite.texture : null;
        /// <summary>
        /// Unity also sets anchorMax to anchorMin and scales the size by the sprite's pixels per
        /// unit; this stub copies the sprite rect size only.
        /// </summary>
        public override void SetNativeSize() { if (overrideSprite != null && rectTransform != null) rectTransform.sizeDelta = overrideSprite.rect.size; }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get => m_Texture; set => m_Texture = value; }
        public override Texture mainTexture => m_Texture;
        /// <summary>
        /// Unity also sets anchorMax to anchorMin and scales by the uvRect; this stub uses the raw
        /// texture size.
        /// </summary>
        public override void SetNativeSize() { if (m_Texture != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(m_Texture.width, m_Texture.height); }
    }

    public class GraphicRaycaster : BaseRaycaster { }

    // ---- selectables ----
    [Serializable]
    public struct ColorBlock
    {
        [SerializeField] Color m_NormalColor, m_DisabledColor;
        public Color normalColor { get => m_NormalColor; set => m_NormalColor = value; }
        public Color disabledColor { get => m_DisabledColor; set => m_DisabledColor = value; }
        public static ColorBlock defaultColorBlock => new()
        {
            m_NormalColor = Color.white, m_DisabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
        };
    }

    /// <summary>A control a person can use. Its look (target graphic) is made on first need when the scene gave none.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Transition m_Transition = Transition.ColorTint;
        [SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] Graphic m_TargetGraphic;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Transition transition { get => m_Transition; set => m_Transition = value; }
        public ColorBlock colors { get => m_Colors; set => m_Colors = value; }
        public Graphic targetGraphic
        {
            get
            {
                // Unity returns null when no target graphic was assigned; this stub finds one on
                // the object or adds an Image, so reading the property can add a component.
                if (m_TargetGraphic == null && gameObject != null) m_TargetGraphic = GetComponent<Graphic>() ?? gameObject.AddComponent<Image>();
                return m_TargetGraphic;
            }
            set => m_TargetGraphic = value;
        }
        public Image image { get => targetGraphic as Image; set => m_TargetGraphic = value; }

        /// <summary>Interactable, and no CanvasGroup above it blocks interaction.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            // Unity stops the walk at a CanvasGroup that ignores parent groups; this one checks
            // every group up to the root.
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.gameObject.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.interactable) return false;
            return true;
        }
        /// <summary>Whether a person can use it now: active in the hierarchy, enabled and interactable.</summary>
        internal bool Usable => IsActive() && IsInteractable();

        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es == null || es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        void Press() { if (Usable) m_OnClick.Invoke(); }
        /// <summary>A tap: fires onClick when the button is active and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData == null || eventData.button == PointerEventData.InputButton.Left) Press(); }
        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        readonly List<Toggle> toggles = new();
        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }
        public void RegisterToggle(Toggle toggle) { if (!toggles.Contains(toggle)) toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) => toggles.Remove(toggle);
        /// <summary>
        /// Unity throws when the toggle is not registered with the group; this stub does not check.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (var t in toggles.ToArray())
                if (t != toggle && t.isOn) { if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
        }
        public IEnumerable<Toggle> ActiveToggles() => toggles.Where(t => t.isOn);
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        [SerializeField] Graphic m_Graphic;
        public ToggleEvent onValueChanged = new();
        public Graphic graphic { get => m_Graphic; set => m_Graphic = value; }
        public ToggleGroup group
        {
            get => m_Group;
            set { if (m_Group != null) m_Group.UnregisterToggle(this); m_Group = value; if (value != null) { value.RegisterToggle(this); if (m_IsOn) value.NotifyToggleOn(this); } }
        }
        /// <summary>Setting it fires onValueChanged only when the value changes; in a group, turning one on turns the others off.</summary>
        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            if (!value && m_Group != null && m_Group.isActiveAndEnabled && !m_Group.allowSwitchOff && !m_Group.ActiveToggles().Any(t => t != this)) return;
            m_IsOn = value;
            if (value && m_Group != null) m_Group.NotifyToggleOn(this, sendCallback);
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }
        protected override void OnEnable() { if (m_Group != null) m_Group.RegisterToggle(this); }
        protected override void OnDisable() { if (m_Group != null) m_Group.UnregisterToggle(this); }
        /// <summary>A tap: flips isOn when the toggle is active and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (Usable) isOn = !isOn; }
        /// <summary>
        /// Unity's OnPointerClick ignores every button but the left; this stub's flips on any
        /// button.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData) { if (Usable) isOn = !isOn; }
    }

    public class Slider : Selectable, IDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] Direction m_Direction;
        [SerializeField] SliderEvent m_OnValueChanged = new();
        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public Direction direction { get => m_Direction; set => m_Direction = value; }
        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, true); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value, true); } }
        /// <summary>Clamped to min..max (rounded when wholeNumbers); fires onValueChanged only on a change.</summary>
        public virtual float value { get => Clean(m_Value); set => Set(value, true); }
        public float normalizedValue
        {
            get => Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value);
            set => this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value);
        }
        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        float Clean(float v)
        {
            v = Mathf.Clamp(v, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
            return m_WholeNumbers ? MathF.Round(v) : v;
        }
        void Set(float input, bool sendCallback)
        {
            float v = Clean(input);
            if (v.Equals(m_Value)) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }
        /// <summary>
        /// Empty here: dragging does not move the value, unlike Unity's slider, which follows the
        /// pointer.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData) { }
    }

    public class Scrollbar : Selectable, IDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        [SerializeField] Direction m_Direction;
        [SerializeField] float m_Value;
        [SerializeField] float m_Size = 0.2f;
        [SerializeField] int m_NumberOfSteps;
        [SerializeField] ScrollEvent m_OnValueChanged = new();
        public ScrollEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public Direction direction { get => m_Direction; set => m_Direction = value; }
        public float size { get => m_Size; set => m_Size = Mathf.Clamp01(value); }
        public int numberOfSteps { get => m_NumberOfSteps; set { m_NumberOfSteps = value; Set(m_Value, true); } }
        /// <summary>Between 0 and 1 (snapped to steps when numberOfSteps &gt; 1); fires onValueChanged only on a change.</summary>
        public float value { get => m_Value; set => Set(value, true); }
        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp01(input);
            if (m_NumberOfSteps > 1) v = MathF.Round(v * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
            if (v.Equals(m_Value)) return; // NaN equals NaN here, so a NaN set twice fires once
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }
        /// <summary>
        /// Empty here: dragging does not move the handle, unlike Unity's scrollbar.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData) { }
    }

    // ---- scrolling ----
    /// <summary>Keeps a normalized position (0..1 each way, (0,1) is the top left); moving it places the content and
    /// the scrollbars and fires onValueChanged; a scrollbar moved by the app moves the position.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        [SerializeField] RectTransform m_Content, m_Viewport;
        [SerializeField] bool m_Horizontal = true, m_Vertical = true;
        [SerializeField] Scrollbar m_VerticalScrollbar;
        [SerializeField] Vector2 m_NormalizedPosition = new(0f, 1f);
        [SerializeField] ScrollRectEvent m_OnValueChanged = new();

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public Scrollbar verticalScrollbar { get => m_VerticalScrollbar; set { Unlink(); m_VerticalScrollbar = value; Link(); } }

        public Vector2 normalizedPosition { get => m_NormalizedPosition; set => SetPosition(value); }
        public float verticalNormalizedPosition { get => m_NormalizedPosition.y; set => SetPosition(new Vector2(m_NormalizedPosition.x, value)); }

        void SetPosition(Vector2 p)
        {
            p = new Vector2(Mathf.Clamp01(p.x), Mathf.Clamp01(p.y));
            if (p == m_NormalizedPosition) return;
            m_NormalizedPosition = p;
            if (m_Content != null)
            {
                var view = (m_Viewport != null ? m_Viewport : transform as RectTransform).rect.size;
                var hidden = new Vector2(Math.Max(0f, m_Content.rect.width - view.x), Math.Max(0f, m_Content.rect.height - view.y));
                m_Content.anchoredPosition = new Vector2(-p.x * hidden.x, (1f - p.y) * hidden.y);
            }
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.SetValueWithoutNotify(p.y);
            // Fires at once on each change; Unity's ScrollRect invokes onValueChanged from
            // LateUpdate after the content has moved.
            m_OnValueChanged.Invoke(p);
        }
        void OnVerticalBar(float v) => verticalNormalizedPosition = v;
        void Link()
        {
            if (!isActiveAndEnabled) return;
            if (m_VerticalScrollbar != null) { m_VerticalScrollbar.SetValueWithoutNotify(m_NormalizedPosition.y); m_VerticalScrollbar.onValueChanged.AddListener(OnVerticalBar); }
        }
        void Unlink()
        {
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(OnVerticalBar);
        }
        protected override void OnEnable() { Unlink(); Link(); }
        protected override void OnDisable() { Unlink(); }

        /// <summary>
        /// All four handlers are empty, so drags and the scroll wheel never move the content,
        /// unlike Unity.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnScroll(PointerEventData eventData) { }
    }

    // ---- layout ----
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] bool m_IgnoreLayout;
        [SerializeField] float m_PreferredWidth = -1, m_PreferredHeight = -1;
        public bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }
        public float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
        public float preferredHeight { get => m_PreferredHeight; set => m_PreferredHeight = value; }
    }

    /// <summary>Places its active children one after another when the layout is rebuilt.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        internal abstract void Arrange();
        protected IEnumerable<RectTransform> LaidOutChildren()
        {
            foreach (Transform t in transform)
                if (t is RectTransform rt && t.gameObject.activeInHierarchy && !(t.gameObject.GetComponent<LayoutElement>() is { ignoreLayout: true } le && le.isActiveAndEnabled))
                    yield return rt;
        }
        protected static float Preferred(RectTransform rt, int axis)
        {
            var le = rt.gameObject.GetComponent<LayoutElement>();
            float p = le == null || !le.isActiveAndEnabled ? -1 : axis == 0 ? le.preferredWidth : le.preferredHeight;
            return p >= 0 ? p : axis == 0 ? rt.rect.width : rt.rect.height;
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] float m_Spacing;
        public float spacing { get => m_Spacing; set => m_Spacing = value; }
        /// <summary>
        /// Children are placed from the group's top edge with no padding or child alignment and are
        /// never resized; Unity's group also applies padding, alignment and its child-control
        /// settings.
        /// </summary>
        protected void Stack(int axis)
        {
            float at = 0f;
            foreach (var rt in LaidOutChildren())
            {
                float size = Preferred(rt, axis);
                var p = rt.anchoredPosition;
                if (axis == 0) rt.anchoredPosition = new Vector2(at + size * rt.pivot.x, p.y);
                else rt.anchoredPosition = new Vector2(p.x, -(at + size * (1f - rt.pivot.y)));
                at += size + m_Spacing;
            }
        }
    }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { internal override void Arrange() => Stack(1); }

    public static class LayoutRebuilder
    {
        /// <summary>Arranges every layout group under layoutRoot, innermost first.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            // Only arranges layout groups; Unity's rebuild also computes preferred sizes and runs
            // other layout controllers, such as size fitters.
            foreach (var group in layoutRoot.GetComponentsInChildren<LayoutGroup>().Reverse())
                if (group.isActiveAndEnabled) group.Arrange();
        }
    }

    /// <summary>
    /// Does nothing here; Unity's fitter resizes its rect to keep an aspect ratio.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour { }
}
