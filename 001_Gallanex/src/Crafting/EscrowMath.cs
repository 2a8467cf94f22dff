/*
 * Pure arithmetic over Need lists and item-count dictionaries. The bag is passed in as a function
 * from item name to count, so the same code serves any inventory. Every method first folds its
 * requirement list through Total, so duplicate rows are summed and non-positive rows ignored
 * before anything is compared. Escrow uses Total for a ticket's held figures, Covers and BagShare
 * when vanilla consumes, and TakenMatches to check the server's echo.
 */
using System;
using System.Collections.Generic;
using Gallanex.Link;
using GallanexLink;

namespace Gallanex.Crafting
{
    /// <summary>The decisions behind the escrow surfaces, with no game type in them.
    ///
    /// The held figures are only a hint and the current requirement decides what the bag
    /// owes; the coverage pass asks the bag what it can give.</summary>
    internal static class EscrowMath
    {
        /// <summary>
        /// Example: Wood 3, Wood 2 and Stone 0 give {Wood: 5}. An empty input, or one with only
        /// non-positive amounts, gives an empty dictionary.
        /// </summary>
        public static Dictionary<string, int> Total(IEnumerable<Need> needs)
        {
            Dictionary<string, int> total = new Dictionary<string, int>();
            foreach (Need need in needs)
            {
                if (need.Amount <= 0)
                {
                    continue;
                }
                int held;
                // TryGetValue leaves held at 0 for an item not yet seen, so the first row and
                // later rows share one line.
                total.TryGetValue(need.Item, out held);
                total[need.Item] = held + need.Amount;
            }
            return total;
        }

        private static int Held(IDictionary<string, int> held, string item)
        {
            int count;
            // A null dictionary or an absent item counts as nothing held.
            return held != null && held.TryGetValue(item, out count) ? count : 0;
        }

        /// <summary>The materials a real cast or build still needs beyond what the bag
        /// holds.</summary>
        public static List<Need> Shortfall(IEnumerable<Need> required, Func<string, int> bag)
        {
            List<Need> missing = new List<Need>();
            foreach (KeyValuePair<string, int> item in Total(required))
            {
                // Example: Wood 10 with 4 in the bag gives Wood 6. With 12 in the bag, Wood is
                // left out rather than listed as zero or negative.
                int stillNeeded = item.Value - bag(item.Key);
                if (stillNeeded > 0)
                {
                    missing.Add(new Need(item.Key, stillNeeded));
                }
            }
            return missing;
        }

        /// <summary>True when the bag, together with the held materials, covers every
        /// required item.</summary>
        public static bool Covers(IEnumerable<Need> required, IDictionary<string, int> held,
                                  Func<string, int> bag)
        {
            foreach (KeyValuePair<string, int> item in Total(required))
            {
                // Example: Wood 10 is covered by 7 in the bag and 3 held, but not by 7 and 2. With
                // held null, the bag alone must cover every item.
                if (bag(item.Key) + Held(held, item.Key) < item.Value)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>What the bag must provide toward vanilla's consumption, resolved from
        /// the current full requirement: for each item, the requirement not already covered
        /// by the held row, max(0, required - held).
        ///
        /// Returns false when a held row with a positive amount is not part of the current
        /// requirement or exceeds it, and when the bag cannot provide a row it owes.</summary>
        public static bool BagShare(IEnumerable<Need> required, IDictionary<string, int> held,
                                    Func<string, int> bag, out List<Need> fromBag)
        {
            fromBag = new List<Need>();
            Dictionary<string, int> wanted = Total(required);
            // A held row with no current requirement, or more than it, does not belong to
            // this consumption.
            if (held != null)
            {
                // Example: held Wood 6 against a requirement of Wood 5 fails, and so does held
                // Iron when no Iron is required. Rows of zero are skipped.
                foreach (KeyValuePair<string, int> row in held)
                {
                    if (row.Value > 0)
                    {
                        int need;
                        if (!wanted.TryGetValue(row.Key, out need) || row.Value > need)
                        {
                            return false;
                        }
                    }
                }
            }

            foreach (KeyValuePair<string, int> row in wanted)
            {
                int cover = Held(held, row.Key);
                // Example: required Wood 10 with 6 held leaves 4 for the bag. With 10 held nothing
                // is owed and no row is added, so fromBag can end empty while the result is still
                // true.
                int owedByBag = row.Value - Math.Min(cover, row.Value);
                if (owedByBag <= 0)
                {
                    continue;
                }
                if (bag(row.Key) < owedByBag)
                {
                    return false;
                }
                fromBag.Add(new Need(row.Key, owedByBag));
            }
            return true;
        }

        /// <summary>What the player still needs, taking into account what our escrow is
        /// holding and what the bag holds.</summary>
        public static List<Need> NextShortfall(IEnumerable<Need> required,
                                               IDictionary<string, int> currentHeld,
                                               Func<string, int> bag)
        {
            List<Need> missing = new List<Need>();
            foreach (KeyValuePair<string, int> item in Total(required))
            {
                int cover = Held(currentHeld, item.Key);
                int remaining = item.Value - Math.Min(cover, item.Value);
                int bagLeftOver = Math.Max(0, bag(item.Key) - remaining);
                if (item.Value - bagLeftOver > 0)
                {
                    missing.Add(new Need(item.Key, item.Value - bagLeftOver));
                }
            }
            return missing;
        }

        /// <summary>The server echoes the taken items in the reply. They must match the
        /// request exactly; otherwise the server returned a reservation for the wrong
        /// items.</summary>
        public static bool TakenMatches(IEnumerable<CraftNeed> taken, IEnumerable<Need> asked)
        {
            // Both sides are summed per item, so an echo split into Wood 2 and Wood 3 matches a
            // request for Wood 5. The count check rejects any item the request did not contain.
            Dictionary<string, int> want = Total(asked);
            Dictionary<string, int> got = new Dictionary<string, int>();
            foreach (CraftNeed item in taken)
            {
                int held;
                got.TryGetValue(item.Item, out held);
                got[item.Item] = held + item.Amount;
            }
            if (want.Count != got.Count)
            {
                return false;
            }
            foreach (KeyValuePair<string, int> item in want)
            {
                int amount;
                if (!got.TryGetValue(item.Key, out amount) || amount != item.Value)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
