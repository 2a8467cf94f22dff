// Example host for the Chrono Ark character mod: does the game's part and no more. It loads the plug-in
// (Awake), loads the mod's data and classes, sets up a battle of Gallanex and Warrior against E_Slime and
// E_Golem, plays the steps given on the command line, runs the queue after each, and prints what happened.
//
// ChronoArkHost [seed=N] [reg=N] STEP...
//   SKILL[@TARGET][/CHOICE,...]  play a card: the first of that key in the hand, else a new one for the
//                                skill's user; TARGET is a character key; each CHOICE answers one selection
//   turn                         end the turn (buffs and casts count down, enemies act), next player turn
//   discard:SKILL                discard a card (the hand's, else a new one as above)
//   enchant:KEY@SKILL            put an enchant on a card (the hand's, else a new one)
//   equip:KEY@CHARACTER          equip an item
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameDataEditor;
using RALRARIA;
using UnityEngine;

internal static class Program
{
    private static int s_shown;

    private static int Main(string[] args)
    {
        var steps = args.Where(a => !a.StartsWith("seed=") && !a.StartsWith("reg=")).ToList();
        string seed = args.FirstOrDefault(a => a.StartsWith("seed="))?.Substring(5) ?? "1";
        string reg = args.FirstOrDefault(a => a.StartsWith("reg="))?.Substring(4);
        UnityEngine.Random.InitState(int.Parse(seed));

        GDEDataManager.LoadMod(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GallanexData.json"), typeof(Gallanex.P_Gallanex).Assembly);
        if (reg != null) GDEDataManager.Characters["Gallanex"].Reg = float.Parse(reg);
        PrintFemale("before the plug-in");
        var manager = new GameObject("BepInEx_Manager");
        manager.AddComponent<Gallanex_CharacterModPlugin>();
        PrintFemale("after Awake");

        BattleSystem battle = BattleSystem.StartBattle(new[] { "Gallanex", "Warrior" }, new[] { "E_Slime", "E_Golem" });
        var choices = new Queue<string>();
        battle.SkillSelect = (skills, text) =>
        {
            string wanted = choices.Count > 0 ? choices.Dequeue() : null;
            return skills.FirstOrDefault(s => s.MySkill.KeyID == wanted) ?? skills[0];
        };
        Console.WriteLine($"battle, seed {seed}, Gallanex reg {battle.Find("Gallanex").GetStat.reg}");
        Print(battle);
        foreach (string step in steps)
        {
            Console.WriteLine("> " + step);
            Run(battle, step, choices);
            battle.RunQueue();
            battle.Tick();
            Print(battle);
        }
        battle.EndBattle();

        UnityEngine.Object.Destroy(manager);
        PrintFemale("after OnDestroy");
        return 0;
    }

    private static void Run(BattleSystem battle, string step, Queue<string> choices)
    {
        if (step == "turn")
        {
            battle.EndTurn();
            battle.RunQueue();
            battle.StartPlayerTurn();
            return;
        }
        if (step.StartsWith("discard:"))
        {
            battle.Discard(Card(battle, step.Substring(8)));
            return;
        }
        if (step.StartsWith("enchant:"))
        {
            string[] parts = step.Substring(8).Split('@');
            battle.Enchant(parts[0], Card(battle, parts[1]));
            return;
        }
        if (step.StartsWith("equip:"))
        {
            string[] parts = step.Substring(6).Split('@');
            battle.Find(parts[1]).EquipAdd(parts[0]);
            return;
        }
        string[] choice = step.Split('/');
        choices.Clear();
        foreach (string c in choice.Skip(1).SelectMany(c => c.Split(','))) choices.Enqueue(c);
        string[] play = choice[0].Split('@');
        BattleChar target = play.Length > 1 ? battle.Find(play[1]) : null;
        BattleChar user = User(battle, play[0]);
        if (!user.Info.Ally)
        {
            Skill skill = Skill.TempSkill(play[0], user, user.MyTeam);
            skill.FreeUse = true;
            battle.UseSkill(skill, battle.TargetsOf(skill, target));
            return;
        }
        battle.PlayCard(Card(battle, play[0]), target);
    }

    private static BattleChar User(BattleSystem battle, string key) => battle.Find(GDEDataManager.Skill(key).User) ?? battle.Find("Gallanex");

    /// <summary>The first card of the key in the hand, else a new one for the skill's user put in the hand.</summary>
    private static Skill Card(BattleSystem battle, string key)
    {
        Skill card = battle.AllyTeam.Hand.FirstOrDefault(s => s.MySkill.KeyID == key);
        if (card != null) return card;
        BattleChar user = User(battle, key);
        Console.WriteLine($"  ({key} is not in the hand: a new one for {user})");
        card = Skill.TempSkill(key, user, user.MyTeam);
        battle.AllyTeam.Add(card);
        return card;
    }

    private static void PrintFemale(string when)
    {
        Console.WriteLine($"Misc.IsFemale {when}: Gallanex={Misc.IsFemale("Gallanex")} Warrior={Misc.IsFemale("Warrior")} E_Slime={Misc.IsFemale("E_Slime")}");
    }

    private static void Print(BattleSystem battle)
    {
        foreach (string line in battle.Events.Skip(s_shown)) Console.WriteLine("  " + line);
        s_shown = battle.Events.Count;
        foreach (BattleChar c in battle.AllyTeam.Chars.Concat(battle.EnemyTeam.Chars))
        {
            Stat stat = c.GetStat;
            PerStat per = c.SumPerStat();
            var shown = new List<string> { $"HP {c.HP}/{c.MaxHP}", $"reg {stat.reg}" };
            void Add(string name, float value)
            {
                if (value != 0) shown.Add($"{name} {value}");
            }
            Add("DeadImmune", stat.DeadImmune);
            Add("hit", stat.hit);
            Add("HEALTaken", stat.HEALTaken);
            Add("DMGTaken", stat.DMGTaken);
            Add("cri", stat.cri);
            Add("crihit", stat.crihit);
            Add("Damage%", per.Damage);
            Add("Heal%", per.Heal);
            Add("MaxHP%", per.MaxHP);
            if (stat.Stun) shown.Add("stunned");
            shown.AddRange(c.Buffs.Select(b => $"{b} x{b.StackNum}/{b.BuffData.MaxStack}{(b.LifeTime > 0 ? $" ({b.LifeTime}t)" : "")}{(b.BuffData.Description.Contains("&a") ? $" \"{b.DescExtended()}\"" : "")}"));
            if (c is BattleEnemy e) shown.AddRange(e.SkillQueue.Select(q => "cast " + q));
            Console.WriteLine($"  | {c}: {string.Join(", ", shown)}");
        }
        BattleTeam team = battle.AllyTeam;
        Console.WriteLine($"  | AP {team.AP}/{team.MaxAP}, barrier {team.partybarrier.BarrierHP}, deck {team.Deck.Count}, used {team.UsedDeck.Count}, excluded {team.Excepted.Count}");
        Console.WriteLine("  | hand: " + string.Join("; ", team.Hand.Select(Card)));
    }

    private static string Card(Skill s)
    {
        var notes = new List<string>();
        if (s.MySkill.Description.Contains("&a")) notes.Add(s.Description);
        if (s.IsHeal) notes.Add($"heal {s.MySkill.Effect_Target.HEAL_Per}%");
        if (s.isExcept) notes.Add("excluded");
        if (s.AutoDelete > 0) notes.Add($"AutoDelete {s.AutoDelete}");
        return notes.Count > 0 ? $"{s} ({string.Join(", ", notes)})" : s.ToString();
    }
}
