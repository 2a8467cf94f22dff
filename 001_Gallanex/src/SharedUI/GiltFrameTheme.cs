/*
 * The gilt frame the mod's windows are drawn in: a palette per frame style, the text and button
 * styles sized for the panel scale, the scale function S, and the window's body and footer areas.
 * EnsureBuilt rebuilds the styles only when the style, scale or adjustments change, so a new
 * Value object means the styles were rebuilt.
 */
using UnityEngine;

namespace SharedUI
{
    internal static class GiltFrameTheme
    {
        /// <summary>The gold palette of the gilt frame.</summary>
        public static readonly FrameStyle Gold = FrameStyle.Gilt;

        private static float _scale = 1f;
        private static FrameStyle _style;
        private static int _fontDelta, _padDelta;
        private static bool _built;
        private static GUIStyle _window;

        public static GUIStyle Value { get; private set; } = new GUIStyle { richText = true };
        public static GUIStyle Note { get; private set; } = new GUIStyle { richText = true };
        public static GUIStyle Button { get; private set; } = new GUIStyle { richText = true };
        public static GUIStyle Header { get; private set; } = new GUIStyle { richText = true };
        public static GUIStyle SubTitle { get; private set; } = new GUIStyle { richText = true };
        public static GUIStyle Footer { get; private set; } = new GUIStyle { richText = true };

        /// <summary>A size in pixels at the current scale.</summary>
        public static float S(float px) => px * _scale;

        /// <summary>Builds the styles for a frame style and scale; fontDelta and padDelta add to every font size and padding.</summary>
        public static void EnsureBuilt(FrameStyle style, float scale, int fontDelta, int padDelta)
        {
            if (_built && style == _style && Mathf.Approximately(scale, _scale) && fontDelta == _fontDelta && padDelta == _padDelta) return;
            _built = true;
            _style = style;
            _scale = scale;
            _fontDelta = fontDelta;
            _padDelta = padDelta;
            Color text = style == FrameStyle.Gilt ? new Color(0.93f, 0.84f, 0.62f) : new Color(0.86f, 0.86f, 0.86f);
            Value = Make(14, FontStyle.Normal, TextAnchor.MiddleLeft, text);
            Note = Make(12, FontStyle.Italic, TextAnchor.UpperLeft, new Color(0.72f, 0.68f, 0.58f));
            Button = Make(14, FontStyle.Bold, TextAnchor.MiddleCenter, text);
            Header = Make(15, FontStyle.Bold, TextAnchor.MiddleLeft, text);
            SubTitle = Make(13, FontStyle.Italic, TextAnchor.MiddleLeft, text);
            Footer = Make(11, FontStyle.Normal, TextAnchor.MiddleCenter, new Color(0.6f, 0.56f, 0.48f));
            _window = Make(18, FontStyle.Bold, TextAnchor.UpperCenter, text);
        }

        private static GUIStyle Make(int size, FontStyle fontStyle, TextAnchor anchor, Color color)
        {
            int pad = Mathf.RoundToInt(S(4 + _padDelta));
            return new GUIStyle
            {
                fontSize = Mathf.RoundToInt(S(size + _fontDelta)),
                fontStyle = fontStyle,
                alignment = anchor,
                richText = true,
                padding = new RectOffset(pad, pad, pad, pad),
                normal = new GUIStyleState { textColor = color }
            };
        }

        /// <summary>Draws the frame and its title.</summary>
        public static void DrawWindow(Rect rect, string title)
        {
            GUI.Box(rect, title, _window ?? Header);
        }

        /// <summary>The content area inside the frame, below the title and above the footer line.</summary>
        public static Rect Body(Rect rect)
        {
            float side = S(18f);
            return new Rect(rect.x + side, rect.y + S(40f), rect.width - 2f * side, rect.height - S(40f) - S(36f));
        }

        /// <summary>The strip along the bottom of the frame.</summary>
        public static Rect FooterLine(Rect rect)
        {
            return new Rect(rect.x + S(18f), rect.yMax - S(30f), rect.width - S(36f), S(22f));
        }
    }
}
