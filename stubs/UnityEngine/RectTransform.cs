// Stand-in for UnityEngine.RectTransform: a UI element's transform.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
    }
}
