// Stand-in for the game's data layer (namespace GameDataEditor): skill, buff, item and character records
// read from JSON, the game's own (GameData.json, inside this assembly) and each mod's (a .json file the
// mod ships). A file is one object: key -> record, with "_gdeSchema" naming the kind of record and
// "Class" naming the class (full name, from the mod's assembly) the game creates for the key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace GameDataEditor
{
    public class GDESkillEffectData
    {
        public int DMG_Per;
        public int HEAL_Per;
        /// <summary>Buffs the skill gives each target.</summary>
        public List<string> Buffs = new List<string>();
    }

    public class GDESkillData
    {
        public string KeyID;
        public string Description = "";
        public string User = "";
        public bool Disposable;
        public int UseAp;
        /// <summary>self, ally or enemy (ally and enemy seen from the user).</summary>
        public string Target = "enemy";
        public GDESkillEffectData Effect_Target = new GDESkillEffectData();
        public string Particle_Path;
        public string Class;

        /// <summary>A card's own copy of the record.</summary>
        public GDESkillData Copy()
        {
            var copy = (GDESkillData)MemberwiseClone();
            copy.Effect_Target = new GDESkillEffectData { DMG_Per = Effect_Target.DMG_Per, HEAL_Per = Effect_Target.HEAL_Per, Buffs = new List<string>(Effect_Target.Buffs) };
            return copy;
        }
    }

    public class GDEBuffData
    {
        public string KeyID;
        public string Description = "";
        public int MaxStack = 1;
        public bool Debuff;
        /// <summary>Turns the buff lasts; 0 = until removed.</summary>
        public int LifeTime;
        public string Class;

        public GDEBuffData Copy() => (GDEBuffData)MemberwiseClone();
    }

    /// <summary>Passive, equipment and skill-enchant records: a class to create for the key.</summary>
    public class GDEItemData
    {
        public string KeyID;
        public string Class;
    }

    public class GDECastData
    {
        public string Skill;
        public int CastSpeed;
    }

    public class GDECharacterData
    {
        public string KeyID;
        public int MaxHP;
        public float Atk;
        public float Reg;
        public bool Female;
        public string Passive;
        public List<string> Skills = new List<string>();
        /// <summary>An enemy's casts, queued again whenever its queue is empty.</summary>
        public List<GDECastData> Casts = new List<GDECastData>();
    }

    public static class GDEItemKeys
    {
        public const string Buff_B_Common_CCRsis = "B_Common_CCRsis";
        public const string Skill_S_TW_Red_0 = "S_TW_Red_0";
        public const string Skill_S_S4_King_P2Start_1 = "S_S4_King_P2Start_1";
    }

    public static class GDEDataManager
    {
        public static readonly Dictionary<string, GDESkillData> Skills = new Dictionary<string, GDESkillData>();
        public static readonly Dictionary<string, GDEBuffData> Buffs = new Dictionary<string, GDEBuffData>();
        public static readonly Dictionary<string, GDEItemData> Items = new Dictionary<string, GDEItemData>();
        public static readonly Dictionary<string, GDECharacterData> Characters = new Dictionary<string, GDECharacterData>();
        private static readonly List<Assembly> s_code = new List<Assembly> { typeof(GDEDataManager).Assembly };
        private static bool s_gameLoaded;

        /// <summary>Loads the game's own data (once).</summary>
        public static void Init()
        {
            if (s_gameLoaded) return;
            s_gameLoaded = true;
            using (var reader = new StreamReader(typeof(GDEDataManager).Assembly.GetManifestResourceStream("GameData.json")))
            {
                Read(reader.ReadToEnd());
            }
        }

        /// <summary>Loads a mod: its data file and the assembly holding the classes its records name.</summary>
        public static void LoadMod(string dataPath, Assembly code)
        {
            Init();
            if (!s_code.Contains(code)) s_code.Add(code);
            Read(File.ReadAllText(dataPath));
        }

        private static void Read(string json)
        {
            foreach (var entry in JObject.Parse(json).Properties())
            {
                var record = (JObject)entry.Value;
                record["KeyID"] = entry.Name;
                switch ((string)record["_gdeSchema"])
                {
                    case "Skill":
                        var skill = record.ToObject<GDESkillData>();
                        Skills[entry.Name] = skill;
                        PlayData.ALLSKILLLIST.RemoveAll(s => s.KeyID == entry.Name);
                        PlayData.ALLSKILLLIST.Add(skill);
                        break;
                    case "Buff": Buffs[entry.Name] = record.ToObject<GDEBuffData>(); break;
                    case "Character": Characters[entry.Name] = record.ToObject<GDECharacterData>(); break;
                    default: Items[entry.Name] = record.ToObject<GDEItemData>(); break;
                }
            }
        }

        public static GDESkillData Skill(string key) => Skills.TryGetValue(key, out var s) ? s : throw new KeyNotFoundException("no skill data for " + key);
        public static GDEBuffData Buff(string key) => Buffs.TryGetValue(key, out var b) ? b : throw new KeyNotFoundException("no buff data for " + key);
        public static GDEItemData Item(string key) => Items.TryGetValue(key, out var i) ? i : throw new KeyNotFoundException("no data for " + key);

        /// <summary>Creates the class a record names, or a fallback when it names none.</summary>
        public static T Create<T>(string className, Func<T> fallback) where T : class
        {
            if (string.IsNullOrEmpty(className)) return fallback();
            Type type = s_code.Select(a => a.GetType(className)).FirstOrDefault(t => t != null)
                ?? throw new TypeLoadException("no class " + className);
            return (T)Activator.CreateInstance(type);
        }
    }
}
