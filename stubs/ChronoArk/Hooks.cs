// Stand-in for the game's hook interfaces (IP_*), written as the mod implements them. Who receives each
// hook is listed at the top of BattleSystem.cs.
using System.Collections.Generic;

public interface IP_SkillUse_User
{
    void SkillUse(Skill SkillD, List<BattleChar> Targets);
}

public interface IP_SkillUse_User_After
{
    void SkillUseAfter(Skill SkillD);
}

public interface IP_DamageChange
{
    int DamageChange(Skill SkillD, BattleChar Target, int Damage, ref bool Cri, bool View);
}

public interface IP_SkillUse_Target
{
    void AttackEffect(BattleChar hit, SkillParticle SP, int DMG, bool Cri);
}

public interface IP_Hit
{
    void Hit(SkillParticle SP, int Dmg, bool Cri);
}

public interface IP_DamageTake
{
    void DamageTake(BattleChar User, int Dmg, bool Cri, ref bool resist, bool NODEF = false, bool NOEFFECT = false, BattleChar Target = null);
}

public interface IP_HealChange
{
    void HealChange(BattleChar Healer, BattleChar HealedChar, ref int HealNum, bool Cri);
}

public interface IP_Healed
{
    void Healed(BattleChar Healer, BattleChar HealedChar, int HealNum, bool Cri, int OverHeal);
}

public interface IP_PlayerTurn
{
    void Turn();
}

public interface IP_TurnEnd
{
    void TurnEnd();
}
