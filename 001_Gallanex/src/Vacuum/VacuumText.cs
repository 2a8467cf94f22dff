/*
 * Builds the one-line toast text from a batch of moved entries. Item lines are grouped by chest
 * prefab in first-seen order and cut down to a few chests and a few items per chest. Names come
 * only through the functions passed in, so nothing here touches the game.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GallanexLink;

namespace Gallanex.Vacuum
{
    /// <summary>
    /// The words the player reads, with none of the game in them so they can be checked in a plain
    /// console project.
    /// </summary>
    internal static class VacuumText
    {
        /// <summary>Chests named on the one line; any more are only counted.</summary>
        public const int MaxChests = 2;

        /// <summary>Item lines named per chest before "+N more" takes over.</summary>
        public const int MaxItemsPerChest = 3;

        /// <summary>
        /// "+25 Bones -> Chest; +8 Wood, +3 Resin -> Chest". Chests keep the order they first received in.
        /// </summary>
        public static string Toast(IEnumerable<VacuumMovedEntry> entries, Func<string, string> itemName,
            Func<int, string> chestName)
        {
            var chests = new List<int>();
            var byChest = new Dictionary<int, List<string>>();
            foreach (var entry in entries)
            {
                // Zero-amount entries are skipped before grouping, so a chest that only received
                // zeros is never named.
                if (entry.Amount == 0) continue;
                List<string> lines;
                if (!byChest.TryGetValue(entry.ChestPrefab, out lines))
                {
                    lines = new List<string>();
                    byChest[entry.ChestPrefab] = lines;
                    chests.Add(entry.ChestPrefab);
                }
                // Entries for the same item and chest become two separate lines; they are not
                // added together.
                lines.Add("+" + entry.Amount + " " + itemName(entry.Item));
            }
            if (chests.Count == 0) return "";

            var text = new StringBuilder();
            // Example: chest A with five item lines and chests B and C with one each gives A's
            // first three lines, then ", +2 more -> A", then "; " and B's line, and finally " (+1
            // more chest)" for C.
            for (int c = 0; c < chests.Count && c < MaxChests; c++)
            {
                if (c > 0) text.Append("; ");
                List<string> lines = byChest[chests[c]];
                for (int i = 0; i < lines.Count && i < MaxItemsPerChest; i++)
                    text.Append(i > 0 ? ", " : "").Append(lines[i]);
                if (lines.Count > MaxItemsPerChest)
                    text.Append(", +").Append(lines.Count - MaxItemsPerChest).Append(" more");
                text.Append(" -> ").Append(chestName(chests[c]));
            }
            if (chests.Count > MaxChests)
                text.Append(" (+").Append(chests.Count - MaxChests)
                    .Append(chests.Count - MaxChests == 1 ? " more chest)" : " more chests)");
            return text.ToString();
        }
    }
}
