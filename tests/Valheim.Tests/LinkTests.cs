// The link rules: the wire forms and their format errors, the server's parameters, version
// negotiation, and LinkClient joined by the plug-in to the stand-in Wonderland server.
extern alias wonderland;
using System;
using System.Collections.Generic;
using Gallanex;
using Gallanex.Link;
using GallanexLink;
using Xunit;
using WL = wonderland::GallanexLink;
using WonderlandServer = wonderland::Wonderland.WonderlandServer;

namespace Valheim.Tests
{

    /// <summary>
    /// Wire forms tested without a link: encode, then read back through the same envelope and
    /// readers.
    /// </summary>
    public class LinkWireTests
    {
        /// <summary>
        /// Opens a frame, checks its kind, and returns a reader at the start of the body.
        /// </summary>
        private static LinkReader Body(byte[] frame, MsgKind expected)
        {
            LinkReader r = LinkEnvelope.Open(frame, out MsgKind kind);
            Assert.Equal(expected, kind);
            return r;
        }

        [Fact]
        public void MessagesRoundTripThroughTheEnvelope()
        {
            HelloMsg hello = HelloMsg.Read(Body(LinkEnvelope.EncodeHello(new HelloMsg { ClientVersion = "0.12.1", Features = Feature.VacuumCoop, Nonce = 77 }), MsgKind.Hello));
            Assert.Equal(("0.12.1", Feature.VacuumCoop, 77u), (hello.ClientVersion, hello.Features, hello.Nonce));

            ParamBag bag = new ParamBag().SetF32(ParamKey.OpenRange, 5.5f).SetU16(ParamKey.VacuumFlags, 6)
                .SetSpecs(new List<ContainerSpec> { new ContainerSpec { Prefab = "piece_chest_wood", Height = 4 } });
            WelcomeMsg welcome = WelcomeMsg.Read(Body(LinkEnvelope.EncodeWelcome(new WelcomeMsg { Proto = 1, Features = Feature.Production, Params = bag }), MsgKind.Welcome));
            Assert.Equal((1, Feature.Production, 5.5f, 6), (welcome.Proto, welcome.Features, welcome.Params.GetF32(ParamKey.OpenRange, 0), welcome.Params.GetU16(ParamKey.VacuumFlags, 0)));
            ContainerSpec spec = Assert.Single(welcome.Params.GetSpecs());
            Assert.Equal(("piece_chest_wood", 4), (spec.Prefab, spec.Height));

            // A request with no body writes only its id and op, so nothing remains after them.
            LinkReader request = Body(LinkEnvelope.EncodeRequest(9, Op.ReportStats, null), MsgKind.Request);
            Assert.Equal((9u, (byte)Op.ReportStats, 0), (request.U32(), request.U8(), request.Remaining));

            StationStatus station = new StationStatus { Id = new ZdoRef(-5, 3), Kind = StationKind.Kiln, FuelOn = true, Reason = StationReason.Full, NoteAgeSeconds = 12, Prefab = "charcoal_kiln", Y = 2.5f };
            // A reply body starts with the request id and the status byte, and the list follows.
            LinkReader reply = Body(LinkEnvelope.EncodeReply(4, Status.Busy, w => StationStatus.WriteList(w, new[] { station })), MsgKind.Reply);
            Assert.Equal((4u, Status.Busy), (reply.U32(), (Status)reply.U8()));
            StationStatus back = Assert.Single(StationStatus.ReadList(reply));
            // Enabled and OreOn were never set, so they come back false.
            Assert.Equal((station.Id, StationKind.Kiln, false, true, false, StationReason.Full, (ushort)12, "charcoal_kiln", 2.5f),
                (back.Id, back.Kind, back.Enabled, back.FuelOn, back.OreOn, back.Reason, back.NoteAgeSeconds, back.Prefab, back.Y));

            // Three forms written into one body must read back in order, each reader taking
            // exactly its own bytes, so nothing remains at the end.
            LinkWriter body = new LinkWriter();
            new ContainerPrefsView { CanEdit = true, Prefs = new ContainerPrefsMsg { VacuumOn = true, Mode = VacuumMode.Filter, Radius = 6f, Filter = { "$item_wood" } } }.Write(body);
            new CraftReserveReply { Id = 8, ExpiresSeconds = 30, Taken = { new CraftNeed { Item = "$item_wood", Amount = 6 } } }.Write(body);
            ReleaseAnswerEntry.WriteList(body, new[] { new ReleaseAnswerEntry { OfferId = 2, Id = new ZdoRef(1, 2), Released = true, OwnerRevision = 3, DataRevision = 4 } });
            LinkReader r = new LinkReader(body.ToArray());
            ContainerPrefsView view = ContainerPrefsView.Read(r);
            Assert.Equal((true, true, VacuumMode.Filter, 6f, "$item_wood"), (view.CanEdit, view.Prefs.VacuumOn, view.Prefs.Mode, view.Prefs.Radius, Assert.Single(view.Prefs.Filter)));
            CraftReserveReply ticket = CraftReserveReply.Read(r);
            Assert.Equal((8u, (ushort)30, "$item_wood", (ushort)6), (ticket.Id, ticket.ExpiresSeconds, ticket.Taken[0].Item, ticket.Taken[0].Amount));
            ReleaseAnswerEntry answer = Assert.Single(ReleaseAnswerEntry.ReadList(r));
            Assert.Equal((2u, new ZdoRef(1, 2), true, (ushort)3, 4u), (answer.OfferId, answer.Id, answer.Released, answer.OwnerRevision, answer.DataRevision));
            Assert.Equal(0, r.Remaining);
        }

        /// <summary>
        /// Each case must throw LinkFormatException from the reader side; the label names the case
        /// when an assertion fails.
        /// </summary>
        public static IEnumerable<object[]> Malformed() => new[]
        {
            new object[] { "null frame", (Action)(() => LinkEnvelope.Open(null, out _)) },
            new object[] { "head only half there", (Action)(() => LinkEnvelope.Open(new byte[] { LinkProtocol.Magic }, out _)) },
            new object[] { "wrong marker", (Action)(() => LinkEnvelope.Open(new byte[] { 0xA2, 1 }, out _)) },
            new object[] { "over MaxPacket", (Action)(() => LinkEnvelope.Open(new byte[LinkLimits.MaxPacket + 1], out _)) },
            new object[] { "body ends early", (Action)(() => AdvertiseMsg.Read(new LinkReader(new byte[] { 1, 0, 1 }))) },
            new object[] { "string over its cap", (Action)(() => new LinkReader(new LinkWriter().Str("abcdef", 10).ToArray()).Str(5)) },
            new object[] { "string not UTF-8", (Action)(() => new LinkReader(new byte[] { 1, 0, 0xFF }).Str(10)) },
            new object[] { "list over its cap", (Action)(() => VacuumNudgeReq.Read(new LinkReader(new LinkWriter().Count(17).ToArray()))) },
            new object[] { "params over MaxParamBlob", (Action)(() => ParamBag.Read(new LinkReader(new LinkWriter().Count(1).U8(1).U16(40000).Bytes(new byte[40000]).ToArray()))) },
        };

        [Theory]
        [MemberData(nameof(Malformed))]
        public void MalformedDataIsAFormatError(string what, Action read)
        {
            Assert.True(Assert.Throws<LinkFormatException>(read).Message.Length > 0, what);
        }

        [Fact]
        public void WritersCutStringsAndRefuseOverlongLists()
        {
            // A null string is written as empty.
            Assert.Equal("", new LinkReader(new LinkWriter().Str(null, 8).ToArray()).Str(8));
            // "aé" is 3 bytes; a 2-byte cap keeps only "a" rather than half of "é".
            Assert.Equal("a", new LinkReader(new LinkWriter().Str("aé", 2).ToArray()).Str(2));
            // Writers refuse overlong lists with ArgumentException, unlike the readers' format
            // errors.
            Assert.Throws<ArgumentException>(() => new LinkWriter().Count(LinkLimits.MaxList + 1));
            Assert.Throws<ArgumentException>(() => new VacuumNudgeReq { Ids = new List<ZdoRef>(new ZdoRef[17]) }.Write(new LinkWriter()));
            CraftReserveReq tooMany = new CraftReserveReq();
            // 33 needs are more than a reservation request may carry.
            for (int i = 0; i < 33; i++) tooMany.Needs.Add(new CraftNeed { Item = "$item_wood", Amount = 1 });
            LinkWriter w = new LinkWriter();
            Assert.Throws<ArgumentException>(() => tooMany.Write(w));
        }

        [Fact]
        public void ParamBagGivesTheDefaultForAbsentOrMalformedValuesAndKeepsUnknownKeys()
        {
            // Key 4 (ContainerSpecs) holds a count of 3 with no entries, key 5 (OpenRange) 2 bytes
            // instead of 4, key 8 (VacuumRadius) a NaN, key 200 an unknown value.
            LinkWriter w = new LinkWriter().Count(4)
                .U8(4).U16(2).U16(3)
                .U8(5).U16(2).U16(1)
                .U8(8).U16(4).F32(float.NaN)
                .U8(200).U16(1).U8(9);
            ParamBag bag = ParamBag.Read(new LinkReader(w.ToArray()));
            // A spec list whose count has no entries yields no specs, not a partial list.
            Assert.Empty(bag.GetSpecs());
            // Values of the wrong size or NaN give the caller's default, as does an absent key.
            Assert.Equal(8f, bag.GetF32(ParamKey.OpenRange, 8f));
            Assert.Equal(0f, bag.GetF32(ParamKey.VacuumRadius, 0f));
            Assert.Equal(60, bag.GetU16(ParamKey.ReportMinSeconds, 60));
            LinkWriter again = new LinkWriter();
            // Writing the bag back gives the same bytes, so bad and unknown entries are kept raw,
            // not dropped or repaired.
            bag.Write(again);
            Assert.Equal(w.ToArray(), again.ToArray());
        }

        [Theory]
        [InlineData(1, 3, 2, 5, 3)]
        [InlineData(2, 5, 1, 3, 3)]
        [InlineData(1, 1, 1, 1, 1)]
        [InlineData(1, 1, 2, 2, 0)]
        [InlineData(0, 0, 0, 0, 0)]
        public void NegotiatePicksTheHighestSharedVersion(int aMin, int aMax, int bMin, int bMax, int expected)
        {
            // The cases show the order of the ranges does not matter, and 0 means no shared
            // version.
            Assert.Equal(expected, LinkProtocol.Negotiate(aMin, aMax, bMin, bMax));
        }
    }

    /// <summary>
    /// xUnit makes a new instance per test, so the static event handlers added in the constructor
    /// are removed in Dispose; otherwise counts would pile up across tests.
    /// </summary>
    public class LinkClientTests : IDisposable
    {
        /// <summary>
        /// Seconds per test frame; Run turns seconds into frames of this length.
        /// </summary>
        private const float Dt = 0.05f;
        private readonly TestGame _game = new TestGame();
        private readonly WonderlandServer _server = new WonderlandServer(1);
        private int _activated, _changed, _deactivated;

        public LinkClientTests()
        {
            _game.Server = _server;
            LinkClient.Activated += OnActivated;
            LinkClient.ParamsChanged += OnChanged;
            LinkClient.Deactivated += OnDeactivated;
        }

        public void Dispose()
        {
            _game.Dispose();
            LinkClient.Activated -= OnActivated;
            LinkClient.ParamsChanged -= OnChanged;
            LinkClient.Deactivated -= OnDeactivated;
        }

        private void OnActivated() => _activated++;
        private void OnChanged() => _changed++;
        private void OnDeactivated() => _deactivated++;

        private void Run(float seconds) => _game.Frames((int)Math.Round(seconds / Dt), Dt);

        /// <summary>
        /// Sends a nudge for one id; done gets the answer, late any reply after the wait ended. The
        /// result is whether the request was accepted for sending.
        /// </summary>
        private static bool Ask(List<(Status, LinkReader)> done, Action<Status, LinkReader> late = null)
        {
            return LinkClient.Request(Op.VacuumNudge, new VacuumNudgeReq { Ids = { new ZdoRef(1, 1) } }.Write, (s, r) => done.Add((s, r)), late);
        }

        [Fact]
        public void LinkReachesWelcomedAndARequestGetsItsReply()
        {
            // The handler answers with the number of ids it got, read back below as Accepted.
            _server.Handle(WL.Op.VacuumNudge, (peer, request, reply) =>
            {
                reply.U16((ushort)WL.VacuumNudgeReq.Read(request).Ids.Count);
                return WL.Status.Ok;
            });
            _game.Join();
            Assert.Equal(LinkState.Welcomed, LinkClient.State);
            Assert.Equal(1, _activated);
            // The server also holds EnhancedChests, which this build never offers.
            Assert.Equal(GallanexFeatures.Offered(), LinkClient.Features);
            Assert.False(LinkClient.Has(Feature.EnhancedChests));
            Assert.Equal(8f, LinkClient.Params.GetF32(ParamKey.OpenRange, 0f));

            List<(Status, LinkReader)> done = new List<(Status, LinkReader)>();
            Assert.True(Ask(done));
            // Replies come only as frames run, never inside Request.
            Assert.Empty(done);
            Run(0.2f);
            (Status status, LinkReader body) = Assert.Single(done);
            Assert.Equal(Status.Ok, status);
            Assert.Equal(1, VacuumNudgeReply.Read(body).Accepted);
        }

        [Theory]
        [InlineData(2, 3, 1)]
        [InlineData(1, 1, 0)]
        public void AnIncompatibleServerLeavesTheLinkVanillaForTheSession(int protoMin, int protoMax, int welcomeProto)
        {
            // Two cases that rule the link out: a range the client does not share, and a welcome
            // with protocol 0.
            _server.ProtoMin = (ushort)protoMin;
            _server.ProtoMax = (ushort)protoMax;
            _server.WelcomeProto = (ushort)welcomeProto;
            _game.Join();
            Assert.Equal(LinkState.Incompatible, LinkClient.State);
            // Even with the server fixed and time passing, the link stays incompatible for this
            // session.
            _server.ProtoMin = _server.ProtoMax = _server.WelcomeProto = 1;
            Run(2.5f);
            Assert.Equal(LinkState.Incompatible, LinkClient.State);
            Assert.Equal(0, _activated);
            Assert.False(LinkClient.Request(Op.ReportStats, null, (s, r) => { }));
        }

        [Fact]
        public void ASecondWelcomeAndConfigPushesChangeTheParamsAndProtocolZeroEndsTheLink()
        {
            _game.Join();
            _server.Params = WonderlandServer.DefaultParams().SetF32(WL.ParamKey.OpenRange, 5f);
            _server.ResendWelcome();
            Run(0.1f);
            // A second welcome changes the params without another activation.
            Assert.Equal((1, 1, 5f), (_activated, _changed, LinkClient.Params.GetF32(ParamKey.OpenRange, 0f)));

            _server.Params = WonderlandServer.DefaultParams().SetF32(WL.ParamKey.OpenRange, 6f);
            _server.PushConfig();
            Run(0.1f);
            // A config push changes them again.
            Assert.Equal((2, 6f), (_changed, LinkClient.Params.GetF32(ParamKey.OpenRange, 0f)));

            _server.WelcomeProto = 0;
            _server.ResendWelcome();
            Run(0.1f);
            // A welcome with protocol 0 deactivates the link, and CraftRange then reads the
            // caller's default.
            Assert.Equal((LinkState.Dormant, 1), (LinkClient.State, _deactivated));
            Assert.Equal(20f, LinkClient.Params.GetF32(ParamKey.CraftRange, 20f));
        }

        [Fact]
        public void AnUnansweredRequestTimesOutAfterSixSecondsAndALateReplyReachesOnlyTheLateHandler()
        {
            _game.Join();
            _server.AnswerRequests = false;
            List<(Status, LinkReader)> withLate = new List<(Status, LinkReader)>(), plain = new List<(Status, LinkReader)>(), late = new List<(Status, LinkReader)>();
            Assert.True(Ask(withLate, (s, r) => late.Add((s, r))));
            Assert.True(Ask(plain));
            // Nothing before 6 s; by 6.2 s both waiters got TimedOut with no body.
            Run(5.8f);
            Assert.Empty(withLate);
            Run(0.4f);
            Assert.Equal((LinkClient.TimedOut, (LinkReader)null), Assert.Single(withLate));
            Assert.Equal((LinkClient.TimedOut, (LinkReader)null), Assert.Single(plain));

            // The late reply goes only to the late handler; neither done list gets a second
            // answer.
            _server.AnswerHeld();
            Run(0.2f);
            Assert.Equal(Status.Ok, Assert.Single(late).Item1);
            Assert.Single(withLate);
            Assert.Single(plain);
        }

        [Fact]
        public void RequestsAreRefusedOverThirtyASecondAndSixtyFourPending()
        {
            _game.Join();
            _server.AnswerRequests = false;
            List<(Status, LinkReader)> done = new List<(Status, LinkReader)>();
            // Thirty in one second fill the rate limit.
            for (int i = 0; i < 30; i++) Assert.True(Ask(done));
            Assert.False(LinkClient.CanRequest());
            Assert.False(Ask(done));
            // A frame past the second: twenty float steps of 0.05 may sum to just under 1.
            Run(1.05f);
            // Another 30 a second later, then 4 more, make 64 pending, and the next is refused;
            // the server answers none.
            for (int i = 0; i < 30; i++) Assert.True(Ask(done));
            Run(1.05f);
            for (int i = 0; i < 4; i++) Assert.True(Ask(done));
            Assert.False(Ask(done));
            Assert.Empty(done);
        }

        [Fact]
        public void DisconnectingResetsTheLinkAndAnswersEveryWaiter()
        {
            _game.Join();
            _server.AnswerRequests = false;
            List<(Status, LinkReader)> done = new List<(Status, LinkReader)>();
            Assert.True(Ask(done));
            // Disconnect resets the link at once, answering the waiter with TimedOut and no body,
            // refusing new requests and clearing the features.
            ZNet.instance.Disconnect(ZNet.instance.GetServerPeer());
            Assert.Equal((LinkState.Dormant, 1), (LinkClient.State, _deactivated));
            Assert.Equal((LinkClient.TimedOut, (LinkReader)null), Assert.Single(done));
            Assert.False(Ask(done));
            Assert.Equal(Feature.None, LinkClient.Features);
        }
    }
}
