/*
 * Restates the game's per-ingredient rules as small functions that crafting, building and the
 * reservation all use. RequiredNeeds turns a recipe into scaled amounts per item name.
 * EscrowMath.Shortfall sets those against the bag delegate from Bag to give what is lacking, and
 * ChestsAppearToCover tests that lack against ChestStock's totals. ChestsMakeUpTheDifference
 * chains the three for the crafting panel, and the free checks and Summarise serve the session
 * code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gallanex.Crafting
{
    // Vanilla's ingredient rules, restated as small functions shared by the
    // crafting count, the reservation and the build path.
    internal static class CraftMath
    {
        // Player.HaveRequirements' per-requirement filter: right station, right
        // upgraderness, and a real prefab.
        public static bool Applies(CraftingStation station, Piece.Requirement req)
        {
            // Outcome by case: with no station only non-upgrader requirements apply; at an
            // upgrader station only upgrader ones apply; at any other station only non-upgrader
            // ones apply.
            if (req.m_resItem == null) return false;
            if (station != null && station.m_upgrader != req.m_upgraderResource) return false;
            return station != null || !req.m_upgraderResource;
        }

        public static string NameOf(Piece.Requirement req)
        {
            return req.m_resItem.m_itemData.m_shared.m_name;
        }

        // Bag total for a name, walked exactly as vanilla counts it so the two
        // cannot diverge: any quality, with world level respected.
        public static Func<string, int> Bag(Player player)
        {
            var inventory = player.GetInventory();
            // The delegate reads the inventory each time it is called, so a count reflects the bag
            // at that moment, not when Bag was made.
            return name => inventory.CountItems(name, -1, true);
        }

        // qualityLevel as vanilla means it: the upgrade item's quality plus
        // one, or 1 for a fresh craft.
        public static int Quality(ItemDrop.ItemData upgradeItem)
        {
            // Upgrading a quality 2 item asks for level 3.
            return upgradeItem != null ? upgradeItem.m_quality + 1 : 1;
        }

        // Player.HaveRequirements — amounts before any bag arithmetic, already
        // scaled by the quality level and the crafted-at-once multiplier.  What
        // the server releases must be the scaled amount, or a
        // crafting-station recipe crafted ten at a time would release one.
        public static List<Need> RequiredNeeds(Player player, Piece.Requirement[] requirements, int quality, int multiplier)
        {
            var station = player.GetCurrentCraftingStation();
            var needs = new List<Need>();
            foreach (var req in requirements)
            {
                if (!Applies(station, req)) continue;
                // A requirement costing 2 at this quality, crafted with multiplier 10, needs 20; a
                // requirement costing nothing at this level is dropped.
                int amount = req.GetAmount(quality) * multiplier;
                if (amount <= 0) continue;
                needs.Add(new Need(NameOf(req), amount));
            }
            return needs;
        }

        // A build piece's needs: every requirement with a prefab and a
        // positive amount.
        public static List<Need> PieceNeeds(Piece piece)
        {
            var needs = new List<Need>();
            foreach (var req in piece.m_resources)
            {
                // Pieces use the raw amount with no quality or multiplier scaling.
                if (req.m_resItem == null || req.m_amount <= 0) continue;
                needs.Add(new Need(NameOf(req), req.m_amount));
            }
            return needs;
        }

        // The m_resItem.m_itemData.m_shared of a requirement, keyed by the same
        // name CraftMath counts with.  Keyed (rather than indexed) so lookups
        // work by name rather than by position.
        public static Dictionary<string, ItemDrop.ItemData.SharedData> SharedByName(Piece.Requirement[] requirements)
        {
            var shared = new Dictionary<string, ItemDrop.ItemData.SharedData>();
            foreach (var req in requirements)
                if (req.m_resItem != null) shared[NameOf(req)] = req.m_resItem.m_itemData.m_shared;
            return shared;
        }

        // The build-time reach test: every lacking name is stackable and the
        // nearby chests hold enough, judged only from what the client can see.
        // The server's own count is authoritative; this only decides whether to
        // ask, and a mistaken True costs one refused ask.
        public static bool ChestsAppearToCover(List<Need> lack, Piece.Requirement[] requirements, Vector3 center)
        {
            var shared = SharedByName(requirements);
            foreach (var need in lack)
            {
                // A lacking name with no matching requirement, or one that cannot stack, fails the
                // whole test; ChestStock never counts single-stack items anyway.
                if (!shared.TryGetValue(need.Item, out var s) || s.m_maxStackSize <= 1) return false;
                // Each name is checked on its own against the cached totals for this centre.
                if (ChestStock.Count(need.Item, center) < need.Amount) return false;
            }
            return true;
        }

        // The bag alone cannot cover the scaled cost, and the nearby chests
        // appear to hold all of the shortfall.
        public static bool ChestsMakeUpTheDifference(Player player, Recipe recipe, int quality, int amount)
        {
            // Recipes needing only one of their ingredients are never covered by chests.
            if (recipe.m_requireOnlyOneIngredient) return false;
            var lack = EscrowMath.Shortfall(RequiredNeeds(player, recipe.m_resources, quality, amount), Bag(player));
            // No lack means the bag covers everything, so the chests are not needed and the answer
            // is false.
            return lack.Count > 0 && ChestsAppearToCover(lack, recipe.m_resources, ChestStock.CenterFor(player, player.GetCurrentCraftingStation()));
        }

        // The free crafting cheat or the no-craft-cost global key.  A recipe
        // that vanilla would cost nothing for is left to vanilla.
        public static bool IsFree(Player player)
        {
            return player.NoCostCheat() || (ZoneSystem.instance != null && ZoneSystem.instance.GetGlobalKey(GlobalKeys.NoCraftCost));
        }

        public static bool BuildIsFree(Player player, Piece piece)
        {
            return player.m_noPlacementCost || (ZoneSystem.instance != null && ZoneSystem.instance.GetGlobalKey(piece.FreeBuildKey()));
        }

        // The held amounts as one readable line, "3 Wood, 2 Stone".
        public static string Summarise(Dictionary<string, int> held)
        {
            var parts = new List<string>();
            foreach (var pair in held)
                parts.Add(pair.Value + " " + Localization.instance.Localize(pair.Key));
            // An empty dictionary gives an empty string.
            return string.Join(", ", parts);
        }
    }
}
