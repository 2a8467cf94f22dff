// Stand-in for Valheim's Humanoid: a character with an inventory, equipment and attacks.
using System.Runtime.CompilerServices;

public class Humanoid : Character
{
    public Inventory m_inventory = new Inventory("Inventory", 8, 4);
    public bool m_inAttack;

    public Inventory GetInventory() => m_inventory;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsItemEquiped(ItemDrop.ItemData item) => item != null && item.m_equipped;

    public bool InAttack() => m_inAttack;
}
