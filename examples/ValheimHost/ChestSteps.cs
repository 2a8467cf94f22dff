/*
 * The host's steps for the chest and vacuum jobs: what the player does (walk:X,Z, slot:ITEM=ROW to move
 * a bag stack to another row, drop:ITEM to drop a bag stack at their feet, build:CHEST to place a
 * chest in front of them, show:CHEST to look at a chest), what other players do (owner:OBJECT=UID:
 * the object's owner is that peer, e.g. 2002 a player who left, 1 the server; inuse:CHEST: player
 * 2002 has it open), and the server's settings (server:rows:PREFAB=N, server:flags:Release,Nudge,...,
 * server:readonly, server:editable, server:vacuum:CHEST=on|off as another player sets it). Changed
 * server parameters are pushed to the client.
 */
extern alias wonderland;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Link = wonderland::GallanexLink;
using WonderlandServer = wonderland::Wonderland.WonderlandServer;

namespace ValheimHost
{
    public static class ChestSteps
    {
        public static void Run(StandInWorld world, string verb, string arg, Action<string> print)
        {
            Player player = world.Player;
            string[] kv = arg.Split('=');
            switch (verb)
            {
                case "walk":
                    float[] xz = arg.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                    player.transform.position = new Vector3(xz[0], 0f, xz[1]);
                    break;
                case "slot":
                    ItemDrop.ItemData stack = BagStack(world, kv[0]);
                    int row = int.Parse(kv[1], CultureInfo.InvariantCulture);
                    int x = 0;
                    while (player.GetInventory().GetAllItems().Any(i => i.m_gridPos.x == x && i.m_gridPos.y == row)) x++;
                    stack.m_gridPos = new Vector2i(x, row);
                    break;
                case "drop":
                    ItemDrop.ItemData dropped = BagStack(world, arg);
                    player.GetInventory().GetAllItems().Remove(dropped);
                    world.Drop(arg, dropped, player.transform.position + new Vector3(0f, 0f, 1f));
                    break;
                case "build":
                    world.Chest(arg, player.transform.position + new Vector3(0f, 0f, 2f));
                    Show(world.Named.Keys.Last(), world, print);
                    break;
                case "show":
                    Show(arg, world, print);
                    break;
                case "owner":
                    Zdo(world, kv[0]).SetOwner(long.Parse(kv[1], CultureInfo.InvariantCulture));
                    break;
                case "inuse":
                    Zdo(world, arg).SetOwner(2002L);
                    Zdo(world, arg).Set(ZDOVars.s_inUse, 1);
                    break;
            }
        }

        /// <summary>The server steps these jobs add; false for any other (the crafting and sharing steps').</summary>
        public static bool Server(StandInWorld world, WonderlandServer server, string arg)
        {
            string[] parts = arg.Split(new[] { ':' }, 2);
            string[] kv = parts.Length > 1 ? parts[1].Split('=') : new string[0];
            switch (parts[0])
            {
                case "rows":
                    List<Link.ContainerSpec> specs = server.Params.GetSpecs().Where(s => s.Prefab != kv[0]).ToList();
                    specs.Add(new Link.ContainerSpec { Prefab = kv[0], Height = int.Parse(kv[1], CultureInfo.InvariantCulture) });
                    server.Params.SetSpecs(specs);
                    server.PushConfig();
                    break;
                case "flags":
                    server.Params.SetU16(Link.ParamKey.VacuumFlags, (ushort)(Link.VacuumFlag)Enum.Parse(typeof(Link.VacuumFlag), parts[1]));
                    server.PushConfig();
                    break;
                case "readonly":
                case "editable":
                    server.PlayersEditChestPrefs = parts[0] == "editable";
                    break;
                case "vacuum":
                    ZDO zdo = Zdo(world, kv[0]);
                    server.ChangeChestPrefs(new Link.ZdoRef(zdo.m_uid.UserID, zdo.m_uid.ID), Link.PrefsField.Vacuum,
                        new Link.ContainerPrefsMsg { VacuumOn = kv[1] == "on" });
                    break;
                default:
                    return false;
            }
            return true;
        }

        private static ItemDrop.ItemData BagStack(StandInWorld world, string prefab)
        {
            string token = world.Items[prefab].m_itemData.m_shared.m_name;
            return world.Player.GetInventory().GetAllItems().First(i => i.m_shared.m_name == token);
        }

        private static ZDO Zdo(StandInWorld world, string name) => world.Named[name].GetComponent<ZNetView>().GetZDO();

        private static void Show(string name, StandInWorld world, Action<string> print)
        {
            Inventory inventory = world.Named[name].GetComponent<Container>().GetInventory();
            print("host: " + name + ": " + inventory.m_height + " rows, holds " + Program.Holds(inventory));
        }
    }
}
