/*
 * Answers another player's vacuum when it asks for items this client owns. OnOffers runs once per
 * batch of offers, Answer gathers the facts for each offer from the live world, and
 * ReleaseRules.Decide turns those facts into a reason. When the reason is None, Answer hands the
 * object's ownership to the server peer. Every offer gets exactly one answer entry, released or
 * not, and all entries go back in one request in the offers' order. A failure while answering one
 * offer gives a Busy refusal for that offer only, so the rest of the batch is still answered.
 */
using GallanexLink;
using Gallanex.Link;
using UnityEngine;

namespace Gallanex.Vacuum
{
    /// <summary>
    /// The owner's half of the hand-off: a stranger's vacuum names items it wants, and the owner
    /// decides. The rules themselves live in <see cref="ReleaseRules"/> where they can be tested without a
    /// game; this class only gathers the facts, applies the answer, and sends it.
    /// </summary>
    internal static class ReleaseResponder
    {
        /// <summary>
        /// Whether the co-op is on: a server that offers it, and the player has not switched it off.
        /// </summary>
        public static bool Live()
        {
            return LinkClient.Has(Feature.VacuumCoop) && GallanexConfig.VacuumCooperation.Value;
        }

        /// <summary>
        /// Answer every offer in one message, in the order the offers arrived. Batching keeps this to one
        /// round trip per batch of offers whatever the radius contains.
        /// </summary>
        public static void OnOffers(System.Collections.Generic.List<ReleaseOfferEntry> offers)
        {
            // An empty batch, or co-op being off, sends nothing at all, not even an empty answer.
            if (!Live() || offers.Count == 0) return;
            // When no request can be made, the whole batch goes unanswered rather than partly
            // answered, and the offers are not kept for later.
            if (!LinkClient.CanRequest())
            {
                LinkClient.Verbose(string.Format("ignored {0} release offer(s): no room to answer", offers.Count));
                return;
            }
            var answers = new System.Collections.Generic.List<ReleaseAnswerEntry>(offers.Count);
            // Counted only for the log line written after sending.
            int released = 0;
            foreach (var offer in offers)
            {
                var answer = Answer(offer);
                answers.Add(answer);
                if (answer.Released) released++;
            }
            // Request returns whether the request went out, and the log line is written only then.
            // The response callback only logs a non-OK status and undoes nothing locally, because
            // Answer has already handed over ownership.
            if (LinkClient.Request(Op.ReleaseAnswer, w => ReleaseAnswerEntry.WriteList(w, answers),
                    (status, body) =>
                    {
                        if (status != Status.Ok)
                            LinkClient.Verbose("the server answered our release answer with " + status);
                    }))
                LinkClient.Verbose(string.Format("answered {0} release offer(s): {1} released, {2} kept",
                    answers.Count, released, answers.Count - released));
        }

        /// <summary>
        /// Decide one offer. The facts are gathered first and the decision is then made by
        /// <see cref="ReleaseRules.Decide"/>, so the decision has no game in it; everything here is a
        /// lookup and the one transfer.
        /// </summary>
        private static ReleaseAnswerEntry Answer(ReleaseOfferEntry offer)
        {
            // Starts as a Busy refusal, so every early return and the catch below refuse with Busy
            // unless a rule supplies another reason.
            var answer = new ReleaseAnswerEntry
            {
                OfferId = offer.OfferId,
                Id = offer.Id,
                Released = false,
                Reason = ReleaseReason.Busy
            };
            try
            {
                ZDOMan man = ZDOMan.instance;
                ZNetScene scene = ZNetScene.instance;
                ZNetPeer server = ZNet.instance != null ? ZNet.instance.GetServerPeer() : null;
                // Without the object manager, the scene or a server peer, there is nowhere to hand
                // the item to.
                if (man == null || scene == null || server == null) return answer;

                // The offer's id is rebuilt as the game's object id from its User and Id parts.
                ZDOID zid = new ZDOID(offer.Id.User, offer.Id.Id);
                ZDO zdo = man.GetZDO(zid);
                bool zdoExists = zdo != null;
                bool isOwner = zdoExists && zdo.IsOwner();
                GameObject go = zdoExists ? scene.FindInstance(zdo.m_uid) : null;
                ItemDrop item = go != null ? go.GetComponent<ItemDrop>() : null;
                Player player = Player.m_localPlayer;

                // Not having a player, not being linked and not having the item loaded are all reasons
                // not to give it up yet, as are a dead or teleporting player.
                bool canJudge = LinkClient.Active && player != null && item != null
                    && !player.IsDead() && !player.IsTeleporting();
                // These defaults stand when canJudge is false, and Decide returns Busy before
                // reading any of them.
                bool autoPickupEligible = false;
                bool pickupPending = false;
                float distance = float.MaxValue;
                float range = 2f;
                if (canJudge)
                {
                    // The vacuum's own outer test, copied. The range is read from our own player.
                    range = player.m_autoPickupRange;
                    autoPickupEligible = item.m_autoPickup
                                         && !item.IsPiece()
                                         && !player.HaveUniqueKey(item.m_itemData.m_shared.m_name);
                    // A pending PickupUpdate invoke on the item means the game is already pulling
                    // it in for this player.
                    pickupPending = item.IsInvoking("PickupUpdate");
                    // Measured from one unit above the player's transform position, not from the
                    // position itself.
                    distance = Vector3.Distance(item.transform.position, player.transform.position + Vector3.up);
                }

                // Decide sees only plain values, and any reason other than None goes back as the
                // refusal.
                var verdict = ReleaseRules.Decide(new ReleaseFacts(
                    zdoExists, isOwner, canJudge, autoPickupEligible, pickupPending, distance, range));
                if (verdict != ReleaseReason.None)
                {
                    answer.Reason = verdict;
                    return answer;
                }

                // Ownership goes to the server peer, and the object is pushed to it at once.
                long serverUid = server.m_uid;
                // The revisions below are read after SetOwner and the push, so they are the
                // object's values at the moment of release.
                zdo.SetOwner(serverUid);
                man.ForceSendZDO(serverUid, zdo.m_uid);

                answer.OwnerRevision = zdo.OwnerRevision;
                answer.DataRevision = zdo.DataRevision;
                answer.Reason = ReleaseReason.None;
                answer.Released = true;
                return answer;
            }
            catch (System.Exception ex)
            {
                // A failed transfer must never take the game out of a vacuum step.
                GallanexPlugin.Instance.Report("vacuum release", ex);
                return answer;
            }
        }
    }

    /// <summary>
    /// A plain snapshot of one offer, built by Answer and read only by ReleaseRules.Decide. When
    /// CanJudge is false, the remaining fields hold false, float.MaxValue and 2 and are never read.
    /// </summary>
    internal readonly struct ReleaseFacts
    {
        /// <summary>The ZDO is still in this world.</summary>
        public readonly bool ZdoExists;
        /// <summary>We are its owner.</summary>
        public readonly bool IsOwner;
        /// <summary>We are linked, our player and the item exist and the player is neither dead nor teleporting.</summary>
        public readonly bool CanJudge;
        /// <summary>
        /// The item passes the game's vacuum entry test for our player; this only matters together
        /// with the distance check.
        /// </summary>
        public readonly bool AutoPickupEligible;
        /// <summary>The game itself has decided to pick this item up.</summary>
        public readonly bool PickupPending;
        /// <summary>
        /// Metres from the item to a point one unit above our player, or float.MaxValue when the
        /// facts could not be gathered.
        /// </summary>
        public readonly float DistanceToPlayer;
        /// <summary>Our own vacuum's radius, read from the game rather than copied.</summary>
        public readonly float AutoPickupRange;

        public ReleaseFacts(bool zdoExists, bool isOwner, bool canJudge, bool autoPickupEligible,
            bool pickupPending, float distanceToPlayer, float autoPickupRange)
        {
            ZdoExists = zdoExists;
            IsOwner = isOwner;
            CanJudge = canJudge;
            AutoPickupEligible = autoPickupEligible;
            PickupPending = pickupPending;
            DistanceToPlayer = distanceToPlayer;
            AutoPickupRange = autoPickupRange;
        }
    }

    /// <summary>
    /// The refusal tests, in the order they are tried and with no game objects in them, so they can run
    /// in a plain test project. The first test that refuses gives the reason.
    /// </summary>
    internal static class ReleaseRules
    {
        /// <summary>
        /// Metres of extra margin beyond our own vacuum's radius.
        /// </summary>
        public const float ColliderMarginMetres = 0.75f;

        /// <summary>
        /// Order matters: Gone, then NotOwner, then Busy, and only then the two player claims. A
        /// pending pickup refuses whatever the distance, even for an item that is not eligible.
        /// Example: a range of 2 gives a cutoff of 2.75, so an eligible item at 2.6 is refused as
        /// PlayerOnIt and one at 3 is released.
        /// </summary>
        public static ReleaseReason Decide(ReleaseFacts f)
        {
            if (!f.ZdoExists) return ReleaseReason.Gone;
            if (!f.IsOwner) return ReleaseReason.NotOwner;
            if (!f.CanJudge) return ReleaseReason.Busy;
            if (f.PickupPending) return ReleaseReason.PlayerOnIt;
            if (f.AutoPickupEligible && f.DistanceToPlayer <= f.AutoPickupRange + ColliderMarginMetres)
                return ReleaseReason.PlayerOnIt;
            return ReleaseReason.None;
        }
    }
}
