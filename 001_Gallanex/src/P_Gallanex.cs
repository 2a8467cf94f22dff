using GameDataEditor;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static BattleSystem;

namespace Gallanex
{
    /// <summary>
    /// Passive for the healer: each skill she uses adds a stack of B_Gallanex_P_0 to every ally, and
    /// every enemy keeps one B_Gallanex_P_T tied to her.
    /// </summary>
    public class P_Gallanex : Passive_Char, IP_SkillUse_User
    {
        public override void Init()
        {
            base.Init();
            OnePassive = true;
        }
        /// <summary>
        /// Only skills whose Master is this character count, so skills used by other allies add no
        /// stacks.
        /// </summary>
        public void GallanexPassive_0(Skill skill)
        {
            if (skill.Master == BChar)
            {
                GallanexPassive_0(BChar);
            }
        }
        /// <summary>
        /// Static so other code can grant the stacks with any character as the source; the buff
        /// goes to the whole AllyList, her included.
        /// </summary>
        public static void GallanexPassive_0(BattleChar Gallanex)
        {
            foreach (BattleAlly battleAlly in BattleSystem.instance.AllyList)
            {
                battleAlly.BuffAdd("B_Gallanex_P_0", Gallanex);
            }
        }
        public void SkillUse(Skill SkillD, List<BattleChar> Targets)
        {
            GallanexPassive_0(SkillD);
        }
        /// <summary>
        /// Runs every frame so enemies that join mid-battle also get the marker; the BuffFind check
        /// keeps it to one instance per enemy.
        /// </summary>
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Outside battle the instance is null and there are no enemies to mark.
            if(BattleSystem.instance != null)
            {
                foreach (BattleEnemy battleEnemy in BattleSystem.instance.EnemyList)
                {
                    if (!battleEnemy.BuffFind("B_Gallanex_P_T"))
                    {
                        battleEnemy.BuffAdd("B_Gallanex_P_T", BChar);
                    }
                }
            }
        }

    }
    /// <summary>
    /// Per stack: +2 DeadImmune, and a StackNum percent chance to turn a hit into a heal.
    /// </summary>
    public class B_Gallanex_P_0 : Buff, IP_DamageTake
    {
        public override void BuffStat()
        {
            base.BuffStat();
            PlusStat.DeadImmune = 2 * StackNum;
        }
        public override string DescExtended()
        {
            return base.DescExtended().Replace("&a", StackNum.ToString());
        }
        public void DamageTake(BattleChar User, int Dmg, bool Cri, ref bool resist, bool NODEF = false, bool NOEFFECT = false, BattleChar Target = null)
        {
            // Range(1, 101) gives 1..100, so the chance is StackNum percent: with 30 stacks a roll
            // of 30 or less converts. Hits of 0 and NODEF hits are never converted.
            if (Dmg >= 1 && !NODEF && !(UnityEngine.Random.Range(1, 101) > StackNum))
            {
                // The hit is resisted and healed for the same amount instead, with the attacker as
                // the healer.
                resist = true;
                BChar.Heal(User, Dmg);
            }
        }
    }
    /// <summary>
    /// Applied by Gallanex's heals; each stack lowers damage by 2% and hit by 2.
    /// </summary>
    public class B_Gallanex_P_1 : Buff
    {
        public override void Init()
        {
            base.Init();
            // StackNum == 5 triggers only on the exact fifth stack, and only in battle.
            if(BattleSystem.instance != null && StackNum == 5)
            {
                bool val = false;
                foreach (BattleChar battleChar in BattleSystem.instance.AllyTeam.AliveChars)
                {
                    if (battleChar.BuffFind("B_Gallanex_Rare_1_1"))
                    {
                        val = true;
                    }
                }
                if (val)
                {
                    // If any living ally has B_Gallanex_Rare_1_1, the fifth stack turns into damage
                    // of 4 times the source's reg (reg 50 gives 200) and the buff ends.
                    BChar.Damage(Usestate_L, (int)(Usestate_L.GetStat.reg * 4), false, true, false, 0, false, false, false);
                    SelfDestroy();
                }
            }
        }
        public override void BuffStat()
        {
            base.BuffStat();
            PlusPerStat.Damage = -2 * StackNum;
            PlusStat.hit = -2 * StackNum;
        }
    }
    /// <summary>
    /// Marker on every enemy whose IP_HealChange hook sees each heal.
    /// </summary>
    public class B_Gallanex_P_T : Buff, IP_HealChange
    {
        public override void Init()
        {
            base.Init();
        }
        public void HealChange(BattleChar Healer, BattleChar HealedChar, ref int HealNum, bool Cri)
        {
            // Heals from the buff's source add a stack of B_Gallanex_P_1 to whoever was healed.
            if (Healer == Usestate_L)
            {
                HealedChar.BuffAdd("B_Gallanex_P_1", Usestate_L);
            }
            bool val = false;
            foreach (BattleChar battleChar in BattleSystem.instance.AllyTeam.AliveChars)
            {
                if (battleChar.BuffFind("B_Gallanex_Rare_0"))
                {
                    val = true;
                }
            }
            // While any living ally has B_Gallanex_Rare_0, heals from ally healers deal their amount
            // as damage to this buff's holder, and the heal itself becomes 0.
            if (val && Healer.Info.Ally)
            {
                // HealNum is read before it is zeroed, so the delayed damage keeps the original
                // amount.
                DelayInput(GallanexDamage(Healer, HealNum));
                HealNum = 0;
            }

        }
        IEnumerator GallanexDamage(BattleChar battleChar,int num)
        {
            BChar.Damage(battleChar, num, false, true, false, 0, false, false, false);
            yield break;
        }
    }
}
