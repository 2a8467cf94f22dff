/*
 * Runs the area production panel. Tick, called every frame, opens and closes it on the hotkey and
 * polls the server every two seconds for stations within Radius. OnGUI draws a header, one row per
 * station and a footer. Replies land in _rows and in StationCache, and rows are drawn from the
 * cached copy when there is one, so a change made with the hover keys shows here too. Toggle and
 * Area send changes, write the returned statuses back through Apply and pull the next poll
 * forward.
 */
using System;
using System.Collections.Generic;
using Gallanex.Link;
using Gallanex.UI;
using GallanexLink;
using SharedUI;
using UnityEngine;

namespace Gallanex.Production
{
    //
    // One panel for the whole area.
    //
    // Opens on the production key and shows every station the server reports within the
    // panel radius of the player.
    //
    // A per-station row can be switched once the player is within reach of it, and the buttons
    // at the top switch everything in range off and on in one go. A station past that walking
    // reach is still listed, just not switchable from its row.
    //
    // Nothing in this file knows what a data entry means - the reads go through StationText and the
    // writes through StationLogic.
    //
    internal static class ProductionPanel
    {
        /// <summary>
        /// Focus key for PanelKit.Claim; Tick claims it while the panel is open, and Close releases
        /// it.
        /// </summary>
        private const string FocusId = "Gallanex.ProductionPanel";
        private const float PollSeconds = 2f;
        private const float DefaultStationRange = 12f;

        private static bool _open;
        private static Rect _rect;
        private static Vector2 _scroll;
        private static float _nextPoll;
        // One ask at a time: Tick runs every frame, so the guard has to sit here.
        private static bool _asking;
        // Numbers each poll, so a reply to a poll from before a Close and Open is left alone.
        private static int _poll;
        /// <summary>
        /// Stays false until the first successful reply after Open, so the header says it is still
        /// asking instead of reporting zero stations.
        /// </summary>
        private static bool _answered;
        private static List<StationStatus> _rows = new List<StationStatus>();

        /// <summary>
        /// Display names keyed by prefab name, filled by NameOf and emptied only by Clear.
        /// </summary>
        private static readonly Dictionary<string, string> Names = new Dictionary<string, string>();
        private static string _note = "";
        /// <summary>
        /// The note replaces the footer hint until Time.unscaledTime passes this.
        /// </summary>
        private static float _noteUntil;

        public static bool IsOpen { get { return _open; } }

        /// <summary>
        /// Resets per-open state. A _nextPoll of zero makes the next Tick poll at once, and the
        /// empty _rect makes OnGUI recentre the window.
        /// </summary>
        public static void Open()
        {
            _open = true;
            _scroll = Vector2.zero;
            _rows = new List<StationStatus>();
            _answered = false;
            _note = "";
            _nextPoll = 0f;
            _rect = new Rect();
        }

        public static void Close()
        {
            _open = false;
            // Clearing _asking lets a later Open poll straight away instead of waiting on a reply
            // from before.
            _asking = false;
            PanelKit.Claim(FocusId, false);
        }

        /// <summary>
        /// Closes the panel and forgets both rows and cached names, so nothing from before carries
        /// over.
        /// </summary>
        public static void Clear()
        {
            if (_open) Close();
            _rows = new List<StationStatus>();
            Names.Clear();
        }

        public static void Tick()
        {
            var player = Player.m_localPlayer;
            // The panel works only when PanelKit is available, the server offers the production
            // feature, the option is on, and the local player exists and is alive.
            bool usable = PanelKit.Available
                          && LinkClient.Has(Feature.Production)
                          && GallanexConfig.ProductionEnabled.Value
                          && player != null
                          && !player.IsDead();

            // Closing is checked first, so opening a game window or dying shuts the panel in the
            // same frame.
            if (_open && (!usable || PanelKit.VanillaUiOpen())) Close();

            // The key always closes an open panel. Opening also needs player.TakeInput and no game
            // window open.
            if (usable && Hotkeys.IsDownExact(GallanexConfig.ProductionPanelKey.Value))
            {
                if (_open) Close();
                else if (player.TakeInput() && !PanelKit.VanillaUiOpen()) Open();
            }

            // Polls only while open, with no request outstanding and the interval passed.
            if (_open && !_asking && Time.unscaledTime >= _nextPoll) Poll();

            // Claimed every frame with the current state, so every way of closing releases focus.
            PanelKit.Claim(FocusId, _open);
        }

        // The radius the player is choosing, capped at what the server said it hears.
        private static float Radius()
        {
            // Example: a configured 50 against a server maximum of 32 gives 32; when the server
            // sent no maximum, 32 is assumed.
            return Mathf.Min(GallanexConfig.PanelRadius.Value,
                             LinkClient.Params.GetF32(ParamKey.AreaRadiusMax, 32f));
        }

        private static void Poll()
        {
            // The interval counts from when the request goes out, not from the reply; Toggle, Area
            // and a failed start overwrite it with something sooner.
            _nextPoll = Time.unscaledTime + PollSeconds;
            var req = new QueryStationsReq { Mode = (byte)StationSelect.InArea, Radius = Radius() };
            int poll = ++_poll;
            // A false result means nothing was sent, so _asking stays false and no callback will
            // come.
            _asking = LinkClient.Request(
                Op.QueryStations,
                req.Write,
                (status, body) =>
                {
                    if (poll != _poll) return;
                    _asking = false;
                    // A reply that arrives after the panel has closed is dropped without touching
                    // the rows.
                    if (!_open) return;
                    if (status != Status.Ok || body == null)
                    {
                        Note("Could not refresh: " + StationText.Why(status));
                        return;
                    }
                    // The whole list replaces _rows, so a station that left the radius disappears.
                    // Each status is also cached for the hover line and the key controls.
                    var list = StationStatus.ReadList(body);
                    foreach (var s in list) StationCache.Put(s);
                    _rows = list;
                    _answered = true;
                },
                null);
            // Could not even start: ask again soon rather than a full
            // interval from now, which would otherwise leave the panel blank for seconds.
            if (!_asking) _nextPoll = Time.unscaledTime + 0.5f;
        }

        private static void Note(string text)
        {
            _note = text;
            _noteUntil = Time.unscaledTime + 4f;
        }

        // --- actions -----------------------------------------------------------------

        private static void Toggle(StationStatus s, StationFlags key)
        {
            // Decide works from the cached status when there is one, which is the copy the row was
            // drawn from, and falls back to the row itself.
            var cached = StationCache.Get(s.Id) ?? s;
            var req = StationLogic.Decide(s.Id, key, cached);
            bool sent = LinkClient.Request(
                Op.SetStationPrefs,
                req.Write,
                (status, body) =>
                {
                    if (status == Status.Ok && body != null)
                    {
                        foreach (var t in StationStatus.ReadList(body)) Apply(t);
                        // The reply carries the station's new settings; the re-poll 0.3 seconds
                        // later brings the rest of the list in line.
                        _nextPoll = Time.unscaledTime + 0.3f;
                    }
                    else Note(NameOf(s) + ": " + StationText.Why(status));
                },
                null);
            // Nothing was sent, so no callback will run, and only the note tells the player.
            if (!sent) Note("One moment, then try again");
        }

        private static void Area(AreaAction action)
        {
            // Uses the panel's Radius, so the buttons act on the same area the list shows.
            var req = new SetStationsInAreaReq { Action = action, Radius = Radius() };
            bool sent = LinkClient.Request(
                Op.SetStationsInArea,
                req.Write,
                (status, body) =>
                {
                    if (status != Status.Ok || body == null)
                    {
                        Note("Area switch: " + StationText.Why(status));
                        return;
                    }
                    var list = StationStatus.ReadList(body);
                    foreach (var s in list) Apply(s);
                    // AllOff and KilnsOff count as off, and every other action as on. Example:
                    // three statuses returned for AllOff give "3 station(s) switched off"; an
                    // empty list means nothing needed it.
                    bool off = action == AreaAction.AllOff || action == AreaAction.KilnsOff;
                    Note(list.Count == 0
                             ? "Nothing needed switching"
                             : list.Count + " station(s) switched " + (off ? "off" : "on"));
                    _nextPoll = Time.unscaledTime + 0.3f;
                },
                null);
            if (!sent) Note("One moment, then try again");
        }

        private static void Apply(StationStatus s)
        {
            // A status with no matching row is only cached. A matching row is replaced in place,
            // so the list order stays.
            StationCache.Put(s);
            for (int i = 0; i < _rows.Count; i++)
                if (_rows[i].Id == s.Id) { _rows[i] = s; return; }
        }

        // --- drawing -----------------------------------------------------------------

        public static void OnGUI()
        {
            if (!_open) return;
            var player = Player.m_localPlayer;
            if (player == null) return;

            PanelKit.Begin();
            Rect size = PanelKit.Centred(900f, 640f);
            // The window is recentred only when the target size changes, such as after a screen or
            // scale change, or after Open zeroes _rect.
            if (!Mathf.Approximately(_rect.width, size.width)
                || !Mathf.Approximately(_rect.height, size.height)) _rect = size;

            GiltFrameTheme.DrawWindow(_rect, "Production");
            GUILayout.BeginArea(GiltFrameTheme.Body(_rect));
            GUILayout.BeginVertical();

            DrawHeader();
            GUILayout.Space(GiltFrameTheme.S(6));

            _scroll = GUILayout.BeginScrollView(_scroll, GUILayout.ExpandHeight(true));
            DrawRows(player);
            GUILayout.EndScrollView();

            GUILayout.EndVertical();
            GUILayout.EndArea();

            // A note less than four seconds old takes the footer line; otherwise the footer shows
            // how to close the panel.
            string line = Time.unscaledTime < _noteUntil
                              ? _note
                              : Hotkeys.Describe(GallanexConfig.ProductionPanelKey.Value)
                                + " or Esc closes. Hover a button for help.";
            GUI.Label(GiltFrameTheme.FooterLine(_rect), line, GiltFrameTheme.Footer);
            PanelKit.DrawTooltip(_rect);
        }

        private static void DrawHeader()
        {
            int total, on, off, needs;
            // StationText.Count fills the four totals shown in the header.
            StationText.Count(_rows, out total, out on, out off, out needs);

            // Three cases: no reply yet since Open, a reply with no stations, or the totals. The
            // "need something" and "off" parts are left out when they are zero.
            GUILayout.Label(!_answered
                                ? PanelKit.Muted("Asking the server...")
                                : total == 0
                                    ? PanelKit.Muted("No fireplace, smelter or kiln within "
                                                     + Radius().ToString("0") + " m")
                                    : total + " within " + Radius().ToString("0") + " m:  "
                                      + PanelKit.On(on + " running")
                                      + (needs > 0 ? "   " + PanelKit.Warn(needs + " need something") : "")
                                      + (off > 0 ? "   " + PanelKit.Off(off + " off") : ""),
                            GiltFrameTheme.Value);
            GUILayout.Space(GiltFrameTheme.S(4));

            GUILayout.BeginHorizontal();
            if (AreaButton("All off", "Switch the auto-supply OFF for every station in the list (each keeps any fuel or ore choice you made).")) Area(AreaAction.AllOff);
            if (AreaButton("All on", "Switch the auto-supply back ON for every station in the list. Like the /thumbsup emote this also resets any fuel/ore-by-hand choices to automatic.")) Area(AreaAction.AllOn);
            if (AreaButton("Kilns off", "Switch the auto-supply off for the charcoal kilns only.")) Area(AreaAction.KilnsOff);
            if (AreaButton("Kilns on", "Switch the auto-supply back on for the charcoal kilns only.")) Area(AreaAction.KilnsOn);
            GUILayout.FlexibleSpace();
            // Zero makes the next Tick poll, unless a request is still outstanding.
            if (AreaButton("Refresh", "Ask the server again now. The list also refreshes by itself every couple of seconds.")) _nextPoll = 0f;
            GUILayout.EndHorizontal();
        }

        private static bool AreaButton(string label, string tooltip)
        {
            return GUILayout.Button(new GUIContent(label, tooltip), GiltFrameTheme.Button,
                                    GUILayout.Width(GiltFrameTheme.S(104f)));
        }

        private static void DrawRows(Player player)
        {
            if (_rows.Count == 0) return;

            // Reach comes from the server, or 12 m when it sent none, and one extra metre is
            // allowed. Example: with 12 m, a station at 12.8 m is switchable and one at 13.2 m is
            // not.
            float range = LinkClient.Params.GetF32(ParamKey.StationRange, DefaultStationRange);
            var here = player.transform.position;

            foreach (var s in _rows)
            {
                // Drawn from the cache, which Toggle replies and the hover keys update between
                // polls.
                var cached = StationCache.Get(s.Id) ?? s;
                float dist = Vector3.Distance(here, new Vector3(cached.X, cached.Y, cached.Z));
                DrawRow(cached, dist, dist <= range + 1f, range);
            }
        }

        private static void DrawRow(StationStatus s, float distance, bool near, float range)
        {
            GUILayout.BeginHorizontal(GUILayout.Height(GiltFrameTheme.S(30)));
            GUILayout.Label(NameOf(s), GiltFrameTheme.Value, GUILayout.Width(GiltFrameTheme.S(170)));
            GUILayout.Label(distance.ToString("0") + " m", PanelKit.Cell, GUILayout.Width(GiltFrameTheme.S(54)));
            GUILayout.Label(StatusText(s, near), PanelKit.Cell, GUILayout.ExpandWidth(true));

            // Greys out only this row's switches. It is restored to true below so later rows and
            // the footer stay usable.
            GUI.enabled = near;
            float w = SwitchWidth();
            // One row of ON/OFF switches, usable only when the station is within reach.
            if (Switch("Station", s.Enabled, "Switch this station's whole auto-supply on or off (the same switch as the H key and the /nonono and /thumbsup emotes).", w))
                Toggle(s, StationFlags.Enabled);
            if (StationLogic.HasFuelHalf(s.Kind))
            {
                if (Switch("Fuel", s.FuelOn, "Let the server feed this station's fuel, or feed it yourself.", w))
                    Toggle(s, StationFlags.FuelOn);
            }
            else GUILayout.Space(w + 4f);     // no fuel switch; hold the space so the columns line up

            if (StationLogic.HasOreHalf(s.Kind))
            {
                // Kilns are fed wood and other ore-half stations ore; the word appears in both the
                // label and the tooltip.
                string noun = s.Kind == StationKind.Kiln ? "Wood" : "Ore";
                if (Switch(noun, s.OreOn, "Let the server feed this station's " + noun.ToLowerInvariant() + ", or feed it yourself.", w))
                    Toggle(s, StationFlags.OreOn);
            }
            else GUILayout.Space(w + 4f);
            GUI.enabled = true;
            GUILayout.EndHorizontal();
        }

        // --- the ON/OFF switches -----------------------------------------------------

        // Wide enough for "Station  OFF" in the player's own scaled font, with margin.
        private static float SwitchWidth()
        {
            // Measured with the button style itself so the widest label fits. Example: if S
            // returns its argument, a label measuring 80 gives 88, and the 96 floor wins.
            float longest = GiltFrameTheme.Button
                                .CalcSize(new GUIContent("Station  OFF")).x
                            + GiltFrameTheme.S(8f);
            return Mathf.Max(GiltFrameTheme.S(96f), longest);
        }

        private static bool Switch(string label, bool on, string tooltip, float width)
        {
            return GUILayout.Button(
                new GUIContent(label + "  " + (on ? PanelKit.On("ON") : PanelKit.Off("OFF")), tooltip),
                GiltFrameTheme.Button, GUILayout.Width(width));
        }

        private static string StatusText(StationStatus s, bool near)
        {
            string text;
            // Off shows only OFF. Needing attention shows ON with the reason in warning colour.
            // Otherwise it shows ON with any reason muted.
            switch (StationText.HealthOf(s))
            {
                case StationText.Health.Off:
                    text = PanelKit.Off("OFF");
                    break;
                case StationText.Health.NeedsAttention:
                    text = PanelKit.Warn("ON  " + StationText.Reason(s));
                    break;
                default:
                    var reason = StationText.Reason(s);
                    text = PanelKit.On("ON") + (reason.Length > 0 ? "  " + PanelKit.Muted(reason) : "");
                    break;
            }

            // Halves switched to hand feeding, and the walk-closer hint for far stations, are
            // added after the health text.
            string manual = StationText.ByHand(s);
            if (manual.Length > 0) text = text + "  " + PanelKit.Warn(manual);
            if (!near) text = text + "  " + PanelKit.Muted("(walk closer to switch)");
            return text;
        }

        private static string NameOf(StationStatus s)
        {
            string cached;
            // On the first lookup, asks ZNetScene for the prefab's Piece and localises its name.
            // When there is no prefab or name, the raw prefab name is kept.
            if (Names.TryGetValue(s.Prefab, out cached)) return cached;

            // Prefab names are stable asset facts, so caching them for the session is safe.
            string text = s.Prefab;
            var prefab = ZNetScene.instance != null ? ZNetScene.instance.GetPrefab(s.Prefab) : null;
            var piece = prefab != null ? prefab.GetComponent<Piece>() : null;
            if (piece != null && !string.IsNullOrEmpty(piece.m_name))
                text = Localization.instance.Localize(piece.m_name);

            Names[s.Prefab] = text;
            return text;
        }
    }
}
