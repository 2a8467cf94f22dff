/*
 * The server's parameters, keyed by ParamKey. On the wire: a count, then per entry a u8 key, a u16
 * length and that many value bytes; the whole bag is at most LinkLimits.MaxParamBlob bytes. Values
 * are kept as bytes, keys this side does not know included, and decoded when asked: an absent or
 * malformed value gives the caller's default.
 */
using System;
using System.Collections.Generic;

namespace GallanexLink
{
    public sealed class ParamBag
    {
        private readonly Dictionary<byte, byte[]> _values = new Dictionary<byte, byte[]>();

        public ushort GetU16(ParamKey key, ushort def)
        {
            byte[] v = Raw(key);
            return v != null && v.Length == 2 ? new LinkReader(v).U16() : def;
        }

        public float GetF32(ParamKey key, float def)
        {
            byte[] v = Raw(key);
            if (v == null || v.Length != 4) return def;
            float f = new LinkReader(v).F32();
            return float.IsNaN(f) || float.IsInfinity(f) ? def : f;
        }

        /// <summary>The ContainerSpecs value: a count, then per chest its prefab name and rows.</summary>
        public IEnumerable<ContainerSpec> GetSpecs()
        {
            byte[] v = Raw(ParamKey.ContainerSpecs);
            if (v == null) return new List<ContainerSpec>();
            try
            {
                return new LinkReader(v).List(LinkLimits.MaxList, ContainerSpec.Read);
            }
            catch (LinkFormatException)
            {
                return new List<ContainerSpec>();
            }
        }

        public ParamBag SetU16(ParamKey key, ushort value) => Set(key, new LinkWriter().U16(value));

        public ParamBag SetF32(ParamKey key, float value) => Set(key, new LinkWriter().F32(value));

        public ParamBag SetSpecs(IList<ContainerSpec> specs)
        {
            return Set(ParamKey.ContainerSpecs, new LinkWriter().List(specs, (x, spec) => spec.Write(x)));
        }

        private ParamBag Set(ParamKey key, LinkWriter value)
        {
            _values[(byte)key] = value.ToArray();
            return this;
        }

        private byte[] Raw(ParamKey key) => _values.TryGetValue((byte)key, out byte[] v) ? v : null;

        public void Write(LinkWriter w)
        {
            // The size is checked before anything is written: the count, then a key, a length and
            // the value per entry.
            int size = 2;
            foreach (byte[] value in _values.Values)
            {
                size += 3 + value.Length;
            }
            if (size > LinkLimits.MaxParamBlob)
            {
                throw new ArgumentException("parameters of " + size + " bytes exceed the limit of " + LinkLimits.MaxParamBlob);
            }
            w.Count(_values.Count);
            foreach (KeyValuePair<byte, byte[]> kv in _values)
            {
                w.U8(kv.Key).U16((ushort)kv.Value.Length).Bytes(kv.Value);
            }
        }

        public static ParamBag Read(LinkReader r)
        {
            ParamBag bag = new ParamBag();
            int before = r.Remaining;
            int count = r.Count(LinkLimits.MaxList);
            for (int i = 0; i < count; i++)
            {
                byte key = r.U8();
                int length = r.U16();
                if (before - r.Remaining + length > LinkLimits.MaxParamBlob)
                {
                    throw new LinkFormatException("parameters exceed the limit of " + LinkLimits.MaxParamBlob + " bytes");
                }
                bag._values[key] = r.Bytes(length);
            }
            return bag;
        }
    }

    /// <summary>One chest the server manages: its prefab name and the rows it gets.</summary>
    public sealed class ContainerSpec
    {
        public const int MaxPrefabBytes = 96;

        public string Prefab = "";
        public int Height;

        public void Write(LinkWriter w)
        {
            w.Str(Prefab, MaxPrefabBytes).U8((byte)Height);
        }

        public static ContainerSpec Read(LinkReader r)
        {
            return new ContainerSpec { Prefab = r.Str(MaxPrefabBytes), Height = r.U8() };
        }
    }
}
