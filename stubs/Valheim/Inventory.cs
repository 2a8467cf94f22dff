// Stand-in for Valheim's Inventory: a grid of item stacks (bag or chest): count, add, remove and stack into.
using System;
using System.Collections.Generic;

public class Inventory
{
    public string m_name;
    public int m_width;
    public int m_height;
    public List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();

    public Inventory(string name, int w, int h)
    {
        m_name = name;
        m_width = w;
        m_height = h;
    }

    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;

    /// <summary>
    /// matchWorldLevel is ignored in this stub, so items of every world level count, unlike
    /// Valheim, which can match only the current world level.
    /// </summary>
    public int CountItems(string name, int quality = -1, bool matchWorldLevel = true)
    {
        int n = 0;
        foreach (ItemDrop.ItemData item in m_inventory)
        {
            if (item.m_shared.m_name == name && (quality < 0 || item.m_quality == quality)) n += item.m_stack;
        }
        return n;
    }

    /// <summary>
    /// worldLevelBased is ignored in this stub, so stacks of any world level are taken, unlike
    /// Valheim, which can take only those of the current world level.
    /// </summary>
    public void RemoveItem(string name, int amount, int itemQuality = -1, bool worldLevelBased = true)
    {
        foreach (ItemDrop.ItemData item in m_inventory.ToArray())
        {
            if (amount <= 0) break;
            if (item.m_shared.m_name != name || (itemQuality >= 0 && item.m_quality != itemQuality)) continue;
            int take = Math.Min(item.m_stack, amount);
            item.m_stack -= take;
            amount -= take;
            if (item.m_stack == 0) m_inventory.Remove(item);
        }
    }

    /// <summary>Adds a stack: first onto stacks of the same item, the rest into free slots. False when not all of it fitted.</summary>
    public bool AddItem(ItemDrop.ItemData item)
    {
        foreach (ItemDrop.ItemData have in m_inventory)
        {
            if (item.m_stack == 0) break;
            if (have.m_shared.m_name != item.m_shared.m_name || have.m_quality != item.m_quality) continue;
            int take = Math.Min(have.m_shared.m_maxStackSize - have.m_stack, item.m_stack);
            if (take <= 0) continue;
            have.m_stack += take;
            item.m_stack -= take;
        }
        while (item.m_stack > 0)
        {
            Vector2i? slot = FreeSlot();
            if (slot == null) return false;
            ItemDrop.ItemData placed = item.Clone();
            placed.m_stack = Math.Min(item.m_stack, Math.Max(1, item.m_shared.m_maxStackSize));
            placed.m_gridPos = slot.Value;
            placed.m_equipped = false;
            item.m_stack -= placed.m_stack;
            m_inventory.Add(placed);
        }
        return true;
    }

    /// <summary>Moves from another inventory every item this one already holds (equipped items stay); returns how many moved.</summary>
    public int StackAll(Inventory fromInventory, bool message = false)
    {
        int moved = 0;
        foreach (ItemDrop.ItemData item in fromInventory.m_inventory.ToArray())
        {
            if (CountItems(item.m_shared.m_name) == 0) continue;
            if (Player.m_localPlayer != null && Player.m_localPlayer.IsItemEquiped(item)) continue;
            int before = item.m_stack;
            ItemDrop.ItemData moving = item.Clone();
            AddItem(moving);
            item.m_stack = moving.m_stack;
            moved += before - item.m_stack;
            if (item.m_stack == 0) fromInventory.m_inventory.Remove(item);
        }
        if (message && moved > 0) Player.m_localPlayer?.Message(MessageHud.MessageType.Center, "$msg_stackall " + moved);
        return moved;
    }

    private Vector2i? FreeSlot()
    {
        for (int y = 0; y < m_height; y++)
        {
            for (int x = 0; x < m_width; x++)
            {
                if (!m_inventory.Exists(i => i.m_gridPos.x == x && i.m_gridPos.y == y)) return new Vector2i(x, y);
            }
        }
        return null;
    }
}
