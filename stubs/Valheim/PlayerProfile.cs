// Stand-in for Valheim's PlayerProfile: the character's id and its stat counters.
using System.Collections.Generic;

public class PlayerProfile
{
    public long m_playerID;
    public PlayerStats[] m_playerStats = { new PlayerStats() };
    /// <summary>How many times the profile was saved.</summary>
    public int m_saves;

    public class PlayerStats
    {
        public Dictionary<PlayerStatType, float> m_stats = new Dictionary<PlayerStatType, float>();
    }

    public long GetPlayerID() => m_playerID;
}
