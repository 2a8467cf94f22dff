/*
 * Removes one random debuff from the first target, if it has any.
 */
using GameDataEditor;
using System;
using System.Collections.Generic;

namespace Gallanex
{
    public class S_Gallanex_7 : Skill_Extended
    {

        public override void SkillUseSingle(Skill SkillD, List<BattleChar> Targets)
        {
            base.SkillUseSingle(SkillD, Targets);

            // The list is fetched twice; this count check keeps Random from drawing from an empty
            // list.
            if (Targets[0].GetBuffs(BattleChar.GETBUFFTYPE.DEBUFF, true, false).Count != 0)
            {
                Targets[0].GetBuffs(BattleChar.GETBUFFTYPE.DEBUFF, true, false).Random().SelfDestroy();
            }
        }
    }

}
