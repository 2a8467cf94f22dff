/*
 * Holds a single pending deadline for a save: Request sets it, Due reports when it has passed, and
 * Done clears it and starts the gap. Every time comes from the caller, so the class keeps no clock
 * of its own.
 */
using System;

namespace Gallanex.Crafting
{
    /// <summary>Two clocks over one save: a settle time behind changes, and a minimum gap
    /// between writes, so a burst of changes costs one save.</summary>
    internal sealed class SaveSchedule
    {
        private readonly float _settleSeconds;

        private readonly float _minGapSeconds;

        /// <summary>
        /// -1 marks that no save is pending, so the times passed in must be non-negative for this
        /// marker to stay distinct from a real deadline.
        /// </summary>
        private float _due = -1f;

        /// <summary>
        /// Set far in the past so that the first request is limited only by the settle time.
        /// </summary>
        private float _lastSave = -1e9f;

        public SaveSchedule(float settleSeconds, float minGapSeconds)
        {
            _settleSeconds = settleSeconds;
            _minGapSeconds = minGapSeconds;
        }

        public bool Pending
        {
            get { return _due >= 0f; }
        }

        /// <summary>Keeps the first request of a burst; later ones are ignored while a save
        /// is pending, so they cannot keep moving the deadline forward.</summary>
        public void Request(float now)
        {
            if (_due >= 0f)
            {
                return;
            }
            // With a settle of 3 and a gap of 20, and the last save at 100, a request at 105 is
            // due at max(108, 120) = 120. A request at 200 is due at 203.
            _due = Math.Max(now + _settleSeconds, _lastSave + _minGapSeconds);
        }

        public bool Due(float now)
        {
            return _due >= 0f && now >= _due;
        }

        public void Done(float now)
        {
            // Marking the save done both clears the pending deadline and starts the minimum gap
            // from now.
            _lastSave = now;
            _due = -1f;
        }
    }
}
