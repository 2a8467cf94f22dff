// Stand-in for Wonderland's crafting and building from chests (CraftReserve, CraftCommit, CraftCancel).
// The chests are the containers of the world this server hosts. A reservation takes the missing
// materials out of the chests nearest the station (or the player, when no station is named) and
// keeps them, with the chest each came from, under a ticket: a commit lets them go (the craft used
// them), a cancel or the ticket's expiry puts them back. Refusals come from its own state: crafting
// from chests switched off, a peer asking too often, a barred peer, an open chest it would take
// from, the chests in its range short of an item.
using System.Collections.Generic;
using System.Linq;
using GallanexLink;
using UnityEngine;

namespace Wonderland
{
    public sealed partial class WonderlandServer
    {
        /// <summary>False: every reservation is answered Disabled.</summary>
        public bool CraftFromChests = true;
        /// <summary>Peers not allowed to use the chests (answered Denied).</summary>
        public readonly HashSet<long> CraftBarred = new HashSet<long>();
        public ushort CraftTicketSeconds = 30;
        /// <summary>At most this many reservations per peer within CraftWindowSeconds (then RateLimited).</summary>
        public int CraftAsksPerWindow = 8;
        public float CraftWindowSeconds = 2f;
        /// <summary>How far from the station its chests may be (its CraftRange parameter; a change reaches clients with the next Config).</summary>
        public float CraftRange
        {
            get => Params.GetF32(ParamKey.CraftRange, 20f);
            set => Params.SetF32(ParamKey.CraftRange, value);
        }

        private sealed class Reservation
        {
            public long Peer;
            public float Expires;
            public readonly List<(Inventory Chest, ItemDrop.ItemData Items)> Taken = new List<(Inventory, ItemDrop.ItemData)>();
        }

        private readonly Dictionary<uint, Reservation> _reservations = new Dictionary<uint, Reservation>();
        private readonly Dictionary<long, List<float>> _asks = new Dictionary<long, List<float>>();
        private uint _lastTicket;

        private Status OnCraftReserve(long peer, LinkReader r, LinkWriter reply)
        {
            CraftReserveReq req = CraftReserveReq.Read(r);
            if (!CraftFromChests) return Status.Disabled;
            if (!AskAllowed(peer)) return Status.RateLimited;
            if (CraftBarred.Contains(peer)) return Status.Denied;
            Vector3? centre = CraftCentre(peer, req.Station);
            if (req.Needs.Count == 0 || centre == null) return Status.BadRequest;
            float range = CraftRange;
            // The world's chests are its networked ones (a prefab is none).
            List<Container> chests = Object.FindObjectsByType<Container>(FindObjectsSortMode.None).Where(c => c.m_nview != null && c.m_nview.IsValid())
                .OrderBy(c => Vector3.Distance(c.transform.position, centre.Value)).ToList();
            Dictionary<string, int> wanted = new Dictionary<string, int>();
            foreach (CraftNeed need in req.Needs)
            {
                wanted.TryGetValue(need.Item, out int n);
                wanted[need.Item] = n + need.Amount;
            }

            // Nearest first: an open chest reached while still short is one this server would have to take from.
            foreach (KeyValuePair<string, int> item in wanted)
            {
                int inRange = 0, beyond = 0;
                foreach (Container chest in chests)
                {
                    int n = Takeable(chest.GetInventory(), item.Key).Sum(i => i.m_stack);
                    if (n == 0) continue;
                    if (Vector3.Distance(chest.transform.position, centre.Value) > range) beyond += n;
                    else if (!chest.IsInUse()) inRange += n;
                    else if (inRange < item.Value) return Status.Busy;
                }
                if (inRange < item.Value) return inRange + beyond >= item.Value ? Status.OutOfRange : Status.Insufficient;
            }

            Reservation held = new Reservation { Peer = peer, Expires = _now + CraftTicketSeconds };
            foreach (KeyValuePair<string, int> item in wanted)
            {
                int left = item.Value;
                foreach (Container chest in chests.Where(c => !c.IsInUse() && Vector3.Distance(c.transform.position, centre.Value) <= range))
                {
                    foreach (ItemDrop.ItemData stack in Takeable(chest.GetInventory(), item.Key))
                    {
                        if (left == 0) break;
                        int take = System.Math.Min(left, stack.m_stack);
                        ItemDrop.ItemData taken = stack.Clone();
                        taken.m_stack = take;
                        stack.m_stack -= take;
                        if (stack.m_stack == 0) chest.GetInventory().m_inventory.Remove(stack);
                        held.Taken.Add((chest.GetInventory(), taken));
                        left -= take;
                    }
                }
            }
            uint id = ++_lastTicket;
            _reservations[id] = held;
            new CraftReserveReply { Id = id, ExpiresSeconds = CraftTicketSeconds, Taken = req.Needs }.Write(reply);
            Say("ticket " + id + " (" + req.Purpose + ") holds " + Describe(held) + " taken from the chests for " + CraftTicketSeconds + " s");
            return Status.Ok;
        }

        private Status OnCraftCommit(long peer, LinkReader r, LinkWriter reply) => SettleTicket(peer, CraftTicketReq.Read(r).Id, false);

        private Status OnCraftCancel(long peer, LinkReader r, LinkWriter reply) => SettleTicket(peer, CraftTicketReq.Read(r).Id, true);

        /// <summary>Commit (giveBack false) or cancel; an unknown or settled ticket is NotFound, so a repeat is harmless.</summary>
        private Status SettleTicket(long peer, uint id, bool giveBack)
        {
            if (!_reservations.TryGetValue(id, out Reservation held) || held.Peer != peer) return Status.NotFound;
            _reservations.Remove(id);
            if (giveBack) PutBack(held);
            Say("ticket " + id + (giveBack ? " cancelled: " + Describe(held) + " put back in the chests" : " committed: " + Describe(held) + " used"));
            return Status.Ok;
        }

        /// <summary>Tickets nobody settled in time go back to the chests.</summary>
        private void ExpireCraftTickets()
        {
            foreach (KeyValuePair<uint, Reservation> kv in _reservations.Where(kv => _now > kv.Value.Expires).ToList())
            {
                _reservations.Remove(kv.Key);
                PutBack(kv.Value);
                Say("ticket " + kv.Key + " expired: " + Describe(kv.Value) + " put back in the chests");
            }
        }

        private bool AskAllowed(long peer)
        {
            if (!_asks.TryGetValue(peer, out List<float> times)) _asks[peer] = times = new List<float>();
            times.RemoveAll(t => _now - t > CraftWindowSeconds);
            if (times.Count >= CraftAsksPerWindow) return false;
            times.Add(_now);
            return true;
        }

        /// <summary>The station's place, or the peer's player for a station-less ask; null for a station this world lacks.</summary>
        private Vector3? CraftCentre(long peer, ZdoRef station)
        {
            if (station == default)
            {
                ZNetPeer p = Routed.GetPeers().FirstOrDefault(x => x.m_uid == peer);
                return p?.m_refPos;
            }
            GameObject go = ZNetScene.instance != null ? ZNetScene.instance.FindInstance(new ZDOID(station.User, station.Id)) : null;
            return go != null ? go.transform.position : (Vector3?)null;
        }

        /// <summary>Plain stacks of the item: first quality, made by nobody.</summary>
        private static List<ItemDrop.ItemData> Takeable(Inventory chest, string item)
        {
            return chest.GetAllItems().Where(i => i.m_shared.m_name == item && i.m_quality == 1 && i.m_crafterID == 0 && i.m_stack > 0).ToList();
        }

        private static void PutBack(Reservation held)
        {
            foreach ((Inventory chest, ItemDrop.ItemData items) in held.Taken) chest.AddItem(items.Clone());
        }

        private static string Describe(Reservation held)
        {
            return string.Join(", ", held.Taken.GroupBy(t => t.Items.m_shared.m_name)
                .Select(g => g.Sum(t => t.Items.m_stack) + " " + Localization.instance.Localize(g.Key)).ToArray());
        }
    }
}
