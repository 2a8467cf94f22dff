// Crafting and building from nearby chests as the plug-in joins them, against the stand-in Wonderland
// server: the craft, refusals and timeouts, the build, escrow and its outbox, the requirement hint,
// the stock estimate, the save after a chest craft, the link ending, the menu tint and the batch
// compatibility; then the rules they rest on.
extern alias wonderland;

using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Bootstrap;
using Gallanex.Crafting;
using Gallanex.Link;
using GallanexLink;
using HarmonyLib;
using TMPro;
using UnityEngine;
using Xunit;

namespace Valheim.Tests
{
    /// <summary>
    /// Each test builds its own game through Start and disposes it with using; the fields below are
    /// set by Start and read by the helpers and asserts.
    /// </summary>
    public class CraftingTests
    {
        private TestGame _game;
        private ItemDrop _wood;
        private ItemDrop _product;

        private Inventory Bag => _game.Player.GetInventory();
        private Inventory Chest => _game.Chest.GetInventory();
        /// <summary>
        /// Joins every message the HUD has shown, so a Contains check passes if any one of them
        /// holds the text.
        /// </summary>
        private string Toasts => string.Join(" | ", MessageHud.instance.m_shown.ToArray());

        /// <summary>
        /// Counts by the shared item name, so the count covers every stack with that name, not one
        /// ItemDrop instance.
        /// </summary>
        private int Count(Inventory inventory, ItemDrop item) => inventory.CountItems(item.m_itemData.m_shared.m_name);

        /// <summary>A joined game whose bag and chest hold wood; the server's log goes to the game's log.</summary>
        private TestGame Start(int bag, int chest, params string[] config)
        {
            // The server log is hooked only after Join, so the game log gets the server's lines
            // from the join on; the items are given after that.
            _game = new TestGame(config);
            _game.Join();
            _game.Server.Log = _game.Log.Add;
            _wood = TestGame.Item("wood", "$item_wood", 50);
            _product = TestGame.Item("club", "$item_club", 1);
            TestGame.Give(Bag, _wood, bag);
            TestGame.Give(Chest, _wood, chest);
            return _game;
        }

        /// <summary>
        /// A one-line recipe that makes the club from the given amount of wood per craft.
        /// </summary>
        private Recipe RecipeFor(int wood) => new Recipe { m_item = _product, m_resources = new[] { new Piece.Requirement { m_resItem = _wood, m_amount = wood } } };

        private Piece PieceFor(int wood)
        {
            Piece piece = new GameObject("woodwall").AddComponent<Piece>();
            piece.m_resources = new[] { new Piece.Requirement { m_resItem = _wood, m_amount = wood } };
            return piece;
        }

        /// <summary>
        /// The recipe is set before Show and the press comes last, as a player would pick a recipe
        /// and then press craft.
        /// </summary>
        private void Press(Recipe recipe)
        {
            InventoryGui.instance.m_craftRecipe = recipe;
            InventoryGui.instance.Show(null);
            InventoryGui.instance.OnCraftPressed();
        }

        /// <summary>In place mode with the piece selected long enough for the build session to hold its share.</summary>
        private void Select(Piece piece)
        {
            // The frames let the build session reserve its chest share before the test places or
            // consumes anything.
            _game.Player.m_placeMode = true;
            _game.Player.m_selectedPiece = piece;
            _game.Frames(30);
        }

        [Fact]
        public void ACraftTakesTheBagsShortfallFromTheChestsAndCommitsIt()
        {
            using (Start(bag: 6, chest: 20))
            {
                // Bag 6, chest 20, recipe 10: the bag is 4 short, so 4 come from the chest,
                // leaving 0 in the bag and 16 in the chest, with the toast and the commit log both
                // reading 4.
                Press(RecipeFor(10));
                // The craft waits on the server round trips, so frames are run before anything is
                // checked.
                _game.Frames(90);
                Assert.Equal((1, 0, 16), (Count(Bag, _product), Count(Bag, _wood), Count(Chest, _wood)));
                Assert.Contains("From chests: 4", Toasts);
                Assert.Contains(_game.Log, l => l.Contains("committed: 4"));
            }
        }

        [Theory]
        [InlineData(true, 1)]
        [InlineData(false, 0)]
        public void TheCharacterIsSavedAfterAChestCraftWhenTheSettingIsOn(bool on, int saves)
        {
            using (Start(6, 20, "[4 - Crafting & Building]", "SaveAfterChestCraft = " + on))
            {
                // Past the gap after any earlier save, with any save still pending done.
                Time.Advance(25f);
                _game.Frames(1);
                // A baseline, so only saves made after the craft are counted.
                int before = Game.instance.m_playerProfile.m_saves;
                Press(RecipeFor(10));
                _game.Frames(180);
                Assert.Equal(saves, Game.instance.m_playerProfile.m_saves - before);
            }
        }

        [Fact]
        public void ARefusedReservationStopsTheCraftAndSaysWhy()
        {
            using (Start(6, 20))
            {
                // Barring this client's own UID makes the server refuse the reservation.
                _game.Server.CraftBarred.Add(ZRoutedRpc.instance.GetUID());
                Press(RecipeFor(10));
                _game.Frames(90);
                Assert.Contains("Not allowed to use the chests here", Toasts);
                // Nothing moves on a refusal: no club, bag still 6, chest still 20, and the craft
                // timer reads -1.
                Assert.Equal((0, 6, 20, -1f), (Count(Bag, _product), Count(Bag, _wood), Count(Chest, _wood), InventoryGui.instance.m_craftTimer));
            }
        }

        [Fact]
        public void AnUnansweredReservationTimesOutAndALateOkIsHandedBack()
        {
            using (Start(6, 20))
            {
                // The server holds requests unanswered; 200 frames outlast the client's wait.
                _game.Server.AnswerRequests = false;
                Press(RecipeFor(10));
                _game.Frames(200);
                Assert.Contains("Wonderland did not answer - nothing was used", Toasts);
                _game.Server.AnswerRequests = true;
                // The held OK arrives only after the client gave up; the log notes it, and the
                // chest stays at 20, so the late hold is handed back rather than used.
                _game.Server.AnswerHeld();
                _game.Frames(5);
                Assert.Contains(_game.Log, l => l.Contains("arrived after the wait ended"));
                Assert.Equal((0, 20), (Count(Bag, _product), Count(Chest, _wood)));
            }
        }

        [Fact]
        public void APieceIsPlacedWithTheChestsShareAndTheRestGoesBackWhenBuildingStops()
        {
            // Bag 4, wall 6: the chest's share is 2.
            using (Start(4, 20))
            {
                Piece wall = PieceFor(6);
                Select(wall);
                Assert.True(_game.Player.PlacePiece(wall, Vector3.zero));
                // Placing the wall empties the bag, so the other 2 come from the hold.
                Assert.Equal(0, Count(Bag, _wood));
                _game.Player.m_placeMode = false;
                _game.Frames(200);
                // After building stops the chest ends at 18: the 2 used for the wall are gone and
                // the rest of the hold is back.
                Assert.Equal(18, Count(Chest, _wood));
                Assert.False(Escrow.Disabled);
            }
        }

        [Fact]
        public void AConsumptionOfAHeldPieceWithAnotherQualitySwitchesEscrowOffAndHandsTheHoldBack()
        {
            using (Start(4, 20))
            {
                try
                {
                    Piece wall = PieceFor(6);
                    Select(wall);
                    // The quality argument here differs from the one the held share was built for.
                    _game.Player.ConsumeResources(wall.m_resources, 1, -1, 1);
                    _game.Frames(5);
                    // Escrow turns itself off, the chest's wood is returned (back to 20), and
                    // building from chests stops.
                    Assert.True(Escrow.Disabled);
                    Assert.Equal(20, Count(Chest, _wood));
                    Assert.False(CraftPatches.BuildLive());
                }
                finally
                {
                    // Disabled is static and outlives this game, so it is switched back on for the
                    // tests that follow.
                    typeof(Escrow).GetProperty(nameof(Escrow.Disabled)).SetValue(null, false);
                }
            }
        }

        [Fact]
        public void ACommitTheServerDoesNotAnswerIsResentUntilItLands()
        {
            using (Start(6, 20))
            {
                Press(RecipeFor(10));
                // Five frames let the reservation be answered before the server stops answering,
                // so only the commit is held and resent.
                _game.Frames(5);
                _game.Server.AnswerRequests = false;
                _game.Frames(150);
                _game.Server.AnswerRequests = true;
                _game.Server.AnswerHeld();
                _game.Frames(5);
                // Exactly one commit takes effect; the resends the server no longer knows answer
                // NotFound, and none is logged as an unknown ticket.
                Assert.Single(_game.Log, l => l.Contains("committed"));
                Assert.Contains(_game.Log, l => l.Contains("(CraftCommit) answered NotFound"));
                Assert.DoesNotContain(_game.Log, l => l.Contains("did not know ticket"));
                // With the commit landed, the outbox must stop: no further CraftCommit sends in
                // the next 60 frames.
                int sent = _game.Log.Count(l => l.Contains("(CraftCommit)"));
                _game.Frames(60);
                Assert.Equal(sent, _game.Log.Count(l => l.Contains("(CraftCommit)")));
            }
        }

        [Fact]
        public void ARequirementTheChestsCompleteIsTintedAndItsTooltipCountsThem()
        {
            using (Start(6, 20))
            {
                InventoryGui.instance.m_craftRecipe = RecipeFor(10);
                InventoryGui.instance.Show(null);
                _game.Frames(1);
                Transform row = InventoryGui.instance.m_recipeRequirementList[0];
                // Bag 6 alone cannot pay 10, but with the chest's 20 it can, so the amount takes
                // the chest colour and the tooltip adds the chest count.
                Assert.Equal(CraftPatches.FromChests, row.Find("res_amount").GetComponent<TMP_Text>().color);
                Assert.EndsWith("\n20 in nearby chests", row.GetComponent<UITooltip>().m_text);
            }
        }

        [Fact]
        public void TheStockEstimateCountsOnlyUsableChestsInRange()
        {
            using (Start(0, 20))
            {
                // Four more chests with 5 wood each, none of which may count: one 30 m away, one
                // in use, one private to creator 99, and one whose prefab name the server does not
                // list.
                Container far = _game.SpawnChest();
                far.transform.position = new Vector3(30f, 0f, 0f);
                Container open = _game.SpawnChest();
                open.SetInUse(true);
                Container others = _game.SpawnChest();
                others.m_private = true;
                others.m_creator = 99;
                Container unlisted = new GameObject("piece_barrel").AddComponent<Container>();
                foreach (Container c in new[] { far, open, others, unlisted }) TestGame.Give(c.GetInventory(), _wood, 5);
                // Cleared so the estimate is worked out after the gifts above; only the test
                // chest's 20 remain.
                ChestStock.Clear();
                Assert.Equal(20, ChestStock.Count(_wood.m_itemData.m_shared.m_name, Vector3.zero));
            }
        }

        [Fact]
        public void TheLinkEndingForgetsTheHoldsAndTheServerReturnsThemAtExpiry()
        {
            using (Start(4, 20))
            {
                // Bag 4, piece 6: a session that holds at least 2 from the chest.
                Select(PieceFor(6));
                Assert.NotNull(BuildSession.Current);
                // Ending the link drops the session at once, but the client does not hand the hold
                // back itself.
                ZNet.instance.Disconnect(ZNet.instance.GetServerPeer());
                _game.Frames(2);
                Assert.Null(BuildSession.Current);
                int held = 20 - Count(Chest, _wood);
                _game.Frames(10);
                // The held amount must stay the same over the next frames: only the server's
                // expiry returns it.
                Assert.True(held >= 2 && held == 20 - Count(Chest, _wood), "nothing handed back before the expiry");
                // 31 × 30 frames, then the whole hold is back in the chest.
                _game.Frames(31 * 30);
                Assert.Equal(20, Count(Chest, _wood));
            }
        }

        [Fact]
        public void TheMenusShowWhatTheChestsCompleteInTheChestColour()
        {
            using (Start(6, 20))
            {
                // With bag 6 and chest 20: 10 needs the chests (chest colour), 40 exceeds the 26
                // in all (grey), 5 the bag pays alone (white).
                InventoryGui.instance.m_availableRecipes.AddRange(new[] { RecipeFor(10), RecipeFor(40), RecipeFor(5) });
                InventoryGui.instance.Show(null);
                Color[] colours = Enumerable.Range(0, 3).Select(i => InventoryGui.instance.m_recipeListRoot.GetChild(i).Find("name").GetComponent<TMP_Text>().color).ToArray();
                Assert.Equal(new[] { CraftPatches.FromChests, new Color(0.5f, 0.5f, 0.5f), Color.white }, colours);

                BuildUiPieceButton icon = new GameObject("icon").AddComponent<BuildUiPieceButton>();
                icon.m_piece = PieceFor(10);
                icon.UpdateRequirements(_game.Player);
                // The build icon says buildable for 10 even though the player alone lacks the
                // wood; for 40 the chests cannot make it up either.
                Assert.True(icon.m_canBuild);
                Assert.False(_game.Player.HaveRequirements(icon.m_piece, Player.RequirementMode.CanBuild));
                icon.m_piece = PieceFor(40);
                icon.UpdateRequirements(_game.Player);
                Assert.False(icon.m_canBuild);
            }
        }

        [Fact]
        public void ABatchOfTheOtherCraftingPlugInIsHeldAndConsumedAsOne()
        {
            const string aaa = "Azumatt.AzuAntiArthriticCrafting";
            using (Start(6, 20))
            {
                try
                {
                    Chainloader.LoadPlugin<AzuAntiArthriticCrafting.AaaPlugin>();
                    // A batch of 3 at 4 wood each needs 12: bag 6 plus 6 from the chest, leaving
                    // 14, with 3 clubs made and escrow still on.
                    AzuAntiArthriticCrafting.Patches.InventoryGuiShowCraftingPanelPatch.CurrentCraftAmount = 3;
                    Press(RecipeFor(4));
                    _game.Frames(90);
                    Assert.Equal((3, 0, 14), (Count(Bag, _product), Count(Bag, _wood), Count(Chest, _wood)));
                    Assert.False(Escrow.Disabled);
                }
                finally
                {
                    // Removes the other plug-in, its batch size and its patches, and turns escrow
                    // back on, so no later test sees them.
                    Chainloader.PluginInfos.Remove(aaa);
                    AzuAntiArthriticCrafting.Patches.InventoryGuiShowCraftingPanelPatch.CurrentCraftAmount = 1;
                    new Harmony(aaa).UnpatchAll(aaa);
                    typeof(Escrow).GetProperty(nameof(Escrow.Disabled)).SetValue(null, false);
                }
            }
        }

        private static List<Need> Needs(params (string Item, int Amount)[] rows) => rows.Select(r => new Need(r.Item, r.Amount)).ToList();

        /// <summary>
        /// Sums the amounts listed for a name; a name that is not listed has 0.
        /// </summary>
        private static Func<string, int> Has(params (string Item, int Amount)[] rows) => name => rows.Where(r => r.Item == name).Sum(r => r.Amount);

        [Fact]
        public void EscrowMathSplitsARequirementBetweenBagAndHold()
        {
            // Wood rows 10 and 2 make 12 against 5 in the bag, so 7 are short; stone is covered
            // and the zero row drops out.
            Assert.Equal(Needs(("w", 7)), EscrowMath.Shortfall(Needs(("w", 10), ("w", 2), ("s", 4), ("x", 0)), Has(("w", 5), ("s", 4))));

            var held = new Dictionary<string, int> { ["w"] = 6 };
            // Need 10 wood with 6 held: the bag pays 4 of its 5, and all 4 stone.
            Assert.True(EscrowMath.BagShare(Needs(("w", 10), ("s", 4)), held, Has(("w", 5), ("s", 4)), out List<Need> fromBag));
            Assert.Equal(Needs(("w", 4), ("s", 4)), fromBag);
            // With only 3 wood in the bag the bag's share of 4 cannot be paid.
            Assert.False(EscrowMath.BagShare(Needs(("w", 10), ("s", 4)), held, Has(("w", 3), ("s", 4)), out _));
            // A hold for an item the need does not list is refused, and so is a hold larger than
            // the need.
            Assert.False(EscrowMath.BagShare(Needs(("s", 4)), held, Has(("s", 4)), out _));
            Assert.False(EscrowMath.BagShare(Needs(("w", 5)), held, Has(("w", 9)), out _));
            // Covers asks only whether hold plus bag reach the need: 6 + 4 reaches 10, 6 + 3 does
            // not.
            Assert.True(EscrowMath.Covers(Needs(("w", 10)), held, Has(("w", 4))));
            Assert.False(EscrowMath.Covers(Needs(("w", 10)), held, Has(("w", 3))));

            // The next placement: the bag pays this one's rest first.
            Assert.Equal(Needs(("w", 6)), EscrowMath.NextShortfall(Needs(("w", 6)), new Dictionary<string, int> { ["w"] = 2 }, Has(("w", 4))));
            // Need 6 with 2 held: the bag pays the current rest of 4 first. From 4 nothing is
            // left, so the next placement is 6 short; from 8, 4 are left, so it is 2 short.
            Assert.Equal(Needs(("w", 2)), EscrowMath.NextShortfall(Needs(("w", 6)), new Dictionary<string, int> { ["w"] = 2 }, Has(("w", 8))));
            // No hold: 12 minus this placement's 6 leaves 6, which covers the next one.
            Assert.Empty(EscrowMath.NextShortfall(Needs(("w", 6)), null, Has(("w", 12))));

            CraftNeed Row(string item, ushort amount) => new CraftNeed { Item = item, Amount = amount };
            // Taken rows are summed per item and must match the need exactly: 2 + 3 matches 5, 4
            // does not, and an extra item fails.
            Assert.True(EscrowMath.TakenMatches(new[] { Row("w", 2), Row("w", 3) }, Needs(("w", 5))));
            Assert.False(EscrowMath.TakenMatches(new[] { Row("w", 4) }, Needs(("w", 5))));
            Assert.False(EscrowMath.TakenMatches(new[] { Row("w", 5), Row("s", 1) }, Needs(("w", 5))));
        }

        [Fact]
        public void CraftMathScalesByQualityAndMultiplierAndKeepsToTheStationsResources()
        {
            using (Start(0, 0))
            {
                CraftingStation forge = new GameObject("forge").AddComponent<CraftingStation>();
                Piece.Requirement plain = new Piece.Requirement { m_resItem = _wood, m_amount = 5, m_amountPerLevel = 2 };
                Piece.Requirement upgrader = new Piece.Requirement { m_resItem = _wood, m_amount = 1, m_upgraderResource = true };
                // Without a station only plain requirements count; at an upgrader station only
                // upgrader ones do.
                Assert.Equal((true, false), (CraftMath.Applies(null, plain), CraftMath.Applies(null, upgrader)));
                forge.m_upgrader = true;
                Assert.Equal((false, true), (CraftMath.Applies(forge, plain), CraftMath.Applies(forge, upgrader)));
                // No station, so the upgrader row drops; the 12 fits quality 4 at 2 per level, (4
                // − 1) × 2 = 6, doubled by the multiplier.
                Assert.Equal(Needs(("$item_wood", 12)), CraftMath.RequiredNeeds(_game.Player, new[] { plain, upgrader }, 4, 2));
                // A recipe that needs only one of its ingredients is never completed from chests.
                Assert.False(CraftMath.ChestsMakeUpTheDifference(_game.Player, new Recipe { m_resources = new[] { plain }, m_requireOnlyOneIngredient = true }, 1, 1));
            }
        }

        [Fact]
        public void RetryWaitsLongerForRefusalsThatWillNotPassSoon()
        {
            // Denials and out-of-range refusals wait 15 s, a shortage 3 s, a busy server and a
            // timeout 1.5 s.
            Assert.Equal(new[] { 15f, 15f, 3f, 1.5f, 1.5f },
                new[] { Status.Denied, Status.OutOfRange, Status.Insufficient, Status.Busy, LinkClient.TimedOut }.Select(RetryPolicy.AfterFailure).ToArray());
        }

        [Fact]
        public void ABurstOfSaveRequestsCostsOneSaveAndSavesKeepTheirGap()
        {
            // A 3 s delay after a request and a 20 s gap between saves.
            SaveSchedule schedule = new SaveSchedule(3f, 20f);
            schedule.Request(10f);
            schedule.Request(12f);
            // The second request does not push the save back: it is due at 10 + 3 = 13.
            Assert.Equal((false, true), (schedule.Due(12.9f), schedule.Due(13f)));
            schedule.Done(100f);
            schedule.Request(105f);
            // A request at 105 would be due at 108, but the gap from the save at 100 holds it
            // until 120.
            Assert.Equal((false, true), (schedule.Due(119f), schedule.Due(120f)));
            schedule.Done(120f);
            schedule.Request(200f);
            // Long past the gap, the plain delay applies again: 200 + 3.
            Assert.Equal((false, true), (schedule.Due(202f), schedule.Due(203f)));
        }
    }
}
