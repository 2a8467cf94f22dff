// Stand-in for the game's characters in battle: stats summed from what they carry, buffs that stack,
// heal and damage with their hooks (receivers: see BattleSystem.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using GameDataEditor;
using UnityEngine;

public class Character
{
    public string KeyData;
    public bool Ally;
}

public class BattleChar
{
    public enum GETBUFFTYPE { ALL, BUFF, DEBUFF }

    public Character Info;
    public BattleTeam MyTeam;
    public BattleSystem BattleInfo;
    /// <summary>Stats before what the character carries (the host or a test may change them).</summary>
    public Stat BaseStat = new Stat();
    public int HP;
    public readonly List<Buff> Buffs = new List<Buff>();
    public Passive_Char Passive;
    public readonly List<EquipBase> Equips = new List<EquipBase>();

    public bool IsDead => HP <= 0;
    public int MaxHP => Math.Max(1, (int)GetStat.maxhp);

    /// <summary>Buffs, passive and equipment, as a snapshot (hooks may add or remove buffs).</summary>
    public List<CharAttachment> Parts()
    {
        var parts = new List<CharAttachment>(Buffs);
        if (Passive != null) parts.Add(Passive);
        parts.AddRange(Equips);
        return parts;
    }

    public List<T> Hooks<T>() => Parts().OfType<T>().ToList();

    public PerStat SumPerStat()
    {
        var per = new PerStat();
        foreach (CharAttachment part in Parts())
        {
            (part as Buff)?.BuffStat();
            per.Add(part.PlusPerStat);
        }
        return per;
    }

    /// <summary>Base stats plus every PlusStat (after each buff's BuffStat); MaxHP and Heal percents applied.</summary>
    public Stat GetStat
    {
        get
        {
            PerStat per = SumPerStat();
            var stat = new Stat();
            stat.Add(BaseStat);
            foreach (CharAttachment part in Parts()) stat.Add(part.PlusStat);
            stat.maxhp = stat.maxhp * (100 + per.MaxHP) / 100f;
            stat.reg = stat.reg * (100 + per.Heal) / 100f;
            return stat;
        }
    }

    /// <summary>Adds a stack (up to this buff's own MaxStack) or a new buff; Init runs on every add.</summary>
    public Buff BuffAdd(string key, BattleChar UseState, bool hide = false, int PlusTagPer = 0, bool debuffnonuser = false, int RemainTime = -1, bool StringHide = false)
    {
        GDEBuffData data = GDEDataManager.Buff(key);
        Buff buff = BuffReturn(key);
        if (buff != null)
        {
            if (buff.StackNum < buff.BuffData.MaxStack) buff.StackNum++;
            buff.LifeTime = RemainTime > 0 ? RemainTime : data.LifeTime;
        }
        else
        {
            buff = GDEDataManager.Create(data.Class, () => new Buff());
            buff.BChar = this;
            buff.Usestate_L = UseState;
            buff.StackNum = 1;
            buff.BuffData = data.Copy();
            buff.LifeTime = RemainTime > 0 ? RemainTime : data.LifeTime;
            Buffs.Add(buff);
        }
        BattleSystem.Note($"{this} gets {key} from {UseState} ({buff.StackNum})");
        buff.Init();
        HP = Math.Min(HP, MaxHP);
        return buff;
    }

    public bool BuffFind(string key, bool b = false) => BuffReturn(key) != null;

    public Buff BuffReturn(string key, bool b = false) => Buffs.FirstOrDefault(x => x.BuffData.KeyID == key);

    public List<Buff> GetBuffs(GETBUFFTYPE type, bool b1, bool b2)
        => Buffs.Where(x => type == GETBUFFTYPE.ALL || x.BuffData.Debuff == (type == GETBUFFTYPE.DEBUFF)).ToList();

    /// <summary>Takes the buff off; HP stays within the new MaxHP (as after every add).</summary>
    public void RemoveBuff(Buff buff)
    {
        if (!Buffs.Remove(buff)) return;
        BattleSystem.Note($"{this} loses {buff}");
        HP = Math.Min(HP, MaxHP);
    }

    /// <summary>Equips an item: its class gets this character and Init.</summary>
    public EquipBase EquipAdd(string key)
    {
        GDEItemData data = GDEDataManager.Item(key);
        EquipBase equip = GDEDataManager.Create(data.Class, () => new EquipBase());
        equip.BChar = this;
        equip.ItemData = data;
        Equips.Add(equip);
        equip.Init();
        BattleSystem.Note($"{this} equips {key}");
        return equip;
    }

    /// <summary>
    /// Heals HealNum (cut to int, raised by HEALTaken percent); IP_HealChange on this character's objects
    /// may change it, then HP rises up to MaxHP and IP_Healed gets the amount and the overheal.
    /// </summary>
    public int Heal(BattleChar Healer, float HealNum, bool Cri = false, bool Force = false)
    {
        if (IsDead) return 0;
        int num = (int)((int)HealNum * (100f + GetStat.HEALTaken) / 100f);
        foreach (IP_HealChange hook in Hooks<IP_HealChange>()) hook.HealChange(Healer, this, ref num, Cri);
        if (IsDead) return 0;
        num = Math.Max(0, num);
        int max = MaxHP;
        int applied = Math.Max(0, Math.Min(num, max - HP));
        int overHeal = num - applied;
        HP += applied;
        BattleSystem.Note($"{Healer} heals {this} by {num} (HP {HP}/{max}{(overHeal > 0 ? ", overheal " + overHeal : "")})");
        foreach (IP_Healed hook in Hooks<IP_Healed>()) hook.Healed(Healer, this, num, Cri, overHeal);
        return num;
    }

    /// <summary>Heals HealNum plus RegPer percent of the healer's reg plus PlusHeal: Heal(healer, 0, n, 0) heals n.</summary>
    public int Heal(BattleChar Healer, float RegPer, int HealNum, float PlusHeal)
        => Heal(Healer, Healer.GetStat.reg * RegPer / 100f + HealNum + PlusHeal);

    /// <summary>
    /// IP_DamageTake on this character's objects first (they may resist it); Pain damage is passed to them
    /// as NODEF and skips the party barrier. Then DMGTaken percent, the barrier (allies), HP.
    /// </summary>
    public virtual int Damage(BattleChar User, int Dmg, bool Cri, bool Pain = false, bool NOEFFECT = false, int PlusPenetration = 0, bool IgnorehealPro = false, bool HealingPro = false, bool OnlyUnscaleTime = false)
    {
        if (IsDead) return 0;
        bool resist = false;
        foreach (IP_DamageTake hook in Hooks<IP_DamageTake>()) hook.DamageTake(User, Dmg, Cri, ref resist, Pain, NOEFFECT, this);
        if (resist)
        {
            BattleSystem.Note($"{this} resists {Dmg} damage from {User}");
            return 0;
        }
        int num = Math.Max(0, (int)(Dmg * (100f + GetStat.DMGTaken) / 100f));
        PartyBarrier barrier = MyTeam.partybarrier;
        if (Info.Ally && !Pain && barrier.BarrierHP > 0 && num > 0)
        {
            int absorbed = Math.Min(num, barrier.BarrierHP);
            barrier.BarrierHP -= absorbed;
            num -= absorbed;
            BattleSystem.Note($"barrier absorbs {absorbed} ({barrier.BarrierHP} left)");
        }
        HP = Math.Max(0, HP - num);
        BattleSystem.Note($"{User} deals {num} damage to {this} (HP {HP}/{MaxHP}){(IsDead ? ", falls" : "")}");
        return num;
    }

    /// <summary>value * per / 100, cut to int, plus plus.</summary>
    public static int CalculationResult(float value, int per, int plus = 0) => (int)(value * per / 100f) + plus;

    public Vector3 GetTopPos() => Vector3.zero;

    /// <summary>Uses skill on target as an effect of source (no card moves).</summary>
    public void ParticleOut(Skill source, Skill skill, BattleChar target)
    {
        BattleInfo.UseSkill(skill, new List<BattleChar> { target });
    }

    public override string ToString() => Info.KeyData;
}

public class BattleAlly : BattleChar
{
}

public class BattleEnemy : BattleChar
{
    public readonly List<CastingSkill> SkillQueue = new List<CastingSkill>();
}
