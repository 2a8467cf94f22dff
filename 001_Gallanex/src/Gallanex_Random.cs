/*
 * Battle hooks for a Gallanex character: a rare skill that puts a copy of another skill in hand
 * and then fires six follow-up hits, stat buffs, enemy skill extensions that spread healing, an
 * equipment piece that caps stacks of B_Gallanex_P_0, and an item skill that draws cards. The rare
 * skill stores its first target in SaveTarget during SkillUseSingle, and its coroutines read that
 * field later, so SkillUseSingle must run before them. Delayed work is queued through
 * BattleSystem.DelayInput and DelayInputAfter, so it runs after the current input instead of
 * inline. Several hooks find allies by the key "Gallanex".
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameDataEditor;
namespace Gallanex
{
    #region 스킬
    public class S_Gallanex_Rare_2_5 : Skill_Extended
    {
        /// <summary>
        /// Holds the first target of the last use so the queued hits can aim at it after
        /// SkillUseSingle has returned.
        /// </summary>
        BattleChar SaveTarget;
        public override void SkillUseSingle(Skill SkillD, List<BattleChar> Targets)
        {
            base.SkillUseSingle(SkillD, Targets);
            // Only the first target is kept, so on a multi-target use the follow-up hits all go to
            // that single character.
            SaveTarget = Targets[0];
            // A copy of S_Gallanex_Rare_2 goes to the ally hand each time this skill is used.
            BattleSystem.instance.AllyTeam.Add(Skill.TempSkill("S_Gallanex_Rare_2", BChar, BChar.MyTeam), true);
            // Delay is queued rather than called, so the follow-up hits start after this use has
            // finished resolving.
            BattleSystem.DelayInput(Delay());
        }

        public override void DiscardSingle(bool Click)
        {
            // Discarding queues SkillRandomUseIenum for this same skill instead of acting right
            // away, so a discard also sets off the skill.
            BattleSystem.DelayInputAfter(BattleSystem.instance.SkillRandomUseIenum(BChar, MySkill, false, true, false));
        }

        public IEnumerator Delay()
        {
            // Waiting one physics step lets the current use settle before the six hits are queued.
            yield return new WaitForFixedUpdate();
            // Each pass queues one Ienum(), so six 66-base-damage hits are scheduled in order,
            // each followed by a 0.2 second real-time pause.
            for (int i = 0; i < 6; i++)
            {
                BattleSystem.DelayInputAfter(Ienum());
            }
        }

        public IEnumerator Ienum(int Num)
        {
            Skill Tempskill = Skill.TempSkill(GDEItemKeys.Skill_S_TW_Red_0, BChar, BChar.MyTeam);
            Skill_Extended Temp = new Skill_Extended
            {
                PlusSkillPerStat =
                {
                    Damage =
                        -(int) Misc.PerToNum(Tempskill.MySkill.Effect_Target.DMG_Per, 50)
                }
            };
            Tempskill.ExtendedAdd(Temp);
            Tempskill.isExcept = true;
            Tempskill.FreeUse = true;
            Tempskill.PlusHit = true;
            if (SaveTarget.IsDead)
            {
                BChar.ParticleOut(MySkill, Tempskill, BChar.BattleInfo.EnemyList.Random());
            }
            else
            {
                BChar.ParticleOut(MySkill, Tempskill, SaveTarget);
            }
            yield return new WaitForSecondsRealtime(0.2f);

        }

        /// <summary>
        /// Builds one free, extra-hit copy of the King skill with 66 added to its base damage and
        /// shoots it at SaveTarget. isExcept, FreeUse and PlusHit are set on the temporary skill
        /// before it fires.
        /// </summary>
        public IEnumerator Ienum()
        {
            Skill Tempskill = Skill.TempSkill(GDEItemKeys.Skill_S_S4_King_P2Start_1, BChar, BChar.MyTeam);
            Skill_Extended Temp = new Skill_Extended
            {
                SkillBasePlus =
                {
                    Target_BaseDMG = 66
                }
            };
            Tempskill.ExtendedAdd(Temp);
            Tempskill.isExcept = true;
            Tempskill.FreeUse = true;
            Tempskill.PlusHit = true;
            // If the saved target died before this hit came up, no shot is fired and only the
            // pause runs, so the remaining hits in the queue are lost.
            if (!SaveTarget.IsDead)
            {
                BChar.ParticleOut(MySkill, Tempskill, SaveTarget);
            }
            yield return new WaitForSecondsRealtime(0.2f);

        }

    }
    #endregion
    #region 버프
    public class B_Gallanex_Rare_2_1 : Buff
    {
        public override void BuffStat()
        {
            base.BuffStat();
            // Adds 10 to damage taken and 10 to crihit on the holder.
            PlusStat.DMGTaken = 10;
            PlusStat.crihit = 10;
        }
    }

    public class B_Gallanex_Rare_2_2 : Buff
    {
        public override void BuffStat()
        {
            base.BuffStat();
            // Adds 10 to the percentage damage stat and 10 to cri.
            PlusPerStat.Damage = 10;
            PlusStat.cri = 10;
        }
    }

    public class B_Gallanex_Rare_2_3 : Buff
    {
        public override void Init()
        {
            base.Init();
        }
    }

    public class B_Gallanex_Rare_2_3_0 : Buff
    {
        public override void BuffStat()
        {
            base.BuffStat();
            // Adds 100 to both the percentage damage and the percentage heal stats while the buff
            // is held.
            PlusPerStat.Damage = 100;
            PlusPerStat.Heal = 100;
        }
    }
    #endregion
    #region 에너미스킬
    public class SkillEn_Gallanex_0 : Skill_Extended
    {
        public override void SkillUseHand(BattleChar Target)
        {
            base.SkillUseHand(Target);
            // Nothing happens unless an ally with the key "Gallanex" is present.
            BattleChar BC = BattleSystem.instance.AllyList.FirstOrDefault(Ally => Ally.Info.KeyData == "Gallanex");
            if (BC != null)
            {
                foreach (BattleChar Char in BattleSystem.instance.EnemyTeam.AliveChars)
                {
                    // Every living enemy and then every living ally heals by half of Gallanex's reg;
                    // for example, a reg of 20 gives 10 each.
                    Char.Heal(BC, BC.GetStat.reg * 0.5f);
                }

                foreach (BattleChar Char in BattleSystem.instance.AllyTeam.AliveChars)
                {
                    // Allies get the same amount as enemies; with two enemies and three allies
                    // alive, all five characters are healed.
                    Char.Heal(BC, BC.GetStat.reg * 0.5f);
                }
            }
        }
    }

    public class SkillEn_Gallanex_1 : Skill_Extended
    {
        public override void Init()
        {
            base.Init();
            // Lowers the AP cost of the enforced skill by one.
            APChange = -1;
        }

        public override bool CanSkillEnforce(Skill MainSkill)
        {
            // Only healing skills costing at least 1 AP qualify, so the -1 change never applies to
            // a skill that costs 0.
            return MainSkill.IsHeal && MainSkill.AP >= 1 && base.CanSkillEnforce(MainSkill);
        }

        public override void SkillUseSingle(Skill SkillD, List<BattleChar> Targets)
        {
            base.SkillUseSingle(SkillD, Targets);
        }

        public override void SkillUseSingleAfter(Skill SkillD, List<BattleChar> Targets)
        {
            // After the healing skill resolves, one random enemy is also healed by half the
            // skill's TargetHeal; for example, a TargetHeal of 30 gives 15.
            BChar.BattleInfo.EnemyList.Random().Heal(BChar, SkillD.TargetHeal * 0.5f);
        }
    }
    #endregion
    #region 장비
    public class Equip_Gallanex_0 : EquipBase, IP_SkillUse_User
    {
        public override void Init()
        {
            base.Init();
            // The wearer deals 50 less percentage damage and gains 30 percentage heal.
            PlusPerStat.Damage = -50;
            PlusPerStat.Heal = 30;
        }

        public void SkillUse(Skill SkillD, List<BattleChar> Targets)
        {
            if (BChar.Info.KeyData != "Gallanex")
            {
                foreach (BattleChar AllyChar in BattleSystem.instance.AllyList)
                {
                    AllyChar.BuffAdd("B_Gallanex_P_0", BChar, false, 0, false, -1, false);
                    // When anyone other than Gallanex uses a skill, every ally gets a stack of
                    // B_Gallanex_P_0 and its maximum stack is set to 10 on the buff's data.
                    if (AllyChar.BuffReturn("B_Gallanex_P_0").BuffData.MaxStack != 10)
                    {
                        // The cap is written on BuffData, so a Gallanex use that raised it to 20
                        // is set back to 10 by the next non-Gallanex use.
                        AllyChar.BuffReturn("B_Gallanex_P_0").BuffData.MaxStack = 10;
                    }

                    int Stack = AllyChar.BuffReturn("B_Gallanex_P_0").StackNum;
                    if (Stack > 10)
                    {
                        // This trims any stacks above the cap of 10; for example, 12 stacks runs i
                        // = 12 and 11, so two stacks are removed and 10 remain.
                        for (int i = Stack; i > 10; i--)
                        {
                            AllyChar.BuffReturn("B_Gallanex_P_0").SelfStackDestroy();
                        }
                    }
                }
            }
            else
            {
                // When Gallanex uses a skill, the cap rises to 20, but only on allies that already
                // hold the buff. Stacks are never added here.
                foreach (BattleChar AllyChar in BattleSystem.instance.AllyList.Where(
                             AllyChar =>
                                 AllyChar.BuffFind("B_Gallanex_P_0", false) &&
                                 AllyChar.BuffReturn("B_Gallanex_P_0").BuffData.MaxStack != 20))
                {
                    AllyChar.BuffReturn("B_Gallanex_P_0").BuffData.MaxStack = 20;
                }
            }
        }
    }
    #endregion
    #region 아이템
    public class S_Gallanex_LucyD : Skill_Extended
    {

        public override void SkillUseSingle(Skill SkillD, List<BattleChar> Targets)
        {
            base.SkillUseSingle(SkillD, Targets);
            // Two cards are drawn before the copy is added, so the copy does not take one of the
            // draws.
            BattleSystem.instance.AllyTeam.Draw(2);
            foreach (BattleChar ally in BattleSystem.instance.AllyList)
            {
                if (ally.Info.KeyData == "Gallanex")
                {
                    // Only the first ally with the key "Gallanex" gets the added copy, because the
                    // loop breaks after it.
                    Skill S1 = Skill.TempSkill("S_Gallanex_0", ally, ally.MyTeam);
                    // isExcept is set on the copy before it is added to the hand.
                    S1.isExcept = true;
                    BattleSystem.instance.AllyTeam.Add(S1, true);
                    break;
                }
            }
        }
    }
    #endregion
}
