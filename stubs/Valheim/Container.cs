// Stand-in for Valheim's Container: a chest. Opening or stacking asks the chest's owner through its RPCs; the owner (this client, or anyone when it has no owner) grants it unless the chest is in use.
using System.Runtime.CompilerServices;
using UnityEngine;

public class Container : MonoBehaviour, Hoverable, Interactable
{
    public string m_name = "$piece_chest";
    public int m_width = 5;
    public int m_height = 2;
    public bool m_checkGuardStone = true;
    public ZNetView m_rootObjectOverride;
    public Vagon m_wagon;
    public long m_creator;
    public bool m_private;
    public ZNetView m_nview;
    public Inventory m_inventory;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        m_nview = m_rootObjectOverride != null ? m_rootObjectOverride : GetComponent<ZNetView>();
        m_inventory = new Inventory(m_name, m_width, m_height);
        if (m_nview == null) return;
        m_nview.Register<long>("RPC_RequestOpen", RPC_RequestOpen);
        m_nview.Register<bool>("RPC_OpenResponse", RPC_OpenResponse);
        m_nview.Register<long>("RPC_RequestStack", RPC_RequestStack);
        m_nview.Register<bool>("RPC_StackResponse", RPC_StackResponse);
    }

    public Inventory GetInventory() => m_inventory;

    /// <summary>Takes a new row count into the inventory.</summary>
    public void UpdateRows() => m_inventory.m_height = m_height;

    public bool IsInUse() => m_nview != null && m_nview.IsValid() && m_nview.GetZDO().GetInt(ZDOVars.s_inUse, 0) == 1;

    public void SetInUse(bool inUse) => m_nview?.GetZDO()?.Set(ZDOVars.s_inUse, inUse ? 1 : 0);

    public bool CheckAccess(long playerID) => !m_private || m_creator == playerID;

    /// <summary>
    /// The hover text here is only the localized name and a fixed open hint, unlike Valheim, whose
    /// text also says whether the chest is empty.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetHoverText() => Localization.instance.Localize(m_name) + "\n[E] Open";

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Interact(Humanoid character, bool hold, bool alt)
    {
        if (hold) return false;
        long playerID = Game.instance.GetPlayerProfile().GetPlayerID();
        if ((m_checkGuardStone && !PrivateArea.CheckAccess(transform.position, 0f, true, false)) || !CheckAccess(playerID))
        {
            character.GetComponent<Player>()?.Message(MessageHud.MessageType.Center, "$msg_cantopen");
            return true;
        }
        m_nview.InvokeRPC("RPC_RequestOpen", playerID);
        return true;
    }

    /// <summary>Asks the owner to let this client stack into the chest.</summary>
    public void StackAll()
    {
        m_nview.InvokeRPC("RPC_RequestStack", Game.instance.GetPlayerProfile().GetPlayerID());
    }

    private bool AnswersAsOwner()
    {
        if (!m_nview.HasOwner()) m_nview.ClaimOwnership();
        return m_nview.IsOwner();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_RequestOpen(long uid, long playerID)
    {
        if (!AnswersAsOwner()) return;
        bool granted = !IsInUse() && CheckAccess(playerID);
        m_nview.InvokeRPC(uid, "RPC_OpenResponse", granted);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_OpenResponse(long uid, bool granted)
    {
        if (!granted)
        {
            Player.m_localPlayer?.Message(MessageHud.MessageType.Center, "$msg_inuse");
            return;
        }
        InventoryGui.instance?.Show(this);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_RequestStack(long uid, long playerID)
    {
        if (!AnswersAsOwner()) return;
        m_nview.InvokeRPC(uid, "RPC_StackResponse", !IsInUse() && CheckAccess(playerID));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_StackResponse(long uid, bool granted)
    {
        if (granted && Player.m_localPlayer != null) m_inventory.StackAll(Player.m_localPlayer.GetInventory(), true);
    }
}
