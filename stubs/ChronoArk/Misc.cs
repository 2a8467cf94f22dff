// Stand-in for the game's small helpers: Misc, battle texts, particles, the skill list and the random pick
// from a list (the localized term the mod shows is in Localization.cs).
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GameDataEditor;
using UnityEngine;

public static class Misc
{
    /// <summary>True with per chances out of max.</summary>
    public static bool RandomPer(int max, int per) => UnityEngine.Random.Range(0, max) < per;

    public static float PerToNum(float num, float per) => num * per / 100f;

    /// <summary>The game's answer: the character's record says so. Not inlined, so patches on it are seen.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsFemale(string Key) => GDEDataManager.Characters.TryGetValue(Key, out GDECharacterData data) && data.Female;
}

public static class BattleText
{
    /// <summary>Shows a line over an ally; here it is recorded among the battle's events.</summary>
    public static IEnumerator InstBattleTextAlly_Co(Vector3 pos, string text, bool b)
    {
        BattleSystem.Note("text: " + text);
        yield break;
    }
}

public static class AddressableLoadManager
{
    public enum ManageType { UI }

    /// <summary>Loads an asset; here the path is recorded and an empty object returned.</summary>
    public static GameObject Instantiate(string path, ManageType type)
    {
        BattleSystem.Note("particle: " + path);
        return new GameObject(path);
    }
}

public static class PlayData
{
    /// <summary>Every skill record loaded, the game's and the mods'.</summary>
    public static List<GDESkillData> ALLSKILLLIST = new List<GDESkillData>();
}

public static class ListRandomExtensions
{
    /// <summary>A random item (UnityEngine.Random), or the default for an empty list.</summary>
    public static T Random<T>(this List<T> list) => list.Count == 0 ? default : list[UnityEngine.Random.Range(0, list.Count)];
}
