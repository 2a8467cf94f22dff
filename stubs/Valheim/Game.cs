// Stand-in for Valheim's Game: the running world's profile, world level and saving.
using UnityEngine;

public class Game : MonoBehaviour
{
    public static Game instance { get; private set; }
    public static int m_worldLevel;

    public PlayerProfile m_playerProfile = new PlayerProfile();

    private void Awake()
    {
        instance = this;
    }

    public PlayerProfile GetPlayerProfile() => m_playerProfile;

    public void IncrementPlayerStat(PlayerStatType stat, float amount = 1f)
    {
        var stats = m_playerProfile.m_playerStats[0].m_stats;
        stats.TryGetValue(stat, out float now);
        stats[stat] = now + amount;
    }

    /// <summary>
    /// Nothing is written to disk in this stub: a call only counts up m_saves, unlike Valheim,
    /// which saves the player profile.
    /// </summary>
    public void SavePlayerProfile(bool setLogoutPoint, bool logoutAfter = false)
    {
        m_playerProfile.m_saves++;
    }
}
