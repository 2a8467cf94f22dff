// Stand-in for Wonderland, the server plug-in on the other end of the Gallanex link. It speaks the
// GallanexLink protocol from the same sources as the client over its own ZRoutedRpc endpoint: it
// advertises to each new peer until a Hello with that peer's nonce comes back, welcomes it with the
// granted features and its parameters, pushes Config changes, and answers each request exactly once
// from the handler registered for its op (Handle). What it speaks is settable for tests and the example.
using System;
using System.Collections.Generic;
using GallanexLink;

namespace Wonderland
{
    public sealed partial class WonderlandServer
    {
        public const string Version = "1.4.0";

        /// <summary>Reads one request body and writes the reply body; returns the reply's status.</summary>
        public delegate Status Handler(long peer, LinkReader request, LinkWriter reply);

        private sealed class Peer
        {
            public uint Nonce;
            public bool Answered;
            public bool Welcomed;
            public Feature Offered;
            public float NextAdvertise;
        }

        public readonly ZRoutedRpc Routed;

        public ushort ProtoMin = LinkProtocol.MinVersion;
        public ushort ProtoMax = LinkProtocol.Version;
        /// <summary>The protocol a Welcome names; 0 ends the link.</summary>
        public ushort WelcomeProto = LinkProtocol.Version;
        /// <summary>What this server holds; a Welcome grants the part of it the client offered.</summary>
        public Feature Granted = Feature.Production | Feature.ContainerRows | Feature.ReliableOpen | Feature.CraftFromChests
            | Feature.VacuumCoop | Feature.ReportedStats | Feature.EnhancedChests | Feature.BuildFromChests;
        public ParamBag Params = DefaultParams();
        /// <summary>False: requests are held unanswered until AnswerHeld.</summary>
        public bool AnswerRequests = true;
        public float AdvertiseEverySeconds = 2f;
        public Action<string> Log;

        private readonly Dictionary<long, Peer> _peers = new Dictionary<long, Peer>();
        private readonly Dictionary<Op, Handler> _handlers = new Dictionary<Op, Handler>();
        private readonly List<(long Peer, byte[] Request)> _held = new List<(long, byte[])>();
        private readonly Random _random = new Random();
        private float _now;

        public WonderlandServer(long uid)
        {
            Routed = new ZRoutedRpc(true, uid);
            Routed.Register<ZPackage>(LinkProtocol.RpcToServer, OnClientMessage);
            Routed.m_onNewPeer = OnNewPeer;
            Handle(Op.QueryStations, QueryStations);
            Handle(Op.SetStationPrefs, SetStationPrefs);
            Handle(Op.SetStationsInArea, SetStationsInArea);
            Handle(Op.CraftReserve, OnCraftReserve);
            Handle(Op.CraftCommit, OnCraftCommit);
            Handle(Op.CraftCancel, OnCraftCancel);
            Handle(Op.OpenContainer, OnOpenContainer);
            Handle(Op.QueryContainerPrefs, OnQueryContainerPrefs);
            Handle(Op.SetContainerPrefs, OnSetContainerPrefs);
            Handle(Op.VacuumNudge, OnVacuumNudge);
            Handle(Op.ReleaseAnswer, OnReleaseAnswer);
            Handle(Op.ReportStats, OnReportStats);
            Handle(Op.ClearReportedStats, OnClearReportedStats);
        }

        /// <summary>The server's own settings: chest sizes, reaches and the vacuum's switches.</summary>
        public static ParamBag DefaultParams()
        {
            return new ParamBag()
                .SetF32(ParamKey.StationRange, 12f)
                .SetF32(ParamKey.AreaRadiusMax, 32f)
                .SetSpecs(new List<ContainerSpec>
                {
                    new ContainerSpec { Prefab = "piece_chest_wood", Height = 4 },
                    new ContainerSpec { Prefab = "piece_chest", Height = 5 },
                    new ContainerSpec { Prefab = "piece_chest_blackmetal", Height = 6 },
                })
                .SetF32(ParamKey.OpenRange, 8f)
                .SetF32(ParamKey.CraftRange, 20f)
                .SetU16(ParamKey.VacuumFlags, (ushort)(VacuumFlag.Release | VacuumFlag.Nudge | VacuumFlag.Prefs | VacuumFlag.Toasts))
                .SetF32(ParamKey.VacuumRadius, 10f)
                .SetU16(ParamKey.PrefsFilterMax, 16)
                .SetU16(ParamKey.ReportMinSeconds, 60);
        }

        /// <summary>Where the module handlers go: one per op; an op without one is answered Disabled.</summary>
        public void Handle(Op op, Handler handler) => _handlers[op] = handler;

        public bool IsWelcomed(long peer) => _peers.TryGetValue(peer, out Peer p) && p.Welcomed;

        /// <summary>Delivers what the clients sent, forgets peers that left, and advertises again to
        /// peers that have not answered.</summary>
        public void Update(float dt)
        {
            _now += dt;
            Routed.Update();
            ExpireCraftTickets();
            HashSet<long> connected = new HashSet<long>();
            foreach (ZNetPeer peer in Routed.GetPeers())
            {
                connected.Add(peer.m_uid);
            }
            foreach (long uid in new List<long>(_peers.Keys))
            {
                if (!connected.Contains(uid)) _peers.Remove(uid);
                else if (!_peers[uid].Answered && _now >= _peers[uid].NextAdvertise) Advertise(uid);
            }
            StepVacuum();
        }

        /// <summary>Sends the Welcome again to every welcomed peer: new features or parameters, or, with
        /// WelcomeProto 0, the end of the link.</summary>
        public void ResendWelcome()
        {
            foreach (KeyValuePair<long, Peer> kv in _peers)
            {
                if (kv.Value.Welcomed) Welcome(kv.Key, kv.Value);
            }
        }

        public void PushConfig() => Push(PushEvent.Config, Params.Write);

        /// <summary>Sends a push to every welcomed peer but except (0: none left out).</summary>
        public void Push(PushEvent ev, Action<LinkWriter> body, long except = 0L)
        {
            byte[] bytes = LinkEnvelope.EncodePush(ev, body);
            foreach (KeyValuePair<long, Peer> kv in _peers)
            {
                if (kv.Value.Welcomed && kv.Key != except) Send(kv.Key, bytes);
            }
        }

        /// <summary>Answers the requests held while AnswerRequests was false, in the order they came.</summary>
        public void AnswerHeld()
        {
            List<(long Peer, byte[] Request)> held = new List<(long, byte[])>(_held);
            _held.Clear();
            foreach ((long peer, byte[] request) in held)
            {
                Answer(peer, LinkEnvelope.Open(request, out _));
            }
        }

        private void OnNewPeer(long uid)
        {
            _peers[uid] = new Peer { Nonce = (uint)_random.Next(1, int.MaxValue) };
            Advertise(uid);
        }

        private void Advertise(long uid)
        {
            Peer peer = _peers[uid];
            peer.NextAdvertise = _now + AdvertiseEverySeconds;
            Send(uid, LinkEnvelope.EncodeAdvertise(new AdvertiseMsg
            {
                ProtoMin = ProtoMin,
                ProtoMax = ProtoMax,
                ServerVersion = Version,
                Nonce = peer.Nonce,
            }));
        }

        private void OnClientMessage(long sender, ZPackage pkg)
        {
            if (!_peers.TryGetValue(sender, out Peer peer)) return;
            try
            {
                byte[] data = pkg.GetArray();
                LinkReader r = LinkEnvelope.Open(data, out MsgKind kind);
                switch (kind)
                {
                    case MsgKind.Hello: OnHello(sender, peer, HelloMsg.Read(r)); break;
                    case MsgKind.Request:
                        if (AnswerRequests) Answer(sender, r);
                        else _held.Add((sender, data));
                        break;
                    default: Say("dropped a message of kind " + kind + " from " + sender); break;
                }
            }
            catch (LinkFormatException ex)
            {
                Say("dropped a malformed message from " + sender + ": " + ex.Message);
            }
        }

        private void OnHello(long uid, Peer peer, HelloMsg hello)
        {
            if (hello.Nonce != peer.Nonce)
            {
                Say("ignored a Hello from " + uid + " with a nonce it was not given");
                return;
            }
            peer.Answered = true;
            peer.Offered = hello.Features;
            Say("Hello from Gallanex " + hello.ClientVersion + " offering " + hello.Features);
            Welcome(uid, peer);
        }

        private void Welcome(long uid, Peer peer)
        {
            peer.Welcomed = WelcomeProto != 0;
            Feature granted = peer.Welcomed ? Granted & peer.Offered : Feature.None;
            Send(uid, LinkEnvelope.EncodeWelcome(new WelcomeMsg { Proto = WelcomeProto, Features = granted, Params = Params }));
            Say("Welcome to " + uid + ": protocol " + WelcomeProto + ", features " + granted);
        }

        /// <summary>Exactly one reply per request: Denied before the Welcome, Disabled for an op with no
        /// handler, BadRequest for a body the handler cannot read.</summary>
        private void Answer(long uid, LinkReader r)
        {
            uint id = r.U32();
            Op op = (Op)r.U8();
            LinkWriter body = new LinkWriter();
            Status status;
            if (!IsWelcomed(uid)) status = Status.Denied;
            else if (!_handlers.TryGetValue(op, out Handler handler)) status = Status.Disabled;
            else
            {
                try
                {
                    status = handler(uid, r, body);
                }
                catch (LinkFormatException)
                {
                    status = Status.BadRequest;
                    body = new LinkWriter();
                }
            }
            Send(uid, LinkEnvelope.EncodeReply(id, status, w => w.Bytes(body.ToArray())));
            Say("request " + id + " (" + op + ") answered " + status);
        }

        private void Send(long uid, byte[] bytes) => Routed.InvokeRoutedRPC(uid, LinkProtocol.RpcToClient, new ZPackage(bytes));

        private void Say(string message) => Log?.Invoke("[wonderland] " + message);
    }
}
