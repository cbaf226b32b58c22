// Stand-in for the text package (TMPro: TMP_Text, TextMeshProUGUI, TMP_FontAsset, TMP_TextInfo, alignment options), written from this project's callers.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum HorizontalAlignmentOptions
    {
        Left = 1,
        Center = 2,
        Right = 4,
    }

    /// <summary>A font asset; the stand-in draws no glyphs, so it only has its name.</summary>
    public class TMP_FontAsset : ScriptableObject
    {
    }

    /// <summary>Layout figures of a text, computed from its content: the pages (the text splits at &lt;page&gt; tags).</summary>
    public class TMP_TextInfo
    {
        public int pageCount;
    }

    /// <summary>
    /// A text component: keeps its text and display settings (the host prints the text); lays out nothing. Not
    /// abstract here, so that a scene-like placeholder can fill a field of this type.
    /// </summary>
    public class TMP_Text : MaskableGraphic
    {
        private static readonly Regex s_PageTag = new Regex("<page>", RegexOptions.IgnoreCase);

        [SerializeField] private string m_text = "";
        [SerializeField] private TMP_FontAsset m_fontAsset;
        [SerializeField] private HorizontalAlignmentOptions m_HorizontalAlignment = HorizontalAlignmentOptions.Left;
        [SerializeField] private float m_lineSpacing;
        [SerializeField] private int m_maxVisibleCharacters = 99999;
        [SerializeField] private int m_pageToDisplay = 1;

        public string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }

        public void SetText(string sourceText) => text = sourceText;

        public float alpha
        {
            get => color.a;
            set
            {
                var c = color;
                c.a = value;
                color = c;
            }
        }

        public TMP_FontAsset font
        {
            get => m_fontAsset;
            set => m_fontAsset = value;
        }

        public HorizontalAlignmentOptions horizontalAlignment
        {
            get => m_HorizontalAlignment;
            set => m_HorizontalAlignment = value;
        }

        public float lineSpacing
        {
            get => m_lineSpacing;
            set => m_lineSpacing = value;
        }

        public int maxVisibleCharacters
        {
            get => m_maxVisibleCharacters;
            set => m_maxVisibleCharacters = value;
        }

        /// <summary>The page shown, counted from 1.</summary>
        public int pageToDisplay
        {
            get => m_pageToDisplay;
            set => m_pageToDisplay = value;
        }

        public TMP_TextInfo textInfo => new TMP_TextInfo
        {
            pageCount = 1 + s_PageTag.Matches(m_text).Count,
        };
    }

    /// <summary>The UI text component.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
