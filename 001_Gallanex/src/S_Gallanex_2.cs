/*
 * Draws a card; then, if the targeted enemy has a queued skill, lets the player pick one of two
 * cards that shift the cast speed of that enemy's whole queue by one shared amount. The target is
 * kept in savetarget because Del runs later, after the selection, and needs it.
 */
using GameDataEditor;
using System.Collections.Generic;
using static BattleSystem;

namespace Gallanex
{
    public class S_Gallanex_2 : Skill_Extended
    {
        BattleChar savetarget;

        public override void SkillUseSingle(Skill SkillD, List<BattleChar> Targets)
        {
            // Targets[0] is treated as an enemy, and the choice is offered only when its queue's
            // first entry exists.
            savetarget = Targets[0];

            BattleSystem.instance.AllyTeam.Draw();
            if ((savetarget as BattleEnemy).SkillQueue.Count != 0 && (savetarget as BattleEnemy).SkillQueue[0] != null)
            {
                var list = new List<Skill>();
                list.Add(Skill.TempSkill("S_Gallanex_2_1", BChar, BChar.MyTeam));
                list.Add(Skill.TempSkill("S_Gallanex_2_0", BChar, BChar.MyTeam));
                DelayInput(I_OtherSkillSelect(list, Del, I2.Loc.ScriptLocalization.System_SkillSelect.EffectSelect, false, false, true, false, true));
                base.SkillUseSingle(SkillD, Targets);
            }

        }

        private void Del(SkillButton Mybutton)
        {
            // The first queued skill's speed sets the shift applied to every entry.
            var num = (savetarget as BattleEnemy).SkillQueue[0].CastSpeed;
            if (Mybutton.Myskill.MySkill.KeyID == "S_Gallanex_2_0")
            {
                foreach (CastingSkill castingSkill in (savetarget as BattleEnemy).SkillQueue)
                {
                    // Shifts every entry so the first lands at 1 and the gaps between entries are
                    // kept: speeds 3 and 5 become 1 and 3.
                    castingSkill._CastSpeed -= num - 1;
                }
            }
            else
            {
                foreach (CastingSkill castingSkill in (savetarget as BattleEnemy).SkillQueue)
                {
                    // Shifts every entry so the first lands at 99: speeds 3 and 5 become 99 and
                    // 101.
                    castingSkill._CastSpeed -= num - 99;
                }
            }
        }
    }
    public class S_Gallanex_2_0 : Skill_Extended
    {
    }
    public class S_Gallanex_2_1 : Skill_Extended
    {

    }
}
