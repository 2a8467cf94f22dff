/*
 * Shows and edits one chest's ground-collection settings, which the server stores. Tick runs every
 * frame: it closes the window when the player dies, the chest goes, or the game's own UI opens
 * after the first few frames. The hotkey toggles the window, and TryOpen picks the chest and calls
 * Query to fetch its settings. Every edit goes through Set, which sends only the fields it changes
 * and then shows the copy the server sends back. All state is static and covers one chest at a
 * time, and any reply whose captured chest id no longer matches _id is dropped.
 */
using System.Collections.Generic;
using Gallanex.Link;
using Gallanex.UI;
using Gallanex.Vacuum;
using GallanexLink;
using SharedUI;
using UnityEngine;

namespace Gallanex.Containers;

internal static class ChestSettings
{
    private const string FocusId = "Gallanex.ChestSettings";
    /// <summary>
    /// Number of frames after opening during which an open game UI does not close this window;
    /// after that, Tick closes it as soon as PanelKit.VanillaUiOpen is true.
    /// </summary>
    private const int GraceFrames = 5;

    public static bool IsOpen => _open;

    /// <summary>
    /// The chest's name, localized once in TryOpen and shown under the window title.
    /// </summary>
    private static string _title = "";
    private static bool _open;
    /// <summary>
    /// Set in TryOpen from Time.frameCount; Tick compares against it to apply GraceFrames.
    /// </summary>
    private static int _openedFrame;
    private static Rect _rect;

    private static Container _target;
    /// <summary>
    /// The chest being shown; each reply callback captures the id it asked about and ignores itself
    /// when that no longer equals this.
    /// </summary>
    private static ZdoRef _id;
    /// <summary>
    /// Null until the server answers; while null, OnGUI draws the asking or retry view instead of
    /// the controls.
    /// </summary>
    private static ContainerPrefsMsg _prefs;
    /// <summary>
    /// Taken from the server's answer; when false the controls are drawn but disabled, and Set
    /// returns without sending.
    /// </summary>
    private static bool _canEdit;
    /// <summary>
    /// True while a Query or Set request is in flight; it blocks Set and OnChanged and disables the
    /// controls.
    /// </summary>
    private static bool _busy;
    private static string _status = "";
    /// <summary>
    /// The unscaled time until which the footer shows _status in place of the hotkey hint.
    /// </summary>
    private static float _statusUntil;
    private static Vector2 _scroll;

    private static VacuumFlag ServerFlags => VacuumFeedback.ServerFlags;

    /// <summary>
    /// All four must hold: the panel kit is usable, the link reports the VacuumCoop feature, the
    /// local config has it on, and the server's flags include Prefs. Tick closes an open window as
    /// soon as any of them fails.
    /// </summary>
    public static bool Available() =>
        PanelKit.Available
        && LinkClient.Has(Feature.VacuumCoop)
        && GallanexConfig.VacuumCooperation.Value
        && (ServerFlags & VacuumFlag.Prefs) != 0;

    public static void Clear()
    {
        // Calls Close only when the window is open, so a closed window does not release the focus
        // claim again.
        if (_open) Close();
    }

    public static void Close()
    {
        _open = false;
        _target = null;
        _prefs = null;
        _busy = false;
        // Releases the input focus that Tick claims under FocusId while the window is open.
        PanelKit.Claim(FocusId, false);
    }

    public static void Tick()
    {
        Player player = Player.m_localPlayer;
        // The hotkey works only while this holds, and an open window is closed when it stops
        // holding.
        bool ok = Available() && player != null && !player.IsDead();

        if (_open)
        {
            // Dying, losing the chest, or the game's own UI opening after the first few
            // frames closes the window.
            if (!ok || _target == null || (Time.frameCount - _openedFrame > GraceFrames && PanelKit.VanillaUiOpen()))
                Close();
        }

        // The exact-match hotkey toggles the window: pressing it with the window open closes it
        // instead of reopening.
        if (ok && Hotkeys.IsDownExact(GallanexConfig.ChestSettingsKey.Value))
        {
            if (_open) Close();
            else TryOpen(player);
        }

        // Re-sent every frame with the current state, so the claim follows _open even when Close
        // or TryOpen changed it earlier in this frame.
        PanelKit.Claim(FocusId, _open);
    }

    private static void TryOpen(Player player)
    {
        // The open chest's window first: the hotkey over it reads and sets that chest.
        InventoryGui gui = InventoryGui.instance;
        Container container = null;
        bool openInGui = false;
        // The chest window already open in the game's inventory wins over whatever the player is
        // hovering.
        if (gui != null && InventoryGui.IsVisible() && gui.IsContainerOpen())
        {
            container = gui.m_currentContainer;
            openInGui = true;
        }
        else if (!PanelKit.VanillaUiOpen() && player.TakeInput())
        {
            // Otherwise the chest the player is hovering.
            GameObject hover = player.GetHoverObject();
            // GetComponentInParent still finds the chest when the hovered object is a child of it.
            container = hover != null ? hover.GetComponentInParent<Container>() : null;
        }

        if (container == null) return;
        // Only chests the server sizes are offered; IsListed means ContainerSpecs has a row count
        // above 0 for the chest's prefab. Others get a toast and no window.
        if (!ContainerSpecs.IsListed(container))
        {
            Toasts.Show("The server does not manage this container's vacuum");
            return;
        }

        // When m_rootObjectOverride is set, the network view lives on that object rather than on
        // the container itself, the same lookup ContainerSpecs and OpenWatch use.
        ZNetView nview = container.m_rootObjectOverride != null ? container.m_rootObjectOverride.GetComponent<ZNetView>() : container.GetComponent<ZNetView>();
        ZdoRef? id = Production.StationHover.IdOf(nview);
        // Without an id no request can name the chest, so nothing opens.
        if (id == null) return;

        // The game's chest window is hidden so only this window shows for that chest.
        if (openInGui) gui.Hide();

        _open = true;
        _openedFrame = Time.frameCount;
        // A default rect has zero size, so the next OnGUI recomputes it from the centred size.
        _rect = default;
        _target = container;
        _id = id.Value;
        _title = Localization.instance.Localize(container.m_name);
        // Every per-chest field is reset, so nothing from a previously shown chest appears while
        // the new answer is awaited.
        _prefs = null;
        _canEdit = false;
        _busy = false;
        _status = "";
        _scroll = Vector2.zero;

        Query();
    }

    private static void Query()
    {
        QueryContainerPrefsReq req = new QueryContainerPrefsReq { Id = _id };
        // Captured so the callback can tell whether the window still shows this chest when the
        // reply arrives.
        ZdoRef asked = _id;
        // LinkClient.Request returns whether the request went out; _busy takes that value, so a
        // request that did not go out leaves the window idle.
        _busy = LinkClient.Request(Op.QueryContainerPrefs, req.Write, (status, body) =>
        {
            // A reply after closing, or after another chest was opened, is dropped and leaves
            // _busy as the newer state set it.
            if (!_open || asked != _id) return;
            _busy = false;
            if (status == Status.Ok && body != null)
            {
                ContainerPrefsView view = ContainerPrefsView.Read(body);
                _prefs = view.Prefs;
                _canEdit = view.CanEdit;
                _status = "";
            }
            else
            {
                // On failure _prefs keeps its old value, null on the first ask, so OnGUI keeps
                // offering Try again with this reason.
                Say(Why(status));
            }
        });
        // The request could not be sent, so the player is told to wait and retry.
        if (!_busy) Say("One moment, then try again");
    }

    // ---------- editing ----------

    private static void Set(PrefsField mask, ContainerPrefsMsg change)
    {
        // Ignored while another request runs, when the server said this player may not edit, or
        // after closing; a double click therefore sends only once.
        if (_busy || !_canEdit || !_open) return;
        // Mask names the fields this change carries; the other fields of change stay at their
        // defaults.
        SetContainerPrefsReq req = new SetContainerPrefsReq { Id = _id, Mask = mask, Prefs = change };
        ZdoRef asked = _id;
        _busy = LinkClient.Request(Op.SetContainerPrefs, req.Write, (status, body) =>
        {
            if (!_open || asked != _id) return;
            _busy = false;
            if (status == Status.Ok && body != null)
            {
                // The server's reply replaces local state, so the window shows what was stored and
                // not what was asked for.
                _prefs = ContainerPrefsMsg.Read(body);
                Say("Saved");
            }
            else
            {
                Say(Why(status));
            }
        });
        if (!_busy) Say("One moment, then try again");
    }

    // When someone, maybe us on another path, changed the same chest.
    public static void OnChanged(ContainerPrefsChangedMsg changed)
    {
        // Skipped while our own request is in flight, since that request's reply sets _prefs
        // itself; a change for a different chest is also ignored.
        if (!_open || _busy || changed.Id != _id) return;
        _prefs = changed.Prefs;
        Say("Changed by someone else");
    }

    private static void Say(string text)
    {
        _status = text;
        // The message stays in the footer for 4 seconds of unscaled time.
        _statusUntil = Time.unscaledTime + 4f;
    }

    /// <summary>
    /// Turns a failure status into text for the player; any status not listed falls to the default
    /// and shows its name.
    /// </summary>
    private static string Why(Status status)
    {
        switch (status)
        {
            case Status.Denied: return "This chest is private or inside a ward you are not on";
            case Status.OutOfRange: return "Too far from the chest";
            case Status.NotFound:   return "The server does not manage this chest";
            case Status.BadRequest: return "The server refused those settings";
            case Status.Disabled:   return "Chest settings are off on this server";
            case Status.RateLimited: return "Slow down a moment";
            case LinkClient.TimedOut: return "The server did not answer";
            default:                return "Request failed (" + status + ")";
        }
    }

    // ---------- the window ----------

    public static void OnGUI()
    {
        if (!_open) return;
        PanelKit.Begin();

        // The first frame always takes the wanted rect, because _rect starts with zero size; after
        // that it is replaced only when the wanted size changes.
        Rect wanted = PanelKit.Centred(600f, 600f);
        if (!Mathf.Approximately(_rect.width, wanted.width) || !Mathf.Approximately(_rect.height, wanted.height))
            _rect = wanted;

        GiltFrameTheme.DrawWindow(_rect, "Chest settings");
        GUILayout.BeginArea(GiltFrameTheme.Body(_rect));
        GUILayout.BeginVertical();

        GUILayout.Label(_title, GiltFrameTheme.SubTitle);
        GUILayout.Space(GiltFrameTheme.S(6f));

        // Read once, so the whole frame draws from the same settings object.
        ContainerPrefsMsg prefs = _prefs;
        if (prefs == null)
        {
            // Nothing shown yet: say so and offer another ask.
            GUILayout.Label(_busy ? PanelKit.Muted("Asking the server...") : PanelKit.Warn(_status.Length > 0 ? _status : "No answer"), GiltFrameTheme.Value);
            GUILayout.Space(GiltFrameTheme.S(8f));
            // Retry is disabled while a request is in flight; the Query it starts sets _busy
            // again.
            GUI.enabled = !_busy;
            if (GUILayout.Button(new GUIContent("Try again", "Ask the server for this chest's settings again."), GiltFrameTheme.Button, GUILayout.Width(GiltFrameTheme.S(140f))))
                Query();
            GUI.enabled = true;
        }
        else
        {
            if (!_canEdit)
            {
                GUILayout.Label(PanelKit.Warn("You can look at this chest's settings but not change them."), GiltFrameTheme.Value);
                GUILayout.Space(GiltFrameTheme.S(4f));
            }
            // The controls are drawn even when they cannot be used, so a read-only player still
            // sees the values; disabled buttons never report clicks.
            GUI.enabled = _canEdit && !_busy;
            DrawControls(prefs);
            GUI.enabled = true;
        }

        GUILayout.EndVertical();
        GUILayout.EndArea();

        // A message from Say wins for its 4 seconds, then the hotkey hint returns.
        string hint = Time.unscaledTime < _statusUntil && _status.Length > 0
            ? _status
            : Hotkeys.Describe(GallanexConfig.ChestSettingsKey.Value) + " or Esc closes. Hover a button for help.";
        GUI.Label(GiltFrameTheme.FooterLine(_rect), hint, GiltFrameTheme.Footer);

        // Whichever button the cursor rests on says what it does.
        PanelKit.DrawTooltip(_rect);
    }

    private static void DrawControls(ContainerPrefsMsg prefs)
    {
        float col = GiltFrameTheme.S(170f);

        // ---- On or off ----
        GUILayout.BeginHorizontal();
        GUILayout.Label("Collect items from the ground", GiltFrameTheme.Value, GUILayout.Width(GiltFrameTheme.S(300f)));
        if (GUILayout.Button(new GUIContent(prefs.VacuumOn ? PanelKit.On("ON") : PanelKit.Off("OFF"),
            "Whether the server's vacuum puts items lying on the ground into this chest. Off: the chest is left alone (everything else the server does for it continues)."),
            GiltFrameTheme.Button, GUILayout.Width(col)))
        {
            // Sends only the VacuumOn field, flipped from the value currently shown.
            Set(PrefsField.Vacuum, new ContainerPrefsMsg { VacuumOn = !prefs.VacuumOn });
        }
        GUILayout.EndHorizontal();

        GUILayout.Space(GiltFrameTheme.S(8f));
        GUILayout.Label("What it collects", GiltFrameTheme.Header);

        ModeButton(prefs, VacuumMode.MatchOnly, "Only what it already holds",
            "The default: an item type is collected only while this chest already holds some of it.");
        ModeButton(prefs, VacuumMode.Filter, "The items listed below",
            "The listed item types are collected even when the chest holds none of them yet.");
        ModeButton(prefs, VacuumMode.CatchAll, "Everything nobody else wants",
            "A sink: takes whatever no matching chest in reach wants or has room for. It always ranks below every chest that matches.");

        GUILayout.Space(GiltFrameTheme.S(8f));
        DrawReach(prefs);

        GUILayout.Space(GiltFrameTheme.S(8f));
        DrawFilter(prefs);
    }

    /// <summary>
    /// Draws one mode choice; pressing the mode already chosen sends nothing.
    /// </summary>
    private static void ModeButton(ContainerPrefsMsg prefs, VacuumMode mode, string label, string tooltip)
    {
        bool chosen = prefs.Mode == mode;
        string text = (chosen ? PanelKit.On("[x]  " + label) : "[   ]  " + label);
        if (GUILayout.Button(new GUIContent(text, tooltip), GiltFrameTheme.Button) && !chosen)
            Set(PrefsField.Mode, new ContainerPrefsMsg { Mode = mode });
    }

    private static void DrawReach(ContainerPrefsMsg prefs)
    {
        // The server's own reach: the most any chest may ask for, and what it asks for by default.
        float serverReach = LinkClient.Params.GetF32(ParamKey.VacuumRadius, 0f);
        // A radius of 0 means the server's reach, and a positive radius is capped by a positive
        // server reach. For example, radius 0 with server 20 shows 20, and radius 12 with server
        // 10 shows 10.
        float shown = prefs.Radius > 0f ? (serverReach > 0f ? Mathf.Min(prefs.Radius, serverReach) : prefs.Radius) : serverReach;
        // When the server reports no reach the label says only "the server's own"; otherwise it
        // shows metres, tagged when the chest uses the default.
        string which = serverReach <= 0f ? "the server's own" : shown.ToString("0") + " m" + (prefs.Radius > 0f ? "" : " (the server's own)");

        GUILayout.BeginHorizontal();
        GUILayout.Label("Reach:  " + which, GiltFrameTheme.Value, GUILayout.Width(GiltFrameTheme.S(300f)));

        bool wasEnabled = GUI.enabled;
        // With no server reach there is no range to step within, so the buttons are disabled; an
        // outer disable from a read-only player or a pending request still applies.
        GUI.enabled = wasEnabled && serverReach > 0f;
        float bW = GiltFrameTheme.S(44f);
        if (GUILayout.Button(new GUIContent("-", "Collect from a smaller distance around this chest (2 metres at a time, never below 2)."), GiltFrameTheme.Button, GUILayout.Width(bW)))
            Set(PrefsField.Radius, new ContainerPrefsMsg { Radius = Mathf.Max(2f, Mathf.Round(shown) - 2f) });
        if (GUILayout.Button(new GUIContent("+", "Collect from a larger distance around this chest, up to the server's own reach."), GiltFrameTheme.Button, GUILayout.Width(bW)))
        {
            // Steps up from the rounded value: with server reach 20, shown 10 sends 12.
            float next = Mathf.Round(shown) + 2f;
            // Reaching or passing the server's reach is stored as 0, the default: with server
            // reach 20, shown 18 gives 20 and sends 0.
            Set(PrefsField.Radius, new ContainerPrefsMsg { Radius = next >= serverReach ? 0f : next });
        }
        if (GUILayout.Button(new GUIContent("Default", "Use the server's own reach for this chest."), GiltFrameTheme.Button, GUILayout.Width(GiltFrameTheme.S(100f))))
            Set(PrefsField.Radius, new ContainerPrefsMsg { Radius = 0f });
        GUI.enabled = wasEnabled;
        GUILayout.EndHorizontal();
    }

    private static void DrawFilter(ContainerPrefsMsg prefs)
    {
        // Largest list size the server allows, 16 when the server sent none; used for the header
        // and by Learn.
        int max = LinkClient.Params.GetU16(ParamKey.PrefsFilterMax, 16);
        GUILayout.Label("Chosen items  (" + prefs.Filter.Count + " of " + max + ")", GiltFrameTheme.Header);

        // What is already on the list: one button takes an item type off it.
        _scroll = GUILayout.BeginScrollView(_scroll, GUILayout.Height(GiltFrameTheme.S(120f)));
        if (prefs.Filter.Count == 0)
            GUILayout.Label(PanelKit.Muted(prefs.Mode == VacuumMode.Filter
                ? "Nothing listed: in this mode the chest collects nothing extra. Use \"Learn from contents\"."
                : "Nothing listed."), PanelKit.Wrap);
        // The removal waits until the list and the scroll view are fully drawn, so the list is not
        // changed mid-layout; at most one row is removed per frame.
        int drop = -1;
        for (int i = 0; i < prefs.Filter.Count; i++)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(Localization.instance.Localize(prefs.Filter[i]), PanelKit.Cell, GUILayout.Width(GiltFrameTheme.S(300f)));
            if (GUILayout.Button(new GUIContent("Remove", "Take this item type off the list."), GiltFrameTheme.Button, GUILayout.Width(GiltFrameTheme.S(100f))))
                drop = i;
            GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();
        if (drop >= 0)
        {
            // A copy, so the list currently shown stays as it is until the server's reply replaces
            // _prefs.
            List<string> kept = new List<string>(prefs.Filter);
            kept.RemoveAt(drop);
            Set(PrefsField.Filter, new ContainerPrefsMsg { Filter = kept });
        }

        GUILayout.Space(GiltFrameTheme.S(6f));

        // Learning the list from what the chest holds now, or emptying it.
        GUILayout.BeginHorizontal();
        if (GUILayout.Button(new GUIContent("Learn from contents", "Make the list the item types this chest holds right now (and switch to 'The items listed below'). The chest keeps collecting them after it runs empty."), GiltFrameTheme.Button, GUILayout.Width(GiltFrameTheme.S(220f))))
        {
            Learn(max);
        }
        if (GUILayout.Button(new GUIContent("Clear list", "Empty the list."), GiltFrameTheme.Button, GUILayout.Width(GiltFrameTheme.S(140f))))
            Set(PrefsField.Filter, new ContainerPrefsMsg { Filter = new List<string>() });
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Collects the distinct item names in the chest, in inventory order, and sends them together
    /// with the Filter mode in one request.
    /// </summary>
    private static void Learn(int max)
    {
        // An inventory that is not there yet means nothing can be learned, so the player is told
        // and nothing is sent.
        Inventory inventory = _target != null ? _target.GetInventory() : null;
        if (inventory == null)
        {
            Say("Gallanex cannot see inside this chest yet");
            return;
        }
        List<string> found = new List<string>();
        foreach (ItemDrop.ItemData item in inventory.GetAllItems())
        {
            string token = item.m_shared.m_name;
            // Only names that start with "$" and are no longer than ServerTokenMaxLength go on the
            // list; others are skipped silently.
            if (!token.StartsWith("$") || token.Length > ServerTokenMaxLength) continue;
            if (found.Contains(token)) continue;
            found.Add(token);
        }
        if (found.Count == 0)
        {
            Say("The chest is empty: nothing to learn");
            return;
        }
        if (found.Count > max)
        {
            // Keeps the first max names: with 20 found and max 16, RemoveRange(16, 4) drops the
            // last four.
            found.RemoveRange(max, found.Count - max);
            Say("Only the first " + max + " item types fit the list");
        }
        // Both bits in the mask, so the mode and the list change in one request.
        Set(PrefsField.Mode | PrefsField.Filter, new ContainerPrefsMsg { Mode = VacuumMode.Filter, Filter = found });
    }

    /// <summary>
    /// Longest item name Learn puts on the list.
    /// </summary>
    private const int ServerTokenMaxLength = 64;
}
