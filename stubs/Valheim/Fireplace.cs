// Stand-in for Valheim's Fireplace: a fire that burns fuel; using it with fuel in the bag adds one, through its RPC.
using System.Runtime.CompilerServices;
using UnityEngine;

public class Fireplace : MonoBehaviour, Hoverable, Interactable
{
    public string m_name = "$piece_fire";
    public ZNetView m_nview;
    public bool m_infiniteFuel;
    public bool m_canRefill = true;
    public ItemDrop m_fuelItem;
    public float m_maxFuel = 10f;

    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        m_nview?.Register("RPC_AddFuel", RPC_AddFuel);
    }

    private float Fuel() => m_nview.GetZDO().GetFloat(ZDOVars.s_fuel, 0f);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetHoverText() => Localization.instance.Localize(m_name + " ( $piece_fire_fuel " + Fuel() + "/" + m_maxFuel + " )\n[E] $piece_use");

    public bool Interact(Humanoid user, bool hold, bool alt)
    {
        if (hold || m_infiniteFuel || !m_canRefill || m_fuelItem == null) return false;
        string token = m_fuelItem.m_itemData.m_shared.m_name;
        if (Fuel() > m_maxFuel - 1f || user.GetInventory().CountItems(token) == 0) return false;
        user.GetInventory().RemoveItem(token, 1);
        m_nview.InvokeRPC("RPC_AddFuel");
        return true;
    }

    private void RPC_AddFuel(long sender)
    {
        if (!m_nview.IsOwner()) return;
        m_nview.GetZDO().Set(ZDOVars.s_fuel, Fuel() + 1f);
        m_nview.GetZDO().Set(ZDOVars.s_lastTime, ZNet.instance != null ? ZNet.instance.GetTime().Ticks : 0L);
    }
}
