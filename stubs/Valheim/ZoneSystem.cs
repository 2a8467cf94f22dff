// Stand-in for Valheim's ZoneSystem: the world's global keys.
using System.Collections.Generic;
using UnityEngine;

public class ZoneSystem : MonoBehaviour
{
    public static ZoneSystem instance { get; private set; }

    public readonly HashSet<GlobalKeys> m_globalKeys = new HashSet<GlobalKeys>();

    private void Awake()
    {
        instance = this;
    }

    public bool GetGlobalKey(GlobalKeys key) => m_globalKeys.Contains(key);
}
