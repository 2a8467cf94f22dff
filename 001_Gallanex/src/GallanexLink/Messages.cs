/*
 * Wire forms of several link messages. Each class writes its fields to a LinkWriter in a fixed
 * order, and its static Read takes them back in the same order, so adding or moving a field means
 * changing both. List lengths are capped on both ends: a writer throws ArgumentException for an
 * over-long list before writing any of it, and ReportStatsReq.Read throws LinkFormatException when
 * the data claims more entries than the cap.
 */
using System;
using System.Collections.Generic;

namespace GallanexLink
{
    public sealed class SetContainerPrefsReq
    {
        public ZdoRef Id;
        public PrefsField Mask;
        /// <summary>
        /// Prefs starts as a new object, so Write works on a freshly built request without a null
        /// check.
        /// </summary>
        public ContainerPrefsMsg Prefs = new ContainerPrefsMsg();

        public void Write(LinkWriter w)
        {
            // Mask travels as a single byte, so only the low 8 bits of PrefsField reach the other
            // side. ContainerPrefsMsg writes the preferences straight after it.
            w.Ref(Id).U8((byte)Mask);
            Prefs.Write(w);
        }

        public static SetContainerPrefsReq Read(LinkReader r)
        {
            return new SetContainerPrefsReq
            {
                Id = r.Ref(),
                Mask = (PrefsField)r.U8(),
                Prefs = ContainerPrefsMsg.Read(r),
            };
        }
    }

    public sealed class ContainerPrefsChangedMsg
    {
        public ZdoRef Id;
        public ContainerPrefsMsg Prefs = new ContainerPrefsMsg();

        public void Write(LinkWriter w)
        {
            w.Ref(Id);
            Prefs.Write(w);
        }

        public static ContainerPrefsChangedMsg Read(LinkReader r)
        {
            return new ContainerPrefsChangedMsg
            {
                Id = r.Ref(),
                Prefs = ContainerPrefsMsg.Read(r),
            };
        }
    }

    public sealed class ReportedStatDelta
    {
        public ReportedStat Stat;
        public uint Delta;

        public void Write(LinkWriter w)
        {
            // Stat goes out as one byte and comes back by casting that byte to ReportedStat,
            // followed by the 32-bit delta.
            w.U8((byte)Stat).U32(Delta);
        }

        public static ReportedStatDelta Read(LinkReader r)
        {
            return new ReportedStatDelta
            {
                Stat = (ReportedStat)r.U8(),
                Delta = r.U32(),
            };
        }
    }

    public sealed class ReportStatsReq
    {
        /// <summary>
        /// At most 8 stat deltas per report, and the top skill name is limited to 32 bytes by Str
        /// on both sides.
        /// </summary>
        public const int MaxStats = 8;
        public const int MaxSkillBytes = 32;

        public List<ReportedStatDelta> Deltas = new List<ReportedStatDelta>();
        public string TopSkill = "";
        public ushort TopSkillLevel;
        public ushort SkillLevelsSum;

        public void Write(LinkWriter w)
        {
            // The check runs before anything is written, so an over-long report leaves the writer
            // untouched.
            if (Deltas.Count > MaxStats)
            {
                throw new ArgumentException("report of " + Deltas.Count + " stats exceeds the limit of " + MaxStats);
            }
            w.U8((byte)Deltas.Count);
            foreach (ReportedStatDelta delta in Deltas)
            {
                delta.Write(w);
            }
            // After the deltas come the top skill's name, then its level and the sum of all skill
            // levels, each as an unsigned 16-bit value.
            w.Str(TopSkill, MaxSkillBytes).U16(TopSkillLevel).U16(SkillLevelsSum);
        }

        public static ReportStatsReq Read(LinkReader r)
        {
            ReportStatsReq req = new ReportStatsReq();
            // The count is read as a byte (0 to 255) and rejected above 8 before any delta is
            // read.
            int count = r.U8();
            if (count > MaxStats)
            {
                throw new LinkFormatException("report of " + count + " stats exceeds the limit of " + MaxStats);
            }
            for (int i = 0; i < count; i++)
            {
                req.Deltas.Add(ReportedStatDelta.Read(r));
            }
            req.TopSkill = r.Str(MaxSkillBytes);
            req.TopSkillLevel = r.U16();
            req.SkillLevelsSum = r.U16();
            return req;
        }
    }

    /// <summary>One stack the vacuum moved into a chest.</summary>
    public sealed class VacuumMovedEntry
    {
        public const int MaxPerMessage = 8;

        public string Item = "";
        public ushort Amount;
        public int ChestPrefab;
        public byte DistanceMetres;

        public void Write(LinkWriter w)
        {
            // The item name is limited to 96 bytes. Amount and DistanceMetres are 16 and 8 bits
            // wide, so one entry holds at most 65535 items and 255 metres.
            w.Str(Item, 96).U16(Amount).I32(ChestPrefab).U8(DistanceMetres);
        }

        public static VacuumMovedEntry Read(LinkReader r)
        {
            return new VacuumMovedEntry
            {
                Item = r.Str(96),
                Amount = r.U16(),
                ChestPrefab = r.I32(),
                DistanceMetres = r.U8(),
            };
        }

        public static void WriteList(LinkWriter w, IList<VacuumMovedEntry> list)
        {
            if (list.Count > MaxPerMessage)
            {
                throw new ArgumentException("vacuum-moved list of " + list.Count + " entries exceeds the limit of " + MaxPerMessage);
            }
            // Unlike ReportStatsReq, the length goes through Count. ReadList passes MaxPerMessage
            // to the reader's Count as its cap.
            w.Count(list.Count);
            foreach (VacuumMovedEntry entry in list)
            {
                entry.Write(w);
            }
        }

        public static List<VacuumMovedEntry> ReadList(LinkReader r)
        {
            int count = r.Count(MaxPerMessage);
            List<VacuumMovedEntry> list = new List<VacuumMovedEntry>(count);
            for (int i = 0; i < count; i++)
            {
                list.Add(Read(r));
            }
            return list;
        }
    }
}
