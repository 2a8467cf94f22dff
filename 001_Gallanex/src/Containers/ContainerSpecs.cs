/*
 * Holds the server's table of chest row counts keyed by prefab hash and applies it. Rebuild swaps
 * in a new table from the server's parameters and raises chests already in the scene;
 * ApplyBeforeAwake raises a chest before it wakes. HeightFor is the single lookup both use, and
 * IsListed lets other code ask whether the server manages a chest.
 */
using System.Collections.Generic;
using Gallanex.Link;
using GallanexLink;
using UnityEngine;

namespace Gallanex.Containers;

/// <summary>
/// The chests whose size the server chose, and the one place that knows them.
///
/// A chest's rows come from its prefab's Container.m_height, read once when it wakes.
/// The server therefore needs only: which chests are hers to size, each one's prefab, and
/// the size. That is all one ContainerSpec says. A chest whose prefab nobody listed is
/// left untouched.
///
/// A client reads the list the server sent, and when the list arrives after chests have
/// already woken it fixes the ones it finds so a late list does not need every chest to be
/// re-placed.
/// </summary>
internal static class ContainerSpecs
{
    // prefab hash -> rows. Empty means the server manages no chest sizes (the default, and
    // what every client holds before the server's list has arrived).
    private static Dictionary<int, ContainerSpec> _byPrefabHash = new Dictionary<int, ContainerSpec>();

    public static int Count => _byPrefabHash.Count;

    public static void Rebuild(ParamBag parameters)
    {
        // Built aside and swapped in whole, so HeightFor never reads a half-filled table.
        Dictionary<int, ContainerSpec> rebuilt = new Dictionary<int, ContainerSpec>();
        foreach (ContainerSpec spec in parameters.GetSpecs())
        {
            int hash = spec.Prefab.GetStableHashCode();
            // If two specs name the same prefab, the later one wins.
            rebuilt[hash] = spec;
        }
        _byPrefabHash = rebuilt;

        LinkClient.Verbose($"container size table: {rebuilt.Count} prefab(s)");

        // A ContainerSpecs parameter can arrive after the chests already woke up (the client
        // rebuilds the table from the server's reply). Fix the ones already in the scene.
        if (rebuilt.Count > 0 && LinkClient.Has(Feature.ContainerRows)) ApplyToLive();
    }

    public static void Clear()
    {
        // Only forgets the table; chests already raised keep their rows.
        _byPrefabHash = new Dictionary<int, ContainerSpec>();
    }

    /// <summary>The rows the server chose for this chest's prefab, or 0 for not-listed.</summary>
    public static int HeightFor(Container container)
    {
        // An empty table answers 0 before any network view is looked up.
        if (_byPrefabHash.Count == 0) return 0;
        ZNetView nview = container.m_rootObjectOverride != null
            ? container.m_rootObjectOverride.GetComponent<ZNetView>()
            : container.GetComponent<ZNetView>();
        ZDO zdo = nview != null ? nview.GetZDO() : null;
        if (zdo == null) return 0;
        // The chest's network prefab hash is matched against GetStableHashCode of each spec's
        // prefab name, as built in Rebuild.
        if (!_byPrefabHash.TryGetValue(zdo.GetPrefab(), out ContainerSpec spec)) return 0;
        return spec.Height;
    }

    public static bool IsListed(Container container) => HeightFor(container) > 0;

    /// <summary>
    /// The Awake-prefix step: a chest the server sized is built with its own rows.
    /// Never shrinks (a prefab that already says more keeps them).
    /// </summary>
    public static void ApplyBeforeAwake(Container container)
    {
        int height = HeightFor(container);
        // A prefab of 4 rows listed at 6 becomes 6, while one listed at 3 stays at 4.
        if (height > container.m_height) container.m_height = height;
    }

    /// <summary>
    /// Fix the rows of chests already in the scene when the server's list arrives.
    /// Chests whose inventory exists get their rows redrawn.
    /// </summary>
    private static void ApplyToLive()
    {
        int fixedUp = 0;
        foreach (Container container in Object.FindObjectsByType<Container>(FindObjectsSortMode.None))
        {
            int wanted = HeightFor(container);
            // The same never-shrink rule; chests that are not listed return 0 and are skipped here
            // too.
            if (wanted <= container.m_height) continue;
            container.m_height = wanted;
            // Only chests whose inventory already exists get UpdateRows; the others just take the
            // new m_height.
            if (container.GetInventory() != null) container.UpdateRows();
            fixedUp++;
        }
        if (fixedUp > 0) LinkClient.Verbose($"resized {fixedUp} container(s) already in the scene");
    }
}
