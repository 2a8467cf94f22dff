// Stand-in for Valheim's Piece: a buildable piece, its building requirements and the station it needs.
using System;
using UnityEngine;

public class Piece : MonoBehaviour
{
    public string m_name = "";
    public Requirement[] m_resources = new Requirement[0];
    public CraftingStation m_craftingStation;
    public string m_dlc = "";

    [Serializable]
    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount = 1;
        public int m_amountPerLevel = 1;
        public bool m_upgraderResource;

        /// <summary>How many a craft at this quality level takes: the base amount for a first craft (or a build, level 0), the per-level amount for each upgrade.</summary>
        public int GetAmount(int qualityLevel) => qualityLevel <= 1 ? m_amount : (qualityLevel - 1) * m_amountPerLevel;
    }

    /// <summary>The world key that makes this piece free to build.</summary>
    public GlobalKeys FreeBuildKey() => GlobalKeys.NoBuildCost;
}
