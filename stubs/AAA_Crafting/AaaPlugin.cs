// Stand-in for AAA_Crafting, a separate BepInEx plug-in that crafts a batch at once: its plug-in entry
// (the id other plug-ins look for) and the static batch amount. While loaded, a craft that is not an
// upgrade checks and uses the materials of CurrentCraftAmount crafts and makes that many.
using BepInEx;
using HarmonyLib;

namespace AzuAntiArthriticCrafting
{
    [BepInPlugin("Azumatt.AzuAntiArthriticCrafting", "AAA_Crafting", "1.0.0")]
    public class AaaPlugin : BaseUnityPlugin
    {
        private void Awake()
        {
            new Harmony("Azumatt.AzuAntiArthriticCrafting").Patch(AccessTools.Method(typeof(InventoryGui), "CraftAmount"),
                postfix: new HarmonyMethod(typeof(AaaPlugin), nameof(Batch)));
        }

        private static void Batch(InventoryGui __instance, ref int __result)
        {
            if (!__instance.m_multiCrafting && __instance.m_craftUpgradeItem == null) __result = Patches.InventoryGuiShowCraftingPanelPatch.CurrentCraftAmount;
        }
    }
}

namespace AzuAntiArthriticCrafting.Patches
{
    public static class InventoryGuiShowCraftingPanelPatch
    {
        /// <summary>How many crafts one press makes.</summary>
        public static int CurrentCraftAmount = 1;
    }
}
