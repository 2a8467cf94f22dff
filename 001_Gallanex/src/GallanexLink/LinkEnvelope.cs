/*
 * The frame around every link message: the marker byte LinkProtocol.Magic, one MsgKind byte, then
 * the body. A Request body starts u32 id, u8 Op; a Reply body starts u32 id, u8 Status; a Push body
 * starts u8 PushEvent. A whole frame is at most LinkLimits.MaxPacket bytes. Open checks the frame
 * only: a kind it does not know is handed back for the caller to drop.
 */
using System;

namespace GallanexLink
{
    public static class LinkEnvelope
    {
        private const int HeadBytes = 2;

        public static LinkReader Open(byte[] data, out MsgKind kind)
        {
            if (data == null || data.Length < HeadBytes)
            {
                throw new LinkFormatException("message is shorter than its frame");
            }
            if (data.Length > LinkLimits.MaxPacket)
            {
                throw new LinkFormatException("message of " + data.Length + " bytes exceeds the limit of " + LinkLimits.MaxPacket);
            }
            if (data[0] != LinkProtocol.Magic)
            {
                throw new LinkFormatException("message does not start with the link marker");
            }
            kind = (MsgKind)data[1];
            return new LinkReader(data, HeadBytes);
        }

        private static byte[] Encode(MsgKind kind, Action<LinkWriter> body)
        {
            LinkWriter w = new LinkWriter().U8(LinkProtocol.Magic).U8((byte)kind);
            body?.Invoke(w);
            if (w.Length > LinkLimits.MaxPacket)
            {
                throw new ArgumentException("message of " + w.Length + " bytes exceeds the limit of " + LinkLimits.MaxPacket);
            }
            return w.ToArray();
        }

        public static byte[] EncodeAdvertise(AdvertiseMsg msg) => Encode(MsgKind.Advertise, msg.Write);

        public static byte[] EncodeHello(HelloMsg msg) => Encode(MsgKind.Hello, msg.Write);

        public static byte[] EncodeWelcome(WelcomeMsg msg) => Encode(MsgKind.Welcome, msg.Write);

        /// <summary>body may be null for a request that carries nothing but its op.</summary>
        public static byte[] EncodeRequest(uint id, Op op, Action<LinkWriter> body) =>
            Encode(MsgKind.Request, w => { w.U32(id).U8((byte)op); body?.Invoke(w); });

        public static byte[] EncodeReply(uint id, Status status, Action<LinkWriter> body) =>
            Encode(MsgKind.Reply, w => { w.U32(id).U8((byte)status); body?.Invoke(w); });

        public static byte[] EncodePush(PushEvent ev, Action<LinkWriter> body) =>
            Encode(MsgKind.Push, w => { w.U8((byte)ev); body?.Invoke(w); });
    }
}
