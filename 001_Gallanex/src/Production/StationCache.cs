/*
 * Holds the last status the server sent for each station id and decides when to ask again. Put is
 * the single writer, used by replies here, by the panel and by the key controls. Refresh, called
 * from the hover line, sends a single-id query. It records on the entry when the next ask may go
 * out: soon while waiting, later after a failure, and much later when the server does not list the
 * id.
 */
using System.Collections.Generic;
using Gallanex.Link;
using GallanexLink;
using UnityEngine;

namespace Gallanex.Production
{
    //
    // What the server said about each station we have looked at.
    //
    // This is a cache: an up-to-date view, not the only copy. The server's data entry is the
    // truth. Entries are keyed by station id.
    //
    internal static class StationCache
    {
        private const float FreshSeconds = 3f;
        // How soon to ask again while no reply has come back yet.
        private const float RetrySeconds = 1.5f;
        // How long to wait after a failed reply.
        private const float BackoffSeconds = 5f;
        // An id the server did not return is not asked about again for a while: the crosshair
        // lands on it constantly and the answer does not change next frame.
        private const float NotTrackedSeconds = 30f;
        /// <summary>
        /// Adding a new id once this many entries exist clears the whole cache rather than evicting
        /// one.
        /// </summary>
        private const int MaxEntries = 2048;

        private static readonly Dictionary<ZdoRef, Entry> Entries = new Dictionary<ZdoRef, Entry>();

        private sealed class Entry
        {
            public StationStatus Status;
            public bool NotTracked;
            /// <summary>
            /// Starting at -999 makes a new entry count as stale and due at once.
            /// </summary>
            public float FetchedAt = -999;
            public float NextAsk = -999;
        }

        public static StationStatus Get(ZdoRef id)
        {
            Entry e;
            return Entries.TryGetValue(id, out e) ? e.Status : null;
        }

        // Told there is nothing of the kind there once already.
        public static bool IsNotTracked(ZdoRef id)
        {
            Entry e;
            return Entries.TryGetValue(id, out e) && e.NotTracked;
        }

        public static void Clear()
        {
            Entries.Clear();
        }

        public static void Put(StationStatus status)
        {
            // Only a new id can trigger the clear; updating a known id never does.
            if (Entries.Count >= MaxEntries && !Entries.ContainsKey(status.Id))
                Entries.Clear();

            Entry e;
            if (!Entries.TryGetValue(status.Id, out e))
            {
                e = new Entry();
                Entries[status.Id] = e;
            }
            e.Status = status;
            e.FetchedAt = Time.unscaledTime;
            // A status arriving clears any earlier not-tracked mark.
            e.NotTracked = false;
        }

        // Called while a station is hovered. Cheap to over-call: the
        // cache holds it for a few seconds and a second caller asks nothing.
        public static void Refresh(ZdoRef id)
        {
            if (!LinkClient.Has(Feature.Production)) return;
            float now = Time.unscaledTime;

            Entry e;
            // The entry is created before any reply so that its NextAsk can hold off the repeated
            // hover calls.
            if (!Entries.TryGetValue(id, out e))
            {
                e = new Entry();
                Entries[id] = e;
            }
            // Example: asked at t=10 with the reply at 10.2. Hovering at 11.6 passes NextAsk, but
            // the status is only 1.4 s old, under three, so nothing is sent until 13.2.
            if (now < e.NextAsk) return;
            if (e.Status != null
                && now - e.FetchedAt < FreshSeconds)
                return;

            // Stamp the attempt BEFORE sending, and retry quickly while nothing has
            // come back yet.
            e.NextAsk = now + RetrySeconds;
            var req = new QueryStationsReq { Mode = (byte)StationSelect.Ids };
            req.Ids.Add(id);
            bool sent = LinkClient.Request(
                Op.QueryStations,
                req.Write,
                (status, body) =>
                {
                    if (status != Status.Ok || body == null)
                    {
                        // Back off a little instead of trying again on the spot.
                        e.NextAsk = Time.unscaledTime + BackoffSeconds;
                        return;
                    }
                    bool found = false;
                    foreach (var s in StationStatus.ReadList(body))
                    {
                        Put(s);
                        // Every returned status is stored, but only the asked id decides whether
                        // it was found.
                        if (s.Id == id) found = true;
                    }
                    // Asked, and not on the list: held back far longer than a failed reply.
                    if (!found)
                    {
                        e.NotTracked = true;
                        e.NextAsk = Time.unscaledTime + NotTrackedSeconds;
                    }
                },
                null);
            // Nothing went out, so another try is allowed in half a second instead of after the
            // retry delay.
            if (!sent) e.NextAsk = now + 0.5f;
        }
    }
}
