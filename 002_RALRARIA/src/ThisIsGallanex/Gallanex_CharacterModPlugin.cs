/*
 * A BepInEx plugin for ChronoArk.exe that uses Harmony to change game behaviour while it is
 * loaded. One static Harmony instance, created under the plugin GUID, applies every patch class in
 * this assembly in Awake and removes those patches in OnDestroy. The only patch shown makes
 * Misc.IsFemale report true for the key "Gallanex".
 */
using System.Collections.Generic;
using BepInEx;
using GameDataEditor;
using HarmonyLib;
using UnityEngine;

namespace ThisIsGallanex
{
    [BepInPlugin(GUID, GUID, version)]
    [BepInProcess("ChronoArk.exe")]
    public class Gallanex_CharacterModPlugin : BaseUnityPlugin
    {
        private void Awake()
        {
            // PatchAll with no argument scans this assembly for HarmonyPatch classes, so the
            // nested MiscPlugin postfix takes effect here.
            Gallanex_CharacterModPlugin.harmony.PatchAll();
        }

        private void OnDestroy()
        {
            if (Gallanex_CharacterModPlugin.harmony != null)
            {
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
        /// The instance is static and built from the GUID, so UnpatchSelf removes only the patches
        /// made under this ID and leaves other mods' patches in place.
        /// </summary>
        private static readonly Harmony harmony = new Harmony(GUID);

        public static Dictionary<string, Texture2D> texDict;
        public static string RubyKey = "Gallanex";
        public static int count = -1;

        [HarmonyPatch(typeof(Misc))]
        private class MiscPlugin
        {
            /// <summary>
            /// The string names the patched method on Misc, and the Key parameter is bound by name
            /// to that method's argument.
            /// </summary>
            [HarmonyPatch("IsFemale")]
            [HarmonyPostfix]
            private static void IsFemale_Postfix(ref bool __result, string Key)
            {
                // Only the exact key "Gallanex" is forced to female; every other key keeps whatever
                // result the original IsFemale produced, since this postfix runs after it.
                if (Key == "Gallanex")
                {
                    __result = true;
                }
            }
        }
    }
}
