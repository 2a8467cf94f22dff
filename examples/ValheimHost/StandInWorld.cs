/*
 * The host's part: a stand-in Valheim world (local player, bag, chests, a smelter, a fire, a
 * workbench, a recipe and a piece; a kiln, a far fire and a torch), the BepInEx loader creating the plug-in, and the frame loop
 * that Unity would run (Update on every behaviour, OnGUI on the plug-in).
 */
using System.Collections.Generic;
using BepInEx;
using BepInEx.Bootstrap;
using Gallanex;
using UnityEngine;

namespace ValheimHost
{
    /// <summary>
    /// Build assembles the scene once; each Frame then advances the clock by FrameSeconds, sends
    /// Update to every enabled behaviour and then sends OnGUI to the plug-in. Frame skips OnGUI
    /// while Plugin is null. Items must be filled before anything is given, crafted or fuelled,
    /// because those steps read Items by prefab name and a missing name throws
    /// KeyNotFoundException.
    /// </summary>
    public sealed class StandInWorld
    {
        /// <summary>
        /// Thirty frames make one second: each Frame passes this to Time.Advance.
        /// </summary>
        public const float FrameSeconds = 1f / 30f;
        /// <summary>
        /// Written into the Game's player profile as m_playerID during Build.
        /// </summary>
        public const long PlayerId = 7001;
        /// <summary>
        /// Passed to the ZDOMan that Build creates before anything else.
        /// </summary>
        public const long SessionId = 1001;

        /// <summary>
        /// Every object made by Spawn or Child, by name. Spawn numbers a repeated prefab name, so
        /// the two fire pits are "fire_pit" and "fire_pit2" and the two wood chests are
        /// "piece_chest_wood" and "piece_chest_wood2". Child uses "parent/child", e.g.
        /// "smelter/add_ore".
        /// </summary>
        public readonly Dictionary<string, GameObject> Named = new Dictionary<string, GameObject>();
        /// <summary>
        /// Item templates by prefab name; Give, the recipes, the pieces and the stations read their
        /// ItemDrop from here.
        /// </summary>
        public readonly Dictionary<string, ItemDrop> Items = new Dictionary<string, ItemDrop>();
        public GallanexPlugin Plugin;
        public Player Player;
        /// <summary>The crafting panel's recipes and the build menu's pieces, by name.</summary>
        public readonly Dictionary<string, Recipe> Recipes = new Dictionary<string, Recipe>();
        public readonly Dictionary<string, Piece> Pieces = new Dictionary<string, Piece>();

        /// <summary>Loads the plug-in with its config file in configDir, as BepInEx does at game start.</summary>
        public void LoadPlugin(string configDir)
        {
            // The plug-in's constructor builds its config file path from Paths.ConfigPath, so the
            // folder has to be set before the plug-in is created.
            Paths.ConfigPath = configDir;
            Plugin = Chainloader.LoadPlugin<GallanexPlugin>();
        }

        /// <summary>Builds the world the player joins.</summary>
        public void Build()
        {
            new ZDOMan(SessionId);
            GameObject root = new GameObject("_GameMain");
            root.AddComponent<ZNetScene>();
            root.AddComponent<Game>().m_playerProfile.m_playerID = PlayerId;
            root.AddComponent<MessageHud>();
            root.AddComponent<InventoryGui>();
            new GameObject("Hud").AddComponent<Hud>();
            root.AddComponent<ZoneSystem>();
            root.AddComponent<DLCMan>();
            root.AddComponent<Chat>();
            root.AddComponent<Menu>();
            // Display names for the $ tokens used below, e.g. "$piece_chest_wood" reads as
            // "Chest".
            Localization.instance.m_translations["item_wood"] = "Wood";
            Localization.instance.m_translations["item_stone"] = "Stone";
            Localization.instance.m_translations["item_copperore"] = "Copper ore";
            Localization.instance.m_translations["item_club"] = "Club";
            Localization.instance.m_translations["item_shield_wood"] = "Wood shield";
            Localization.instance.m_translations["piece_chest_wood"] = "Chest";
            Localization.instance.m_translations["piece_smelter"] = "Smelter";
            Localization.instance.m_translations["piece_fire"] = "Campfire";
            Localization.instance.m_translations["piece_charcoalkiln"] = "Charcoal kiln";
            Localization.instance.m_translations["piece_groundtorch"] = "Standing torch";

            // Items come first, because everything after this reads Items by prefab name.
            // Materials stack to 50; the club and the shield stack to 1.
            Item("Wood", "$item_wood", 50);
            Item("Stone", "$item_stone", 50);
            Item("CopperOre", "$item_copperore", 50);
            Item("Club", "$item_club", 1);
            Item("ShieldWood", "$item_shield_wood", 1);
            // A chest prefab registered with ZNetScene and kept inactive. It is not in Named,
            // unlike the chests that Chest spawns.
            GameObject chestPrefab = new GameObject("piece_chest_wood");
            chestPrefab.SetActive(false);
            chestPrefab.AddComponent<Container>().m_name = "$piece_chest_wood";
            ZNetScene.instance.AddPrefab(chestPrefab);

            GameObject me = new GameObject("Player");
            Player = me.AddComponent<Player>();
            Player.m_localPlayer = Player;
            // The player starts with WoodCutting at 23.5 and carries 12 wood, 4 stone and 3 copper
            // ore.
            Player.m_skills.SetLevel(Skills.SkillType.WoodCutting, 23.5f);
            Give(Player.GetInventory(), "Wood", 12);
            Give(Player.GetInventory(), "Stone", 4);
            Give(Player.GetInventory(), "CopperOre", 3);

            // The first wood chest, at (3,0,0), holds 20 wood and 30 stone. The second, at
            // (-4,0,2), stays empty. A third container, under "piece_chest", holds 10 wood.
            Inventory chest = Chest("piece_chest_wood", new Vector3(3f, 0f, 0f));
            Give(chest, "Wood", 20);
            Give(chest, "Stone", 30);
            Chest("piece_chest_wood", new Vector3(-4f, 0f, 2f));
            Give(Chest("piece_chest", new Vector3(-3f, 0f, -4f)), "Wood", 10);

            // The workbench is both the player's current station and the station that both recipes
            // name.
            CraftingStation bench = Spawn("piece_workbench", new Vector3(2f, 0f, -2f)).AddComponent<CraftingStation>();
            Player.m_currentStation = bench;
            Recipes["club"] = new Recipe
            {
                m_item = Items["Club"],
                m_craftingStation = bench,
                m_resources = new[] { new Piece.Requirement { m_resItem = Items["Wood"], m_amount = 6 } }
            };
            // The shield needs 16 wood with m_amountPerLevel 8. The club needs 6 wood and has no
            // per-level amount.
            Recipes["shield"] = new Recipe
            {
                m_item = Items["ShieldWood"],
                m_craftingStation = bench,
                m_resources = new[] { new Piece.Requirement { m_resItem = Items["Wood"], m_amount = 16, m_amountPerLevel = 8 } }
            };
            // Added after both recipes are in Recipes, so the panel's list holds the club and the
            // shield.
            InventoryGui.instance.m_availableRecipes.AddRange(Recipes.Values);
            // Build pieces are plain GameObjects with a Piece: no ZNetView, no position, and not
            // in Named or ZNetScene.
            Piece wall = new GameObject("woodwall").AddComponent<Piece>();
            wall.m_name = "$piece_woodwall";
            wall.m_resources = new[] { new Piece.Requirement { m_resItem = Items["Wood"], m_amount = 2 } };
            Pieces["wall"] = wall;
            Piece stoneWall = new GameObject("stone_wall_1x1").AddComponent<Piece>();
            stoneWall.m_name = "$piece_stonewall1x1";
            stoneWall.m_resources = new[] { new Piece.Requirement { m_resItem = Items["Stone"], m_amount = 6 } };
            Pieces["stonewall"] = stoneWall;
            Piece gate = new GameObject("wood_gate").AddComponent<Piece>();
            gate.m_name = "$piece_woodgate";
            gate.m_resources = new[] { new Piece.Requirement { m_resItem = Items["Wood"], m_amount = 14 } };
            Pieces["gate"] = gate;

            // Spawned inactive so that the Smelter, its fuel, its conversion and its switches are
            // all set before the object is activated.
            GameObject smelter = Spawn("smelter", new Vector3(6f, 0f, 0f), false);
            Smelter s = smelter.AddComponent<Smelter>();
            s.m_fuelItem = Items["Wood"];
            s.m_conversion.Add(new Smelter.ItemConversion { m_from = Items["CopperOre"], m_to = Items["CopperOre"] });
            // The switches are children, found in Named as "smelter/add_ore" and
            // "smelter/add_wood".
            s.m_addOreSwitch = Child(smelter, "add_ore").AddComponent<Switch>();
            s.m_addWoodSwitch = Child(smelter, "add_wood").AddComponent<Switch>();
            smelter.SetActive(true);

            Fireplace fire = Spawn("fire_pit", new Vector3(-2f, 0f, -3f)).AddComponent<Fireplace>();
            fire.m_fuelItem = Items["Wood"];

            // More stations: a kiln (fed wood, no fuel), a fire farther than a hand's reach, and a
            // torch the server does not feed. Each is a piece whose name the prefab lookup finds.
            GameObject kiln = Spawn("charcoal_kiln", new Vector3(0f, 0f, 10f), false);
            // The kiln has no fuel item and one switch: its add-ore switch, which is the child
            // "charcoal_kiln/add_wood". Its conversion takes wood.
            Smelter k = kiln.AddComponent<Smelter>();
            k.m_name = "$piece_charcoalkiln";
            k.m_fuelItem = null;
            k.m_conversion.Add(new Smelter.ItemConversion { m_from = Items["Wood"], m_to = Items["Wood"] });
            k.m_addOreSwitch = Child(kiln, "add_wood").AddComponent<Switch>();
            kiln.SetActive(true);
            // The far fire at (0,0,18) is named "fire_pit2" in Named, so the loop below never
            // reaches it.
            Spawn("fire_pit", new Vector3(0f, 0f, 18f)).AddComponent<Fireplace>().m_fuelItem = Items["Wood"];
            Fireplace torch = Spawn("piece_groundtorch", new Vector3(1f, 0f, 2f)).AddComponent<Fireplace>();
            torch.m_name = "$piece_groundtorch";
            torch.m_fuelItem = Items["Wood"];
            // Named["fire_pit"] is the first fire, at (-2,0,-3). Each of the three objects gets a
            // Piece named after its Smelter's m_name, or "$piece_fire" when it has no Smelter, and
            // is then registered as a prefab; the kiln thus gets "$piece_charcoalkiln". The torch
            // and the far fire get no Piece.
            foreach (string station in new[] { "smelter", "fire_pit", "charcoal_kiln" })
            {
                Piece piece = Named[station].AddComponent<Piece>();
                piece.m_name = Named[station].GetComponent<Smelter>()?.m_name ?? "$piece_fire";
                ZNetScene.instance.AddPrefab(Named[station]);
            }
        }

        /// <summary>
        /// Makes an item prefab: a GameObject with an ItemDrop carrying the token and stack size.
        /// It is registered with ZNetScene and in Items, but not in Named.
        /// </summary>
        private void Item(string prefab, string token, int maxStack)
        {
            GameObject go = new GameObject(prefab);
            ItemDrop drop = go.AddComponent<ItemDrop>();
            drop.m_itemData.m_shared.m_name = token;
            drop.m_itemData.m_shared.m_maxStackSize = maxStack;
            ZNetScene.instance.AddPrefab(go);
            Items[prefab] = drop;
        }

        public void Give(Inventory inventory, string prefab, int amount)
        {
            // m_stack is set on the clone, not on the template. A prefab missing from Items throws
            // KeyNotFoundException.
            ItemDrop.ItemData data = Items[prefab].m_itemData.Clone();
            data.m_stack = amount;
            inventory.AddItem(data);
        }

        public Inventory Chest(string prefab, Vector3 at)
        {
            // Spawned inactive so the Container gets its name ("$" + prefab) and m_checkGuardStone
            // false before activation. Returns that Container's inventory, so callers can pass it
            // to Give.
            GameObject go = Spawn(prefab, at, false);
            Container container = go.AddComponent<Container>();
            container.m_name = "$" + prefab;
            container.m_checkGuardStone = false;
            go.SetActive(true);
            return container.GetInventory();
        }

        /// <summary>An item stack lying in the world, spawned by this client.</summary>
        public ItemDrop Drop(string prefab, ItemDrop.ItemData data, Vector3 at)
        {
            // The caller's ItemData is assigned as is, before activation; unlike Give, it is not
            // cloned.
            GameObject go = Spawn(prefab, at, false);
            ItemDrop drop = go.AddComponent<ItemDrop>();
            drop.m_itemData = data;
            go.SetActive(true);
            return drop;
        }

        /// <summary>A networked object: its ZNetView (and ZDO) wakes first, like a prefab's.</summary>
        private GameObject Spawn(string prefab, Vector3 at, bool active = true)
        {
            // The position is set before the ZNetView is added.
            GameObject go = new GameObject(prefab);
            go.transform.position = at;
            go.AddComponent<ZNetView>();
            // Switching the object off and then to the asked state leaves it active or inactive as
            // requested. With active false, the caller adds its components and then activates the
            // object.
            go.SetActive(false);
            go.SetActive(active);
            string name = prefab;
            // Takes the first free name: "fire_pit", then "fire_pit2", then "fire_pit3".
            for (int n = 2; Named.ContainsKey(name); n++) name = prefab + n;
            Named[name] = go;
            return go;
        }

        private GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            // Keyed by the parent's GameObject name, not by its Named key. A repeated key
            // overwrites the older entry.
            Named[parent.name + "/" + name] = go;
            return go;
        }

        /// <summary>One frame as Unity runs it: the clock, Update on every behaviour, OnGUI on the plug-in.</summary>
        public void Frame()
        {
            // Time advances before any Update runs.
            Time.Advance(FrameSeconds);
            // FindObjectsSortMode.None sets no order, so no Update can count on running before
            // another. The plug-in is a MonoBehaviour, so it gets Update here too.
            foreach (MonoBehaviour behaviour in Object.FindObjectsByType<MonoBehaviour>(FindObjectsSortMode.None))
            {
                // Null entries and disabled behaviours are skipped.
                if (behaviour != null && behaviour.enabled) GameObject.SendMessage(behaviour, "Update");
            }
            // Only the plug-in gets OnGUI, and only after every Update.
            if (Plugin != null) GameObject.SendMessage(Plugin, "OnGUI");
            Input.EndFrame();
        }
    }
}
