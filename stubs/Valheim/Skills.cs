// Stand-in for Valheim's Skills: the player's skill levels.
using System.Collections.Generic;

/// <summary>
/// A skill is added on its first SetLevel; an unset skill gives factor 0, a set one its level
/// divided by 100.
/// </summary>
public class Skills
{
    private readonly List<Skill> _skills = new List<Skill>();

    public enum SkillType
    {
        None = 0, Swords = 1, Knives = 2, Clubs = 3, Polearms = 4, Spears = 5, Blocking = 6, Axes = 7, Bows = 8,
        Unarmed = 11, Pickaxes = 12, WoodCutting = 13, Jump = 100, Sneak = 101, Run = 102, Swim = 103, Cooking = 105,
        Crafting = 107, All = 999
    }

    public class SkillDef
    {
        public SkillType m_skill;
    }

    public class Skill
    {
        public SkillDef m_info;
        public float m_level;
    }

    public List<Skill> GetSkillList() => _skills;

    public void SetLevel(SkillType type, float level)
    {
        Skill skill = _skills.Find(s => s.m_info.m_skill == type);
        if (skill == null) _skills.Add(skill = new Skill { m_info = new SkillDef { m_skill = type } });
        skill.m_level = level;
    }

    public float GetSkillFactor(SkillType type)
    {
        Skill skill = _skills.Find(s => s.m_info.m_skill == type);
        return skill != null ? skill.m_level / 100f : 0f;
    }
}
