/*
 * Holds shared crafting-menu state. Two MenuScope counters tell whether the recipe list or the
 * piece icons are being built in the current frame, and a one-shot note marks one recipe to be
 * taken from chests. MenuMath decides whether a recipe the bag cannot cover is shown as coverable
 * by the chests.
 */
using System;
using System.Collections.Generic;
using Gallanex.Production;

namespace Gallanex.Crafting
{
    /// <summary>What the game's crafting menu is showing right now.</summary>
    internal static class MenuView
    {
        internal static readonly MenuScope RecipeList = new MenuScope();

        internal static readonly MenuScope PieceIcons = new MenuScope();

        internal static void NoteFromChests(Recipe recipe)
        {
            _fromChests = recipe;
        }

        internal static bool TakeFromChests(Recipe recipe)
        {
            // The note is cleared whether or not it matches, so it can never carry over to a later
            // craft.
            bool matched = _fromChests != null && ReferenceEquals(_fromChests, recipe);
            _fromChests = null;
            return matched;
        }

        internal static void ForgetNote()
        {
            _fromChests = null;
        }

        private static Recipe _fromChests;
    }

    /// <summary>Counts how many scopes are open within one frame.</summary>
    internal sealed class MenuScope
    {
        public void Enter(int frame)
        {
            // The first Enter of a new frame resets the depth, so an Exit missed in an earlier
            // frame cannot keep the scope open.
            if (_frame != frame)
            {
                _frame = frame;
                _depth = 0;
            }
            _depth++;
        }

        public void Exit()
        {
            if (_depth > 0)
                _depth--;
        }

        public bool Open(int frame)
        {
            return _depth > 0 && _frame == frame;
        }

        /// <summary>
        /// Starts at int.MinValue so the first Enter always resets the depth.
        /// </summary>
        private int _frame = int.MinValue;
        private int _depth;
    }

    internal static class MenuMath
    {
        public const int MaxAmount = 65535;

        /// <summary>A recipe is shown when the bag lacks something, the missing kinds are no more than
        /// <c>maxLines</c>, and each is stackable, within the amount limit and held in enough by the
        /// chests.</summary>
        public static bool Shows(IEnumerable<Need> required, Func<string, int> bag, Func<string, int> chests,
            Func<string, bool> stackable, int maxLines)
        {
            // Shortfall gives what the bag lacks for each item. A recipe the bag already covers,
            // or one with too many missing kinds, is not shown.
            List<Need> missing = EscrowMath.Shortfall(required, bag);
            if (missing.Count == 0 || missing.Count > maxLines)
                return false;
            foreach (Need need in missing)
            {
                // A single missing item that is too large, not stackable or short in the chests
                // hides the whole recipe.
                if (need.Amount > MaxAmount || !stackable(need.Item) || chests(need.Item) < need.Amount)
                    return false;
            }
            return true;
        }
    }
}
