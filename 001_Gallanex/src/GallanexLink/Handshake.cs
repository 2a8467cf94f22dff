/*
 * The three messages of the link's handshake. The server advertises the protocol range it speaks
 * with a fresh nonce; the client answers Hello with its version, the features it offers and that
 * nonce; the server's Welcome fixes the protocol, the granted features and its parameters. A
 * Welcome with Proto 0 ends the link.
 */
namespace GallanexLink
{
    public sealed class AdvertiseMsg
    {
        public const int MaxVersionBytes = 64;

        public ushort ProtoMin;
        public ushort ProtoMax;
        public string ServerVersion = "";
        public uint Nonce;

        public void Write(LinkWriter w)
        {
            w.U16(ProtoMin).U16(ProtoMax).Str(ServerVersion, MaxVersionBytes).U32(Nonce);
        }

        public static AdvertiseMsg Read(LinkReader r)
        {
            return new AdvertiseMsg
            {
                ProtoMin = r.U16(),
                ProtoMax = r.U16(),
                ServerVersion = r.Str(MaxVersionBytes),
                Nonce = r.U32(),
            };
        }
    }

    public sealed class HelloMsg
    {
        public string ClientVersion = "";
        public Feature Features;
        public uint Nonce;

        public void Write(LinkWriter w)
        {
            w.Str(ClientVersion, AdvertiseMsg.MaxVersionBytes).U32((uint)Features).U32(Nonce);
        }

        public static HelloMsg Read(LinkReader r)
        {
            return new HelloMsg
            {
                ClientVersion = r.Str(AdvertiseMsg.MaxVersionBytes),
                Features = (Feature)r.U32(),
                Nonce = r.U32(),
            };
        }
    }

    public sealed class WelcomeMsg
    {
        public ushort Proto;
        public Feature Features;
        public ParamBag Params = new ParamBag();

        public void Write(LinkWriter w)
        {
            w.U16(Proto).U32((uint)Features);
            Params.Write(w);
        }

        public static WelcomeMsg Read(LinkReader r)
        {
            return new WelcomeMsg
            {
                Proto = r.U16(),
                Features = (Feature)r.U32(),
                Params = ParamBag.Read(r),
            };
        }
    }
}
