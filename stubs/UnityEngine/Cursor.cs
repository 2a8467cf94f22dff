// Stand-in for UnityEngine.Cursor: whether the mouse cursor shows and how it is locked.
namespace UnityEngine
{
    public static class Cursor
    {
        public static bool visible { get; set; }
        public static CursorLockMode lockState { get; set; } = CursorLockMode.Locked;
    }
}
