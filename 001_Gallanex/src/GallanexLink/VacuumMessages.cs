/*
 * Wire forms of the vacuum messages: the server's offers to take over ground items this client
 * owns, the client's answers, and the nudge naming items the client just dropped (at most 16).
 */
using System;
using System.Collections.Generic;

namespace GallanexLink
{
    /// <summary>One item the server asks this client to hand over.</summary>
    public sealed class ReleaseOfferEntry
    {
        public uint OfferId;
        public ZdoRef Id;

        public void Write(LinkWriter w) => w.U32(OfferId).Ref(Id);

        public static ReleaseOfferEntry Read(LinkReader r) => new ReleaseOfferEntry { OfferId = r.U32(), Id = r.Ref() };

        public static void WriteList(LinkWriter w, IList<ReleaseOfferEntry> list) => w.List(list, (x, e) => e.Write(x));

        public static List<ReleaseOfferEntry> ReadList(LinkReader r) => r.List(LinkLimits.MaxList, Read);
    }

    /// <summary>The client's answer to one offer, with the item's revisions when it was released.</summary>
    public sealed class ReleaseAnswerEntry
    {
        public uint OfferId;
        public ZdoRef Id;
        public bool Released;
        public ReleaseReason Reason;
        public ushort OwnerRevision;
        public uint DataRevision;

        public void Write(LinkWriter w)
        {
            w.U32(OfferId).Ref(Id).Bool(Released).U8((byte)Reason).U16(OwnerRevision).U32(DataRevision);
        }

        public static ReleaseAnswerEntry Read(LinkReader r)
        {
            return new ReleaseAnswerEntry
            {
                OfferId = r.U32(),
                Id = r.Ref(),
                Released = r.Bool(),
                Reason = (ReleaseReason)r.U8(),
                OwnerRevision = r.U16(),
                DataRevision = r.U32(),
            };
        }

        public static void WriteList(LinkWriter w, IList<ReleaseAnswerEntry> list) => w.List(list, (x, e) => e.Write(x));

        public static List<ReleaseAnswerEntry> ReadList(LinkReader r) => r.List(LinkLimits.MaxList, Read);
    }

    public sealed class VacuumNudgeReq
    {
        public const int MaxIds = 16;

        public List<ZdoRef> Ids = new List<ZdoRef>();

        public void Write(LinkWriter w)
        {
            if (Ids.Count > MaxIds)
            {
                throw new ArgumentException("nudge of " + Ids.Count + " items exceeds the limit of " + MaxIds);
            }
            w.List(Ids, (x, id) => x.Ref(id));
        }

        public static VacuumNudgeReq Read(LinkReader r) => new VacuumNudgeReq { Ids = r.List(MaxIds, x => x.Ref()) };
    }

    public sealed class VacuumNudgeReply
    {
        /// <summary>How many of the nudged items the server took on.</summary>
        public ushort Accepted;

        public void Write(LinkWriter w) => w.U16(Accepted);

        public static VacuumNudgeReply Read(LinkReader r) => new VacuumNudgeReply { Accepted = r.U16() };
    }
}
