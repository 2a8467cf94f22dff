/*
 * Follows each chest press frame by frame and asks the server for help only when the press did
 * nothing. Begin starts one watch per chest, Responded marks the game's answer, and Update steps
 * every watch once per frame, dropping those whose Step returns false. A watch waits, runs its
 * local checks, sends one request, and after a grant repeats the open once ownership is local, or
 * at once for Stale. Watches and LastEscalation are shared static state, emptied by Clear.
 */
using System.Collections.Generic;
using Gallanex.Link;
using GallanexLink;
using UnityEngine;

namespace Gallanex.Containers;

/// <summary>
/// On the player's side: when a container press changes nothing and nobody else has the
/// chest open, ask the server. The server hands the chest's ownership over or says its owner
/// can serve it, and the watch then repeats the open.
///
/// Every check before asking is local - distance, wards, this client's own access rights -
/// so the wire is spent only on a press that genuinely did nothing. An open window or an
/// access refusal never touches the server at all and says nothing.
/// </summary>
internal static class OpenWatch
{
    // How long a press must have changed nothing before the server is asked.
    const float EscalateAfterSeconds = 0.6f;
    // A watch that has not finished within this time gives up.
    const float GiveUpAfterSeconds = 8f;
    // After the server's grant, how long to wait for ownership to arrive.
    const float OwnerWaitSeconds = 3f;
    // One ask per chest per CooldownSeconds, whatever produced the press or the answer.
    const float CooldownSeconds = 5f;

    // The open range used when the server sends none.
    const float DefaultOpenRange = 8f;

    /// <summary>
    /// Per-press state; the flags move forward only from false to true within one watch.
    /// </summary>
    private sealed class Watch
    {
        public Container Container;
        public float Started;
        public bool Responded;   // the game or the server answered: stop
        public bool Sent;        // this watch has asked the server
        public bool Granted;     // the server handed ownership over; keep pressing
        public bool RepeatNow;   // the answer came as Stale: ownership is already with whoever
                                 // serves this chest, so open on the first granted frame
        public float GrantedAt;  // when the grant arrived
    }

    /// <summary>
    /// Shared list stepped by Update; Begin replaces any existing watch for the same chest.
    /// </summary>
    private static readonly List<Watch> Watches = new List<Watch>();
    // When each chest was last asked about; emptied at a world boundary.
    private static readonly Dictionary<ZdoRef, float> LastEscalation = new Dictionary<ZdoRef, float>();

    // At a world boundary, forget every watch and every ask.
    public static void Clear()
    {
        Watches.Clear();
        LastEscalation.Clear();
    }

    public static void Begin(Container container)
    {
        // One watch per chest, covering every press still being held against it.
        Watches.RemoveAll(w => w.Container == container);
        Watches.Add(new Watch { Container = container, Started = Time.unscaledTime });
    }

    public static void Responded(Container container)
    {
        // Marks every watch for this chest, so each one ends on its next Step.
        foreach (Watch w in Watches)
            if (w.Container == container) w.Responded = true;
    }

    public static void Update()
    {
        if (Watches.Count == 0) return;
        Player player = Player.m_localPlayer;
        float now = Time.unscaledTime;
        // Walks backwards so RemoveAt does not skip the next watch.
        for (int i = Watches.Count - 1; i >= 0; i--)
        {
            if (!Step(Watches[i], player, now)) Watches.RemoveAt(i);
        }
    }

    /// <summary>One frame of one watch. Returns false when the watch is finished.</summary>
    private static bool Step(Watch w, Player player, float now)
    {
        // Any of these ends the watch; for example, a watch started at 10.0 gives up once now
        // passes 18.0, even while waiting on the server.
        if (w.Container == null || player == null || w.Responded || now - w.Started > GiveUpAfterSeconds) return false;
        // An open chest window means a press worked, so there is nothing left to escalate.
        if (InventoryGui.instance != null && InventoryGui.instance.IsContainerOpen()) return false;

        ZNetView nview = w.Container.m_rootObjectOverride != null
            ? w.Container.m_rootObjectOverride.GetComponent<ZNetView>()
            : w.Container.GetComponent<ZNetView>();
        if (nview == null || !nview.IsValid()) return false;
        long me = Game.instance.GetPlayerProfile().GetPlayerID();

        if (w.Granted)
        {
            // Ownership is here, or the chest's owner can serve it: repeat the open.
            if (nview.IsOwner() || w.RepeatNow)
            {
                // The repeated open names this player, the same id the local access check uses.
                nview.InvokeRPC("RPC_RequestOpen", me);
                return false;
            }
            // Ownership has not landed yet: keep waiting for a while.
            return now - w.GrantedAt <= OwnerWaitSeconds;
        }
        // After sending, only the reply callback moves the watch on; the 8 second limit still ends
        // it.
        if (w.Sent) return true; // waiting on the server's answer

        // For example, a press at 10.0 is not escalated before 10.6.
        if (now - w.Started < EscalateAfterSeconds) return true; // give the game's own open time to answer
        if (nview.IsOwner())
        {
            // The chest became ours without asking the server: repeat the open.
            Gallanex.Link.LinkClient.Verbose("the chest became ours after the press went unanswered; repeating the open");
            nview.InvokeRPC("RPC_RequestOpen", me);
            return false;
        }

        // The range comes from the server's parameters, 8 m when it sent none; out of range ends
        // the watch without asking.
        if (Vector3.Distance(player.transform.position, w.Container.transform.position) > LinkClient.Params.GetF32(ParamKey.OpenRange, DefaultOpenRange)) return false;
        if (w.Container.m_checkGuardStone && !PrivateArea.CheckAccess(w.Container.transform.position, 0f, false, false)) return false; // inside a ward we cannot use
        if (!w.Container.CheckAccess(me)) return false; // a private chest: ownership would not release it

        ZdoRef? id = Production.StationHover.IdOf(nview);
        if (id == null) return false;
        // One ask per chest per 5 seconds: asked at 20.0, a watch at 23.0 ends without asking,
        // while one at 25.0 asks again.
        if (LastEscalation.TryGetValue(id.Value, out float asked) && now - asked < CooldownSeconds)
        {
            LinkClient.Verbose($"not asking the server about this chest again so soon (it was asked {now - asked:0.0} s ago)");
            return false;
        }
        // Recorded before sending, so the cooldown holds even when the request fails to go out.
        LastEscalation[id.Value] = now;

        OpenContainerReq req = new OpenContainerReq { Id = id.Value };
        // A request that did not go out leaves Sent false, and the false return ends the watch.
        w.Sent = LinkClient.Request(Op.OpenContainer, req.Write, (status, body) =>
        {
            // Ok and Stale both count as granted; only Stale sets RepeatNow, so the open repeats
            // without waiting for ownership.
            if (status == Status.Ok || status == Status.Stale)
            {
                w.Granted = true;                      // ownership has come this way
                w.RepeatNow = status == Status.Stale;
                w.GrantedAt = Time.unscaledTime;
                Gallanex.Link.LinkClient.Verbose(status == Status.Ok
                    ? "the server handed the chest over; repeating the open"
                    : "the chest's owner can serve it; repeating the open");
            }
            else
            {
                // Any other answer ends the watch; only Busy tells the player anything.
                w.Responded = true;
                if (status == Status.Busy) Gallanex.Production.StationControls.Toast("In use");
            }
        });
        return w.Sent;
    }
}
