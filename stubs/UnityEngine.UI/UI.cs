// Stand-in for the Unity engine's UnityEngine.UI: graphics, texts, images and the controls
// (Button, Toggle, Slider, Scrollbar, ScrollRect, InputField, Dropdown). They hold their state and
// raise their events; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private Color m_color = Color.white;
        private Material m_material;

        public virtual Color color
        {
            get { return m_color; }
            set { m_color = value; }
        }

        public virtual Material material
        {
            get { return m_material; }
            set { m_material = value; }
        }

        public virtual Material materialForRendering
        {
            get { return material; }
        }

        public Material defaultMaterial
        {
            // This is null here, while Unity's Graphic gives the canvas default material.
            get { return null; }
        }

        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }

        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
        }

        public Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }

        /// <summary>
        /// Both cross-fades here set color at once and ignore duration. Unity's tween the
        /// CanvasRenderer's colour instead and leave color alone.
        /// </summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            Color c = m_color;
            c.a = alpha;
            m_color = c;
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            m_color = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, m_color.a);
        }

        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public enum FillMethod
        {
            Horizontal,
            Vertical,
            Radial90,
            Radial180,
            Radial360
        }

        private float m_fillAmount = 1f;

        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get; set; }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; }
        public int fillOrigin { get; set; }
        public bool fillClockwise { get; set; } = true;
        public bool preserveAspect { get; set; }
        public float alphaHitTestMinimumThreshold { get; set; }

        public float fillAmount
        {
            get { return m_fillAmount; }
            set { m_fillAmount = Mathf.Clamp01(value); }
        }

        public override void SetNativeSize()
        {
            // This uses sprite, not overrideSprite, at one unit a pixel. Unity's Image sizes from
            // the sprite it shows, scaled by its pixels per unit.
            if (sprite != null)
                rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    public enum HorizontalWrapMode
    {
        Wrap,
        Overflow
    }

    public enum VerticalWrapMode
    {
        Truncate,
        Overflow
    }

    public class Text : MaskableGraphic
    {
        private string m_text = string.Empty;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }

        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool supportRichText { get; set; } = true;
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; }
        public int resizeTextMaxSize { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        /// <summary>
        /// This is a rough guess, not Unity's font measurement: each character is half fontSize
        /// wide and each line is 1.2 × fontSize high. For "Hi\nyo" at 14, width is 5 × 14 × 0.5 =
        /// 35 and height is 14 × 1.2 × 2 = 33.6.
        /// </summary>
        public float preferredWidth { get { return m_text.Length * fontSize * 0.5f; } }
        public float preferredHeight { get { return fontSize * 1.2f * (1 + m_text.Count(c => c == '\n')); } }
    }

    public class Outline : Shadow
    {
    }

    public class Shadow : UIBehaviour
    {
        public Color effectColor { get; set; } = Color.black;
        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
    }

    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;
    }

    public class RectMask2D : UIBehaviour
    {
    }

    public struct Navigation
    {
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4
        }

        public Mode mode { get; set; }

        public static Navigation defaultNavigation
        {
            get { return new Navigation { mode = Mode.Automatic }; }
        }
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color disabledColor { get; set; }
        public Color selectedColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }

        public static ColorBlock defaultColorBlock
        {
            // Here highlighted, pressed and selected are plain white and disabled is Color.gray.
            // Unity's defaults are light greys with a half-transparent disabled tint.
            get { return new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.white, disabledColor = Color.gray, selectedColor = Color.white, colorMultiplier = 1f, fadeDuration = 0.1f }; }
        }
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite selectedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation
        }

        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
        public Transition transition { get; set; } = Transition.ColorTint;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public SpriteState spriteState { get; set; }
        public Navigation navigation { get; set; } = Navigation.defaultNavigation;
        public Animator animator { get { return GetComponent<Animator>(); } }

        public virtual bool IsInteractable()
        {
            if (!interactable)
                return false;
            foreach (CanvasGroup group in GetComponentsInParent<CanvasGroup>())
            {
                if (!group.interactable)
                    return false;
                if (group.ignoreParentGroups)
                    break;
            }
            return true;
        }

        public virtual void Select()
        {
            if (EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject);
        }

        /// <summary>
        /// These are empty here, so a press never selects the object and no colour or sprite
        /// transition runs. Unity's Selectable does both.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        /// <summary>
        /// A click on an active, interactable button runs its listeners.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // eventData is never read, so any mouse button clicks here and OnSubmit can pass null.
            // Unity's Button answers only the left button.
            if (IsActive() && IsInteractable())
                m_OnClick.Invoke();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            OnPointerClick(null);
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public enum ToggleTransition
        {
            None,
            Fade
        }

        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool m_IsOn;
        private ToggleGroup m_Group;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public Graphic graphic { get; set; }
        public ToggleTransition toggleTransition { get; set; }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null)
                    m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null)
                    m_Group.RegisterToggle(this);
            }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        public void SetIsOnWithoutNotify(bool value)
        {
            Set(value, false);
        }

        /// <summary>
        /// Switching off always works here. In Unity, a Toggle in an active group without
        /// allowSwitchOff stays on when no other member is on.
        /// </summary>
        private void Set(bool value, bool notify)
        {
            if (m_IsOn == value)
                return;
            m_IsOn = value;
            if (m_Group != null && value)
                m_Group.NotifyToggleOn(this, notify);
            if (notify)
                onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                if (m_Group != null && m_IsOn && !m_Group.allowSwitchOff)
                    return;
                isOn = !isOn;
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [NonSerialized] private readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        internal void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle))
                m_Toggles.Add(toggle);
        }

        internal void UnregisterToggle(Toggle toggle)
        {
            m_Toggles.Remove(toggle);
        }

        internal void NotifyToggleOn(Toggle toggle, bool notify)
        {
            foreach (Toggle other in m_Toggles.ToList())
            {
                if (!ReferenceEquals(other, toggle))
                {
                    if (notify)
                        other.isOn = false;
                    else
                        other.SetIsOnWithoutNotify(false);
                }
            }
        }

        public bool AnyTogglesOn()
        {
            return m_Toggles.Any(t => t.isOn);
        }

        public IEnumerable<Toggle> ActiveToggles()
        {
            return m_Toggles.Where(t => t.isOn);
        }

        public void SetAllTogglesOff()
        {
            foreach (Toggle t in m_Toggles.ToList())
                t.isOn = false;
        }

        public void SetAllTogglesOff(bool sendCallback)
        {
            foreach (Toggle t in m_Toggles.ToList())
            {
                if (sendCallback)
                    t.isOn = false;
                else
                    t.SetIsOnWithoutNotify(false);
            }
        }
    }

    public class Slider : Selectable
    {
        public enum Direction
        {
            LeftToRight,
            RightToLeft,
            BottomToTop,
            TopToBottom
        }

        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float m_Value;
        private float m_MinValue;
        private float m_MaxValue = 1f;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public bool wholeNumbers { get; set; }
        public Direction direction { get; set; }
        public RectTransform fillRect { get; set; }
        public RectTransform handleRect { get; set; }

        public float minValue
        {
            get { return m_MinValue; }
            set { m_MinValue = value; Set(m_Value, true); }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; Set(m_Value, true); }
        }

        public float value
        {
            get { return wholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value, true); }
        }

        public float normalizedValue
        {
            get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); }
            set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        }

        public void SetValueWithoutNotify(float input)
        {
            Set(input, false);
        }

        private void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (wholeNumbers)
                v = Mathf.Round(v);
            if (m_Value == v)
                return;
            m_Value = v;
            if (notify)
                onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }

        private float m_Value;

        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        public float size { get; set; } = 0.2f;
        public int numberOfSteps { get; set; }
        public RectTransform handleRect { get; set; }

        public float value
        {
            get { return m_Value; }
            set
            {
                // numberOfSteps is ignored here. Unity's Scrollbar snaps value to it: with 5
                // steps, 0.3 reads 0.25 there and 0.3 here.
                float v = Mathf.Clamp01(value);
                if (m_Value == v)
                    return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        public enum ScrollbarVisibility
        {
            Permanent,
            AutoHide,
            AutoHideAndExpandViewport
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public float scrollSensitivity { get; set; } = 1f;
        public Vector2 velocity { get; set; }
        public Scrollbar horizontalScrollbar { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            // The position is stored as given and content never moves. Unity's ScrollRect derives
            // it from content and viewport, moves content when it is set, and reports changes in
            // LateUpdate.
            set
            {
                if (m_NormalizedPosition == value)
                    return;
                m_NormalizedPosition = value;
                onValueChanged.Invoke(value);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_NormalizedPosition.x; }
            set { normalizedPosition = new Vector2(value, m_NormalizedPosition.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
        }

        public void StopMovement()
        {
            velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    public class InputField : Selectable
    {
        public enum ContentType
        {
            Standard,
            Autocorrected,
            IntegerNumber,
            DecimalNumber,
            Alphanumeric,
            Name,
            EmailAddress,
            Password,
            Pin,
            Custom
        }

        public enum LineType
        {
            SingleLine,
            MultiLineSubmit,
            MultiLineNewline
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        private string m_Text = string.Empty;

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public OnValidateInput onValidateInput { get; set; }
        public int characterLimit { get; set; }
        public ContentType contentType { get; set; }
        public LineType lineType { get; set; }
        public Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public bool isFocused { get; private set; }
        public int caretPosition { get; set; }
        public bool readOnly { get; set; }

        public string text
        {
            get { return m_Text; }
            set
            {
                // Only characterLimit applies, so a limit of 3 turns "abcd" into "abc".
                // contentType, lineType and onValidateInput filter nothing here, unlike in Unity's
                // InputField.
                string v = value ?? string.Empty;
                if (characterLimit > 0 && v.Length > characterLimit)
                    v = v.Substring(0, characterLimit);
                if (m_Text == v)
                    return;
                m_Text = v;
                if (textComponent != null)
                    textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }

        public void SetTextWithoutNotify(string input)
        {
            // This is neither cut to characterLimit nor copied to textComponent here. Unity's does
            // both and only skips onValueChanged.
            m_Text = input ?? string.Empty;
        }

        public void ActivateInputField()
        {
            isFocused = true;
        }

        public void DeactivateInputField()
        {
            if (isFocused)
            {
                isFocused = false;
                onEndEdit.Invoke(m_Text);
            }
        }

        public void MoveTextEnd(bool shift)
        {
            caretPosition = m_Text.Length;
        }

        public void ForceLabelUpdate()
        {
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
            public Sprite image { get; set; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int m_Value;

        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value
        {
            get { return m_Value; }
            set
            {
                // The value is not clamped, so -1 or an index past the options is kept and
                // reported. In play, Unity's Dropdown clamps to the options and ignores changes
                // while there are none.
                if (m_Value == value)
                    return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }

        public void AddOptions(List<string> values)
        {
            options.AddRange(values.Select(v => new OptionData(v)));
        }

        public void ClearOptions()
        {
            options.Clear();
        }

        /// <summary>
        /// This is empty here. Unity's shows the chosen option's text and image in the caption.
        /// </summary>
        public void RefreshShownValue()
        {
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public TextAnchor childAlignment { get; set; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
        public bool childControlWidth { get; set; }
        public bool childControlHeight { get; set; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint
        {
            Flexible,
            FixedColumnCount,
            FixedRowCount
        }

        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            MinSize,
            PreferredSize
        }

        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode
        {
            None,
            WidthControlsHeight,
            HeightControlsWidth,
            FitInParent,
            EnvelopeParent
        }

        public AspectMode aspectMode { get; set; }
        public float aspectRatio { get; set; } = 1f;
    }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float minWidth { get; set; } = -1f;
        public float minHeight { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
        public float flexibleWidth { get; set; } = -1f;
        public float flexibleHeight { get; set; } = -1f;
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Both do nothing here, so layout groups and fitters never size anything, unlike Unity's
        /// rebuilds.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }

        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize,
            ConstantPhysicalSize
        }

        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public float matchWidthOrHeight { get; set; }
        public float scaleFactor { get; set; } = 1f;
    }

    public class GraphicRaycaster : BaseRaycaster
    {
    }
}

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    [Serializable]
    public class RectOffset
    {
        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }
}
