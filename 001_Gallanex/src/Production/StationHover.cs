/*
 * Adds the auto-supply status and key hints to a station's hover text. Append reads the cached
 * status first and only then calls StationCache.Refresh, so each frame shows what was known before
 * this frame's request. Until the first reply it shows a "checking" line. IdOf is also used by the
 * key controls to turn a network view into the id that the cache and the server use.
 */
using System.Text;
using Gallanex.Link;
using GallanexLink;
using UnityEngine;

namespace Gallanex.Production
{
    //
    // The status line under a fireplace or smelter's hover text, plus its key hints.
    //
    // What it writes comes from the server's copy of the data entry, shown as-is.
    //
    internal static class StationHover
    {
        public static ZdoRef? IdOf(ZNetView nview)
        {
            // Returns null for a missing or invalid view, or for one without a data entry.
            if (nview == null || !nview.IsValid()) return null;
            var zdo = nview.GetZDO();
            return zdo != null ? new ZdoRef(zdo.m_uid.UserID, zdo.m_uid.ID) : (ZdoRef?)null;
        }

        public static void Append(ZNetView nview, ref string text)
        {
            if (!LinkClient.Has(Feature.Production)) return;
            if (!GallanexConfig.ShowStationStatus.Value) return;
            // Empty hover text gets nothing appended.
            if (string.IsNullOrEmpty(text)) return;

            var id = IdOf(nview);
            if (id == null) return;

            var status = StationCache.Get(id.Value);
            StationCache.Refresh(id.Value);
            // An id the server has already answered "not found" for has nothing to tell the
            // player about.
            if (status == null && StationCache.IsNotTracked(id.Value)) return;

            text = text
                   + (status == null
                          ? "\n<color=#9a9a9a>Auto-supply: checking...</color>"
                          : "\n" + Describe(status) + "\n<color=#9a9a9a>" + Hints(status) + "</color>");
        }

        internal static string Describe(StationStatus s)
        {
            // The behaviour a player flips, up front and loud.
            if (!StationLogic.EffectivelyOn(s))
                return "<color=#ff7a7a>Auto-supply OFF</color>";

            // When the station is on, hand-fed halves and any reason follow on the same line as
            // the ON.
            var sb = new StringBuilder();
            sb.Append("<color=#8fd48f>Auto-supply ON</color>");

            // A half switched by hand is fed by the player instead. Say so, or the player
            // assumes the mod has suddenly stopped working for no reason.
            if (StationLogic.HasFuelHalf(s.Kind) && !s.FuelOn)
                sb.Append("  <color=#e0c060>fuel: by hand</color>");
            if (StationLogic.HasOreHalf(s.Kind) && !s.OreOn)
                sb.Append("  <color=#e0c060>").Append(StationText.OreWord(s.Kind)).Append(": by hand</color>");

            string why = StationText.Reason(s);
            if (why.Length > 0)
                sb.Append("  <color=#b5b5b5>").Append(why).Append("</color>");

            return sb.ToString();
        }

        // The rebindable keys - shown, because nothing else tells a player what to press.
        private static string Hints(StationStatus s)
        {
            // The station key is always listed; fuel and ore keys appear only for halves the
            // station has.
            var sb = new StringBuilder();
            sb.Append('[').Append(Name(GallanexConfig.ToggleStationKey.Value)).Append("] switch");
            if (StationLogic.HasFuelHalf(s.Kind))
                sb.Append("  [").Append(Name(GallanexConfig.ToggleFuelKey.Value)).Append("] fuel");
            if (StationLogic.HasOreHalf(s.Kind))
                sb.Append("  [").Append(Name(GallanexConfig.ToggleOreKey.Value)).Append("] ").Append(StationText.OreWord(s.Kind));
            return sb.ToString();
        }

        private static string Name(BepInEx.Configuration.KeyboardShortcut shortcut)
        {
            return Hotkeys.Describe(shortcut);
        }
    }
}
