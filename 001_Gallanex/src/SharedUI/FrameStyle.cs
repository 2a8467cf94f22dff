/*
 * Four named frame styles numbered 0 to 3, each with an explicit value.
 */
namespace SharedUI
{
    internal enum FrameStyle
    {
        Gilt = 0,
        Runic = 1,
        Serpent = 2,
        Ironbound = 3
    }
}
