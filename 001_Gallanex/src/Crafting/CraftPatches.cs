/*
 * Hooks the game's crafting at four points and drives a one-at-a-time reservation through a small
 * state machine. CountPatch raises the panel's item check so a chest-covered craft can be pressed;
 * PressPatch hands the accepted press to OnCraftPressed, which works out the shortfall and asks
 * the server to reserve it. ClampPatch holds the craft timer at zero until OnReserveReply moves
 * the session from Requesting to Held. The DoCrafting prefix checks again that the hold still fits
 * the craft, Settle is reached through the ticket's owner when materials are used, and the
 * finalizer and Update release anything left unsettled.
 */
using System;
using System.Collections.Generic;
using Gallanex.Link;
using HarmonyLib;
using UnityEngine;
using GallanexLink;

namespace Gallanex.Crafting
{
    /// <summary>
    /// Harmony finds the nested patch classes through their attributes.
    /// </summary>
    internal static class CraftPatches
    {
        // The tint for resources that come from chests.
        internal static readonly Color FromChests = new Color(0.55f, 0.8f, 1f);

        /// <summary>
        /// CraftLive and BuildLive each need the server feature, the local setting and the escrow
        /// not being disabled.
        /// </summary>
        internal static bool CraftLive()  { return LinkClient.Has(Feature.CraftFromChests) && GallanexConfig.CraftFromChests.Value && !Escrow.Disabled; }
        internal static bool BuildLive()  { return LinkClient.Has(Feature.BuildFromChests) && GallanexConfig.BuildFromChests.Value && !Escrow.Disabled; }

        // The count the crafting panel trusts, raised only under narrow
        // conditions.  Everywhere else the method's result is unmodified.
        [HarmonyPatch(typeof(Player), nameof(Player.HaveRequirementItems))]
        internal static class CountPatch
        {
            [HarmonyPostfix]
            static void Postfix(Player __instance, Recipe piece, bool discover, int qualityLevel, int amount, ref bool __result)
            {
                // Only a false result is ever raised; calls made with discover set, and calls
                // while the feature is off, keep the original answer.
                if (__result || discover || !CraftLive()) return;
                // Checks made for any player other than the local one are left alone.
                if (__instance != Player.m_localPlayer) return;
                // Only while the inventory panel is open; closed-panel
                // behaviour is unchanged.
                if (InventoryGui.instance == null || !InventoryGui.IsVisible()) return;
                try
                {
                    var active = CraftSession.Active;
                    // The hold raises the count for exactly the craft it was
                    // fetched for.  Any other recipe gets the ordinary
                    // chest-aware count, and the prefix refuses a mismatched
                    // craft when it comes for real.
                    if (active != null && piece.m_resources == active.Source && qualityLevel == active.Quality && amount == active.Multiplier)
                    {
                        // The bag must still cover its share next to what the
                        // hold earned.
                        if (EscrowMath.BagShare(CraftMath.RequiredNeeds(__instance, active.Source, qualityLevel, amount), active.Held, CraftMath.Bag(__instance), out _))
                            __result = true;
                    }
                    else if (!CraftSession.InDoCrafting && CraftMath.ChestsMakeUpTheDifference(__instance, piece, qualityLevel, amount))
                    {
                        __result = true;
                        if (MenuView.RecipeList.Open(Time.frameCount)) MenuView.NoteFromChests(piece);
                    }
                }
                catch (Exception ex) { GallanexPlugin.Instance.Report("craft count", ex); }
            }
        }

        // The reservation is asked the moment the press is accepted,
        // concurrent with the vanilla swing.
        [HarmonyPatch(typeof(InventoryGui), nameof(InventoryGui.OnCraftPressed))]
        internal static class PressPatch
        {
            [HarmonyPostfix]
            static void Postfix(InventoryGui __instance)
            {
                // OnCraftPressed reads the craft timer itself to tell whether the press actually
                // started a craft.
                try { CraftSession.OnCraftPressed(__instance); }
                catch (Exception ex) { GallanexPlugin.Instance.Report("craft press", ex); }
            }
        }

        // While the reservation is still being asked, the craft timer is held
        // at zero so the swing cannot finish before the answer arrives.
        [HarmonyPatch(typeof(InventoryGui), nameof(InventoryGui.UpdateRecipe))]
        internal static class ClampPatch
        {
            [HarmonyPostfix]
            static void Postfix(InventoryGui __instance)
            {
                // This runs every time the recipe is updated, so the timer is pushed back to zero
                // again and again until the reply arrives.
                CraftSession.ClampTimer(__instance);
            }
        }

        // The prefix revalidates the hold right before vanilla consumes the
        // materials and refuses the craft if anything changed.
        [HarmonyPatch(typeof(InventoryGui), "DoCrafting")]
        internal static class DoCraftingPatch
        {
            [HarmonyPrefix]
            static bool Prefix(InventoryGui __instance, Player player)
            {
                // Returning false skips the game's DoCrafting entirely, so nothing is consumed.
                return CraftSession.BeforeDoCrafting(__instance, player);
            }

            // Any exit the prefix did not settle — a cancelled timer, a
            // changed recipe, an exception anywhere — releases whatever was
            // earned rather than leaking it.  Runs after the method on every
            // path.
            [HarmonyFinalizer]
            static void Finalizer()
            {
                // This clears the in-craft flag on every exit, including exits where the prefix
                // refused the craft.
                CraftSession.AfterDoCrafting();
            }
        }
    }

    // The live reservation between the press and the swing.  One hold at a
    // time per client, abandon on every doubt: a craft that cannot be proven
    // identical to the one approved is cancelled before any material is
    // consumed.  Every failure here releases what the ticket earned.
    internal static class CraftSession
    {
        // Nobody sits on the button forever: an unanswered ask must not keep
        // the craft waiting.
        const float RequestPatienceSeconds = 10f;
        /// <summary>
        /// Added to the swing time before it is compared with the time left on the reservation.
        /// </summary>
        const float FinishMarginSeconds = 1f;   // the finish tick's own allowance

        /// <summary>
        /// None goes to Requesting on a press, Requesting goes to Held on an approved reply, and
        /// any settle, abort or lost link returns to None.
        /// </summary>
        enum Phase { None, Requesting, Held }
        static Phase _phase;
        /// <summary>
        /// Raised on every press and every reset; a reply carries the value from its own press, so
        /// a reply that comes back after a reset is recognised as stale.
        /// </summary>
        static int _generation;
        static Ticket _ticket;
        /// <summary>
        /// The moment of the ask, which Update measures RequestPatienceSeconds from.
        /// </summary>
        static float _startedAt;
        static bool _inDoCrafting;

        // The one predicate every craft consumption path reads.  Not live
        // while settled or unconfirmed, so a second swing on the same press
        // gets no claim on any materials.
        public static Ticket Active => _phase == Phase.Held && _ticket is { Settled: false } ? _ticket : null;

        // True from the DoCrafting prefix until its finalizer or a settle.
        public static bool InDoCrafting => _inDoCrafting;

        static bool Live()
        {
            return LinkClient.Has(Feature.CraftFromChests) && GallanexConfig.CraftFromChests.Value && !Escrow.Disabled;
        }

        // The press.  Runs once per button press on the local client, after
        // vanilla has accepted it.  Ruling out: modes where the press can
        // never cost anything, and anything the chests visibly cannot cover.
        public static void OnCraftPressed(InventoryGui gui)
        {
            // One press, one use: a press while a session is live abandons
            // the earlier hold.
            if (_phase != Phase.None) Abort("another craft was started");
            // The earlier hold is dropped before the feature check, so switching the feature off
            // still releases it.
            if (!Live()) return;
            // A negative timer means the game did not start a craft for this press.
            if (gui.m_craftTimer < 0f) return;
            var player = Player.m_localPlayer;
            var recipe = gui.m_craftRecipe;
            if (player == null || recipe == null || recipe.m_requireOnlyOneIngredient || CraftMath.IsFree(player)) return;

            var station = player.GetCurrentCraftingStation();
            int quality = CraftMath.Quality(gui.m_craftUpgradeItem);
            // A single craft counts as multiplier 1, so the scaled needs match what the press will
            // consume.
            int multiplier = gui.m_multiCrafting ? gui.m_multiCraftAmount : AaaCompat.BatchUnits(gui);
            var source = recipe.m_resources;

            var lack = EscrowMath.Shortfall(CraftMath.RequiredNeeds(player, source, quality, multiplier), CraftMath.Bag(player));
            // Shortfalls of more than 32 names are left to the game without asking.
            if (lack.Count == 0 || lack.Count > CraftReserveReq.MaxNeeds) return;   // enough in hand, or not practically coverable
            if (!CraftMath.ChestsAppearToCover(lack, source, ChestStock.CenterFor(player, station)))
            {
                // The chests cannot cover it either; when the bag alone falls
                // short, stop the craft and say why.
                if (!player.HaveRequirements(recipe, false, quality, multiplier))
                {
                    gui.m_craftTimer = -1f;   // cancel the craft
                    Toasts.Show("Not enough materials in your inventory or the nearby chests");
                }
                return;
            }

            var purpose = gui.m_craftUpgradeItem != null ? CraftPurpose.Upgrade : CraftPurpose.Craft;
            // The callback keeps this number so OnReserveReply can tell whether its press is still
            // current.
            int generation = ++_generation;
            _phase = Phase.Requesting;
            _ticket = null;
            _startedAt = Time.unscaledTime;

            // The lack, resources, quality and multiplier from the press are captured, so the
            // ticket records what was asked for even if the panel changes later.
            bool sent = Escrow.Reserve(purpose, StationRef(station), lack, (reply, status) =>
            {
                OnReserveReply(generation, purpose, lack, source, quality, multiplier, reply, status);
            });
            if (!sent)
            {
                // No ask went out, so the session returns to None and the swing is cancelled.
                _phase = Phase.None;
                gui.m_craftTimer = -1f;
                Toasts.Show("Wonderland: one moment, then try again");
            }
        }

        static void OnReserveReply(int generation, CraftPurpose purpose, List<Need> lack, Piece.Requirement[] source, int quality, int multiplier, CraftReserveReply reply, Status status)
        {
            // Stale when an abort, settle or new press has raised the generation, or the phase has
            // left Requesting; any reservation the server made is cancelled.
            if (generation != _generation || _phase != Phase.Requesting)
            {
                if (reply != null) Escrow.Cancel(reply.Id);   // the press is gone; nothing may wait on this ticket.
                return;
            }
            // A null reply is a refusal, and its status chooses the message.
            if (reply == null) { Fail(Why(status)); return; }

            // Owner sends the ticket's settle back to CraftSession.Settle; crafts use an empty
            // key.
            _ticket = Escrow.MakeTicket(reply, purpose, lack, source, quality, multiplier, "", Owner);
            var gui = InventoryGui.instance;
            // With the timer already negative the duration check is skipped, and Update aborts the
            // hold on its next run.
            if (gui != null && gui.m_craftTimer >= 0f)
            {
                // If the swing takes 3 s with the timer at 0 and the deadline is 2.5 s away, then
                // 3 + 1 > 2.5 and the craft is aborted; with 10 s left, 4 ≤ 10 and the hold
                // stands.
                float swing = CraftSeconds(gui, quality) - gui.m_craftTimer;
                float left = _ticket.Deadline - Time.unscaledTime;
                if (swing + FinishMarginSeconds > left)
                {
                    Abort("the craft outlasts the reservation");
                    gui.m_craftTimer = -1f;
                    Toasts.Show($"This craft takes {swing:0} s but the server holds chest materials for only {left:0} s");
                    return;
                }
            }
            _phase = Phase.Held;
        }

        // The craft duration as UpgradeRecipe's timer sees it, station and
        // skill included, so the guard above compares what will really
        // happen rather than an approximation of it.
        static float CraftSeconds(InventoryGui gui, int quality)
        {
            var player = Player.m_localPlayer;
            var station = player != null ? player.GetCurrentCraftingStation() : null;
            // Upgrader stations take a base time plus a per-level time times quality; otherwise
            // multi-crafting has its own duration and a plain craft uses the standard one.
            float swing = station != null && station.m_upgrader ? gui.m_upgraderDuration + quality * gui.m_upgraderDurationPerLevel
                        : gui.m_multiCrafting ? gui.m_multiCraftDuration
                        : gui.m_craftDuration;
            if (player != null && station != null && station.m_craftingSkill != Skills.SkillType.None)
                swing *= 1f - player.GetSkillFactor(station.m_craftingSkill) * gui.m_craftDurationSkillMaxDecrease;
            return swing;
        }

        // While the ask is unanswered the timer stays at zero.
        public static void ClampTimer(InventoryGui gui)
        {
            // Only positive timers are reset; a negative, cancelled timer is left as it is.
            if (_phase == Phase.Requesting && gui.m_craftTimer > 0f) gui.m_craftTimer = 0f;
        }

        // Any throw drops the hold and lets vanilla run on its own terms.
        public static bool BeforeDoCrafting(InventoryGui gui, Player player)
        {
            // Set before the try so the finalizer's reset always pairs with it, even when Before
            // throws.
            _inDoCrafting = true;
            try { return Before(gui, player); }
            catch (Exception ex) { GallanexPlugin.Instance.Report("DoCrafting prefix", ex); Abort("an error before the craft"); return true; }
        }

        static bool Before(InventoryGui gui, Player player)
        {
            if (!Live()) return true;
            var recipe = gui.m_craftRecipe;
            // With no recipe any hold is dropped and the game decides what happens.
            if (recipe == null) { Abort("no recipe"); return true; }

            // A request no reply has settled must not complete: the swing may
            // not run with nothing approved.
            if (_phase == Phase.Requesting)
            {
                // Reaching DoCrafting while still Requesting means the clamp did not hold the
                // timer back; the craft is refused rather than run unapproved.
                Abort("the craft timer ended before the server answered");
                Toasts.Show("Wonderland: the chests did not answer in time - nothing was used");
                return false;
            }
            var ticket = Active;
            // Active is null both when no session exists and when the ticket is already settled.
            if (ticket == null) return true;   // no hold for this craft; vanilla decides

            int quality = CraftMath.Quality(gui.m_craftUpgradeItem);
            int multiplier = gui.m_multiCrafting ? gui.m_multiCraftAmount : AaaCompat.BatchUnits(gui);
            // The deadline is checked again here because Update may not have run since it passed.
            if (Time.unscaledTime > ticket.Deadline) { Abort("the reservation ran out"); Toasts.Show("The chest reservation ran out - nothing was used"); return false; }
            // A different resources array, quality or multiplier means this is not the craft the
            // server approved.
            if (recipe.m_resources != ticket.Source || quality != ticket.Quality || multiplier != ticket.Multiplier)
            {
                Abort("the recipe changed");
                return false;
            }
            // The bag must still hold its half right now: if it shrank, the
            // held credit no longer pays the bill.  No share, no swing.
            if (!EscrowMath.BagShare(CraftMath.RequiredNeeds(player, ticket.Source, quality, multiplier), ticket.Held, CraftMath.Bag(player), out _))
            {
                Abort("the bag no longer covers its share");
                Toasts.Show("Your inventory changed - nothing was used");
                return false;
            }
            return true;
        }

        // DoCrafting has returned; a hold that was not settled by then was
        // not consumed and is released.
        public static void AfterDoCrafting()
        {
            _inDoCrafting = false;
            // If Settle ran during DoCrafting the ticket is already settled and nothing more is
            // done; otherwise the hold was never used and is cancelled.
            if (_phase == Phase.Held && _ticket is { Settled: false })
                Abort("vanilla stopped before it consumed the materials");
        }

        // ------------------------------------------------------------ writeback

        static void Settle(Ticket ticket, bool consumed)
        {
            // Settling twice does nothing, so a commit and a cancel can never both be sent.
            if (ticket.Settled) return;
            ticket.Settled = true;
            // A settle also ends the in-craft flag, so CountPatch can offer the chest count again
            // before the finalizer runs.
            _inDoCrafting = false;
            if (consumed)
            {
                Escrow.Commit(ticket.Id);
                // After a commit the profile save is requested, since the player's inventory has
                // changed.
                ProfileSaver.Request();
                Toasts.Show("From chests: " + CraftMath.Summarise(ticket.Held));
            }
            else Escrow.Cancel(ticket.Id);
            // A settle for a ticket that is no longer the current one leaves the current session
            // alone.
            if (ReferenceEquals(_ticket, ticket))
            {
                _phase = Phase.None;
                _ticket = null;
                // Raising the generation makes any reply still in flight stale.
                _generation++;
            }
        }

        // ------------------------------------------------------------ abandon

        public static void Update()
        {
            // No per-frame cost while nothing is happening.
            if (_phase == Phase.None) return;
            var gui = InventoryGui.instance;
            float now = Time.unscaledTime;
            // A missing panel or a negative timer means the player or the game stopped the craft.
            if (gui == null || gui.m_craftTimer < 0f)
            {
                Abort("the craft was cancelled");
                return;
            }
            // With the link gone, the session is reset without sending a cancel and the swing is
            // stopped.
            if (!LinkClient.Active)
            {
                // This hold belongs to the link that just died.
                OnLinkLost();
                gui.m_craftTimer = -1f;
                return;
            }
            // Measured in unscaled time, so RequestPatienceSeconds runs on even while the game's
            // time scale changes.
            if (_phase == Phase.Requesting && now - _startedAt > RequestPatienceSeconds)
            {
                Abort("the server did not answer");
                gui.m_craftTimer = -1f;
                Toasts.Show("Wonderland: the chests did not answer - nothing was used");
                return;
            }
            if (_phase == Phase.Held && _ticket != null && now > _ticket.Deadline)
            {
                Abort("the reservation ran out");
                gui.m_craftTimer = -1f;
                Toasts.Show("The chest reservation ran out - nothing was used");
            }
        }

        // The link is gone, so no reply will come; the session is simply
        // forgotten.
        public static void OnLinkLost()
        {
            // Unlike Abort, this neither marks the ticket settled nor sends a cancel.
            _phase = Phase.None;
            _ticket = null;
            _generation++;
            _inDoCrafting = false;
        }

        internal static void Abort(string reason)
        {
            // The reason is logged only when a session was live.
            if (_phase != Phase.None) LinkClient.Verbose("chest reservation dropped: " + reason);
            if (_ticket is { Settled: false })
            {
                // Marked settled before the cancel goes out, so a later settle for the same ticket
                // returns at once.
                _ticket.Settled = true;
                Escrow.Cancel(_ticket.Id);
            }
            _phase = Phase.None;
            _ticket = null;
            // A reply arriving after this is seen as stale and cancelled.
            _generation++;
        }

        // A refusal after the press: cancel the swing and say what the chests
        // said.
        static void Fail(string text)
        {
            // Called only from the reply path once the answer is in, so there is no pending ask to
            // make stale.
            _phase = Phase.None;
            _ticket = null;
            var gui = InventoryGui.instance;
            if (gui != null) gui.m_craftTimer = -1f;
            Toasts.Show(text);
        }

        static string Why(Status status)
        {
            switch (status)
            {
                case Status.Insufficient: return "Not enough of that in the nearby chests any more";
                case Status.Busy: return "A chest is open - try again in a moment";
                case Status.OutOfRange: return "The chests are too far from the crafting station";
                case Status.Denied: return "Not allowed to use the chests here";
                case Status.Disabled: return "This server has crafting from chests off";
                case Status.RateLimited: return "Slow down a moment";
                case LinkClient.TimedOut: return "Wonderland did not answer - nothing was used";
                // Statuses without a message of their own show their name in the text.
                default: return "Crafting from chests failed (" + status + ") - nothing was used";
            }
        }

        static ZdoRef StationRef(CraftingStation station)
        {
            // No station, or no id for the station's network view, gives the default reference.
            if (station == null) return default;
            return Production.StationHover.IdOf(station.GetComponentInParent<ZNetView>()) ?? default;
        }

        /// <summary>
        /// One shared owner, so every craft ticket settles through CraftSession.Settle.
        /// </summary>
        static readonly OwnerImpl Owner = new OwnerImpl();

        sealed class OwnerImpl : ITicketOwner
        {
            public void Settle(Ticket ticket, bool consumed) => CraftSession.Settle(ticket, consumed);
        }
    }
}
