// Stand-in for the two HarmonyX calls BepInEx's Harmony offers beyond Lib.Harmony: PatchAll(Type) and UnpatchSelf().
using System;
using HarmonyLib;

namespace BepInEx
{
    public static class HarmonyExtensions
    {
        /// <summary>Applies the patches of one annotated class.</summary>
        public static void PatchAll(this Harmony harmony, Type type)
        {
            harmony.CreateClassProcessor(type).Patch();
        }

        /// <summary>Removes every patch this Harmony id made.</summary>
        public static void UnpatchSelf(this Harmony harmony)
        {
            harmony.UnpatchAll(harmony.Id);
        }
    }
}
