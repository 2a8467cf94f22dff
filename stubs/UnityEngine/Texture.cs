// Stand-in for UnityEngine.Texture: an image.
namespace UnityEngine
{
    public class Texture : Object
    {
    }
}
