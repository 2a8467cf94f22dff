/*
 * The host's steps for the sharing of reported statistics: join (a new network session joined to the
 * server again, as after leaving to the main menu), stat:STAT+N (a player counter moves, e.g.
 * stat:Tree+3), skill:SKILL=LEVEL, set:KEY=VALUE (the player edits a Sharing setting: ShareStats,
 * ReportedStatsServers, ReportedStatsSent), server:reporting-off / reporting-on (the server answers
 * Disabled or not), server:hold / answer (the server holds requests unanswered, then answers them).
 * The Sharing settings are printed whenever they change, and the consent window's closing.
 */
using System;
using System.Globalization;
using Gallanex;
using Gallanex.Reporting;
using UnityEngine;

namespace ValheimHost
{
    public static partial class Program
    {
        private static string _sharing = "";
        private static bool _asking;

        private static void Sharing(string verb, string arg)
        {
            int cut = arg.IndexOfAny(new[] { '+', '=' });
            string name = cut < 0 ? arg : arg.Substring(0, cut);
            string value = cut < 0 ? "" : arg.Substring(cut + 1);
            switch (verb)
            {
                case "join":
                    if (ZNet.instance != null) UnityEngine.Object.Destroy(ZNet.instance.gameObject);
                    new GameObject("ZNet").AddComponent<ZNet>();
                    ZNet.instance.Connect(_server.Routed, "127.0.0.1", 2456);
                    break;
                case "stat":
                    Game.instance.IncrementPlayerStat((PlayerStatType)Enum.Parse(typeof(PlayerStatType), name, true),
                        float.Parse(value, CultureInfo.InvariantCulture));
                    break;
                case "skill":
                    _world.Player.m_skills.SetLevel((Skills.SkillType)Enum.Parse(typeof(Skills.SkillType), name, true),
                        float.Parse(value, CultureInfo.InvariantCulture));
                    break;
                case "set" when name == "ShareStats":
                    GallanexConfig.ShareStats.Value = (ShareMode)Enum.Parse(typeof(ShareMode), value, true);
                    break;
                case "set" when name == "ReportedStatsServers":
                    GallanexConfig.ReportedStatsServers.Value = value;
                    break;
                case "set" when name == "ReportedStatsSent":
                    GallanexConfig.ReportedStatsSent.Value = value;
                    break;
                case "server" when name == "reporting-off" || name == "reporting-on":
                    _server.ReportingOff = name == "reporting-off";
                    break;
                case "server" when name == "hold":
                    _server.AnswerRequests = false;
                    break;
                case "server" when name == "answer":
                    _server.AnswerRequests = true;
                    _server.AnswerHeld();
                    break;
                default:
                    Print("host: unknown step '" + verb + ":" + arg + "'");
                    break;
            }
        }

        /// <summary>Prints the Sharing settings when they change, and when the consent window closes.</summary>
        private static void WatchSharing()
        {
            if (_asking && !ConsentWindow.IsOpen) Print("host: consent window closed" + (Menu.IsVisible() ? " (game menu open)" : ""));
            _asking = ConsentWindow.IsOpen;
            string now = "ShareStats = " + GallanexConfig.ShareStats.Value + ", ReportedStatsServers = '" +
                         GallanexConfig.ReportedStatsServers.Value + "', ReportedStatsSent = '" + GallanexConfig.ReportedStatsSent.Value + "'";
            if (now != _sharing) Print("settings: " + now);
            _sharing = now;
        }
    }
}
