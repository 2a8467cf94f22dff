// Stand-in for Valheim's ZPackage: a block of bytes carried as one argument of a routed RPC.
public class ZPackage
{
    private readonly byte[] m_data;

    public ZPackage(byte[] data)
    {
        m_data = (byte[])data.Clone();
    }

    /// <summary>A copy of the bytes, so a receiver never changes what the sender holds.</summary>
    public byte[] GetArray() => (byte[])m_data.Clone();
}
