// Stand-in for UnityEngine.Vector2: a 2D point (screen positions, scroll offsets, sizes).
namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);
    }
}
