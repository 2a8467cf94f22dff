// Stand-in for the game's buffs, passives and equipment: what a character carries. Each adds its PlusStat
// and PlusPerStat to the holder's stats (GetStat) and receives the hooks it implements.
using GameDataEditor;

/// <summary>Flat stats; PlusStat adds to the holder's.</summary>
public class Stat
{
    public float maxhp, atk, reg, DeadImmune, hit, HEALTaken, DMGTaken, cri, crihit;
    public bool Stun;

    public void Add(Stat other)
    {
        maxhp += other.maxhp; atk += other.atk; reg += other.reg; DeadImmune += other.DeadImmune; hit += other.hit;
        HEALTaken += other.HEALTaken; DMGTaken += other.DMGTaken; cri += other.cri; crihit += other.crihit;
        Stun |= other.Stun;
    }
}

/// <summary>Percent stats: Damage scales damage dealt, MaxHP the maximum HP, Heal the reg (healing power).</summary>
public class PerStat
{
    public int Damage, MaxHP, Heal;

    public void Add(PerStat other)
    {
        Damage += other.Damage; MaxHP += other.MaxHP; Heal += other.Heal;
    }
}

/// <summary>Common part of everything attached to a character (and of card extensions).</summary>
public class CharAttachment
{
    public BattleChar BChar;
    public bool OnePassive;
    public Stat PlusStat = new Stat();
    public PerStat PlusPerStat = new PerStat();

    public virtual void Init()
    {
    }

    public virtual void FixedUpdate()
    {
    }
}

public class Buff : CharAttachment
{
    /// <summary>The character that gave the buff.</summary>
    public BattleChar Usestate_L;
    public int StackNum;
    /// <summary>This buff's own copy of its record.</summary>
    public GDEBuffData BuffData;
    /// <summary>Turns left; 0 = until removed.</summary>
    public int LifeTime;

    public virtual void BuffStat()
    {
    }

    public virtual string DescExtended() => BuffData.Description;

    /// <summary>Called when the buff runs out of turns, before it is removed.</summary>
    public virtual void DestroyByTurn()
    {
    }

    public void SelfDestroy() => BChar.RemoveBuff(this);

    public void SelfStackDestroy()
    {
        StackNum--;
        if (StackNum <= 0) SelfDestroy();
        else BattleSystem.Note($"{BChar} {BuffData.KeyID} loses a stack ({StackNum})");
    }

    public override string ToString() => BuffData.KeyID;
}

public class Passive_Char : CharAttachment
{
}

public class EquipBase : CharAttachment
{
    public GDEItemData ItemData;
}
