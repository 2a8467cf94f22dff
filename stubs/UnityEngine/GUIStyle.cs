// Stand-in for UnityEngine.GUIStyle: how GUI text is laid out. Sizes are measured plainly: fontSize * 0.55 per visible character, one line high.
namespace UnityEngine
{
    public class GUIStyle
    {
        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            clipping = other.clipping;
            wordWrap = other.wordWrap;
            richText = other.richText;
            padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
            normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
        }

        public int fontSize { get; set; } = 13;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public TextClipping clipping { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; }
        public RectOffset padding { get; set; } = new RectOffset();
        public GUIStyleState normal { get; set; } = new GUIStyleState();

        /// <summary>
        /// Unity measures with the font's real glyphs and line height; here size 13 gives 7.15 per
        /// character and 18.2 high, plus padding.
        /// </summary>
        public Vector2 CalcSize(GUIContent content)
        {
            string text = GUI.Plain(content.text);
            return new Vector2(text.Length * fontSize * 0.55f + padding.horizontal, fontSize * 1.4f + padding.vertical);
        }

        public float CalcHeight(GUIContent content, float width)
        {
            Vector2 one = CalcSize(content);
            float inner = width - padding.horizontal;
            int lines = !wordWrap || inner <= 0f ? 1 : (int)System.Math.Ceiling((one.x - padding.horizontal) / inner);
            return System.Math.Max(1, lines) * fontSize * 1.4f + padding.vertical;
        }
    }
}
