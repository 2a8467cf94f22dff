// Example host for the Chrono Ark character mod: does the game's part and no more. It loads the plug-in
// (Awake), loads the mod's data and classes, sets up a battle of Gallanex and Warrior against E_Slime and
// E_Golem, plays the steps given on the command line, runs the queue after each, and prints what happened.
//
// ChronoArkHost [seed=N] [reg=N] STEP...
//   SKILL[@TARGET][/CHOICE,...]  play a card: the first of that key in the hand, else a new one for the
//                                skill's user; TARGET is a character key; each CHOICE answers one selection
//   turn                         end the turn (buffs and casts count down, enemies act), next player turn
//   discard:SKILL                discard a card from the hand
//   enchant:KEY@SKILL            put an enchant on a card in the hand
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
            Skill card = InHand(battle, step.Substring(8));
            if (card != null) battle.Discard(card);
            return;
        }
        if (step.StartsWith("enchant:"))
        {
            string[] parts = step.Substring(8).Split('@');
            Skill card = InHand(battle, parts[1]);
            if (card != null) battle.Enchant(parts[0], card);
            return;
        }
        string[] choice = step.Split('/');
        choices.Clear();
        foreach (string c in choice.Skip(1).SelectMany(c => c.Split(','))) choices.Enqueue(c);
        string[] play = choice[0].Split('@');
        BattleChar target = play.Length > 1 ? battle.Find(play[1]) : null;
        Skill skill = battle.AllyTeam.Hand.FirstOrDefault(s => s.MySkill.KeyID == play[0]);
        if (skill == null)
        {
            BattleChar user = battle.Find(GDEDataManager.Skill(play[0]).User) ?? battle.Find("Gallanex");
            skill = Skill.TempSkill(play[0], user, user.MyTeam);
            Console.WriteLine($"  ({play[0]} is not in the hand: a new one for {user})");
            if (!user.Info.Ally)
            {
                skill.FreeUse = true;
                battle.UseSkill(skill, battle.TargetsOf(skill, target));
                return;
            }
            battle.AllyTeam.Add(skill);
        }
        battle.PlayCard(skill, target);
    }

    private static Skill InHand(BattleSystem battle, string key)
    {
        Skill card = battle.AllyTeam.Hand.FirstOrDefault(s => s.MySkill.KeyID == key);
        if (card == null) Console.WriteLine($"  ({key} is not in the hand)");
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
            shown.AddRange(c.Buffs.Select(b => $"{b} x{b.StackNum}{(b.LifeTime > 0 ? $" ({b.LifeTime}t)" : "")}{(b.BuffData.Description.Contains("&a") ? $" \"{b.DescExtended()}\"" : "")}"));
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
