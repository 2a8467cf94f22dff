/*
 * Container hooks. A hover-text postfix adds a grey hotkey hint for chest settings on listed
 * containers. An Awake prefix applies container specs before the game's Awake runs, but only when
 * the link offers ContainerRows. The Interact postfix starts OpenWatch after the local player
 * successfully opens a chest, and the RPC_OpenResponse postfix tells OpenWatch that a response
 * arrived, so the two calls pair up per container.
 */
using Gallanex.Link;
using HarmonyLib;
using UnityEngine;

namespace Gallanex.Containers
{
    internal static class ChestHoverPatches
    {
        [HarmonyPatch(typeof(Container), "GetHoverText")]
        internal static class HoverText
        {
            [HarmonyPostfix]
            private static void Postfix(Container __instance, ref string __result)
            {
                try
                {
                    // No hint when chest settings are unavailable or the game produced no hover
                    // text.
                    if (!ChestSettings.Available() || string.IsNullOrEmpty(__result)) return;
                    if (!ContainerSpecs.IsListed(__instance)) return;
                    // The hint is a TextMeshPro rich-text colour tag that names the configured
                    // hotkey.
                    __result += "\n<color=#9a9a9a>[" + Hotkeys.Describe(GallanexConfig.ChestSettingsKey.Value)
                        + "] vacuum settings</color>";
                }
                catch (System.Exception e) { GallanexPlugin.Instance.Report("chest hover", e); }
            }
        }
    }

    internal static class ContainerRowPatches
    {
        [HarmonyPatch(typeof(Container), "Awake")]
        internal static class AwakePatch
        {
            [HarmonyPrefix]
            private static void Prefix(Container __instance)
            {
                // This is a prefix, so the specs are in place before the original Awake runs;
                // without the ContainerRows feature the container keeps its defaults.
                if (!LinkClient.Has(GallanexLink.Feature.ContainerRows)) return;
                try { ContainerSpecs.ApplyBeforeAwake(__instance); }
                catch (System.Exception e) { GallanexPlugin.Instance.Report("Container.Awake", e); }
            }
        }
    }

    internal static class ContainerOpenPatches
    {
        [HarmonyPatch(typeof(Container), "Interact")]
        internal static class InteractPatch
        {
            [HarmonyPostfix]
            private static void Postfix(Container __instance, Humanoid character, bool hold, bool __result)
            {
                // Only a successful tap by the local player counts; hold interactions and other
                // characters are ignored.
                if (!__result || hold || character != Player.m_localPlayer) return;
                if (!LinkClient.Has(GallanexLink.Feature.ReliableOpen)) return;
                try { OpenWatch.Begin(__instance); }
                catch (System.Exception e) { GallanexPlugin.Instance.Report("Container.Interact", e); }
            }
        }

        [HarmonyPatch(typeof(Container), "RPC_OpenResponse")]
        internal static class OpenResponsePatch
        {
            [HarmonyPostfix]
            private static void Postfix(Container __instance) { OpenWatch.Responded(__instance); }
        }
    }
}
