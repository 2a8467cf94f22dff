// Stand-in for Valheim's InventoryGui: the inventory window with an open chest, and the crafting panel (recipe list, requirements, the craft timer and the craft itself).
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;

/// <summary>
/// While visible, each frame refreshes the requirement rows for the selected recipe and, once the
/// craft button has set the timer from -1 to 0, advances it until the fixed craft or multi-craft
/// duration passes. DoCrafting then checks the bag again and takes the resources; it either raises
/// the upgrade item's quality in place or adds a clone of the recipe's item, stacked recipe amount
/// times craft amount. Show rebuilds the recipe list, and Hide releases the chest and stops any
/// running craft.
/// </summary>
public class InventoryGui : MonoBehaviour
{
    public static InventoryGui instance { get; private set; }

    public bool m_visible;
    public Container m_currentContainer;
    public EffectList m_moveItemEffects = new EffectList();
    public RectTransform m_recipeListRoot;
    public Recipe m_craftRecipe;
    public ItemDrop.ItemData m_craftUpgradeItem;
    public float m_craftTimer = -1f;
    public bool m_multiCrafting;
    public int m_multiCraftAmount = 1;
    public float m_craftDuration = 2f;
    public float m_multiCraftDuration = 3f;
    public float m_upgraderDuration = 2f;
    public float m_upgraderDurationPerLevel = 0.5f;
    public float m_craftDurationSkillMaxDecrease = 0.5f;
    /// <summary>The recipes the crafting panel lists.</summary>
    public readonly List<Recipe> m_availableRecipes = new List<Recipe>();
    /// <summary>The selected recipe's requirement rows (icon, amount "res_amount", tooltip).</summary>
    public readonly List<Transform> m_recipeRequirementList = new List<Transform>();

    private void Awake()
    {
        instance = this;
        GameObject list = new GameObject("RecipeList");
        list.transform.SetParent(transform);
        m_recipeListRoot = list.AddComponent<RectTransform>();
        for (int i = 0; i < 4; i++) m_recipeRequirementList.Add(RequirementRow(transform));
    }

    /// <summary>One requirement row: an element with a tooltip and its amount text "res_amount".</summary>
    public static Transform RequirementRow(Transform parent)
    {
        GameObject row = new GameObject("Requirement");
        row.transform.SetParent(parent);
        row.AddComponent<UITooltip>();
        GameObject amount = new GameObject("res_amount");
        amount.transform.SetParent(row.transform);
        amount.AddComponent<TMP_Text>();
        return row.transform;
    }

    private void Update()
    {
        if (m_visible && Player.m_localPlayer != null) UpdateRecipe(Player.m_localPlayer, Time.deltaTime);
    }

    public static bool IsVisible() => instance != null && instance.m_visible;

    public bool IsContainerOpen() => m_currentContainer != null;

    /// <summary>Opens the window, with a chest beside the bag when one is given.</summary>
    public void Show(Container container)
    {
        m_visible = true;
        if (m_currentContainer != null && m_currentContainer != container) m_currentContainer.SetInUse(false);
        m_currentContainer = container;
        container?.SetInUse(true);
        if (Player.m_localPlayer != null) UpdateRecipeList(m_availableRecipes);
    }

    public void Hide()
    {
        m_visible = false;
        m_currentContainer?.SetInUse(false);
        m_currentContainer = null;
        m_craftTimer = -1f;
    }

    private int CraftQuality() => m_craftUpgradeItem != null ? m_craftUpgradeItem.m_quality + 1 : 1;
    [MethodImpl(MethodImplOptions.NoInlining)]
    private int CraftAmount() => m_multiCrafting ? m_multiCraftAmount : 1;

    /// <summary>The craft button: starts the craft timer when the player has what the selected recipe needs.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnCraftPressed()
    {
        Player player = Player.m_localPlayer;
        if (m_craftRecipe == null || player == null) return;
        if (player.HaveRequirements(m_craftRecipe, false, CraftQuality(), CraftAmount())) m_craftTimer = 0f;
    }

    /// <summary>Runs the craft timer; when it passes the craft's duration the item is made.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateRecipe(Player player, float dt)
    {
        for (int i = 0; i < m_recipeRequirementList.Count; i++)
        {
            Piece.Requirement[] resources = m_craftRecipe != null ? m_craftRecipe.m_resources : new Piece.Requirement[0];
            m_recipeRequirementList[i].gameObject.SetActive(i < resources.Length
                && SetupRequirement(m_recipeRequirementList[i], resources[i], player, true, CraftQuality(), CraftAmount()));
        }
        if (m_craftTimer < 0f) return;
        m_craftTimer += dt;
        float duration = m_multiCrafting ? m_multiCraftDuration : m_craftDuration;
        if (m_craftTimer < duration) return;
        DoCrafting(player);
        m_craftTimer = -1f;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void DoCrafting(Player player)
    {
        if (m_craftRecipe == null) return;
        int quality = CraftQuality();
        int amount = CraftAmount();
        if (!player.HaveRequirements(m_craftRecipe, false, quality, amount)) return;
        player.ConsumeResources(m_craftRecipe.m_resources, quality, -1, amount);
        if (m_craftUpgradeItem != null)
        {
            m_craftUpgradeItem.m_quality = quality;
        }
        else
        {
            ItemDrop.ItemData made = m_craftRecipe.m_item.m_itemData.Clone();
            made.m_stack = m_craftRecipe.m_amount * amount;
            made.m_crafterID = Game.instance.GetPlayerProfile().GetPlayerID();
            player.GetInventory().AddItem(made);
        }
        Game.instance.IncrementPlayerStat(PlayerStatType.CraftsOrUpgrades);
    }

    /// <summary>Rebuilds the recipe list: one element per recipe, its name greyed when it cannot be crafted.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateRecipeList(List<Recipe> recipes)
    {
        while (m_recipeListRoot.childCount > 0)
        {
            Transform entry = m_recipeListRoot.GetChild(0);
            entry.SetParent(null);
            Object.Destroy(entry.gameObject);
        }
        Player player = Player.m_localPlayer;
        foreach (Recipe recipe in recipes)
        {
            AddRecipeToList(player, recipe, null, player.HaveRequirements(recipe, false, 1));
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AddRecipeToList(Player player, Recipe recipe, ItemDrop.ItemData item, bool canCraft)
    {
        GameObject element = new GameObject("RecipeElement");
        element.transform.SetParent(m_recipeListRoot);
        GameObject name = new GameObject("name");
        name.transform.SetParent(element.transform);
        TMP_Text label = name.AddComponent<TMP_Text>();
        label.text = Localization.instance.Localize(recipe.m_item.m_itemData.m_shared.m_name);
        label.color = canCraft ? Color.white : new Color(0.5f, 0.5f, 0.5f);
    }

    /// <summary>Fills one requirement element (amount text, red when the bag lacks it, tooltip); false when the slot stays empty.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool SetupRequirement(Transform elementRoot, Piece.Requirement req, Player player, bool craft, int quality, int craftMultiplier)
    {
        if (req.m_resItem == null) return false;
        ItemDrop.ItemData.SharedData shared = req.m_resItem.m_itemData.m_shared;
        int needed = req.GetAmount(quality) * craftMultiplier;
        Transform amountRoot = elementRoot.Find("res_amount");
        TMP_Text amount = amountRoot != null ? amountRoot.GetComponent<TMP_Text>() : null;
        if (amount != null)
        {
            amount.text = needed.ToString();
            amount.color = player.GetInventory().CountItems(shared.m_name) >= needed ? Color.white : new Color(1f, 0f, 0f);
        }
        UITooltip tip = elementRoot.GetComponent<UITooltip>();
        if (tip != null) tip.m_text = Localization.instance.Localize(shared.m_name);
        return true;
    }
}
