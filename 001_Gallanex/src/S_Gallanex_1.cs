/*
 * Turns one skill into a choice among three or four effect cards, shown through the selection
 * window, and resolves the picked card in Del by its KeyID. Picking the fourth card,
 * S_Gallanex_1_3, puts a fresh copy of this skill into the hand with its target heal percent set
 * to 40, and Turn raises that to 60 at a later player turn. The option classes only fill in their
 * description numbers. B_Gallanex_1_S and B_Gallanex_1_Sleep are the buffs added by the second
 * option, and the sleep ends as soon as its holder takes damage.
 */
using GameDataEditor;
using System;
using System.Collections.Generic;
using static BattleSystem;

namespace Gallanex
{
    public class S_Gallanex_1 : Skill_Extended, IP_PlayerTurn
    {
        /// <summary>
        /// Runs at the player turn; only a heal percent of exactly 40, as set by Del's last branch,
        /// is raised to 60, and any other value is left alone.
        /// </summary>
        public void Turn()
        {
            if (MySkill.MySkill.Effect_Target.HEAL_Per == 40)
            {
                MySkill.MySkill.Effect_Target.HEAL_Per = 60;
            }
        }

        public override void SkillUseSingle(Skill SkillD, List<BattleChar> Targets)
        {
            base.SkillUseSingle(SkillD, Targets);

            // The first three options are always offered; each is a temporary skill owned by BChar
            // that serves only as a button in the selection.
            var list = new List<Skill>();
            list.Add(Skill.TempSkill("S_Gallanex_1_0", BChar, BChar.MyTeam));
            list.Add(Skill.TempSkill("S_Gallanex_1_1", BChar, BChar.MyTeam));
            list.Add(Skill.TempSkill("S_Gallanex_1_2", BChar, BChar.MyTeam));

            // The fourth option shows only when Gallanex has more than 9 passive stacks, so 10 or
            // more.
            if(BChar.BuffFind("B_Gallanex_P_0"))
            {
                if(BChar.BuffReturn("B_Gallanex_P_0").StackNum > 9)
                {
                    list.Add(Skill.TempSkill("S_Gallanex_1_3", BChar, BChar.MyTeam));
                }
            }

            // The selection coroutine is handed to DelayInput, and Del is later called with the
            // button the player picked.
            DelayInput(I_OtherSkillSelect(list, Del, I2.Loc.ScriptLocalization.System_SkillSelect.EffectSelect, false, false, true, false, true));
        }

        /// <summary>
        /// Branches on the picked card's KeyID; the list built above holds only four IDs, so the
        /// last branch is reached only by S_Gallanex_1_3.
        /// </summary>
        private void Del(SkillButton Mybutton)
        {
            if (Mybutton.Myskill.MySkill.KeyID == "S_Gallanex_1_0")
            {
                // Adds 80% of reg to the party barrier, cast to int so it truncates: reg 47 gives
                // 37.6, which is added as 37.
                BattleSystem.instance.AllyTeam.partybarrier.BarrierHP += (int)(BChar.GetStat.reg * 0.8f);
            }
            else if (Mybutton.Myskill.MySkill.KeyID == "S_Gallanex_1_1")
            {
                // Second option: B_Gallanex_1_S grants AP at the next player turn, and
                // B_Gallanex_1_Sleep stuns Gallanex until she takes damage.
                BChar.BuffAdd("B_Gallanex_1_S", BChar);
                BChar.BuffAdd("B_Gallanex_1_Sleep", BChar);
            }
            else if (Mybutton.Myskill.MySkill.KeyID == "S_Gallanex_1_2")
            {
                var index = MySkill.TargetHeal;

                // Third option heals every living enemy, then every living ally, for 30% of reg,
                // the same figure that S_Gallanex_1_2 shows.
                foreach (BattleChar battleChar in ((BattleTeam)BattleSystem.instance.EnemyTeam).AliveChars)
                {
                    battleChar.Heal(BChar, BChar.GetStat.reg * 0.3f);
                }
                foreach (BattleChar battleChar in BattleSystem.instance.AllyTeam.AliveChars)
                {
                    battleChar.Heal(BChar, BChar.GetStat.reg * 0.3f);
                }
            }
            else
            {
                // Fourth option: a new copy of this skill enters the hand with its target heal
                // percent at 40, and its Turn later lifts it to 60.
                var skill = Skill.TempSkill("S_Gallanex_1", BChar, BChar.MyTeam);
                BattleSystem.instance.AllyTeam.Add(skill);
                skill.MySkill.Effect_Target.HEAL_Per = 40;
            }
        }
    }
    public class S_Gallanex_1_0 : Skill_Extended
    {
        public override string DescExtended(string desc)
        {
            // Shows the 80% of reg that the first option adds to the barrier.
            return base.DescExtended(desc).Replace("&a", BattleChar.CalculationResult(BChar.GetStat.reg, 80).ToString());
        }
    }
    public class S_Gallanex_1_1 : Skill_Extended
    {
    }
    public class S_Gallanex_1_2 : Skill_Extended
    {
        public override string DescExtended(string desc)
        {
            // Shows the 30% of reg that the third option heals.
            return base.DescExtended(desc).Replace("&a", BattleChar.CalculationResult(BChar.GetStat.reg, 30).ToString());
        }
    }
    public class S_Gallanex_1_3 : Skill_Extended
    {
    }
    public class S_Gallanex_1_3_0 : Skill_Extended
    {
        public override void SkillUseSingle(Skill SkillD, List<BattleChar> Targets)
        {
            base.SkillUseSingle(SkillD, Targets);
            // Puts a copy of S_Gallanex_1 into the hand and marks it excluded.
            var skill = Skill.TempSkill("S_Gallanex_1", BChar, BChar.MyTeam);
            BattleSystem.instance.AllyTeam.Add(skill);
            skill.isExcept = true;
        }
    }

    public class B_Gallanex_1_S : Buff, IP_PlayerTurn
    {
        public override string DescExtended()
        {
            return base.DescExtended().Replace("&a", (StackNum * 2).ToString());
        }
        public void Turn()
        {
            // At the player turn, adds 2 AP per stack (3 stacks give 6), then removes the whole
            // buff, so it pays out once.
            BattleSystem.instance.AllyTeam.AP += (2 * StackNum);
            SelfDestroy();
        }
    }

    public class B_Gallanex_1_Sleep : Buff, IP_DamageTake
    {
        public override void Init()
        {
            base.Init();
            // The stun lasts for as long as the buff exists.
            PlusStat.Stun = true;
        }
        public void DamageTake(BattleChar User, int Dmg, bool Cri, ref bool resist, bool NODEF = false, bool NOEFFECT = false, BattleChar Target = null)
        {
            // Any damage taken, with no check on its amount, ends the buff and with it the stun.
            SelfDestroy();
        }
    }
    public class B_Gallanex_1 : Buff
    {
        public override void BuffStat()
        {
            base.BuffStat();
            // Each stack adds 5% damage and 5 healing received, so 4 stacks give +20% and +20.
            PlusPerStat.Damage = 5 * StackNum;
            PlusStat.HEALTaken = 5 * StackNum;
        }
    }
}
