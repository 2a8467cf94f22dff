/*
 * Loads the skill's particle, heals every living enemy and then every living ally for 45% of reg,
 * and draws a card.
 */
using GameDataEditor;
using System;
using System.Collections.Generic;
using static BattleSystem;

namespace Gallanex
{
    public class S_Gallanex_8 : Skill_Extended
    {
        public override void Init()
        {
            base.Init();
            
        }
        public override string DescExtended(string desc)
        {
            // Shows the 45% of reg that the heals use.
            return base.DescExtended(desc).Replace("&a", BattleChar.CalculationResult(BChar.GetStat.reg, 45).ToString());
        }

        public override void SkillUseSingle(Skill SkillD, List<BattleChar> Targets)
        {
            base.SkillUseSingle(SkillD, Targets);
            // The particle path comes from the skill's data and is loaded under the UI manage
            // type.
            AddressableLoadManager.Instantiate(MySkill.MySkill.Particle_Path, AddressableLoadManager.ManageType.UI);

            foreach (BattleChar battleChar in ((BattleTeam)BattleSystem.instance.EnemyTeam).AliveChars)
            {
                // Enemies are healed before allies, each for reg times 0.45, so reg 40 gives 18.
                battleChar.Heal(BChar, BChar.GetStat.reg * 0.45f);
            }
            foreach (BattleChar battleChar in BattleSystem.instance.AllyTeam.AliveChars)
            {
                battleChar.Heal(BChar, BChar.GetStat.reg * 0.45f);
            }
            BattleSystem.instance.AllyTeam.Draw();
        }
    }
}
