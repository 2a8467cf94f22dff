// Stand-in for Valheim's ZNet: this process's network session. Awake makes it the session and gives it
// a ZRoutedRpc; Connect joins a server endpoint living in the same process (the stand-in Wonderland's)
// at an address from the caller; Update delivers the routed RPCs that arrived and advances network time;
// Disconnect drops a peer on both ends.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ZNet : MonoBehaviour
{
    public static ZNet instance;

    /// <summary>Whether the next ZNet to wake is a server (read by Awake).</summary>
    public static bool m_startAsServer;

    private static long s_nextUid = 1000;

    private bool m_isServer;
    private ZRoutedRpc m_routedRpc;
    private ZNetPeer m_serverPeer;
    private string m_serverHost = "";
    private int m_serverPort;

    /// <summary>Seconds of network time, advanced by Update.</summary>
    public double m_netTime;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        instance = this;
        m_isServer = m_startAsServer;
        long uid = ZDOMan.GetSessionID() != 0 ? ZDOMan.GetSessionID() : s_nextUid++;
        m_routedRpc = new ZRoutedRpc(m_isServer, uid);
        ZRoutedRpc.instance = m_routedRpc;
    }

    private void Update()
    {
        m_netTime += Time.deltaTime;
        m_routedRpc?.Update();
        // The client tells the server where its player is (the server's peer record for it).
        if (m_serverPeer == null || Player.m_localPlayer == null) return;
        foreach (ZNetPeer back in m_serverPeer.m_remote.GetPeers())
        {
            if (back.m_uid == m_routedRpc.GetUID()) back.m_refPos = Player.m_localPlayer.transform.position;
        }
    }

    private void OnDestroy() => Shutdown();

    public bool IsServer() => m_isServer;

    public ZNetPeer GetServerPeer() => m_serverPeer;

    public DateTime GetTime() => new DateTime(2000, 1, 1).AddSeconds(m_netTime);

    public static string GetServerString(bool includeBackend = true)
    {
        if (instance == null || instance.m_serverPeer == null) return "";
        return (includeBackend ? "socket/" : "") + instance.m_serverHost + ":" + instance.m_serverPort;
    }

    /// <summary>Joins the server endpoint: each side gets a peer for the other, and the server hears of
    /// the new peer.</summary>
    public ZNetPeer Connect(ZRoutedRpc server, string host, int port)
    {
        m_serverHost = host;
        m_serverPort = port;
        m_serverPeer = new ZNetPeer(server.GetUID(), true, server);
        m_routedRpc.AddPeer(m_serverPeer);
        server.AddPeer(new ZNetPeer(m_routedRpc.GetUID(), false, m_routedRpc));
        return m_serverPeer;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Disconnect(ZNetPeer peer)
    {
        if (peer == null) return;
        m_routedRpc.RemovePeer(peer);
        foreach (ZNetPeer back in peer.m_remote.GetPeers())
        {
            if (back.m_uid == m_routedRpc.GetUID()) peer.m_remote.RemovePeer(back);
        }
        if (peer == m_serverPeer) m_serverPeer = null;
    }

    /// <summary>Ends the session: every peer dropped, and no session left.</summary>
    public void Shutdown()
    {
        if (m_routedRpc == null) return;
        foreach (ZNetPeer peer in m_routedRpc.GetPeers()) Disconnect(peer);
        if (instance == this) instance = null;
        if (ZRoutedRpc.instance == m_routedRpc) ZRoutedRpc.instance = null;
        m_routedRpc = null;
    }

    /// <summary>Whether the save folder's drive has room for a save.</summary>
    public bool EnoughDiskSpaceAvailable(out bool exitGamePopupShown)
    {
        exitGamePopupShown = false;
        const long needed = 100L * 1024 * 1024;
        return new DriveInfo(Path.GetPathRoot(Path.GetFullPath("."))).AvailableFreeSpace >= needed;
    }
}
