// Stand-in for UnityEngine.GUILayout: automatic-layout GUI calls over the GUI stand-in (texts are recorded, buttons answer GUI.Click).
namespace UnityEngine
{
    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        /// <summary>
        /// Returns the scroll position as it was given, whereas Unity returns it updated by the
        /// user's scrolling.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;

        public static void EndScrollView()
        {
        }

        public static void Space(float pixels)
        {
        }

        public static void FlexibleSpace()
        {
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Draw(text);

        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => GUI.Pressed(content);

        /// <summary>
        /// The option keeps no width value, unlike Unity's GUILayoutOption, which carries its
        /// value.
        /// </summary>
        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption();
        public static GUILayoutOption ExpandHeight(bool expand) => new GUILayoutOption();
    }
}
