// Stand-in for the game's battle engine (BattleSystem): a plain battle that lets the character mod run.
// The host (or a test) starts it with StartBattle, plays cards with PlayCard, runs the queue with
// RunQueue, ticks frames with Tick and turns with EndTurn / StartPlayerTurn, and answers each
// I_OtherSkillSelect through SkillSelect. UnityEngine.Random (seed it with InitState) makes every draw.
//
// Who receives each hook ("objects" of a character = its buffs, its passive and its equipment):
//   IP_SkillUse_User        the user's objects, after the card's own SkillUseSingle
//   IP_DamageChange         the user's objects, per target, before the hit (View is false: nothing previews)
//   IP_SkillUse_Target      the user's objects, after each hit
//   IP_Hit                  the hit character's objects, after each hit
//   IP_SkillUse_User_After  the user's objects, after the skill has hit, healed and given its buffs
//   IP_DamageTake           the damaged character's objects, in every Damage call, before HP changes
//   IP_HealChange           the healed character's objects (so B_Gallanex_P_T on an enemy sees the heals on that enemy)
//   IP_Healed               the healed character's objects, after HP changes
//   IP_PlayerTurn           every character's objects and the extensions of the cards in the ally hand, at each player turn start
//   IP_TurnEnd              every character's objects and the extensions of the cards in the ally hand, at each turn end
//   FixedUpdate             every character's objects and the extensions of the cards in the ally hand, on each Tick
//
// A skill use: AP paid (unless FreeUse), SkillUseSingle of each extension, IP_SkillUse_User, then per
// target: damage (if the skill deals any) with its hooks, heal (HEAL_Per of reg), the record's buffs;
// then SkillUseSingleAfter and IP_SkillUse_User_After. A played card then goes to the excluded pile
// (isExcept or Disposable) or the used pile. DelayInput and DelayInputAfter queue coroutines; RunQueue
// runs the DelayInput ones first, then the DelayInputAfter ones, each to its end with StartCoroutine (a
// yielded IEnumerator runs in place, waits just go on), until nothing is queued.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameDataEditor;
using UnityEngine;

public class BattleSystem : MonoBehaviour
{
    public static BattleSystem instance;
    private static readonly List<IEnumerator> s_input = new List<IEnumerator>();
    private static readonly List<IEnumerator> s_after = new List<IEnumerator>();

    public List<BattleAlly> AllyList = new List<BattleAlly>();
    public List<BattleEnemy> EnemyList = new List<BattleEnemy>();
    public BattleTeam AllyTeam = new BattleTeam();
    public BattleTeam EnemyTeam = new BattleTeam();
    public int TurnNum;
    /// <summary>What happened, line by line.</summary>
    public readonly List<string> Events = new List<string>();
    /// <summary>Answers a skill selection (offered skills, window text); the first one unless the driver says otherwise.</summary>
    public Func<List<Skill>, string, Skill> SkillSelect = (skills, text) => skills[0];

    public static void Note(string line)
    {
        if (instance != null) instance.Events.Add(line);
    }

    /// <summary>Sets up a battle of these characters (keys of character records), deals the first hand.</summary>
    public static BattleSystem StartBattle(IEnumerable<string> allies, IEnumerable<string> enemies)
    {
        GDEDataManager.Init();
        s_input.Clear();
        s_after.Clear();
        BattleSystem battle = new GameObject("BattleSystem").AddComponent<BattleSystem>();
        instance = battle;
        var deck = new List<Skill>();
        foreach (string key in allies)
        {
            BattleAlly ally = battle.Join(new BattleAlly(), key, battle.AllyTeam, true);
            battle.AllyList.Add(ally);
            deck.AddRange(GDEDataManager.Characters[key].Skills.Select(s => Skill.TempSkill(s, ally, battle.AllyTeam)));
        }
        foreach (string key in enemies) battle.EnemyList.Add(battle.Join(new BattleEnemy(), key, battle.EnemyTeam, false));
        battle.AllyTeam.Deck.AddRange(BattleTeam.Shuffled(deck));
        foreach (BattleEnemy enemy in battle.EnemyList) battle.QueueCasts(enemy);
        battle.Tick();
        battle.StartPlayerTurn();
        battle.RunQueue();
        return battle;
    }

    private T Join<T>(T c, string key, BattleTeam team, bool ally) where T : BattleChar
    {
        GDECharacterData data = GDEDataManager.Characters[key];
        c.Info = new Character { KeyData = key, Ally = ally };
        c.MyTeam = team;
        c.BattleInfo = this;
        c.BaseStat = new Stat { maxhp = data.MaxHP, atk = data.Atk, reg = data.Reg };
        c.HP = data.MaxHP;
        team.Chars.Add(c);
        if (!string.IsNullOrEmpty(data.Passive))
        {
            c.Passive = GDEDataManager.Create<Passive_Char>(data.Passive, null);
            c.Passive.BChar = c;
            c.Passive.Init();
        }
        return c;
    }

    public void EndBattle()
    {
        if (instance == this) instance = null;
        Destroy(gameObject);
    }

    public BattleChar Find(string key) => AllyTeam.Chars.Concat(EnemyTeam.Chars).FirstOrDefault(c => c.Info.KeyData == key);

    private void QueueCasts(BattleEnemy enemy)
    {
        foreach (GDECastData cast in GDEDataManager.Characters[enemy.Info.KeyData].Casts)
        {
            enemy.SkillQueue.Add(new CastingSkill { skill = Skill.TempSkill(cast.Skill, enemy, EnemyTeam), Target = AllyTeam.AliveChars.Random(), _CastSpeed = cast.CastSpeed });
        }
    }

    public static void DelayInput(IEnumerator routine) => s_input.Add(routine);

    public static void DelayInputAfter(IEnumerator routine) => s_after.Add(routine);

    public void RunQueue()
    {
        while (s_input.Count + s_after.Count > 0)
        {
            List<IEnumerator> list = s_input.Count > 0 ? s_input : s_after;
            IEnumerator routine = list[0];
            list.RemoveAt(0);
            StartCoroutine(routine);
        }
    }

    /// <summary>The selection window: whoever drives the battle (SkillSelect) picks; del gets the pick.</summary>
    public static IEnumerator I_OtherSkillSelect(List<Skill> skills, SkillButton.SkillClickDel del, string desc, bool b1, bool b2, bool b3, bool b4, bool b5)
    {
        Skill chosen = instance.SkillSelect(skills, desc);
        Note($"{desc}: {string.Join(" | ", skills)} -> {chosen}");
        del(new SkillButton { Myskill = chosen });
        yield break;
    }

    /// <summary>Uses the skill on a random target it allows, without paying for it.</summary>
    public IEnumerator SkillRandomUseIenum(BattleChar user, Skill skill, bool b1, bool b2, bool b3)
    {
        List<BattleChar> targets = TargetsOf(skill, Candidates(skill).Random());
        skill.FreeUse = true;
        if (targets != null) UseSkill(skill, targets);
        yield break;
    }

    /// <summary>Living characters the skill may target (TargetSelectExcept true = left out). Ally and enemy are seen from its user.</summary>
    public List<BattleChar> Candidates(Skill skill)
    {
        BattleTeam own = skill.Master.MyTeam;
        BattleTeam other = own == AllyTeam ? EnemyTeam : AllyTeam;
        IEnumerable<BattleChar> side;
        switch (skill.MySkill.Target)
        {
            case "self": side = new[] { skill.Master }; break;
            case "ally": side = own.Chars; break;
            default: side = other.Chars; break;
        }
        return side.Where(c => !c.IsDead && !skill.AllExtendeds.Any(e => e.TargetSelectExcept(c))).ToList();
    }

    /// <summary>The targets of one use: the chosen one (null = the first candidate); null if the choice is not a candidate.</summary>
    public List<BattleChar> TargetsOf(Skill skill, BattleChar chosen)
    {
        List<BattleChar> candidates = Candidates(skill);
        chosen = chosen ?? candidates.FirstOrDefault();
        return chosen != null && candidates.Contains(chosen) ? new List<BattleChar> { chosen } : null;
    }

    private bool CanUse(Skill skill)
    {
        BattleChar user = skill.Master;
        if (user.IsDead || user.GetStat.Stun)
        {
            Note($"{user} cannot act");
            return false;
        }
        if (!skill.FreeUse && user.Info.Ally && AllyTeam.AP < skill.AP)
        {
            Note($"not enough AP for {skill} ({AllyTeam.AP}/{skill.AP})");
            return false;
        }
        return true;
    }

    /// <summary>Plays a card from the ally hand on target (null = the first candidate); false if it cannot be played.</summary>
    public bool PlayCard(Skill card, BattleChar target)
    {
        List<BattleChar> targets = TargetsOf(card, target);
        if (targets == null)
        {
            Note($"{target} is not a target of {card}");
            return false;
        }
        if (!AllyTeam.Hand.Contains(card) || !CanUse(card)) return false;
        AllyTeam.Hand.Remove(card);
        foreach (Skill_Extended extended in card.AllExtendeds.ToList()) extended.SkillUseHand(targets.FirstOrDefault());
        UseSkill(card, targets);
        (card.isExcept || card.MySkill.Disposable ? AllyTeam.Excepted : AllyTeam.UsedDeck).Add(card);
        return true;
    }

    /// <summary>Uses a skill on these targets (see the top of this file); no card moves.</summary>
    public bool UseSkill(Skill skill, List<BattleChar> targets)
    {
        if (!CanUse(skill)) return false;
        BattleChar user = skill.Master;
        if (!skill.FreeUse && user.Info.Ally) AllyTeam.AP -= skill.AP;
        Note($"{user} uses {skill} on {string.Join(", ", targets)}");
        foreach (Skill_Extended extended in skill.AllExtendeds.ToList()) extended.SkillUseSingle(skill, targets);
        foreach (IP_SkillUse_User hook in user.Hooks<IP_SkillUse_User>()) hook.SkillUse(skill, targets);
        foreach (BattleChar target in targets)
        {
            if (target.IsDead) continue;
            if (skill.IsDamage)
            {
                int damage = skill.TargetDamage;
                bool cri = false;
                foreach (IP_DamageChange hook in user.Hooks<IP_DamageChange>()) damage = hook.DamageChange(skill, target, damage, ref cri, false);
                int dealt = target.Damage(user, damage, cri);
                foreach (IP_SkillUse_Target hook in user.Hooks<IP_SkillUse_Target>()) hook.AttackEffect(target, null, dealt, cri);
                foreach (IP_Hit hook in target.Hooks<IP_Hit>()) hook.Hit(null, dealt, cri);
            }
            if (skill.IsHeal) target.Heal(user, skill.TargetHeal);
            foreach (string buff in skill.MySkill.Effect_Target.Buffs) target.BuffAdd(buff, user);
        }
        foreach (Skill_Extended extended in skill.AllExtendeds.ToList()) extended.SkillUseSingleAfter(skill, targets);
        foreach (IP_SkillUse_User_After hook in user.Hooks<IP_SkillUse_User_After>()) hook.SkillUseAfter(skill);
        return true;
    }

    /// <summary>Discards a card from the hand; its extensions get DiscardSingle.</summary>
    public void Discard(Skill card)
    {
        AllyTeam.Hand.Remove(card);
        AllyTeam.UsedDeck.Add(card);
        Note($"discard {card}");
        foreach (Skill_Extended extended in card.AllExtendeds.ToList()) extended.DiscardSingle(true);
    }

    /// <summary>Puts an enchant (a record naming a Skill_Extended class) on a card, if it accepts the card.</summary>
    public bool Enchant(string key, Skill card)
    {
        Skill_Extended extended = GDEDataManager.Create<Skill_Extended>(GDEDataManager.Item(key).Class, null);
        if (!extended.CanSkillEnforce(card))
        {
            Note($"{key} cannot go on {card}");
            return false;
        }
        card.ExtendedAdd(extended);
        Note($"{card} gets {key}");
        return true;
    }

    private IEnumerable<object> EveryReceiver()
    {
        var receivers = new List<object>();
        foreach (BattleChar c in AllyTeam.Chars.Concat(EnemyTeam.Chars)) receivers.AddRange(c.Parts());
        foreach (Skill card in AllyTeam.Hand.ToList()) receivers.AddRange(card.AllExtendeds);
        return receivers;
    }

    /// <summary>One frame: FixedUpdate on every character's objects and on the cards in the hand.</summary>
    public void Tick()
    {
        foreach (CharAttachment part in EveryReceiver()) part.FixedUpdate();
    }

    /// <summary>AP back to its maximum, a draw (4 on the first turn, then 2), then IP_PlayerTurn.</summary>
    public void StartPlayerTurn()
    {
        TurnNum++;
        AllyTeam.AP = AllyTeam.MaxAP;
        Note($"-- player turn {TurnNum} --");
        AllyTeam.Draw(TurnNum == 1 ? 4 : 2);
        foreach (IP_PlayerTurn hook in EveryReceiver().OfType<IP_PlayerTurn>()) hook.Turn();
    }

    /// <summary>IP_TurnEnd, buffs lose a turn (DestroyByTurn at 0), AutoDelete cards count down, then the enemies' casts count down and land.</summary>
    public void EndTurn()
    {
        Note($"-- turn {TurnNum} ends --");
        foreach (IP_TurnEnd hook in EveryReceiver().OfType<IP_TurnEnd>()) hook.TurnEnd();
        foreach (BattleChar c in AllyTeam.Chars.Concat(EnemyTeam.Chars))
        {
            foreach (Buff buff in c.Buffs.ToList())
            {
                if (buff.LifeTime > 0 && --buff.LifeTime == 0)
                {
                    buff.DestroyByTurn();
                    buff.SelfDestroy();
                }
            }
        }
        foreach (Skill card in AllyTeam.Hand.ToList())
        {
            if (card.AutoDelete > 0 && --card.AutoDelete == 0)
            {
                AllyTeam.Hand.Remove(card);
                Note($"{card} leaves the hand (AutoDelete)");
            }
        }
        foreach (BattleEnemy enemy in EnemyList.Where(e => !e.IsDead).ToList())
        {
            foreach (CastingSkill cast in enemy.SkillQueue.ToList())
            {
                if (--cast._CastSpeed > 0) continue;
                enemy.SkillQueue.Remove(cast);
                BattleChar target = cast.Target.IsDead ? AllyTeam.AliveChars.Random() : cast.Target;
                cast.skill.FreeUse = true;
                if (target != null) UseSkill(cast.skill, new List<BattleChar> { target });
            }
            if (enemy.SkillQueue.Count == 0) QueueCasts(enemy);
        }
    }
}
