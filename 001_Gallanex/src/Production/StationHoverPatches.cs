/*
 * Appends cached station status to the hover text of fireplaces and smelters through Harmony
 * postfixes. Each postfix passes the string the game has already built to Run, which lets
 * StationHover.Append extend it in place. Run reports any exception through the plugin instead of
 * letting it escape into the game's hover call.
 */
using System;
using Gallanex.Link;
using HarmonyLib;
using UnityEngine;

namespace Gallanex.Production;

// Station status in the hover text, client side. Only when the server advertised Production - a
// vanilla Wonderland sends no station snapshots, and the hover stays exactly vanilla.
//
// Hover text is never a network request: the postfix reads the cached status only. A station
// whose status has not arrived yet shows vanilla's line.
internal static class StationHoverPatches
{
    /// <summary>
    /// Every postfix shares this method. `what` only labels the report, and text is passed by ref
    /// so that Append's changes reach the patched method's __result.
    /// </summary>
    private static void Run(string what, ZNetView nview, ref string text)
    {
        try
        {
            StationHover.Append(nview, ref text);
        }
        catch (Exception ex)
        {
            // Reporting here keeps a failing append from breaking the game's own hover code.
            GallanexPlugin.Instance.Report(what, ex);
        }
    }

    [HarmonyPatch(typeof(Fireplace), nameof(Fireplace.GetHoverText))]
    internal static class FireplaceHover
    {
        [HarmonyPostfix]
        private static void Postfix(Fireplace __instance, ref string __result)
        {
            // The station's ZNetView is what identifies it, so Append receives that view and not
            // the Fireplace.
            Run("Fireplace hover", __instance.m_nview, ref __result);
        }
    }

    // A kiln is a Smelter, so the three Smelter hover methods below cover it as well.
    [HarmonyPatch(typeof(Smelter), nameof(Smelter.OnHoverAddFuel))]
    internal static class SmelterFuelHover
    {
        [HarmonyPostfix]
        private static void Postfix(Smelter __instance, ref string __result)
        {
            Run("Smelter hover", __instance.m_nview, ref __result);
        }
    }

    [HarmonyPatch(typeof(Smelter), nameof(Smelter.OnHoverAddOre))]
    internal static class SmelterOreHover
    {
        [HarmonyPostfix]
        private static void Postfix(Smelter __instance, ref string __result)
        {
            Run("Smelter hover", __instance.m_nview, ref __result);
        }
    }

    [HarmonyPatch(typeof(Smelter), nameof(Smelter.OnHoverEmptyOre))]
    internal static class SmelterEmptyHover
    {
        [HarmonyPostfix]
        private static void Postfix(Smelter __instance, ref string __result)
        {
            Run("Smelter hover", __instance.m_nview, ref __result);
        }
    }
}
