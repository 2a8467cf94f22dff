/*
 * Drives the remaining skills, buffs, rare cards, enchants, equipment and item card through the
 * Battle helper, then checks HP, stacks, hand, AP and the event log. Each test builds its own
 * battle with Battle.Start, which holds Warrior, E_Slime and E_Golem among its characters. One
 * case builds a battle without her through BattleSystem.StartBattle. Random outcomes are pinned
 * with Battle.SeedRoll before the play they affect. Effects that are queued only land after
 * RunQueue or a turn step, so each assert comes after the call that resolves them.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

// The other skills and buffs, the rare skills, the enchants, the equipment and the item skill.
public class RareAndItemTests
{
    [Fact]
    public void B_Gallanex_5_T_heals_attacker_and_holder_by_half_her_reg_and_loses_a_stack_per_hit_but_not_for_Pain()
    {
        var b = Battle.Start();
        BattleChar w = b.Find("Warrior"), golem = b.Find("E_Golem");
        // Two plays give the Warrior two stacks, so one is still there after the first hit and the
        // Pain hit can be seen to leave it alone.
        b.Play("S_Gallanex_5", "Warrior");
        b.Play("S_Gallanex_5", "Warrior");
        w.HP = 50;
        golem.HP = 100;

        // The roll is seeded before the hit so the random part of the heal is fixed.
        Battle.SeedRoll(r => r > 2);
        // The golem hits the Warrior for 15 and each side gets 10: 50 + 10 - 15 = 45 for the
        // holder, 100 + 10 = 110 for the attacker, and one of the two stacks is spent.
        w.Damage(golem, 15, false);
        Assert.Equal(50 + 10 - 15, w.HP);
        Assert.Equal(110, golem.HP);
        Assert.Equal(1, w.Stacks("B_Gallanex_5_T"));
        // The same hit with the extra true flag, the Pain case of the test name, leaves the stack
        // count at 1.
        w.Damage(golem, 15, false, true);
        Assert.Equal(1, w.Stacks("B_Gallanex_5_T"));
    }

    [Fact]
    public void B_Gallanex_6_T_turns_the_holders_damage_into_a_heal_and_a_damaging_skill_costs_a_stack_for_six_CC_resistances()
    {
        var b = Battle.Start();
        BattleChar w = b.Find("Warrior"), golem = b.Find("E_Golem");
        // The buff goes on the golem, so the golem's damaging skills are the ones that turn into
        // healing.
        b.Play("S_Gallanex_6", "E_Golem");
        w.HP = 50;

        // A preview of the damage heals nobody.
        bool cri = false;
        // A temporary Smash cast by the golem, used both for the preview and for the real hit.
        Skill smash = Skill.TempSkill("S_Golem_Smash", golem, golem.MyTeam);
        // With the preview flag true, DamageChange returns 0 and must not change any HP; cri only
        // fills the ref parameter.
        Assert.Equal(0, ((IP_DamageChange)golem.BuffReturn("B_Gallanex_6_T")).DamageChange(smash, w, 15, ref cri, true));
        Assert.Equal(50, w.HP);

        // On the real hit the Warrior gains the 15 the Smash would have dealt, the golem's single
        // stack is spent and six CC resistance stacks take its place.
        b.UseSkill(smash, new List<BattleChar> { w });
        Assert.Equal(50 + 15, w.HP);
        Assert.False(golem.BuffFind("B_Gallanex_6_T"));
        Assert.Equal(6, golem.Stacks("B_Common_CCRsis"));
    }

    [Fact]
    public void S_Gallanex_7_removes_one_debuff_and_keeps_the_buffs()
    {
        var b = Battle.Start();
        BattleChar g = b.G(), w = b.Find("Warrior");
        // Weak from the golem plus B_Gallanex_4_T, so the play has more than one status to choose
        // from.
        w.BuffAdd("B_Common_Weak", b.Find("E_Golem"));
        w.BuffAdd("B_Gallanex_4_T", g);

        b.Play("S_Gallanex_7", "Warrior");
        // Exactly one entry is left in the debuff list these flags select, and the play also gives
        // the target B_Gallanex_P_0.
        Assert.Single(w.GetBuffs(BattleChar.GETBUFFTYPE.DEBUFF, true, false));
        Assert.True(w.BuffFind("B_Gallanex_P_0"));
    }

    [Fact]
    public void S_Gallanex_8_shows_its_particle_heals_every_living_character_by_45_percent_of_reg_and_draws()
    {
        var b = Battle.Start();
        BattleChar w = b.Find("Warrior"), slime = b.Find("E_Slime"), golem = b.Find("E_Golem");
        // Both living targets start at 50, and the golem at 0 is not a living character that may
        // be healed.
        slime.HP = w.HP = 50;
        golem.HP = 0;
        int hand = b.AllyTeam.Hand.Count;

        b.Play("S_Gallanex_8");
        Assert.Contains("particle: Particle/Gallanex/S_Gallanex_8", b.Events);
        // The slime and the Warrior each gain 9 (50 to 59), and the golem stays at 0.
        Assert.Equal(new[] { 59, 0, 59 }, new[] { slime.HP, golem.HP, w.HP });
        // The play also draws one card.
        Assert.Equal(hand + 1, b.AllyTeam.Hand.Count);
    }

    [Fact]
    public void Rare_0_sends_66_percent_of_overheal_to_a_random_enemy_until_B_Gallanex_Rare_0_ends_by_turn()
    {
        var b = Battle.Start();
        BattleChar g = b.G(), w = b.Find("Warrior"), slime = b.Find("E_Slime"), golem = b.Find("E_Golem");
        b.Play("S_Gallanex_Rare_0", "Warrior");
        slime.HP = 50;
        // The enemies' HP is read as a sum, so the check holds whichever enemy the random pick
        // hits.
        golem.HP = 100;

        w.Heal(g, 20);
        // RunQueue resolves the queued redirect before the HP check.
        b.RunQueue();
        // 20 heal + 20% HEALTaken = 24 overheal; its 66% (15) comes from an ally while Rare_0 lasts: 15 damage
        Assert.Equal(150 - 15, slime.HP + golem.HP);
        // Two turn ends with a player turn between: after the second, Rare_0 is gone from the
        // Warrior and Rare_0_1 is gone from both allies.
        b.EndTurn();
        b.StartPlayerTurn();
        b.EndTurn();
        Assert.False(w.BuffFind("B_Gallanex_Rare_0"));
        Assert.False(g.BuffFind("B_Gallanex_Rare_0_1") || w.BuffFind("B_Gallanex_Rare_0_1"));

        // An ally that lost its redirect meanwhile does not stop the others' from ending.
        b.StartPlayerTurn();
        b.Play("S_Gallanex_Rare_0", "Warrior");
        // The copy held by the ally in g is destroyed early, and the Warrior's copy must still end
        // on the second turn end.
        g.BuffReturn("B_Gallanex_Rare_0_1").SelfDestroy();
        b.EndTurn();
        b.StartPlayerTurn();
        b.EndTurn();
        Assert.False(w.BuffFind("B_Gallanex_Rare_0_1"));
    }

    [Fact]
    public void Rare_1_chain_comes_back_until_7_stacks_and_the_eighth_gives_Rare_1_2_with_three_heal_waves_and_turn_end_heals()
    {
        var b = Battle.Start();
        BattleChar g = b.G(), slime = b.Find("E_Slime");
        // Rare_1 puts Rare_1_0 in hand, and playing that gives the first Rare_1_1.
        b.Play("S_Gallanex_Rare_1");
        b.PlayCard(b.InHand("S_Gallanex_Rare_1_0"), null);
        // Before play i the buff holds i - 1 stacks: plays 1 to 7 each bring Rare_1_1 back and add
        // a stack, while the eighth, made at 7 stacks, clears the buff and gives Rare_1_2 instead.
        for (int i = 1; i <= 8; i++)
        {
            Assert.Equal(i - 1, g.Stacks("B_Gallanex_Rare_1_0"));
            Assert.True(b.PlayCard(b.InHand("S_Gallanex_Rare_1_1"), null));
        }
        Assert.Null(b.InHand("S_Gallanex_Rare_1_1"));
        Assert.False(g.BuffFind("B_Gallanex_Rare_1_0"));

        slime.HP = 50;
        Skill queen = b.InHand("S_Gallanex_Rare_1_2");
        queen.FreeUse = true;
        b.PlayCard(queen, null);
        // Three waves of 6 land once the queue runs, so 50 + 18 = 68; the turn end then adds one
        // more 6, for 74.
        b.RunQueue();
        Assert.Equal(50 + 3 * 6, slime.HP);
        b.EndTurn();
        Assert.Equal(50 + 4 * 6, slime.HP);
    }

    [Fact]
    public void Rare_1_texts_show_with_a_30_percent_chance()
    {
        var b = Battle.Start();
        // With the roll range given as 0 and 100, a roll of 29 shows the line and 30 does not, so
        // lines show on rolls under 30.
        Battle.SeedRoll(r => r == 29, 0, 100);
        b.Play("S_Gallanex_Rare_1_0");
        Battle.SeedRoll(r => r == 30, 0, 100);
        b.Play("S_Gallanex_Rare_1_0");
        Battle.SeedRoll(r => r == 29, 0, 100);
        b.Play("S_Gallanex_Rare_1_2");

        // Only the first and third plays log a text event, and the lines are compared exactly as
        // stored.
        Assert.Equal(new[] { "text: 不可思议之国的大冒险，终于要开始了呢！", "text: 王后爱丽丝，登场！" }, b.Events.Where(e => e.StartsWith("text:")));
    }

    [Fact]
    public void Rare_2_rolls_its_six_outcomes_at_their_bounds()
    {
        var b = Battle.Start();
        // Each pair seeds one roll and names the card it must add: 50 is the last roll for
        // Rare_2_0, 51 to 80 give Rare_2_1, 81 to 88 Rare_2_2, 89 and 90 Rare_2_3, 91 to 97
        // Rare_2_4, and 98 gives Rare_2_5.
        foreach (var (roll, outcome) in new[] { (50, "0"), (51, "1"), (80, "1"), (81, "2"), (88, "2"), (89, "3"), (90, "3"), (91, "4"), (97, "4"), (98, "5") })
        {
            Battle.SeedRoll(r => r == roll);
            b.Play("S_Gallanex_Rare_2");
            // The rolled card is the last one added to the hand.
            Assert.Equal("S_Gallanex_Rare_2_" + outcome, b.AllyTeam.Hand.Last().MySkill.KeyID);
        }
    }

    [Fact]
    public void Rare_2_0_to_2_2_give_Rare_2_back_and_2_2_and_2_3_keep_to_their_targets()
    {
        var b = Battle.Start();
        BattleChar g = b.G(), w = b.Find("Warrior");
        b.Play("S_Gallanex_Rare_2_0", "Warrior");
        b.Play("S_Gallanex_Rare_2_1", "E_Slime");
        b.Play("S_Gallanex_Rare_2_2", "Warrior");

        // Each of the three plays puts one Rare_2 back in hand.
        Assert.Equal(3, b.AllyTeam.Hand.Count(s => s.MySkill.KeyID == "S_Gallanex_Rare_2"));
        // Target lists for cards cast by the ally in g: Rare_2_2 may target only the Warrior, and
        // Rare_2_3 only its own caster.
        Assert.Equal(new[] { w }, b.Candidates(Skill.TempSkill("S_Gallanex_Rare_2_2", g, g.MyTeam)));
        Assert.Equal(new[] { g }, b.Candidates(Skill.TempSkill("S_Gallanex_Rare_2_3", g, g.MyTeam)));
    }

    [Fact]
    public void Rare_2_3_deals_10_reg_to_every_enemy_and_doubles_every_allys_damage_and_healing()
    {
        var b = Battle.Start();
        BattleChar g = b.G(), w = b.Find("Warrior");
        // A reg of 5 makes the damage 10 × 5 = 50 to each enemy.
        g.BaseStat.reg = 5;

        b.Play("S_Gallanex_Rare_2_3", "Gallanex");
        // The two enemies end at 250 and 450, each 50 below where it started.
        Assert.Equal(new[] { 250, 450 }, b.EnemyList.Select(e => e.HP));
        // Allies gain 100 percent Heal and 100 percent Damage, checked on one ally each.
        Assert.Equal(100, w.SumPerStat().Heal);
        Assert.Equal(100, g.SumPerStat().Damage);
    }

    [Fact]
    public void Rare_2_4_discarded_is_used_at_random_one_damage_to_every_ally_and_Rare_2_back()
    {
        var b = Battle.Start();
        Skill card = Skill.TempSkill("S_Gallanex_Rare_2_4", b.G(), b.AllyTeam);
        // The card is added to the team first, so the discard has a card to take.
        b.AllyTeam.Add(card);

        b.Discard(card);
        // The discard queues a random use and RunQueue resolves it: the allies lose 1 each (to 49
        // and 79) and Rare_2 comes back to hand.
        b.RunQueue();
        Assert.Equal(new[] { 49, 79 }, b.AllyList.Select(a => a.HP));
        Assert.NotNull(b.InHand("S_Gallanex_Rare_2"));
    }

    [Fact]
    public void Rare_2_5_strikes_its_target_six_times_stops_when_it_dies_and_strikes_at_random_when_discarded()
    {
        var b = Battle.Start();
        BattleChar g = b.G(), slime = b.Find("E_Slime"), golem = b.Find("E_Golem");
        // This buff and the equipment together make each strike deal 16 in this setup.
        g.BuffAdd("B_Gallanex_3_0", g);
        g.EquipAdd("Equip_Gallanex_0");
        slime.HP = 20;

        b.Play("S_Gallanex_Rare_2_5", "E_Golem");
        // Six strikes of 16 take 96, so 500 - 96 = 404.
        Assert.Equal(500 - 6 * 16, golem.HP);
        // The slime at 20 dies on the second strike, and its remaining strikes are dropped rather
        // than moved, so the golem's HP does not change.
        b.Play("S_Gallanex_Rare_2_5", "E_Slime");
        Assert.True(slime.IsDead);
        Assert.Equal(500 - 6 * 16, golem.HP);
        Skill card = Skill.TempSkill("S_Gallanex_Rare_2_5", g, g.MyTeam);
        b.AllyTeam.Add(card);
        // Once discarded, the card strikes at random; with the slime dead all six strikes land on
        // the golem, 500 - 192 = 308.
        b.Discard(card);
        b.RunQueue();
        Assert.Equal(500 - 12 * 16, golem.HP);
    }

    [Fact]
    public void SkillEn_0_heals_everyone_by_half_her_reg_only_when_she_is_in_the_party()
    {
        var b = Battle.Start();
        BattleChar w = b.Find("Warrior"), golem = b.Find("E_Golem");
        // Both start at 50 so the heal shows on each of them.
        w.HP = golem.HP = 50;
        Skill strike = Skill.TempSkill("S_Warrior_Strike", w, w.MyTeam);
        b.AllyTeam.Add(strike);
        Assert.True(b.Enchant("SkillEn_Gallanex_0", strike));

        b.PlayCard(strike, golem);
        // The Warrior is healed 10, to 60; the golem gains 10 and loses 12 to the strike, ending
        // at 48.
        Assert.Equal(new[] { 60, 60 - 12 }, new[] { w.HP, golem.HP });

        // A second battle with the Warrior alone: the same enchanted strike heals nobody.
        b = BattleSystem.StartBattle(new[] { "Warrior" }, new[] { "E_Golem" });
        w = b.Find("Warrior");
        w.HP = 50;
        strike = Skill.TempSkill("S_Warrior_Strike", w, w.MyTeam);
        b.AllyTeam.Add(strike);
        b.Enchant("SkillEn_Gallanex_0", strike);
        b.PlayCard(strike, b.Find("E_Golem"));
        Assert.Equal(50, w.HP);
    }

    [Fact]
    public void SkillEn_1_goes_only_on_healing_skills_of_1_AP_or_more_costs_1_AP_less_and_heals_an_enemy_by_half_the_heal()
    {
        var b = Battle.Start();
        BattleChar g = b.G(), slime = b.Find("E_Slime"), golem = b.Find("E_Golem");
        slime.HP = golem.HP = 50;
        // Enchant returns false for these two cards and true for S_Gallanex_1.
        Assert.False(b.Enchant("SkillEn_Gallanex_1", Skill.TempSkill("S_Gallanex_4", g, g.MyTeam)));
        Assert.False(b.Enchant("SkillEn_Gallanex_1", Skill.TempSkill("S_Gallanex_Rare_2_0", g, g.MyTeam)));
        Skill heal = Skill.TempSkill("S_Gallanex_1", g, g.MyTeam);
        b.AllyTeam.Add(heal);
        Assert.True(b.Enchant("SkillEn_Gallanex_1", heal));

        b.PlayCard(heal, g);
        // AP falls from 3 to 2 after the play.
        Assert.Equal(3 - 1, b.AllyTeam.AP);
        // One enemy gains 6, and summing both enemies' HP makes the check hold whichever one is
        // chosen.
        Assert.Equal(100 + 6, slime.HP + golem.HP);
    }

    [Fact]
    public void Equip_0_on_another_ally_stacks_every_ally_capped_at_10_and_on_her_raises_the_cap_of_holders_to_20()
    {
        var b = Battle.Start();
        BattleChar g = b.G(), w = b.Find("Warrior");
        w.EquipAdd("Equip_Gallanex_0");
        // Twelve adds on the ally in g, two more than the cap of 10.
        for (int i = 0; i < 12; i++) g.BuffAdd("B_Gallanex_P_0", g);
        // With the equipment on, the Warrior carries -50 Damage and +30 Heal at these stacks.
        Assert.Equal(-50, w.SumPerStat().Damage);
        Assert.Equal(30, w.SumPerStat().Heal);

        b.Play("S_Warrior_Strike", "E_Golem");
        // The strike gives each ally a stack: the capped ally stays at 10, and the Warrior gets
        // its first.
        Assert.Equal(new[] { 10, 1 }, b.AllyList.Select(a => a.Stacks("B_Gallanex_P_0")));
        // Once the ally in g also wears the equipment, every ally's P_0 cap is 20.
        g.EquipAdd("Equip_Gallanex_0");
        b.Play("S_Gallanex_3");
        Assert.All(b.AllyList, a => Assert.Equal(20, a.BuffReturn("B_Gallanex_P_0").BuffData.MaxStack));
        b.Play("S_Gallanex_3");
        // A second play lifts that ally past the old cap of 10, to 11.
        Assert.Equal(11, g.Stacks("B_Gallanex_P_0"));
    }

    [Fact]
    public void LucyD_draws_two_and_gives_the_first_Gallanex_an_excluded_S_Gallanex_0()
    {
        var b = Battle.Start();
        int deck = b.AllyTeam.Deck.Count;

        b.Play("S_Gallanex_LucyD");
        // Two cards leave the deck, and the last card in hand is an excluded S_Gallanex_0 whose
        // Master is the character b.G() returns.
        Assert.Equal(deck - 2, b.AllyTeam.Deck.Count);
        Skill added = b.AllyTeam.Hand.Last();
        Assert.Equal("S_Gallanex_0", added.MySkill.KeyID);
        Assert.True(added.isExcept);
        Assert.Same(b.G(), added.Master);
    }
}
