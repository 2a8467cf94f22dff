using System.Linq;
using GameDataEditor;
using RALRARIA;
using UnityEngine;
using Xunit;

// One test a job of the character mod, run by the stand-in engine as the example host runs it
// (Gallanex reg 20; E_Golem 500 HP with casts at 3 and 5).
public class ModTests
{
    [Fact]
    public void Plugin_makes_Gallanex_female_until_it_is_destroyed()
    {
        // Init runs first so the opening check sees the data without the plugin's change; the
        // finally block destroys the manager even when an assertion inside fails.
        GDEDataManager.Init();
        Assert.False(Misc.IsFemale("Gallanex"));
        var manager = new GameObject("BepInEx_Manager");
        manager.AddComponent<Gallanex_CharacterModPlugin>();
        try
        {
            Assert.True(Misc.IsFemale("Gallanex"));
            Assert.True(Misc.IsFemale("Warrior"));
            Assert.False(Misc.IsFemale("E_Slime"));
        }
        finally
        {
            Object.Destroy(manager);
        }
        Assert.False(Misc.IsFemale("Gallanex"));
    }

    [Fact]
    public void Passive_marks_every_enemy_and_stacks_every_ally_on_her_own_skill_use_only()
    {
        var b = Battle.Start();
        // The mark is there as soon as the battle starts, and it names Gallanex as its user.
        Assert.All(b.EnemyList, e => Assert.Same(b.G(), e.BuffReturn("B_Gallanex_P_T").Usestate_L));

        b.Play("S_Gallanex_3");
        b.Play("S_Gallanex_3");
        b.Play("S_Warrior_Strike", "E_Slime");

        // Her two S_Gallanex_3 plays give each ally 2 stacks; the Warrior's Strike adds none.
        Assert.Equal(new[] { 2, 2 }, b.AllyList.Select(a => a.Stacks("B_Gallanex_P_0")));
    }

    [Fact]
    public void P_0_turns_a_hit_into_a_heal_from_the_attacker_with_a_StackNum_percent_chance_but_no_Pain_or_0_hit()
    {
        var b = Battle.Start();
        BattleChar g = b.G(), slime = b.Find("E_Slime");
        // At five stacks a roll of 5 turns the hit into a heal (30 + 8 = 38), while a roll of 6
        // lets it land (38 - 8 = 30).
        for (int i = 0; i < 5; i++) g.BuffAdd("B_Gallanex_P_0", g);
        g.HP = 30;

        Battle.SeedRoll(r => r == 5);
        g.Damage(slime, 8, false);
        Assert.Equal(38, g.HP);
        Battle.SeedRoll(r => r == 6);
        g.Damage(slime, 8, false);
        Assert.Equal(30, g.HP);
        Assert.Equal(10, g.GetStat.DeadImmune);

        // never a Pain (NODEF) hit or a 0 damage hit
        Battle.SeedRoll(r => r == 1);
        g.Damage(slime, 8, false, true);
        // Even at roll 1 the Pain hit lands: 30 - 8 = 22.
        Assert.Equal(22, g.HP);
        Battle.SeedRoll(r => r == 1);
        g.Damage(slime, 0, false);
        // Over the whole test only one event mentions resisting, so the zero-damage hit at roll 1
        // adds no other.
        Assert.Single(b.Events, e => e.Contains("resists"));
    }

    [Fact]
    public void Her_heals_weaken_an_enemy_and_its_fifth_stack_strikes_for_4_reg_while_an_ally_holds_Rare_1_1()
    {
        var b = Battle.Start();
        BattleChar g = b.G(), w = b.Find("Warrior"), slime = b.Find("E_Slime"), golem = b.Find("E_Golem");
        slime.HP = golem.HP = 100;
        slime.Heal(w, 5);
        for (int i = 0; i < 5; i++) slime.Heal(g, 5);
        // The Warrior's heal adds no stack, and her five heals give five. At five stacks the slime
        // shows -10 hit and -10 damage.
        Assert.Equal(5, slime.Stacks("B_Gallanex_P_1"));
        Assert.Equal(-10, slime.GetStat.hit);
        Assert.Equal(-10, slime.SumPerStat().Damage);

        w.BuffAdd("B_Gallanex_Rare_1_1", g);
        for (int i = 0; i < 5; i++) golem.Heal(g, 5);

        // While the Warrior holds Rare_1_1, the fifth stack strikes for 4 × reg 20 = 80 after 25
        // healed, and the stacks are cleared.
        Assert.Equal(100 + 25 - 80, golem.HP);
        Assert.False(golem.BuffFind("B_Gallanex_P_1"));
    }

    [Fact]
    public void While_an_ally_holds_Rare_0_ally_heals_on_an_enemy_become_queued_damage()
    {
        var b = Battle.Start();
        BattleChar g = b.G(), w = b.Find("Warrior"), slime = b.Find("E_Slime"), golem = b.Find("E_Golem");
        w.BuffAdd("B_Gallanex_Rare_0", g);
        golem.HP = 100;

        golem.Heal(w, 10);
        // The Warrior's heal leaves HP unchanged until RunQueue deals it as 10 damage; the slime's
        // own heal stays a heal.
        Assert.Equal(100, golem.HP);
        b.RunQueue();
        Assert.Equal(90, golem.HP);
        golem.Heal(slime, 10);
        Assert.Equal(100, golem.HP);
    }

    [Fact]
    public void S_Gallanex_0_adds_one_of_her_skills_excluded_and_gone_after_two_turn_ends()
    {
        var b = Battle.Start();
        b.Play("S_Gallanex_0");
        Skill added = b.AllyTeam.Hand.Last();

        Assert.Equal("Gallanex", added.MySkill.User);
        Assert.False(added.MySkill.Disposable);
        Assert.True(added.isExcept);
        // The added card survives the first turn end and is gone after the second.
        b.EndTurn();
        b.StartPlayerTurn();
        Assert.Contains(added, b.AllyTeam.Hand);
        b.EndTurn();
        Assert.DoesNotContain(added, b.AllyTeam.Hand);
    }

    [Fact]
    public void S_Gallanex_1_heals_gives_its_buff_and_its_choices_shield_heal_everyone_or_put_her_to_sleep()
    {
        var b = Battle.Start();
        BattleChar g = b.G(), w = b.Find("Warrior"), slime = b.Find("E_Slime");
        w.HP = 40;
        slime.HP = 50;

        b.Play("S_Gallanex_1", "Warrior", "S_Gallanex_1_0");
        // Choice 1_0 heals the Warrior 40 → 52 and raises a 16-point party barrier; choice 1_2
        // also heals the slime, 50 → 56.
        Assert.Equal(52, w.HP);
        Assert.Equal(1, w.Stacks("B_Gallanex_1"));
        Assert.Equal(16, b.AllyTeam.partybarrier.BarrierHP);
        b.Play("S_Gallanex_1", "Gallanex", "S_Gallanex_1_2");
        Assert.Equal(56, slime.HP);

        b.Play("S_Gallanex_1", "Gallanex", "S_Gallanex_1_1");
        Assert.True(g.GetStat.Stun);
        // A zero-damage hit is enough to wake her.
        g.Damage(slime, 0, false);
        Assert.False(g.GetStat.Stun);
        b.EndTurn();
        b.StartPlayerTurn();
        // The turn after her sleep starts with 5 AP, written as 3 plus 2.
        Assert.Equal(3 + 2, b.AllyTeam.AP);
    }

    [Fact]
    public void S_Gallanex_1_offers_its_copy_above_9_stacks_and_the_copy_heals_40_until_the_next_player_turn()
    {
        var b = Battle.Start();
        BattleChar g = b.G();
        for (int i = 0; i < 9; i++) g.BuffAdd("B_Gallanex_P_0", g);

        b.Play("S_Gallanex_1", "Gallanex");
        // At 9 stacks the copy choice is not offered; the second play offers it.
        Assert.DoesNotContain("S_Gallanex_1_3", Battle.Offered);
        Skill original = b.Play("S_Gallanex_1", "Gallanex", "S_Gallanex_1_3");
        Skill copy = b.InHand("S_Gallanex_1");
        Skill other = Skill.TempSkill("S_Gallanex_1", g, g.MyTeam);
        other.MySkill.Effect_Target.HEAL_Per = 50;
        b.AllyTeam.Add(other);

        // The copy heals 40 while the original and the separate card keep 60 and 50. After the
        // next player turn the copy is back to 60.
        Assert.Equal(40, copy.MySkill.Effect_Target.HEAL_Per);
        Assert.Equal(60, original.MySkill.Effect_Target.HEAL_Per);
        b.EndTurn();
        b.StartPlayerTurn();
        Assert.Equal(60, copy.MySkill.Effect_Target.HEAL_Per);
        Assert.Equal(50, other.MySkill.Effect_Target.HEAL_Per);
    }

    [Fact]
    public void S_Gallanex_2_draws_and_moves_the_targets_casts_to_land_at_once_or_at_99()
    {
        var b = Battle.Start();
        var golem = (BattleEnemy)b.Find("E_Golem");
        int hand = b.AllyTeam.Hand.Count;

        b.Play("S_Gallanex_2", "E_Golem", "S_Gallanex_2_0");
        Assert.Equal(hand + 1, b.AllyTeam.Hand.Count);
        // The Golem's casts at 3 and 5 move to 1 and 3 and stay 2 apart; choice 2_1 moves them to
        // 99 and 101.
        Assert.Equal(new[] { 1, 3 }, golem.SkillQueue.Select(c => c.CastSpeed));
        b.Play("S_Gallanex_2", "E_Golem", "S_Gallanex_2_1");
        Assert.Equal(new[] { 99, 101 }, golem.SkillQueue.Select(c => c.CastSpeed));
    }

    [Fact]
    public void S_Gallanex_3_adds_both_cards_and_their_buffs_change_stats_until_a_damaging_hit()
    {
        var b = Battle.Start();
        BattleChar w = b.Find("Warrior"), slime = b.Find("E_Slime");
        b.Play("S_Gallanex_3");
        Assert.True(b.PlayCard(b.InHand("S_Gallanex_3_0"), slime));
        Assert.True(b.PlayCard(b.InHand("S_Gallanex_3_1"), w));

        // Both buffs hold until the Strike's damaging hit: the slime takes 18 of its 225 max HP,
        // and then neither buff remains.
        Assert.Equal(25, slime.GetStat.DMGTaken);
        Assert.Equal(225, slime.MaxHP);
        Assert.Equal(25, w.GetStat.HEALTaken);
        Assert.Equal(100, w.MaxHP);
        b.Play("S_Warrior_Strike", "E_Slime");
        Assert.Equal(225 - 18, slime.HP);
        Assert.False(slime.BuffFind("B_Gallanex_3_0"));
        Assert.False(w.BuffFind("B_Gallanex_3_1"));
    }

    [Fact]
    public void S_Gallanex_4_deals_110_percent_of_reg_following_reg_changes_and_its_mark_adds_20_damage_taken()
    {
        var b = Battle.Start();
        BattleChar g = b.G(), golem = b.Find("E_Golem");
        Skill card = Skill.TempSkill("S_Gallanex_4", g, g.MyTeam);
        b.AllyTeam.Add(card);

        b.Play("S_Gallanex_4", "E_Golem");
        // 110% of reg 20 is 22, and the mark adds 20 damage taken. After reg becomes 50 and Tick
        // runs, the same card deals 110% of 50 = 55, raised by 20% to 66.
        Assert.Equal(500 - 22, golem.HP);
        Assert.Equal(20, golem.GetStat.DMGTaken);
        g.BaseStat.reg = 50;
        b.Tick();
        // The card goes through PlayCard directly rather than Play, so it is made free by hand.
        card.FreeUse = true;
        Assert.True(b.PlayCard(card, golem));
        Assert.Equal(500 - 22 - 66, golem.HP);
    }
}
