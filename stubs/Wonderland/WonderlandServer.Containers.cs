// Stand-in for Wonderland, chest and vacuum part. It keeps each managed chest's vacuum preferences and
// the item drops it was told of, and answers OpenContainer, QueryContainerPrefs, SetContainerPrefs,
// VacuumNudge and ReleaseAnswer from them. The world's objects (ZDOs: owner, prefab, position, in-use;
// a loaded chest's inventory, a loaded drop's item) are replicated to a server; in this one-process
// stand-in both ends see the same ones. Its vacuum looks at the drops it knows once a second: a drop
// goes to the nearest chest within reach whose preferences want it (a catch-all chest only when none
// matches); a drop a client owns is first offered to that client (ReleaseOffer), and what moves is
// pushed to every client (VacuumMoved). A change of a chest's preferences is pushed to the other
// clients (ContainerPrefsChanged).
using System;
using System.Collections.Generic;
using GallanexLink;
using UnityEngine;

namespace Wonderland
{
    public sealed partial class WonderlandServer
    {
        /// <summary>Off: players may look at chest settings but not change them.</summary>
        public bool PlayersEditChestPrefs = true;
        public float VacuumEverySeconds = 1f;
        /// <summary>How long a client has to answer an offer, and the wait before a kept drop is offered again.</summary>
        public float OfferAgainSeconds = 2f;

        private sealed class Drop
        {
            public uint Offer;
            public float NextOffer;
        }

        private readonly Dictionary<ZdoRef, ContainerPrefsMsg> _chestPrefs = new Dictionary<ZdoRef, ContainerPrefsMsg>();
        private readonly Dictionary<ZdoRef, Drop> _drops = new Dictionary<ZdoRef, Drop>();
        private uint _nextOffer = 1;
        private float _nextVacuum;

        private VacuumFlag Flags => (VacuumFlag)Params.GetU16(ParamKey.VacuumFlags, 0);

        /// <summary>A chest's stored preferences; a chest nobody set collects what it already holds.</summary>
        public ContainerPrefsMsg PrefsOf(ZdoRef id) =>
            _chestPrefs.TryGetValue(id, out ContainerPrefsMsg p) ? p : new ContainerPrefsMsg { VacuumOn = true, Mode = VacuumMode.MatchOnly };

        /// <summary>A change made elsewhere (another player, an admin): stored and pushed to every client.</summary>
        public Status ChangeChestPrefs(ZdoRef id, PrefsField mask, ContainerPrefsMsg change)
        {
            if (!IsManaged(id)) return Status.NotFound;
            Status status = Apply(id, mask, change, out ContainerPrefsMsg stored);
            if (status == Status.Ok) PushPrefs(id, stored, 0L);
            return status;
        }

        private Status OnOpenContainer(long peer, LinkReader r, LinkWriter reply)
        {
            ZdoRef id = OpenContainerReq.Read(r).Id;
            ZDO zdo = ZdoOf(id);
            if (Loaded<Container>(zdo) == null) return Status.NotFound;
            if (Vector3.Distance(PeerPos(peer), zdo.GetPosition()) > Params.GetF32(ParamKey.OpenRange, 8f)) return Status.OutOfRange;
            if (zdo.GetInt(ZDOVars.s_inUse, 0) == 1) return Status.Busy;
            // An owner that is still here serves the chest itself; one that left (or none) hands it over.
            long owner = zdo.GetOwner();
            if (owner != 0L && owner != peer && (owner == Routed.GetUID() || _peers.ContainsKey(owner))) return Status.Stale;
            zdo.SetOwner(peer);
            return Status.Ok;
        }

        private Status OnQueryContainerPrefs(long peer, LinkReader r, LinkWriter reply)
        {
            ZdoRef id = QueryContainerPrefsReq.Read(r).Id;
            if ((Flags & VacuumFlag.Prefs) == 0) return Status.Disabled;
            if (!IsManaged(id)) return Status.NotFound;
            new ContainerPrefsView { CanEdit = PlayersEditChestPrefs, Prefs = PrefsOf(id) }.Write(reply);
            return Status.Ok;
        }

        private Status OnSetContainerPrefs(long peer, LinkReader r, LinkWriter reply)
        {
            SetContainerPrefsReq req = SetContainerPrefsReq.Read(r);
            if ((Flags & VacuumFlag.Prefs) == 0) return Status.Disabled;
            if (!IsManaged(req.Id)) return Status.NotFound;
            if (!PlayersEditChestPrefs) return Status.Denied;
            if (Vector3.Distance(PeerPos(peer), ZdoOf(req.Id).GetPosition()) > Params.GetF32(ParamKey.OpenRange, 8f)) return Status.OutOfRange;
            Status status = Apply(req.Id, req.Mask, req.Prefs, out ContainerPrefsMsg stored);
            if (status != Status.Ok) return status;
            stored.Write(reply);
            PushPrefs(req.Id, stored, peer);
            return Status.Ok;
        }

        private Status OnVacuumNudge(long peer, LinkReader r, LinkWriter reply)
        {
            VacuumNudgeReq req = VacuumNudgeReq.Read(r);
            if ((Flags & VacuumFlag.Nudge) == 0) return Status.Disabled;
            ushort accepted = 0;
            foreach (ZdoRef id in req.Ids)
            {
                if (Loaded<ItemDrop>(ZdoOf(id)) == null) continue;
                if (!_drops.ContainsKey(id)) _drops[id] = new Drop();
                accepted++;
            }
            new VacuumNudgeReply { Accepted = accepted }.Write(reply);
            // The vacuum looks at them on its next step.
            _nextVacuum = _now;
            return Status.Ok;
        }

        private Status OnReleaseAnswer(long peer, LinkReader r, LinkWriter reply)
        {
            foreach (ReleaseAnswerEntry answer in ReleaseAnswerEntry.ReadList(r))
            {
                // Only an answer to the offer still open for that drop counts.
                if (!_drops.TryGetValue(answer.Id, out Drop drop) || drop.Offer != answer.OfferId || answer.OfferId == 0) continue;
                drop.Offer = 0;
                ZDO zdo = ZdoOf(answer.Id);
                if (answer.Released && zdo != null && zdo.GetOwner() == Routed.GetUID())
                {
                    Say("drop " + answer.Id + " released to the server");
                    Vacuum(answer.Id, false, null);
                }
                else
                {
                    Say("drop " + answer.Id + " kept by its owner (" + answer.Reason + ")");
                }
            }
            return Status.Ok;
        }

        /// <summary>One vacuum step over the drops it knows; offers go out in one push per owner.</summary>
        private void StepVacuum()
        {
            if (_drops.Count == 0 || _now < _nextVacuum) return;
            _nextVacuum = _now + VacuumEverySeconds;
            Dictionary<long, List<ReleaseOfferEntry>> offers = new Dictionary<long, List<ReleaseOfferEntry>>();
            foreach (ZdoRef id in new List<ZdoRef>(_drops.Keys))
            {
                Vacuum(id, true, offers);
            }
            foreach (KeyValuePair<long, List<ReleaseOfferEntry>> kv in offers)
            {
                Send(kv.Key, LinkEnvelope.EncodePush(PushEvent.ReleaseOffer, w => ReleaseOfferEntry.WriteList(w, kv.Value)));
                Say("offered " + kv.Value.Count + " drop(s) to " + kv.Key);
            }
        }

        /// <summary>Moves one drop into the chest that wants it, or offers it to the client owning it.</summary>
        private void Vacuum(ZdoRef id, bool mayOffer, Dictionary<long, List<ReleaseOfferEntry>> offers)
        {
            ZDO zdo = ZdoOf(id);
            ItemDrop item = Loaded<ItemDrop>(zdo);
            Drop drop = _drops[id];
            if (item == null)
            {
                _drops.Remove(id);
                return;
            }
            ZDO chest = ChestFor(item.m_itemData.m_shared.m_name, zdo.GetPosition());
            if (chest == null) return;
            long owner = zdo.GetOwner();
            if (owner != 0L && owner != Routed.GetUID())
            {
                if (!mayOffer || (Flags & VacuumFlag.Release) == 0 || !IsWelcomed(owner) || _now < drop.NextOffer) return;
                drop.Offer = _nextOffer++;
                drop.NextOffer = _now + OfferAgainSeconds;
                if (!offers.ContainsKey(owner)) offers[owner] = new List<ReleaseOfferEntry>();
                offers[owner].Add(new ReleaseOfferEntry { OfferId = drop.Offer, Id = id });
                return;
            }
            ItemDrop.ItemData moving = item.m_itemData.Clone();
            int before = moving.m_stack;
            Loaded<Container>(chest).GetInventory().AddItem(moving);
            int moved = before - moving.m_stack;
            if (moved == 0) return;
            item.m_itemData.m_stack = moving.m_stack;
            if (moving.m_stack == 0)
            {
                UnityEngine.Object.Destroy(item.gameObject);
                _drops.Remove(id);
            }
            float distance = Vector3.Distance(zdo.GetPosition(), chest.GetPosition());
            VacuumMovedEntry entry = new VacuumMovedEntry
            {
                Item = item.m_itemData.m_shared.m_name,
                Amount = (ushort)Math.Min(moved, ushort.MaxValue),
                ChestPrefab = chest.GetPrefab(),
                DistanceMetres = (byte)Math.Min(Mathf.Round(distance), 255f),
            };
            Push(PushEvent.VacuumMoved, w => VacuumMovedEntry.WriteList(w, new List<VacuumMovedEntry> { entry }));
            Say("vacuum moved " + moved + " " + entry.Item + " into chest " + chest.m_uid.ID + " (" + entry.DistanceMetres + " m)");
        }

        /// <summary>The nearest chest in reach that wants the item; a catch-all chest only when no other does.</summary>
        private ZDO ChestFor(string token, Vector3 at)
        {
            List<ZDO> chests = new List<ZDO>();
            foreach (ContainerSpec spec in Params.GetSpecs()) ZDOMan.instance.GetAllZDOsWithPrefab(spec.Prefab, chests);
            float serverReach = Params.GetF32(ParamKey.VacuumRadius, 0f);
            ZDO best = null;
            float bestRank = float.MaxValue;
            foreach (ZDO chest in chests)
            {
                ContainerPrefsMsg prefs = PrefsOf(RefOf(chest));
                Inventory inventory = Loaded<Container>(chest)?.GetInventory();
                if (!prefs.VacuumOn || inventory == null) continue;
                float reach = prefs.Radius > 0f ? Mathf.Min(prefs.Radius, serverReach) : serverReach;
                float distance = Vector3.Distance(chest.GetPosition(), at);
                if (distance > reach) continue;
                bool holds = inventory.CountItems(token) > 0;
                bool wants = prefs.Mode == VacuumMode.CatchAll || holds || (prefs.Mode == VacuumMode.Filter && prefs.Filter.Contains(token));
                if (!wants) continue;
                // A catch-all chest ranks after every chest that matches.
                float rank = distance + (prefs.Mode == VacuumMode.CatchAll ? 100000f : 0f);
                if (rank < bestRank)
                {
                    best = chest;
                    bestRank = rank;
                }
            }
            return best;
        }

        private Status Apply(ZdoRef id, PrefsField mask, ContainerPrefsMsg change, out ContainerPrefsMsg stored)
        {
            ContainerPrefsMsg now = PrefsOf(id);
            stored = new ContainerPrefsMsg
            {
                VacuumOn = (mask & PrefsField.Vacuum) != 0 ? change.VacuumOn : now.VacuumOn,
                Mode = (mask & PrefsField.Mode) != 0 ? change.Mode : now.Mode,
                Radius = (mask & PrefsField.Radius) != 0 ? change.Radius : now.Radius,
                Filter = new List<string>((mask & PrefsField.Filter) != 0 ? change.Filter : now.Filter),
            };
            float reach = Params.GetF32(ParamKey.VacuumRadius, 0f);
            if (!Enum.IsDefined(typeof(VacuumMode), stored.Mode) || stored.Radius < 0f || (reach > 0f && stored.Radius > reach)
                || stored.Filter.Count > Params.GetU16(ParamKey.PrefsFilterMax, 16) || stored.Filter.Exists(t => !t.StartsWith("$")))
            {
                return Status.BadRequest;
            }
            _chestPrefs[id] = stored;
            Say("chest " + id + " settings: vacuum " + (stored.VacuumOn ? "on" : "off") + ", " + stored.Mode + ", reach " + stored.Radius
                + ", list [" + string.Join(", ", stored.Filter.ToArray()) + "]");
            return Status.Ok;
        }

        private void PushPrefs(ZdoRef id, ContainerPrefsMsg prefs, long except) =>
            Push(PushEvent.ContainerPrefsChanged, new ContainerPrefsChangedMsg { Id = id, Prefs = prefs }.Write, except);

        /// <summary>A chest whose prefab the server sizes (its ContainerSpecs).</summary>
        private bool IsManaged(ZdoRef id)
        {
            ZDO zdo = ZdoOf(id);
            if (zdo == null) return false;
            foreach (ContainerSpec spec in Params.GetSpecs())
            {
                if (spec.Prefab.GetStableHashCode() == zdo.GetPrefab()) return true;
            }
            return false;
        }

        private static ZDO ZdoOf(ZdoRef id) => ZDOMan.instance?.GetZDO(new ZDOID(id.User, id.Id));

        private static ZdoRef RefOf(ZDO zdo) => new ZdoRef(zdo.m_uid.UserID, zdo.m_uid.ID);

        private static T Loaded<T>(ZDO zdo) where T : Component
        {
            GameObject go = zdo != null && ZNetScene.instance != null ? ZNetScene.instance.FindInstance(zdo.m_uid) : null;
            return go != null ? go.GetComponent<T>() : null;
        }

        private Vector3 PeerPos(long uid)
        {
            foreach (ZNetPeer peer in Routed.GetPeers())
            {
                if (peer.m_uid == uid) return peer.m_refPos;
            }
            return Vector3.zero;
        }
    }
}
