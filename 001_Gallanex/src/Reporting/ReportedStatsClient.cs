/*
 * Reports this player's play counters and skill summary to the current server at a server-set
 * interval, but only while the effective consent for that server is Yes. Update is the entry point
 * and runs every frame. Once per connection it records the server name and a counter baseline,
 * then twice a second it checks consent and branches to MaybeAsk, MaybeForget or Report. Report
 * and MaybeForget each keep at most one request in flight, and the tracker's baseline moves only
 * when the server answers OK or BadRequest. OnLinkDeactivated resets the per-server flags so the
 * next connection starts over.
 */
using System;
using System.Collections.Generic;
using GallanexLink;
using Gallanex.Link;
using Gallanex.UI;

namespace Gallanex.Reporting
{
    /// <summary>
    /// Sends this player's numbers to the connected server while their consent holds, and asks for that
    /// consent. Update runs every frame, so everything it does must be cheap on the frames where nothing
    /// is due.
    ///
    /// When the link ends, the per-server state is cleared, so the next server is looked up and, if
    /// undecided, asked about afresh.
    /// </summary>
    internal static class ReportedStatsClient
    {
        /// <summary>
        /// The lower bound, in seconds, applied to the report interval in Interval.
        /// </summary>
        private const float IntervalFloorSeconds = 30f;
        /// <summary>
        /// Seconds after the server name is first recorded before the consent window may open.
        /// </summary>
        private const float AskDelaySeconds = 8f;
        private const float ClearRetrySeconds = 10f;

        private static readonly StatTracker Tracker = new StatTracker();
        private static string _server = "";
        /// <summary>
        /// When _server was recorded; MaybeAsk measures AskDelaySeconds from here.
        /// </summary>
        private static float _seenAt;
        /// <summary>
        /// The time of the next consent check, which throttles Update's main body to twice a
        /// second.
        /// </summary>
        private static float _nextLook;
        /// <summary>
        /// Whether Tracker holds a baseline for this connection; it is cleared when the link ends
        /// so the next connection takes a fresh one.
        /// </summary>
        private static bool _tracking;

        // Per-server send state. Re-established on every fresh server agreement rather than restored:
        // a value held across a reconnect could be mid-flight when the old connection went, and the
        // server would not have seen it.
        private static bool _active;
        /// <summary>
        /// Set when the server answers a report with Disabled, after which Update does nothing
        /// until the link ends.
        /// </summary>
        private static bool _disabled;
        /// <summary>
        /// Limits the consent window to one showing per connection, answered or not.
        /// </summary>
        private static bool _asked;
        private static float _nextReport;
        private static bool _reportInFlight;
        private static bool _clearInFlight;
        /// <summary>
        /// The earliest time MaybeForget may try again after a failed clear.
        /// </summary>
        private static float _nextClear;

        // The last skills summary the server accepted; the movements themselves are the tracker's.
        private static SkillSummary _lastSkills;
        /// <summary>
        /// False until the first accepted report, so the first report always goes out even when no
        /// counter has moved.
        /// </summary>
        private static bool _skillsSent;

        /// <summary>
        /// _nextReport and _lastSkills are not cleared here. With _active false, Update schedules a
        /// fresh _nextReport, and with _skillsSent false the old _lastSkills is not consulted.
        /// </summary>
        public static void OnLinkDeactivated()
        {
            _server = "";
            _nextLook = 0f;
            _tracking = false;
            _active = false;
            _disabled = false;
            _asked = false;
            _reportInFlight = false;
            _clearInFlight = false;
            _skillsSent = false;
        }

        /// <summary>How often to report, never faster than the floor whatever the operator wrote.</summary>
        private static float Interval()
        {
            // Uses the server's ReportMinSeconds, or 60 when it is absent. Example: 10 becomes 30,
            // and 120 stays 120.
            return Math.Max(LinkClient.Params.GetU16(ParamKey.ReportMinSeconds, 60), IntervalFloorSeconds);
        }

        public static void Update()
        {
            // A server without the feature, or one that has answered Disabled, stops all work
            // here, including asking and clearing.
            if (!LinkClient.Has(Feature.ReportedStats) || _disabled)
            {
                _active = false;
                return;
            }
            Player player = Player.m_localPlayer;
            // Nothing is recorded until the player and the game exist, so the server name and
            // baseline are always taken inside a world.
            if (player == null || Game.instance == null) return;
            float now = UnityEngine.Time.unscaledTime;

            if (_server.Length == 0)
            {
                // Taken once per connection; the cleaned string is the key under which the consent
                // answer and the sent mark are stored.
                _server = ConsentBook.Clean(ZNet.GetServerString(true));
                _seenAt = now;
            }
            if (!_tracking)
            {
                // The baseline is the counters at first sight on this server, so play from before
                // joining is never reported.
                Tracker.Reset(ReadCounters());
                _tracking = true;
            }
            if (now < _nextLook) return;
            _nextLook = now + 0.5f;

            // Combines the global ShareStats setting with this server's stored answer. The config
            // is read on every check, so a change made there takes effect within half a second.
            var effective = ConsentBook.Effective(GallanexConfig.ShareStats.Value,
                ConsentBook.Get(GallanexConfig.ReportedStatsServers.Value, _server));
            // A refusal also triggers a clear request if this server has been sent numbers before.
            if (effective == ConsentAnswer.No)
            {
                _active = false;
                MaybeForget(now);
                return;
            }
            if (effective == ConsentAnswer.Unknown)
            {
                _active = false;
                MaybeAsk(player, now);
                return;
            }
            // _active drops to false on every check that is not Yes, so each fresh Yes, including
            // one from the consent window, waits a full interval before the first report.
            if (!_active)
            {
                // The first report falls one interval after the agreement.
                _active = true;
                _nextReport = now + Interval();
            }
            if (now >= _nextReport) Report(now);
        }

        /// <summary>
        /// Asks once the player is settled in a world: not dead, with the game's own interface closed and
        /// its controls active, after a short grace from joining. Anything less and the window would
        /// burst into a menu or step on a console being typed into.
        /// </summary>
        private static void MaybeAsk(Player player, float now)
        {
            if (_asked || !PanelKit.Available) return;
            if (now - _seenAt < AskDelaySeconds) return;
            // Any of these only postpones the question: _asked stays false and the next check
            // tries again.
            if (player.IsDead() || PanelKit.VanillaUiOpen() || !player.TakeInput()) return;
            // Set before the window opens, so a window closed without an answer is not shown again
            // on this connection until OnLinkDeactivated resets the flag.
            _asked = true;
            // The server name is captured so the answer is stored under the server that was
            // actually asked.
            string server = _server;
            ConsentWindow.Show(server, (answer, never) =>
            {
                // Never applies to all servers and leaves the per-server list untouched.
                if (never) GallanexConfig.ShareStats.Value = ShareMode.Never;
                else GallanexConfig.ReportedStatsServers.Value =
                    ConsentBook.Set(GallanexConfig.ReportedStatsServers.Value, server, answer);
                LinkClient.Verbose("sharing statistics with this server: " +
                                    (never ? "never" : answer.ToString()));
            });
        }

        private static void Report(float now)
        {
            // One request at a time, and back off until the next interval if the link is out: counters
            // keep accumulating, so a lost window loses nothing but one update.
            if (_reportInFlight || !LinkClient.CanRequest()) return;
            // The next report is scheduled even when this one sends nothing or the request does
            // not go out.
            _nextReport = now + Interval();
            var deltas = Tracker.Pending(ReadCounters());
            var skills = ReadSkills();
            // Skips sending when no counter moved and the skills match the summary the server last
            // accepted.
            if (deltas.Count == 0 && _skillsSent && skills.Equals(_lastSkills)) return;
            var request = new ReportStatsReq
            {
                Deltas = deltas,
                TopSkill = skills.Top,
                TopSkillLevel = skills.TopLevel,
                SkillLevelsSum = skills.Sum
            };
            string server = _server;
            // _reportInFlight holds Request's result, so a request that did not go out does not
            // block the next one.
            _reportInFlight = LinkClient.Request(Op.ReportStats, request.Write, (status, body) =>
            {
                _reportInFlight = false;
                // Any other status except Disabled leaves the baseline alone, so the same movement
                // is sent again at the next interval.
                if (status == Status.Ok || status == Status.BadRequest)
                {
                    // Rejected batches are dropped rather than kept.
                    Tracker.Acknowledge(deltas);
                    _lastSkills = skills;
                    _skillsSent = true;
                    // Only an OK adds the server to the sent list that MaybeForget later clears.
                    if (status == Status.Ok && !ConsentBook.Contains(GallanexConfig.ReportedStatsSent.Value, server))
                        GallanexConfig.ReportedStatsSent.Value =
                            ConsentBook.Add(GallanexConfig.ReportedStatsSent.Value, server);
                }
                else if (status == Status.Disabled) _disabled = true;
            });
        }

        /// <summary>
        /// Asks a server that received numbers to forget them. A failure is retried after a pause.
        /// ClearReportedStats reports Disabled when the server does not know its peer, which retires the
        /// mark just the same, so that case does not retry.
        /// </summary>
        private static void MaybeForget(float now)
        {
            if (_clearInFlight || now < _nextClear) return;
            // A server that has never been sent numbers is never asked to forget them.
            if (!ConsentBook.Contains(GallanexConfig.ReportedStatsSent.Value, _server)) return;
            if (!LinkClient.CanRequest()) return;
            string server = _server;
            // _clearInFlight stays false if the request did not go out, so the next half-second
            // check simply tries again.
            _clearInFlight = LinkClient.Request(Op.ClearReportedStats, null, (status, body) =>
            {
                _clearInFlight = false;
                // OK and Disabled both remove the sent mark. Any other status waits
                // ClearRetrySeconds and then retries for as long as consent stays No.
                if (status == Status.Ok || status == Status.Disabled)
                {
                    GallanexConfig.ReportedStatsSent.Value =
                        ConsentBook.Remove(GallanexConfig.ReportedStatsSent.Value, server);
                    LinkClient.Verbose("asked the server to forget the reported statistics");
                }
                else _nextClear = UnityEngine.Time.unscaledTime + ClearRetrySeconds;
            });
        }

        /// <summary>Player 0's counters for the fixed catalogue. Missing counters read as zero.</summary>
        private static Dictionary<ReportedStat, long> ReadCounters()
        {
            var current = new Dictionary<ReportedStat, long>();
            PlayerProfile.PlayerStats stats =
                Game.instance != null && Game.instance.GetPlayerProfile() != null
                && Game.instance.GetPlayerProfile().m_playerStats.Length > 0
                    ? Game.instance.GetPlayerProfile().m_playerStats[0]
                    : null;
            if (stats == null) return current;
            current[ReportedStat.Crafts] = Read(stats, PlayerStatType.CraftsOrUpgrades);
            current[ReportedStat.Builds] = Read(stats, PlayerStatType.Builds);
            current[ReportedStat.Trees] = Read(stats, PlayerStatType.Tree);
            current[ReportedStat.BossLastHits] = Read(stats, PlayerStatType.BossLastHits);
            current[ReportedStat.Kills] = Read(stats, PlayerStatType.EnemyKills);
            current[ReportedStat.BossKills] = Read(stats, PlayerStatType.BossKills);
            return current;
        }

        private static long Read(PlayerProfile.PlayerStats stats, PlayerStatType type)
        {
            float value;
            // The float counter is truncated toward zero by the cast, so 12.9 reads as 12.
            return stats.m_stats.TryGetValue(type, out value) ? (long)value : 0L;
        }

        private static SkillSummary ReadSkills()
        {
            Player player = Player.m_localPlayer;
            if (player == null) return default(SkillSummary);
            var list = new List<KeyValuePair<string, float>>();
            foreach (Skills.Skill skill in player.GetSkills().GetSkillList())
            {
                // The enum name, never the resolved display name, which would be in the player's language.
                var type = skill.m_info != null ? skill.m_info.m_skill : Skills.SkillType.None;
                // None and All are not single skills and are skipped.
                if (type == Skills.SkillType.None || type == Skills.SkillType.All) continue;
                list.Add(new KeyValuePair<string, float>(type.ToString(), skill.m_level));
            }
            return SkillText.Summarise(list);
        }
    }
}
