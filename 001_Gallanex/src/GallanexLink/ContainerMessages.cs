/*
 * Wire forms of the chest messages: a chest's vacuum preferences, the view of them a query
 * answers, and the requests that open a chest or ask for its preferences. A filter is a count then
 * that many item tokens of at most 64 bytes each.
 */
using System.Collections.Generic;

namespace GallanexLink
{
    /// <summary>One chest's vacuum preferences, or the fields of a change to them.</summary>
    public sealed class ContainerPrefsMsg
    {
        public const int MaxTokenBytes = 64;

        public bool VacuumOn;
        public VacuumMode Mode;
        /// <summary>0 = the server's reach.</summary>
        public float Radius;
        public List<string> Filter = new List<string>();

        public void Write(LinkWriter w)
        {
            w.Bool(VacuumOn).U8((byte)Mode).F32(Radius).List(Filter, (x, token) => x.Str(token, MaxTokenBytes));
        }

        public static ContainerPrefsMsg Read(LinkReader r)
        {
            return new ContainerPrefsMsg
            {
                VacuumOn = r.Bool(),
                Mode = (VacuumMode)r.U8(),
                Radius = r.F32(),
                Filter = r.List(LinkLimits.MaxList, x => x.Str(MaxTokenBytes)),
            };
        }
    }

    /// <summary>The reply to QueryContainerPrefs: the stored preferences and whether this player may edit them.</summary>
    public sealed class ContainerPrefsView
    {
        public bool CanEdit;
        public ContainerPrefsMsg Prefs = new ContainerPrefsMsg();

        public void Write(LinkWriter w)
        {
            w.Bool(CanEdit);
            Prefs.Write(w);
        }

        public static ContainerPrefsView Read(LinkReader r)
        {
            return new ContainerPrefsView { CanEdit = r.Bool(), Prefs = ContainerPrefsMsg.Read(r) };
        }
    }

    public sealed class OpenContainerReq
    {
        public ZdoRef Id;

        public void Write(LinkWriter w) => w.Ref(Id);

        public static OpenContainerReq Read(LinkReader r) => new OpenContainerReq { Id = r.Ref() };
    }

    public sealed class QueryContainerPrefsReq
    {
        public ZdoRef Id;

        public void Write(LinkWriter w) => w.Ref(Id);

        public static QueryContainerPrefsReq Read(LinkReader r) => new QueryContainerPrefsReq { Id = r.Ref() };
    }
}
