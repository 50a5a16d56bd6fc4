// Stand-in for TMPro.TMP_Text and TextMeshProUGUI (TextMesh Pro): text components that keep their string,
// colour, style and alignment, and lay the string out into textInfo: a fixed advance of half the font size
// per character from the rect's top-left corner, a new line on '\n', no wrapping. The layout is made on
// ForceMeshUpdate, or when textInfo is read after the text changed; effects then edit the vertices and
// colours in textInfo.meshInfo in place, and UpdateVertexData takes them as they are.
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private const float AdvancePerFontSize = 0.5f;
        private const float AscentPerFontSize = 0.7f;

        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;

        [System.NonSerialized] private TMP_TextInfo _textInfo;
        private bool _layoutDirty = true;

        public virtual string text
        {
            get => m_text;
            set
            {
                value ??= string.Empty;
                if (m_text == value)
                {
                    return;
                }

                m_text = value;
                _layoutDirty = true;
            }
        }

        public FontStyles fontStyle
        {
            get => m_fontStyle;
            set => m_fontStyle = value;
        }

        public TextAlignmentOptions alignment
        {
            get => m_textAlignment;
            set => m_textAlignment = value;
        }

        /// <summary>The laid-out text (laid out again first when the text changed since).</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                if (_textInfo == null || _layoutDirty)
                {
                    ForceMeshUpdate();
                }

                return _textInfo;
            }
        }

        /// <summary>Lays the current text out into textInfo now.</summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            _textInfo ??= new TMP_TextInfo(this);
            _layoutDirty = false;

            string shown = StripTags(m_text);
            var characters = new TMP_CharacterInfo[shown.Length];
            var vertices = new List<Vector3>();
            var colors = new List<Color32>();
            Color32 vertexColor = color;

            var area = rectTransform != null ? rectTransform.rect : new Rect(0f, 0f, 0f, 0f);
            float advance = m_fontSize * AdvancePerFontSize;
            float x = area.xMin;
            int line = 0;
            for (int i = 0; i < shown.Length; i++)
            {
                char c = shown[i];
                float baseline = area.yMax - (line + 1) * m_fontSize;
                var info = new TMP_CharacterInfo
                {
                    character = c,
                    index = i,
                    lineNumber = line,
                    materialReferenceIndex = 0,
                    vertexIndex = vertices.Count,
                    isVisible = !char.IsWhiteSpace(c) && !char.IsControl(c)
                };

                if (info.isVisible)
                {
                    float top = baseline + m_fontSize * AscentPerFontSize;
                    vertices.Add(new Vector3(x, baseline, 0f));
                    vertices.Add(new Vector3(x, top, 0f));
                    vertices.Add(new Vector3(x + advance, top, 0f));
                    vertices.Add(new Vector3(x + advance, baseline, 0f));
                    for (int v = 0; v < 4; v++)
                    {
                        colors.Add(vertexColor);
                    }
                }

                if (c == '\n')
                {
                    line++;
                    x = area.xMin;
                }
                else
                {
                    x += advance;
                }

                characters[i] = info;
            }

            _textInfo.characterCount = shown.Length;
            _textInfo.lineCount = shown.Length == 0 ? 0 : line + 1;
            _textInfo.materialCount = 1;
            _textInfo.characterInfo = characters;
            _textInfo.meshInfo = new[]
            {
                new TMP_MeshInfo { vertexCount = vertices.Count, vertices = vertices.ToArray(), colors32 = colors.ToArray() }
            };
        }

        /// <summary>Pushes the edited vertex data to the mesh; here the data in textInfo is the mesh.</summary>
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags)
        {
        }

        /// <summary>The text without rich-text tags such as &lt;b&gt;, &lt;/i&gt; or &lt;color=#fff&gt;; &lt;br&gt; is a new line.</summary>
        private static string StripTags(string source)
        {
            if (string.IsNullOrEmpty(source) || source.IndexOf('<') < 0)
            {
                return source ?? string.Empty;
            }

            var result = new StringBuilder(source.Length);
            for (int i = 0; i < source.Length; i++)
            {
                char c = source[i];
                if (c == '<')
                {
                    int close = source.IndexOf('>', i + 1);
                    int nextOpen = source.IndexOf('<', i + 1);
                    bool isTag = close > i + 1 && (nextOpen < 0 || nextOpen > close)
                                 && (char.IsLetter(source[i + 1]) || source[i + 1] == '/' || source[i + 1] == '#');
                    if (isTag)
                    {
                        string tag = source.Substring(i + 1, close - i - 1).Trim().ToLowerInvariant();
                        if (tag == "br")
                        {
                            result.Append('\n');
                        }

                        i = close;
                        continue;
                    }
                }

                result.Append(c);
            }

            return result.ToString();
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
