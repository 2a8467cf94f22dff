// The chest and vacuum jobs as the plug-in joins them, against the stand-in Wonderland server: chest
// rows, reliable open, the hover hint, the chest settings window, quick stack, the vacuum nudge, the
// release responder and the vacuum toasts; then the rules they rest on.
extern alias wonderland;

using System.Collections.Generic;
using System.Linq;
using Gallanex.Containers;
using Gallanex.Vacuum;
using GallanexLink;
using UnityEngine;
using Xunit;
using WL = wonderland::GallanexLink;

namespace Valheim.Tests
{
    /// <summary>
    /// Each test creates its own TestGame in a using block, usually calls Join before asserting,
    /// and advances time only through Frames, so every wait below is counted in frames.
    /// </summary>
    public class ContainersTests
    {
        private static ZDO Zdo(Component c) => c.GetComponent<ZNetView>().GetZDO();

        private static WL.ZdoRef ServerRef(Component c) => new WL.ZdoRef(Zdo(c).m_uid.UserID, Zdo(c).m_uid.ID);

        /// <summary>
        /// The maximum stack size is fixed at 50; row puts the item at column 0 of that row, so
        /// several bag items never share a grid cell.
        /// </summary>
        private static ItemDrop.ItemData Item(string token, int stack, int row = 0) =>
            new ItemDrop.ItemData { m_shared = { m_name = token, m_maxStackSize = 50 }, m_stack = stack, m_gridPos = new Vector2i(0, row) };

        /// <summary>An item stack this client drops at a point.</summary>
        private static ItemDrop Drop(string token, int stack, Vector3 at)
        {
            GameObject go = new GameObject("Stone");
            go.transform.position = at;
            go.AddComponent<ZNetView>();
            // The object stays inactive until ItemDrop is added and given its stack, so the item
            // data is already in place when the object becomes active.
            go.SetActive(false);
            ItemDrop drop = go.AddComponent<ItemDrop>();
            drop.m_itemData = Item(token, stack);
            go.SetActive(true);
            return drop;
        }

        private static List<string> Requests(TestGame game)
        {
            List<string> lines = new List<string>();
            // Replaces the server's log sink, so the list holds only the requests made after this
            // call, and counts taken from it ignore the joining traffic.
            game.Server.Log = lines.Add;
            return lines;
        }

        private static void SetServer(TestGame game, WL.ParamKey key, ushort value)
        {
            game.Server.Params.SetU16(key, value);
            game.Server.PushConfig();
            // Three frames give the client time to receive and apply the pushed config before the
            // next assertion reads it.
            game.Frames(3);
        }

        /// <summary>
        /// Assertions match against this one string; EndsWith reads the last drawn text, which is
        /// where the settings window puts its status line.
        /// </summary>
        private static string Window() => string.Join(" | ", GUI.Drawn.ToArray());

        private static void Click(TestGame game, string button)
        {
            // The button is held for exactly one frame so it fires once, then three frames let the
            // request go round and the window redraw.
            GUI.Click = button;
            game.Frames(1);
            GUI.Click = null;
            game.Frames(3);
        }

        private static void OpenSettings(TestGame game)
        {
            // Ctrl+K acts on the hovered chest, so hovering is set before the key is pressed.
            game.Player.m_hovering = game.Chest.gameObject;
            game.Press(KeyCode.K, KeyCode.LeftControl);
            game.Frames(3);
        }

        /// <summary>
        /// Toasts keep their position prefix, for example "TopLeft: In use".
        /// </summary>
        private static List<string> Toasts() => MessageHud.instance.m_shown;

        /// <summary>
        /// The joined chest starts at 4 rows and a 6-row spec grows it. A later 3-row spec leaves
        /// it at 6, and only a chest spawned afterwards gets 3.
        /// </summary>
        [Fact]
        public void ChestRowsFollowTheServersSpecsAndNeverShrink()
        {
            using (TestGame game = new TestGame())
            {
                game.Join();
                Assert.Equal(4, game.Chest.GetInventory().m_height);
                game.Server.Params.SetSpecs(new List<WL.ContainerSpec> { new WL.ContainerSpec { Prefab = "piece_chest_wood", Height = 6 } });
                game.Server.PushConfig();
                game.Frames(3);
                Assert.Equal(6, game.Chest.GetInventory().m_height);
                game.Server.Params.SetSpecs(new List<WL.ContainerSpec> { new WL.ContainerSpec { Prefab = "piece_chest_wood", Height = 3 } });
                game.Server.PushConfig();
                game.Frames(3);
                Assert.Equal(6, game.Chest.GetInventory().m_height);
                Assert.Equal(3, game.SpawnChest().GetInventory().m_height);
            }
            // With GrowContainerRows off, neither the joined chest nor a new one takes the
            // server's rows, and both stay at 2.
            using (TestGame game = new TestGame("[3 - Containers]", "GrowContainerRows = false"))
            {
                game.Join();
                Assert.Equal(2, game.Chest.GetInventory().m_height);
                Assert.Equal(2, game.SpawnChest().GetInventory().m_height);
            }
        }

        [Fact]
        public void AnUnansweredPressIsServedThroughTheServerOrToldTheChestIsInUse()
        {
            using (TestGame game = new TestGame())
            {
                game.Join();
                List<string> log = Requests(game);
                // Owner 2002 is another peer, so the game's own open request goes unanswered. The
                // plug-in has not asked the server after 15 frames, but has by 30, and the
                // server's Ok opens this very chest.
                Zdo(game.Chest).SetOwner(2002L);
                game.Chest.Interact(game.Player, false, false);
                game.Frames(15);
                Assert.DoesNotContain(log, l => l.Contains("OpenContainer"));
                game.Frames(15);
                Assert.Contains(log, l => l.Contains("(OpenContainer) answered Ok"));
                Assert.Same(game.Chest, InventoryGui.instance.m_currentContainer);
                InventoryGui.instance.Hide();

                Container other = game.SpawnChest();
                // The second chest is also marked in use, so the server route ends in the "In use"
                // toast and no container opens.
                Zdo(other).SetOwner(2002L);
                Zdo(other).Set(ZDOVars.s_inUse, 1);
                other.Interact(game.Player, false, false);
                game.Frames(25);
                Assert.Contains("TopLeft: In use", Toasts());
                Assert.False(InventoryGui.instance.IsContainerOpen());
            }
        }

        /// <summary>
        /// The first press gives 2 presses (the game's own plus one repeat after the Stale answer)
        /// and one server request. A second press 40 frames later adds only the game's own press.
        /// After 100 more frames, a third press asks the server again and adds another repeat,
        /// giving 5 presses and 2 requests.
        /// </summary>
        [Fact]
        public void StaleRepeatsTheGamesRequestOnceAndAChestIsAskedAboutOncePerFiveSeconds()
        {
            using (TestGame game = new TestGame())
            {
                game.Join();
                List<string> log = Requests(game);
                int presses = 0;
                game.Chest.GetComponent<ZNetView>().Register<long>("RPC_RequestOpen", (uid, player) => presses++);
                // The server holds the chest and can serve it.
                Zdo(game.Chest).SetOwner(1L);
                game.Chest.Interact(game.Player, false, false);
                game.Frames(40);
                Assert.Equal((2, 1), (presses, log.Count(l => l.Contains("(OpenContainer) answered Stale"))));
                game.Chest.Interact(game.Player, false, false);
                game.Frames(40);
                Assert.Equal((3, 1), (presses, log.Count(l => l.Contains("OpenContainer"))));
                game.Frames(100);
                game.Chest.Interact(game.Player, false, false);
                game.Frames(40);
                Assert.Equal((5, 2), (presses, log.Count(l => l.Contains("OpenContainer"))));
            }
        }

        [Fact]
        public void AListedChestsHoverNamesTheSettingsKeyWhileTheServerOffersSettings()
        {
            using (TestGame game = new TestGame())
            {
                // The hint is absent before Join and appears only once the server's config has
                // arrived.
                Assert.DoesNotContain("vacuum settings", game.Chest.GetHoverText());
                game.Join();
                Assert.EndsWith("\n<color=#9a9a9a>[Ctrl+K] vacuum settings</color>", game.Chest.GetHoverText());
                // Flags holding only Nudge and Toasts, without Prefs, withdraw the hint.
                SetServer(game, WL.ParamKey.VacuumFlags, (ushort)(WL.VacuumFlag.Nudge | WL.VacuumFlag.Toasts));
                Assert.DoesNotContain("vacuum settings", game.Chest.GetHoverText());
            }
        }

        [Fact]
        public void TheSettingsWindowShowsAndChangesTheServersCopy()
        {
            using (TestGame game = new TestGame("[7 - Sharing]", "ShareStats = Never"))
            {
                game.Join();
                OpenSettings(game);
                Assert.True(ChestSettings.IsOpen);
                Assert.Contains("Collect items from the ground | [ON] | What it collects | [[x]  Only what it already holds]", Window());
                // Clicking ON turns the server's copy off; the window redraws from that copy,
                // showing [OFF], and reports Saved.
                Click(game, "ON");
                Assert.False(game.Server.PrefsOf(ServerRef(game.Chest)).VacuumOn);
                Assert.Contains("[OFF]", Window());
                Assert.EndsWith("Saved", Window());

                // A change the server makes on its own is shown and labelled as someone else's,
                // not as the player's save.
                game.Server.ChangeChestPrefs(ServerRef(game.Chest), WL.PrefsField.Mode, new WL.ContainerPrefsMsg { Mode = WL.VacuumMode.CatchAll });
                game.Frames(3);
                Assert.Contains("[[x]  Everything nobody else wants]", Window());
                Assert.EndsWith("Changed by someone else", Window());

                // Pressing Ctrl+K again closes the window. With player editing turned off it
                // reopens read-only, and clicking OFF leaves the server's value off.
                game.Press(KeyCode.K, KeyCode.LeftControl);
                Assert.False(ChestSettings.IsOpen);
                game.Server.PlayersEditChestPrefs = false;
                OpenSettings(game);
                Assert.Contains("You can look at this chest's settings but not change them.", Window());
                Click(game, "OFF");
                Assert.False(game.Server.PrefsOf(ServerRef(game.Chest)).VacuumOn);
            }
        }

        [Fact]
        public void TheSettingsWindowSaysWhyTheServerRefusedOrDidNotAnswer()
        {
            using (TestGame game = new TestGame("[7 - Sharing]", "ShareStats = Never"))
            {
                game.Join();
                OpenSettings(game);
                // Each refusal reason gets its own line. Moving the player 30 m along z gives the
                // distance refusal, and the player is then put back at the origin.
                game.Server.PlayersEditChestPrefs = false;
                Click(game, "ON");
                Assert.EndsWith("This chest is private or inside a ward you are not on", Window());
                game.Server.PlayersEditChestPrefs = true;
                game.Player.transform.position = new Vector3(0f, 0f, 30f);
                Click(game, "ON");
                Assert.EndsWith("Too far from the chest", Window());
                game.Player.transform.position = Vector3.zero;

                // With answers off, the timeout line is still absent after 170 frames but shown by
                // 190. VacuumOn stays true because none of these three clicks changed the server's
                // copy.
                game.Server.AnswerRequests = false;
                Click(game, "ON");
                game.Frames(170);
                Assert.DoesNotContain("The server did not answer", Window());
                game.Frames(20);
                Assert.EndsWith("The server did not answer", Window());
                Assert.True(game.Server.PrefsOf(ServerRef(game.Chest)).VacuumOn);
            }
        }

        [Fact]
        public void ReachStepsStayWithinTwoMetresAndTheServersReachAndLearnKeepsTheTokensThatFit()
        {
            using (TestGame game = new TestGame("[7 - Sharing]", "ShareStats = Never"))
            {
                game.Join();
                WL.ZdoRef chest = ServerRef(game.Chest);
                // Two "-" clicks take 4 m down to 2 m.
                game.Server.ChangeChestPrefs(chest, WL.PrefsField.Radius, new WL.ContainerPrefsMsg { Radius = 4f });
                OpenSettings(game);
                Assert.Contains("Reach:  4 m", Window());
                Click(game, "-");
                Click(game, "-");
                Assert.Equal(2f, game.Server.PrefsOf(chest).Radius);
                Assert.Contains("Reach:  2 m", Window());
                // From 8 m, a single "+" stores 0, which the window shows as the server's own
                // reach, 10 m here.
                game.Server.ChangeChestPrefs(chest, WL.PrefsField.Radius, new WL.ContainerPrefsMsg { Radius = 8f });
                game.Frames(3);
                Click(game, "+");
                Assert.Equal(0f, game.Server.PrefsOf(chest).Radius);
                Assert.Contains("Reach:  10 m (the server's own)", Window());

                // With the server's maximum at 3, "Learn from contents" skips "plain" (no leading
                // $), the repeated $item_a and the 65-character token that does not fit. It keeps
                // a, b and c, stops before $item_d and switches the mode to Filter.
                SetServer(game, WL.ParamKey.PrefsFilterMax, 3);
                foreach (string token in new[] { "$item_a", "plain", "$item_b", "$item_a", "$" + new string('x', 64), "$item_c", "$item_d" })
                {
                    game.Chest.GetInventory().GetAllItems().Add(Item(token, 1));
                }
                Click(game, "Learn from contents");
                WL.ContainerPrefsMsg stored = game.Server.PrefsOf(chest);
                Assert.Equal(WL.VacuumMode.Filter, stored.Mode);
                Assert.Equal(new[] { "$item_a", "$item_b", "$item_c" }, stored.Filter);
                Assert.Contains("Chosen items  (3 of 3)", Window());
            }
        }

        [Fact]
        public void QuickStackMovesTheBagIntoChestsHoldingTheSameItemsAndCountsWhatMoved()
        {
            using (TestGame game = new TestGame())
            {
                game.Join();
                // The chest holds wood and stone. The bag holds wood 12 in row 0, stone 4 in row 1
                // and resin 7 in row 2. Row 0 is skipped by default, and the chest has no resin,
                // so only the 4 stone move: the chest ends with 9 stone and the bag keeps 12 wood
                // and 7 resin. The move effect plays once.
                game.Chest.GetInventory().AddItem(Item("$item_wood", 5));
                game.Chest.GetInventory().AddItem(Item("$item_stone", 5));
                List<ItemDrop.ItemData> bag = game.Player.GetInventory().GetAllItems();
                bag.Add(Item("$item_wood", 12, 0));
                bag.Add(Item("$item_stone", 4, 1));
                bag.Add(Item("$item_resin", 7, 2));
                game.Press(KeyCode.L);
                game.Frames(3);
                Assert.Equal("TopLeft: Stacked 4 items into 1 chest", Toasts().Last());
                Inventory chest = game.Chest.GetInventory(), mine = game.Player.GetInventory();
                Assert.Equal((5, 9, 12, 7), (chest.CountItems("$item_wood"), chest.CountItems("$item_stone"), mine.CountItems("$item_wood"), mine.CountItems("$item_resin")));
                Assert.Equal(1, InventoryGui.instance.m_moveItemEffects.m_played);
            }
        }

        [Fact]
        public void QuickStackTakesTheHotbarWhenAskedAsksTheServerForAChestNobodyAnswersAndStopsWithTheLink()
        {
            // With the hotbar included, row 0's 12 wood move. Because another peer owns the chest,
            // the plug-in first asks the server to open it.
            using (TestGame game = new TestGame("[3 - Containers]", "QuickStackSkipHotbar = false"))
            {
                game.Join();
                List<string> log = Requests(game);
                game.Chest.GetInventory().AddItem(Item("$item_wood", 5));
                game.Player.GetInventory().GetAllItems().Add(Item("$item_wood", 12, 0));
                Zdo(game.Chest).SetOwner(2002L);
                game.Press(KeyCode.L);
                game.Frames(30);
                Assert.Contains(log, l => l.Contains("(OpenContainer) answered Ok"));
                Assert.Equal("TopLeft: Stacked 12 items into 1 chest", Toasts().Last());

                game.Player.GetInventory().GetAllItems().Add(Item("$item_wood", 3, 0));
                Container second = game.SpawnChest();
                second.GetInventory().AddItem(Item("$item_wood", 5));
                Zdo(game.Chest).SetOwner(2002L);
                Zdo(second).SetOwner(2002L);
                // Both chests now belong to the other peer and the server no longer answers, so
                // quick stack is still waiting after 30 frames. Dropping the server link ends the
                // wait, and the 3 wood stay in the bag.
                game.Server.AnswerRequests = false;
                game.Press(KeyCode.L);
                game.Frames(30);
                Assert.True(QuickStack.Busy);
                ZNet.instance.Disconnect(ZNet.instance.GetServerPeer());
                game.Frames(3);
                Assert.False(QuickStack.Busy);
                Assert.Equal(3, game.Player.GetInventory().CountItems("$item_wood"));
            }
        }

        [Fact]
        public void NewDropsAreNudgedInBatchesOfSixteenAtMostFourTimesASecond()
        {
            using (TestGame game = new TestGame("[1 - General]", "VerboseLogging = true"))
            {
                game.Join();
                List<string> log = Requests(game);
                // Twenty drops in one frame give one nudge of 16 at once. No second nudge comes
                // within the next 6 frames, and one more carrying the remaining 4 comes by the
                // 10th. VerboseLogging writes the per-batch lines that the two final checks read.
                for (int i = 0; i < 20; i++) Drop("$item_stone", 1, new Vector3(i, 0f, 40f));
                game.Frames(1);
                Assert.Single(log, l => l.Contains("(VacuumNudge)"));
                game.Frames(6);
                Assert.Single(log, l => l.Contains("(VacuumNudge)"));
                game.Frames(3);
                Assert.Equal(2, log.Count(l => l.Contains("(VacuumNudge)")));
                Assert.Contains(game.Log, l => l.EndsWith("nudged 16 item(s); the server took 16"));
                Assert.Contains(game.Log, l => l.EndsWith("nudged 4 item(s); the server took 4"));

                // Flags without Nudge stop nudging, so a new drop adds no request.
                SetServer(game, WL.ParamKey.VacuumFlags, (ushort)(WL.VacuumFlag.Release | WL.VacuumFlag.Prefs));
                Drop("$item_stone", 1, new Vector3(0f, 0f, 40f));
                game.Frames(10);
                Assert.Equal(2, log.Count(l => l.Contains("(VacuumNudge)")));
            }
        }

        [Fact]
        public void AReleaseOfferIsRefusedWhileThePlayerIsOnTheItemAndOtherwiseHandsItToTheServer()
        {
            using (TestGame game = new TestGame())
            {
                game.Join();
                List<string> log = Requests(game);
                game.Chest.GetInventory().AddItem(Item("$item_stone", 5));
                // The drop 1 m from the player is refused as PlayerOnIt and stays owned here. The
                // one 6 m away passes to peer 1, the server, and is force-sent to it.
                ItemDrop near = Drop("$item_stone", 4, new Vector3(0f, 0f, 1f));
                game.Frames(5);
                Assert.Contains(log, l => l.Contains("kept by its owner (PlayerOnIt)"));
                Assert.True(Zdo(near).IsOwner());

                ItemDrop far = Drop("$item_stone", 3, new Vector3(0f, 0f, 6f));
                ZDOID id = Zdo(far).m_uid;
                game.Frames(15);
                Assert.Equal(1L, ZDOMan.instance.GetZDO(id).GetOwner());
                Assert.Contains((1L, id), ZDOMan.instance.m_forceSent);
                Assert.Contains(log, l => l.Contains("(ReleaseAnswer) answered Ok"));
            }
        }

        [Fact]
        public void ReleaseRulesRefuseInTheirOrder()
        {
            // Each row turns one more of the first three checks true, so the first failing check
            // decides: the first false gives Gone, the second NotOwner and the third Busy. With
            // the fourth false and the fifth true, PlayerOnIt holds even at 50. With the fourth
            // true and the fifth false, it depends on the sixth value against the seventh: refused
            // at 2.7, let go at 2.8 with 2. With both false, the item is let go.
            Assert.Equal(ReleaseReason.Gone, ReleaseRules.Decide(new ReleaseFacts(false, false, false, true, true, 0f, 2f)));
            Assert.Equal(ReleaseReason.NotOwner, ReleaseRules.Decide(new ReleaseFacts(true, false, false, true, true, 0f, 2f)));
            Assert.Equal(ReleaseReason.Busy, ReleaseRules.Decide(new ReleaseFacts(true, true, false, true, true, 0f, 2f)));
            Assert.Equal(ReleaseReason.PlayerOnIt, ReleaseRules.Decide(new ReleaseFacts(true, true, true, false, true, 50f, 2f)));
            Assert.Equal(ReleaseReason.PlayerOnIt, ReleaseRules.Decide(new ReleaseFacts(true, true, true, true, false, 2.7f, 2f)));
            Assert.Equal(ReleaseReason.None, ReleaseRules.Decide(new ReleaseFacts(true, true, true, true, false, 2.8f, 2f)));
            Assert.Equal(ReleaseReason.None, ReleaseRules.Decide(new ReleaseFacts(true, true, true, false, false, 0f, 2f)));
        }

        [Fact]
        public void WhatTheVacuumMovedIsToastedAtMostEveryHalfSecondWhenBothSidesAllowIt()
        {
            using (TestGame game = new TestGame())
            {
                game.Join();
                game.Frames(20);
                // The chest prefab is registered under the hash sent in each entry, so the toast
                // can name it "Chest".
                int hash = "piece_chest_wood".GetStableHashCode();
                GameObject prefab = new GameObject("piece_chest_wood");
                prefab.SetActive(false);
                prefab.AddComponent<Container>().m_name = "Chest";
                ZNetScene.instance.AddPrefab(prefab);
                void Moved(int amount) => game.Server.Push(WL.PushEvent.VacuumMoved, w => WL.VacuumMovedEntry.WriteList(w,
                    new[] { new WL.VacuumMovedEntry { Item = "$item_stone", Amount = (ushort)amount, ChestPrefab = hash, DistanceMetres = 3 } }));
                // Two pushes arrive together and only the first is toasted. The second is never
                // shown, which the final count of 2 confirms. After 15 frames, the push of 6 is
                // shown.
                Moved(4);
                Moved(5);
                game.Frames(2);
                Assert.Equal("TopLeft: Vacuum: +4 item_stone -> Chest", Toasts().Last());
                game.Frames(15);
                Moved(6);
                game.Frames(2);
                Assert.Equal("TopLeft: Vacuum: +6 item_stone -> Chest", Toasts().Last());
                game.Frames(15);
                // Server flags without Toasts suppress the push of 7; VacuumToasts = false on the
                // client side suppresses toasts as well.
                SetServer(game, WL.ParamKey.VacuumFlags, (ushort)WL.VacuumFlag.Prefs);
                Moved(7);
                game.Frames(2);
                Assert.Equal(2, Toasts().Count(t => t.Contains("Vacuum")));
            }
            using (TestGame game = new TestGame("[6 - Vacuum]", "VacuumToasts = false"))
            {
                game.Join();
                game.Server.Push(WL.PushEvent.VacuumMoved, w => WL.VacuumMovedEntry.WriteList(w, new[] { new WL.VacuumMovedEntry { Item = "$item_stone", Amount = 4 } }));
                game.Frames(2);
                Assert.DoesNotContain(Toasts(), t => t.Contains("Vacuum"));
            }
        }

        [Fact]
        public void ToastTextGroupsByChestInFirstSeenOrderAndCountsWhatItLeavesOut()
        {
            VacuumMovedEntry E(string item, int amount, int chest) => new VacuumMovedEntry { Item = item, Amount = (ushort)amount, ChestPrefab = chest };
            // Items are uppercased and chests named "C" plus their hash, so the expected text can
            // be read straight off the entries.
            string Text(params VacuumMovedEntry[] entries) => VacuumText.Toast(entries, t => t.ToUpper(), c => "C" + c);
            // Chest 1 shows its first three items and counts d and e as "+2 more". The zero-amount
            // y is dropped, so chest 3 never appears, and chest 4 alone is the one extra chest.
            // Only two chests are listed.
            Assert.Equal("+1 A, +2 B, +3 C, +2 more -> C1; +7 X -> C2 (+1 more chest)",
                Text(E("a", 1, 1), E("b", 2, 1), E("x", 7, 2), E("c", 3, 1), E("d", 4, 1), E("y", 0, 3), E("e", 5, 1), E("z", 1, 4)));
            // Repeated items are listed again rather than merged, and two extra chests take the
            // plural.
            Assert.Equal("+1 A, +1 A -> C1; +1 B -> C2 (+2 more chests)", Text(E("a", 1, 1), E("b", 1, 2), E("a", 1, 1), E("c", 1, 3), E("d", 1, 4)));
            // When every amount is zero, the text is empty.
            Assert.Equal("", Text(E("a", 0, 1)));
        }
    }
}
