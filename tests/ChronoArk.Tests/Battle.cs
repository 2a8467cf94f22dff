using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gallanex;
using GameDataEditor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A battle as the example host runs it: the mod's data and classes loaded, Gallanex and Warrior
// against E_Slime and E_Golem.
static class Battle
{
    /// <summary>The keys the last selection offered.</summary>
    public static List<string> Offered = new List<string>();

    static Battle()
    {
        string dir = Path.GetDirectoryName(new Uri(typeof(P_Gallanex).Assembly.CodeBase).LocalPath);
        GDEDataManager.LoadMod(Path.Combine(dir, "GallanexData.json"), typeof(P_Gallanex).Assembly);
    }

    public static BattleSystem Start(int seed = 1)
    {
        UnityEngine.Random.InitState(seed);
        return BattleSystem.StartBattle(new[] { "Gallanex", "Warrior" }, new[] { "E_Slime", "E_Golem" });
    }

    public static BattleChar G(this BattleSystem b) => b.Find("Gallanex");

    /// <summary>Puts a card of the key in the hand for its user, plays it (without AP), runs the queue; choices answer the selections.</summary>
    public static Skill Play(this BattleSystem b, string key, string target = null, params string[] choices)
    {
        var answers = new Queue<string>(choices);
        Offered = new List<string>();
        b.SkillSelect = (skills, text) =>
        {
            Offered = skills.Select(s => s.MySkill.KeyID).ToList();
            string answer = answers.Count > 0 ? answers.Dequeue() : skills[0].MySkill.KeyID;
            return skills.Single(s => s.MySkill.KeyID == answer);
        };
        BattleChar user = b.Find(GDEDataManager.Skill(key).User) ?? b.G();
        Skill card = Skill.TempSkill(key, user, user.MyTeam);
        card.FreeUse = true;
        b.AllyTeam.Add(card);
        Assert.True(b.PlayCard(card, target == null ? null : b.Find(target)));
        b.RunQueue();
        return card;
    }

    public static Skill InHand(this BattleSystem b, string key) => b.AllyTeam.Hand.LastOrDefault(s => s.MySkill.KeyID == key);

    public static int Stacks(this BattleChar c, string key) => c.BuffReturn(key)?.StackNum ?? 0;

    /// <summary>Seeds the engine so that its next Random.Range(min, max) gives a roll that wanted accepts.</summary>
    public static void SeedRoll(Func<int, bool> wanted, int min = 1, int max = 101)
    {
        for (int seed = 0; ; seed++)
        {
            UnityEngine.Random.InitState(seed);
            if (!wanted(UnityEngine.Random.Range(min, max))) continue;
            UnityEngine.Random.InitState(seed);
            return;
        }
    }
}
