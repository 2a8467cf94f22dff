/*
 * Pure arithmetic behind a station fill, with no access to the game world: counts and lookups come
 * in as numbers and delegates, so each step can be reasoned about on its own. A fill runs in this
 * order. First the room is found for a smelter's ore queue, smelter fuel or fireplace fuel. Order
 * ranks the item tokens, Make splits the room between bag and chests, and Fit trims that split to
 * the room read at send time. After the station reports, LandedOre or LandedFuel counts what
 * arrived and Settle decides what is charged. Added builds the notice text.
 */
using System;
using System.Collections.Generic;
using Gallanex.Crafting;

namespace Gallanex.Production
{
    internal static class FillMath
    {
        /// <summary>
        /// Upper bound for any single fill. Every room, plan and counting loop below is capped by
        /// it, so a huge or broken maximum cannot produce a huge plan or a long loop.
        /// </summary>
        public const int MaxUnits = 1000;
        /// <summary>
        /// Most chest lines one plan may carry. Once this many exist, later tokens are no longer
        /// asked of the chests even if room is left.
        /// </summary>
        public const int MaxChestLines = 32;

        public static int OreRoom(int queued, int maxOre)
        {
            // Room is the maximum minus the queue, with a negative queue read as zero, clamped to
            // 0..MaxUnits. For example, 7 queued of 10 gives 3, and 12 queued gives 0.
            return maxOre <= 0 ? 0 : Math.Max(0, Math.Min(MaxUnits, maxOre - Math.Max(0, queued)));
        }

        public static int SmelterFuelRoom(float fuel, int maxFuel)
        {
            if (maxFuel <= 0 || float.IsNaN(fuel) || float.IsInfinity(fuel))
                return 0;
            int units = 0;
            // Counts whole units one at a time while the level stays at or below max minus one.
            // With max 20, fuel 17 gives 3 (17, 18 and 19 pass), while fuel 18.4 gives 1 (18.4
            // passes, 19.4 does not).
            for (float f = fuel; units < MaxUnits && f <= maxFuel - 1f; f += 1f, units++)
            { }
            return units;
        }

        public static int FireplaceFuelRoom(float fuel, float maxFuel)
        {
            // The negated comparison makes a NaN maximum return zero as well as a zero or negative
            // one.
            if (!(maxFuel > 0f) || float.IsNaN(fuel) || float.IsInfinity(fuel) || float.IsInfinity(maxFuel))
                return 0;
            int units = 0;
            // Each pass clamps the level into 0..max, adds one and clamps again, stopping once the
            // rounded-up level reaches max. With max 10 and fuel 7.2, ceil 8 counts, then ceil 9
            // counts, then ceil 10 stops, giving 2. A negative level counts its first unit from
            // zero.
            for (float f = fuel; units < MaxUnits && (float)Math.Ceiling(f) < maxFuel; f = Clamp(Clamp(f, 0f, maxFuel) + 1f, 0f, maxFuel), units++)
            { }
            return units;
        }

        /// <summary>
        /// Queued tokens first (in queue order), then the rest as offered.
        /// </summary>
        public static List<string> Order(IEnumerable<string> queued, IReadOnlyList<string> accepted)
        {
            List<string> order = new List<string>();
            // Only tokens the station accepts may be promoted from the queue, so a queued token
            // that is no longer offered is dropped. For example, accepted [A, B, C] and queued [C,
            // X, C, A] give [C, A, B].
            HashSet<string> have = new HashSet<string>();
            foreach (string token in accepted)
                if (!string.IsNullOrEmpty(token))
                    have.Add(token);
            foreach (string token in queued)
            {
                if (token != null && have.Contains(token) && !order.Contains(token))
                    order.Add(token);
            }
            foreach (string token in accepted)
                if (!string.IsNullOrEmpty(token) && !order.Contains(token))
                    order.Add(token);
            return order;
        }

        /// <summary>Takes the order's tokens until the room is full: the bag's first in order, chests' for
        /// the rest.</summary>
        public static Plan Make(int room, IReadOnlyList<string> order, Func<string, int> inBag, Func<string, int> inChests)
        {
            Plan plan = new Plan();
            // A negative room plans nothing, and the room is also capped at MaxUnits.
            int left = Math.Max(0, Math.Min(MaxUnits, room));
            foreach (string token in order)
            {
                if (left <= 0)
                    break;
                // The first pass takes all the bag holds of each token, up to what is left, so the
                // bag is drained before any chest is asked.
                int amount = Math.Min(left, Math.Max(0, inBag(token)));
                if (amount > 0)
                {
                    plan.FromBag.Add(new Need(token, amount));
                    left -= amount;
                }
            }
            foreach (string token in order)
            {
                if (left <= 0)
                    break;
                if (plan.FromChests.Count >= MaxChestLines)
                    break;
                // Each chest line is capped at 65535 as well as at the remaining room. For
                // example, room 10 with bag Copper 4 and chests Copper 20 plans bag Copper 4 and
                // chests Copper 6.
                int amount = Math.Min(left, Math.Min(ushort.MaxValue, Math.Max(0, inChests(token))));
                if (amount > 0)
                {
                    plan.FromChests.Add(new Need(token, amount));
                    left -= amount;
                }
            }
            return plan;
        }

        /// <summary>What to send once the room is known: all of the chests or none, the rest from the bag.</summary>
        public static bool Fit(Plan plan, int roomNow, out List<Need> bagToSend)
        {
            int room = Math.Max(0, roomNow);
            // Chest units go all or none, because the reservation behind them is committed or
            // cancelled as a whole. With room 8, chests 6 and bag 5, the chests fit and the bag
            // sends 2. With room 5, the chests are dropped and the bag sends 5.
            bool chests = plan.Chests > 0 && plan.Chests <= room;
            int units = Math.Min(plan.Bag, room - (chests ? plan.Chests : 0));
            bagToSend = FirstUnits(plan.FromBag, units);
            return chests;
        }

        public static List<Need> FirstUnits(IReadOnlyList<Need> list, int units)
        {
            List<Need> first = new List<Need>();
            int left = Math.Max(0, units);
            foreach (Need need in list)
            {
                if (left <= 0)
                    break;
                // Entries are taken in list order and the last one is trimmed. For example, [A 4,
                // B 5] with 6 units gives [A 4, B 2], and zero or negative units give an empty
                // list.
                int amount = Math.Min(left, need.Amount);
                if (amount > 0)
                {
                    first.Add(new Need(need.Item, amount));
                    left -= amount;
                }
            }
            return first;
        }

        /// <summary>Units that arrived, counted from what the station holds.</summary>
        public static int LandedOre(int before, int now)
        {
            // The result is negative when the queue shrank in the meantime. Settle raises such a
            // value to zero.
            return now - before;
        }

        public static int LandedFuel(float before, float now)
        {
            float delta = now - before;
            // A NaN or infinite difference counts as nothing landed. Otherwise 2.8 rounds to 3 and
            // 2.4 rounds to 2.
            if (float.IsNaN(delta) || float.IsInfinity(delta))
                return 0;
            // Rounded to whole units: fuel burns a little while the units are on their way.
            return (int)Math.Floor(delta + 0.5f);
        }

        /// <summary>The chests are paid only when everything the chests sent arrived. Otherwise exactly what
        /// landed is charged, chests first.</summary>
        public static void Settle(int sentChests, int sentBag, int landed, out bool commitChests, out int removeFromBag)
        {
            sentChests = Math.Max(0, sentChests);
            sentBag = Math.Max(0, sentBag);
            // Arrivals are capped at what was sent. The chests are paid only when arrivals cover
            // every chest unit, and the bag is charged only for units beyond that count. With 6
            // chest and 3 bag units sent, 7 landed commits the chests and removes 1 from the bag.
            // 5 landed commits nothing and removes nothing, and 12 landed commits the chests and
            // removes 3.
            int arrived = Math.Max(0, Math.Min(landed, sentChests + sentBag));
            commitChests = sentChests > 0 && arrived >= sentChests;
            removeFromBag = Math.Max(0, Math.Min(sentBag, arrived - sentChests));
        }

        /// <summary>A station counts as reachable only while its owner's game keeps stamping it recently.
        /// Up to five seconds of clock difference ahead are tolerated.</summary>
        public static bool OwnerTicking(long stampTicks, long nowTicks, double maxAgeSeconds)
        {
            if (stampTicks <= 0)
                return false;
            // Ticks are 100 ns, so dividing by 1e7 gives seconds, and a negative age means the
            // stamp is ahead of this clock. With a maximum of 4, a stamp 3 s old passes, one 7 s
            // old fails, and one 6 s ahead fails.
            double age = (nowTicks - stampTicks) / 1e7;
            return age >= -5d && age <= maxAgeSeconds;
        }

        public static string Added(string station, IReadOnlyList<(string name, int amount)> items,
            int fromBag, int fromChests, bool full)
        {
            // Text takes the form "Name: +3 A, +2 B (from your bag)". Entries with no positive
            // amount are skipped, and when none remain only "nothing added" follows the name.
            System.Text.StringBuilder text = new System.Text.StringBuilder(station).Append(": ");
            bool first = true;
            foreach ((string name, int amount) in items)
            {
                if (amount <= 0)
                    continue;
                if (!first)
                    text.Append(", ");
                text.Append('+').Append(amount).Append(' ').Append(name);
                first = false;
            }
            if (first)
            {
                text.Append("nothing added");
                return text.ToString();
            }
            if (fromBag > 0 && fromChests > 0)
                text.Append(" (").Append(fromBag).Append(" from your bag, ").Append(fromChests).Append(" from chests)");
            else if (fromChests > 0)
                text.Append(" (from chests)");
            else
                text.Append(" (from your bag)");
            if (full)
                text.Append(" - full");
            return text.ToString();
        }

        private static int Sum(List<Need> list)
        {
            int total = 0;
            foreach (Need need in list)
                total += need.Amount;
            return total;
        }

        private static float Clamp(float v, float lo, float hi)
        {
            return v < lo ? lo : (v > hi ? hi : v);
        }

        /// <summary>
        /// Chests, Bag and Total are summed on every read. They therefore follow later changes to
        /// the lists, such as the chest list being cleared when its reservation fails.
        /// </summary>
        internal sealed class Plan
        {
            public readonly List<Need> FromChests = new List<Need>();
            public readonly List<Need> FromBag = new List<Need>();
            public int Chests => Sum(FromChests);
            public int Bag => Sum(FromBag);
            public int Total => Chests + Bag;
        }
    }
}
