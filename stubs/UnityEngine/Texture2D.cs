// Stand-in for UnityEngine.Texture2D: an image of pixels kept in memory (nothing is drawn).
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        private readonly Color[] _pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        public int width { get; }
        public int height { get; }

        public void SetPixel(int x, int y, Color color) => _pixels[y * width + x] = color;
        public void Apply()
        {
        }
    }
}
