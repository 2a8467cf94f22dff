/*
 * Prefix on the player's interact call. When StationFill.Intercepts claims the call, the game's
 * interaction is skipped; on an exception, the error is reported and the game proceeds.
 */
using System;
using HarmonyLib;
using UnityEngine;

namespace Gallanex.Production;

internal static class StationFillPatches
{
    [HarmonyPatch(typeof(Player), "Interact", new Type[] { typeof(GameObject), typeof(bool), typeof(bool) })]
    internal static class PlayerInteract
    {
        [HarmonyPrefix] private static bool Prefix(Player __instance, GameObject go, bool hold, bool alt)
        {
            try { return !StationFill.Intercepts(__instance, go, hold, alt); }
            catch (Exception ex) { GallanexPlugin.Instance.Report("fill", ex); return true; }
        }
    }
}
