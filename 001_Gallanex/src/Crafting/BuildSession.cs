/*
 * Keeps build materials reserved through Escrow while the local player has a piece selected.
 * Update is called every frame but plans at most every 0.2 s: it works out what the inventory
 * lacks, and Plan fills three slots (current, renewal, next), each with at most one Escrow.Reserve
 * in flight. Each reply is checked against a per-slot token and a session-wide generation, so
 * stale answers have their reservation cancelled. TryCover lets placement rely on the current
 * ticket. Escrow reports consumption or cancellation through OwnerImpl into Settle, and ReleaseAll
 * or OnLinkLost reset every slot.
 */
using System;
using System.Collections.Generic;
using Gallanex.Link;
using GallanexLink;
using HarmonyLib;
using UnityEngine;

namespace Gallanex.Crafting;

// Building from chests: while a piece is selected in place mode and the player's inventory falls
// short, the server is asked to hold the missing materials from nearby chests. The hold is
// renewed before it runs out, topped up for what is still missing, and handed back when another
// piece is selected or building stops. Only while the server advertised the feature, the player
// has it switched on, and escrow is not disabled.
internal static class BuildSession
{
    /// <summary>
    /// Passed to MakeTicket so that Escrow can route a ticket's settlement back to Settle.
    /// </summary>
    static readonly OwnerImpl Owner = new();

    static readonly Slot _current = new();
    static readonly Slot _next = new();
    static readonly Slot _renewal = new();
    /// <summary>
    /// The name of the piece being planned for, where "" means none, and the time it was selected.
    /// </summary>
    static string _key = "";
    static float _keySince;
    /// <summary>
    /// ReleaseAll and OnLinkLost increase this. A reply that captured an older value is cancelled.
    /// </summary>
    static int _generation;
    static float _lastPlan;
    /// <summary>
    /// A value of -1 means the session is not idle.
    /// </summary>
    static float _idleSince = -1f;

    const float PlanIntervalSeconds = 0.2f;
    const float RenewMarginSeconds = 15f;
    const float GraceSeconds = 5f;
    const float RetryAfterFailureSeconds = 1.5f;
    const float SelectionSettleSeconds = 0.5f;

    /// <summary>
    /// A settled ticket counts as no ticket at all.
    /// </summary>
    public static Ticket Current => _current.Ticket is { } t && !t.Settled ? t : null;

    // Assist must be advertised, enabled, and not held back by the server.
    static bool Live() => LinkClient.Has(Feature.BuildFromChests) && GallanexConfig.BuildFromChests.Value
        && !Escrow.Disabled;

    static bool HasAnything() => _current.Ticket != null || _next.Ticket != null
        || _renewal.Ticket != null || _current.Requesting || _next.Requesting || _renewal.Requesting;

    // The escrowed amount for one material, viewed from the ACTIVE piece: groups held for other
    // pieces do not count.
    public static int HeldFor(string pieceKey, string item) =>
        Current is { } t && t.Key == pieceKey && t.Held.TryGetValue(item, out var n)
            ? n
            : 0;

    // The held ticket must still describe what is being built, and together with the current
    // inventory it must cover the piece's full material cost.
    public static bool TryCover(Player player, Piece piece)
    {
        // The resource array is compared by reference, so a ticket reserved for an earlier array
        // of the same piece does not cover it.
        if (Current is not { } t || Time.unscaledTime > t.Deadline
            || piece.gameObject.name != t.Key || piece.m_resources != t.Source) return false;

        // The placement's own conditions: a required station in range unless the world waives
        // it, and the piece's DLC installed.
        if (piece.m_craftingStation != null
            && CraftingStation.HaveBuildStationInRange(piece.m_craftingStation.m_name,
                player.transform.position) == null
            && !ZoneSystem.instance.GetGlobalKey(GlobalKeys.NoWorkbench))
            return false;
        if (piece.m_dlc.Length > 0 && !DLCMan.instance.IsDLCInstalled(piece.m_dlc)) return false;

        var bag = CraftMath.Bag(player);
        // Both checks must pass. The piece's listed needs must be covered by held plus bag, and so
        // must the needs RequiredNeeds derives from the ticket's source, quality and multiplier.
        return EscrowMath.Covers(CraftMath.PieceNeeds(piece), t.Held, bag)
            && EscrowMath.BagShare(CraftMath.RequiredNeeds(player, t.Source, t.Quality, t.Multiplier),
                t.Held, bag, out _);
    }

    // Called every frame. Only real-time work lives here; everything the server must agree on
    // happens in the replies and at consume time.
    public static void Update()
    {
        if (!Live())
        {
            // Turning the feature off hands everything back at once, without the idle grace
            // period.
            if (HasAnything()) ReleaseAll("building from chests is off");
            return;
        }
        var now = Time.unscaledTime;
        // Settle zeroes _lastPlan so that the next frame skips this throttle.
        if (now - _lastPlan < PlanIntervalSeconds) return;
        _lastPlan = now;

        var player = Player.m_localPlayer;
        var piece = player != null && player.InPlaceMode() ? player.GetSelectedPiece() : null;
        if (player == null || piece == null || piece.m_resources == null
            || CraftMath.BuildIsFree(player, piece))
        {
            Idle(now);
            return;
        }

        var key = piece.gameObject.name;
        // A new piece name releases everything first, so holdings never carry over from one piece
        // to another.
        if (key != _key) { ReleaseAll("another piece was selected"); _key = key; _keySince = now; }
        // A selection must settle first, so scrolling through pieces reserves nothing.
        if (now - _keySince < SelectionSettleSeconds) return;

        var required = CraftMath.PieceNeeds(piece);
        var bag = CraftMath.Bag(player);
        var lack = EscrowMath.Shortfall(required, bag);
        // More than 32 missing materials is treated like nothing to reserve, and follow-up
        // requests apply the same cap.
        if (required.Count == 0 || lack.Count == 0 || lack.Count > CraftReserveReq.MaxNeeds)
        {
            Idle(now);
            return;
        }
        // Doing real planning restarts the idle grace period.
        _idleSince = -1f;
        Plan(now, piece, key, required, lack, bag, player.transform.position);
    }

    // Three slots: the active ticket, the renewal that takes over from it, and the follow-up
    // for what the active ticket still leaves missing. While a slot's request is in flight it
    // does not ask again.
    static void Plan(float now, Piece piece, string key, List<Need> required,
        List<Need> lack, Func<string, int> bag, Vector3 center)
    {
        // A renewal ticket replaces the current one, and Drop cancels the old group, so only one
        // ticket covers the piece at a time.
        if (_renewal.Ticket is { } promoted)
        {
            Drop(_current);
            _current.Ticket = promoted;
            _renewal.Ticket = null;
        }
        var current = Current;
        // The current ticket is dropped once it has expired or no longer covers the full needs
        // together with the bag.
        if (current != null && (now > current.Deadline || !EscrowMath.Covers(required, current.Held, bag)))
        {
            Drop(_current);
            current = null;
        }
        if (_next.Ticket is { } next && (next.Settled || now > next.Deadline)) Drop(_next);

        if (current == null)
        {
            if (!_current.Requesting && now >= _current.RetryAt
                && CraftMath.ChestsAppearToCover(lack, piece.m_resources, center))
                Request(_current, lack, piece, key);
            return;
        }

        // One renewal at a time, asked for once the active ticket nears its deadline.
        var margin = Math.Min(RenewMarginSeconds, current.Lifetime / 3f);
        if (current.Deadline - now < margin && !_renewal.Requesting && now >= _renewal.RetryAt
            && CraftMath.ChestsAppearToCover(lack, piece.m_resources, center))
            Request(_renewal, lack, piece, key);
        if (_next.Ticket == null && !_next.Requesting && now >= _next.RetryAt)
        {
            // What is still missing once the current ticket's held amounts and the bag are
            // counted.
            var follow = EscrowMath.NextShortfall(required, current.Held, bag);
            if (follow.Count > 0 && follow.Count <= CraftReserveReq.MaxNeeds
                && CraftMath.ChestsAppearToCover(follow, piece.m_resources, center))
                Request(_next, follow, piece, key);
        }
    }

    // Ask the server to hold the given needs for this piece. A reply that arrives after the slot
    // or the selection moved on is handed back.
    static void Request(Slot slot, List<Need> needs, Piece piece, string key)
    {
        slot.Requesting = true;
        // The token rises with each request, and ReleaseAll and OnLinkLost raise it too, so only
        // the newest reply for a slot can take effect.
        var token = ++slot.Token;
        var expectedGeneration = _generation;
        // Captured now: the ticket must describe the piece as it was when asked for.
        var source = piece.m_resources;
        if (!Escrow.Reserve(CraftPurpose.Build, default, needs, (reply, status) =>
        {
            if (token != slot.Token)
            {
                // A stale reply's reservation is cancelled rather than left held on the server.
                if (reply != null) Escrow.Cancel(reply.Id);
                return;
            }
            slot.Requesting = false;
            if (reply == null)
            {
                slot.RetryAt = Time.unscaledTime + RetryPolicy.AfterFailure(status);
                return;
            }
            // Even a current reply is handed back if the selection changed, the feature went off,
            // or the slot already holds a live ticket.
            if (expectedGeneration != _generation || key != _key || !Live()
                || slot.Ticket is { Settled: false })
            {
                Escrow.Cancel(reply.Id);
                return;
            }
            slot.Ticket = Escrow.MakeTicket(reply, CraftPurpose.Build, needs,
                source, 0, 1, key, Owner);
        }))
        {
            // Reserve returning false means nothing was sent, so the slot waits a fixed 1.5 s
            // before trying again.
            slot.Requesting = false;
            slot.RetryAt = Time.unscaledTime + RetryAfterFailureSeconds;
        }
    }

    // Idempotent: a ticket is settled once. `consumed` commits the held group; otherwise it is
    // cancelled and goes back.
    static void Settle(Ticket ticket, bool consumed)
    {
        if (ticket.Settled) return;
        ticket.Settled = true;
        if (consumed) Escrow.Commit(ticket.Id);
        else Escrow.Cancel(ticket.Id);
        // Settling the current ticket promotes the next ticket into its place.
        if (ReferenceEquals(_current.Ticket, ticket))
        {
            _current.Ticket = _next.Ticket; _next.Ticket = null;
        }
        else if (ReferenceEquals(_next.Ticket, ticket)) _next.Ticket = null;
        else if (ReferenceEquals(_renewal.Ticket, ticket)) _renewal.Ticket = null;
        _lastPlan = 0f; // promote or re-plan immediately
    }

    static void Drop(Slot slot)
    {
        var ticket = slot.Ticket;
        slot.Ticket = null;
        // The ticket is marked settled before cancelling, so a later Settle for it returns early
        // and sends nothing more.
        if (ticket is { Settled: false })
        {
            ticket.Settled = true;
            Escrow.Cancel(ticket.Id);
        }
    }

    // Nothing selected, or a free piece selected: after a short grace the holdings go back.
    static void Idle(float now)
    {
        if (!HasAnything()) return;
        if (_idleSince < 0f) _idleSince = now;
        // Example: if the session goes idle at t = 10, everything is released at the first
        // planning pass after t = 15.
        if (now - _idleSince > GraceSeconds) ReleaseAll("no longer building with this piece");
    }

    // Hands back every held ticket and invalidates any reply still in flight.
    internal static void ReleaseAll(string reason)
    {
        if (HasAnything()) LinkClient.Verbose("build reservations returned: " + reason);
        Drop(_current);
        Drop(_next);
        Drop(_renewal);
        // Clearing Requesting and RetryAt lets a new selection ask at once. The raised tokens and
        // generation make any reply still in flight cancel its reservation when it arrives.
        _current.Requesting = _next.Requesting = _renewal.Requesting = false;
        _current.RetryAt = _next.RetryAt = _renewal.RetryAt = 0f;
        _current.Token++; _next.Token++; _renewal.Token++;
        _generation++;
        _idleSince = -1f;
        // An empty key makes the next Update treat any selection as new and restart the settle
        // timer.
        _key = "";
    }

    // The link is gone: the tickets are cleared without cancelling them, and any reply still in
    // flight is invalidated before it can apply.
    public static void OnLinkLost()
    {
        // Unlike ReleaseAll, no Escrow.Cancel is sent here, and RetryAt is left as it stood.
        _renewal.Ticket = null;
        _current.Ticket = _next.Ticket = null;
        _current.Requesting = _next.Requesting = _renewal.Requesting = false;
        _current.Token++; _next.Token++; _renewal.Token++;
        _generation++;
        _idleSince = -1f;
        _key = "";
    }

    sealed class OwnerImpl : ITicketOwner
    {
        public void Settle(Ticket ticket, bool consumed) => BuildSession.Settle(ticket, consumed);
    }

    /// <summary>
    /// The state of one slot: its ticket, whether a reserve is in flight, the earliest time to
    /// retry, and the token that marks its newest request.
    /// </summary>
    sealed class Slot
    {
        public Ticket Ticket;
        public bool Requesting;
        public float RetryAt;
        public int Token;
    }
}
