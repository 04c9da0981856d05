// Stand-in for TextMesh Pro: text components with a simple monospace layout, text info, and the text-changed event.
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, TopFlush = 272, TopGeoAligned = 288,
        Left = 513, Center = 514, Right = 516, Justified = 520, Flush = 528, CenterGeoAligned = 544,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032, BottomFlush = 1040, BottomGeoAligned = 1056,
        BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052, BaselineJustified = 2056, BaselineFlush = 2064, BaselineGeoAligned = 2080,
        MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, MidlineJustified = 4104, MidlineFlush = 4112, MidlineGeoAligned = 4128,
        CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196, CaplineJustified = 8200, CaplineFlush = 8208, CaplineGeoAligned = 8224,
        Converted = 65535,
    }

    public class TMP_FontAsset : ScriptableObject
    {
    }

    public class FastAction<A>
    {
        readonly List<System.Action<A>> m_Delegates = new List<System.Action<A>>();

        public void Add(System.Action<A> rhs)
        {
            if (!m_Delegates.Contains(rhs))
            {
                m_Delegates.Add(rhs);
            }
        }

        public void Remove(System.Action<A> rhs)
        {
            m_Delegates.Remove(rhs);
        }

        public void Call(A a)
        {
            foreach (System.Action<A> d in m_Delegates.ToArray())
            {
                d(a);
            }
        }
    }

    public static class TMPro_EventManager
    {
        public static readonly FastAction<Object> TEXT_CHANGED_EVENT = new FastAction<Object>();
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public bool isVisible;
        public int lineNumber;
        public int vertexIndex;
        public int materialReferenceIndex;
        public Vector3 bottomLeft;
        public Vector3 topLeft;
        public Vector3 topRight;
        public Vector3 bottomRight;
    }

    public struct TMP_LineInfo
    {
        public int firstCharacterIndex;
        public int lastCharacterIndex;
    }

    public struct TMP_MeshInfo
    {
        public Mesh mesh;
        public Vector3[] vertices;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public int lineCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[8];
        public TMP_LineInfo[] lineInfo = new TMP_LineInfo[2];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[1];
    }

    // Layout: rich-text tags are dropped, every character takes a cell fontSize/2 wide and fontSize tall,
    // lines break at '\n' and wrap at spaces to the rect width; alignment places lines inside the rect.
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected bool m_isRightToLeft;
        [SerializeField] protected bool m_enableWordWrapping = true;
        [System.NonSerialized] TMP_TextInfo m_textInfo;
        [System.NonSerialized] bool m_havePropertiesChanged = true;

        public virtual string text
        {
            get { return m_text; }
            set
            {
                value = value ?? string.Empty;
                if (m_text != value)
                {
                    m_text = value;
                    m_havePropertiesChanged = true;
                }
            }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        public TMP_FontAsset font
        {
            get { return m_fontAsset; }
            set
            {
                if (m_fontAsset != value)
                {
                    m_fontAsset = value;
                    m_havePropertiesChanged = true;
                }
            }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set
            {
                if (m_fontSize != value)
                {
                    m_fontSize = value;
                    m_havePropertiesChanged = true;
                }
            }
        }

        public TextAlignmentOptions alignment
        {
            get { return m_textAlignment; }
            set
            {
                if (m_textAlignment != value)
                {
                    m_textAlignment = value;
                    m_havePropertiesChanged = true;
                }
            }
        }

        public bool isRightToLeftText
        {
            get { return m_isRightToLeft; }
            set
            {
                if (m_isRightToLeft != value)
                {
                    m_isRightToLeft = value;
                    m_havePropertiesChanged = true;
                }
            }
        }

        public TMP_TextInfo textInfo
        {
            get
            {
                if (m_textInfo == null)
                {
                    m_textInfo = new TMP_TextInfo();
                }
                return m_textInfo;
            }
        }

        /// <summary>
        /// forceTextReparsing is ignored here, since Generate strips and lays out the whole text
        /// again on every call anyway.
        /// </summary>
        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            if (ignoreActiveState || gameObject.activeInHierarchy)
            {
                Generate();
            }
        }

        /// <summary>
        /// Does nothing in this stub; in TextMesh Pro the UGUI text component hands the given mesh
        /// to its canvas renderer.
        /// </summary>
        public virtual void UpdateGeometry(Mesh mesh, int index)
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_havePropertiesChanged = true;
        }

        protected override void OnRectTransformDimensionsChange()
        {
            m_havePropertiesChanged = true;
        }

        // TMP regenerates changed text just before the canvas renders; here that is the end of the frame.
        void LateUpdate()
        {
            if (m_havePropertiesChanged)
            {
                Generate();
            }
        }

        /// <summary>
        /// Drops any span from a '&lt;' to the next '&gt;' that has no other '&lt;' between them,
        /// so "a&lt;foo&gt;b" gives "ab"; TextMesh Pro removes only tags it recognizes and shows
        /// unknown ones as text.
        /// </summary>
        static string StripTags(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                int close = s[i] == '<' ? s.IndexOf('>', i + 1) : -1;
                if (close > i + 1 && s.IndexOf('<', i + 1, close - i - 1) < 0)
                {
                    i = close;
                    continue;
                }
                sb.Append(s[i]);
            }
            return sb.ToString();
        }

        List<(int first, int last)> BreakLines(string s, float width)
        {
            var lines = new List<(int first, int last)>();
            float cell = m_fontSize * 0.5f;
            int maxColumns = m_enableWordWrapping && width > 0f && cell > 0f && !float.IsInfinity(width)
                ? Mathf.Max(1, (int)(width / cell + 0.001f)) : int.MaxValue;
            int start = 0;
            int lastSpace = -1;
            int column = 0;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\n')
                {
                    lines.Add((start, i));
                    start = i + 1;
                    lastSpace = -1;
                    column = 0;
                    continue;
                }
                if (column >= maxColumns && !char.IsWhiteSpace(c))
                {
                    if (lastSpace >= start)
                    {
                        lines.Add((start, lastSpace));
                        start = lastSpace + 1;
                    }
                    else
                    {
                        lines.Add((start, i - 1));
                        start = i;
                    }
                    column = i - start;
                    lastSpace = -1;
                }
                if (c == ' ')
                {
                    lastSpace = i;
                }
                column++;
            }
            if (start < s.Length)
            {
                lines.Add((start, s.Length - 1));
            }
            return lines;
        }

        void Generate()
        {
            m_havePropertiesChanged = false;
            TMP_TextInfo info = textInfo;
            string s = StripTags(m_text);
            Rect r = rectTransform.rect;
            float cell = m_fontSize * 0.5f;
            float lineHeight = m_fontSize;
            List<(int first, int last)> lines = BreakLines(s, r.width);

            int n = s.Length;
            if (info.characterInfo.Length < n)
            {
                info.characterInfo = new TMP_CharacterInfo[Mathf.NextPowerOfTwo(n)];
            }
            if (info.lineInfo.Length < lines.Count)
            {
                info.lineInfo = new TMP_LineInfo[Mathf.NextPowerOfTwo(lines.Count)];
            }
            info.characterCount = n;
            info.lineCount = lines.Count;

            int horizontal = (int)m_textAlignment & 0xFF;
            int vertical = (int)m_textAlignment & 0xFF00;
            float height = lines.Count * lineHeight;
            float top = r.y + r.height;
            if (vertical == 512 || vertical == 4096)
            {
                top = r.y + (r.height + height) * 0.5f;
            }
            else if (vertical == 1024 || vertical == 2048)
            {
                top = r.y + height;
            }

            var vertices = new List<Vector3>();
            for (int l = 0; l < lines.Count; l++)
            {
                int first = lines[l].first;
                int last = lines[l].last;
                int shown = last;
                while (shown >= first && char.IsWhiteSpace(s[shown]))
                {
                    shown--;
                }
                float width = (shown - first + 1) * cell;
                float left = r.x;
                // Justified and Flush values fall back to left alignment and GeoAligned to center;
                // TextMesh Pro stretches justified and flush lines across the rect width.
                if (horizontal == 2 || horizontal == 32)
                {
                    left = r.x + (r.width - width) * 0.5f;
                }
                else if (horizontal == 4)
                {
                    left = r.x + r.width - width;
                }
                float lineTop = top - l * lineHeight;
                float bottom = lineTop - lineHeight;
                info.lineInfo[l] = new TMP_LineInfo
                {
                    firstCharacterIndex = first,
                    lastCharacterIndex = last,
                };
                for (int i = first; i <= last; i++)
                {
                    int column = m_isRightToLeft ? shown - i : i - first;
                    float x = left + Mathf.Max(0, column) * cell;
                    char c = s[i];
                    bool visible = !char.IsWhiteSpace(c) && !char.IsControl(c);
                    // index, vertexIndex and the line indices count positions in the tag-stripped
                    // string, so with tags in the text they differ from TextMesh Pro, whose index
                    // points into the source text.
                    info.characterInfo[i] = new TMP_CharacterInfo
                    {
                        character = c,
                        index = i,
                        isVisible = visible,
                        lineNumber = l,
                        vertexIndex = vertices.Count,
                        materialReferenceIndex = 0,
                        bottomLeft = new Vector3(x, bottom, 0f),
                        topLeft = new Vector3(x, lineTop, 0f),
                        topRight = new Vector3(x + cell, lineTop, 0f),
                        bottomRight = new Vector3(x + cell, bottom, 0f),
                    };
                    if (visible)
                    {
                        vertices.Add(info.characterInfo[i].bottomLeft);
                        vertices.Add(info.characterInfo[i].topLeft);
                        vertices.Add(info.characterInfo[i].topRight);
                        vertices.Add(info.characterInfo[i].bottomRight);
                    }
                }
            }

            if (info.meshInfo == null || info.meshInfo.Length == 0)
            {
                info.meshInfo = new TMP_MeshInfo[1];
            }
            if (info.meshInfo[0].mesh == null)
            {
                info.meshInfo[0].mesh = new Mesh();
            }
            info.meshInfo[0].vertices = vertices.ToArray();
            info.meshInfo[0].mesh.vertices = info.meshInfo[0].vertices;
            TMPro_EventManager.TEXT_CHANGED_EVENT.Call(this);
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
