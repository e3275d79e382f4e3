// Stand-in for TextMeshPro (TMPro): the text components hold their text, colour and sizes;
// nothing is drawn. DOText types a TMP text as DOTween's text plugin does.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Top = 258,
        TopRight = 260,
        Left = 513,
        Center = 514,
        Right = 516,
        BottomLeft = 1025,
        Bottom = 1026,
        BottomRight = 1028
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        private string m_text = string.Empty;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }

        public float fontSize { get; set; } = 36f;
        public float fontSizeMin { get; set; } = 18f;
        public float fontSizeMax { get; set; } = 72f;
        public bool enableAutoSizing { get; set; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public bool richText { get; set; } = true;
        public int maxVisibleCharacters { get; set; } = 99999;
        public int pageToDisplay { get; set; } = 1;

        public float alpha
        {
            get { return color.a; }
            set { color = new Color(color.r, color.g, color.b, value); }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        /// <summary>
        /// This does nothing in this stub. TextMeshPro's ForceMeshUpdate rebuilds the mesh and text
        /// info at once.
        /// </summary>
        public void ForceMeshUpdate()
        {
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
        public int sortingOrder { get; set; }
    }

    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string m_text = string.Empty;

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public int characterLimit { get; set; }
        public TMP_Text textComponent { get; set; }
        public bool isFocused { get; private set; }

        public string text
        {
            get { return m_text; }
            set
            {
                string v = value ?? string.Empty;
                if (characterLimit > 0 && v.Length > characterLimit)
                    v = v.Substring(0, characterLimit);
                if (m_text == v)
                    return;
                m_text = v;
                if (textComponent != null)
                    textComponent.text = v;
                onValueChanged.Invoke(v);
            }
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
                onEndEdit.Invoke(m_text);
            }
        }
    }
}

namespace DG.Tweening
{
    /// <summary>
    /// DOTween's TextMeshPro shortcuts.
    /// </summary>
    public static class ShortcutExtensionsTMPText
    {
        /// <summary>
        /// richTextEnabled, scrambleMode and scrambleChars are never passed on here. DOTween's
        /// TextMeshPro DOText uses them.
        /// </summary>
        public static Tweener DOText(this TMPro.TMP_Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            return Tweens.Text(target, s => target.text = s, endValue, duration);
        }

        public static Tweener DOFade(this TMPro.TMP_Text target, float endValue, float duration)
        {
            return DOTweenModuleUI.DOFade(target, endValue, duration);
        }
    }
}
