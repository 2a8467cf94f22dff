// Stand-in for Valheim's ItemDrop: an item lying in the world, and the item data (ItemData) that inventories hold.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();
    public ZNetView m_nview;
    public bool m_autoPickup = true;

    public class ItemData
    {
        public SharedData m_shared = new SharedData();
        public int m_stack = 1;
        public int m_quality = 1;
        public long m_crafterID;
        public bool m_cheated;
        public int m_worldLevel;
        public bool m_equipped;
        public Vector2i m_gridPos;
        public Dictionary<string, string> m_customData = new Dictionary<string, string>();

        public class SharedData
        {
            public string m_name = "";
            public int m_maxStackSize = 1;
        }

        public ItemData Clone()
        {
            ItemData copy = (ItemData)MemberwiseClone();
            copy.m_customData = new Dictionary<string, string>(m_customData);
            return copy;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        if (m_nview != null && m_nview.IsValid() && ZNet.instance != null)
        {
            m_nview.GetZDO().Set(ZDOVars.s_spawnTime, ZNet.instance.GetTime().Ticks);
        }
    }

    /// <summary>A piece placed in the world that is also an item (it cannot be picked up).</summary>
    public bool IsPiece() => GetComponent<Piece>() != null;
}
