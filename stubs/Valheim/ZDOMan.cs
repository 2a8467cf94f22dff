// Stand-in for Valheim's ZDOMan: the networked objects of this session by id; new objects belong to this peer.
using System.Collections.Generic;
using UnityEngine;

public class ZDOMan
{
    private readonly Dictionary<ZDOID, ZDO> _objects = new Dictionary<ZDOID, ZDO>();
    private uint _nextId = 1;

    public ZDOMan(long sessionID)
    {
        m_sessionID = sessionID;
        instance = this;
    }

    public static ZDOMan instance { get; private set; }
    public long m_sessionID;

    /// <summary>Ids of the objects force-sent, per peer (ForceSendZDO).</summary>
    public readonly List<(long Peer, ZDOID Id)> m_forceSent = new List<(long, ZDOID)>();

    public static long GetSessionID() => instance != null ? instance.m_sessionID : 0L;

    public ZDO CreateNewZDO(Vector3 position, int prefabHash)
    {
        ZDO zdo = new ZDO { m_uid = new ZDOID(m_sessionID, _nextId++), m_prefab = prefabHash, m_position = position };
        zdo.SetOwner(m_sessionID);
        _objects[zdo.m_uid] = zdo;
        return zdo;
    }

    public ZDO GetZDO(ZDOID id) => _objects.TryGetValue(id, out ZDO zdo) ? zdo : null;

    /// <summary>Adds every object made from the named prefab to the list.</summary>
    public void GetAllZDOsWithPrefab(string prefab, List<ZDO> zdos)
    {
        int hash = prefab.GetStableHashCode();
        foreach (ZDO zdo in _objects.Values)
        {
            if (zdo.m_prefab == hash) zdos.Add(zdo);
        }
    }

    /// <summary>Sends the object's data to one peer at once (recorded here).</summary>
    public void ForceSendZDO(long peerID, ZDOID id) => m_forceSent.Add((peerID, id));
}
