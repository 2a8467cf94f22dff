// Stand-in for UnityEngine.TextClipping.
namespace UnityEngine
{
    public enum TextClipping { Overflow = 0, Clip = 1 }
}
