/*
 * Registers a BepInEx plugin for ChronoArk.exe that applies its Harmony patches when the plugin
 * wakes and removes them when it is destroyed. The nested patch class changes the result of the
 * game's Misc.IsFemale.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace RALRARIA
{
    [BepInPlugin(GUID, GUID, version)]
    [BepInProcess("ChronoArk.exe")]
    public class Gallanex_CharacterModPlugin : BaseUnityPlugin
    {
        private void Awake()
        {
            // With no arguments, PatchAll scans this assembly for HarmonyPatch-marked classes,
            // which picks up the nested MiscPlugin.
            Gallanex_CharacterModPlugin.harmony.PatchAll();
        }

        private void OnDestroy()
        {
            if (Gallanex_CharacterModPlugin.harmony != null)
            {
                // UnpatchSelf removes only the patches registered under this Harmony instance's
                // ID.
                Gallanex_CharacterModPlugin.harmony.UnpatchSelf();
            }
        }

        private void Start()
        {
        }

        private void Update()
        {
        }

        private void FixedUpdate()
        {
        }

        public const string GUID = "Gallanex_CharacterMod";
        public const string version = "1.0.0";
        /// <summary>
        /// The Harmony ID reuses GUID, so it is the same ID that UnpatchSelf later uses to remove
        /// these patches.
        /// </summary>
        private static readonly Harmony harmony = new Harmony(GUID);
        public static Dictionary<string, Texture2D> texDict;
        public static string RubyKey = "Gallanex";
        public static int count = -1;

        [HarmonyPatch(typeof(Misc))]
        private class MiscPlugin
        {
            /// <summary>
            /// Harmony fills the Key argument by name, so it must match the original IsFemale
            /// parameter's name.
            /// </summary>
            [HarmonyPatch("IsFemale")]
            [HarmonyPostfix]
            private static void IsFemale_Postfix(ref bool __result, string Key)
            {
                if (Key == "Gallanex")
                {
                    // Runs after the game's IsFemale, so only the Key "Gallanex" is forced to true;
                    // every other key keeps the game's own answer.
                    __result = true;
                }
            }
        }
    }
}
