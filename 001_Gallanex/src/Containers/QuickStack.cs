/*
 * Moves bag items into nearby chests that already hold an item of the same name, one chest at a
 * time. Begin scans once at the key press and fills Queue nearest first. Each later Update call
 * goes through Advance, which takes one step as _current and moves it through its Phase using
 * ownership checks, timeouts, the server link callback and OnResponse from the RPC_StackResponse
 * patch. StackInto does the actual move, and Finish retires the step and shows one summary toast
 * when the queue empties. All state is static, so only one walk can run at a time.
 */
using System;
using System.Collections.Generic;
using Gallanex.Link;
using HarmonyLib;
using UnityEngine;

namespace Gallanex.Containers;

/// <summary>
/// Stacks the bag into every nearby chest that already holds something from it. One keypress
/// scans once, then walks the chests nearest first: each chest is stacked at once if this
/// client owns it, otherwise the game's own stack request is sent, and if that does not
/// answer in time the server is asked to open the chest. Running is set while the game moves
/// the items, so the hotbar patch only acts during a stack this mod asked for.
/// </summary>
internal static class QuickStack
{
    /// <summary>
    /// Every timeout is measured from Step.Since, which resets at each phase change. The game's own
    /// request gets 0.6 s before the server is asked, a grant gets 3 s for ownership to arrive, and
    /// any one phase gets 8 s before the step is dropped.
    /// </summary>
    private const float EscalateAfterSeconds = 0.6f;
    private const float OwnerWaitSeconds = 3f;
    private const float StepGiveUpSeconds = 8f;
    /// <summary>
    /// Used when the server link supplies no OpenRange value.
    /// </summary>
    private const float DefaultOpenRange = 8f;

    /// <summary>The most chests one press will walk, nearest first.</summary>
    private const int MaxChestsPerPress = 24;

    /// <summary>
    /// Pending steps, nearest chest first; Advance always takes index 0.
    /// </summary>
    private static readonly List<Step> Queue = new();
    /// <summary>
    /// True only inside StackInto's try block; HotbarPatch reads it.
    /// </summary>
    internal static bool Running;

    /// <summary>
    /// Per-chest state. Since is the time of the last phase change, and RetriedVanilla lets a Stale
    /// answer from the server resend the game's request only once.
    /// </summary>
    private sealed class Step
    {
        public Container Container = null!;
        public ZNetView NView = null!;
        public Phase Phase;
        public float Since;
        public bool RetriedVanilla;
    }

    private enum Phase
    {
        /// <summary>Not asked yet; stacks at once if this client owns the chest.</summary>
        Start,
        /// <summary>The game's own stack request has been sent for the chest.</summary>
        AskedOwner,
        /// <summary>The server has been asked to open the chest.</summary>
        AskedServer,
        /// <summary>Granted, but ownership has not arrived yet.</summary>
        WaitOwner,
        /// <summary>
        /// Set by Finish. Advance has no case for Done or AskedServer, so an AskedServer step waits
        /// for the server callback or for the 8 s give-up.
        /// </summary>
        Done,
    }

    private static Step? _current;
    private static float _startedAt;
    /// <summary>
    /// Totals for the summary toast; Begin resets them.
    /// </summary>
    private static int _moved;
    private static int _chests;

    /// <summary>True while a stack is queued or running.</summary>
    internal static bool Busy => _current != null || Queue.Count > 0;

    /// <summary>Drops any queued or running stack.</summary>
    public static void Clear()
    {
        // No toast is shown. A server callback still pending for the dropped step finds _current
        // changed and does nothing.
        Queue.Clear();
        _current = null;
        Running = false;
    }

    public static void Update()
    {
        // While a walk is queued or running, the key is ignored and each call advances the walk
        // instead.
        if (Busy)
        {
            Advance();
            return;
        }
        if (!GallanexConfig.QuickStackEnabled.Value || !Hotkeys.IsDownExact(GallanexConfig.QuickStackKey.Value)) return;
        if (!CanTakeKey()) return;
        Begin();
    }

    private static bool CanTakeKey()
    {
        Player? player = Player.m_localPlayer;
        // Refuses the key while the player is absent or dead, or while chat, console, text input,
        // menus, map, store or this mod's own windows are open, so typing the key there starts
        // nothing.
        if (player == null || player.IsDead() || Game.instance == null) return false;
        if ((Chat.instance != null && Chat.instance.HasFocus()) || Console.IsVisible() || TextInput.IsVisible()
            || Menu.IsVisible() || Minimap.IsOpen() || StoreGui.IsVisible()) return false;
        if (Production.ProductionPanel.IsOpen || ChestSettings.IsOpen || Reporting.ConsentWindow.IsOpen) return false;
        return true;
    }

    /// <summary>
    /// The scan, once, at the press. The queue lives for the walk, so a chest that appears
    /// mid-walk is simply not in it; that is the bound, not an oversight.
    /// </summary>
    private static void Begin()
    {
        Player player = Player.m_localPlayer;
        Inventory inventory = player.GetInventory();

        // Item names worth stacking. A chest qualifies if it holds any one of them, whatever the
        // amount.
        HashSet<string> names = new();
        foreach (ItemDrop.ItemData item in inventory.GetAllItems())
        {
            if (WouldMove(player, item)) names.Add(item.m_shared.m_name);
        }
        if (names.Count == 0)
        {
            Production.StationControls.Toast("Nothing in your bag to stack");
            return;
        }

        // Takes the smaller of the user's range and the server's OpenRange; for example, a setting
        // of 20 with the default 8 gives 8 m.
        float range = Mathf.Min(GallanexConfig.QuickStackRange.Value,
            Link.LinkClient.Params.GetF32(GallanexLink.ParamKey.OpenRange, DefaultOpenRange));
        long playerId = Game.instance.GetPlayerProfile().GetPlayerID();
        Vector3 at = player.transform.position;

        List<(float Distance, Container Container, ZNetView NView)> hits = new();
        foreach (Container container in UnityEngine.Object.FindObjectsByType<Container>(FindObjectsSortMode.None))
        {
            if (!Crafting.ChestStock.Usable(container, at, range, playerId)) continue;
            ZNetView nview = container.GetComponent<ZNetView>();
            Inventory? chest = container.GetInventory();
            if (nview == null || !nview.IsValid() || chest == null) continue;
            if (!HoldsAny(chest, names)) continue;
            // Squared distance is enough for ordering: chests at 2 m and 3 m sort as 4 and 9.
            hits.Add(((container.transform.position - at).sqrMagnitude, container, nview));
        }
        if (hits.Count == 0)
        {
            Production.StationControls.Toast("No nearby chest holds anything from your bag");
            return;
        }

        hits.Sort((a, b) => a.Distance.CompareTo(b.Distance));
        // Only the nearest 24 are queued; farther matches are dropped for this press.
        for (int i = 0; i < hits.Count && i < MaxChestsPerPress; i++)
        {
            Queue.Add(new Step { Container = hits[i].Container, NView = hits[i].NView, Phase = Phase.Start });
        }
        _moved = 0;
        _chests = 0;
        // Unscaled time keeps the timeouts running even when the time scale is changed or set to
        // zero.
        _startedAt = Time.unscaledTime;
        LinkClient.Verbose($"quick stack: {Queue.Count} chest(s) within {range:0.#} m hold something from the bag");
    }

    /// <summary>
    /// Whether an item in the bag is one to stack: equipped gear never is, and the hotbar row
    /// is left alone when the setting asks for that.
    /// </summary>
    private static bool WouldMove(Player player, ItemDrop.ItemData? item)
    {
        if (item == null || item.m_shared == null) return false;
        if (player.IsItemEquiped(item)) return false;
        // Row 0 is the hotbar row. Items at row 100 or beyond never count.
        if (GallanexConfig.QuickStackSkipHotbar.Value && item.m_gridPos.y == 0) return false;
        return item.m_gridPos.y < 100;
    }

    private static bool HoldsAny(Inventory inventory, HashSet<string> names)
    {
        foreach (ItemDrop.ItemData item in inventory.GetAllItems())
        {
            // Matches on the shared item name only.
            if (item.m_shared != null && names.Contains(item.m_shared.m_name)) return true;
        }
        return false;
    }

    /// <summary>One cursor across all the chests; a step that goes stale or times out is finished.</summary>
    private static void Advance()
    {
        // Only one chest is worked at a time. The next one is taken when the current one finishes,
        // and its clock starts then, not at the press.
        if (_current == null)
        {
            if (Queue.Count == 0) return;
            _current = Queue[0];
            Queue.RemoveAt(0);
            _current.Since = Time.unscaledTime;
        }
        Step s = _current;
        float now = Time.unscaledTime;
        // If the chest is destroyed or unloaded mid-walk, the player is lost, or 8 s pass in one
        // phase, the step ends and the walk moves on.
        if (s.Container == null || s.NView == null || !s.NView.IsValid() || Player.m_localPlayer == null
            || now - s.Since > StepGiveUpSeconds)
        {
            Finish(s);
            return;
        }

        switch (s.Phase)
        {
            case Phase.Start:
                // Owned chests stack at once. Otherwise the game's own stack request goes out, and
                // the step waits for OnResponse or for ownership.
                if (s.NView.IsOwner()) StackInto(s);
                else { s.Phase = Phase.AskedOwner; s.Since = now; s.Container.StackAll(); }
                break;
            case Phase.AskedOwner:
                if (s.NView.IsOwner()) { StackInto(s); break; }
                // Ownership may still arrive without any response; if neither comes within 0.6 s,
                // the server is asked.
                if (now - s.Since >= EscalateAfterSeconds) AskServer(s);
                break;
            case Phase.WaitOwner:
                if (s.NView.IsOwner()) { StackInto(s); break; }
                if (now - s.Since > OwnerWaitSeconds)
                {
                    LinkClient.Verbose("quick stack: the chest was granted but its ownership never arrived; skipping it");
                    Finish(s);
                }
                break;
        }
    }

    /// <summary>The game's own request did not answer in time; asks the server to open the chest, within its range.</summary>
    private static void AskServer(Step s)
    {
        Player player = Player.m_localPlayer;
        // Only the server's OpenRange is checked here, as a true distance rather than a squared
        // one.
        float range = LinkClient.Params.GetF32(GallanexLink.ParamKey.OpenRange, DefaultOpenRange);
        GallanexLink.ZdoRef? id = Production.StationHover.IdOf(s.NView);
        // Without the ReliableOpen feature, an id from StationHover.IdOf, or the chest in range,
        // the step ends.
        if (!LinkClient.Has(GallanexLink.Feature.ReliableOpen) || id == null
            || Vector3.Distance(player.transform.position, s.Container.transform.position) > range)
        {
            Finish(s);
            return;
        }
        s.Phase = Phase.AskedServer;
        s.Since = Time.unscaledTime;
        GallanexLink.OpenContainerReq req = new GallanexLink.OpenContainerReq { Id = id.Value };
        bool sent = LinkClient.Request(GallanexLink.Op.OpenContainer, req.Write, (status, _) =>
        {
            // The answer may come after the step has timed out, been cleared or been replaced;
            // then it is ignored.
            if (!ReferenceEquals(_current, s)) return;
            if (status == GallanexLink.Status.Ok)
            {
                // Granted: WaitOwner gives ownership 3 s to arrive.
                s.Phase = Phase.WaitOwner;
                s.Since = Time.unscaledTime;
                return;
            }
            // A Stale answer resends the game's own request once; a second Stale, or any other
            // status, ends the step.
            if (status == GallanexLink.Status.Stale && !s.RetriedVanilla)
            {
                s.RetriedVanilla = true;
                s.Phase = Phase.AskedOwner;
                s.Since = Time.unscaledTime;
                s.Container.StackAll();
                return;
            }
            Finish(s);
        }, null);
        // If the request could not be sent, no callback will come, so the step ends now.
        if (!sent) Finish(s);
    }

    /// <summary>The verdict on the chest's own grant, fed from the Container.RPC_StackResponse prefix.</summary>
    internal static bool OnResponse(Container container, bool granted)
    {
        Step? s = _current;
        // Returns true only when the response belongs to the current step waiting on the game's
        // request; the patch then skips the game's handler. Any other response, such as one
        // arriving after escalation to the server, is left to the game.
        if (s == null || s.Container != container || s.Phase != Phase.AskedOwner) return false;
        if (!granted) { Finish(s); return true; }
        if (s.NView.IsOwner()) StackInto(s);
        else { s.Phase = Phase.WaitOwner; s.Since = Time.unscaledTime; }
        return true;
    }

    /// <summary>
    /// The game's own stack from the bag into the chest, under Running so the hotbar patch
    /// applies while it runs.
    /// </summary>
    private static void StackInto(Step s)
    {
        Player player = Player.m_localPlayer;
        Inventory chest = s.Container.GetInventory();
        // Ownership and use are checked again, since either can change between phases.
        if (player == null || chest == null || !s.NView.IsOwner() || s.Container.IsInUse()) { Finish(s); return; }
        Running = true;
        int moved;
        // The finally block clears Running even if the stack throws, so the hotbar patch never
        // stays active.
        try { moved = chest.StackAll(player.GetInventory(), false); }
        finally { Running = false; }
        // Only chests that took at least one item count toward the toast and play the move effect.
        if (moved > 0)
        {
            _moved += moved;
            _chests++;
            if (InventoryGui.instance != null)
            {
                InventoryGui.instance.m_moveItemEffects.Create(s.Container.transform.position, Quaternion.identity);
            }
        }
        Finish(s);
    }

    private static void Finish(Step s)
    {
        s.Phase = Phase.Done;
        if (ReferenceEquals(_current, s)) _current = null;
        // The summary appears once, when the last step ends; for example, 1 item into 2 chests
        // reads "Stacked 1 item into 2 chests".
        if (_current == null && Queue.Count == 0)
        {
            Production.StationControls.Toast(_moved > 0
                ? $"Stacked {_moved} item{(_moved == 1 ? "" : "s")} into {_chests} chest{(_chests == 1 ? "" : "s")}"
                : "Nothing could be stacked (the chests are full or in use)");
            LinkClient.Verbose($"quick stack done in {Time.unscaledTime - _startedAt:0.0} s: {_moved} item(s) into {_chests} chest(s)");
        }
    }
}
