/*
 * Two Harmony hooks on requirement handling. ConsumePatch sends Player.ConsumeResources through
 * Escrow.BeforeConsume, whose result decides whether the game's own consumption runs. DisplayPatch
 * runs after InventoryGui.SetupRequirement for the local player. When crafting or building from
 * chests is live and no free-cost global key is set, it adds held and chest stock to the row: it
 * recolours the amount once everything together covers the need and appends the count to the
 * tooltip. Failures are reported rather than thrown.
 */
using HarmonyLib;
using UnityEngine;

namespace Gallanex.Crafting
{
    internal static class EscrowPatches
    {
        [HarmonyPatch(typeof(Player), "ConsumeResources")]
        internal static class ConsumePatch
        {
            [HarmonyPrefix]
            private static bool Prefix(Player __instance, Piece.Requirement[] requirements,
                int qualityLevel, int itemQuality, int multiplier)
            {
                // A Harmony prefix that returns false skips the original ConsumeResources, so
                // Escrow decides whether the game removes the items itself; every argument is
                // passed through unchanged.
                return Escrow.BeforeConsume(__instance, requirements, qualityLevel, itemQuality, multiplier);
            }
        }

        [HarmonyPatch(typeof(InventoryGui), "SetupRequirement")]
        internal static class DisplayPatch
        {
            [HarmonyPostfix]
            private static void Postfix(Transform elementRoot, Piece.Requirement req,
                Player player, bool craft, int quality, int craftMultiplier, bool __result)
            {
                // A false __result means the original did not set the element up, so there is
                // nothing to extend.
                if (!__result || req.m_resItem == null || player != Player.m_localPlayer) return;
                try
                {
                    InventoryGui gui = InventoryGui.instance;
                    // The element's parent tells crafting from building. The inventory panel is
                    // checked first, so inHud is only true for elements outside it.
                    bool inPanel = gui != null && elementRoot.IsChildOf(gui.transform);
                    Hud hud = Hud.instance;
                    bool inHud = !inPanel && hud != null && elementRoot.IsChildOf(hud.transform);
                    // In the panel, only crafting rows count, and only while crafting from chests
                    // is live.
                    if (inPanel && (!craft || !CraftPatches.CraftLive())) return;
                    // Elements under neither the panel nor the Hud are left alone.
                    if ((inHud && !CraftPatches.BuildLive()) || (!inPanel && !inHud)) return;
                    Piece sel = inPanel ? null : player.GetSelectedPiece();
                    if (ZoneSystem.instance != null)
                    {
                        // Crafting checks NoCraftCost. Building checks the selected piece's own
                        // free-build key, or NoBuildCost when no piece is selected.
                        var key = inPanel ? GlobalKeys.NoCraftCost
                            : (sel != null ? sel.FreeBuildKey() : GlobalKeys.NoBuildCost);
                        if (ZoneSystem.instance.GetGlobalKey(key)) return;
                    }

                    ItemDrop.ItemData.SharedData shared = req.m_resItem.m_itemData.m_shared;
                    // For example, an amount of 5 with multiplier 3 gives needed = 15.
                    int needed = req.GetAmount(quality) * craftMultiplier;
                    int carried = player.GetInventory().CountItems(shared.m_name);
                    // Stops when the player already carries enough, or when the item cannot stack
                    // (max stack size 1 or less).
                    if (carried >= needed || shared.m_maxStackSize <= 1) return;

                    int inFlight = 0;
                    if (inPanel)
                    {
                        // Held amounts come from the active craft session by item name, or, when
                        // building, from the selected piece's object name.
                        if (CraftSession.Active != null
                            && CraftSession.Active.Held.TryGetValue(shared.m_name, out int mine))
                            inFlight = mine;
                    }
                    else inFlight = sel != null ? BuildSession.HeldFor(sel.gameObject.name, shared.m_name) : 0;
                    // Chests are counted around the crafting station's centre for crafting, and
                    // around the player for building.
                    Vector3 at = inPanel ? ChestStock.CenterFor(player, player.GetCurrentCraftingStation())
                        : player.transform.position;
                    int fromChests = ChestStock.Count(shared.m_name, at);
                    // With nothing held and nothing in chests, the row keeps its original look.
                    if (inFlight + fromChests <= 0) return;

                    // Colour the amount when carried, held and chest stock together cover the need.
                    if (carried + inFlight + fromChests >= needed)
                    {
                        // Example: carried 4, held 3 and chests 8 make 15, which meets a need of
                        // 15, so the amount takes the FromChests colour.
                        elementRoot.Find("res_amount").GetComponent<TMPro.TMP_Text>().color = CraftPatches.FromChests;
                    }

                    // The hint is appended after the existing tooltip text.
                    UITooltip tip = elementRoot.GetComponent<UITooltip>();
                    // Shows the held count plus the chest count, e.g. 3 + 8 gives "11 in nearby
                    // chests".
                    if (tip != null) tip.m_text += "\n" + (inFlight + fromChests) + " in nearby chests";
                }
                catch (System.Exception e)
                {
                    // Catching here keeps an exception from leaving the postfix and disturbing the
                    // requirement UI.
                    GallanexPlugin.Instance.Report("requirement display", e);
                }
            }
        }
    }
}
