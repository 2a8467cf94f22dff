// Stand-in for UnityEngine.Input: the keyboard state. The host presses and releases keys; a key goes "down" for the one frame it is pressed (EndFrame clears that).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => s_held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);

        public static void Press(KeyCode key)
        {
            if (s_held.Add(key)) s_down.Add(key);
        }

        public static void Release(KeyCode key) => s_held.Remove(key);

        public static void EndFrame() => s_down.Clear();
    }
}
