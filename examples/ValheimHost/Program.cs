/*
 * Runs the Valheim mod in the stand-in game: loads the plug-in through the BepInEx stand-in, builds
 * the world, joins the stand-in Wonderland server on this machine, then plays the script given on
 * the command line, one step after another, and prints the log, the toasts, the link state and what
 * the mod's windows draw. Steps: wait:SECONDS, key:SHORTCUT (e.g. key:Ctrl+P), hover:OBJECT,
 * use:OBJECT, shiftuse:OBJECT, close, craft:club, place:wall, click:BUTTON-TEXT, disconnect, and the chest
 * and vacuum steps of ChestSteps. Objects: piece_chest_wood, piece_chest_wood2, piece_chest, smelter, fire_pit, piece_workbench.
 * Crafting: open:RECIPE (the crafting panel: recipe list and requirement rows), craft:RECIPE[*N]
 * (N at once), press:RECIPE[:TIMES] (the button alone, once a frame), upgrade:RECIPE (the item in the bag), place:PIECE, menu:PIECE (its build-menu icon),
 * take:CHEST:ITEM:N (another player takes from a chest as the next craft is pressed), aaa:N (the AAA_Crafting stand-in crafts N at once), and the server's
 * side: server:off|on|deny|allow|range:METRES (and server:hold|answer). Recipes: club, shield. Pieces: wall, stonewall, gate.
 * --verbose turns the mod's VerboseLogging on; --config:SECTION:KEY=VALUE sets one entry of its config file.
 * Station steps: note:OBJECT:REASON (the server notes why a station is as it is, e.g.
 * note:smelter:Full). Objects: also charcoal_kiln, fire_pit2 (18 m away), piece_groundtorch (a torch
 * the server does not feed) and the stations' switches (smelter/add_ore, smelter/add_wood,
 * charcoal_kiln/add_wood).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using BepInEx.Logging;
using Gallanex.Link;
using HarmonyLib;
using TMPro;
using UnityEngine;
using Wonderland;

namespace ValheimHost
{
    public static partial class Program
    {
        /// <summary>
        /// The world built once in Main; every step and every frame of Run works on this same
        /// instance.
        /// </summary>
        private static StandInWorld _world;
        private static WonderlandServer _server;
        /// <summary>
        /// The last link state printed; Run compares against it each frame so only changes are
        /// printed.
        /// </summary>
        private static LinkState _state;
        /// <summary>
        /// How many toasts are already printed; it indexes MessageHud's shown list, so each toast
        /// prints once.
        /// </summary>
        private static int _toasts;
        /// <summary>
        /// The window text drawn on the last frame, kept so the gui line prints only when it
        /// changes.
        /// </summary>
        private static string _gui = "";
        private static int _saves;
        /// <summary>
        /// Actions queued by take steps; they run just before the next craft or upgrade press and
        /// are then cleared.
        /// </summary>
        private static readonly List<Action> _takes = new List<Action>();
        private static Container _chest;

        public static int Main(string[] args)
        {
            // A fresh directory per run, named with a GUID, so no run reads a config file left by
            // an earlier one.
            string configDir = Path.Combine(Path.GetTempPath(), "gallanex-host-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(configDir);
            List<string> config = new List<string>();
            if (args.Contains("--verbose")) config.AddRange(new[] { "[1 - General]", "VerboseLogging = true" });
            foreach (string set in args.Where(a => a.StartsWith("--config:")).Select(a => a.Substring(9)))
            {
                // The last colon splits the section from the entry, so a section may itself hold
                // colons: --config:1 - General:VerboseLogging=true writes [1 - General] and
                // VerboseLogging = true.
                int colon = set.LastIndexOf(':');
                config.AddRange(new[] { "[" + set.Substring(0, colon) + "]", set.Substring(colon + 1).Replace("=", " = ") });
            }
            // Written before LoadPlugin so the plug-in reads these entries on load; with no
            // options the file is still written, empty.
            File.WriteAllLines(Path.Combine(configDir, Gallanex.GallanexPlugin.ModGuid + ".cfg"), config);
            // Existing listeners are dropped so every log line goes through Print once, with its
            // timestamp.
            ManualLogSource.Listeners.Clear();
            ManualLogSource.Listeners.Add(line => Print(line));

            _world = new StandInWorld();
            _world.LoadPlugin(configDir);
            Print("host: plug-in loaded; offered features: " + Gallanex.GallanexFeatures.Offered());
            _world.Build();

            _server = new WonderlandServer(1) { Log = line => Print(line) };
            // Only named objects that have a ZNetView and that AddStation accepts are listed as
            // fed by the server.
            List<string> fed = _world.Named.Where(kv => kv.Value.GetComponent<ZNetView>() != null
                && _server.AddStation(kv.Value.GetComponent<ZNetView>().GetZDO(), kv.Value.name, kv.Value.transform.position)).Select(kv => kv.Key).ToList();
            Print("host: the server auto-supplies " + string.Join(", ", fed.ToArray()));
            // Set before ZNet is created so it starts as a client and joins the server through
            // Connect.
            ZNet.m_startAsServer = false;
            new GameObject("ZNet").AddComponent<ZNet>();
            ZNet.instance.Connect(_server.Routed, "127.0.0.1", 2456);
            Print("host: joined the server at " + ZNet.GetServerString(false));
            // Two seconds of frames before the first step, so the join's link state changes print
            // ahead of the script.
            Run(2f);

            // Arguments beginning with "--" are options; all others are steps, each followed by
            // half a second of frames.
            foreach (string step in args.Where(a => !a.StartsWith("--")))
            {
                Print("host: > " + step);
                Step(step);
                Run(0.5f);
            }

            UnityEngine.Object.Destroy(_world.Plugin.gameObject);
            // Counts the methods whose Harmony patch info still lists the mod's GUID as an owner
            // after the plug-in object is destroyed.
            int left = Harmony.GetAllPatchedMethods().Count(m => Harmony.GetPatchInfo(m).Owners.Contains(Gallanex.GallanexPlugin.ModGuid));
            Print("host: plug-in destroyed; methods still patched by it: " + left);
            return 0;
        }

        private static void Step(string step)
        {
            // The verb ends at the first colon and the rest is the argument:
            // take:piece_chest_wood:Wood:5 gives verb take and argument piece_chest_wood:Wood:5; a
            // step with no colon gets an empty argument.
            int colon = step.IndexOf(':');
            string verb = colon < 0 ? step : step.Substring(0, colon);
            string arg = colon < 0 ? "" : step.Substring(colon + 1);
            Player player = _world.Player;
            switch (verb)
            {
                case "wait":
                    Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case "key":
                    KeyboardShortcut keys = Shortcut(arg);
                    // Modifiers go down before the main key, exactly one frame runs with the whole
                    // chord held, then all keys are released.
                    foreach (KeyCode mod in keys.Modifiers) Input.Press(mod);
                    Input.Press(keys.MainKey);
                    _world.Frame();
                    Input.Release(keys.MainKey);
                    foreach (KeyCode mod in keys.Modifiers) Input.Release(mod);
                    break;
                case "hover":
                    player.m_hovering = _world.Named[arg];
                    // Newlines become " / " so the hover text stays on one log line.
                    Print("host: hover text: " + HoverText(_world.Named[arg]).Replace("\n", " / "));
                    break;
                case "use":
                case "shiftuse":
                    // The third argument is true only for shiftuse; after 0.2 s of frames a
                    // shiftuse waits one more second before the bag and the station's reading are
                    // printed.
                    player.Interact(_world.Named[arg], false, verb == "shiftuse");
                    Run(0.2f);
                    if (verb == "shiftuse")
                    {
                        Run(1f);
                        Print("host: bag now holds " + Bag() + "; " + Reading(_world.Named[arg]));
                    }
                    break;
                case "close":
                    InventoryGui.instance.Hide();
                    break;
                case "open":
                    Select(arg);
                    InventoryGui.instance.Show(null);
                    // One frame lets the panel build its recipe list and requirement rows before
                    // Panel reads them.
                    _world.Frame();
                    Panel();
                    break;
                case "press":
                    string[] presses = arg.Split(':');
                    // press:club:3 presses three times; each press reselects the recipe, reshows
                    // the panel and runs one frame, so the presses land on consecutive frames.
                    for (int i = presses.Length > 1 ? int.Parse(presses[1]) : 1; i > 0; i--)
                    {
                        Select(presses[0]);
                        InventoryGui.instance.Show(null);
                        InventoryGui.instance.OnCraftPressed();
                        Run(StandInWorld.FrameSeconds);
                    }
                    break;
                case "craft":
                case "upgrade":
                    Select(arg);
                    // Picks the first bag item whose shared name matches the recipe's output;
                    // First throws if the bag holds none.
                    if (verb == "upgrade") InventoryGui.instance.m_craftUpgradeItem = player.GetInventory().GetAllItems()
                        .First(i => i.m_shared.m_name == InventoryGui.instance.m_craftRecipe.m_item.m_itemData.m_shared.m_name);
                    InventoryGui.instance.Show(null);
                    // Queued takes happen after the panel is shown and right before the press,
                    // then the list is emptied so each take runs once.
                    foreach (Action take in _takes) take();
                    _takes.Clear();
                    InventoryGui.instance.OnCraftPressed();
                    Run(3f);
                    Print("host: bag now holds " + Bag() + "; chests hold " + Chests());
                    break;
                case "place":
                    Piece piece = _world.Pieces[arg];
                    player.m_placeMode = true;
                    player.m_selectedPiece = piece;
                    Run(1f);
                    Rows("build hud", Hud.instance.m_requirementItems);
                    Print("host: placed: " + player.PlacePiece(piece, new Vector3(1f, 0f, 1f)) + "; bag now holds " + Bag() + "; chests hold " + Chests());
                    break;
                case "menu":
                    // Reuses the button already on the Hud, so repeated menu steps share one
                    // component.
                    BuildUiPieceButton button = Hud.instance.GetComponent<BuildUiPieceButton>() ?? Hud.instance.gameObject.AddComponent<BuildUiPieceButton>();
                    button.m_piece = _world.Pieces[arg];
                    button.UpdateRequirements(player);
                    Print("host: build menu shows " + button.m_piece.name + " as " + (button.m_canBuild ? "buildable" : "not buildable"));
                    break;
                case "take":
                    string[] what = arg.Split(':');
                    _takes.Add(() =>
                    {
                        _world.Named[what[0]].GetComponent<Container>().GetInventory().RemoveItem(_world.Items[what[1]].m_itemData.m_shared.m_name, int.Parse(what[2]));
                        Print("host: another player takes " + what[2] + " " + what[1] + " from " + what[0]);
                    });
                    break;
                case "aaa":
                    // The plug-in is loaded only the first time; later aaa steps only change the
                    // amount.
                    if (!BepInEx.Bootstrap.Chainloader.PluginInfos.ContainsKey("Azumatt.AzuAntiArthriticCrafting"))
                        BepInEx.Bootstrap.Chainloader.LoadPlugin<AzuAntiArthriticCrafting.AaaPlugin>();
                    AzuAntiArthriticCrafting.Patches.InventoryGuiShowCraftingPanelPatch.CurrentCraftAmount = int.Parse(arg);
                    Print("host: AAA_Crafting crafts " + arg + " at once");
                    break;
                case "click":
                    // The click is set for a single frame and then cleared, so the button is
                    // pressed once.
                    GUI.Click = arg;
                    _world.Frame();
                    GUI.Click = null;
                    break;
                case "walk": case "slot": case "drop": case "build": case "show": case "owner": case "inuse":
                    ChestSteps.Run(_world, verb, arg, Print);
                    break;
                case "note":
                    string[] noted = arg.Split(':');
                    _server.NoteStation(_world.Named[noted[0]].GetComponent<ZNetView>().GetZDO(), noted[1]);
                    break;
                case "server":
                    Server(arg);
                    break;
                case "disconnect":
                    ZNet.instance.Disconnect(ZNet.instance.GetServerPeer());
                    break;
                case "join":
                case "stat":
                case "skill":
                case "set":
                    Sharing(verb, arg);
                    break;
                default:
                    Print("host: unknown step '" + step + "'");
                    break;
            }
        }

        private static void Select(string recipe)
        {
            // club*5 selects club with multi-crafting on and amount 5; club alone gives amount 1
            // with multi-crafting off; an empty name clears the recipe. Any upgrade item is always
            // reset.
            string[] parts = recipe.Split('*');
            InventoryGui gui = InventoryGui.instance;
            gui.m_craftRecipe = parts[0].Length > 0 ? _world.Recipes[parts[0]] : null;
            gui.m_craftUpgradeItem = null;
            gui.m_multiCrafting = parts.Length > 1;
            gui.m_multiCraftAmount = parts.Length > 1 ? int.Parse(parts[1]) : 1;
        }

        /// <summary>The server operator's side: crafting from chests on or off, a player barred or allowed,
        /// the chests' reach; the rest in ChestSteps and Sharing.</summary>
        private static void Server(string command)
        {
            // This client's routed UID; deny and allow bar or unbar the host's own player.
            long me = ZRoutedRpc.instance.GetUID();
            switch (command.Split(':')[0])
            {
                case "off": _server.CraftFromChests = false; break;
                case "on": _server.CraftFromChests = true; break;
                case "deny": _server.CraftBarred.Add(me); break;
                case "allow": _server.CraftBarred.Remove(me); break;
                // Substring(6) skips "range:", so range:15 sets 15 metres, parsed with the
                // invariant culture.
                case "range": _server.CraftRange = float.Parse(command.Substring(6), System.Globalization.CultureInfo.InvariantCulture); break;
                default:
                    // Commands not handled here go to ChestSteps.Server, and those it rejects go
                    // to Sharing.
                    if (!ChestSteps.Server(_world, _server, command)) Sharing("server", command);
                    break;
            }
        }

        /// <summary>What the crafting panel shows: the recipe list and the selected recipe's requirement rows.</summary>
        private static void Panel()
        {
            RectTransform list = InventoryGui.instance.m_recipeListRoot;
            List<string> entries = new List<string>();
            for (int i = 0; i < list.childCount; i++)
            {
                // Each recipe list entry is read from its "name" label, with the label's colour.
                TMP_Text label = list.GetChild(i).Find("name").GetComponent<TMP_Text>();
                entries.Add(label.text + " (" + Colour(label.color) + ")");
            }
            Print("host: recipe list: " + string.Join(", ", entries.ToArray()));
            Rows("requirements", InventoryGui.instance.m_recipeRequirementList);
        }

        private static void Rows(string what, List<Transform> rows)
        {
            // Only active rows are read; inactive ones are skipped.
            foreach (Transform row in rows.Where(r => r.gameObject.activeSelf))
            {
                TMP_Text amount = row.Find("res_amount").GetComponent<TMP_Text>();
                Print("host: " + what + ": " + amount.text + " (" + Colour(amount.color) + "), tooltip: " + row.GetComponent<UITooltip>().m_text.Replace("\n", " / "));
            }
        }

        private static string Colour(Color c)
        {
            // Exact float comparisons in this order: white needs all three at 1; red needs r 1 and
            // g 0 whatever b is; grey r and g 0.5; chest blue exactly 0.55, 0.8, 1; anything else
            // prints its components, so (0.2, 0.3, 0.4) gives "0.2,0.3,0.4".
            if (c.r == 1f && c.g == 1f && c.b == 1f) return "white";
            if (c.r == 1f && c.g == 0f) return "red";
            if (c.r == 0.5f && c.g == 0.5f) return "grey";
            return c.r == 0.55f && c.g == 0.8f && c.b == 1f ? "chest blue" : c.r + "," + c.g + "," + c.b;
        }

        private static string Chests()
        {
            // Every named object with a Container, each as name and its stacks, joined by " | ".
            return string.Join(" | ", _world.Named.Where(kv => kv.Value.GetComponent<Container>() != null)
                .Select(kv => kv.Key + ": " + Holds(kv.Value.GetComponent<Container>().GetInventory())).ToArray());
        }

        private static KeyboardShortcut Shortcut(string text)
        {
            // Ctrl, Shift and Alt map to the left-hand keys; any other name is parsed as a KeyCode
            // ignoring case. The last key is the main key and the rest are modifiers: Ctrl+P gives
            // P with LeftControl.
            List<KeyCode> keys = text.Split('+').Select(k => k == "Ctrl" ? KeyCode.LeftControl : k == "Shift" ? KeyCode.LeftShift
                : k == "Alt" ? KeyCode.LeftAlt : (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToList();
            return new KeyboardShortcut(keys.Last(), keys.Take(keys.Count - 1).ToArray());
        }

        private static string HoverText(GameObject go)
        {
            // A smelter is checked first so its add-ore text is used; otherwise the Hoverable's
            // text, else the object's name.
            Smelter smelter = go.GetComponent<Smelter>();
            if (smelter != null) return smelter.OnHoverAddOre();
            Hoverable hoverable = go.GetComponent<Hoverable>();
            return hoverable != null ? hoverable.GetHoverText() : go.name;
        }

        /// <summary>What the station (or the station of a switch) holds, as its ZDO says.</summary>
        private static string Reading(GameObject go)
        {
            // GetComponentInParent lets a switch report the station it belongs to; missing values
            // read as 0.
            ZDO zdo = go.GetComponentInParent<ZNetView>().GetZDO();
            return go.GetComponentInParent<ZNetView>().name + " holds " + zdo.GetInt(ZDOVars.s_queued, 0) + " queued, fuel " + zdo.GetFloat(ZDOVars.s_fuel, 0f);
        }

        private static string Bag() => Holds(_world.Player.GetInventory());

        /// <summary>An inventory's stacks as "12 Wood, 4 Stone".</summary>
        internal static string Holds(Inventory inventory)
        {
            return string.Join(", ", inventory.GetAllItems().Select(i => i.m_stack + " " + Localization.instance.Localize(i.m_shared.m_name)).ToArray());
        }

        /// <summary>Runs frames for a while, printing link state changes, new toasts and changed window contents.</summary>
        private static void Run(float seconds)
        {
            // Steps by one frame length until the time is reached, so a wait of 0 runs no frames.
            for (float t = 0f; t < seconds; t += StandInWorld.FrameSeconds)
            {
                // Cleared first so Drawn holds only the windows of this frame.
                GUI.Drawn.Clear();
                _world.Frame();
                // The server advances by the same frame length right after each client frame.
                _server.Update(StandInWorld.FrameSeconds);
                if (LinkClient.State != _state)
                {
                    _state = LinkClient.State;
                    Print("link: " + _state + (LinkClient.Active ? " (features " + LinkClient.Features + ")" : ""));
                }
                List<string> shown = MessageHud.instance.m_shown;
                // Prints only the toasts added since the last frame, advancing the stored count.
                for (; _toasts < shown.Count; _toasts++) Print("toast: " + shown[_toasts]);
                // The assignment inside the message updates the stored count, so each save prints
                // once.
                if (Game.instance.m_playerProfile.m_saves != _saves) Print("game: character saved (" + (_saves = Game.instance.m_playerProfile.m_saves) + ")");
                Container open = InventoryGui.instance.m_currentContainer;
                // The chest window's opening and closing print only when the open container
                // changes.
                if (open != _chest)
                {
                    _chest = open;
                    Print("host: chest window " + (open != null ? "open: " + Localization.instance.Localize(open.m_name) : "closed"));
                }
                string gui = string.Join(" | ", GUI.Drawn.ToArray());
                // An empty frame prints "(no window)"; identical frames print nothing.
                if (gui != _gui) Print("gui: " + (gui.Length > 0 ? gui : "(no window)"));
                _gui = gui;
                WatchSharing();
            }
        }

        private static void Print(string line)
        {
            // The timestamp is unscaled game time to two decimals in the invariant culture.
            System.Console.WriteLine("[" + Time.unscaledTime.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "] " + line);
        }
    }
}
