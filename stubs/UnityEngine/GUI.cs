// Stand-in for UnityEngine.GUI (immediate-mode GUI). Nothing is rendered: each drawn text is kept in Drawn for the host to print, and a
// button whose text contains Click returns true once, as if clicked.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class GUI
    {
        /// <summary>The texts drawn since the host last cleared the list.</summary>
        public static readonly List<string> Drawn = new List<string>();

        /// <summary>Text of the button the user clicks next; cleared when a button takes it.</summary>
        public static string Click;

        public static bool enabled { get; set; } = true;
        public static string tooltip { get; set; } = "";

        public static void Label(Rect position, string text, GUIStyle style) => Draw(text);

        public static void Label(Rect position, GUIContent content, GUIStyle style) => Draw(content.text);

        public static void Box(Rect position, string text, GUIStyle style) => Draw(text);

        /// <summary>The text without its rich-text tags, as it shows on screen.</summary>
        internal static string Plain(string text) => Regex.Replace(text ?? "", "<[^>]+>", "");

        internal static void Draw(string text)
        {
            if (!string.IsNullOrEmpty(text)) Drawn.Add(Plain(text));
        }

        internal static bool Pressed(GUIContent content)
        {
            string text = Plain(content.text);
            Draw("[" + text + "]");
            if (!enabled || string.IsNullOrEmpty(Click) || !text.Contains(Click)) return false;
            Click = null;
            return true;
        }
    }
}
