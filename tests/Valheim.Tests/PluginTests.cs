// The plug-in as the host runs it: start-up and feature set-up, the frame and GUI drivers, failure
// isolation, settings and hotkeys, shutdown, and its reactions to the link starting and ending.
extern alias wonderland;

using System;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using Gallanex;
using Gallanex.Containers;
using Gallanex.Link;
using Gallanex.Production;
using Gallanex.UI;
using GallanexLink;
using HarmonyLib;
using UnityEngine;
using Xunit;

namespace Valheim.Tests
{
    /// <summary>
    /// Each test builds its own game, often with config lines, and checks the Harmony patches and
    /// modules the plug-in leaves.
    /// </summary>
    public class PluginTests
    {
        /// <summary>
        /// True only if the method has patch info listing the plug-in's id among its owners.
        /// </summary>
        private static bool PatchedByMod(Type type, string method)
        {
            MethodBase original = AccessTools.Method(type, method);
            Patches info = Harmony.GetPatchInfo(original);
            return info != null && info.Owners.Contains(GallanexPlugin.ModGuid);
        }

        /// <summary>
        /// Counts every patched method the plug-in owns a patch on.
        /// </summary>
        private static int MethodsPatchedByMod() =>
            Harmony.GetAllPatchedMethods().Count(m => Harmony.GetPatchInfo(m).Owners.Contains(GallanexPlugin.ModGuid));

        [Fact]
        public void StartUpOffersTheFeaturesWhoseSettingIsOnAndWhoseGroupApplied()
        {
            using (TestGame game = new TestGame("[3 - Containers]", "GrowContainerRows = false", "[4 - Crafting & Building]", "CraftFromChests = false"))
            {
                Assert.Equal(Feature.Production | Feature.ReliableOpen | Feature.VacuumCoop | Feature.ReportedStats | Feature.BuildFromChests,
                    GallanexFeatures.Offered());
                // With those two settings off, their hooks are not installed.
                Assert.False(PatchedByMod(typeof(Container), "Awake"));
                Assert.False(PatchedByMod(typeof(InventoryGui), "DoCrafting"));
                // Building from chests still needs the escrow group.
                Assert.True(PatchedByMod(typeof(Player), "ConsumeResources"));
                Assert.True(PatchedByMod(typeof(ZNet), "Awake"));
                Assert.True(PanelKit.Available);
                Assert.True(PatchedByMod(typeof(Player), nameof(Player.TakeInput)));
            }
        }

        [Fact]
        public void DisabledLeavesTheGameUntouched()
        {
            // The hotkey press and join exercise the plug-in, yet nothing is patched, offered,
            // linked or opened.
            using (TestGame game = new TestGame("[1 - General]", "Enabled = false"))
            {
                game.Join();
                game.Press(KeyCode.P, KeyCode.LeftControl);
                Assert.Equal(0, MethodsPatchedByMod());
                Assert.Equal(Feature.None, GallanexFeatures.Offered());
                Assert.Equal(LinkState.Dormant, LinkClient.State);
                Assert.False(ProductionPanel.IsOpen);
            }
        }

        // Another mod's transpiler that breaks when Harmony rebuilds the method it sits on.
        private static bool _breakerArmed;

        /// <summary>
        /// Passes code through until armed; armed, it throws whenever Harmony rebuilds the method.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<HarmonyLib.CodeInstruction> Breaker(System.Collections.Generic.IEnumerable<HarmonyLib.CodeInstruction> code)
        {
            if (_breakerArmed) throw new InvalidOperationException("conflicting patch");
            return code;
        }

        [Fact]
        public void AGroupThatFailsIsBackedOutAndItsFeatureNotOffered()
        {
            Harmony other = new Harmony("test.other-mod");
            // Patched before arming, so the other mod's own patch succeeds.
            other.Patch(AccessTools.Method(typeof(Container), nameof(Container.RPC_OpenResponse)),
                transpiler: new HarmonyMethod(typeof(PluginTests), nameof(Breaker)));
            _breakerArmed = true;
            try
            {
                using (TestGame game = new TestGame())
                {
                    // ContainerOpenPatches patched Interact, then failed on RPC_OpenResponse: both are gone.
                    Assert.Equal(Feature.None, GallanexFeatures.Offered() & Feature.ReliableOpen);
                    Assert.False(PatchedByMod(typeof(Container), nameof(Container.Interact)));
                    Assert.False(PatchedByMod(typeof(Container), nameof(Container.RPC_OpenResponse)));
                    // Other groups are unaffected by the failed one.
                    Assert.True(PatchedByMod(typeof(Container), "Awake"));
                    Assert.Contains(game.Log, l => l.Contains("Failed to apply Harmony patch group 'ContainerOpenPatches'"));
                }
            }
            finally
            {
                // Disarmed before unpatching so the transpiler cannot throw during that work.
                _breakerArmed = false;
                other.UnpatchAll(other.Id);
            }
        }

        [Fact]
        public void UpdateAndOnGuiDriveTheModulesWhileTheLinkIsUp()
        {
            using (TestGame game = new TestGame())
            {
                game.Join();
                Assert.True(LinkClient.Active);
                // Ctrl+P opens the production panel.
                game.Press(KeyCode.P, KeyCode.LeftControl);
                game.Frames(2);
                Assert.True(ProductionPanel.IsOpen);
                Assert.Contains("Production", GUI.Drawn);
                // The panel's poll went out and the server's answer came back through the link.
                Assert.Contains("No fireplace, smelter or kiln within 32 m", GUI.Drawn);
                // The open panel holds the game's input.
                Assert.False(game.Player.TakeInput());
            }
        }

        [Fact]
        public void AFailingModuleIsReportedAtMostOncePerMinutePerCause()
        {
            using (TestGame game = new TestGame())
            {
                Action fail = () => throw new InvalidOperationException("broken");
                // Module a fails at 0 s and is logged; again at 30 s, within the minute, not
                // logged; module b is its own cause and is logged.
                game.Plugin.Guard("module a", fail);
                game.Frames(30, 1f);
                game.Plugin.Guard("module a", fail);
                game.Plugin.Guard("module b", fail);
                game.Frames(31, 1f);
                // At 61 s module a is past the minute and is logged a second time.
                game.Plugin.Guard("module a", fail);
                Assert.Equal(2, game.Log.Count(l => l.Contains("[module a] InvalidOperationException: broken")));
                Assert.Equal(1, game.Log.Count(l => l.Contains("[module b]")));
            }
        }

        [Fact]
        public void SettingsComeFromTheConfigFileAndHotkeysNeedExactlyTheirModifiers()
        {
            using (TestGame game = new TestGame("[2 - Production]", "BulkRadius = 150", "[3 - Containers]", "QuickStackKey = L + RightShift"))
            {
                // 150 is held to 100.
                Assert.Equal(100f, GallanexConfig.BulkRadius.Value);
                KeyboardShortcut stack = GallanexConfig.QuickStackKey.Value;
                // The config's "L + RightShift" reads as "Shift+L", and below the left shift
                // satisfies it.
                Assert.Equal("Shift+L", Hotkeys.Describe(stack));
                Assert.Equal("Ctrl+Shift+H", Hotkeys.Describe(GallanexConfig.AllOffKey.Value));
                Assert.Equal("(unbound)", Hotkeys.Describe(new KeyboardShortcut(KeyCode.None)));

                Input.Press(KeyCode.LeftShift);
                Input.Press(KeyCode.L);
                Assert.True(Hotkeys.IsDownExact(stack));
                // A bare L shortcut fails while Shift is held, and adding Ctrl breaks the Shift+L
                // match.
                Assert.False(Hotkeys.IsDownExact(new KeyboardShortcut(KeyCode.L)));
                Input.Press(KeyCode.LeftControl);
                Assert.False(Hotkeys.IsDownExact(stack));
                Input.EndFrame();
                Input.Release(KeyCode.LeftControl);
                // Held, not pressed this frame.
                Assert.False(Hotkeys.IsDownExact(stack));
                Input.Release(KeyCode.L);
                Input.Release(KeyCode.LeftShift);
            }
        }

        [Fact]
        public void ShutdownRemovesEveryPatch()
        {
            TestGame game = new TestGame();
            // More than 10 patched methods after start-up, none after dispose.
            Assert.True(MethodsPatchedByMod() > 10);
            game.Dispose();
            Assert.Equal(0, MethodsPatchedByMod());
        }

        [Fact]
        public void ContainerSpecsFollowTheServerAndEveryModuleIsClearedWhenTheLinkEnds()
        {
            using (TestGame game = new TestGame())
            {
                // Before the join the chest has the game's 2 rows.
                Assert.Equal(2, game.Chest.m_height);
                game.Join();
                // The server sizes this chest at 4 rows: the live chest grows, and a new one is born with 4.
                Assert.True(ContainerSpecs.IsListed(game.Chest));
                Assert.Equal(4, game.Chest.m_inventory.m_height);
                Assert.Equal(4, game.SpawnChest().m_height);

                // An empty param bag lists no containers, so the chest drops out of the list.
                game.Server.Params = new wonderland::GallanexLink.ParamBag();
                game.Server.ResendWelcome();
                game.Frames(3);
                Assert.False(ContainerSpecs.IsListed(game.Chest));

                game.Server.Params = wonderland::Wonderland.WonderlandServer.DefaultParams();
                game.Server.PushConfig();
                game.Press(KeyCode.P, KeyCode.LeftControl);
                game.Frames(2);
                Assert.True(ContainerSpecs.IsListed(game.Chest));
                Assert.True(ProductionPanel.IsOpen);

                // Disconnecting clears the specs and closes the panel at once.
                ZNet.instance.Disconnect(ZNet.instance.GetServerPeer());
                Assert.False(LinkClient.Active);
                Assert.False(ContainerSpecs.IsListed(game.Chest));
                Assert.False(ProductionPanel.IsOpen);
                Assert.Contains(game.Log, l => l.Contains("Link to the server ended"));
                game.Frames(1);
                // One frame later the game takes input again, now that the panel is closed.
                Assert.True(game.Player.TakeInput());
            }
        }
    }
}
