/*
 * A Harmony postfix on Player.HaveRequirements that can turn a failed build-cost check into a pass
 * when the build session covers the cost.
 */
using HarmonyLib;

namespace Gallanex.Crafting;

internal static class BuildPatches
{
    /// <summary>
    /// When the local player cannot pay for a piece, the build session may cover it; the
    /// CanBuild check then answers yes. Every other requirement mode is left as the game
    /// answered it.
    /// </summary>
    [HarmonyPatch(typeof(Player), nameof(Player.HaveRequirements), typeof(Piece), typeof(Player.RequirementMode))]
    internal static class BuildCountPatch
    {
        [HarmonyPostfix]
        private static void Postfix(Player __instance, Piece piece, Player.RequirementMode mode, ref bool __result)
        {
            // Leaves the game's answer alone unless it was false, the mode is CanBuild, the player
            // is the local one and the build path is live; so this only ever turns a no into a
            // yes.
            if (__result || mode != Player.RequirementMode.CanBuild || __instance != Player.m_localPlayer || !CraftPatches.BuildLive()) return;
            try
            {
                // A throw here is reported and leaves the game's false answer as it was.
                if (BuildSession.TryCover(__instance, piece) || (MenuView.PieceIcons.Open(UnityEngine.Time.frameCount) && IconShows(__instance, piece))) __result = true;
            }
            catch (System.Exception ex)
            {
                GallanexPlugin.Instance.Report("build count", ex);
            }
        }

        // A menu icon shows the piece as buildable when the nearby chests hold what the bag lacks.
        private static bool IconShows(Player player, Piece piece)
        {
            var shared = CraftMath.SharedByName(piece.m_resources);
            var at = player.transform.position;
            return MenuMath.Shows(CraftMath.PieceNeeds(piece), CraftMath.Bag(player), name => ChestStock.Count(name, at),
                name => shared.TryGetValue(name, out var s) && s.m_maxStackSize > 1, GallanexLink.CraftReserveReq.MaxNeeds);
        }
    }
}
