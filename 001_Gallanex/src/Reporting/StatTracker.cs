/*
 * Holds the arithmetic behind reporting and the skill summary. StatTracker keeps a baseline per
 * tracked stat, Pending turns the current counters into a batch of positive deltas, and
 * Acknowledge adds an accepted batch to the baseline. Pending itself changes a baseline only to
 * adopt a new stat or follow a falling counter. SkillText reduces the player's skill rows to a
 * SkillSummary, whose equality lets the reporter skip unchanged summaries. Nothing here reads the
 * game; everything works on plain dictionaries and lists.
 */
using System;
using System.Collections.Generic;
using GallanexLink;

namespace Gallanex.Reporting
{
    /// <summary>
    /// The delta arithmetic behind the reporting: a baseline per catalogue member, the movement since
    /// the baseline as a batch, and the baseline only rising once the server has acknowledged the
    /// batch. Keeping the server's decline from eating the player's movement is the whole point of
    /// this type, so it is small enough to test without the game running.
    /// </summary>
    internal sealed class StatTracker
    {
        /// <summary>The most one counter reports in one batch.</summary>
        public const long MaxDelta = 1000000L;

        /// <summary>
        /// Fixes which stats are tracked and their order in every batch; Reset and Pending ignore
        /// any stat outside this list.
        /// </summary>
        private static readonly ReportedStat[] Order =
        {
            ReportedStat.Crafts, ReportedStat.Builds, ReportedStat.Trees,
            ReportedStat.BossLastHits, ReportedStat.Kills, ReportedStat.BossKills
        };

        private readonly Dictionary<ReportedStat, long> _baseline = new Dictionary<ReportedStat, long>();

        public static IReadOnlyList<ReportedStat> Tracked
        {
            get { return Order; }
        }

        /// <summary>Start over at the current counters: sending begins with the next movement.</summary>
        public void Reset(IDictionary<ReportedStat, long> current)
        {
            // Every tracked stat gets a baseline, which is zero when the current counters lack
            // that stat.
            _baseline.Clear();
            foreach (ReportedStat stat in Order)
            {
                long value;
                _baseline[stat] = current.TryGetValue(stat, out value) ? value : 0L;
            }
        }

        /// <summary>Whether a baseline has been taken.</summary>
        public bool HasBaseline
        {
            get { return _baseline.Count > 0; }
        }

        /// <summary>
        /// The movement since each baseline, as a batch the server will take. A missing baseline starts
        /// at the current value; counters that went backwards move the baseline down without reporting,
        /// and anything past the per-delta cap is sent as the cap rather than dropped.
        /// </summary>
        public List<ReportedStatDelta> Pending(IDictionary<ReportedStat, long> current)
        {
            var batch = new List<ReportedStatDelta>();
            foreach (ReportedStat stat in Order)
            {
                long value;
                long now = current.TryGetValue(stat, out value) ? value : 0L;
                long baseValue;
                if (!_baseline.TryGetValue(stat, out baseValue))
                {
                    _baseline[stat] = now;
                    continue;
                }
                // A falling counter is re-based without reporting. Example: with baseline 50 and a
                // current value of 40, the baseline becomes 40 and nothing is sent; a later value
                // of 45 sends 5.
                if (now < baseValue)
                {
                    _baseline[stat] = now;
                    continue;
                }
                // Capped at MaxDelta, which also keeps the uint cast in range; the remainder is
                // sent in later batches once each batch is acknowledged. Example: baseline 0 and
                // current 2,500,000 send 1,000,000, then 1,000,000 again, then 500,000.
                long delta = Math.Min(now - baseValue, MaxDelta);
                if (delta > 0) batch.Add(new ReportedStatDelta { Stat = stat, Delta = (uint)delta });
            }
            return batch;
        }

        /// <summary>Fold in a batch the server accepted.</summary>
        public void Acknowledge(IEnumerable<ReportedStatDelta> sent)
        {
            foreach (ReportedStatDelta delta in sent)
            {
                long value;
                // A stat with no baseline counts from zero here.
                _baseline.TryGetValue(delta.Stat, out value);
                _baseline[delta.Stat] = value + delta.Delta;
            }
        }
    }

    /// <summary>
    /// A skills summary as it goes on the wire: the top member of the game's own enum, its level and the
    /// sum of every skill. No display name travels: that would be the player's language.
    /// </summary>
    internal readonly struct SkillSummary : IEquatable<SkillSummary>
    {
        public readonly string Top;
        public readonly ushort TopLevel;
        public readonly ushort Sum;

        public SkillSummary(string top, ushort topLevel, ushort sum)
        {
            Top = top;
            TopLevel = topLevel;
            Sum = sum;
        }

        public bool Equals(SkillSummary other)
        {
            return Top == other.Top && TopLevel == other.TopLevel && Sum == other.Sum;
        }

        public override bool Equals(object obj)
        {
            return obj is SkillSummary && Equals((SkillSummary)obj);
        }

        public override int GetHashCode()
        {
            return Top.GetHashCode() * 397 ^ (TopLevel << 16) ^ Sum;
        }
    }

    internal static class SkillText
    {
        /// <summary>
        /// The game's enum name, parted at the case changes: MagicResist reads as two words.
        /// </summary>
        public static string Humanize(string enumName)
        {
            var text = new System.Text.StringBuilder(enumName.Length + 4);
            for (int i = 0; i < enumName.Length; i++)
            {
                char c = enumName[i];
                // A space is added only where an uppercase letter follows a lowercase one, so a
                // run of capitals stays together: "AbcDef" becomes "Abc Def", while "ABCDef" is
                // left unsplit.
                if (i > 0 && char.IsUpper(c) && char.IsLower(enumName[i - 1])) text.Append(' ');
                text.Append(c);
            }
            return text.ToString();
        }

        /// <summary>
        /// Keeps only A-Z a-z space apostrophe hyphen, at most 32 characters, trimmed.
        /// </summary>
        public static string Sanitize(string name)
        {
            var text = new System.Text.StringBuilder();
            foreach (char c in name)
            {
                bool ok = (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == ' ' || c == '\'' || c == '-';
                if (!ok) continue;
                // The length check comes after the filter, so only kept characters count toward
                // the 32; the final Trim can make the result shorter still.
                if (text.Length >= ReportStatsReq.MaxSkillBytes) break;
                text.Append(c);
            }
            return text.ToString().Trim();
        }

        /// <summary>
        /// Reduce the skill rows to the top member and the sum. Values are clamped to 0..100 (NaN
        /// meaning 0) before summing.
        /// </summary>
        public static SkillSummary Summarise(IEnumerable<KeyValuePair<string, float>> skills)
        {
            string top = "";
            int topLevel = 0;
            long sum = 0L;
            foreach (var skill in skills)
            {
                float value = float.IsNaN(skill.Value) ? 0f : skill.Value;
                // The value is floored, then clamped: 37.9 counts as 37, -3 as 0 and 150 as 100.
                int level = (int)Math.Max(0f, Math.Min(100f, Math.Floor(value)));
                sum += level;
                // Strict greater-than keeps the first skill on a tie. A skill at level 0 never
                // becomes the top one, so input that is all zeros gives an empty Top.
                if (level > topLevel)
                {
                    topLevel = level;
                    top = Sanitize(Humanize(skill.Key));
                }
            }
            // The sum is clamped to 65535 before its ushort cast; topLevel is at most 100, so its
            // cast cannot overflow.
            return new SkillSummary(top, (ushort)topLevel, (ushort)Math.Min(sum, ushort.MaxValue));
        }
    }
}
