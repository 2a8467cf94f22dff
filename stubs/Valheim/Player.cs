// Stand-in for Valheim's Player: the local player (hover target, crafting station, build mode, skills, messages) and the requirement checks and resource use of crafting and building.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Holds the local player's flags and bag; recipe and piece checks compare bag counts with each
/// requirement's amount, and placing a piece takes those items and then builds it.
/// </summary>
public class Player : Humanoid
{
    public static Player m_localPlayer;

    public bool m_noPlacementCost;
    public float m_autoPickupRange = 2f;
    public GameObject m_hovering;
    public CraftingStation m_currentStation;
    public Piece m_selectedPiece;
    public bool m_placeMode;
    public bool m_teleporting;
    public bool m_inDodge;
    public bool m_noCostCheat;
    public readonly HashSet<string> m_uniqueKeys = new HashSet<string>();
    public Skills m_skills = new Skills();

    public enum RequirementMode { CanBuild, IsKnown, CanAlmostBuild }

    /// <summary>Shows a message on the HUD.</summary>
    public void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null, bool silent = false)
    {
        MessageHud.instance?.ShowMessage(type, msg, amount, icon);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool TakeInput()
    {
        return !IsDead() && !InventoryGui.IsVisible() && !Menu.IsVisible() && !Minimap.IsOpen() && !StoreGui.IsVisible()
               && !TextInput.IsVisible() && !Console.IsVisible() && !(Chat.instance != null && Chat.instance.HasFocus());
    }

    public Skills GetSkills() => m_skills;
    public float GetSkillFactor(Skills.SkillType skill) => m_skills.GetSkillFactor(skill);
    public bool IsTeleporting() => m_teleporting;
    public bool InDodge() => m_inDodge;
    public GameObject GetHoverObject() => m_hovering;
    public bool HaveUniqueKey(string name) => m_uniqueKeys.Contains(name);
    public bool InPlaceMode() => m_placeMode;
    public Piece GetSelectedPiece() => m_placeMode ? m_selectedPiece : null;
    public CraftingStation GetCurrentCraftingStation() => m_currentStation;
    public bool NoCostCheat() => m_noCostCheat;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool HaveRequirements(Piece piece, RequirementMode mode)
    {
        // Only the CanBuild mode counts items here, and the piece's crafting station is never
        // checked; the game checks known materials and a nearby station.
        if (m_noPlacementCost || mode != RequirementMode.CanBuild) return true;
        foreach (Piece.Requirement req in piece.m_resources)
        {
            if (req.m_resItem != null && m_inventory.CountItems(req.m_resItem.m_itemData.m_shared.m_name) < req.GetAmount(0)) return false;
        }
        return true;
    }

    public bool HaveRequirements(Recipe recipe, bool discover, int qualityLevel, int amount = 1)
    {
        return HaveRequirementItems(recipe, discover, qualityLevel, amount);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool HaveRequirementItems(Recipe piece, bool discover, int qualityLevel, int amount)
    {
        if (m_noCostCheat) return true;
        bool any = false, all = true;
        foreach (Piece.Requirement req in piece.m_resources)
        {
            if (req.m_resItem == null) continue;
            bool enough = m_inventory.CountItems(req.m_resItem.m_itemData.m_shared.m_name) >= req.GetAmount(qualityLevel) * amount;
            any |= enough;
            all &= enough;
        }
        return piece.m_requireOnlyOneIngredient ? any : all;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ConsumeResources(Piece.Requirement[] requirements, int qualityLevel, int itemQuality = -1, int multiplier = 1)
    {
        foreach (Piece.Requirement req in requirements)
        {
            if (req.m_resItem == null) continue;
            int amount = req.GetAmount(qualityLevel) * multiplier;
            if (amount > 0) m_inventory.RemoveItem(req.m_resItem.m_itemData.m_shared.m_name, amount, itemQuality);
        }
    }

    /// <summary>Uses what the player looks at (E, or Shift+E with alt).</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Interact(GameObject go, bool hold, bool alt)
    {
        Interactable target = go != null ? go.GetComponentInParent<Interactable>() : null;
        target?.Interact(this, hold, alt);
    }

    /// <summary>Places the selected piece at a point: checks and takes its resources (quality 0, one piece), then builds it.</summary>
    public bool PlacePiece(Piece piece, Vector3 pos)
    {
        if (!HaveRequirements(piece, RequirementMode.CanBuild)) return false;
        if (!m_noPlacementCost) ConsumeResources(piece.m_resources, 0, -1, 1);
        // Builds a bare object carrying only the piece's name, where the game instantiates the
        // piece's prefab.
        GameObject placed = new GameObject(piece.gameObject.name);
        placed.transform.position = pos;
        Piece copy = placed.AddComponent<Piece>();
        copy.m_name = piece.m_name;
        Game.instance?.IncrementPlayerStat(PlayerStatType.Builds);
        return true;
    }
}
