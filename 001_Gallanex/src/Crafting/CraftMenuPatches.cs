/*
 * Harmony patches on the crafting list. A prefix and finalizer bracket UpdateRecipeList with
 * MenuView calls, and a postfix recolours the label of each entry as it is added.
 */
using System;
using HarmonyLib;
using TMPro;
using UnityEngine.UI;

namespace Gallanex.Crafting;

/// <summary>
/// The crafting list: a scope around its rebuild, and the orange name on entries that are
/// crafted with items from chests.
/// </summary>
internal static class CraftMenuPatches
{
    [HarmonyPatch(typeof(InventoryGui), "UpdateRecipeList")]
    internal static class ListScopePatch
    {
        [HarmonyPrefix]
        private static void Prefix()
        {
            // ForgetNote runs both before and after the rebuild, so nothing MenuView noted
            // outlives one rebuild.
            MenuView.ForgetNote();
            MenuView.RecipeList.Enter(UnityEngine.Time.frameCount);
        }

        /// <summary>
        /// A finalizer runs even when the rebuild throws, so Exit always follows Enter.
        /// </summary>
        [HarmonyFinalizer]
        private static void Finalizer()
        {
            MenuView.RecipeList.Exit();
            MenuView.ForgetNote();
        }
    }

    /// <summary>
    /// Colours the name of the entry the game just added when it can be crafted and takes
    /// from chests.
    /// </summary>
    [HarmonyPatch(typeof(InventoryGui), "AddRecipeToList")]
    internal static class ListEntryPatch
    {
        [HarmonyPostfix]
        private static void Postfix(InventoryGui __instance, Recipe recipe, bool canCraft)
        {
            try
            {
                // Only craftable recipes that draw from chests are recoloured.
                if (!MenuView.TakeFromChests(recipe) || !canCraft) return;
                UnityEngine.RectTransform? root = __instance.m_recipeListRoot;
                if (root == null || root.childCount == 0) return;
                // Relies on the game adding each entry as the last child of the list root.
                UnityEngine.Transform last = root.GetChild(root.childCount - 1);
                UnityEngine.Transform? name = last.Find("name");
                TMP_Text? label = name != null ? name.GetComponent<TMP_Text>() : null;
                if (label != null) label.color = CraftPatches.FromChests;
            }
            catch (Exception ex) { GallanexPlugin.Instance.Report("recipe list entry", ex); }
        }
    }
}
