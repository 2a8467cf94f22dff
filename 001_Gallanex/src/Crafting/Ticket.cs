/*
 * Holds the client's record of one server reservation: its id, deadline, the requirement array
 * with the quality and multiplier it was asked for, the amounts held per item name, and the owner
 * that settles it. Settled stops it from being committed or cancelled twice.
 */
using System.Collections.Generic;
using Gallanex.Link;
using UnityEngine;
using GallanexLink;

namespace Gallanex.Crafting
{
    // One chests-covered reservation: the materials the server holds for one
    // owner, with nothing of the build or the craft consumed yet.
    internal sealed class Ticket
    {
        public uint Id;
        public CraftPurpose Purpose;
        /// <summary>
        /// Compared against Time.unscaledTime by the craft session.
        /// </summary>
        public float Deadline;
        public float Lifetime;
        public Piece.Requirement[] Source;   // recipe or pieces resources, by reference
        public int Quality;                  // CraftMath.Quality at the press; 1 for a build
        public int Multiplier;               // pieces or multiplier; 1 for a build
        public ITicketOwner Owner;
        /// <summary>
        /// Amounts held per item name, the same names ChestStock counts with.
        /// </summary>
        public Dictionary<string, int> Held = new Dictionary<string, int>();
        public string Key = "";
        public bool Settled;
    }
}
