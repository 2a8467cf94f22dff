// Stand-in for Valheim's ZDOVars: the hashes of the ZDO variable names the game uses.
public static class ZDOVars
{
    public static readonly int s_spawnTime = "spawn_time".GetStableHashCode();
    public static readonly int s_inUse = "InUse".GetStableHashCode();
    public static readonly int s_queued = "queued".GetStableHashCode();
    public static readonly int s_fuel = "fuel".GetStableHashCode();
    public static readonly int s_lastTime = "lastTime".GetStableHashCode();
    public static readonly int s_startTime = "StartTime".GetStableHashCode();
}
