/*
 * Declares every user setting as a BepInEx config entry, and gives the code a way to read and
 * print the keyboard shortcuts among them. Bind must run before anything reads an entry, because
 * each static field is null until Bind assigns it; the plugin calls it first in Awake. The
 * numbered section names ("1 - General", "2 - Production" and so on) make the groups sort in that
 * order in the config file. Hotkeys turns a KeyboardShortcut into a per-frame test that demands
 * exactly the listed modifiers, and into a short label such as "Ctrl+Shift+J".
 */
using BepInEx.Configuration;
using Gallanex.Reporting;
using UnityEngine;

namespace Gallanex
{
    /// <summary>
    /// Every setting, in one place. Config manager users see the descriptions too.
    /// </summary>
    internal static class GallanexConfig
    {
        /// <summary>
        /// The plugin reads Enabled in Awake and again at the top of Update and OnGUI. Switching it
        /// off while the game runs stops the per-frame work, but patches already applied stay in
        /// place.
        /// </summary>
        public static ConfigEntry<bool> Enabled;
        public static ConfigEntry<bool> VerboseLogging;
        public static ConfigEntry<bool> ProductionEnabled;
        public static ConfigEntry<bool> ShowStationStatus;
        public static ConfigEntry<KeyboardShortcut> ToggleStationKey;
        public static ConfigEntry<KeyboardShortcut> ToggleFuelKey;
        public static ConfigEntry<KeyboardShortcut> ToggleOreKey;
        public static ConfigEntry<KeyboardShortcut> AllOffKey;
        public static ConfigEntry<KeyboardShortcut> AllOnKey;
        public static ConfigEntry<float> BulkRadius;
        public static ConfigEntry<bool> FillOnShiftUse;
        public static ConfigEntry<bool> FillFromChests;
        public static ConfigEntry<bool> GrowContainerRows;
        public static ConfigEntry<bool> ReliableOpen;
        public static ConfigEntry<bool> QuickStackEnabled;
        public static ConfigEntry<KeyboardShortcut> QuickStackKey;
        public static ConfigEntry<float> QuickStackRange;
        public static ConfigEntry<bool> QuickStackSkipHotbar;
        public static ConfigEntry<bool> CraftFromChests;
        public static ConfigEntry<bool> BuildFromChests;
        public static ConfigEntry<bool> SaveAfterChestCraft;
        public static ConfigEntry<KeyboardShortcut> ProductionPanelKey;
        public static ConfigEntry<float> PanelRadius;
        public static ConfigEntry<float> PanelScale;
        public static ConfigEntry<bool> VacuumCooperation;
        public static ConfigEntry<bool> VacuumNudge;
        public static ConfigEntry<bool> VacuumToasts;
        public static ConfigEntry<KeyboardShortcut> ChestSettingsKey;
        /// <summary>
        /// Awake switches reported stats off only when this is Never and ReportedStatsSent is
        /// empty. Ask is also one of the three settings that make Awake try the UI focus patch
        /// group the panels need.
        /// </summary>
        public static ConfigEntry<ShareMode> ShareStats;
        /// <summary>
        /// Both sharing records are plain strings in the config file, so they survive restarts.
        /// Each defaults to empty.
        /// </summary>
        public static ConfigEntry<string> ReportedStatsServers;
        public static ConfigEntry<string> ReportedStatsSent;

        /// <summary>
        /// Each call binds one section and key. If the config file already holds a value for that
        /// key, BepInEx returns the stored value and the default given here is used only for a new
        /// entry.
        /// </summary>
        public static void Bind(ConfigFile cfg)
        {
            Enabled = cfg.Bind("1 - General", "Enabled", true,
                "Master switch. Off = Gallanex does nothing at all and the game behaves exactly as vanilla. "
                + "Read once at start-up: changing it needs a restart of the game. Gallanex also does nothing on a server that is not running Wonderland "
                + "with its Gallanex link on, whatever this says.");
            VerboseLogging = cfg.Bind("1 - General", "VerboseLogging", false,
                "Log every link message and decision to the BepInEx log. Off by default; turn it on when reporting a problem.");
            ProductionEnabled = cfg.Bind("2 - Production", "ProductionEnabled", true,
                "Show the auto-supply status of fireplaces, smelters and kilns when you look at them, and let you switch them with the keys below.");
            ShowStationStatus = cfg.Bind("2 - Production", "ShowStationStatus", true,
                "Add a line to a station's hover text saying whether the server's auto-supply is on and what it last did.");
            // The three per-station keys all use H. Hotkeys.IsDownExact requires the held
            // modifiers to match exactly, so Shift+H does not also fire the plain H switch, and
            // Ctrl+Shift+H (AllOffKey) fires neither Shift+H nor Ctrl+H.
            ToggleStationKey = cfg.Bind("2 - Production", "ToggleStationKey", new KeyboardShortcut(KeyCode.H),
                "While looking at a station: switch its whole auto-supply on or off (the same switch as the /nonono and /thumbsup emotes).");
            ToggleFuelKey = cfg.Bind("2 - Production", "ToggleFuelKey", new KeyboardShortcut(KeyCode.H, KeyCode.LeftShift),
                "While looking at a station: stop or resume auto-feeding its FUEL only.");
            ToggleOreKey = cfg.Bind("2 - Production", "ToggleOreKey", new KeyboardShortcut(KeyCode.H, KeyCode.LeftControl),
                "While looking at a smelter or kiln: stop or resume auto-feeding its ORE / process material only.");
            // AllOffKey and AllOnKey differ only in their main key, H or J, and both carry Ctrl
            // and Shift. This keeps them apart from the single-station keys above.
            AllOffKey = cfg.Bind("2 - Production", "AllOffKey",
                new KeyboardShortcut(KeyCode.H, KeyCode.LeftControl, KeyCode.LeftShift),
                "Switch the auto-supply OFF for every fireplace, smelter and kiln within BulkRadius of you (each keeps any fuel/ore choice you made). Switch them back on with AllOnKey.");
            AllOnKey = cfg.Bind("2 - Production", "AllOnKey",
                new KeyboardShortcut(KeyCode.J, KeyCode.LeftControl, KeyCode.LeftShift),
                "Switch the auto-supply back ON for every station within BulkRadius of you. "
                + "Like the /thumbsup emote this also resets any fuel/ore-by-hand choices to automatic.");
            // AcceptableValueRange makes BepInEx clamp a hand-edited value into 2 to 100 metres,
            // so 150 reads back as 100. The description adds that the server may cap it lower.
            BulkRadius = cfg.Bind("2 - Production", "BulkRadius", 20f,
                new ConfigDescription("Metres around you that AllOffKey / AllOnKey reach. The server caps it at its own limit.",
                    new AcceptableValueRange<float>(2f, 100f)));
            FillOnShiftUse = cfg.Bind("2 - Production", "FillOnShiftUse", true,
                "Shift + use on a fireplace, smelter or kiln fills it in one go instead of one item per press.");
            FillFromChests = cfg.Bind("2 - Production", "FillFromChests", true,
                "Let that fill take fuel and ore from player-built chests nearby as well as from your bag. Needs the server's craft-from-chests feature.");
            GrowContainerRows = cfg.Bind("3 - Containers", "GrowContainerRows", true,
                "Size player-built chests and ship cargo holds to the server's row count the moment they load, instead of waiting for the server to park a stack in the "
                + "bottom row. Needs the server's Container Rows feature.");
            ReliableOpen = cfg.Bind("3 - Containers", "ReliableOpen", true,
                "If a chest does not open within a moment of pressing E (a lost request, 'press E twice'), ask the server to hand the chest to you and open it.");
            QuickStackEnabled = cfg.Bind("3 - Containers", "QuickStackEnabled", true,
                "Let QuickStackKey stack your bag into every nearby chest that already holds some of the same item.");
            QuickStackKey = cfg.Bind("3 - Containers", "QuickStackKey", new KeyboardShortcut(KeyCode.L),
                "Stack your bag into the nearby chests (see QuickStackEnabled).");
            QuickStackRange = cfg.Bind("3 - Containers", "QuickStackRange", 8f,
                new ConfigDescription("Metres around you that QuickStackKey reaches. The server caps it at its own open range.",
                    new AcceptableValueRange<float>(2f, 20f)));
            QuickStackSkipHotbar = cfg.Bind("3 - Containers", "QuickStackSkipHotbar", true,
                "Leave the hotbar row (the top row of your bag) out of a quick stack.");
            CraftFromChests = cfg.Bind("4 - Crafting & Building", "CraftFromChests", true,
                "Let crafting and upgrading use materials from player-built chests near the crafting station. The server holds the materials for you while the craft runs and "
                + "gives them back if it does not finish; nothing is ever added to your inventory. Needs the server's craft-from-chests feature. Blue requirement numbers mean "
                + "'will come from chests'.");
            BuildFromChests = cfg.Bind("4 - Crafting & Building", "BuildFromChests", true,
                "Let building use materials from player-built chests near you. While a piece is selected the server holds one placement's missing materials for you, so placing "
                + "stays instant; nothing is ever added to your inventory, and the hold is returned when you change piece or put the hammer away. Needs the server's build-from-"
                + "chests feature.");
            SaveAfterChestCraft = cfg.Bind("4 - Crafting & Building", "SaveAfterChestCraft", true,
                "After a craft that used chest materials, ask Valheim to save your character a few seconds later (never more often than every 20 seconds). The chests change the "
                + "moment you craft, but your character is only written to disk when the game autosaves (every 30 minutes); without this, a game crash in between would leave the "
                + "chests short while your character forgets the craft. Costs one ordinary save - the same one the game's autosave makes. Turn it off if you would rather not.");
            ProductionPanelKey = cfg.Bind("2 - Production", "ProductionPanelKey",
                new KeyboardShortcut(KeyCode.P, KeyCode.LeftControl),
                "Open or close the production panel: every fireplace, smelter and kiln around you, what the server's auto-supply last did for each, and a switch for it. The game menu (Esc) closes it too.");
            // PanelRadius gets its own 2 to 100 metre range, separate from BulkRadius, so the
            // panel can list a wider area than the bulk keys reach (defaults 32 and 20).
            PanelRadius = cfg.Bind("2 - Production", "PanelRadius", 32f,
                new ConfigDescription("Metres around you that the production panel lists and its area buttons switch. The server caps it at its own limit.",
                    new AcceptableValueRange<float>(2f, 100f)));
            // Clamped to 0.7 to 2 with a default of 1.0. A value of 1.5, for example, makes the
            // panels half as large again.
            PanelScale = cfg.Bind("5 - Interface", "PanelScale", 1.0f,
                new ConfigDescription("Text and window size of Gallanex's panels (the production panel and the chest settings). Raise it on a high-resolution screen.",
                    new AcceptableValueRange<float>(0.7f, 2f)));
            // Awake reads VacuumCooperation once. When it is on, the VacuumCoop feature is marked
            // and the nudge and chest-hover patch groups become possible. VacuumNudge and
            // ChestSettingsKey have no effect while it is off.
            VacuumCooperation = cfg.Bind("6 - Vacuum", "VacuumCooperation", true,
                "Let the server's vacuum cooperate with you. When it wants a stack of items you dropped or mined, it asks you to hand the stack over instead of grabbing it and "
                + "making you wait a second; Gallanex says yes unless you are about to pick the stack up yourself (anything within about 3 metres that your own auto-pickup would take "
                + "stays yours). Also switches on the chest settings below. Needs the server's vacuum feature.");
            VacuumNudge = cfg.Bind("6 - Vacuum", "VacuumNudge", true,
                "Tell the server the moment you create ground items (mining, chopping, kills, drops) so the vacuum looks at them at once instead of on its next pass. "
                + "Sends one tiny message per quarter second at most; items are never touched.");
            VacuumToasts = cfg.Bind("6 - Vacuum", "VacuumToasts", true,
                "Show a short message when the vacuum moves items into a chest near you (\"+12 Wood -> Chest\").");
            ChestSettingsKey = cfg.Bind("6 - Vacuum", "ChestSettingsKey", new KeyboardShortcut(KeyCode.K, KeyCode.LeftControl),
                "While looking at a chest, or with its window open: open the chest's vacuum settings (collect on or off, only what it already holds / chosen items / everything left over, its own reach). Needs the server's vacuum feature.");
            // The default Ask means that, until the user decides, a server that has sharing
            // switched on gets a question rather than data.
            ShareStats = cfg.Bind("7 - Sharing", "ShareStats", ShareMode.Ask,
                "Whether Gallanex shares a few of your numbers with a server's Discord bot - only on a server whose owner has switched that on, and never "
                + "without your yes. Ask: you are asked once per server. Always: share with every such server except the ones you said no to. Never: "
                + "share with nobody. What is shared: how many things you crafted and built, trees you felled, boss last hits, and your best skill. "
                + "Never where you are, what you carry, or anything else.");
            ReportedStatsServers = cfg.Bind("7 - Sharing", "ReportedStatsServers", "",
                "Your answer per server, kept by Gallanex as 'address=yes;address=no'. Edit it to change your mind. A 'no' for a server you shared with before "
                + "makes Gallanex ask that server to forget your numbers the next time you join it.");
            ReportedStatsSent = cfg.Bind("7 - Sharing", "ReportedStatsSent", "",
                "The servers Gallanex has sent your numbers to (managed by Gallanex, so it can ask exactly those servers to forget you when you withdraw). Leave it alone.");
        }
    }

    /// <summary>
    /// Hotkey reading and display. A shortcut counts as pressed on the frame its main key goes down while exactly its
    /// modifiers are held. Left and right modifiers read as the same key.
    /// </summary>
    internal static class Hotkeys
    {
        /// <summary>True on the frame the shortcut's key went down with exactly its modifiers held (and none extra).</summary>
        public static bool IsDownExact(KeyboardShortcut shortcut)
        {
            // Only the frame of GetKeyDown counts, so holding the key does not repeat the action.
            // A shortcut whose MainKey is None is never pressed.
            if (shortcut.MainKey == KeyCode.None || !Input.GetKeyDown(shortcut.MainKey))
            {
                return false;
            }
            // The listed modifiers collapse into three flags, so LeftControl and RightControl in a
            // shortcut both mean "any Ctrl". A modifier that is not Shift, Ctrl or Alt is ignored
            // by this test.
            bool needShift = false, needCtrl = false, needAlt = false;
            foreach (KeyCode mod in shortcut.Modifiers)
            {
                switch (mod)
                {
                    case KeyCode.LeftShift:
                    case KeyCode.RightShift: needShift = true; break;
                    case KeyCode.LeftControl:
                    case KeyCode.RightControl: needCtrl = true; break;
                    case KeyCode.LeftAlt:
                    case KeyCode.RightAlt: needAlt = true; break;
                }
            }
            // Each flag must match both ways, so a missing modifier fails and so does an extra
            // one. For Ctrl+H, pressing H with Ctrl and Shift held gives needShift false but
            // HeldShift() true, and the method returns false.
            return HeldShift() == needShift && HeldCtrl() == needCtrl && HeldAlt() == needAlt;
        }

        /// <summary>E.g. "H", "Shift+H", "Ctrl+Shift+J", or "(unbound)".</summary>
        public static string Describe(KeyboardShortcut shortcut)
        {
            // An unbound shortcut gets a fixed label instead of the enum name None.
            if (shortcut.MainKey == KeyCode.None)
            {
                return "(unbound)";
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Modifiers print in the shortcut's stored order, and each left or right variant
            // prints under one name. H with LeftControl and LeftShift becomes "Ctrl+Shift+H".
            foreach (KeyCode mod in shortcut.Modifiers)
            {
                switch (mod)
                {
                    case KeyCode.LeftShift:
                    case KeyCode.RightShift:
                        sb.Append("Shift+");
                        break;
                    case KeyCode.LeftControl:
                    case KeyCode.RightControl:
                        sb.Append("Ctrl+");
                        break;
                    case KeyCode.LeftAlt:
                    case KeyCode.RightAlt:
                        sb.Append("Alt+");
                        break;
                    // Any other modifier key prints as its KeyCode name followed by '+', for
                    // example "Space+H".
                    default:
                        sb.Append(mod).Append('+');
                        break;
                }
            }
            sb.Append(shortcut.MainKey);
            return sb.ToString();
        }

        /// <summary>
        /// Either side of a modifier counts as held, matching how IsDownExact collapses the
        /// shortcut's own modifiers.
        /// </summary>
        private static bool HeldShift() => Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        private static bool HeldCtrl() => Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
        private static bool HeldAlt() => Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
    }
}
