/*
 * Shows a short on-screen note when the server reports items that someone else's vacuum moved into
 * chests. OnMoved first checks that co-op is offered, that the player wants toasts and that the
 * server's flags allow them. It then limits toasts to one per half second and builds the text
 * through VacuumText, passing the game's own localisation for item and chest names.
 */
using System.Collections.Generic;
using GallanexLink;
using Gallanex.Link;
using UnityEngine;

namespace Gallanex.Vacuum
{
    /// <summary>
    /// Turns the server's accounting of someone else's vacuum into words.
    /// </summary>
    internal static class VacuumFeedback
    {
        /// <summary>Toasts are spaced so two in a row do not read as one.</summary>
        private const float MinGapSeconds = 0.5f;

        /// <summary>
        /// The server's flags, re-read only when the agreed bag changes underneath us rather than once
        /// a frame.
        /// </summary>
        private static ParamBag _flagsFor;
        /// <summary>
        /// The cached value for _flagsFor; the two are updated together in ServerFlags.
        /// </summary>
        private static VacuumFlag _flags;

        /// <summary>What the server offers. Zero when it offers nothing.</summary>
        public static VacuumFlag ServerFlags
        {
            get
            {
                var bag = LinkClient.Params;
                // The flags are re-read only when the link hands over a different bag object. A
                // missing flag value reads as 0, which leaves every flag off.
                if (!ReferenceEquals(bag, _flagsFor))
                {
                    _flagsFor = bag;
                    _flags = (VacuumFlag)bag.GetU16(ParamKey.VacuumFlags, 0);
                }
                return _flags;
            }
        }

        public static void OnMoved(List<VacuumMovedEntry> moved)
        {
            if (!LinkClient.Has(Feature.VacuumCoop)) return;
            if (!GallanexConfig.VacuumToasts.Value) return;
            if ((ServerFlags & VacuumFlag.Toasts) == 0) return;
            float now = Time.unscaledTime;
            // A batch arriving inside the gap is dropped, not queued, so those moved items are
            // never announced.
            if (now - _lastToast < MinGapSeconds) return;
            string line = VacuumText.Toast(moved, ItemName, ChestName);
            // A batch of only zero amounts gives an empty line, so nothing is shown and the gap
            // timer is not restarted.
            if (line.Length == 0) return;
            _lastToast = now;
            Toasts.Show("Vacuum: " + line);
        }

        /// <summary>
        /// Starts far in the past so the first toast is never held back by the gap.
        /// </summary>
        private static float _lastToast = -999f;

        /// <summary>
        /// Token to current language, the game's own lookup.
        /// </summary>
        private static string ItemName(string token)
        {
            return Localization.instance.Localize(token);
        }

        /// <summary>
        /// The chest prefab's own container name in the current language, or a plain word when the
        /// prefab, its container or its name is missing.
        /// </summary>
        private static string ChestName(int prefabHash)
        {
            GameObject prefab = ZNetScene.instance != null ? ZNetScene.instance.GetPrefab(prefabHash) : null;
            Container container = prefab != null ? prefab.GetComponent<Container>() : null;
            if (container == null || string.IsNullOrEmpty(container.m_name)) return "a chest";
            return Localization.instance.Localize(container.m_name);
        }
    }
}
