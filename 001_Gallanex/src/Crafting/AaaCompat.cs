/*
 * Reads, through reflection, a batch amount kept in a static int by a separately installed
 * crafting plugin, so that crafting from chests can cover that many crafts. Every doubt falls back
 * to a single craft.
 */
using System;
using System.Reflection;
using BepInEx.Bootstrap;
using HarmonyLib;

namespace Gallanex.Crafting
{
    /// <summary>
    /// How many times the next craft is going to be made.
    /// </summary>
    /// <remarks>
    /// AAA_Crafting keeps the amount of the batch in a static field; while it is installed, that amount is
    /// read here. Upgrades, an unreadable field, or Jewelcrafting being installed leave it at one.
    /// </remarks>
    internal static class AaaCompat
    {
        /// <summary>
        /// Plugin GUIDs looked up in the BepInEx chainloader.
        /// </summary>
        private const string AaaGuid = "Azumatt.AzuAntiArthriticCrafting";
        private const string JewelcraftingGuid = "org.bepinex.plugins.jewelcrafting";

        /// <summary>
        /// Set after the first lookup even when it fails, so the reflection and the warning happen
        /// at most once.
        /// </summary>
        private static bool _looked;
        private static FieldInfo _amount;

        public static bool Present => Chainloader.PluginInfos.ContainsKey(AaaGuid);

        /// <summary>How many crafts the next craft makes, or 1 when a single craft is the only answer.</summary>
        public static int BatchUnits(InventoryGui gui)
        {
            if (gui == null || gui.m_craftUpgradeItem != null || !Present
                || Chainloader.PluginInfos.ContainsKey(JewelcraftingGuid))
                return 1;
            if (!_looked)
            {
                _looked = true;
                Type type = AccessTools.TypeByName(
                    "AzuAntiArthriticCrafting.Patches.InventoryGuiShowCraftingPanelPatch");
                _amount = type != null ? AccessTools.Field(type, "CurrentCraftAmount") : null;
                // Only a static int field is accepted. Anything else is treated as unreadable.
                if (_amount == null || _amount.FieldType != typeof(int) || !_amount.IsStatic)
                {
                    _amount = null;
                    GallanexPlugin.Log.LogWarning("AAA_Crafting is installed but its craft amount could not be " +
                        "read (a newer version?): crafting from chests covers one craft at a time.");
                }
            }
            if (_amount == null || _amount.GetValue(null) is not int amount)
                return 1;
            // Only 2..999 is taken. A value of 1, 0, a negative value or anything above 999 gives
            // one.
            return amount > 1 && amount <= 999 ? amount : 1;
        }
    }
}
