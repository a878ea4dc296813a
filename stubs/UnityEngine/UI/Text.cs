// Stand-in for Unity (UnityEngine.UI): not the engine; text is held, not drawn. Sizes are a plain estimate from the character count and fontSize.
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic, ILayoutElement
    {
        // Estimated glyph width and line height as fractions of fontSize.
        const float CharWidth = 0.5f, LineHeight = 1.15f;
        static readonly Regex s_Tags = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>");

        protected string m_Text = string.Empty;
        public Font font;
        public int fontSize = 14;
        public float lineSpacing = 1f;
        public bool supportRichText = true;
        public HorizontalWrapMode horizontalOverflow = HorizontalWrapMode.Wrap;

        public virtual string text
        {
            get { return m_Text; }
            set { value = value ?? string.Empty; if (m_Text != value) { m_Text = value; SetVerticesDirty(); SetLayoutDirty(); } }
        }

        public override Texture mainTexture { get { return null; } }

        string[] Lines() { return (supportRichText ? s_Tags.Replace(m_Text, "") : m_Text).Split('\n'); }

        // Width of the longest line, unwrapped.
        public virtual float preferredWidth
        {
            get { int n = 0; foreach (var l in Lines()) n = Mathf.Max(n, l.TrimEnd('\r').Length); return n * fontSize * CharWidth; }
        }

        // Line count times line height; lines wrap by whole words at the rect's width when horizontalOverflow is Wrap.
        public virtual float preferredHeight
        {
            get
            {
                var rt = rectTransform;
                float width = horizontalOverflow == HorizontalWrapMode.Wrap && rt != null ? rt.rect.width : 0f;
                int perLine = width > 0f ? Mathf.Max(1, Mathf.FloorToInt(width / (fontSize * CharWidth))) : int.MaxValue;
                int lines = 0;
                foreach (var l in Lines())
                {
                    int used = 0; lines++;
                    foreach (var word in l.TrimEnd('\r').Split(' '))
                    {
                        int w = word.Length;
                        if (used > 0 && used + 1 + w > perLine) { lines++; used = 0; }
                        else if (used > 0) used++;
                        for (used += w; used > perLine; used -= perLine) lines++;
                    }
                }
                return lines * fontSize * LineHeight * lineSpacing;
            }
        }

        public virtual float minWidth { get { return 0f; } }
        public virtual float minHeight { get { return 0f; } }
    }
}
