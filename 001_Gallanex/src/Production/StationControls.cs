/*
 * Turns key presses into server requests. Update runs every frame and checks the two area keys
 * first, then the ore, fuel and station keys in that order. For a station key it resolves the
 * hovered smelter or fireplace to an id through StationHover.IdOf and sends a change built by
 * StationLogic.Decide. Replies update StationCache, which the hover line and the panel read, and a
 * toast reports the result; at most one key acts per frame.
 */
using System;
using Gallanex.Link;
using GallanexLink;
using UnityEngine;

namespace Gallanex.Production
{
    //
    // The rebindable keys of the production controls: area off/on, and the station, fuel and ore
    // switches of the hovered station.
    //
    // The decision lives on the server: a key press becomes a request, and the reply says what
    // the station's settings now are.
    //
    internal static class StationControls
    {
        public static void Update()
        {
            if (!LinkClient.Has(Feature.Production)) return;
            if (!GallanexConfig.ProductionEnabled.Value) return;

            var player = Player.m_localPlayer;
            // Unless player.TakeInput is true, no key is read at all.
            if (player == null || !player.TakeInput()) return;

            // The area keys need no hovered station and end this frame's handling.
            if (Hotkeys.IsDownExact(GallanexConfig.AllOffKey.Value)) { SwitchArea(AreaAction.AllOff); return; }
            if (Hotkeys.IsDownExact(GallanexConfig.AllOnKey.Value))  { SwitchArea(AreaAction.AllOn);  return; }

            StationFlags mask;
            // Only the first matching key counts, in the order ore, fuel, station.
            if (Hotkeys.IsDownExact(GallanexConfig.ToggleOreKey.Value))          mask = StationFlags.OreOn;
            else if (Hotkeys.IsDownExact(GallanexConfig.ToggleFuelKey.Value))    mask = StationFlags.FuelOn;
            else if (Hotkeys.IsDownExact(GallanexConfig.ToggleStationKey.Value)) mask = StationFlags.Enabled;
            else return;

            string name;
            bool isFireplace;
            bool takesFuel;
            var nview = HoveredStation(player, out name, out isFireplace, out takesFuel);
            var id = nview != null ? StationHover.IdOf(nview) : null;
            // With no hovered station or no valid network object, the key does nothing and shows
            // nothing.
            if (id == null) return;

            // A fireplace takes wood: there is no ore half to switch, so the key says so rather
            // than silently changing a flag the station will never visibly respect.
            if (isFireplace && mask == StationFlags.OreOn)
            {
                Toast(name + ": a fire has no ore to feed");
                return;
            }
            // A smelter without a fuel item: no fuel half either.
            if (!takesFuel && mask == StationFlags.FuelOn)
            {
                Toast(name + ": it has no fuel to feed (it is fed wood)");
                return;
            }

            // The cached status is null when the station was never looked up; Decide receives it
            // as it is.
            StationStatus cached = StationCache.Get(id.Value);
            var wire = StationLogic.Decide(id.Value, mask, cached);
            bool sent = LinkClient.Request(
                Op.SetStationPrefs,
                wire.Write,
                (status, body) => OnReply(name, mask, status, body),
                null);
            if (!sent) Toast("Wonderland: one moment, then try again");
        }

        private static void SwitchArea(AreaAction action)
        {
            // The configured bulk radius, capped at what the server said it would act on.
            float radius = Mathf.Min(GallanexConfig.BulkRadius.Value,
                                     LinkClient.Params.GetF32(ParamKey.AreaRadiusMax, 32f));
            // Uses BulkRadius rather than the panel's radius setting, so the keys and the panel
            // buttons can cover different areas.
            var req = new SetStationsInAreaReq { Action = action, Radius = radius };
            bool sent = LinkClient.Request(
                Op.SetStationsInArea,
                req.Write,
                (status, body) => OnAreaReply(action, radius, status, body),
                null);
            if (!sent) Toast("Wonderland: one moment, then try again");
        }

        private static void OnAreaReply(AreaAction action, float radius, Status status, LinkReader body)
        {
            if (status != Status.Ok || body == null)
            {
                Toast("Stations: " + Why(status));
                return;
            }

            var list = StationStatus.ReadList(body);
            foreach (var s in list) StationCache.Put(s);

            // Example: AllOff at radius 20 that returns three statuses toasts "3 station(s) within
            // 20 m switched off"; the {0:0} format rounds the radius.
            string verb = action == AreaAction.AllOff || action == AreaAction.KilnsOff ? "off" : "on";
            Toast(list.Count == 0
                      ? string.Format("No station within {0:0} m needed switching {1}", radius, verb)
                      : string.Format("{0} station(s) within {1:0} m switched {2}", list.Count, radius, verb));
        }

        private static void OnReply(string name, StationFlags mask, Status status, LinkReader body)
        {
            if (status == Status.Ok && body != null)
            {
                var list = StationStatus.ReadList(body);
                // Only the first returned status is reported. An Ok reply with an empty list falls
                // through to the failure toast.
                if (list.Count > 0)
                {
                    StationCache.Put(list[0]);
                    Toast(name + ": " + Verb(mask, list[0]));
                    return;
                }
            }
            Toast(name + ": " + Why(status));
        }

        // Said for the half that was switched, as the server now has it.
        private static string Verb(StationFlags mask, StationStatus s)
        {
            // Reads the flag from the reply, so the message states what the server kept, even if
            // that differs from what was asked.
            switch (mask)
            {
                case StationFlags.Enabled: return s.Enabled ? "auto-supply ON" : "auto-supply OFF";
                case StationFlags.FuelOn:  return s.FuelOn ? "fuel is fed automatically" : "fuel is yours to feed";
                case StationFlags.OreOn:   return s.OreOn ? "ore is fed automatically" : "ore is yours to feed";
                default:                   return "updated";
            }
        }

        private static string Why(Status status) { return StationText.Why(status); }

        // What the crosshair is on: a smelter, or a fire that does not burn forever by itself.
        private static ZNetView HoveredStation(Player player, out string name, out bool isFireplace,
                                               out bool takesFuel)
        {
            // Defaults for when nothing suitable is hovered: an empty name, not a fireplace, and
            // takes fuel.
            name = "";
            isFireplace = false;
            takesFuel = true;

            var hover = player.GetHoverObject();
            if (hover == null) return null;

            // Smelters are checked first, so an object with both components counts as a smelter.
            // takesFuel is false when it has no fuel item.
            var smelter = hover.GetComponentInParent<Smelter>();
            if (smelter != null)
            {
                name = Localization.instance.Localize(smelter.m_name);
                takesFuel = smelter.m_fuelItem != null;
                return smelter.m_nview;
            }

            var fire = hover.GetComponentInParent<Fireplace>();
            // A fire with infinite fuel is not treated as a station and yields null.
            if (fire != null && !fire.m_infiniteFuel)
            {
                name = Localization.instance.Localize(fire.m_name);
                isFireplace = true;
                return fire.m_nview;
            }
            return null;
        }

        internal static void Toast(string text) { Gallanex.Toasts.Show(text); }
    }
}
