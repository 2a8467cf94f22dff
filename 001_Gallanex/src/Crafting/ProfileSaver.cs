/*
 * Debounces character saves requested after chest crafts through one SaveSchedule with a 3-second
 * settle and a 20-second gap. Request arms the schedule only when the config option allows it.
 * Update performs the save on its first call after the deadline has passed.
 */
using System;

namespace Gallanex.Crafting
{
    /// <summary>Schedules a character save after a craft from chests, so the saved profile
    /// agrees with what the player holds. It saves through Game.SavePlayerProfile and does
    /// nothing else.</summary>
    internal static class ProfileSaver
    {
        private const float SettleSeconds = 3f;

        /// <summary>At most one profile write per this many seconds.</summary>
        private const float MinGapSeconds = 20f;

        private static readonly SaveSchedule Schedule =
            new SaveSchedule(SettleSeconds, MinGapSeconds);

        public static void Request()
        {
            // With the option off nothing new is scheduled, but a save already pending still runs
            // in Update.
            if (GallanexConfig.SaveAfterChestCraft.Value)
            {
                Schedule.Request(UnityEngine.Time.unscaledTime);
            }
        }

        public static void Update()
        {
            if (!Schedule.Pending)
            {
                return;
            }
            float now = UnityEngine.Time.unscaledTime;
            if (!Schedule.Due(now))
            {
                return;
            }
            // The schedule is marked done before any check runs. A save skipped for a missing game
            // or player, low disk space or an exception is therefore not retried, and it still
            // starts the 20-second gap.
            Schedule.Done(now);

            if (Game.instance == null || Player.m_localPlayer == null)
            {
                return;
            }
            try
            {
                if (ZNet.instance != null && !ZNet.instance.EnoughDiskSpaceAvailable(out _))
                {
                    Gallanex.Link.LinkClient.Verbose(
                        "skipped the save after a craft from chests: not enough disk space");
                    return;
                }
                // Profile only; the world is not saved here.
                Game.instance.SavePlayerProfile(false, false);
                Gallanex.Link.LinkClient.Verbose("saved the character after a craft from chests");
            }
            catch (Exception e)
            {
                GallanexPlugin.Instance.Report("save after craft", e);
            }
        }
    }
}
