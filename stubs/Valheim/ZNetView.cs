// Stand-in for Valheim's ZNetView: ties a GameObject to its ZDO and carries the object's RPCs. An RPC reaches the handlers registered on this object; the sender is this peer.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZNetView : MonoBehaviour
{
    private readonly Dictionary<string, Delegate> _rpcs = new Dictionary<string, Delegate>();
    private ZDO m_zdo;

    private void Awake()
    {
        if (ZDOMan.instance == null) return;
        m_zdo = ZDOMan.instance.CreateNewZDO(transform.position, gameObject.name.GetStableHashCode());
        ZNetScene.instance?.AddInstance(m_zdo, this);
    }

    public ZDO GetZDO() => m_zdo;
    public bool IsValid() => m_zdo != null;
    public bool IsOwner() => m_zdo != null && m_zdo.IsOwner();
    public bool HasOwner() => m_zdo != null && m_zdo.HasOwner();
    public void ClaimOwnership() => m_zdo?.SetOwner(ZDOMan.GetSessionID());

    public void Register(string name, Action<long> f) => _rpcs[name] = f;
    public void Register<T>(string name, Action<long, T> f) => _rpcs[name] = f;
    public void Register<T, U>(string name, Action<long, T, U> f) => _rpcs[name] = f;

    public void InvokeRPC(string method, params object[] parameters) => InvokeRPC(ZDOMan.GetSessionID(), method, parameters);

    /// <summary>
    /// This stub ignores the target peer and runs this object's handler at once, unlike Valheim,
    /// which routes the call to that peer.
    /// </summary>
    public void InvokeRPC(long targetPeerID, string method, params object[] parameters)
    {
        if (!_rpcs.TryGetValue(method, out Delegate handler)) return;
        object[] args = new object[parameters.Length + 1];
        args[0] = ZDOMan.GetSessionID();
        parameters.CopyTo(args, 1);
        handler.DynamicInvoke(args);
    }
}
