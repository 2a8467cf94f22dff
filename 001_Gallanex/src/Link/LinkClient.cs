/*
 * Runs the client side of a negotiated message link to the server over routed RPC. OnNetCreated
 * registers the receive handler once per session. The server's Advertise is answered with a Hello,
 * its Welcome sets the protocol, features and parameters and fires Activated, and later Replies
 * and Pushes are dispatched from OnServerMessage. Request sends numbered requests into a pending
 * ledger, and Update expires them against a clock that only Update advances. Every done handler is
 * therefore called once with the reply or TimedOut. Reset returns everything to Dormant and
 * answers any waiters still outstanding.
 */
using System;
using System.Collections.Generic;
using GallanexLink;
using UnityEngine;

namespace Gallanex.Link;

// Gallanex's side of the link: the negotiation, the pending-request ledger, the server's settings,
// and pushes. Everything here is deliberately server-authoritative: the client never guesses
// the outcome of anything it asked for.
internal static class LinkClient
{
    // An answer on Gallanex's own - the server simply did not reply in time. Never sent by a server.
    public const Status TimedOut = (Status)0xFF;

    // A reply given later than RequestTimeoutSeconds is given up on: Gallanex never guesses what a
    // silent server did. A request with a late handler is kept for LateKeepSeconds more, so a
    // late answer can still reach it.
    private const float RequestTimeoutSeconds = 6;
    /// <summary>
    /// When the ledger is full, Request refuses new requests instead of evicting old ones.
    /// </summary>
    private const int MaxPending = 64;
    private const int MaxRequestsPerSecond = 30;
    private const float LateKeepSeconds = 60;
    /// <summary>
    /// Once LateRequests holds this many entries, a request that expires gets no late entry, and
    /// its late handler is never called.
    /// </summary>
    private const int MaxLate = 64;

    /// <summary>
    /// State moves from Dormant to Advertised to Welcomed, or into Incompatible. Only Reset sets it
    /// back to Dormant.
    /// </summary>
    public static LinkState State { get; private set; } = LinkState.Dormant;
    public static GallanexLink.Feature Features { get; private set; }
    public static ushort Proto { get; private set; }
    /// <summary>
    /// Params is replaced as a whole by a Welcome, a Config push or Reset.
    /// </summary>
    public static ParamBag Params { get; private set; } = new();
    public static string ServerVersion { get; private set; } = "";
    public static bool Active => State == LinkState.Welcomed;

    public static event Action Activated;
    public static event Action Deactivated;
    public static event Action ParamsChanged;

    private sealed class Pending
    {
        public Action<Status, GallanexLink.LinkReader> Done;
        // Kept past the deadline, for an answer that arrives after the request was given up on.
        public Action<Status, GallanexLink.LinkReader> Late;
        public float Deadline;
    }

    private sealed class LateEntry
    {
        public Action<Status, GallanexLink.LinkReader> Handler;
        public float Deadline;
    }

    private static readonly Dictionary<uint, Pending> PendingRequests = new();
    private static readonly Dictionary<uint, LateEntry> LateRequests = new();
    private static readonly List<uint> ExpiredScratch = new();
    /// <summary>
    /// Ids start at 1. Request skips 0 when the counter wraps.
    /// </summary>
    private static uint _nextId = 1;
    /// <summary>
    /// Records which ZRoutedRpc instance already has the handler, so the same instance is never
    /// registered twice.
    /// </summary>
    private static ZRoutedRpc _registeredOn;
    /// <summary>
    /// Received in Advertise and echoed back in Hello.
    /// </summary>
    private static uint _nonce;
    /// <summary>
    /// The very negative start lets the first warning through at once.
    /// </summary>
    private static float _lastWarn = -999f;

    /// <summary>
    /// Every request and late-handler deadline is measured against _now, which only Update
    /// advances. If Update stops being called, nothing ever times out.
    /// </summary>
    private static float _now;
    /// <summary>
    /// The start time and count of the current one-second rate window.
    /// </summary>
    private static float _windowStart;
    private static int _windowCount;

    // Whether the link is up and the server offered every flag in f.
    public static bool Has(GallanexLink.Feature f) => Active && (Features & f) == f;

    // A new network session creates a new ZRoutedRpc, so registration is remembered per instance
    // and redone here. The server itself registers nothing.
    public static void OnNetCreated(ZNet net)
    {
        // Reset runs first, even on a server or without a channel, so no state from a previous
        // session survives.
        Reset("new network session");

        // A server, or a client with no ZNet, does not register the receive handler.
        if (net == null || net.IsServer()) return;
        var channel = ZRoutedRpc.instance;
        if (channel == null || ReferenceEquals(channel, _registeredOn)) return;
        channel.Register<ZPackage>(LinkProtocol.RpcToClient, OnServerMessage);
        _registeredOn = channel;
    }

    // ONE way back to nothing. Used when the session ends, when a lost Welcome cannot be
    // renegotiated in place, and when the server ends the link with an empty Welcome.
    public static void Reset(string why)
    {
        var wasActive = Active;
        State = LinkState.Dormant;
        Features = GallanexLink.Feature.None;
        Params = new ParamBag();
        ServerVersion = "";
        Proto = 0;
        _nonce = 0;
        LateRequests.Clear();
        // Give waiters an answer now rather than letting them sit until their deadline.
        if (PendingRequests.Count > 0)
        {
            // The waiters are copied and the ledger cleared before any handler runs. State is
            // already Dormant by then, so a handler that calls Request again gets false.
            var orphans = new List<Pending>(PendingRequests.Values);
            PendingRequests.Clear();
            foreach (var p in orphans) SafeDone(p, TimedOut, null);
        }
        // Deactivated fires only for a link that was Welcomed. Resetting from Advertised or
        // Incompatible is silent.
        if (wasActive)
        {
            Verbose("link reset: " + why);
            Deactivated?.Invoke();
        }
    }

    // Advances the link's clock, resets the link when the session is gone, and expires requests
    // and late handlers whose time is up.
    public static void Update(float dt)
    {
        _now += dt;
        if (State != LinkState.Dormant && ZNet.instance == null)
        {
            Reset("network session ended");
            return;
        }
        // Expired keys are gathered into ExpiredScratch first because the dictionary cannot be
        // changed while it is being enumerated.
        if (LateRequests.Count > 0)
        {
            ExpiredScratch.Clear();
            foreach (var kv in LateRequests)
                if (kv.Value.Deadline <= _now) ExpiredScratch.Add(kv.Key);
            foreach (var expired in ExpiredScratch) LateRequests.Remove(expired);
        }
        if (PendingRequests.Count == 0) return;
        ExpiredScratch.Clear();
        foreach (var kv in PendingRequests)
            if (kv.Value.Deadline <= _now) ExpiredScratch.Add(kv.Key);
        foreach (var expired in ExpiredScratch)
            if (PendingRequests.TryGetValue(expired, out var pending))
            {
                PendingRequests.Remove(expired);
                // Only a request with a late handler is held past its deadline; every other
                // expired request is simply given up on.
                if (pending.Late != null && LateRequests.Count < MaxLate)
                    LateRequests[expired] = new LateEntry { Handler = pending.Late, Deadline = _now + LateKeepSeconds };
                // On timeout, done receives a null reader, so a handler must not read a body when
                // the status is TimedOut.
                SafeDone(pending, TimedOut, null);
            }
    }

    // ----------------------------------------------------------------- receive

    private static void OnServerMessage(long sender, ZPackage pkg)
    {
        try
        {
            // Messages must come from THIS session's server peer, never from a player relying on
            // routed delivery.
            var server = ZNet.instance != null ? ZNet.instance.GetServerPeer() : null;
            // Only the server peer's uid is accepted as sender. Without a server peer, every
            // message is dropped.
            if (server == null || sender != server.m_uid)
            {
                Verbose("dropped a link message that did not come from the server");
                return;
            }
            var reader = GallanexLink.LinkEnvelope.Open(pkg.GetArray(), out var kind);
            switch (kind)
            {
                case MsgKind.Advertise: OnAdvertise(AdvertiseMsg.Read(reader)); break;
                case MsgKind.Welcome: OnWelcome(WelcomeMsg.Read(reader)); break;
                case MsgKind.Reply: OnReply(reader); break;
                case MsgKind.Push: OnPush(reader); break;
                default: Verbose("dropped a link message of kind " + kind + " (not a server-to-client kind)"); break;
            }
        }
        catch (LinkFormatException ex)
        {
            // Never log the body: it carries no secrets, but a malformed message is never trusted.
            Warn("dropped a malformed link message: " + ex.Message);
        }
        catch (Exception ex)
        {
            // A bug here must not take the host's message loop or main thread down with it.
            Warn("link message handler failed: " + ex.GetType().Name + ": " + ex.Message);
        }
    }

    private static void OnAdvertise(AdvertiseMsg adv)
    {
        // Already linked, or already known to be incompatible: nothing to negotiate.
        if (State == LinkState.Welcomed || State == LinkState.Incompatible) return;

        // Negotiate down to one protocol version both sides speak.
        var negotiated = GallanexLink.LinkProtocol.Negotiate(adv.ProtoMin, adv.ProtoMax, LinkProtocol.MinVersion, LinkProtocol.Version);
        if (negotiated == 0)
        {
            // A different mod at this address, or a much older/newer Wonderland. Vanilla, quietly.
            State = LinkState.Incompatible;
            GallanexPlugin.Log.LogWarning(string.Format(
                "Wonderland {0} speaks link protocol {1}-{2}; this Gallanex speaks {3}-{4}. Staying vanilla - update Gallanex (or ask the server owner to update Wonderland).",
                adv.ServerVersion, adv.ProtoMin, adv.ProtoMax, LinkProtocol.MinVersion, LinkProtocol.Version));
            return;
        }

        _nonce = adv.Nonce;
        ServerVersion = adv.ServerVersion;
        State = LinkState.Advertised;
        Verbose(string.Format("advertised by Wonderland {0} (protocol {1}-{2}); answering Hello",
            adv.ServerVersion, adv.ProtoMin, adv.ProtoMax));
        // The Hello offers GallanexFeatures.Offered(), and the same set later limits what a Welcome
        // can enable.
        SendRaw(GallanexLink.LinkEnvelope.EncodeHello(new GallanexLink.HelloMsg
        {
            ClientVersion = GallanexPlugin.ModVersion,
            Features = GallanexFeatures.Offered(),
            Nonce = _nonce,
        }));
    }

    private static void OnWelcome(WelcomeMsg welcome)
    {
        // An unsolicited Welcome is ignored: only an advertisement may start the negotiation.
        if (State != LinkState.Advertised && State != LinkState.Welcomed)
        {
            Verbose("dropped an unsolicited Welcome");
            return;
        }

        // An EMPTY Welcome (Proto 0) ends the link: either the server switched it off, or it
        // found no protocol in common with this Gallanex.
        if (welcome.Proto == 0)
        {
            var wasActive = State == LinkState.Welcomed;
            Reset(wasActive ? "the server ended the link" : "the server found no protocol in common");
            if (wasActive)
                GallanexPlugin.Log.LogInfo("Wonderland switched its Gallanex link off; back to vanilla behaviour. Gallanex will link again if it is switched back on.");
            else
            {
                // Reset has just set State to Dormant. Setting Incompatible after it is what makes
                // a later Advertise in this session get ignored, while a link the server ended
                // stays Dormant and can link again.
                State = LinkState.Incompatible;
                GallanexPlugin.Log.LogWarning("Wonderland found no link protocol in common with this Gallanex. Staying vanilla.");
            }
            return;
        }

        var firstTime = State != LinkState.Welcomed;
        Proto = welcome.Proto;
        // Never widen the intersection: of what the server says it holds, ONLY what this build
        // advertises becomes usable. A feature this build knows nothing about stays off.
        Features = welcome.Features & GallanexFeatures.Offered();
        Params = welcome.Params;
        State = LinkState.Welcomed;

        // The first Welcome activates the link; a re-sent one only reports the new features and
        // settings.
        if (firstTime)
        {
            // Activated fires only on the first Welcome. A re-send raises ParamsChanged instead,
            // even when only the features changed.
            Activated?.Invoke();
        }
        else
        {
            Verbose(string.Format("the server re-sent its Welcome; features are now {0}", Features));
            ParamsChanged?.Invoke();
        }
    }

    private static void OnReply(GallanexLink.LinkReader r)
    {
        var id = r.U32();
        // A reply is a u32 id and a u8 status. Whatever follows is left in r for the handler to
        // read.
        var status = (Status)r.U8();
        if (PendingRequests.TryGetValue(id, out var pending))
        {
            // The entry is removed before done runs, so a reply with the same id cannot reach that
            // handler a second time.
            PendingRequests.Remove(id);
            SafeDone(pending, status, r);
            return;
        }
        // The request was already given up on: the late handler may still need this answer.
        if (LateRequests.TryGetValue(id, out var late))
        {
            LateRequests.Remove(id);
            // A late entry is used once and then forgotten.
            try { late.Handler(status, r); }
            catch (Exception ex) { Warn("a late reply handler failed: " + ex.GetType().Name + ": " + ex.Message); }
        }
    }

    private static void OnPush(GallanexLink.LinkReader r)
    {
        // Pushes that arrive before the link is Welcomed are ignored.
        if (!Active) return;
        // An unknown push event matches no case and is ignored.
        switch ((PushEvent)r.U8())
        {
            case PushEvent.Config:
                Params = ParamBag.Read(r);
                Verbose("server settings updated");
                ParamsChanged?.Invoke();
                break;
            case PushEvent.StationChanged:
                // Fills the station cache that the hover text reads.
                Production.StationCache.Put(StationStatus.Read(r));
                break;
            case PushEvent.ReleaseOffer:
                Vacuum.ReleaseResponder.OnOffers(ReleaseOfferEntry.ReadList(r));
                break;
            case PushEvent.VacuumMoved:
                Vacuum.VacuumFeedback.OnMoved(VacuumMovedEntry.ReadList(r));
                break;
            case PushEvent.ContainerPrefsChanged:
                Containers.ChestSettings.OnChanged(ContainerPrefsChangedMsg.Read(r));
                break;
        }
    }

    // ----------------------------------------------------------------- requests

    // Send a Request and remember it. Returns false WITHOUT consuming an id when the link is
    // down, the ledger is full, or the rate limit is hit - so the caller can simply fall back to
    // vanilla behaviour. Every eventual outcome is reported to done() exactly once.
    //
    // late: optional, keeps the request alive past its deadline for the same id (see
    // LateKeepSeconds) - ONLY for requests whose untimed answer could correct a guess made at
    // the deadline, i.e. one that changes server-side state.
    public static bool Request(Op op, Action<GallanexLink.LinkWriter> body,
        Action<Status, GallanexLink.LinkReader> done,
        Action<Status, GallanexLink.LinkReader> late = null)
    {
        // None of these checks uses up an id, so a refused request leaves no ledger entry.
        if (!Active || ZRoutedRpc.instance == null) return false;
        if (PendingRequests.Count >= MaxPending) return false;
        if (!UnderRateLimit()) return false;

        // When the counter wraps from the largest uint to 0, it is moved to 1, so 0 never names a
        // request.
        var id = _nextId++;
        if (_nextId == 0) _nextId = 1;
        PendingRequests[id] = new Pending { Done = done, Late = late, Deadline = _now + RequestTimeoutSeconds };
        SendRaw(GallanexLink.LinkEnvelope.EncodeRequest(id, op, body));
        return true;
    }

    // Whether Request would be accepted right now, without using up any of the rate limit.
    public static bool CanRequest()
    {
        if (!Active || ZRoutedRpc.instance == null || PendingRequests.Count >= MaxPending) return false;
        // Mirrors UnderRateLimit without touching the window. A new window counts as open once a
        // full second has passed.
        return _now - _windowStart >= 1f || _windowCount < MaxRequestsPerSecond;
    }

    // The one raw send.
    private static void SendRaw(byte[] bytes)
    {
        // Every message to the server goes out through this one routed RPC, wrapped in a ZPackage.
        ZRoutedRpc.instance.InvokeRoutedRPC(LinkProtocol.RpcToServer, new object[] { new ZPackage(bytes) });
    }

    // Token-bucket-in-a-window: at most MaxRequestsPerSecond per second.
    private static bool UnderRateLimit()
    {
        // Example: 30 requests between _now = 5.0 and 5.5 all pass, and a 31st before 6.0 is
        // refused. From 6.0 the window restarts at zero.
        if (_now - _windowStart >= 1f) { _windowStart = _now; _windowCount = 0; }
        return ++_windowCount <= MaxRequestsPerSecond;
    }

    private static void SafeDone(Pending p, Status status, GallanexLink.LinkReader body)
    {
        // A handler's exception becomes a rate-limited warning, so one failing handler cannot
        // break the loops in Reset and Update.
        try { p.Done(status, body); }
        catch (Exception ex) { Warn("a reply handler failed: " + ex.GetType().Name + ": " + ex.Message); }
    }

    internal static void Verbose(string message)
    {
        if (GallanexConfig.VerboseLogging.Value) GallanexPlugin.Log.LogInfo("[link] " + message);
    }

    // Rate-limited warning log: a broken server must never be able to spam the client's output.
    private static void Warn(string message)
    {
        var now = UnityEngine.Time.unscaledTime;
        // At most one warning every 10 seconds of unscaled time gets through, and warnings in
        // between are dropped, not queued. This uses Unity's time rather than _now.
        if (now - _lastWarn > 10f) { _lastWarn = now; GallanexPlugin.Log.LogWarning("[link] " + message); }
    }
}
