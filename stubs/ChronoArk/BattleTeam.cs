// Stand-in for the game's battle teams: members, the ally hand, deck and piles, AP and the party barrier.
using System.Collections.Generic;
using System.Linq;

public class PartyBarrier
{
    public int BarrierHP;
}

public class BattleTeam
{
    public readonly List<BattleChar> Chars = new List<BattleChar>();
    public readonly List<Skill> Hand = new List<Skill>();
    public readonly List<Skill> Deck = new List<Skill>();
    public readonly List<Skill> UsedDeck = new List<Skill>();
    public readonly List<Skill> Excepted = new List<Skill>();
    public int AP;
    public int MaxAP = 3;
    public PartyBarrier partybarrier = new PartyBarrier();

    /// <summary>A fresh list each call: damage may kill while a caller walks it.</summary>
    public List<BattleChar> AliveChars => Chars.Where(c => !c.IsDead).ToList();

    /// <summary>Puts a card in the hand (the flag changes nothing here).</summary>
    public void Add(Skill skill, bool b = false)
    {
        Hand.Add(skill);
        BattleSystem.Note($"hand + {skill}");
    }

    /// <summary>Draws from the deck; an empty deck is refilled from the used pile, shuffled.</summary>
    public void Draw(int n = 1)
    {
        for (int i = 0; i < n; i++)
        {
            if (Deck.Count == 0)
            {
                Deck.AddRange(Shuffled(UsedDeck));
                UsedDeck.Clear();
            }
            if (Deck.Count == 0) return;
            Skill card = Deck[0];
            Deck.RemoveAt(0);
            Hand.Add(card);
            BattleSystem.Note($"draw {card}");
        }
    }

    public static List<Skill> Shuffled(List<Skill> cards)
    {
        var rest = new List<Skill>(cards);
        var shuffled = new List<Skill>();
        while (rest.Count > 0)
        {
            Skill card = rest.Random();
            rest.Remove(card);
            shuffled.Add(card);
        }
        return shuffled;
    }
}
