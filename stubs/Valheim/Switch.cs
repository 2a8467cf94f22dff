// Stand-in for Valheim's Switch: a usable part of a station (a smelter's ore or fuel hatch); using it runs its callback.
using UnityEngine;

public class Switch : MonoBehaviour, Interactable
{
    public delegate bool Callback(Switch caller, Humanoid user, ItemDrop.ItemData item);

    public Callback m_onUse;

    public bool Interact(Humanoid user, bool hold, bool alt) => !hold && m_onUse != null && m_onUse(this, user, null);
}
