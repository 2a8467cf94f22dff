// Stand-in Wonderland, station part: the fireplaces, smelters and kilns this server auto-supplies, kept
// as its own state (id, prefab, kind, position, switches, last note), and the three station requests
// answered from it: QueryStations (by id, or every station within a radius of the asking player),
// SetStationPrefs (one station's switches, within StationRange of the player) and SetStationsInArea
// (switch off or on every station, or every kiln, within a radius capped by AreaRadiusMax). Every change
// is pushed to the welcomed clients as StationChanged.
using System;
using System.Collections.Generic;
using GallanexLink;
using UnityEngine;

namespace Wonderland
{
    public sealed partial class WonderlandServer
    {
        /// <summary>The prefabs this server feeds, and what kind of station each is.</summary>
        public static readonly Dictionary<string, StationKind> StationPrefabs = new Dictionary<string, StationKind>
        {
            { "fire_pit", StationKind.Fireplace },
            { "bonfire", StationKind.Fireplace },
            { "hearth", StationKind.Fireplace },
            { "smelter", StationKind.Smelter },
            { "blastfurnace", StationKind.Smelter },
            { "charcoal_kiln", StationKind.Kiln },
        };

        private sealed class Station
        {
            public StationStatus Status;
            public Vector3 Position;
            /// <summary>Server time of the last note; below zero when nothing was ever noted.</summary>
            public float NotedAt = -1f;
        }

        private readonly Dictionary<ZdoRef, Station> _stations = new Dictionary<ZdoRef, Station>();

        /// <summary>Starts tracking a station the world holds, auto-supply on; false for a prefab this
        /// server does not feed.</summary>
        public bool AddStation(ZDO zdo, string prefab, Vector3 position)
        {
            if (!StationPrefabs.TryGetValue(prefab, out StationKind kind)) return false;
            ZdoRef id = RefOf(zdo);
            _stations[id] = new Station
            {
                Status = new StationStatus { Id = id, Kind = kind, Prefab = prefab, X = position.x, Y = position.y, Z = position.z },
                Position = position,
            };
            Apply(_stations[id], StationFlags.All, StationFlags.All);
            return true;
        }

        /// <summary>Notes why a station is as it is (a StationReason name: Fed, Full, NoInputSource...),
        /// as the server's feeding round does, and pushes the change.</summary>
        public void NoteStation(ZDO zdo, string reason)
        {
            if (!_stations.TryGetValue(RefOf(zdo), out Station station)) return;
            station.Status.Reason = (StationReason)Enum.Parse(typeof(StationReason), reason, true);
            station.NotedAt = _now;
            PushStation(station);
        }

        private Status QueryStations(long peer, LinkReader request, LinkWriter reply)
        {
            QueryStationsReq req = QueryStationsReq.Read(request);
            List<StationStatus> found = new List<StationStatus>();
            if (req.Mode == (byte)StationSelect.Ids)
            {
                foreach (ZdoRef id in req.Ids)
                {
                    if (_stations.TryGetValue(id, out Station s)) found.Add(Snapshot(s));
                }
            }
            else if (req.Mode == (byte)StationSelect.InArea)
            {
                foreach (Station s in Near(peer, AreaRadius(req.Radius), null)) found.Add(Snapshot(s));
            }
            else return Status.BadRequest;
            StationStatus.WriteList(reply, found);
            return Status.Ok;
        }

        private Status SetStationPrefs(long peer, LinkReader request, LinkWriter reply)
        {
            SetStationPrefsReq req = SetStationPrefsReq.Read(request);
            if (!_stations.TryGetValue(req.Id, out Station station)) return Status.NotFound;
            if (Vector3.Distance(PeerPos(peer), station.Position) > Params.GetF32(ParamKey.StationRange, 12f) + 1f) return Status.OutOfRange;
            StationFlags values = req.Toggle ? ~station.Status.Flags : req.Values;
            if (Apply(station, req.Mask, values)) PushStation(station);
            StationStatus.WriteList(reply, new[] { Snapshot(station) });
            return Status.Ok;
        }

        private Status SetStationsInArea(long peer, LinkReader request, LinkWriter reply)
        {
            SetStationsInAreaReq req = SetStationsInAreaReq.Read(request);
            bool kilns = req.Action == AreaAction.KilnsOff || req.Action == AreaAction.KilnsOn;
            bool on = req.Action == AreaAction.AllOn || req.Action == AreaAction.KilnsOn;
            if (!kilns && !on && req.Action != AreaAction.AllOff) return Status.BadRequest;
            List<StationStatus> changed = new List<StationStatus>();
            // Off touches only the station switch, so the halves stay as the player chose them; on
            // sets every half back to automatic.
            foreach (Station s in Near(peer, AreaRadius(req.Radius), kilns ? StationKind.Kiln : (StationKind?)null))
            {
                if (!Apply(s, on ? StationFlags.All : StationFlags.Enabled, on ? StationFlags.All : StationFlags.None)) continue;
                PushStation(s);
                changed.Add(Snapshot(s));
            }
            StationStatus.WriteList(reply, changed);
            return Status.Ok;
        }

        /// <summary>Sets the Mask bits to Values, keeping only the halves the station has; true when
        /// something changed.</summary>
        private static bool Apply(Station station, StationFlags mask, StationFlags values)
        {
            StationStatus s = station.Status;
            StationFlags has = StationFlags.Enabled
                | (s.Kind != StationKind.Kiln ? StationFlags.FuelOn : 0)
                | (s.Kind != StationKind.Fireplace ? StationFlags.OreOn : 0);
            StationFlags before = s.Flags;
            s.Flags = ((before & ~mask) | (values & mask)) & has;
            return s.Flags != before;
        }

        private float AreaRadius(float asked) => Math.Min(asked, Params.GetF32(ParamKey.AreaRadiusMax, 32f));

        /// <summary>The stations within radius of the peer's player, nearest first.</summary>
        private List<Station> Near(long peer, float radius, StationKind? kind)
        {
            Vector3 at = PeerPos(peer);
            List<Station> near = new List<Station>();
            foreach (Station s in _stations.Values)
            {
                if ((kind == null || s.Status.Kind == kind) && Vector3.Distance(at, s.Position) <= radius) near.Add(s);
            }
            near.Sort((a, b) => Vector3.Distance(at, a.Position).CompareTo(Vector3.Distance(at, b.Position)));
            return near;
        }

        private StationStatus Snapshot(Station station)
        {
            StationStatus s = station.Status;
            s.NoteAgeSeconds = station.NotedAt < 0f ? ushort.MaxValue : (ushort)Math.Min(ushort.MaxValue - 1, _now - station.NotedAt);
            return s;
        }

        private void PushStation(Station station) => Push(PushEvent.StationChanged, Snapshot(station).Write);
    }
}
