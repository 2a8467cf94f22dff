/*
 * Builds the words shown for a station from a StationStatus snapshot. HealthOf classifies the
 * station. Reason, ByHand and Ago phrase its lines, and Why phrases the status of a refused
 * request. Count totals the health classes for a list. The code reads only the snapshot and
 * StationLogic's half rules.
 */
using System.Collections.Generic;
using Gallanex.Link;
using GallanexLink;

namespace Gallanex.Production;

// The words a station gets in the game's own interaction lines. No Unity here, so text cannot
// depend on a running game to be right.
internal static class StationText
{
    public enum Health { Off, Running, NeedsAttention }

    // Off when Gallanex puts nothing in; otherwise running, or needing a player's attention.
    public static Health HealthOf(StationStatus s)
    {
        // A station that feeds nothing is Off whatever its Reason says, so a leftover Blocked
        // reason on a disabled station does not count as needing attention.
        if (!StationLogic.EffectivelyOn(s)) return Health.Off;
        return s.Reason switch
        {
            // NeedsAttention means "a player must do something" - a kiln filter that allows
            // nothing in reach, an owner's game Gallanex cannot reach, or a blocked station. A full
            // station or an empty source is still running.
            StationReason.KilnFilter or StationReason.OwnerBusy
                or StationReason.Blocked => Health.NeedsAttention,
            _ => Health.Running,
        };
    }

    // One line for the status card. Times are the server's own, so every join on a world agrees.
    public static string Reason(StationStatus s)
    {
        var ore = s.Kind == StationKind.Kiln ? "wood" : "ore";
        return s.Reason switch
        {
            StationReason.Fed => "fed " + Ago(s.NoteAgeSeconds) + " ago",
            StationReason.Full => "full",
            StationReason.NoFuelSource => "no fuel in reach",
            StationReason.NoInputSource => "no " + ore + " in reach",
            StationReason.KilnFilter => "kiln filter: no allowed wood in reach",
            StationReason.OwnerBusy => "waiting for its owner's game",
            StationReason.Blocked => "blocked",
            _ => "",
        };
    }

    // Vanilla says "wood" for a kiln's inventory and keeps "ore" for a furnace's.
    public static string OreWord(StationKind kind) => kind == StationKind.Kiln ? "wood" : "ore";

    // The halves the player still feeds by hand: those the station has whose auto-feed is off.
    // Empty when Gallanex feeds every half.
    public static string ByHand(StationStatus s)
    {
        // A half the station lacks never counts as fed by hand. A kiln with OreOn off therefore
        // reads "wood by hand", with no mention of fuel.
        var fuel = StationLogic.HasFuelHalf(s.Kind) && !s.FuelOn;
        var ore = StationLogic.HasOreHalf(s.Kind) && !s.OreOn;
        var oreWord = OreWord(s.Kind);
        if (fuel && ore) return "fuel and " + oreWord + " by hand";
        if (fuel) return "fuel by hand";
        return ore ? oreWord + " by hand" : "";
    }

    public static string Ago(ushort seconds)
    {
        // The largest ushort, 65535, reads as "never".
        if (seconds == ushort.MaxValue) return "never";
        // Integer division throughout. 150 gives "2 min". 5400 gives 90 minutes, which is not
        // under 90, so it reads "1 h". The largest other value, 65534, reads "18 h".
        if (seconds < 90) return seconds + " s";
        var minutes = seconds / 60;
        return minutes < 90 ? minutes + " min" : minutes / 60 + " h";
    }

    // Why an action refused, readable without knowing the protocol's constant names.
    public static string Why(Status status) => status switch
    {
        Status.Denied => "not allowed here",
        Status.Busy => "busy, try again",
        Status.OutOfRange => "too far away",
        Status.Disabled => "this server has station controls off",
        Status.RateLimited => "slow down",
        Status.NotFound => "the server does not auto-feed this one",
        LinkClient.TimedOut => "the server did not answer",
        _ => "request failed (" + status + ")",
    };

    // Counts by health, for the list page's summary line.
    public static void Count(IEnumerable<StationStatus> stations, out int total,
        out int running, out int off, out int attention)
    {
        // Walks the sequence once. An empty sequence leaves all four counts at zero, and total
        // always equals running + off + attention.
        total = running = off = attention = 0;
        foreach (var s in stations)
        {
            total++;
            switch (HealthOf(s))
            {
                case Health.Off: off++; break;
                case Health.NeedsAttention: attention++; break;
                default: running++; break;
            }
        }
    }
}
