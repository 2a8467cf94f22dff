// Stand-in for the game's skills: a card (Skill) with its own copy of its record, the extensions
// (Skill_Extended) that the record's class and enchants add to it, and an enemy's queued cast.
using System;
using System.Collections.Generic;
using System.Linq;
using GameDataEditor;

public class Skill
{
    public GDESkillData MySkill;
    public BattleChar Master;
    public readonly List<Skill_Extended> AllExtendeds = new List<Skill_Extended>();
    /// <summary>Excluded after use instead of going to the used pile.</summary>
    public bool isExcept;
    /// <summary>Turn ends left before the card leaves the hand; 0 = never.</summary>
    public int AutoDelete;
    public bool FreeUse;
    public bool PlusHit;

    public int AP => Math.Max(0, MySkill.UseAp + AllExtendeds.Sum(e => e.APChange));
    public bool IsHeal => MySkill.Effect_Target.HEAL_Per > 0;
    public bool IsDamage => MySkill.Effect_Target.DMG_Per > 0 || AllExtendeds.Any(e => e.SkillBasePlus.Target_BaseDMG > 0);

    /// <summary>HEAL_Per percent of the user's reg.</summary>
    public int TargetHeal => (int)(Master.GetStat.reg * MySkill.Effect_Target.HEAL_Per / 100f);

    /// <summary>DMG_Per percent of the user's atk plus the extensions' base damage, scaled by the user's and the extensions' Damage percent.</summary>
    public int TargetDamage
    {
        get
        {
            float baseDamage = Master.GetStat.atk * MySkill.Effect_Target.DMG_Per / 100f + AllExtendeds.Sum(e => e.SkillBasePlus.Target_BaseDMG);
            int per = Master.SumPerStat().Damage + AllExtendeds.Sum(e => e.PlusSkillPerStat.Damage);
            return Math.Max(0, (int)(baseDamage * (100 + per) / 100f));
        }
    }

    /// <summary>The description with each extension's values put in.</summary>
    public string Description => AllExtendeds.Aggregate(MySkill.Description, (desc, e) => e.DescExtended(desc));

    /// <summary>A new card of the key for master, with its own copy of the record and the record's class attached.</summary>
    public static Skill TempSkill(string key, BattleChar master, BattleTeam team)
    {
        var skill = new Skill { MySkill = GDEDataManager.Skill(key).Copy(), Master = master };
        if (!string.IsNullOrEmpty(skill.MySkill.Class)) skill.ExtendedAdd(GDEDataManager.Create<Skill_Extended>(skill.MySkill.Class, null));
        return skill;
    }

    public void ExtendedAdd(Skill_Extended extended)
    {
        extended.BChar = Master;
        extended.MySkill = this;
        AllExtendeds.Add(extended);
        extended.Init();
    }

    public override string ToString() => MySkill.KeyID;
}

public class SkillBaseStat
{
    public int Target_BaseDMG;
}

public class Skill_Extended : CharAttachment
{
    public Skill MySkill;
    public int APChange;
    public SkillBaseStat SkillBasePlus = new SkillBaseStat();
    public PerStat PlusSkillPerStat = new PerStat();

    /// <summary>When the card is played from the hand, before it is used.</summary>
    public virtual void SkillUseHand(BattleChar Target)
    {
    }

    public virtual void SkillUseSingle(Skill SkillD, List<BattleChar> Targets)
    {
    }

    /// <summary>After the skill has hit, healed and given its buffs.</summary>
    public virtual void SkillUseSingleAfter(Skill SkillD, List<BattleChar> Targets)
    {
    }

    public virtual void DiscardSingle(bool Click)
    {
    }

    /// <summary>True takes the character out of the skill's targets.</summary>
    public virtual bool TargetSelectExcept(BattleChar ExceptTarget) => false;

    /// <summary>Whether this enchant can go on MainSkill.</summary>
    public virtual bool CanSkillEnforce(Skill MainSkill) => true;

    public virtual string DescExtended(string desc) => desc;
}

public class SkillButton
{
    public delegate void SkillClickDel(SkillButton Mybutton);

    public Skill Myskill;
}

/// <summary>The hit's visual; the stand-in passes null.</summary>
public class SkillParticle
{
}

/// <summary>A skill an enemy has queued: it lands when CastSpeed reaches 0 (one less each turn end).</summary>
public class CastingSkill
{
    public Skill skill;
    public BattleChar Target;
    public int _CastSpeed;

    public int CastSpeed => _CastSpeed;

    public override string ToString() => $"{skill}@{Target}:{CastSpeed}";
}
