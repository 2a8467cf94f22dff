/*
 * Brackets three piece-status updates, one in the placement menu's buttons and two in the HUD,
 * with MenuView.PieceIcons Enter and Exit, passing the current frame count.
 */
using HarmonyLib;

namespace Gallanex.Crafting;

internal static class BuildMenuPatches
{
    /// <summary>A scope around the placement menu's per-piece requirement update.</summary>
    [HarmonyPatch(typeof(BuildUiPieceButton), "UpdateRequirements")]
    internal static class ButtonScopePatch
    {
        [HarmonyPrefix] private static void Prefix() => MenuView.PieceIcons.Enter(UnityEngine.Time.frameCount);
        /// <summary>
        /// Finalizers run even when the update throws, so every Enter is matched by an Exit.
        /// </summary>
        [HarmonyFinalizer] private static void Finalizer() => MenuView.PieceIcons.Exit();
    }
}

internal static class BuildListPatches
{
    [HarmonyPatch(typeof(Hud), "UpdatePieceBuildStatus")]
    internal static class OneIconScopePatch
    {
        [HarmonyPrefix] private static void Prefix() => MenuView.PieceIcons.Enter(UnityEngine.Time.frameCount);
        [HarmonyFinalizer] private static void Finalizer() => MenuView.PieceIcons.Exit();
    }

    [HarmonyPatch(typeof(Hud), "UpdatePieceBuildStatusAll")]
    internal static class AllIconsScopePatch
    {
        /// <summary>
        /// The all-pieces update gets the same scope as the single-piece one.
        /// </summary>
        [HarmonyPrefix] private static void Prefix() => MenuView.PieceIcons.Enter(UnityEngine.Time.frameCount);
        [HarmonyFinalizer] private static void Finalizer() => MenuView.PieceIcons.Exit();
    }
}
