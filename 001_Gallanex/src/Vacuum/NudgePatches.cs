/*
 * A Harmony postfix on ItemDrop.Awake passes every new item drop to Nudge.Note; an exception there
 * is reported instead of escaping into the game's Awake.
 */
using HarmonyLib;

namespace Gallanex.Vacuum;

internal static class NudgePatches
{
    /// <summary>
    /// Remember every ItemDrop entering the world.
    /// </summary>
    [HarmonyPatch(typeof(ItemDrop), "Awake")]
    internal static class ItemDropAwake
    {
        [HarmonyPostfix]
        private static void Postfix(ItemDrop __instance)
        {
            try
            {
                Nudge.Note(__instance);
            }
            catch (System.Exception ex)
            {
                GallanexPlugin.Instance.Report("vacuum nudge", ex);
            }
        }
    }
}
