// Stand-in for Valheim's ZNetScene: the prefabs by name and hash, and the live networked objects by ZDO id.
using System.Collections.Generic;
using UnityEngine;

public class ZNetScene : MonoBehaviour
{
    private readonly Dictionary<int, GameObject> _prefabs = new Dictionary<int, GameObject>();
    private readonly Dictionary<ZDOID, ZNetView> _instances = new Dictionary<ZDOID, ZNetView>();

    public static ZNetScene instance { get; private set; }

    /// <summary>
    /// Prefabs here come only from AddPrefab, unlike Valheim, which registers its prefab lists when
    /// it wakes.
    /// </summary>
    private void Awake()
    {
        instance = this;
    }

    public void AddPrefab(GameObject prefab) => _prefabs[prefab.name.GetStableHashCode()] = prefab;

    public GameObject GetPrefab(string name) => GetPrefab(name.GetStableHashCode());

    public GameObject GetPrefab(int hash) => _prefabs.TryGetValue(hash, out GameObject go) ? go : null;

    public void AddInstance(ZDO zdo, ZNetView view) => _instances[zdo.m_uid] = view;

    public GameObject FindInstance(ZDOID id) => _instances.TryGetValue(id, out ZNetView view) && view != null ? view.gameObject : null;
}
