// Stand-in for Valheim's ZDO: a networked object's data (prefab, owner and named values); each change raises its data revision, each owner change its owner revision.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps every value in one map keyed by name hash, so reading a value stored as another type gives
/// the default.
/// </summary>
public class ZDO
{
    private readonly Dictionary<int, object> _values = new Dictionary<int, object>();
    private long _owner;

    public ZDOID m_uid;
    public int m_prefab;
    public Vector3 m_position;

    public ushort OwnerRevision { get; private set; }
    public uint DataRevision { get; private set; }

    public int GetPrefab() => m_prefab;
    public Vector3 GetPosition() => m_position;
    public long GetOwner() => _owner;
    public bool HasOwner() => _owner != 0L;
    public bool IsOwner() => _owner != 0L && _owner == ZDOMan.GetSessionID();

    public void SetOwner(long uid)
    {
        if (_owner == uid) return;
        _owner = uid;
        OwnerRevision++;
    }

    public void Set(int hash, int value) => Put(hash, value);
    public void Set(int hash, float value) => Put(hash, value);
    public void Set(int hash, long value) => Put(hash, value);
    public void Set(string name, string value) => Put(name.GetStableHashCode(), value);

    public int GetInt(int hash, int defaultValue = 0) => Get(hash, defaultValue);
    public float GetFloat(int hash, float defaultValue = 0f) => Get(hash, defaultValue);
    public long GetLong(int hash, long defaultValue = 0L) => Get(hash, defaultValue);
    public string GetString(string name, string defaultValue = "") => Get(name.GetStableHashCode(), defaultValue);

    private void Put(int hash, object value)
    {
        _values[hash] = value;
        DataRevision++;
    }

    private T Get<T>(int hash, T defaultValue) => _values.TryGetValue(hash, out object v) && v is T t ? t : defaultValue;
}
