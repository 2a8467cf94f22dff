/*
 * Harmony patches that pass the game's stack response to QuickStack and treat the hotbar row as
 * equipped while QuickStack.Running is set.
 */
using System;
using HarmonyLib;
using UnityEngine;

namespace Gallanex.Containers;

internal static class QuickStackPatches
{
    [HarmonyPatch(typeof(Container), "RPC_StackResponse")]
    internal static class ResponsePatch
    {
        [HarmonyPrefix]
        private static bool Prefix(Container __instance, bool granted)
        {
            // The game's handler is skipped when QuickStack consumed the response; on an
            // exception, the error is reported and the game's handler runs.
            try { return !QuickStack.OnResponse(__instance, granted); }
            catch (Exception ex) { GallanexPlugin.Instance.Report("quick stack response", ex); return true; }
        }
    }

    /// <summary>
    /// Counts the local player's hotbar row as equipped while a quick stack this mod asked for
    /// is running, so the game's stack skips it when the setting asks for that.
    /// </summary>
    [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.IsItemEquiped))]
    internal static class HotbarPatch
    {
        [HarmonyPostfix]
        private static void Postfix(Humanoid __instance, ItemDrop.ItemData? item, ref bool __result)
        {
            // Only ever turns false into true, and only for the local player.
            if (__result || !QuickStack.Running || item == null) return;
            if (!ReferenceEquals(__instance, Player.m_localPlayer)) return;
            if (GallanexConfig.QuickStackSkipHotbar.Value && item.m_gridPos.y == 0) __result = true;
        }
    }
}
