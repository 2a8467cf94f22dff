// The station auto-supply jobs as the plug-in joins them, against the stand-in Wonderland server: the
// hover line, the station and area keys, the production panel, the station cache's pushes and waits,
// and the shift-use fill; then the rules they rest on (StationLogic, StationText, FillMath).
extern alias wonderland;

using System;
using System.Collections.Generic;
using System.Linq;
using Gallanex.Crafting;
using Gallanex.Production;
using GallanexLink;
using UnityEngine;
using Xunit;
using WL = wonderland::GallanexLink;

namespace Valheim.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, and each test makes and disposes its own Stations
    /// world, so nothing here is shared between tests except static state such as StationCache and
    /// the GUI and toast lists.
    /// </summary>
    public class ProductionTests
    {
        /// <summary>A test game with a fire (3.6 m), a smelter (6 m), a kiln (10 m), a fire 18 m away and
        /// a torch the server does not feed, around the player; joined, each station given to the server.</summary>
        private sealed class Stations : IDisposable
        {
            /// <summary>
            /// Shared with every helper below; Game.Server and Game.Player are what the tests drive
            /// and read.
            /// </summary>
            public readonly TestGame Game;
            /// <summary>
            /// Filled through Game.Server.Log from the constructor on; Asked counts its lines by
            /// operation name.
            /// </summary>
            public readonly List<string> ServerLog = new List<string>();
            public readonly ItemDrop Wood, Ore;
            public readonly Fireplace Fire, FarFire, Torch;
            public readonly Smelter Smelter, Kiln;

            /// <summary>
            /// The caller's config lines come after the sharing section that sets ShareStats to
            /// Never, so they can switch production settings without a consent question opening
            /// mid-test.
            /// </summary>
            public Stations(params string[] config)
            {
                Game = new TestGame(new[] { "[7 - Sharing]", "ShareStats = Never" }.Concat(config).ToArray());
                // The cache is static, so statuses from an earlier test would otherwise answer
                // hovers here before any query is made.
                StationCache.Clear();
                Wood = TestGame.Item("Wood", "$item_wood", 50);
                Ore = TestGame.Item("CopperOre", "$item_copperore", 50);
                // With the player at the origin the fire is √(4+9) ≈ 3.6 m away and the torch √5 ≈
                // 2.2 m, which is what the area and panel counts below depend on.
                Fire = Spawn("fire_pit", new Vector3(-2f, 0f, -3f)).AddComponent<Fireplace>();
                Fire.m_fuelItem = Wood;
                Smelter = Furnace("smelter", new Vector3(6f, 0f, 0f), Wood, Ore);
                // The kiln gets no fuel item and takes wood as its ore, so it has no wood switch
                // and only one half to feed.
                Kiln = Furnace("charcoal_kiln", new Vector3(0f, 0f, 10f), null, Wood);
                FarFire = Spawn("fire_pit", new Vector3(0f, 0f, 18f)).AddComponent<Fireplace>();
                Torch = Spawn("piece_groundtorch", new Vector3(1f, 0f, 2f)).AddComponent<Fireplace>();
                Torch.m_fuelItem = Wood;
                // The log hook is set after Join, so ServerLog and Asked count only the requests
                // the tests themselves cause.
                Game.Join();
                Game.Server.Log = ServerLog.Add;
                // The torch is offered too; the tests expect the server to answer that it does not
                // feed it, not to leave it unknown.
                foreach (MonoBehaviour s in new MonoBehaviour[] { Fire, Smelter, Kiln, FarFire, Torch })
                {
                    Game.Server.AddStation(s.GetComponent<ZNetView>().GetZDO(), s.gameObject.name, s.transform.position);
                }
            }

            /// <summary>
            /// Every station needs a ZNetView because the server and StationCache key stations by
            /// the ZDO it owns.
            /// </summary>
            private static GameObject Spawn(string prefab, Vector3 at)
            {
                GameObject go = new GameObject(prefab);
                go.transform.position = at;
                go.AddComponent<ZNetView>();
                return go;
            }

            private static Smelter Furnace(string prefab, Vector3 at, ItemDrop fuel, ItemDrop ore)
            {
                GameObject go = Spawn(prefab, at);
                // Unity delays Awake on an inactive object until it is activated, so the Smelter
                // wakes only after its fuel, conversion and switches are in place.
                go.SetActive(false);
                Smelter s = go.AddComponent<Smelter>();
                s.m_name = "$" + prefab;
                s.m_fuelItem = fuel;
                // The from-item is what the station accepts as ore; for the kiln this is wood.
                s.m_conversion.Add(new Smelter.ItemConversion { m_from = ore, m_to = ore });
                s.m_addOreSwitch = Child(go, "add_ore").AddComponent<Switch>();
                // With no fuel item there is no add-wood switch, so Smelter.m_addWoodSwitch stays
                // null on the kiln.
                if (fuel != null) s.m_addWoodSwitch = Child(go, "add_wood").AddComponent<Switch>();
                go.SetActive(true);
                return s;
            }

            private static GameObject Child(GameObject parent, string name)
            {
                GameObject go = new GameObject(name);
                go.transform.SetParent(parent.transform);
                return go;
            }

            /// <summary>
            /// Hover text is read the way the game builds it (the add-ore hover for furnaces), so
            /// the plug-in's added lines are checked at the end of the real text.
            /// </summary>
            public string Hover(MonoBehaviour station)
            {
                Game.Player.m_hovering = station.gameObject;
                return station is Smelter s ? s.OnHoverAddOre() : ((Fireplace)station).GetHoverText();
            }

            /// <summary>
            /// Returns only the toasts this press produced, joined with " | ", or an empty string
            /// when there are none; the three frames give the request to the server and its answer
            /// time to pass.
            /// </summary>
            public string Key(MonoBehaviour station, KeyCode key, params KeyCode[] held)
            {
                Game.Player.m_hovering = station?.gameObject;
                int before = Toasts.Count;
                Game.Press(key, held);
                Game.Frames(3);
                return string.Join(" | ", Toasts.Skip(before));
            }

            public List<string> Toasts => MessageHud.instance.m_shown;

            /// <summary>
            /// Matches "(Op)" inside a log line, so for example Asked("QueryStations") counts each
            /// station query the server received.
            /// </summary>
            public int Asked(string op) => ServerLog.Count(l => l.Contains("(" + op + ")"));

            /// <summary>
            /// Builds the same ZdoRef key the plug-in caches under, from the ZDO uid's UserID and
            /// ID.
            /// </summary>
            public StationStatus Cached(MonoBehaviour station)
            {
                ZDO zdo = station.GetComponent<ZNetView>().GetZDO();
                return StationCache.Get(new ZdoRef(zdo.m_uid.UserID, zdo.m_uid.ID));
            }

            public void Dispose() => Game.Dispose();
        }

        [Fact]
        public void HoverLineSaysCheckingThenTheServersAnswerAndNothingForAStationItDoesNotFeed()
        {
            using (Stations w = new Stations())
            {
                // The first hover has no cached status yet, so it shows the grey checking line and
                // sends a query; three frames later the answer has arrived.
                Assert.EndsWith("\n<color=#9a9a9a>Auto-supply: checking...</color>", w.Hover(w.Smelter));
                w.Game.Frames(3);
                Assert.EndsWith("\n<color=#8fd48f>Auto-supply ON</color>\n<color=#9a9a9a>[H] switch  [Shift+H] fuel  [Ctrl+H] ore</color>", w.Hover(w.Smelter));
                // The kiln has no fuel half, so only Ctrl+H is offered, named after its input; the
                // fire has no ore, so only Shift+H.
                Assert.EndsWith("[H] switch  [Ctrl+H] wood</color>", HoverAnswered(w, w.Kiln));
                Assert.EndsWith("[H] switch  [Shift+H] fuel</color>", HoverAnswered(w, w.Fire));

                // The torch is unknown at first too; once the server says it is not listed, the
                // auto-supply line is dropped entirely.
                Assert.Contains("checking", w.Hover(w.Torch));
                w.Game.Frames(3);
                Assert.DoesNotContain("Auto-supply", w.Hover(w.Torch));
                // Not listed: not asked again for 30 s.
                int asked = w.Asked("QueryStations");
                // 58 frames of 0.5 s are 29 s, still under the 30 s wait, so the hover must not
                // re-query; the next 2 s pass it.
                w.Game.Frames(29 * 2, 0.5f);
                w.Hover(w.Torch);
                w.Game.Frames(3);
                Assert.Equal(asked, w.Asked("QueryStations"));
                w.Game.Frames(4, 0.5f);
                w.Hover(w.Torch);
                w.Game.Frames(3);
                Assert.Equal(asked + 1, w.Asked("QueryStations"));
            }
        }

        /// <summary>
        /// Hovers once to trigger the query, waits for the answer, and returns the second hover's
        /// text, which shows the answered status.
        /// </summary>
        private static string HoverAnswered(Stations w, MonoBehaviour station)
        {
            w.Hover(station);
            w.Game.Frames(3);
            return w.Hover(station);
        }

        [Fact]
        public void StationKeysSwitchTheHoveredStationAndRefuseWhatItLacksOrWhatIsOutOfReach()
        {
            using (Stations w = new Stations())
            {
                // Before any status is cached the server flips the flag itself.
                Assert.Equal("TopLeft: smelter: fuel is yours to feed", w.Key(w.Smelter, KeyCode.H, KeyCode.LeftShift));
                Assert.Contains("Auto-supply ON</color>  <color=#e0c060>fuel: by hand</color>", w.Hover(w.Smelter));
                // Fuel was already off, so turning ore off leaves no half running and the hover
                // reads OFF.
                Assert.Equal("TopLeft: smelter: ore is yours to feed", w.Key(w.Smelter, KeyCode.H, KeyCode.LeftControl));
                Assert.Contains("Auto-supply OFF", w.Hover(w.Smelter));
                // Fully off: the station key brings back both halves.
                Assert.Equal("TopLeft: smelter: auto-supply ON", w.Key(w.Smelter, KeyCode.H));
                Assert.Equal((true, true, true), (w.Cached(w.Smelter).Enabled, w.Cached(w.Smelter).FuelOn, w.Cached(w.Smelter).OreOn));

                // Each refusal is checked against the station itself: a fire has no ore half, the
                // kiln no fuel half, the far fire at 18 m is out of single-key reach, and the
                // torch is not fed.
                Assert.Equal("TopLeft: piece_fire: a fire has no ore to feed", w.Key(w.Fire, KeyCode.H, KeyCode.LeftControl));
                Assert.Equal("TopLeft: charcoal_kiln: it has no fuel to feed (it is fed wood)", w.Key(w.Kiln, KeyCode.H, KeyCode.LeftShift));
                Assert.Equal("TopLeft: piece_fire: too far away", w.Key(w.FarFire, KeyCode.H));
                Assert.Equal("TopLeft: piece_fire: the server does not auto-feed this one", w.Key(w.Torch, KeyCode.H));
                // With nothing hovered the key does nothing and shows no toast.
                Assert.Equal("", w.Key(null, KeyCode.H));
            }
        }

        [Fact]
        public void AreaKeysSwitchEveryStationWithinTheRadiusCappedByTheServer()
        {
            using (Stations w = new Stations())
            {
                // Ctrl+Shift+H switches off every fed station within 20 m: fire (3.6), smelter
                // (6), kiln (10) and far fire (18) make 4; the torch is not counted.
                Assert.Equal("TopLeft: 4 station(s) within 20 m switched off", w.Key(null, KeyCode.H, KeyCode.LeftControl, KeyCode.LeftShift));
                Assert.False(w.Cached(w.FarFire).Enabled);
                // Every station in range is already off, so the second press reports that nothing
                // needed switching.
                Assert.Equal("TopLeft: No station within 20 m needed switching off", w.Key(null, KeyCode.H, KeyCode.LeftControl, KeyCode.LeftShift));

                // Once the server's radius cap of 8 m is pushed, the area keys use 8 m instead of
                // 20.
                w.Game.Server.Params.SetF32(WL.ParamKey.AreaRadiusMax, 8f);
                w.Game.Server.PushConfig();
                w.Game.Frames(3);
                // Ctrl+Shift+J switches on: within 8 m only the fire (3.6) and smelter (6)
                // qualify, so the kiln at 10 m stays off.
                Assert.Equal("TopLeft: 2 station(s) within 8 m switched on", w.Key(null, KeyCode.J, KeyCode.LeftControl, KeyCode.LeftShift));
                Assert.True(w.Cached(w.Smelter).Enabled);
                Assert.False(w.Cached(w.Kiln).Enabled);
            }
        }

        [Fact]
        public void PanelListsTheStationsAroundSwitchesRowsInReachAndClosesForTheGameUi()
        {
            using (Stations w = new Stations())
            {
                // Ctrl+P opens the panel; it lists the stations the server feeds within 32 m.
                w.Game.Press(KeyCode.P, KeyCode.LeftControl);
                w.Game.Frames(3);
                Assert.True(ProductionPanel.IsOpen);
                string drawn = string.Join(" | ", GUI.Drawn);
                // Fire, smelter, kiln and far fire (18 m) are inside 32 m; the torch is not
                // listed.
                Assert.Contains("4 within 32 m:  4 running", drawn);
                Assert.Contains("charcoal_kiln | 10 m | ON | [Station  ON] | [Wood  ON]", drawn);
                // The far fire is listed but has no switches, since 18 m is beyond switching
                // reach.
                Assert.Contains("fire_pit | 18 m | ON  (walk closer to switch)", drawn);

                // GUI.Click names the button label pressed on the next frame; here it turns off
                // the kiln's wood half.
                GUI.Click = "Wood";
                w.Game.Frames(3);
                // With its only half off the kiln shows OFF and names what now has to be fed by
                // hand.
                Assert.Contains("charcoal_kiln | 10 m | OFF  wood by hand | [Station  ON] | [Wood  OFF]", string.Join(" | ", GUI.Drawn));
                // The far row's switch is greyed: the click finds no enabled button.
                int changes = w.Asked("SetStationPrefs");
                GUI.Click = "Station";
                // From z = 40 the far fire is 22 m away and the kiln 30 m, so every Station button
                // is greyed and the click sends nothing.
                w.Game.Player.transform.position = new Vector3(0f, 0f, 40f);
                w.Game.Frames(3);
                Assert.Equal(changes, w.Asked("SetStationPrefs"));
                GUI.Click = null;
                // Polled every 2 s: the list follows the player.
                w.Game.Frames(75);
                Assert.Contains("2 within 32 m:", string.Join(" | ", GUI.Drawn));

                // Opening the game's inventory closes the panel within one frame.
                InventoryGui.instance.Show(null);
                w.Game.Frames(1);
                Assert.False(ProductionPanel.IsOpen);
            }
        }

        [Fact]
        public void CacheTakesPushesAndBacksOffAfterAFailure()
        {
            using (Stations w = new Stations())
            {
                HoverAnswered(w, w.Smelter);
                // A pushed note updates the cache without a new query; two frames are enough for
                // it to arrive.
                w.Game.Server.NoteStation(w.Smelter.GetComponent<ZNetView>().GetZDO(), "NoInputSource");
                w.Game.Frames(2);
                Assert.Equal(StationReason.NoInputSource, w.Cached(w.Smelter).Reason);
                // NoInputSource is shown to the player as having no ore in reach.
                Assert.Contains("no ore in reach", w.Hover(w.Smelter));

                // From here every station query fails with Busy.
                w.Game.Server.Handle(WL.Op.QueryStations, (peer, request, reply) => WL.Status.Busy);
                // The fire has not been hovered in this test, so this hover sends a query that
                // gets the failed answer.
                w.Hover(w.Fire);
                w.Game.Frames(3);
                int asked = w.Asked("QueryStations");
                // Retried every 1.5 s while waiting, but 5 s after a failed answer.
                w.Game.Frames(9, 0.5f);
                w.Hover(w.Fire);
                w.Game.Frames(2);
                Assert.Equal(asked, w.Asked("QueryStations"));
                w.Game.Frames(2, 0.5f);
                w.Hover(w.Fire);
                w.Game.Frames(2);
                Assert.Equal(asked + 1, w.Asked("QueryStations"));
            }
        }

        [Fact]
        public void ShiftUseFillsAFireFromTheBagAndLeavesThePlainUseToTheGame()
        {
            using (Stations w = new Stations())
            {
                // The fire's room is 10 (FireplaceFuelRoom(0, 10)), so 10 of the 12 wood go in and
                // 2 stay in the bag.
                TestGame.Give(w.Game.Player.GetInventory(), w.Wood, 12);
                // The third argument marks the alternate (shift) use, which the plug-in takes over
                // to fill the station.
                w.Game.Player.Interact(w.Fire.gameObject, false, true);
                w.Game.Frames(3);
                Assert.Equal(10f, w.Fire.GetComponent<ZNetView>().GetZDO().GetFloat(ZDOVars.s_fuel, 0f));
                Assert.Equal(2, w.Game.Player.GetInventory().CountItems("$item_wood"));
                Assert.Equal("TopLeft: piece_fire: +10 item_wood (from your bag) - full", w.Toasts.Last());
                // A full station is refused with a toast before anything is taken from the bag.
                w.Game.Player.Interact(w.Fire.gameObject, false, true);
                Assert.Equal("TopLeft: piece_fire: already full", w.Toasts.Last());
                // The add-ore switch asks for copper ore; neither the bag nor the chest holds any.
                w.Game.Player.Interact(w.Smelter.m_addOreSwitch.gameObject, false, true);
                Assert.Equal("TopLeft: smelter: no item_copperore in your bag or the chests near you", w.Toasts.Last());
            }
            // With FillOnShiftUse off the game's own use runs instead, adding one wood, so 12
            // becomes 11.
            using (Stations w = new Stations("[2 - Production]", "FillOnShiftUse = false"))
            {
                TestGame.Give(w.Game.Player.GetInventory(), w.Wood, 12);
                w.Game.Player.Interact(w.Fire.gameObject, false, true);
                w.Game.Frames(3);
                Assert.Equal(11, w.Game.Player.GetInventory().CountItems("$item_wood"));
            }
        }

        [Fact]
        public void ShiftUseTakesWhatTheBagLacksFromChestsThroughTheEscrow()
        {
            using (Stations w = new Stations())
            {
                TestGame.Give(w.Game.Player.GetInventory(), w.Wood, 12);
                // The smelter's fuel room is 20: the bag's 12 go first and the missing 8 come from
                // the chest, leaving it 30 − 8 = 22.
                TestGame.Give(w.Game.Chest.GetInventory(), w.Wood, 30);
                w.Game.Player.Interact(w.Smelter.m_addWoodSwitch.gameObject, false, true);
                w.Game.Frames(6);
                // The server held the chests' 8 for the fill, and kept them when it was committed.
                Assert.Contains(w.ServerLog, l => l.Contains("ticket 1 (None) holds 8 item_wood"));
                Assert.Contains(w.ServerLog, l => l.Contains("ticket 1 committed"));
                Assert.Equal(22, w.Game.Chest.GetInventory().CountItems("$item_wood"));
                Assert.Equal(20f, w.Smelter.GetComponent<ZNetView>().GetZDO().GetFloat(ZDOVars.s_fuel, 0f));
                Assert.Equal(0, w.Game.Player.GetInventory().CountItems("$item_wood"));
                Assert.Equal("TopLeft: smelter: +20 item_wood (12 from your bag, 8 from chests) - full", w.Toasts.Last());
            }
            // With FillFromChests off only the bag is searched, so the empty bag ends the fill and
            // the toast leaves chests out.
            using (Stations w = new Stations("[2 - Production]", "FillFromChests = false"))
            {
                TestGame.Give(w.Game.Chest.GetInventory(), w.Wood, 30);
                w.Game.Player.Interact(w.Fire.gameObject, false, true);
                Assert.Equal("TopLeft: piece_fire: no item_wood in your bag", w.Toasts.Last());
            }
        }

        /// <summary>
        /// Builds a status snapshot for the rule tests; Reason defaults to Unknown when a case does
        /// not care.
        /// </summary>
        private static StationStatus S(StationKind kind, bool enabled, bool fuel, bool ore, StationReason reason = StationReason.Unknown) =>
            new StationStatus { Kind = kind, Enabled = enabled, FuelOn = fuel, OreOn = ore, Reason = reason };

        [Fact]
        public void DecideAsksForExplicitValuesFromTheSnapshot()
        {
            ZdoRef id = new ZdoRef(1, 2);
            // Decide turns a pressed flag and the last cached snapshot into a request carrying
            // explicit mask and values.
            SetStationPrefsReq Decide(StationFlags key, StationStatus seen) => StationLogic.Decide(id, key, seen);
            // With no snapshot there is nothing to compute values from, so the request asks the
            // server to toggle FuelOn itself.
            Assert.Equal((StationFlags.FuelOn, true), (Decide(StationFlags.FuelOn, null).Mask, Decide(StationFlags.FuelOn, null).Toggle));
            // Off touches only Enabled; on restores all only when no half was left running.
            Assert.Equal((StationFlags.Enabled, StationFlags.None), MV(Decide(StationFlags.Enabled, S(StationKind.Smelter, true, true, false))));
            // Enabled but with no half on counts as off, so the press turns everything on.
            Assert.Equal((StationFlags.All, StationFlags.All), MV(Decide(StationFlags.Enabled, S(StationKind.Smelter, true, false, false))));
            // Disabled with ore still on: switching on sets only Enabled, so the kept ore half
            // runs again.
            Assert.Equal((StationFlags.Enabled, StationFlags.Enabled), MV(Decide(StationFlags.Enabled, S(StationKind.Smelter, false, false, true))));
            // A kiln's fuel flag runs nothing: with only that set it counts as off.
            Assert.Equal((StationFlags.All, StationFlags.All), MV(Decide(StationFlags.Enabled, S(StationKind.Kiln, true, true, false))));
            // A half on a disabled station counts as off, and switching it on enables the station.
            Assert.Equal((StationFlags.FuelOn | StationFlags.Enabled, StationFlags.FuelOn | StationFlags.Enabled), MV(Decide(StationFlags.FuelOn, S(StationKind.Fireplace, false, true, false))));
            // The kiln's ore half is on, so pressing it turns only that half off.
            Assert.Equal((StationFlags.OreOn, StationFlags.None), MV(Decide(StationFlags.OreOn, S(StationKind.Kiln, true, false, true))));
        }

        /// <summary>
        /// Pairs a request's Mask with its Values for one-line comparisons.
        /// </summary>
        private static (StationFlags, StationFlags) MV(SetStationPrefsReq r) => (r.Mask, r.Values);

        [Fact]
        public void StationTextNamesHealthReasonsHalvesAgesAndRefusals()
        {
            // A fireplace with fuel off has nothing running, since its ore flag runs nothing, so
            // it is Off whatever the reason.
            Assert.Equal(StationText.Health.Off, StationText.HealthOf(S(StationKind.Fireplace, true, false, true, StationReason.Blocked)));
            // The kiln's ore half is on but KilnFilter is reported, so it needs attention.
            Assert.Equal(StationText.Health.NeedsAttention, StationText.HealthOf(S(StationKind.Kiln, true, false, true, StationReason.KilnFilter)));
            // Full does not count against a running smelter.
            Assert.Equal(StationText.Health.Running, StationText.HealthOf(S(StationKind.Smelter, true, true, false, StationReason.Full)));
            // Counted case by case: the disabled smelter is off, the kiln with OwnerBusy needs
            // attention, the fueled fireplace is running: 3 total, 1 of each.
            StationText.Count(new[] { S(StationKind.Smelter, false, true, true), S(StationKind.Kiln, true, false, true, StationReason.OwnerBusy), S(StationKind.Fireplace, true, true, false) },
                out int total, out int running, out int off, out int attention);
            Assert.Equal((3, 1, 1, 1), (total, running, off, attention));

            Assert.Equal("no wood in reach", StationText.Reason(S(StationKind.Kiln, true, false, true, StationReason.NoInputSource)));
            // 150 s is shown in whole minutes, rounded down to 2.
            Assert.Equal("fed 2 min ago", StationText.Reason(new StationStatus { Reason = StationReason.Fed, NoteAgeSeconds = 150 }));
            Assert.Equal("wood by hand", StationText.ByHand(S(StationKind.Kiln, true, false, false)));
            // A smelter with both halves off names both; a fireplace with fuel on has nothing by
            // hand and gives "".
            Assert.Equal("fuel and ore by hand", StationText.ByHand(S(StationKind.Smelter, true, false, false)));
            Assert.Equal("", StationText.ByHand(S(StationKind.Fireplace, true, true, false)));
            // 5400 s is 1 h and 65534 s about 18.2 h, shown as 18 h; the ushort maximum 65535
            // reads as never.
            Assert.Equal(new[] { "89 s", "1 h", "18 h", "never" }, new ushort[] { 89, 5400, 65534, 65535 }.Select(StationText.Ago));
            // A client-side timeout and a server status each get their own wording.
            Assert.Equal("the server did not answer", StationText.Why(Gallanex.Link.LinkClient.TimedOut));
            Assert.Equal("request failed (Stale)", StationText.Why(Status.Stale));
        }

        [Fact]
        public void FillMathMeasuresRoomPlansBagFirstAndChargesOnlyWhatLanded()
        {
            // Room is capacity minus what is there, never negative (12 over 10 gives 0), and fuel
            // room drops fractions: 20 − 19.5 = 0.5 gives 0.
            Assert.Equal((7, 0, 20, 0), (FillMath.OreRoom(3, 10), FillMath.OreRoom(12, 10), FillMath.SmelterFuelRoom(0f, 20), FillMath.SmelterFuelRoom(19.5f, 20)));
            // 10 − 8.2 = 1.8 leaves room for 1; a NaN fuel level gives no room.
            Assert.Equal((10, 1, 0), (FillMath.FireplaceFuelRoom(0f, 10f), FillMath.FireplaceFuelRoom(8.2f, 10f), FillMath.FireplaceFuelRoom(float.NaN, 10f)));
            // Order puts the preferred items first without repeats, drops items not allowed (x),
            // then appends the other allowed items: b, a, c.
            Assert.Equal(new[] { "b", "a", "c" }, FillMath.Order(new[] { "b", "x", "b" }, new[] { "a", "b", "c" }));

            // Room 10, bag counts a = 3 and b = 4, chests 100 each: the bag gives its 7 first and
            // the remaining 3 are taken from chests in item order, all of a.
            FillMath.Plan plan = FillMath.Make(10, new[] { "a", "b" }, t => t == "a" ? 3 : 4, t => 100);
            Assert.Equal(("a3 b4", "a3"), (string.Join(" ", plan.FromBag.Select(n => n.Item + n.Amount)), string.Join(" ", plan.FromChests.Select(n => n.Item + n.Amount))));
            // Chests all or nothing: a room of 8 takes the three chest units and five of the bag's.
            Assert.True(FillMath.Fit(plan, 8, out List<Need> bag));
            Assert.Equal("a3 b2", string.Join(" ", bag.Select(n => n.Item + n.Amount)));
            // Room 2 cannot hold the 3 chest units, so Fit fails; the bag list is still filled,
            // taking a2.
            Assert.False(FillMath.Fit(plan, 2, out bag));
            Assert.Equal("a2", string.Join(" ", bag.Select(n => n.Item + n.Amount)));

            // With 6 as the third value the chest units are committed and 3 are removed; with 2
            // neither happens.
            FillMath.Settle(3, 5, 6, out bool commit, out int remove);
            Assert.Equal((true, 3), (commit, remove));
            FillMath.Settle(3, 5, 2, out commit, out remove);
            Assert.Equal((false, 0), (commit, remove));
            // Landed ore is the count's rise, 5 − 3 = 2; a fuel rise of 0.6 counts as 1.
            Assert.Equal((2, 1), (FillMath.LandedOre(3, 5), FillMath.LandedFuel(2f, 2.6f)));
            // Items with a zero amount are left out of the message, and the last flag shapes the
            // source suffix.
            Assert.Equal("Fire: +2 Wood, +1 Resin (from chests)", FillMath.Added("Fire", new[] { ("Wood", 2), ("Resin", 1), ("Coal", 0) }, 0, 3, false));
        }
    }
}
