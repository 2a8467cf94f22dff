// A stand-in game for one test: the plug-in loaded from a config written for the test, a local player,
// a chest, and, after Join, the stand-in Wonderland server on this machine. Dispose destroys it all.
extern alias wonderland;

using System;
using System.Collections.Generic;
using System.IO;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Logging;
using Gallanex;
using GallanexLink;
using UnityEngine;
using WonderlandServer = wonderland::Wonderland.WonderlandServer;

namespace Valheim.Tests
{
    internal sealed class TestGame : IDisposable
    {
        public readonly List<string> Log = new List<string>();
        public readonly GallanexPlugin Plugin;
        public readonly Player Player;
        public readonly Container Chest;
        public WonderlandServer Server;

        /// <param name="config">Lines of the plug-in's config file, e.g. "[1 - General]", "Enabled = false".</param>
        public TestGame(params string[] config)
        {
            string dir = Path.Combine(Path.GetTempPath(), "gallanex-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllLines(Path.Combine(dir, GallanexPlugin.ModGuid + ".cfg"), config);
            ManualLogSource.Listeners.Add(Log.Add);
            // The game loads the plug-in once per process; each test starts from nothing applied.
            GallanexFeatures.Applied = Feature.None;
            Paths.ConfigPath = dir;
            Plugin = Chainloader.LoadPlugin<GallanexPlugin>();

            new ZDOMan(1001);
            GameObject root = new GameObject("_GameMain");
            root.AddComponent<ZNetScene>();
            root.AddComponent<Game>().m_playerProfile.m_playerID = 7001;
            root.AddComponent<MessageHud>();
            root.AddComponent<InventoryGui>();
            Player = new GameObject("Player").AddComponent<Player>();
            Player.m_localPlayer = Player;
            Chest = SpawnChest();
        }

        /// <summary>An item prefab: the object the game copies item data from.</summary>
        public static ItemDrop Item(string prefab, string token, int maxStack)
        {
            ItemDrop item = new GameObject(prefab).AddComponent<ItemDrop>();
            item.m_itemData.m_shared.m_name = token;
            item.m_itemData.m_shared.m_maxStackSize = maxStack;
            return item;
        }

        public static void Give(Inventory inventory, ItemDrop item, int amount)
        {
            ItemDrop.ItemData data = item.m_itemData.Clone();
            data.m_stack = amount;
            inventory.AddItem(data);
        }

        public Container SpawnChest()
        {
            GameObject go = new GameObject("piece_chest_wood");
            go.AddComponent<ZNetView>();
            return go.AddComponent<Container>();
        }

        /// <summary>A new network session (ZNet.Awake, which the plug-in patches) joined to Server (a new
        /// stand-in server the first time), run until the link has settled.</summary>
        public void Join()
        {
            if (ZNet.instance != null) UnityEngine.Object.Destroy(ZNet.instance.gameObject);
            Server = Server ?? new WonderlandServer(1);
            ZNet.m_startAsServer = false;
            new GameObject("ZNet").AddComponent<ZNet>();
            ZNet.instance.Connect(Server.Routed, "127.0.0.1", 2456);
            Frames(5);
        }

        /// <summary>Frames as Unity runs them: Update on every behaviour, then the plug-in's OnGUI.</summary>
        public void Frames(int count, float seconds = 1f / 30f)
        {
            for (int i = 0; i < count; i++)
            {
                Time.Advance(seconds);
                GUI.Drawn.Clear();
                foreach (MonoBehaviour b in UnityEngine.Object.FindObjectsByType<MonoBehaviour>(FindObjectsSortMode.None))
                {
                    GameObject.SendMessage(b, "Update");
                }
                GameObject.SendMessage(Plugin, "OnGUI");
                Server?.Update(seconds);
                Input.EndFrame();
            }
        }

        public void Press(KeyCode key, params KeyCode[] held)
        {
            foreach (KeyCode k in held) Input.Press(k);
            Input.Press(key);
            Frames(1);
            Input.Release(key);
            foreach (KeyCode k in held) Input.Release(k);
        }

        public void Dispose()
        {
            // Leaving the world first lets the plug-in see the session end.
            if (ZNet.instance != null) UnityEngine.Object.Destroy(ZNet.instance.gameObject);
            UnityEngine.Object.Destroy(Plugin.gameObject);
            foreach (Transform t in UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsSortMode.None))
            {
                UnityEngine.Object.Destroy(t.gameObject);
            }
            Player.m_localPlayer = null;
            ManualLogSource.Listeners.Remove(Log.Add);
        }
    }
}
