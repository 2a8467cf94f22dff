using GameDataEditor;

namespace Gallanex
{
    public class S_Gallanex_6 : Skill_Extended
    {
    }
    /// <summary>
    /// Damage the holder deals is given as a heal to the target instead (not while the damage is
    /// only previewed). A damaging skill ends one stack and adds six CC resistance stacks.
    /// </summary>
    public class B_Gallanex_6_T : Buff, IP_SkillUse_User_After, IP_DamageChange
    {
        public int DamageChange(Skill SkillD, BattleChar Target, int Damage, ref bool Cri, bool View)
        {
            if (!View) Target.Heal(BChar, 0, Damage, 0);
            return 0;
        }

        public void SkillUseAfter(Skill SkillD)
        {
            if(SkillD.IsDamage)
            {
                SelfStackDestroy();
                BChar.BuffAdd(GDEItemKeys.Buff_B_Common_CCRsis, BChar);
                BChar.BuffAdd(GDEItemKeys.Buff_B_Common_CCRsis, BChar);
                BChar.BuffAdd(GDEItemKeys.Buff_B_Common_CCRsis, BChar);
                BChar.BuffAdd(GDEItemKeys.Buff_B_Common_CCRsis, BChar);
                BChar.BuffAdd(GDEItemKeys.Buff_B_Common_CCRsis, BChar);
                BChar.BuffAdd(GDEItemKeys.Buff_B_Common_CCRsis, BChar);
            }
        }
    }
}
