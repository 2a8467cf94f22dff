/*
 * Wire forms of the production-station messages: the server's snapshot of one station, and the
 * three requests that query stations or switch their auto-supply. A station list is a count then
 * that many snapshots, at most LinkLimits.MaxList.
 */
using System.Collections.Generic;

namespace GallanexLink
{
    /// <summary>How QueryStationsReq picks its stations.</summary>
    public enum StationSelect : byte { Ids = 0, InArea = 1 }

    /// <summary>The server's snapshot of one station.</summary>
    public sealed class StationStatus
    {
        public const int MaxPrefabBytes = 96;

        public ZdoRef Id;
        public StationKind Kind;
        public bool Enabled;
        public bool FuelOn;
        public bool OreOn;
        public StationReason Reason;
        /// <summary>Seconds since the server last noted something; 65535 = never.</summary>
        public ushort NoteAgeSeconds = ushort.MaxValue;
        public string Prefab = "";
        public float X, Y, Z;

        /// <summary>The three switches as one StationFlags value.</summary>
        public StationFlags Flags
        {
            get => (Enabled ? StationFlags.Enabled : 0) | (FuelOn ? StationFlags.FuelOn : 0) | (OreOn ? StationFlags.OreOn : 0);
            set
            {
                Enabled = (value & StationFlags.Enabled) != 0;
                FuelOn = (value & StationFlags.FuelOn) != 0;
                OreOn = (value & StationFlags.OreOn) != 0;
            }
        }

        public void Write(LinkWriter w)
        {
            // The three switches travel as one StationFlags byte.
            w.Ref(Id).U8((byte)Kind).U8((byte)Flags).U8((byte)Reason).U16(NoteAgeSeconds)
                .Str(Prefab, MaxPrefabBytes).F32(X).F32(Y).F32(Z);
        }

        public static StationStatus Read(LinkReader r)
        {
            StationStatus s = new StationStatus { Id = r.Ref(), Kind = (StationKind)r.U8() };
            s.Flags = (StationFlags)r.U8();
            s.Reason = (StationReason)r.U8();
            s.NoteAgeSeconds = r.U16();
            s.Prefab = r.Str(MaxPrefabBytes);
            s.X = r.F32();
            s.Y = r.F32();
            s.Z = r.F32();
            return s;
        }

        public static void WriteList(LinkWriter w, IList<StationStatus> list) => w.List(list, (x, s) => s.Write(x));

        public static List<StationStatus> ReadList(LinkReader r) => r.List(LinkLimits.MaxList, Read);
    }

    public sealed class QueryStationsReq
    {
        /// <summary>A StationSelect value.</summary>
        public byte Mode;
        public float Radius;
        public List<ZdoRef> Ids = new List<ZdoRef>();

        public void Write(LinkWriter w)
        {
            w.U8(Mode).F32(Radius).List(Ids, (x, id) => x.Ref(id));
        }

        public static QueryStationsReq Read(LinkReader r)
        {
            return new QueryStationsReq { Mode = r.U8(), Radius = r.F32(), Ids = r.List(LinkLimits.MaxList, x => x.Ref()) };
        }
    }

    public sealed class SetStationPrefsReq
    {
        public ZdoRef Id;
        public StationFlags Mask;
        public StationFlags Values;
        /// <summary>True: the server flips the Mask bits itself and Values is not used.</summary>
        public bool Toggle;

        public void Write(LinkWriter w)
        {
            w.Ref(Id).U8((byte)Mask).U8((byte)Values).Bool(Toggle);
        }

        public static SetStationPrefsReq Read(LinkReader r)
        {
            return new SetStationPrefsReq
            {
                Id = r.Ref(),
                Mask = (StationFlags)r.U8(),
                Values = (StationFlags)r.U8(),
                Toggle = r.Bool(),
            };
        }
    }

    public sealed class SetStationsInAreaReq
    {
        public AreaAction Action;
        public float Radius;

        public void Write(LinkWriter w)
        {
            w.U8((byte)Action).F32(Radius);
        }

        public static SetStationsInAreaReq Read(LinkReader r)
        {
            return new SetStationsInAreaReq { Action = (AreaAction)r.U8(), Radius = r.F32() };
        }
    }
}
