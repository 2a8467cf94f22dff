// Stand-in for UnityEngine.Sprite: an icon.
namespace UnityEngine
{
    public class Sprite : Object
    {
    }
}
