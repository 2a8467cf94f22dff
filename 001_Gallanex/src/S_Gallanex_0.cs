using GameDataEditor;
using System;
using System.Collections.Generic;
using static BattleSystem;

namespace Gallanex
{
    /// <summary>
    /// Puts a random non-disposable skill whose User is "Gallanex" into the hand. It is excluded and
    /// AutoDelete is 2.
    /// </summary>
    public class S_Gallanex_0 : Skill_Extended
    {
        public override void Init()
        {
            base.Init();
        }

        public override void SkillUseSingle(Skill SkillD, List<BattleChar> Targets)
        {
            var skillDataList = new List<GDESkillData>();

            // If no skill data matches, the list is empty and Random() has nothing to pick.
            foreach(GDESkillData gDESkillData in PlayData.ALLSKILLLIST)
            {
                if(gDESkillData.User == "Gallanex" && !gDESkillData.Disposable)
                {
                    skillDataList.Add(gDESkillData);
                }
            }

            var skill = Skill.TempSkill(skillDataList.Random().KeyID, BChar, BChar.MyTeam);
            BattleSystem.instance.AllyTeam.Add(skill);
            skill.isExcept = true;
            skill.AutoDelete = 2;
        }
    }
}
