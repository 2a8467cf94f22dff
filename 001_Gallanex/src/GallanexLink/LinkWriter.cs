/*
 * Builds the bytes of one link message. Numbers are little-endian, a string is a u16 byte length
 * followed by its UTF-8 bytes, a count is a u16 and a ZdoRef is its i64 user then its u32 id. Every
 * method returns the writer, so fields chain in the order they travel.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GallanexLink
{
    public sealed class LinkWriter
    {
        private readonly List<byte> _bytes = new List<byte>();

        public int Length => _bytes.Count;

        public LinkWriter U8(byte v)
        {
            _bytes.Add(v);
            return this;
        }

        public LinkWriter Bool(bool v) => U8(v ? (byte)1 : (byte)0);

        public LinkWriter U16(ushort v) => U8((byte)v).U8((byte)(v >> 8));

        public LinkWriter U32(uint v) => U16((ushort)v).U16((ushort)(v >> 16));

        public LinkWriter I32(int v) => U32(unchecked((uint)v));

        public LinkWriter U64(ulong v) => U32((uint)v).U32((uint)(v >> 32));

        public LinkWriter I64(long v) => U64(unchecked((ulong)v));

        public LinkWriter F32(float v) => I32(BitConverter.ToInt32(BitConverter.GetBytes(v), 0));

        public LinkWriter Bytes(byte[] data)
        {
            _bytes.AddRange(data);
            return this;
        }

        /// <summary>
        /// Null travels as "". A text longer than maxBytes (itself capped at LinkLimits.MaxString)
        /// is cut at the last whole character that fits.
        /// </summary>
        public LinkWriter Str(string s, int maxBytes)
        {
            int cap = Math.Min(maxBytes, LinkLimits.MaxString);
            byte[] data = Encoding.UTF8.GetBytes(s ?? "");
            int length = data.Length;
            if (length > cap)
            {
                length = cap;
                // A byte of the form 10xxxxxx continues a character, so the cut moves back to the
                // start of that character.
                while (length > 0 && (data[length] & 0xC0) == 0x80)
                {
                    length--;
                }
            }
            U16((ushort)length);
            for (int i = 0; i < length; i++)
            {
                _bytes.Add(data[i]);
            }
            return this;
        }

        public LinkWriter Ref(ZdoRef r) => I64(r.User).U32(r.Id);

        /// <summary>The length of a list, checked against LinkLimits.MaxList before anything is written.</summary>
        public LinkWriter Count(int n)
        {
            if (n < 0 || n > LinkLimits.MaxList)
            {
                throw new ArgumentException("list of " + n + " entries exceeds the limit of " + LinkLimits.MaxList);
            }
            return U16((ushort)n);
        }

        /// <summary>A count, then each entry as write puts it.</summary>
        public LinkWriter List<T>(IList<T> list, Action<LinkWriter, T> write)
        {
            Count(list.Count);
            foreach (T entry in list)
            {
                write(this, entry);
            }
            return this;
        }

        public byte[] ToArray() => _bytes.ToArray();
    }
}
