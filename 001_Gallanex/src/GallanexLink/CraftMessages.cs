/*
 * Wire forms of the crafting reservations: the materials a craft needs, the reservation request
 * and the server's ticket, and the commit or cancel of a ticket. A need is an item token of at
 * most 96 bytes and an amount of 1 to 65535; a reservation carries 1 to 32 of them.
 */
using System;
using System.Collections.Generic;

namespace GallanexLink
{
    public sealed class CraftNeed
    {
        public const int MaxItemBytes = 96;

        public string Item = "";
        public ushort Amount;

        public void Write(LinkWriter w) => w.Str(Item, MaxItemBytes).U16(Amount);

        public static CraftNeed Read(LinkReader r) => new CraftNeed { Item = r.Str(MaxItemBytes), Amount = r.U16() };

        public static void WriteList(LinkWriter w, IList<CraftNeed> list)
        {
            if (list.Count > CraftReserveReq.MaxNeeds)
            {
                throw new ArgumentException("list of " + list.Count + " needs exceeds the limit of " + CraftReserveReq.MaxNeeds);
            }
            w.List(list, (x, need) => need.Write(x));
        }

        public static List<CraftNeed> ReadList(LinkReader r) => r.List(CraftReserveReq.MaxNeeds, Read);
    }

    public sealed class CraftReserveReq
    {
        public const int MaxNeeds = 32;

        /// <summary>default(ZdoRef) = no station.</summary>
        public ZdoRef Station;
        public CraftPurpose Purpose;
        public List<CraftNeed> Needs = new List<CraftNeed>();

        public void Write(LinkWriter w)
        {
            w.Ref(Station).U8((byte)Purpose);
            CraftNeed.WriteList(w, Needs);
        }

        public static CraftReserveReq Read(LinkReader r)
        {
            return new CraftReserveReq { Station = r.Ref(), Purpose = (CraftPurpose)r.U8(), Needs = CraftNeed.ReadList(r) };
        }
    }

    /// <summary>The server's ticket for a reservation: its id (never 0), its lifetime and what it took.</summary>
    public sealed class CraftReserveReply
    {
        public uint Id;
        public ushort ExpiresSeconds;
        public List<CraftNeed> Taken = new List<CraftNeed>();

        public void Write(LinkWriter w)
        {
            w.U32(Id).U16(ExpiresSeconds);
            CraftNeed.WriteList(w, Taken);
        }

        public static CraftReserveReply Read(LinkReader r)
        {
            return new CraftReserveReply { Id = r.U32(), ExpiresSeconds = r.U16(), Taken = CraftNeed.ReadList(r) };
        }
    }

    /// <summary>The body of CraftCommit and CraftCancel.</summary>
    public sealed class CraftTicketReq
    {
        public uint Id;

        public void Write(LinkWriter w) => w.U32(Id);

        public static CraftTicketReq Read(LinkReader r) => new CraftTicketReq { Id = r.U32() };
    }
}
