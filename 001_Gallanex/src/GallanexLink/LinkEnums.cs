/*
 * Byte- and integer-backed enums that name the link's message kinds, parameters, push events,
 * statuses and flags. Each member has an explicit value, so its number stays fixed however the
 * members are ordered. The Flags enums are bit sets that combine by OR, and their All members
 * equal the union of the other bits.
 */
namespace GallanexLink
{
    /// <summary>Keys for the configuration exchange.</summary>
    public enum ParamKey : byte
    {
        StationRange   = 1,
        AreaRadiusMax  = 2,
        AreaMaxRows    = 3,
        ContainerSpecs = 4,
        OpenRange      = 5,
        CraftRange     = 6,
        VacuumFlags    = 7,
        VacuumRadius   = 8,
        PrefsFilterMax = 9,
        ReportMinSeconds = 10,
    }
    /// <summary>Push events.</summary>
    public enum PushEvent : byte
    {
        Config             = 1,
        StationChanged     = 2,
        ReleaseOffer       = 3,
        VacuumMoved        = 4,
        ContainerPrefsChanged = 5,
    }

    /// <summary>
    /// One bit per capability. For example, ContainerRows|ReliableOpen = 2|4 = 6. LinkClient.Has
    /// gates patches on these bits.
    /// </summary>
    [System.Flags] public enum Feature : uint
    {
        None            = 0,
        Production      = 1 << 0,
        ContainerRows   = 1 << 1,
        ReliableOpen    = 1 << 2,
        CraftFromChests = 1 << 3,
        VacuumCoop      = 1 << 4,
        ReportedStats   = 1 << 5,

        /// <summary>Enhanced chests.</summary>
        EnhancedChests      = 1 << 6,

        /// <summary>Build from nearby chests.</summary>
        BuildFromChests     = 1 << 7,
    }

    /// <summary>Message kinds of the link.</summary>
    public enum MsgKind : byte
    {
        Advertise = 1,
        Welcome   = 2,
        Reply     = 3,
        Push      = 4,
        /// <summary>
        /// Hello and Request use 129 and 130, which have the top bit set, unlike the kinds below
        /// them.
        /// </summary>
        Hello     = 129,
        Request   = 130,
    }

    /// <summary>Result of a request.</summary>
    public enum Status : byte
    {
        Ok = 0, Denied = 1, Busy = 2, OutOfRange = 3, Insufficient = 4,
        RateLimited = 5, Disabled = 6, BadRequest = 7, Stale = 8, NotFound = 9,
    }

    /// <summary>Stat kinds a client may report to its host.</summary>
    public enum ReportedStat : byte
    {
        Crafts = 1, Builds = 2, Trees = 3, BossLastHits = 4, Kills = 5, BossKills = 6,
    }

    /// <summary>Per-area actions.</summary>
    public enum AreaAction : byte
    {
        AllOff = 0, AllOn = 1, KilnsOff = 2, KilnsOn = 3,
    }
    /// <summary>Which preferences were touched.</summary>
    [System.Flags] public enum PrefsField : byte
    {
        /// <summary>
        /// All = 1 + 2 + 4 + 8 = 15, which covers every field.
        /// </summary>
        None = 0, Vacuum = 1, Mode = 2, Radius = 4, Filter = 8, All = 15,
    }
    [System.Flags] public enum VacuumFlag : ushort
    {
        /// <summary>
        /// Bits 0 to 3, which can be combined.
        /// </summary>
        None = 0, Release = 1 << 0, Nudge = 1 << 1, Prefs = 1 << 2, Toasts = 1 << 3,
    }
    public enum VacuumMode : byte { MatchOnly = 0, Filter = 1, CatchAll = 2 }
    [System.Flags] public enum StationFlags : byte
    {
        /// <summary>
        /// All = 7 = Enabled|FuelOn|OreOn.
        /// </summary>
        None = 0, Enabled = 1 << 0, FuelOn = 1 << 1, OreOn = 1 << 2, All = 7,
    }
    public enum StationKind : byte { Fireplace = 0, Smelter = 1, Kiln = 2 }
    /// <summary>Why a proposed station's settings cannot apply.</summary>
    public enum StationReason : byte
    {
        Unknown = 0, Off = 1, Fed = 2, Full = 3, NoFuelSource = 4,
        NoInputSource = 5, KilnFilter = 6, OwnerBusy = 7, Blocked = 8,
    }
    /// <summary>Why a vacuum must release.</summary>
    public enum ReleaseReason : byte { None = 0, PlayerOnIt = 1, Gone = 2, NotOwner = 3, Busy = 4 }
}
