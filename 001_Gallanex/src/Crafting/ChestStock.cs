/*
 * Totals the stackable, plain items held in reachable containers around a point, keeping them in a
 * static dictionary keyed by each item's shared name. Count calls Refresh, which rebuilds the
 * totals only when the last rebuild is older than RefreshSeconds or the asked-for centre has moved
 * from the cached one, and otherwise answers from the cache. Usable decides which containers take
 * part and Eligible decides which items inside them count. Clear resets the stamp so the next
 * Count always rebuilds.
 */
using System.Collections.Generic;
using Gallanex.Containers;
using Gallanex.Link;
using UnityEngine;
using GallanexLink;

namespace Gallanex.Crafting
{
    // Totals of what the usable chests around a point hold, counted locally
    // and kept briefly so a build or craft menu can ask every frame.
    internal static class ChestStock
    {
        const float RefreshSeconds = 0.75f;
        const float MovedRefreshMetres = 2f; // a crafter that has moved away from the last centre
        const float DefaultCraftRange = 20f;

        static readonly Dictionary<string, int> Totals = new Dictionary<string, int>();
        /// <summary>
        /// Starting far in the past makes the first Refresh rebuild: at now 0.1, 0.1 - (-999) is
        /// far above 0.75.
        /// </summary>
        static float _refreshedAt = -999f;
        static Vector3 _center;

        /// <summary>
        /// Read from the link's parameters on every call, falling back to 20 metres when none is
        /// set.
        /// </summary>
        public static float Range => LinkClient.Params.GetF32(ParamKey.CraftRange, DefaultCraftRange);

        // Forgets the current totals so the next count is taken afresh.
        public static void Clear()
        {
            Totals.Clear();
            _refreshedAt = -999f;
        }

        public static Vector3 CenterFor(Player player, CraftingStation station)
        {
            // At a station the station's position is the centre, so standing anywhere at it gives
            // the same count.
            return station == null ? player.transform.position : station.transform.position;
        }

        public static int Count(string sharedName, Vector3 center)
        {
            Refresh(center);
            return Totals.TryGetValue(sharedName, out int n) ? n : 0;
        }

        // Rebuilt at most once per RefreshSeconds: a build menu can have eight
        // entries, each asking for several items, every frame it is open.  A
        // station has a place for crafters to stand; a chest may be anywhere, and what
        // is in it changes every time anyone walks past.  Moving away from the station
        // rebuilds the Totals because supply that was reachable a moment ago may not be any further,
        // and the count is the whole promise.
        static void Refresh(Vector3 center)
        {
            float now = Time.unscaledTime;
            // Both tests must pass to skip: 0.5 s after a rebuild and 1.5 m away (2.25 < 4) reuses
            // the totals, but 2.1 m away (4.41 ≥ 4) rebuilds. Squared distances avoid a square
            // root.
            if (now - _refreshedAt < RefreshSeconds
                && (center - _center).sqrMagnitude < MovedRefreshMetres * MovedRefreshMetres) return;
            _refreshedAt = now;
            _center = center;
            // Cleared and stamped before the game check, so with no game every count is 0 until
            // the next rebuild is due.
            Totals.Clear();
            if (Game.instance == null) return;

            float range = Range;
            long playerId = Game.instance.GetPlayerProfile().GetPlayerID();
            // Scans every loaded container in the scene, unsorted, and filters each one in turn.
            foreach (var container in Object.FindObjectsByType<Container>(FindObjectsSortMode.None))
            {
                if (!Usable(container, center, range, playerId)) continue;
                var inv = container.GetInventory();
                if (inv == null) continue;
                foreach (var item in inv.GetAllItems())
                {
                    if (!Eligible(item)) continue;
                    string name = item.m_shared.m_name;
                    // TryGetValue leaves n at 0 for a new name, so the first stack starts the
                    // total.
                    Totals.TryGetValue(name, out int n);
                    Totals[name] = n + item.m_stack;
                }
            }
        }

        // Only ordinary identical stacks: anything in this list can be pulled,
        // merged, and split without anyone caring which copy is which.
        internal static bool Eligible(ItemDrop.ItemData item)
        {
            return item.m_shared != null
                   && item.m_shared.m_maxStackSize > 1    // a 1-stack is a piece of kit, not supply
                   && item.m_quality == 1
                   && item.m_crafterID == 0
                   && !item.m_cheated
                   && item.m_worldLevel >= Game.m_worldLevel   // items from an older world level do not count
                   && (item.m_customData == null || item.m_customData.Count == 0)
                   && item.m_stack > 0;
        }

        // Only listed containers count, so the count matches the set that
        // can actually be taken from.
        internal static bool Usable(Container container, Vector3 center, float range, long playerId)
        {
            // Containers fixed to another object or to a wagon are left out, even inside range.
            if (container == null || !ContainerSpecs.IsListed(container)) return false;
            if (container.m_rootObjectOverride != null || container.m_wagon != null) return false;
            if ((container.transform.position - center).sqrMagnitude > range * range) return false;
            if (container.IsInUse()) return false;
            var zn = container.GetComponent<ZNetView>();
            var zdo = zn != null ? zn.GetZDO() : null;
            // A container counts as busy when the shared object marks it in use, even if the local
            // container does not say so.
            if (zdo == null || zdo.GetInt(ZDOVars.s_inUse, 0) == 1) return false;
            if (!container.CheckAccess(playerId)) return false;
            // The ward check runs only for containers that ask for it.
            if (container.m_checkGuardStone && !PrivateArea.CheckAccess(container.transform.position, 0f, false, false)) return false;
            return true;
        }
    }
}
