/*
 * Holds three rare skill lines. The first gives every living ally B_Gallanex_Rare_0_1, which
 * passes part of any overheal to a random enemy, and B_Gallanex_Rare_0 removes those buffs when it
 * expires by turn. The second chains cards: S_Gallanex_Rare_1_0 gives S_Gallanex_Rare_1_1, which
 * keeps returning to the hand while B_Gallanex_Rare_1_0 is under 7 stacks, and that buff's eighth
 * stack hands out S_Gallanex_Rare_1_2, three rounds of heals on both sides. The third rolls for a
 * random card, and several of the results give S_Gallanex_Rare_2 back.
 */
using GameDataEditor;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static BattleSystem;

namespace Gallanex
{
    public class S_Gallanex_Rare_0 : Skill_Extended
    {
        public override void SkillUseSingle(Skill SkillD, List<BattleChar> Targets)
        {
            base.SkillUseSingle(SkillD, Targets);
            // Only allies alive at the moment of use receive the overheal buff.
            foreach(BattleChar battleChar in BattleSystem.instance.AllyTeam.AliveChars)
            {
                battleChar.BuffAdd("B_Gallanex_Rare_0_1", BChar, true);
            }
        }
    }
    public class B_Gallanex_Rare_0 : Buff
    {
        public override void BuffStat()
        {
            base.BuffStat();
            // A flat 20 added to healing received.
            PlusStat.HEALTaken = 20;
        }

        /// <summary>
        /// When the buff expires by turn, the redirect is removed from all living allies that
        /// hold it.
        /// </summary>
        public override void DestroyByTurn()
        {
            base.DestroyByTurn();
            foreach (BattleChar battleChar in BattleSystem.instance.AllyTeam.AliveChars)
            {
                // The ?. lets the loop pass over allies for which BuffReturn gives null.
                battleChar.BuffReturn("B_Gallanex_Rare_0_1")?.SelfDestroy();
            }
        }
    }
    public class B_Gallanex_Rare_0_1 : Buff, IP_Healed
    {
        public void Healed(BattleChar Healer, BattleChar HealedChar, int HealNum, bool Cri, int OverHeal)
        {
            // Only healing beyond max HP counts; 66% of it goes to one random enemy from the same
            // healer, so 30 overheal passes 19.8.
            if(OverHeal >= 1)
            {
                BChar.BattleInfo.EnemyList.Random().Heal(Healer, OverHeal * 0.66f);
            }
        }
    }

    public class S_Gallanex_Rare_1 : Skill_Extended
    {
        public override void SkillUseSingle(Skill SkillD, List<BattleChar> Targets)
        {
            // Only adds the next card of the chain; unlike the other cards here, it does not call
            // base.
            BattleSystem.instance.AllyTeam.Add(Skill.TempSkill("S_Gallanex_Rare_1_0", BChar, BChar.MyTeam));
        }
    }
    public class S_Gallanex_Rare_1_0 : Skill_Extended
    {
        public override void SkillUseSingle(Skill SkillD, List<BattleChar> Targets)
        {
            // The next link goes to the hand; the check below gives a 30% chance of a battle text
            // line above BChar.
            BattleSystem.instance.AllyTeam.Add(Skill.TempSkill("S_Gallanex_Rare_1_1", BChar, BChar.MyTeam));
            if(Misc.RandomPer(100, 30))
            {
                BattleSystem.instance.StartCoroutine(BattleText.InstBattleTextAlly_Co(BChar.GetTopPos(), "不可思议之国的大冒险，终于要开始了呢！", true));
            }
        }
    }
    /// <summary>
    /// Adds itself back until B_Gallanex_Rare_1_0 reaches 7 stacks, and always adds itself back while
    /// the holder has no stacks.
    /// </summary>
    public class S_Gallanex_Rare_1_1 : Skill_Extended
    {
        public override void SkillUseSingle(Skill SkillD, List<BattleChar> Targets)
        {
            // Stacks 1 to 6 bring the card back and 7 stops the chain; once the eighth stack
            // clears the buff, the else branch returns the card again.
            if (BChar.BuffFind("B_Gallanex_Rare_1_0"))
            {
                if (BChar.BuffReturn("B_Gallanex_Rare_1_0").StackNum < 7)
                {
                    BattleSystem.instance.AllyTeam.Add(Skill.TempSkill("S_Gallanex_Rare_1_1", BChar, BChar.MyTeam));
                }
            }
            else
            {
                BattleSystem.instance.AllyTeam.Add(Skill.TempSkill("S_Gallanex_Rare_1_1", BChar, BChar.MyTeam));
            }
        }
    }
    public class S_Gallanex_Rare_1_2 : Skill_Extended
    {
        public override string DescExtended(string desc)
        {
            // The text truncates: reg 45 shows 13, while each heal passes 13.5.
            return base.DescExtended(desc).Replace("&a", ((int)(BChar.GetStat.reg * 0.3f)).ToString());
        }
        public override void SkillUseSingle(Skill SkillD, List<BattleChar> Targets)
        {
            base.SkillUseSingle(SkillD, Targets);
            // The heals run through Delay, so they start after a fixed-update step.
            DelayInput(Delay());
            if (Misc.RandomPer(100, 30))
            {
                BattleSystem.instance.StartCoroutine(BattleText.InstBattleTextAlly_Co(BChar.GetTopPos(), "王后爱丽丝，登场！", true));
            }
        }

        /// <summary>
        /// Waits one fixed update, then queues Ienum three times with DelayInputAfter, giving three
        /// separate rounds of heals.
        /// </summary>
        public IEnumerator Delay()
        {
            yield return new WaitForFixedUpdate();
            for (int i = 0; i < 3; i++)
            {
                DelayInputAfter(Ienum());
            }
        }

        public IEnumerator Ienum()
        {
            foreach (BattleChar battleChar in BattleSystem.instance.AllyTeam.AliveChars)
            {
                // Each round heals living allies, then living enemies, for 30% of reg, then pauses
                // 0.3 real-time seconds so the rounds are spaced out.
                battleChar.Heal(BChar, BChar.GetStat.reg * 0.3f);
            }
            foreach (BattleChar battleChar in ((BattleTeam)BattleSystem.instance.EnemyTeam).AliveChars)
            {
                battleChar.Heal(BChar, BChar.GetStat.reg * 0.3f);
            }

            yield return new WaitForSecondsRealtime(0.3f);
        }
    }
    /// <summary>
    /// On the eighth stack it gives S_Gallanex_Rare_1_2 and clears itself, so the count starts over.
    /// </summary>
    public class B_Gallanex_Rare_1_0 : Buff
    {
        public override void Init()
        {
            base.Init();
            // BattleSystem.instance is checked first, so nothing is added outside a battle; any
            // stack count other than 8 leaves the buff as it is.
            if(BattleSystem.instance != null && StackNum == 8)
            {
                BattleSystem.instance.AllyTeam.Add(Skill.TempSkill("S_Gallanex_Rare_1_2", BChar, BChar.MyTeam));
                SelfDestroy();
            }
        }
    }

    public class B_Gallanex_Rare_1_1 : Buff, IP_TurnEnd
    {
        public override string DescExtended()
        {
            // Shows the truncated 30% of the source's reg that TurnEnd heals.
            return base.DescExtended().Replace("&a", ((int)(Usestate_L.GetStat.reg * 0.3f)).ToString());
        }
        public override void BuffStat()
        {
            base.BuffStat();
            // A fixed 15% more damage and healing, not scaled by stacks.
            PlusPerStat.Damage = 15;
            PlusPerStat.Heal = 15;
        }
        public void TurnEnd()
        {
            // At turn end, every living enemy and then every living ally is healed for 30% of
            // Usestate_L's reg.
            foreach (BattleChar battleChar in ((BattleTeam)BattleSystem.instance.EnemyTeam).AliveChars)
            {
                battleChar.Heal(Usestate_L, Usestate_L.GetStat.reg * 0.3f, false, true);
            }
            foreach (BattleChar battleChar in BattleSystem.instance.AllyTeam.AliveChars)
            {
                battleChar.Heal(Usestate_L, Usestate_L.GetStat.reg * 0.3f, false, true);
            }
        }
    }

    public class S_Gallanex_Rare_2 : Skill_Extended
    {
        public override void SkillUseSingle(Skill SkillD, List<BattleChar> Targets)
        {
            base.SkillUseSingle(SkillD, Targets);

            // One roll from 1 to 100 picks the card: 1 to 50 gives S_Gallanex_Rare_2_0 (50%), 51
            // to 80 gives _2_1 (30%), 81 to 88 gives _2_2 (8%), 89 and 90 give _2_3 (2%), 91 to 97
            // give _2_4 (7%), and 98 to 100 give _2_5 (3%).
            var a = UnityEngine.Random.Range(1, 101);
            Skill skill;
            if(a < 51)
            {
                skill = Skill.TempSkill("S_Gallanex_Rare_2_0", BChar, BChar.MyTeam);
            }
            else if(a < 81)
            {
                skill = Skill.TempSkill("S_Gallanex_Rare_2_1", BChar, BChar.MyTeam);
            }
            else if(a < 89)
            {
                skill = Skill.TempSkill("S_Gallanex_Rare_2_2", BChar, BChar.MyTeam);
            }
            else if (a < 91)
            {
                skill = Skill.TempSkill("S_Gallanex_Rare_2_3", BChar, BChar.MyTeam);
            }
            else if (a < 98)
            {
                skill = Skill.TempSkill("S_Gallanex_Rare_2_4", BChar, BChar.MyTeam);
            }
            else
            {
                skill = Skill.TempSkill("S_Gallanex_Rare_2_5", BChar, BChar.MyTeam);
            }

            // Whichever card was rolled goes into the hand.
            BattleSystem.instance.AllyTeam.Add(skill);
        }
    }
    public class S_Gallanex_Rare_2_0 : Skill_Extended
    {
        public override void SkillUseSingle(Skill SkillD, List<BattleChar> Targets)
        {
            base.SkillUseSingle(SkillD, Targets);
            // Gives S_Gallanex_Rare_2 back, so the roll can be made again.
            BattleSystem.instance.AllyTeam.Add(Skill.TempSkill("S_Gallanex_Rare_2", BChar, BChar.MyTeam));
        }
    }

    public class S_Gallanex_Rare_2_1 : Skill_Extended
    {
        public override void SkillUseSingle(Skill SkillD, List<BattleChar> Targets)
        {
            base.SkillUseSingle(SkillD, Targets);
            BattleSystem.instance.AllyTeam.Add(Skill.TempSkill("S_Gallanex_Rare_2", BChar, BChar.MyTeam));
        }
    }

    public class S_Gallanex_Rare_2_2 : Skill_Extended
    {
        public override void SkillUseSingle(Skill SkillD, List<BattleChar> Targets)
        {
            base.SkillUseSingle(SkillD, Targets);
            BattleSystem.instance.AllyTeam.Add(Skill.TempSkill("S_Gallanex_Rare_2", BChar, BChar.MyTeam));
        }
        /// <summary>
        /// Returning true removes Gallanex herself from the targets.
        /// </summary>
        public override bool TargetSelectExcept(BattleChar ExceptTarget)
        {
            return ExceptTarget.Info.KeyData == "Gallanex";
        }
    }

    public class S_Gallanex_Rare_2_3 : Skill_Extended
    {
        public override void SkillUseSingle(Skill SkillD, List<BattleChar> Targets)
        {
            base.SkillUseSingle(SkillD, Targets);

            foreach(BattleChar battleChar in ((BattleTeam)BattleSystem.instance.EnemyTeam).AliveChars)
            {
                // Deals 10 times reg, truncated, to every living enemy: reg 45 gives 450.
                battleChar.Damage(BChar, (int)(BChar.GetStat.reg * 10 ), false, true, false, 0, false, false, false);
            }
            foreach (BattleChar battleChar in BattleSystem.instance.AllyTeam.AliveChars)
            {
                // Every living ally then gets B_Gallanex_Rare_2_3_0; unlike the other results
                // shown, this card does not give S_Gallanex_Rare_2 back.
                battleChar.BuffAdd("B_Gallanex_Rare_2_3_0", BChar, true);
            }
        }

        /// <summary>
        /// Every character except Gallanex is removed from the targets.
        /// </summary>
        public override bool TargetSelectExcept(BattleChar ExceptTarget)
        {
            return ExceptTarget.Info.KeyData != "Gallanex";
        }
    }

    public class S_Gallanex_Rare_2_4 : Skill_Extended
    {
        public override void SkillUseSingle(Skill SkillD, List<BattleChar> Targets)
        {
            base.SkillUseSingle(SkillD, Targets);
            // Gives S_Gallanex_Rare_2 back, then deals 1 damage to every living ally.
            BattleSystem.instance.AllyTeam.Add(Skill.TempSkill("S_Gallanex_Rare_2", BChar, BChar.MyTeam));
            foreach (BattleChar battleChar in BattleSystem.instance.AllyTeam.AliveChars)
            {
                battleChar.Damage(BChar, 1, false, false, false, 0, false, false, false);
            }
        }
        public override void DiscardSingle(bool Click)
        {
            // When the card is discarded, SkillRandomUseIenum is queued through DelayInputAfter
            // with BChar and this skill.
            DelayInputAfter(BattleSystem.instance.SkillRandomUseIenum(BChar, MySkill, false, true, false));
        }
    }
}
