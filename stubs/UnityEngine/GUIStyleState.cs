// Stand-in for UnityEngine.GUIStyleState: a style's background and text colour.
namespace UnityEngine
{
    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; }
    }
}
