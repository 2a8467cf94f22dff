// Stand-in for Valheim's Smelter: a smelter or kiln; ore and fuel go in through its switches or its RPCs, queued in its ZDO.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// The switches take one item at a time from the user's bag and send an RPC; the owner records each
/// ore in the ZDO under "item" plus its queue index, and fuel as a float count.
/// </summary>
public class Smelter : MonoBehaviour
{
    public string m_name = "$piece_smelter";
    public ZNetView m_nview;
    public ItemDrop m_fuelItem;
    public int m_maxOre = 10;
    public int m_maxFuel = 20;
    public Switch m_addOreSwitch;
    public Switch m_addWoodSwitch;
    public List<ItemConversion> m_conversion = new List<ItemConversion>();

    [Serializable]
    public class ItemConversion
    {
        public ItemDrop m_from;
        public ItemDrop m_to;
    }

    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        if (m_addOreSwitch != null) m_addOreSwitch.m_onUse = OnAddOre;
        if (m_addWoodSwitch != null) m_addWoodSwitch.m_onUse = OnAddFuel;
        if (m_nview == null) return;
        m_nview.Register<string, bool>("RPC_AddOre", RPC_AddOre);
        m_nview.Register("RPC_AddFuel", RPC_AddFuel);
    }

    private int Queued() => m_nview.GetZDO().GetInt(ZDOVars.s_queued, 0);
    private float Fuel() => m_nview.GetZDO().GetFloat(ZDOVars.s_fuel, 0f);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string OnHoverAddFuel() => Localization.instance.Localize(m_name + " ($piece_smelter_fuel " + Fuel() + "/" + m_maxFuel + ")\n[E] $piece_smelter_add");

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string OnHoverAddOre() => Localization.instance.Localize(m_name + " ($piece_smelter_ore " + Queued() + "/" + m_maxOre + ")\n[E] $piece_smelter_add");

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string OnHoverEmptyOre() => Localization.instance.Localize(m_name + "\n[E] $piece_smelter_empty");

    private bool OnAddOre(Switch caller, Humanoid user, ItemDrop.ItemData item)
    {
        foreach (ItemConversion c in m_conversion)
        {
            string token = c.m_from.m_itemData.m_shared.m_name;
            if (Queued() >= m_maxOre || user.GetInventory().CountItems(token) == 0) continue;
            user.GetInventory().RemoveItem(token, 1);
            m_nview.InvokeRPC("RPC_AddOre", c.m_from.gameObject.name, false);
            return true;
        }
        return false;
    }

    private bool OnAddFuel(Switch caller, Humanoid user, ItemDrop.ItemData item)
    {
        string token = m_fuelItem.m_itemData.m_shared.m_name;
        if (Fuel() > m_maxFuel - 1 || user.GetInventory().CountItems(token) == 0) return false;
        user.GetInventory().RemoveItem(token, 1);
        m_nview.InvokeRPC("RPC_AddFuel");
        return true;
    }

    private void RPC_AddOre(long sender, string name, bool cheated)
    {
        // The owner queues any name sent and plays no effect, where the game first checks that the
        // item is allowed.
        if (!m_nview.IsOwner()) return;
        ZDO zdo = m_nview.GetZDO();
        int queued = Queued();
        zdo.Set("item" + queued, name);
        zdo.Set(ZDOVars.s_queued, queued + 1);
        zdo.Set(ZDOVars.s_startTime, ZNet.instance != null ? ZNet.instance.GetTime().Ticks : 0L);
    }

    private void RPC_AddFuel(long sender)
    {
        if (!m_nview.IsOwner()) return;
        m_nview.GetZDO().Set(ZDOVars.s_fuel, Fuel() + 1f);
    }
}
