// The sharing of reported statistics: the consent window as the plug-in runs it, the reports and the
// forget request the stand-in Wonderland server receives, and the rules they rest on (ConsentBook,
// StatTracker, SkillText).
extern alias wonderland;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gallanex;
using Gallanex.Reporting;
using GallanexLink;
using UnityEngine;
using Xunit;
using WL = wonderland::GallanexLink;
using WonderlandServer = wonderland::Wonderland.WonderlandServer;

namespace Valheim.Tests
{
    /// <summary>
    /// Each test builds its own TestGame and advances time in quarter-second frames through Run.
    /// </summary>
    public class ReportingTests
    {
        /// <summary>
        /// Consent answers and the sent-to list are stored under this server key.
        /// </summary>
        private const string Server = "socket/127.0.0.1:2456";
        private const long PlayerUid = 1001;

        /// <summary>
        /// Seconds are rounded to quarter-second frames, so 7 s is 28 frames and 0.5 s is 2.
        /// </summary>
        private static void Run(TestGame game, float seconds) => game.Frames((int)Math.Round(seconds / 0.25f), 0.25f);

        /// <summary>
        /// Prepends the sharing section header so callers pass only its setting lines.
        /// </summary>
        private static TestGame SharingWith(params string[] sharing) =>
            new TestGame(new[] { "[7 - Sharing]" }.Concat(sharing).ToArray());

        [Fact]
        public void TheWindowAsksOncePerConnectionWhenThePlayerIsFreeAndEscAsksAgainNextTime()
        {
            using (TestGame game = new TestGame())
            {
                // A Menu is needed so Esc has a game menu to open.
                new GameObject("Menu").AddComponent<Menu>();
                Menu.m_visible = false;
                game.Join();
                // The window does not appear in the first 7 s after joining.
                Run(game, 7f);
                Assert.False(ConsentWindow.IsOpen);
                // Dead at the 8 s mark: the question waits until the player is back.
                game.Player.m_health = 0f;
                Run(game, 3f);
                Assert.False(ConsentWindow.IsOpen);
                // Once the player is alive again the question appears within a second.
                game.Player.m_health = 100f;
                Run(game, 1f);
                Assert.True(ConsentWindow.IsOpen);
                Assert.Contains("[Never share]", GUI.Drawn);

                // Esc opens the game menu, which closes the window unanswered.
                game.Press(KeyCode.Escape);
                Run(game, 0.5f);
                Assert.False(ConsentWindow.IsOpen);
                // The second Esc closes the game menu; 20 s later the window has not come back on
                // this connection.
                game.Press(KeyCode.Escape);
                Run(game, 20f);
                Assert.False(ConsentWindow.IsOpen);
                // An unanswered window records nothing: the mode stays Ask and no server entry is
                // written.
                Assert.Equal(ShareMode.Ask, GallanexConfig.ShareStats.Value);
                Assert.Equal("", GallanexConfig.ReportedStatsServers.Value);

                // A new connection asks again.
                game.Join();
                Run(game, 9f);
                Assert.True(ConsentWindow.IsOpen);
                // Its conditions ending closes it too.
                game.Player.m_health = 0f;
                Run(game, 0.5f);
                Assert.False(ConsentWindow.IsOpen);
                // Without consent nothing was reported.
                Assert.Null(game.Server.Reported(PlayerUid));
            }
        }

        [Theory]
        [InlineData("Share on this server", "Ask", Server + "=yes")]
        [InlineData("Not on this server", "Ask", Server + "=no")]
        [InlineData("Never share", "Never", "")]
        public void EachAnswerIsKeptInTheSettingsAndNotAskedAgain(string button, string mode, string servers)
        {
            using (TestGame game = new TestGame())
            {
                game.Join();
                Run(game, 9f);
                GUI.Click = button;
                Run(game, 0.5f);
                Assert.False(ConsentWindow.IsOpen);
                Assert.Equal(mode, GallanexConfig.ShareStats.Value.ToString());
                Assert.Equal(servers, GallanexConfig.ReportedStatsServers.Value);
                string file = File.ReadAllText(game.Plugin.Config.ConfigFilePath);
                Assert.Contains("ShareStats = " + mode, file);
                Assert.Contains("ReportedStatsServers = " + servers, file);
                // After rejoining, 10 s pass with no window, so a kept answer is not asked again.
                game.Join();
                Run(game, 10f);
                Assert.False(ConsentWindow.IsOpen);
            }
        }

        [Fact]
        public void WithConsentTheServerGetsWhatMovedAtItsIntervalButNeverFasterThan30Seconds()
        {
            using (TestGame game = SharingWith("ReportedStatsServers = " + Server + "=yes"))
            {
                game.Server = new WonderlandServer(1);
                // The server asks for 10 s, but reports still wait at least 30 s.
                game.Server.Params.SetU16(WL.ParamKey.ReportMinSeconds, 10);
                // Skills are set before joining; the summary floors 23.5 to 23 and sums 23 + 12 =
                // 35.
                game.Player.m_skills.SetLevel(Skills.SkillType.WoodCutting, 23.5f);
                game.Player.m_skills.SetLevel(Skills.SkillType.Axes, 12f);
                game.Join();
                // Play before joining is not reported: only what moves from here on.
                PlayerStatType[] moved =
                {
                    PlayerStatType.CraftsOrUpgrades, PlayerStatType.Builds, PlayerStatType.Tree,
                    PlayerStatType.BossLastHits, PlayerStatType.EnemyKills, PlayerStatType.BossKills
                };
                // Each stat moves by its position plus one, giving the 1 to 6 in the report.
                for (int i = 0; i < moved.Length; i++) Game.instance.IncrementPlayerStat(moved[i], i + 1);
                // At 29 s nothing is sent; by 32 s the 30 s floor has passed and the first report
                // arrives.
                Run(game, 29f);
                Assert.Null(game.Server.Reported(PlayerUid));
                Run(game, 3f);
                WonderlandServer.PlayerStats held = game.Server.Reported(PlayerUid);
                Assert.Equal("Crafts 1, Builds 2, Trees 3, BossLastHits 4, Kills 5, BossKills 6; top skill 'Wood Cutting' 23, skills sum 35",
                    held.ToString());
                Assert.Equal(Server, GallanexConfig.ReportedStatsSent.Value);

                // Trees go from 3 to 5, which the second report carries.
                Game.instance.IncrementPlayerStat(PlayerStatType.Tree, 2f);
                Run(game, 31f);
                Assert.Equal((2, 5L), (held.Reports, held.Totals[WL.ReportedStat.Trees]));
                // Nothing moved: nothing is sent.
                Run(game, 60f);
                Assert.Equal(2, held.Reports);
            }
        }

        [Fact]
        public void OkAndBadRequestMoveTheBaselineOtherAnswersResendAndDisabledStopsForTheConnection()
        {
            using (TestGame game = SharingWith("ShareStats = Always"))
            {
                game.Join();
                List<string> got = new List<string>();
                // Answers are dequeued one per report: Busy, BadRequest, Disabled, then Ok.
                Queue<WL.Status> answers = new Queue<WL.Status>(new[] { WL.Status.Busy, WL.Status.BadRequest, WL.Status.Disabled, WL.Status.Ok });
                game.Server.Handle(WL.Op.ReportStats, (peer, request, reply) =>
                {
                    got.Add(string.Join(",", WL.ReportStatsReq.Read(request).Deltas.Select(d => d.Stat + "+" + d.Delta)));
                    return answers.Dequeue();
                });
                // Busy keeps the batch pending, so the second report resends Trees+2 with the new
                // kill; BadRequest still moves the baseline, so the third carries only the new
                // Trees+1.
                Game.instance.IncrementPlayerStat(PlayerStatType.Tree, 2f);
                Run(game, 61f);
                Game.instance.IncrementPlayerStat(PlayerStatType.EnemyKills);
                Run(game, 61f);
                Game.instance.IncrementPlayerStat(PlayerStatType.Tree);
                Run(game, 61f);
                Game.instance.IncrementPlayerStat(PlayerStatType.Tree);
                // After Disabled nothing more is sent on this connection, and no Ok means
                // ReportedStatsSent stays empty.
                Run(game, 120f);
                Assert.Equal(new[] { "Trees+2", "Trees+2,Kills+1", "Trees+1" }, got);
                Assert.Equal("", GallanexConfig.ReportedStatsSent.Value);

                // Rejoining resets the baseline, so only the boss kill is sent; the queued Ok
                // answers it and the server is recorded as sent to.
                game.Join();
                Game.instance.IncrementPlayerStat(PlayerStatType.BossKills);
                Run(game, 61f);
                Assert.Equal("BossKills+1", got.Last());
                Assert.Equal(Server, GallanexConfig.ReportedStatsSent.Value);
            }
        }

        [Fact]
        public void WithdrawnConsentAsksTheServerToForgetAndRetriesUntilItAnswers()
        {
            using (TestGame game = SharingWith("ReportedStatsServers = " + Server + "=yes"))
            {
                game.Join();
                Game.instance.IncrementPlayerStat(PlayerStatType.Builds);
                Run(game, 61f);
                Assert.NotNull(game.Server.Reported(PlayerUid));

                // From here the server leaves requests unanswered.
                game.Server.AnswerRequests = false;
                // Withdrawing consent for a server that was sent to triggers a forget request.
                GallanexConfig.ReportedStatsServers.Value = Server + "=no";
                // Unanswered: timed out after 6 s, asked again 10 s later.
                Run(game, 7f);
                game.Server.AnswerRequests = true;
                // At 15 s the retry at 16 s (6 s timeout plus 10 s) has not happened, so the
                // record remains; 3 s later it has been answered and cleared.
                Run(game, 8f);
                Assert.Equal(Server, GallanexConfig.ReportedStatsSent.Value);
                Assert.NotNull(game.Server.Reported(PlayerUid));
                Run(game, 3f);
                Assert.Equal("", GallanexConfig.ReportedStatsSent.Value);
                Assert.Null(game.Server.Reported(PlayerUid));
            }
        }
    }

    /// <summary>
    /// Tests of the pure reporting rules, with no game.
    /// </summary>
    public class ReportingRuleTests
    {
        [Fact]
        public void ConsentBookKeepsOneCleanEntryPerServerAndAtMost64()
        {
            // Clean trims and replaces each ';', '=' and ',' with '_'; a blank name becomes
            // "unknown".
            Assert.Equal("a_b_c_d", ConsentBook.Clean(" a;b=c,d "));
            Assert.Equal("unknown", ConsentBook.Clean("  "));
            // The asked name is trimmed before lookup.
            Assert.Equal(ConsentAnswer.No, ConsentBook.Get("a=yes;b=no", " b "));
            // With two entries for x the answer is No; the value match ignores case.
            Assert.Equal(ConsentAnswer.No, ConsentBook.Get("x=No;x=yes", "x"));
            // A value that is neither yes nor no reads as Unknown, as does a null book.
            Assert.Equal(ConsentAnswer.Unknown, ConsentBook.Get("a=maybe;b=yes", "a"));
            Assert.Equal(ConsentAnswer.Unknown, ConsentBook.Get(null, "a"));
            // The new answer goes last; malformed entries are tidied away; Unknown removes.
            Assert.Equal("b=no;a_1=no", ConsentBook.Set("a_1=yes;junk;=x;b=no", "a;1", ConsentAnswer.No));
            Assert.Equal("b=no", ConsentBook.Set("a=yes;b=no", "a", ConsentAnswer.Unknown));

            string answers = string.Join(";", Enumerable.Range(0, 64).Select(i => "s" + i + "=yes"));
            // The book already holds 64 entries, so adding one drops the oldest, s0.
            string more = ConsentBook.Set(answers, "new", ConsentAnswer.Yes);
            Assert.Equal(64, more.Split(';').Length);
            Assert.Equal((ConsentAnswer.Unknown, ConsentAnswer.Yes, ConsentAnswer.Yes),
                (ConsentBook.Get(more, "s0"), ConsentBook.Get(more, "s1"), ConsentBook.Get(more, "new")));

            string list = string.Join(";", Enumerable.Range(0, 64).Select(i => "s" + i));
            // Already present after trimming, so the same string instance comes back.
            Assert.Same(list, ConsentBook.Add(list, " s5 "));
            // The list is full, so adding drops s0; the new name is kept as given, "=" included.
            string added = ConsentBook.Add(list, "a=b");
            Assert.False(ConsentBook.Contains(added, "s0"));
            Assert.True(ConsentBook.Contains(added, "a=b"));
            Assert.Equal("s1;s3", ConsentBook.Remove("s1;s2;s3", "s2"));
        }

        [Theory]
        [InlineData(0, 0, 0)]
        [InlineData(0, 1, 1)]
        [InlineData(1, 0, 1)]
        [InlineData(1, 2, 2)]
        [InlineData(2, 1, 2)]
        public void EffectiveConsentLetsANoFromEitherSideWin(int mode, int perServer, int expected)
        {
            // Both enums are cast from the row's numbers, so each row pairs a mode with a
            // per-server answer by value.
            Assert.Equal((ConsentAnswer)expected, ConsentBook.Effective((ShareMode)mode, (ConsentAnswer)perServer));
        }

        /// <summary>
        /// Builds the counter snapshot the tracker compares against its baseline.
        /// </summary>
        private static Dictionary<ReportedStat, long> Counters(long trees, long kills = 0) =>
            new Dictionary<ReportedStat, long> { [ReportedStat.Trees] = trees, [ReportedStat.Kills] = kills };

        private static string Text(List<ReportedStatDelta> batch) => string.Join(",", batch.Select(d => d.Stat + "+" + d.Delta));

        [Fact]
        public void StatTrackerSendsOnlyRisesCappedAndMovesOnlyWhenAcknowledged()
        {
            StatTracker tracker = new StatTracker();
            // The baseline is 50 trees, so an unchanged snapshot has nothing pending.
            tracker.Reset(Counters(50));
            Assert.Equal("", Text(tracker.Pending(Counters(50))));
            // A falling counter re-bases without reporting.
            Assert.Equal("", Text(tracker.Pending(Counters(40))));
            // From the re-based 40, 45 trees is a rise of 5 and kills rise 0 → 2.
            List<ReportedStatDelta> batch = tracker.Pending(Counters(45, 2));
            Assert.Equal("Trees+5,Kills+2", Text(batch));
            // Not acknowledged: the same movement is pending again.
            Assert.Equal("Trees+5,Kills+2", Text(tracker.Pending(Counters(45, 2))));
            // Acknowledging moves the baseline to 45 and 2, so 46 trees leaves only +1.
            tracker.Acknowledge(batch);
            Assert.Equal("Trees+1", Text(tracker.Pending(Counters(46, 2))));

            tracker.Reset(Counters(0));
            var sent = new List<string>();
            // Each batch caps a rise at 1,000,000: 2,500,000 goes out as 1M, 1M, 0.5M, then
            // nothing.
            for (int i = 0; i < 4; i++)
            {
                batch = tracker.Pending(Counters(2500000));
                sent.Add(Text(batch));
                tracker.Acknowledge(batch);
            }
            Assert.Equal(new[] { "Trees+1000000", "Trees+1000000", "Trees+500000", "" }, sent);
        }

        [Fact]
        public void SummariseTakesTheFirstHighestFlooredClampedSkillAndCapsTheSum()
        {
            // 37.9 floors to 37, -3 and NaN count as 0, and 150 clamps to 100; Magic Resist comes
            // before Axes at 100 and wins: 37 + 100 + 100 = 237.
            SkillSummary s = SkillText.Summarise(new Dictionary<string, float>
            {
                ["WoodCutting"] = 37.9f, ["Run"] = -3f, ["Swim"] = float.NaN, ["MagicResist"] = 150f, ["Axes"] = 100f,
            });
            Assert.Equal(new SkillSummary("Magic Resist", 100, 237), s);
            // 0.5 floors to 0, so there is no top skill.
            Assert.Equal("", SkillText.Summarise(new Dictionary<string, float> { ["Run"] = 0.5f }).Top);
            // The suffix after '_' is dropped and words are split before a capital that starts a
            // lower-case run.
            Assert.Equal("ABCDef Ghi", SkillText.Summarise(new Dictionary<string, float> { ["ABCDefGhi_2"] = 5f }).Top);
            // A top name longer than 32 characters is cut to 32.
            Assert.Equal(32, SkillText.Summarise(new Dictionary<string, float> { [new string('a', 40)] = 5f }).Top.Length);
            // 700 × 100 = 70,000 is capped at the ushort maximum 65,535.
            SkillSummary many = SkillText.Summarise(Enumerable.Range(0, 700).ToDictionary(i => "S" + i, i => 100f));
            Assert.Equal(65535, many.Sum);
        }
    }
}
