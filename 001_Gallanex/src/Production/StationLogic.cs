/*
 * Decides what a station toggle click should ask the server to change, using the last cached
 * StationStatus. Decide turns the clicked flag into a request that carries a mask and values, with
 * SetHalf handling the two halves. EffectivelyOn and the half checks are also used by the text
 * code when it judges a station's health.
 */
using GallanexLink;

namespace Gallanex.Production;

// The station's decisions, pure: no ZNet, no patches, no game objects. Everything here reads a
// snapshot and returns a value, so it is testable without a station placed anywhere.
internal static class StationLogic
{
    // A half the client may ask for. A kiln has no fuel half and a fireplace no ore half, so no
    // toggle is drawn for the half a station does not have.
    public static bool HasFuelHalf(StationKind kind) => kind != StationKind.Kiln;
    public static bool HasOreHalf(StationKind kind) => kind != StationKind.Fireplace;

    // Is Gallanex actually putting things in? Enabled AND at least one allowed half running. This is
    // what the first toggle shows: switching the station off must not have to touch each half.
    public static bool EffectivelyOn(StationStatus s) =>
        s.Enabled && ((HasFuelHalf(s.Kind) && s.FuelOn) || (HasOreHalf(s.Kind) && s.OreOn));

    // Turn one thing off or on. What comes back is a mask and its values - never "the new state",
    // which the client could invent.
    //
    // Turning Gallanex off leaves the halves alone. Turning it back on starts the allowed halves
    // again, but only when the player was not leaving a half of their own choosing running; a
    // station that was fully off comes back with both on, which is what "set this station up"
    // means and saves a second click.
    //
    // A half that is switched on enables the station in the same request.
    public static SetStationPrefsReq Decide(ZdoRef id, StationFlags key, StationStatus seen)
    {
        if (seen == null)
        {
            // Nothing cached yet: the server flips the flag itself.
            return new SetStationPrefsReq { Id = id, Mask = key, Toggle = true };
        }
        // With Toggle false, the server is given explicit values for the bits in Mask. Only the
        // null-snapshot case above asks the server to flip a flag.
        var request = new SetStationPrefsReq { Id = id, Toggle = false };
        switch (key)
        {
            case StationFlags.Enabled:
                // Example: a furnace with Enabled, FuelOn and OreOn all off is not effectively on
                // and has no half running, so Mask and Values both become All and everything turns
                // on with one click.
                if (EffectivelyOn(seen))
                {
                    request.Mask = StationFlags.Enabled;
                    request.Values = StationFlags.None;
                }
                else
                {
                    // halfRunning ignores Enabled. A disabled station that still has FuelOn set
                    // therefore gets only Enabled back, and its OreOn stays off as the player left
                    // it.
                    var halfRunning = (HasFuelHalf(seen.Kind) && seen.FuelOn) || (HasOreHalf(seen.Kind) && seen.OreOn);
                    request.Mask = halfRunning ? StationFlags.Enabled : StationFlags.All;
                    request.Values = request.Mask;
                }
                break;
            // A half counts as on only while the station is enabled. Clicking FuelOn on a disabled
            // station that still has FuelOn set therefore switches it on, not off.
            case StationFlags.FuelOn: SetHalf(request, StationFlags.FuelOn, seen.Enabled && seen.FuelOn); break;
            // Every key other than Enabled and FuelOn is treated as the ore half.
            default: SetHalf(request, StationFlags.OreOn, seen.Enabled && seen.OreOn); break;
        }
        return request;
    }

    private static void SetHalf(SetStationPrefsReq request, StationFlags half, bool currentlyOn)
    {
        if (currentlyOn)
        {
            request.Mask = half;
            request.Values = StationFlags.None;
            return;
        }
        // Switching a half on also sets Enabled. Example: clicking OreOn while it is off gives
        // Mask = Values = OreOn | Enabled.
        request.Mask = half | StationFlags.Enabled;
        request.Values = half | StationFlags.Enabled;
    }
}
