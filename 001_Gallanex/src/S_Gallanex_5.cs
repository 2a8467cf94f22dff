/*
 * B_Gallanex_5_T answers a hit of at least 1 damage that does not ignore defense by healing both
 * the attacker and the holder for half the source's reg, then shedding one stack.
 */
using GameDataEditor;
using System;

namespace Gallanex
{
    public class S_Gallanex_5 : Skill_Extended
    {
    }
    public class B_Gallanex_5_T : Buff, IP_DamageTake
    {
        public override string DescExtended()
        {
            // The text truncates: reg 45 shows 22, while each heal passes 22.5.
            return base.DescExtended().Replace("&a", ((int)(Usestate_L.GetStat.reg * 0.5f)).ToString());
        }
        public void DamageTake(BattleChar User, int Dmg, bool Cri, ref bool resist, bool NODEF = false, bool NOEFFECT = false, BattleChar Target = null)
        {
            if (Dmg >= 1 && !NODEF)
            {
                User.Heal(Usestate_L, Usestate_L.GetStat.reg * 0.5f);
                BChar.Heal(Usestate_L, Usestate_L.GetStat.reg * 0.5f);
                SelfStackDestroy();
            }
        }
    }
}
