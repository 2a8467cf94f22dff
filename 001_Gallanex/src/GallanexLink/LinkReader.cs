/*
 * Reads the fields of one link message in the order LinkWriter wrote them. Any read past the end,
 * a string over its cap or a count over its cap throws LinkFormatException, so a caller never acts
 * on half a message.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GallanexLink
{
    public sealed class LinkReader
    {
        private static readonly Encoding StrictUtf8 = new UTF8Encoding(false, true);

        private readonly byte[] _data;
        private int _pos;

        public LinkReader(byte[] data, int start = 0)
        {
            _data = data ?? new byte[0];
            _pos = start;
        }

        public int Remaining => _data.Length - _pos;

        private int Take(int n)
        {
            if (n < 0 || n > Remaining)
            {
                throw new LinkFormatException("message ends " + (n - Remaining) + " byte(s) early");
            }
            int at = _pos;
            _pos += n;
            return at;
        }

        public byte U8() => _data[Take(1)];

        public bool Bool() => U8() != 0;

        public ushort U16()
        {
            int at = Take(2);
            return (ushort)(_data[at] | _data[at + 1] << 8);
        }

        public uint U32() => U16() | (uint)U16() << 16;

        public int I32() => unchecked((int)U32());

        public ulong U64() => U32() | (ulong)U32() << 32;

        public long I64() => unchecked((long)U64());

        public float F32() => BitConverter.ToSingle(BitConverter.GetBytes(I32()), 0);

        public byte[] Bytes(int n)
        {
            byte[] copy = new byte[n];
            Array.Copy(_data, Take(n), copy, 0, n);
            return copy;
        }

        public string Str(int maxBytes)
        {
            int length = U16();
            if (length > Math.Min(maxBytes, LinkLimits.MaxString))
            {
                throw new LinkFormatException("string of " + length + " bytes exceeds the limit of " + maxBytes);
            }
            int at = Take(length);
            try
            {
                return StrictUtf8.GetString(_data, at, length);
            }
            catch (ArgumentException)
            {
                throw new LinkFormatException("string is not valid UTF-8");
            }
        }

        public ZdoRef Ref() => new ZdoRef(I64(), U32());

        /// <summary>The length of a list, refused above max or above LinkLimits.MaxList.</summary>
        public int Count(int max)
        {
            int n = U16();
            if (n > Math.Min(max, LinkLimits.MaxList))
            {
                throw new LinkFormatException("list of " + n + " entries exceeds the limit of " + max);
            }
            return n;
        }

        /// <summary>A count of at most max, then that many entries as read takes them.</summary>
        public List<T> List<T>(int max, Func<LinkReader, T> read)
        {
            int count = Count(max);
            List<T> list = new List<T>(count);
            for (int i = 0; i < count; i++)
            {
                list.Add(read(this));
            }
            return list;
        }
    }
}
