/*
 * Gives the mod's IMGUI panels their shared drawing helpers. Begin asks GiltFrameTheme to build
 * its styles, and Ensure derives the cell, wrap and tooltip styles from the theme's current base
 * style, rebuilding them whenever that style object changes. The remaining members wrap text in
 * colour tags, place tooltips and centred windows, and register a panel's cursor and input claim
 * with UIFocus. Cell and Wrap call Ensure themselves, so they are usable even before Begin.
 */
using SharedUI;
using UnityEngine;

namespace Gallanex.UI
{
    /// <summary>
    /// The client-side panels' view of the shared kit: one frame style for the whole mod, the cell and
    /// wrapping styles (rebuilt when the frame's style changes), the tooltip, and a cursor and
    /// game-input claim. Drawing only: nothing here touches a game panel or a game method.
    /// </summary>
    internal static class PanelKit
    {
        /// <summary>Set at startup; when false the panels never build.</summary>
        public static bool Available;

        /// <summary>
        /// Derived from GiltFrameTheme.Value and rebuilt together with _wrap and _tooltip whenever
        /// _builtFrom no longer matches.
        /// </summary>
        private static GUIStyle _cell;

        /// <summary>Left-aligned, clipped: the kit's cell with its font size but no padding.</summary>
        public static GUIStyle Cell
        {
            get
            {
                Ensure();
                return _cell;
            }
        }

        private static GUIStyle _wrap;

        /// <summary>Left-aligned, wrapping.</summary>
        public static GUIStyle Wrap
        {
            get
            {
                Ensure();
                return _wrap;
            }
        }

        /// <summary>Call once at the top of OnGUI: has the frame style and its styles ready.</summary>
        public static void Begin()
        {
            // The scale comes from the player's PanelScale setting. Ensure runs afterwards so the
            // derived styles follow any base style the theme has just rebuilt.
            GiltFrameTheme.EnsureBuilt(GiltFrameTheme.Gold, GallanexConfig.PanelScale.Value,
                0, 0);
            Ensure();
        }

        private static void Ensure()
        {
            // Compared by reference: a theme rebuild that produces a new style object makes all
            // three derived styles stale.
            if (_cell != null && _builtFrom == GiltFrameTheme.Value) return;
            _builtFrom = GiltFrameTheme.Value;
            _cell = new GUIStyle(GiltFrameTheme.Value)
            {
                fontStyle = FontStyle.Normal,
                alignment = TextAnchor.MiddleLeft,
                clipping = TextClipping.Clip
            };
            _wrap = new GUIStyle(GiltFrameTheme.Value)
            {
                fontStyle = FontStyle.Normal,
                alignment = TextAnchor.UpperLeft,
                wordWrap = true,
                clipping = TextClipping.Overflow
            };
            // The tooltip is a dark plate in the frame's colours, so it reads as part of the window
            // rather than a system pop-up.
            if (_tooltipBackground == null)
            {
                // The 1x1 texture is made once and kept across style rebuilds. HideAndDontSave
                // keeps it out of the scene hierarchy and out of Unity's unused-asset unloading.
                _tooltipBackground = new Texture2D(1, 1) { hideFlags = HideFlags.HideAndDontSave };
                _tooltipBackground.SetPixel(0, 0, new Color(0.10f, 0.08f, 0.05f, 0.97f));
                _tooltipBackground.Apply();
            }
            // Unlike its background, this style is rebuilt every time, and it is based on the
            // theme's Note style rather than Value.
            _tooltip = new GUIStyle(GiltFrameTheme.Note)
            {
                wordWrap = true,
                alignment = TextAnchor.UpperLeft,
                padding = new RectOffset(9, 9, 7, 7),
                normal = { background = _tooltipBackground, textColor = new Color(0.92f, 0.87f, 0.74f) }
            };
        }

        private static GUIStyle _tooltip;
        private static Texture2D _tooltipBackground;
        /// <summary>
        /// The base style the derived styles were last built from, null until the first Ensure.
        /// </summary>
        private static GUIStyle _builtFrom;

        /// <summary>
        /// Claim (or release) the cursor, and mute game input, for one panel.
        /// Call from Tick with the panel's current open state.
        /// </summary>
        public static void Claim(string windowId, bool open)
        {
            // Called every tick with the current state, so closing a panel releases both claims on
            // the next Tick.
            UIFocus.SetWantsCursor(windowId, open);
            UIFocus.SetBlocksGameInput(windowId, open);
        }

        /// <summary>A label fragment in one of the kit's state colours: green on, red off, grey muted.</summary>
        public static string Tint(string text, string hex)
        {
            return "<color=" + hex + ">" + text + "</color>";
        }

        public static string On(string text)
        {
            return Tint(text, "#87D278");
        }

        public static string Off(string text)
        {
            return Tint(text, "#E0736B");
        }

        public static string Muted(string text)
        {
            return Tint(text, "#9A9182");
        }

        public static string Warn(string text)
        {
            return Tint(text, "#E0C060");
        }

        /// <summary>Draw the tooltip box on top, kept inside the given bounds.</summary>
        public static void DrawTooltip(Rect bounds)
        {
            string tip = GUI.tooltip;
            if (string.IsNullOrEmpty(tip) || _tooltip == null) return;
            var content = new GUIContent(tip);
            // The width is the lesser of GiltFrameTheme.S(300f) and the bounds width less 24.
            float w = Mathf.Min(GiltFrameTheme.S(300f), bounds.width - 24f);
            float h = _tooltip.CalcHeight(content, w);
            Vector2 m = Event.current.mousePosition;
            // The tooltip is placed below and right of the mouse. If it would pass the right edge,
            // it shifts left just far enough to stay 8 inside; if it would pass the bottom, it
            // moves above the mouse. Example: with bounds from 0 to 800, w 300 and mouse x 700,
            // r.x starts at 716 and xMax at 1016, which is past 792, so r.x becomes max(8, 492) =
            // 492.
            var r = new Rect(m.x + 16f, m.y + 22f, w, h);
            if (r.xMax > bounds.xMax - 8f) r.x = Mathf.Max(bounds.x + 8f, bounds.xMax - 8f - w);
            if (r.yMax > bounds.yMax - 8f) r.y = Mathf.Max(bounds.y + 8f, m.y - h - 8f);
            GUI.Label(r, content, _tooltip);
        }

        /// <summary>Centre a window of the wanted size on the screen, shrunk to fit on small displays.</summary>
        public static Rect Centred(float wantedWidth, float wantedHeight)
        {
            // Each side is capped at the screen size less 40, so a capped window sits exactly 20
            // from both edges.
            float w = Mathf.Min(GiltFrameTheme.S(wantedWidth), Screen.width - 40f);
            float h = Mathf.Min(GiltFrameTheme.S(wantedHeight), Screen.height - 40f);
            return new Rect((Screen.width - w) * 0.5f, (Screen.height - h) * 0.5f, w, h);
        }

        /// <summary>
        /// Whether the game's own interface is open and taking every click: two cursoring windows fight
        /// over control, and a console typed into must not be stepped on.
        /// </summary>
        public static bool VanillaUiOpen()
        {
            // ReportedStatsClient checks this before asking for consent, and ConsentWindow checks
            // it every tick to close itself.
            return InventoryGui.IsVisible() || Menu.IsVisible() || Minimap.IsOpen() || StoreGui.IsVisible()
                                            || TextInput.IsVisible() || Console.IsVisible();
        }
    }
}
