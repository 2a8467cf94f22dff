// Stand-in for UnityEngine.Quaternion: a rotation (only the identity is used).
namespace UnityEngine
{
    public struct Quaternion
    {
        public float x, y, z, w;

        public static Quaternion identity => new Quaternion { w = 1f };
    }
}
