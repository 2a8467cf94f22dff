// Stand-in for Valheim's ZNetPeer: the other end of a connection, known by its uid. In this one-process
// stand-in it holds the other end's ZRoutedRpc, to which routed RPCs for that uid are handed.
using UnityEngine;

public class ZNetPeer
{
    public long m_uid;
    public bool m_server;
    public ZRoutedRpc m_remote;
    /// <summary>Where that end's player is, as it last told this end.</summary>
    public Vector3 m_refPos;

    public ZNetPeer(long uid, bool server, ZRoutedRpc remote)
    {
        m_uid = uid;
        m_server = server;
        m_remote = remote;
    }
}
