/*
 * Collects ground items this client owns that spawned within about two seconds of now, through
 * Note. Update then sends their ids to the server in batches of up to 16, at most one request
 * every quarter second. Both steps require Live: the link offers vacuum cooperation, VacuumNudge
 * is on, and the server's vacuum flags include Nudge. When Live turns false, Update empties the
 * queue.
 */
using System;
using System.Collections.Generic;
using Gallanex.Link;
using GallanexLink;
using UnityEngine;

namespace Gallanex.Vacuum
{
    /// <summary>
    /// Tells the server about ground items this client has just created, so the vacuum looks at them at once.
    /// At most one message per BatchSeconds.
    /// </summary>
    internal static class Nudge
    {
        private const float BatchSeconds = 0.25f;
        /// <summary>
        /// When the queue is full, newly noted items are dropped rather than deferred.
        /// </summary>
        private const int MaxPending = 64;
        /// <summary>
        /// Items whose spawn time differs from server time by more than this many seconds, in
        /// either direction, are ignored.
        /// </summary>
        private const double NewForSeconds = 2d;

        private static readonly List<ZDOID> Pending = new List<ZDOID>();
        private static float _nextSend;

        private static bool Live()
        {
            return LinkClient.Has(Feature.VacuumCoop) && GallanexConfig.VacuumNudge.Value && (VacuumFeedback.ServerFlags & VacuumFlag.Nudge) != 0;
        }

        public static void Clear()
        {
            Pending.Clear();
        }

        /// <summary>Queues a freshly spawned item this client owns.</summary>
        public static void Note(ItemDrop drop)
        {
            if (!Live() || drop.IsPiece())
            {
                return;
            }
            ZNetView nview = drop.m_nview;
            if (nview == null || !nview.IsValid() || !nview.IsOwner() || ZNet.instance == null)
            {
                return;
            }
            ZDO zdo = nview.GetZDO();
            // The spawn time is stored as DateTime ticks. A value of 0 or less means there is
            // none, and the item is skipped.
            long spawnTime = zdo.GetLong(ZDOVars.s_spawnTime, 0L);
            if (spawnTime <= 0L)
            {
                return;
            }
            // The age is measured against server time. A stack spawned 1.5 s ago has age 1.5 and
            // passes; one 5 s old, such as a stack loaded with the world, is skipped. The negative
            // bound lets a spawn time up to 2 s ahead of server time through.
            double age = (ZNet.instance.GetTime() - new DateTime(spawnTime)).TotalSeconds;
            if (age < -NewForSeconds || age > NewForSeconds)
            {
                return;
            }
            if (Pending.Count < MaxPending && !Pending.Contains(zdo.m_uid))
            {
                Pending.Add(zdo.m_uid);
            }
        }

        public static void Update()
        {
            if (Pending.Count == 0)
            {
                return;
            }
            if (!Live())
            {
                Pending.Clear();
                return;
            }
            float now = Time.unscaledTime;
            if (now < _nextSend || !LinkClient.CanRequest())
            {
                return;
            }
            VacuumNudgeReq req = new VacuumNudgeReq();
            int taken = 0;
            // Scans from the front until 16 ids are gathered. Ids whose ZDO is gone, or no longer
            // owned here, are still counted in taken and discarded. With 20 queued and 4 of them
            // lost, 16 are sent and the queue empties.
            while (taken < Pending.Count && req.Ids.Count < VacuumNudgeReq.MaxIds)
            {
                ZDOID id = Pending[taken++];
                ZDO zdo = ZDOMan.instance != null ? ZDOMan.instance.GetZDO(id) : null;
                if (zdo != null && zdo.IsOwner())
                {
                    req.Ids.Add(new ZdoRef(id.UserID, id.ID));
                }
            }
            Pending.RemoveRange(0, taken);
            if (req.Ids.Count == 0)
            {
                return;
            }
            // The wait starts only when something is sent, so a batch that filtered down to
            // nothing does not delay the next one.
            _nextSend = now + BatchSeconds;
            int sent = req.Ids.Count;
            LinkClient.Request(Op.VacuumNudge, req.Write, (Status status, LinkReader body) =>
            {
                // The reply is only logged. A failed request is not retried, because its ids have
                // already left the queue.
                if (status == Status.Ok && body != null)
                {
                    LinkClient.Verbose($"nudged {sent} item(s); the server took {VacuumNudgeReply.Read(body).Accepted}");
                }
            }, null);
        }
    }
}
