/*
 * Keeps the windows that want the mouse cursor and the windows that block game input, by window
 * id. While any window wants the cursor it is shown and free; while any window blocks input, the
 * patch below makes Player.TakeInput answer false, so the game ignores keys and mouse under it.
 */
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace SharedUI
{
    internal static class UIFocus
    {
        private static readonly HashSet<string> WantsCursor = new HashSet<string>();
        private static readonly HashSet<string> BlocksInput = new HashSet<string>();

        public static void SetWantsCursor(string windowId, bool wants)
        {
            // The cursor changes only when the first window claims it or the last one lets go.
            bool before = WantsCursor.Count > 0;
            if (wants) WantsCursor.Add(windowId);
            else WantsCursor.Remove(windowId);
            bool now = WantsCursor.Count > 0;
            if (now == before) return;
            Cursor.visible = now;
            Cursor.lockState = now ? CursorLockMode.None : CursorLockMode.Locked;
        }

        public static void SetBlocksGameInput(string windowId, bool blocks)
        {
            if (blocks) BlocksInput.Add(windowId);
            else BlocksInput.Remove(windowId);
        }

        [HarmonyPatch(typeof(Player), nameof(Player.TakeInput))]
        internal static class TakeInputPatch
        {
            [HarmonyPostfix]
            private static void Postfix(ref bool __result)
            {
                if (BlocksInput.Count > 0) __result = false;
            }
        }
    }
}
