/*
 * Turns a recipe's needs into a chest reservation on the server and settles it when the game
 * spends the materials. Reserve checks and sends the needs, then verifies the server's echo of
 * what it took. MakeTicket turns an accepted reply into a Ticket with a deadline on the local
 * clock. BeforeConsume runs ahead of vanilla consumption: it finds the open craft or build ticket,
 * charges the bag its share and commits, or hands the ticket back and lets vanilla run. Commit and
 * Cancel only queue work in the shared Outbox, which Update drains once per frame, resending until
 * a reply, a lost link or the give-up limit ends each entry.
 */
using System;
using System.Collections.Generic;
using Gallanex.Link;
using GallanexLink;
using UnityEngine;

namespace Gallanex.Crafting
{
    /// <summary>One material type and how much of it is wanted, nothing else.
    ///
    /// The server reserves by item code, so several recipe entries for the same item and
    /// zero or negative amounts have to be settled before a list is sent. Everything that
    /// handles needs before a reservation exists uses this, not a vanilla requirement.</summary>
    internal readonly struct Need
    {
        public readonly string Item;
        public readonly int Amount;

        public Need(string item, int amount)
        {
            Item = item;
            Amount = amount;
        }
    }

    /// <summary>Asks the server to take the missing materials out of the bag's chests and
    /// keep them reserved, and keeps the sessions' bookkeeping of what each side has.
    ///
    /// Decide and act on the server. The server may refuse to honour a preview taken a
    /// moment ago; crafting then stops exactly as on a client without Gallanex. Nothing is
    /// ever taken "to be safe".</summary>
    internal static class Escrow
    {
        /// <summary>Held this much longer than the server's expiry, so a delayed clock or an
        /// answer still in flight cannot make us believe the server is still holding the
        /// reservation once it is not.</summary>
        public const float ExpiryMarginSeconds = 3f;

        /// <summary>When a negotiation on a live connection did not come back: a blackhole,
        /// congestion, a stall in our reader. Short, so a live link with one lost packet
        /// recovers fast, yet well above anything a healthy round trip needs.</summary>
        private const float TicketRetrySeconds = 1.5f;

        /// <summary>After this long the link is assumed gone, and then the server settles an
        /// unanswered ticket by refunding the chests: giving up cannot destroy a material.</summary>
        private const float GiveUpAfterSeconds = 45f;

        /// <summary>The ticket operations waiting to reach the server. Every one of them is
        /// safe to repeat: committing or cancelling a ticket the server already released
        /// answers NOT_FOUND, which the sender treats as done, and the same operation on the
        /// same ticket is queued only once.</summary>
        private static readonly List<TicketOp> Outbox = new List<TicketOp>();

        /// <summary>
        /// One queued commit or cancel. Update reads NextTry and Tries to pace the resends, and
        /// OnTicketReply sets Finished so that later replies and the next Update pass drop it.
        /// </summary>
        private sealed class TicketOp
        {
            public Op Op;
            public uint Id;
            /// <summary>When the action happened, not when it was last sent, so a slow
            /// answer to the first copy extinguishes one that is merely waiting.</summary>
            public float Created;
            public float NextTry;
            /// <summary>
            /// Counts only the copies actually handed to the connection. The attempt number
            /// captured with each copy lets OnTicketReply tell an answer to the first copy from an
            /// answer to a repeat.
            /// </summary>
            public int Tries;
            public bool Finished;
        }

        /// <summary>
        /// Receives null with BadRequest when the echoed reservation was refused. Otherwise it gets
        /// the parsed reply, which is null when the status was not Ok or the body was missing or
        /// unreadable, and the link's own status.
        /// </summary>
        public delegate void ReserveDone(CraftReserveReply reply, Status status);

        /// <summary>Turned off for the rest of the session after the game consumed materials
        /// of a recipe or piece our ticket was made for, but with a quality or multiplier
        /// Gallanex did not compute. Then vanilla must check the bag itself, so both surfaces
        /// are disabled until restart.</summary>
        public static bool Disabled { get; private set; }

        /// <summary>Asks the server to reserve the missing materials. Returns false when the
        /// request could not be sent at all, so the caller can report that instead of
        /// crafting as though nothing was happening: the crafting itself is then untouched.
        ///
        /// A reservation that arrives after the wait ended is handed back at once rather
        /// than left to the server's deadline.</summary>
        public static bool Reserve(CraftPurpose purpose, ZdoRef station, List<Need> needs,
                                   ReserveDone done)
        {
            CraftReserveReq request = new CraftReserveReq { Station = station, Purpose = purpose };
            // Keeps the amounts exactly as they were sent, so the server's echo is compared with
            // what it really received.
            List<Need> asked = new List<Need>();
            foreach (Need need in needs)
            {
                // Amounts travel as ushort, so any row outside 1 to 65535 refuses the whole
                // request rather than being clamped or dropped. One bad row means nothing is sent.
                if (need.Amount < 1 || need.Amount > ushort.MaxValue)
                {
                    return false;
                }
                ushort amount = (ushort)need.Amount;
                request.Needs.Add(new CraftNeed { Item = need.Item, Amount = amount });
                asked.Add(new Need(need.Item, amount));
            }
            // An empty list or more than 32 rows is refused too. Rows are not merged first, so
            // Wood 3 and Wood 2 count as two rows toward the limit.
            if (request.Needs.Count == 0 || request.Needs.Count > CraftReserveReq.MaxNeeds)
            {
                return false;
            }

            // The result of LinkClient.Request is returned as is, and done is called only from the
            // first callback below.
            return LinkClient.Request(Op.CraftReserve, request.Write,
                (status, body) =>
                {
                    CraftReserveReply reply = null;
                    // A non-Ok status or a missing body leaves reply null. An unreadable body does
                    // too, and then done receives null together with Status.Ok.
                    if (status == Status.Ok && body != null)
                    {
                        try { reply = CraftReserveReply.Read(body); }
                        catch (LinkFormatException) { reply = null; }
                    }
                    // Ticket 0 names no reservation, so nothing is released against it; its
                    // own expiry hands the materials back.
                    if (reply != null && reply.Id == 0)
                    {
                        GallanexPlugin.Log.LogWarning(
                            "[escrow] the server answered a reservation with ticket 0; " +
                            "ignoring it (its own expiry hands the materials back).");
                        done(null, Status.BadRequest);
                        return;
                    }
                    // A server that returns a reservation different from the one asked must
                    // not be believed: hand that reservation back.
                    if (reply != null && !EscrowMath.TakenMatches(reply.Taken, asked))
                    {
                        // Cancel is queued before done runs, so the refused ticket is returned
                        // even if the caller's handler throws.
                        Cancel(reply.Id);
                        GallanexPlugin.Log.LogWarning(
                            $"[escrow] the server's reservation {reply.Id} did not match the " +
                            $"request; refunded it.");
                        done(null, Status.BadRequest);
                        return;
                    }
                    done(reply, status);
                },
                // A reservation that only arrives once the wait has ended is handed back.
                (status, body) =>
                {
                    if (status != Status.Ok || body == null)
                    {
                        return;
                    }
                    try
                    {
                        // Parsed only to learn the ticket id. An unreadable body is dropped
                        // without a log line.
                        CraftReserveReply late = CraftReserveReply.Read(body);
                        // Enqueue ignores id 0, so a late reply naming ticket 0 queues nothing.
                        Cancel(late.Id);
                        GallanexPlugin.Log.LogInfo(
                            $"[escrow] reservation {late.Id} arrived after the wait ended; " +
                            $"handed it back.");
                    }
                    catch (LinkFormatException)
                    {
                    }
                });
        }

        /// <summary>The ticket Gallanex's records of a reservation start from, with the
        /// provenance the consumption will be checked against. The deadline is measured on
        /// our own clock and kept shorter than the server's expiry.</summary>
        public static Ticket MakeTicket(CraftReserveReply reply, CraftPurpose purpose,
                                        List<Need> needs, Piece.Requirement[] source,
                                        int quality, int multiplier, string key, ITicketOwner owner)
        {
            // Deadline keeps ExpiryMarginSeconds in hand but is never less than one second away:
            // an expiry of 10 gives unscaledTime + 7, and one of 2 gives unscaledTime + 1. Held is
            // folded through Total, so duplicate rows become one count per item and non-positive
            // rows vanish. Lifetime keeps the server's full figure.
            return new Ticket
            {
                Id = reply.Id,
                Purpose = purpose,
                Held = EscrowMath.Total(needs),
                Deadline = Time.unscaledTime + Math.Max(1f, reply.ExpiresSeconds - ExpiryMarginSeconds),
                Lifetime = reply.ExpiresSeconds,
                Source = source,
                Quality = quality,
                Multiplier = multiplier,
                Key = key,
                Owner = owner,
            };
        }

        /// <summary>Called from the harmony prefix on the vanilla consumption methods.
        /// Returns false when the vanilla body must not run (the bag was charged and the
        /// reservation committed), true to let vanilla do its job itself: no ticket of ours,
        /// a different player, or our ticket could not be reconciled, which hands the
        /// reservation back and lets vanilla take what the bag holds.</summary>
        public static bool BeforeConsume(Player player, Piece.Requirement[] requirements,
                                         int quality, int itemQuality, int multiplier)
        {
            // Another player's consumption goes straight to vanilla; no ticket is looked at.
            if (player != Player.m_localPlayer)
            {
                return true;
            }
            // No match can still mean our recipe spent with a changed quality or multiplier, which
            // NoteUnmatched detects.
            Ticket ticket = Find(requirements, quality, multiplier);
            if (ticket == null)
            {
                NoteUnmatched(requirements);
                return true;
            }
            try
            {
                Inventory inventory = player.GetInventory();
                // Counts are read live on each call, so the coverage test and the share see the
                // bag as it is now, not as it was when the reservation was made.
                Func<string, int> bag = name => inventory.CountItems(name);
                List<Need> required = CraftMath.RequiredNeeds(player, requirements, quality, multiplier);

                // If the bag alone covers the consumption, nothing reserved is needed: let
                // vanilla charge its bag and hand the reservation back. Committing here would
                // tell the server the held items reached the player when they never left
                // its chests.
                if (EscrowMath.Covers(required, null, bag))
                {
                    ticket.Owner.Settle(ticket, consumed: false);
                    return true;
                }

                // What the bag owes for THIS consumption, resolved from the full requirement
                // under THIS quality and multiplier.
                List<Need> fromBag;
                // Example: required Wood 10 and Stone 4, held Wood 6, with Wood 5 and Stone 4 in
                // the bag, gives fromBag Wood 4 and Stone 4. With only 3 Wood in the bag, or with
                // a held row the requirement lacks, this fails.
                if (!EscrowMath.BagShare(required, ticket.Held, bag, out fromBag))
                {
                    // The reservation does not fit this consumption, or the bag cannot pay
                    // its part: hand it back and let vanilla decide on the bag alone.
                    GallanexPlugin.Log.LogWarning(
                        $"[escrow] ticket {ticket.Id}: the bag could not give its share when " +
                        $"vanilla consumed ({CraftMath.Summarise(ticket.Held)} was held); the " +
                        $"reservation was handed back and vanilla takes what the bag holds.");
                    ticket.Owner.Settle(ticket, consumed: false);
                    return true;
                }

                // partlyCharged records that any item left the bag; fullyCharged records that
                // every row came out exactly as owed. Only partlyCharged, or an empty share, leads
                // to the commit.
                bool partlyCharged = false;
                bool fullyCharged = true;
                try
                {
                    foreach (Need need in fromBag)
                    {
                        // The removed amount is measured by counting before and after rather than
                        // taken from RemoveItem. An exception is reported per item, so the
                        // remaining rows are still tried.
                        int before = inventory.CountItems(need.Item);
                        try { inventory.RemoveItem(need.Item, need.Amount, itemQuality); }
                        catch (Exception e) { GallanexPlugin.Instance.Report("escrow consume", e); }
                        int removed = before - inventory.CountItems(need.Item);
                        partlyCharged |= removed > 0;
                        fullyCharged &= removed == need.Amount;
                    }
                }
                finally
                {
                    // Once the bag has paid for part of this consumption, or owed nothing at
                    // all, the reservation is committed. When nothing was charged it is
                    // handed back below instead.
                    if (partlyCharged || fromBag.Count == 0)
                    {
                        ticket.Owner.Settle(ticket, consumed: true);
                    }
                }

                // The outcome is read from ticket.Settled after the commit attempt, not from the
                // flags.
                if (ticket.Settled)
                {
                    if (!fullyCharged)
                    {
                        GallanexPlugin.Log.LogWarning(
                            $"[escrow] ticket {ticket.Id}: not everything the bag owed came " +
                            $"out of it ({CraftMath.Summarise(ticket.Held)} came from chests); " +
                            $"the reservation was committed, so this one cost slightly less " +
                            $"than it should have.");
                    }
                    return false;
                }
                GallanexPlugin.Log.LogWarning(
                    $"[escrow] ticket {ticket.Id}: nothing could be taken from the bag; the " +
                    $"reservation was handed back and vanilla takes what the bag holds.");
                // Reached when the bag owed something but none of it could be removed.
                ticket.Owner.Settle(ticket, consumed: false);
                return true;
            }
            catch (Exception e)
            {
                GallanexPlugin.Instance.Report("escrow consume", e);
                // A failure before the commit leaves the button usable; one after it must
                // not run vanilla, which could then charge its own bag a second time.
                if (!ticket.Settled)
                {
                    GallanexPlugin.Log.LogWarning(
                        $"[escrow] ticket {ticket.Id}: the consumption failed before the bag " +
                        $"paid anything; the reservation was handed back and vanilla takes " +
                        $"what the bag holds.");
                    ticket.Owner.Settle(ticket, consumed: false);
                    return true;
                }
                return false;
            }
        }

        /// <summary>The ticket a consumption belongs to: the open craft session's first, then
        /// the current build. A match needs the requirements and the exact quality and
        /// multiplier the vanilla method is spending with.</summary>
        private static Ticket Find(Piece.Requirement[] requirements, int quality, int multiplier)
        {
            // The craft ticket is offered only while CraftSession.InDoCrafting is set, so a craft
            // ticket left open cannot claim a build's consumption. The build ticket is tried
            // whenever the craft ticket does not match.
            Ticket ours = CraftSession.Active;
            if (CraftSession.InDoCrafting && Matches(ours, requirements, quality, multiplier))
            {
                return ours;
            }
            Ticket building = BuildSession.Current;
            return Matches(building, requirements, quality, multiplier) ? building : null;
        }

        private static bool Matches(Ticket ticket, Piece.Requirement[] requirements,
                                    int quality, int multiplier)
        {
            // Source is compared by reference: a ticket matches only the very Requirement array it
            // was made from, not an equal copy.
            return ticket != null
                && !ticket.Settled
                && ticket.Source == requirements
                && ticket.Quality == quality
                && ticket.Multiplier == multiplier;
        }

        /// <summary>Fires when a consumption reaches vanilla with our ticket's provenance but
        /// a different quality or multiplier from those our preview presented. Gallanex then
        /// stops escrowing: from then on vanilla checks the bag itself, for crafting and
        /// building alike.</summary>
        private static void NoteUnmatched(Piece.Requirement[] requirements)
        {
            // Uses the same two candidates as Find but matches on Source alone. Any consumption of
            // an array we hold a ticket for trips the switch once Find has rejected it.
            Ticket ours = CraftSession.InDoCrafting ? CraftSession.Active : null;
            Ticket building = BuildSession.Current;
            bool forMe = ours != null && ours.Source == requirements;
            bool forBuild = building != null && building.Source == requirements;
            if (!forMe && !forBuild)
            {
                return;
            }
            // Only this line sets Disabled, and this class never clears it.
            Disabled = true;
            GallanexPlugin.Log.LogError(
                "[escrow] the game consumed the materials of a recipe or piece Gallanex holds a " +
                "reservation for, but with a quality or multiplier Gallanex did not expect (a game " +
                "update?). Crafting and building from chests are switched off until the game is " +
                "restarted; the reservations are handed back and no item was lost. Please report " +
                "this with the BepInEx log.");
            CraftSession.Abort("the game consumed materials in an unexpected way");
            BuildSession.ReleaseAll("the game consumed materials in an unexpected way");
        }

        /// <summary>Commits an escrowed reservation after its materials were really used, so
        /// the server takes them out of its chests instead of handing them back.</summary>
        public static void Commit(uint id)
        {
            Enqueue(Op.CraftCommit, id);
        }

        /// <summary>Hands an escrowed reservation back: the cast was cancelled, or vanilla
        /// ran instead and charged the bag.</summary>
        public static void Cancel(uint id)
        {
            Enqueue(Op.CraftCancel, id);
        }

        private static void Enqueue(Op op, uint id)
        {
            // Ticket 0 names no reservation, so nothing is queued for it.
            if (id == 0)
            {
                return;
            }
            // The same operation on the same ticket coming around twice is one piece of
            // work, not two.
            foreach (TicketOp queued in Outbox)
            {
                if (queued.Id == id && queued.Op == op)
                {
                    return;
                }
            }
            // NextTry starts at zero, so the new entry is sent on the next Update.
            Outbox.Add(new TicketOp { Op = op, Id = id, Created = Time.unscaledTime });
        }

        /// <summary>Sends every queued operation that is due, drops the finished ones and
        /// gives up on those that have waited too long. Called once per frame.</summary>
        public static void Update()
        {
            if (Outbox.Count == 0)
            {
                return;
            }
            float now = Time.unscaledTime;
            // Walks backwards so that RemoveAt leaves the indices still to visit unchanged.
            for (int i = Outbox.Count - 1; i >= 0; i--)
            {
                TicketOp ticket = Outbox[i];
                // While the link is not active every entry is dropped, finished or not, without a
                // log line.
                if (ticket.Finished || !LinkClient.Active)
                {
                    Outbox.RemoveAt(i);
                    continue;
                }
                // Age counts from Created, so resends never extend the 45-second limit. An entry
                // queued at 10 is abandoned on the first pass after 55.
                if (now - ticket.Created > GiveUpAfterSeconds)
                {
                    Outbox.RemoveAt(i);
                    GallanexPlugin.Log.LogWarning(
                        $"[escrow] gave up delivering {ticket.Op} for ticket {ticket.Id} " +
                        $"after {ticket.Tries} tries; the server settles an unanswered ticket " +
                        $"by refunding the chests.");
                    continue;
                }
                if (ticket.NextTry > now)
                {
                    continue;
                }

                // Captured per entry and per attempt, so each reply updates the entry it was sent
                // for and reports which copy it answers.
                TicketOp captured = ticket;
                CraftTicketReq request = new CraftTicketReq { Id = ticket.Id };
                int attempt = ticket.Tries + 1;
                bool sent = LinkClient.Request(ticket.Op, request.Write,
                    (status, reply) => OnTicketReply(captured, status, attempt), null);

                // Wait the full retry interval only once a copy has actually been handed to
                // the connection, so one held while the link is busy is sent again soon. A
                // copy that went out is counted as a try, so a NOT_FOUND on a later copy is
                // known to be the answer to a repeat.
                if (sent)
                {
                    ticket.Tries = attempt;
                    ticket.NextTry = now + TicketRetrySeconds;
                }
                else
                {
                    // A copy that could not be handed over is not counted as a try, and it is
                    // attempted again a quarter of a second later.
                    ticket.NextTry = now + 0.25f;
                }
            }
        }

        private static void OnTicketReply(TicketOp ticket, Status status, int attempt)
        {
            // A finished entry ignores further replies, so the answer to a second copy cannot act
            // or log twice.
            if (ticket.Finished)
            {
                return;
            }
            if (status == Status.Ok)
            {
                ticket.Finished = true;
                Outbox.Remove(ticket);
                return;
            }
            if (status == Status.NotFound)
            {
                ticket.Finished = true;
                Outbox.Remove(ticket);

                if (ticket.Op == Op.CraftCommit)
                {
                    // On the first copy the server had already handed the reservation back;
                    // on a repeat an earlier copy most likely landed and only its reply was lost.
                    if (attempt <= 1)
                    {
                        GallanexPlugin.Log.LogWarning(
                            $"[escrow] the server did not know ticket {ticket.Id} when the " +
                            $"commit arrived: it had already handed the reservation back, so at " +
                            $"most that one reservation's materials were duplicated, none " +
                            $"were lost.");
                    }
                    else
                    {
                        LinkClient.Verbose(
                            $"[escrow] ticket {ticket.Id}: an earlier copy of the commit had " +
                            $"already landed; only its reply was lost.");
                    }
                }
                return;
            }
            // Any other answer leaves the operation queued; the next retry or the give-up
            // deadline settles it.
        }

        /// <summary>Pending operations die with the connection they were queued for; the
        /// server reclaims the tickets by deadline.</summary>
        public static void OnLinkLost()
        {
            Outbox.Clear();
        }
    }
}
