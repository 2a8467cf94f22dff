/*
 * Sets this skill's target base damage bonus to 110% of reg, truncated, and renews it on every
 * FixedUpdate so it follows reg. B_Gallanex_4_T raises damage taken by 20 per stack.
 */
using GameDataEditor;
using System;

namespace Gallanex
{
    public class S_Gallanex_4 : Skill_Extended
    {
        /// <summary>
        /// Reg 40 gives 44; reg 45 gives 49.5, truncated to 49.
        /// </summary>
        public int plusDamage => (int)(BChar.GetStat.reg * 1.1f);
        public override string DescExtended(string desc)
        {
            return base.DescExtended(desc).Replace("&a", plusDamage.ToString());
        }
        public override void FixedUpdate()
        {
            SkillBasePlus.Target_BaseDMG = plusDamage;
            base.FixedUpdate();
        }
        public override void Init()
        {
            // Also set in Init, so the bonus is in place before the first FixedUpdate.
            SkillBasePlus.Target_BaseDMG = plusDamage;
            OnePassive = true;
            base.Init();
        }
    }
    public class B_Gallanex_4_T : Buff
    {
        public override void BuffStat()
        {
            base.BuffStat();
            PlusStat.DMGTaken = 20f * StackNum;
        }
    }
}
