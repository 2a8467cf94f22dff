/*
 * Puts two cards into the hand and defines two opposed buffs, each of which sheds one stack at a
 * time. B_Gallanex_3_0 weakens its holder and loses a stack from Hit when the damage is at least
 * 1. B_Gallanex_3_1 strengthens its holder and loses a stack from AttackEffect when the reported
 * damage is at least 1.
 */
using GameDataEditor;
using System.Collections.Generic;

namespace Gallanex
{
    /// <summary>
    /// Adds both S_Gallanex_3_0 and S_Gallanex_3_1 to the hand.
    /// </summary>
    public class S_Gallanex_3 : Skill_Extended
    {
        public override void SkillUseSingle(Skill SkillD, List<BattleChar> Targets)
        {
            BattleSystem.instance.AllyTeam.Add(Skill.TempSkill("S_Gallanex_3_0", BChar, BChar.MyTeam));
            BattleSystem.instance.AllyTeam.Add(Skill.TempSkill("S_Gallanex_3_1", BChar, BChar.MyTeam));
        }
    }
    public class S_Gallanex_3_0 : Skill_Extended
    {

    }
    public class S_Gallanex_3_1 : Skill_Extended
    {

    }
    public class B_Gallanex_3_0 : Buff, IP_Hit
    {
        public void Hit(SkillParticle SP, int Dmg, bool Cri)
        {
            if (Dmg >= 1)
            {
                SelfStackDestroy();
            }
        }

        public override void BuffStat()
        {
            // BuffStat sets fixed values and does not call base, so extra stacks do not change
            // them: 25% less damage and max HP, and 25 more damage taken.
            PlusPerStat.Damage = -25;
            PlusPerStat.MaxHP = -25;
            PlusStat.DMGTaken = 25f;
        }
    }

    public class B_Gallanex_3_1 : Buff, IP_SkillUse_Target
    {
        public override void BuffStat()
        {
            // The same fixed values mirrored upward, also the same for any stack count.
            PlusPerStat.Damage = 25;
            PlusPerStat.MaxHP = 25;
            PlusStat.HEALTaken = 25f;
        }
        public void AttackEffect(BattleChar hit, SkillParticle SP, int DMG, bool Cri)
        {
            if (DMG >= 1)
            {
                SelfStackDestroy();
            }
        }
    }
}
