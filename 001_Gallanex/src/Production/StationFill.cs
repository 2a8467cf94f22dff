/*
 * Turns a modifier-held use of a smelter switch or a refillable fireplace into one batch fill. At
 * most one fill is in flight, held in the static _job. Intercepts resolves the target and calls
 * Start, which measures room, plans bag and chest units with FillMath and, when chests are
 * involved, reserves them through Escrow before sending. Send re-reads the room, records the
 * station's reading and fires one add RPC per unit. Check then runs at once and on each Update
 * until the reading shows the units, ConfirmSeconds pass or the link drops. It then commits or
 * cancels the reservation, removes only the bag units Settle allows, and Finish clears the job and
 * shows the notice.
 */
using System;
using System.Collections.Generic;
using Gallanex.Crafting;
using BepInEx.Bootstrap;
using HarmonyLib;
using UnityEngine;

namespace Gallanex.Production
{
    /// <summary>
    /// Shift-use on a smelter or a fireplace puts in the most that fits, taken from your bag and from the
    /// chests near you.
    /// </summary>
    internal static class StationFill
    {
        /// <summary>
        /// How long Check keeps waiting for the station's reading to show every sent unit before
        /// settling with whatever has landed.
        /// </summary>
        private const float ConfirmSeconds = 5f;

        /// <summary>
        /// Maximum age of a smelter's start-time stamp for a smelter owned by another game to count
        /// as reachable.
        /// </summary>
        private const double SmelterStampMaxAge = 4d;

        /// <summary>
        /// Maximum age of a fireplace's last-time stamp for a fireplace owned by another game to
        /// count as reachable.
        /// </summary>
        private const double FireStampMaxAge = 6d;

        /// <summary>
        /// The station being filled. Exactly one of Smelter or Fire is set, and Name is the
        /// localized name used in every notice.
        /// </summary>
        private sealed class Target
        {
            public ZNetView NView;
            public Smelter Smelter;
            public Fireplace Fire;
            public Slot Slot;
            public string Name = "";
        }

        private enum Slot
        {
            Ore,
            SmelterFuel,
            FireFuel
        }

        private sealed class Job
        {
            public Target Target;
            public FillMath.Plan Plan;
            /// <summary>
            /// Reservation id from Escrow, where zero means none is held. Every path that ends the
            /// job commits or cancels a nonzero ticket and resets it to zero.
            /// </summary>
            public uint Ticket;
            /// <summary>
            /// Unscaled time after which a commit is no longer attempted. It is set three seconds
            /// short of the server's expiry, but never less than one second ahead.
            /// </summary>
            public float TicketDeadline;
            public bool Sent;
            public int SentChests;
            public int SentBag;
            /// <summary>
            /// Station reading taken just before the first RPC. Landed measures from this value.
            /// </summary>
            public float Before;
            public float SentAt;
            /// <summary>
            /// Maps item token to prefab name and is filled by Accepted. Ore RPCs carry the prefab,
            /// and a token without an entry sends an empty name.
            /// </summary>
            public Dictionary<string, string> PrefabOf = new Dictionary<string, string>();
            public string Note = "";
            public List<Need> ChestsSent = new List<Need>();
            public List<Need> BagSent = new List<Need>();
        }

        /// <summary>
        /// The single fill in progress. Start turns away any new request while this is set.
        /// </summary>
        private static Job _job;
        internal static bool Patched;

        public static bool Intercepts(Player player, GameObject go, bool hold, bool alt)
        {
            // Only the local player's modifier use, with the option on and the link active, is
            // taken over.
            if (!alt || go == null || player != Player.m_localPlayer || !GallanexConfig.FillOnShiftUse.Value
                || !Link.LinkClient.Active)
                return false;
            if (player.InAttack() || player.InDodge())
                return false;
            Target target = Resolve(go);
            if (target == null)
                return false;
            // A fillable target is claimed even while the key is held, but only a fresh press
            // starts a fill.
            if (!hold)
                Start(player, target);
            return true;
        }

        private static Target Resolve(GameObject go)
        {
            Interactable interactable = go.GetComponentInParent<Interactable>();
            if (interactable is Switch sw)
            {
                Smelter smelter = sw.GetComponentInParent<Smelter>();
                if (smelter == null || smelter.m_nview == null)
                    return null;
                Target target = new Target
                {
                    NView = smelter.m_nview,
                    Smelter = smelter,
                    Name = Localization.instance.Localize(smelter.m_name)
                };
                // The ore switch needs queue capacity and at least one conversion, and the wood
                // switch needs a fuel item and fuel capacity. Any other switch on a smelter is
                // left alone.
                if (sw == smelter.m_addOreSwitch && smelter.m_maxOre > 0 && smelter.m_conversion.Count > 0)
                {
                    target.Slot = Slot.Ore;
                    return target;
                }
                if (sw == smelter.m_addWoodSwitch && smelter.m_fuelItem != null && smelter.m_maxFuel > 0)
                {
                    target.Slot = Slot.SmelterFuel;
                    return target;
                }
                return null;
            }
            if (interactable is Fireplace fire)
            {
                // Fireplaces with endless fuel, no refill or no fuel item are left to the game.
                if (fire.m_infiniteFuel || !fire.m_canRefill || fire.m_fuelItem == null || fire.m_nview == null)
                    return null;
                return new Target
                {
                    NView = fire.m_nview,
                    Fire = fire,
                    Slot = Slot.FireFuel,
                    Name = Localization.instance.Localize(fire.m_name)
                };
            }
            return null;
        }

        private static void Start(Player player, Target target)
        {
            if (_job != null)
            {
                Toast(target.Name + ": still filling - one moment");
                return;
            }
            if (!target.NView.IsValid())
                return;
            // Reachable fails for a station with no owner, so an unowned station is claimed first.
            if (!target.NView.HasOwner())
                target.NView.ClaimOwnership();
            // This check comes before anything is planned or reserved, so a refusal costs nothing.
            if (!Reachable(target))
            {
                Toast(target.Name + ": another player's game is handing this over - try again in a moment (nothing was used)");
                return;
            }
            int room = Room(target);
            if (room <= 0)
            {
                Toast(target.Name + ": already full");
                return;
            }
            Dictionary<string, string> prefabOf = new Dictionary<string, string>();
            List<string> queued;
            List<string> accepted = Accepted(target, prefabOf, out queued);
            List<string> order = FillMath.Order(queued, accepted);
            Inventory inventory = player.GetInventory();
            // Chests are used only when the option, the server's feature and Escrow all allow it.
            // Otherwise the chest lookup below returns zero and Make plans from the bag alone.
            bool chests = GallanexConfig.FillFromChests.Value && Link.LinkClient.Has(GallanexLink.Feature.CraftFromChests)
                && !Escrow.Disabled;
            Vector3 centre = player.transform.position;
            FillMath.Plan plan = FillMath.Make(room, order,
                item => inventory.CountItems(item),
                item => chests ? ChestStock.Count(item, centre) : 0);
            if (plan.Total == 0)
            {
                Toast(target.Name + ": no " + Names(order) + (chests ? " in your bag or the chests near you" : " in your bag"));
                return;
            }
            Job job = new Job { Target = target, Plan = plan, PrefabOf = prefabOf };
            _job = job;
            Link.LinkClient.Verbose($"[fill] {target.Name} {target.Slot}: room {room}, bag {plan.Bag}, chests {plan.Chests}.");
            // With no chest units there is nothing to reserve, so the units are sent at once.
            if (plan.Chests == 0)
            {
                Send(job);
                return;
            }
            // When Reserve starts, OnReserved continues the job. When it returns false, the job
            // falls back to the bag at once, and clearing FromChests makes the plan's chest total
            // zero for Fit.
            bool reserving = Escrow.Reserve(GallanexLink.CraftPurpose.None,
                default(GallanexLink.ZdoRef), new List<Need>(plan.FromChests),
                (reply, status) => OnReserved(job, reply, status));
            if (!reserving)
            {
                job.Note = "the chests: one moment";
                job.Plan.FromChests.Clear();
                Send(job);
            }
        }

        private static List<string> Accepted(Target target, Dictionary<string, string> prefabOf, out List<string> queued)
        {
            List<string> tokens = new List<string>();
            queued = new List<string>();
            if (target.Slot == Slot.Ore && target.Smelter != null)
            {
                Dictionary<string, string> byPrefab = new Dictionary<string, string>();
                foreach (Smelter.ItemConversion conversion in target.Smelter.m_conversion)
                {
                    // Conversions with no source item or shared data are skipped. A token listed
                    // twice keeps its first prefab, while byPrefab maps every prefab back to its
                    // token.
                    if (conversion == null || conversion.m_from == null || conversion.m_from.m_itemData?.m_shared == null)
                        continue;
                    string token = conversion.m_from.m_itemData.m_shared.m_name;
                    string prefab = conversion.m_from.gameObject.name;
                    if (!prefabOf.ContainsKey(token))
                    {
                        prefabOf[token] = prefab;
                        tokens.Add(token);
                    }
                    byPrefab[prefab] = token;
                }
                // The tokens already waiting in the smelter's queue.
                ZDO zdo = target.NView.GetZDO();
                // The queue stores prefab names under "item" plus an index. They are mapped back
                // to tokens through byPrefab, and prefabs that are not current conversions are
                // skipped. The count is capped at MaxUnits to bound the loop.
                int n = Math.Min(zdo.GetInt(ZDOVars.s_queued, 0), FillMath.MaxUnits);
                for (int i = 0; i < n; i++)
                {
                    if (byPrefab.TryGetValue(zdo.GetString("item" + i, ""), out string token))
                        queued.Add(token);
                }
                return tokens;
            }
            // Fuel slots accept a single token: the smelter's or fireplace's fuel item.
            ItemDrop fuel = target.Smelter != null ? target.Smelter.m_fuelItem : target.Fire?.m_fuelItem;
            if (fuel != null && fuel.m_itemData?.m_shared != null)
            {
                tokens.Add(fuel.m_itemData.m_shared.m_name);
                prefabOf[fuel.m_itemData.m_shared.m_name] = fuel.gameObject.name;
            }
            return tokens;
        }

        private static void OnReserved(Job job, GallanexLink.CraftReserveReply reply, GallanexLink.Status status)
        {
            // A reply for a job that has ended, been replaced or already been sent would leave a
            // reservation held, so it is cancelled here.
            if (_job != job || job.Sent)
            {
                if (reply != null)
                    Escrow.Cancel(reply.Id);
                return;
            }
            if (status == GallanexLink.Status.Ok && reply != null)
            {
                job.Ticket = reply.Id;
                // For example, an expiry of 30 s leaves 27 s to commit, and an expiry of 2 s
                // leaves 1 s.
                job.TicketDeadline = Time.unscaledTime + Math.Max(1f, reply.ExpiresSeconds - 3f);
            }
            else
            {
                // On any failure the reason goes into the notice and the fill continues from the
                // bag only.
                job.Note = ChestWhy(status);
                job.Plan.FromChests.Clear();
            }
            Send(job);
        }

        private static void Send(Job job)
        {
            Target target = job.Target;
            Player player = Player.m_localPlayer;
            // Time may have passed while the reservation was awaited, so the player and station
            // are checked again. Finish cancels any ticket.
            if (player == null || !target.NView.IsValid() || !Reachable(target))
            {
                Finish(job, target.Name + ": the station could not be reached - nothing was used");
                return;
            }
            List<Need> bagToSend;
            bool chestsFit = FillMath.Fit(job.Plan, Room(target), out bagToSend);
            // Chests that no longer fit the room re-read now are handed back at once instead of
            // waiting for Check.
            if (!chestsFit && job.Ticket != 0)
            {
                Escrow.Cancel(job.Ticket);
                job.Ticket = 0;
            }
            // Taken before any RPC, so every unit sent below is counted by Landed.
            job.Before = Reading(target);
            if (chestsFit)
            {
                foreach (Need need in job.Plan.FromChests)
                {
                    string prefab = job.PrefabOf.TryGetValue(need.Item, out string p) ? p : "";
                    // One RPC per unit. Chest units are always marked not cheated.
                    for (int i = 0; i < need.Amount; i++)
                        Rpc(target, prefab, false);
                    job.SentChests += need.Amount;
                }
                job.ChestsSent = new List<Need>(job.Plan.FromChests);
            }
            Inventory inventory = player.GetInventory();
            foreach (Need need in bagToSend)
            {
                string prefab = job.PrefabOf.TryGetValue(need.Item, out string p) ? p : "";
                // Units beyond the marks found are sent as not cheated.
                List<bool> cheated = CheatMarks(inventory, need.Item, need.Amount);
                for (int i = 0; i < need.Amount; i++)
                    Rpc(target, prefab, i < cheated.Count && cheated[i]);
                job.SentBag += need.Amount;
            }
            job.BagSent = bagToSend;
            job.SentAt = Time.unscaledTime;
            job.Sent = true;
            Link.LinkClient.Verbose($"[fill] {target.Name}: sent {job.SentChests} from chests and {job.SentBag} from the bag (owner here: {target.NView.IsOwner()}).");
            // Checked at once, and then on each Update until the job settles.
            Check(job);
        }

        private static void Rpc(Target target, string prefab, bool cheated)
        {
            if (target.Slot == Slot.Ore)
                target.NView.InvokeRPC("RPC_AddOre", prefab, cheated);
            else
                target.NView.InvokeRPC("RPC_AddFuel");
        }

        /// <summary>
        /// Walks the inventory in GetAllItems order and adds one mark per unit of each matching
        /// stack until units marks exist. Stacks below the game's world level are skipped.
        /// </summary>
        private static List<bool> CheatMarks(Inventory inventory, string item, int units)
        {
            List<bool> marks = new List<bool>(units);
            foreach (ItemDrop.ItemData data in inventory.GetAllItems())
            {
                if (marks.Count >= units)
                    break;
                if (data.m_shared.m_name != item || data.m_worldLevel < Game.m_worldLevel)
                    continue;
                for (int i = 0; i < data.m_stack && marks.Count < units; i++)
                    marks.Add(data.m_cheated);
            }
            return marks;
        }

        public static void Update()
        {
            Job job = _job;
            // A job still waiting on its reservation is left to OnReserved.
            if (job == null || !job.Sent)
                return;
            Check(job);
        }

        private static void Check(Job job)
        {
            Target target = job.Target;
            int sent = job.SentChests + job.SentBag;
            // Nothing was sent when the room filled before Send or when the chests were dropped
            // with an empty bag plan.
            if (sent == 0)
            {
                Finish(job, target.Name + ": " + (job.Note.Length > 0 ? "nothing added (" + job.Note + ")" : "already full"));
                return;
            }
            bool readable = target.NView != null && target.NView.IsValid();
            int landed = readable ? Landed(job) : 0;
            // Keeps waiting only while units are missing, the station is readable, the link is up
            // and ConfirmSeconds have not passed. For example, if 6 of 10 units show after 5 s,
            // the job settles with 6.
            if (landed < sent && readable && Link.LinkClient.Active && Time.unscaledTime - job.SentAt < ConfirmSeconds)
                return;
            FillMath.Settle(job.SentChests, job.SentBag, landed, out bool commitChests, out int removeFromBag);
            bool paid = false;
            if (job.Ticket != 0)
            {
                // A commit needs every chest unit to have arrived before the deadline. Otherwise
                // the reserved units are handed back.
                if (commitChests && Time.unscaledTime < job.TicketDeadline)
                {
                    Escrow.Commit(job.Ticket);
                    paid = true;
                }
                else
                    Escrow.Cancel(job.Ticket);
                job.Ticket = 0;
            }
            // May remove fewer units than Settle allows if items left the bag meanwhile. The
            // notice reports what was actually removed.
            int bagRemoved = RemoveFromBag(job.BagSent, removeFromBag);
            int chestsRemoved = paid ? job.SentChests : 0;
            List<(string name, int amount)> added = new List<(string, int)>();
            AddNames(added, paid ? job.ChestsSent : new List<Need>());
            AddNames(added, FillMath.FirstUnits(job.BagSent, bagRemoved));
            string text = FillMath.Added(target.Name, added, bagRemoved, chestsRemoved,
                readable && Room(target) == 0);
            if (landed < sent)
            {
                GallanexPlugin.Log.LogInfo($"[fill] {target.Name}: {Math.Max(0, landed)} of {sent} units showed up in time; paid for {chestsRemoved + bagRemoved} (chests {(paid ? "committed" : "handed back")}, {bagRemoved} from the bag).");
                text += landed <= 0
                    ? " - the station did not take them, nothing was used"
                    : " - only " + landed + " of " + sent + " arrived; nothing more was used";
            }
            else if (job.Note.Length > 0)
                text += " (" + job.Note + ")";
            Finish(job, text);
        }

        private static int Landed(Job job)
        {
            float now = Reading(job.Target);
            // Ore readings are whole queue counts, and fuel readings go through LandedFuel's
            // rounding.
            return job.Target.Slot == Slot.Ore
                ? FillMath.LandedOre((int)job.Before, (int)now)
                : FillMath.LandedFuel(job.Before, now);
        }

        private static int RemoveFromBag(List<Need> sent, int units)
        {
            Player player = Player.m_localPlayer;
            if (units <= 0 || player == null)
                return 0;
            Inventory inventory = player.GetInventory();
            int removed = 0;
            // Charges the first sent units in send order, removing only what is still in the bag,
            // and returns the count actually removed.
            foreach (Need need in FillMath.FirstUnits(sent, units))
            {
                int take = Math.Min(inventory.CountItems(need.Item), need.Amount);
                if (take > 0)
                {
                    inventory.RemoveItem(need.Item, take);
                    removed += take;
                }
                if (take < need.Amount)
                    GallanexPlugin.Log.LogInfo($"[fill] {need.Amount - take} {need.Item} had left the bag before the station confirmed them; they stay wherever they went.");
            }
            return removed;
        }

        private static void AddNames(List<(string name, int amount)> into, List<Need> needs)
        {
            foreach (Need need in needs)
            {
                string name = Localization.instance.Localize(need.Item);
                // Entries are merged by localized name, so chest and bag units of one item show as
                // one entry. For example, 6 from chests and 2 from the bag give +8.
                int at = into.FindIndex(e => e.name == name);
                if (at >= 0)
                    into[at] = (name, into[at].amount + need.Amount);
                else
                    into.Add((name, need.Amount));
            }
        }

        private static void Finish(Job job, string text)
        {
            if (job.Ticket != 0)
            {
                Escrow.Cancel(job.Ticket);
                job.Ticket = 0;
            }
            // A newer job that has replaced this one is left in place. The notice is shown either
            // way.
            if (_job == job)
                _job = null;
            Toast(text);
        }

        public static void OnLinkLost()
        {
            Job job = _job;
            if (job == null)
                return;
            // The ticket is forgotten without an Escrow call, so the chests of this job are never
            // paid. An unsent job is dropped, while a sent one is settled by Check, which no
            // longer waits because the link is inactive.
            job.Ticket = 0;
            if (!job.Sent)
                _job = null;
        }

        private static int Room(Target target)
        {
            ZDO zdo = target.NView.GetZDO();
            switch (target.Slot)
            {
                // Each slot reads its level from the station's ZDO and passes it to the matching
                // FillMath room rule.
                case Slot.Ore: return FillMath.OreRoom(zdo.GetInt(ZDOVars.s_queued, 0), target.Smelter.m_maxOre);
                case Slot.SmelterFuel: return FillMath.SmelterFuelRoom(zdo.GetFloat(ZDOVars.s_fuel, 0f), target.Smelter.m_maxFuel);
                default: return FillMath.FireplaceFuelRoom(zdo.GetFloat(ZDOVars.s_fuel, 0f), target.Fire.m_maxFuel);
            }
        }

        private static float Reading(Target target)
        {
            ZDO zdo = target.NView.GetZDO();
            return target.Slot == Slot.Ore ? zdo.GetInt(ZDOVars.s_queued, 0) : zdo.GetFloat(ZDOVars.s_fuel, 0f);
        }

        private static bool Reachable(Target target)
        {
            // A locally owned station is always reachable. For one owned elsewhere, the owner's
            // game must be keeping its stamp fresh, using the last-time stamp for fireplaces and
            // the start-time stamp for smelters.
            if (target.NView.IsOwner())
                return true;
            if (!target.NView.HasOwner() || ZNet.instance == null)
                return false;
            ZDO zdo = target.NView.GetZDO();
            bool fireplace = target.Fire != null;
            double age = fireplace ? FireStampMaxAge : SmelterStampMaxAge;
            return FillMath.OwnerTicking(zdo.GetLong(fireplace ? ZDOVars.s_lastTime : ZDOVars.s_startTime, 0L),
                ZNet.instance.GetTime().Ticks, age);
        }

        private static string Names(List<string> tokens)
        {
            List<string> names = new List<string>();
            foreach (string token in tokens)
            {
                names.Add(Localization.instance.Localize(token));
                if (names.Count == 3)
                    break;
            }
            // At most three localized names are joined with " / ", and "fuel" is used when no
            // token is known.
            return names.Count > 0 ? string.Join(" / ", names) : "fuel";
        }

        private static string ChestWhy(GallanexLink.Status status)
        {
            switch (status)
            {
                case GallanexLink.Status.Insufficient: return "the chests hold less than it looked";
                case GallanexLink.Status.Busy: return "a chest is open or busy";
                case GallanexLink.Status.Disabled: return "this server has taking from chests off";
                case GallanexLink.Status.RateLimited: return "the chests: slow down a moment";
                default: return "the chests did not answer";
            }
        }

        private static void Toast(string text)
        {
            Toasts.Show(text);
        }
    }
}
