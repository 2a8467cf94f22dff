// Stand-in for UnityEngine.GUILayoutOption: a width or height hint for a GUILayout element.
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
    }
}
