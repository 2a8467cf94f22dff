/*
 * Checks two rules the skills rely on: S_Gallanex_2 offers no choice when its target has nothing
 * queued, and descriptions fill their value placeholders from the caster's current buffs.
 */
using System.Linq;
using Xunit;

// The rules the jobs rest on.
public class RuleTests
{
    [Fact]
    public void S_Gallanex_2_offers_no_choice_against_an_enemy_with_no_casts()
    {
        var b = Battle.Start();
        var slime = (BattleEnemy)b.Find("E_Slime");
        // With the slime's queue empty, S_Gallanex_2 has nothing to offer.
        slime.SkillQueue.Clear();

        b.Play("S_Gallanex_2", "E_Slime");
        Assert.Empty(Battle.Offered);
    }

    [Fact]
    public void Descriptions_show_the_values_for_ampersand_a()
    {
        var b = Battle.Start();
        BattleChar g = b.G();
        string Desc(string key) => Skill.TempSkill(key, g, g.MyTeam).Description;
        // Two stacks of B_Gallanex_1_S and one of P_0 set the values the descriptions must show.
        g.BuffAdd("B_Gallanex_1_S", g);
        g.BuffAdd("B_Gallanex_1_S", g);
        g.BuffAdd("B_Gallanex_P_0", g);

        Assert.Equal("Party barrier +16.", Desc("S_Gallanex_1_0"));
        Assert.Equal("Heal every enemy and ally by 6.", Desc("S_Gallanex_1_2"));
        Assert.Equal("Deal 22 damage and give B_Gallanex_4_T.", Desc("S_Gallanex_4"));
        Assert.Equal("At the next turn start: +4 AP.", g.BuffReturn("B_Gallanex_1_S").DescExtended());
        Assert.StartsWith("1% chance", g.BuffReturn("B_Gallanex_P_0").DescExtended());
    }
}
