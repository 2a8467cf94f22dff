/*
 * Request codes, one per kind of request a client may send. Both ends share these numbers.
 */
namespace GallanexLink
{
    /// <summary>What a request asks the server to do.</summary>
    public enum Op : byte
    {
        QueryStations       = 1,
        SetStationPrefs     = 2,
        SetStationsInArea   = 3,
        OpenContainer       = 4,
        CraftReserve        = 5,
        CraftCommit         = 6,
        CraftCancel         = 7,
        ReleaseAnswer       = 8,
        VacuumNudge         = 9,
        QueryContainerPrefs = 10,
        SetContainerPrefs   = 11,
        ReportStats         = 12,
        ClearReportedStats  = 13,
    }
}
