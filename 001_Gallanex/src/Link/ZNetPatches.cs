/*
 * Two Harmony hooks on ZNet: after Awake, the link client is told the network object exists, and
 * before a disconnect on a client, the link is reset. Both run through Guard under a label naming
 * the hook.
 */
using HarmonyLib;

namespace Gallanex.Link;

internal static class ZNetPatches
{
    /// <summary>
    /// ZNet.Awake is the moment the game knows whether this process is the client or a
    /// (possibly dedicated) server. Everything the client does is gated on that answer.
    /// </summary>
    [HarmonyPatch(typeof(ZNet), "Awake")]
    internal static class AwakePatch
    {
        [HarmonyPostfix]
        private static void Postfix(ZNet __instance)
        {
            GallanexPlugin.Instance.Guard("ZNet.Awake", () => LinkClient.OnNetCreated(__instance));
        }
    }

    /// <summary>
    /// A deliberate disconnect (main menu, quit, another world): close and forget, so the
    /// next World starts with no state in it.
    /// </summary>
    [HarmonyPatch(typeof(ZNet), nameof(ZNet.Disconnect), typeof(ZNetPeer))]
    internal static class DisconnectPatch
    {
        [HarmonyPrefix]
        private static void Prefix(ZNet __instance)
        {
            // A server's own disconnect calls pass through here too and are skipped, so only a
            // client forgets its state.
            if (__instance.IsServer()) return; // only the client side resets
            GallanexPlugin.Instance.Guard("ZNet.Disconnect", () => LinkClient.Reset("disconnected from the server"));
        }
    }
}
