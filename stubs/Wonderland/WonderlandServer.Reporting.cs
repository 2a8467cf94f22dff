// Stand-in for Wonderland's reported statistics (the numbers its Discord bot shows): it keeps what each
// player (the peer that sent it) reported, adding up the deltas and keeping the latest skill summary,
// and forgets a player who asks. With ReportingOff set it answers both requests Disabled, as a server
// whose owner switched reporting off.
using System.Collections.Generic;
using System.Linq;
using GallanexLink;

namespace Wonderland
{
    public sealed partial class WonderlandServer
    {
        /// <summary>What one player has reported so far.</summary>
        public sealed class PlayerStats
        {
            public readonly Dictionary<ReportedStat, long> Totals = new Dictionary<ReportedStat, long>();
            public string TopSkill = "";
            public ushort TopSkillLevel;
            public ushort SkillLevelsSum;
            public int Reports;

            public override string ToString() =>
                string.Join(", ", Totals.Select(kv => kv.Key + " " + kv.Value).ToArray()) +
                (Totals.Count > 0 ? "; " : "") + "top skill '" + TopSkill + "' " + TopSkillLevel + ", skills sum " + SkillLevelsSum;
        }

        /// <summary>True: reporting is switched off here, and both requests are answered Disabled.</summary>
        public bool ReportingOff;

        private readonly Dictionary<long, PlayerStats> _reported = new Dictionary<long, PlayerStats>();

        /// <summary>What the player has reported, or null when the server holds nothing of them.</summary>
        public PlayerStats Reported(long player) => _reported.TryGetValue(player, out PlayerStats stats) ? stats : null;

        private Status OnReportStats(long peer, LinkReader request, LinkWriter reply)
        {
            if (ReportingOff) return Status.Disabled;
            ReportStatsReq report = ReportStatsReq.Read(request);
            if (!_reported.TryGetValue(peer, out PlayerStats stats)) _reported[peer] = stats = new PlayerStats();
            foreach (ReportedStatDelta delta in report.Deltas)
            {
                stats.Totals.TryGetValue(delta.Stat, out long total);
                stats.Totals[delta.Stat] = total + delta.Delta;
            }
            stats.TopSkill = report.TopSkill;
            stats.TopSkillLevel = report.TopSkillLevel;
            stats.SkillLevelsSum = report.SkillLevelsSum;
            stats.Reports++;
            Say("report " + stats.Reports + " from " + peer + ": " +
                (report.Deltas.Count == 0 ? "no counter moved" : string.Join(", ", report.Deltas.Select(d => d.Stat + " +" + d.Delta).ToArray())) +
                "; now holds " + stats);
            return Status.Ok;
        }

        private Status OnClearReportedStats(long peer, LinkReader request, LinkWriter reply)
        {
            if (ReportingOff) return Status.Disabled;
            Say(_reported.Remove(peer) ? "forgot the statistics of " + peer : "held no statistics of " + peer);
            return Status.Ok;
        }
    }
}
