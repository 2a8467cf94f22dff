// Stand-in for Valheim's ZRoutedRpc: named RPCs routed to a peer by uid. Here both ends live in one
// process: a call is queued on the target's endpoint, its ZPackage arguments copied, and delivered when
// that endpoint's Update runs (the network's next frame), with the caller's uid as sender.
using System;
using System.Collections.Generic;

public class ZRoutedRpc
{
    public const long Everybody = 0;

    public static ZRoutedRpc instance;

    /// <summary>Called with the uid of each peer that connects.</summary>
    public Action<long> m_onNewPeer;

    private readonly bool m_server;
    private readonly long m_id;
    private readonly List<ZNetPeer> m_peers = new List<ZNetPeer>();
    private readonly Dictionary<string, Action<long, object[]>> m_functions = new Dictionary<string, Action<long, object[]>>();
    private readonly Queue<(long Sender, string Method, object[] Args)> m_inbox = new Queue<(long, string, object[])>();

    public ZRoutedRpc(bool server, long uid)
    {
        m_server = server;
        m_id = uid;
    }

    public long GetUID() => m_id;

    public List<ZNetPeer> GetPeers() => new List<ZNetPeer>(m_peers);

    public void AddPeer(ZNetPeer peer)
    {
        m_peers.Add(peer);
        m_onNewPeer?.Invoke(peer.m_uid);
    }

    public void RemovePeer(ZNetPeer peer) => m_peers.Remove(peer);

    public long GetServerPeerID()
    {
        foreach (ZNetPeer peer in m_peers)
        {
            if (peer.m_server) return peer.m_uid;
        }
        return Everybody;
    }

    /// <summary>A later registration under the same name replaces the earlier one.</summary>
    public void Register<T>(string name, Action<long, T> f)
    {
        m_functions[name] = (sender, args) =>
        {
            if (args.Length == 1 && args[0] is T value) f(sender, value);
        };
    }

    /// <summary>To the server; a server itself sends to everybody.</summary>
    public void InvokeRoutedRPC(string methodName, params object[] parameters)
    {
        InvokeRoutedRPC(m_server ? Everybody : GetServerPeerID(), methodName, parameters);
    }

    public void InvokeRoutedRPC(long targetPeerID, string methodName, params object[] parameters)
    {
        foreach (ZNetPeer peer in m_peers)
        {
            if (targetPeerID != Everybody && peer.m_uid != targetPeerID) continue;
            object[] copy = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                copy[i] = parameters[i] is ZPackage pkg ? new ZPackage(pkg.GetArray()) : parameters[i];
            }
            peer.m_remote.m_inbox.Enqueue((m_id, methodName, copy));
        }
    }

    /// <summary>Delivers the calls queued before this one; calls they make wait for the next Update.
    /// A call to a name nobody registered is dropped.</summary>
    public void Update()
    {
        for (int n = m_inbox.Count; n > 0; n--)
        {
            (long sender, string method, object[] args) = m_inbox.Dequeue();
            if (m_functions.TryGetValue(method, out Action<long, object[]> f)) f(sender, args);
        }
    }
}
