// Stand-in for Valheim's PlayerStatType: the counters the game keeps per player.
public enum PlayerStatType
{
    Deaths = 0, CraftsOrUpgrades = 1, Builds = 2, Jumps = 3, Cheats = 4, EnemyHits = 5, EnemyKills = 6,
    EnemyKillsLastHits = 7, PlayerHits = 8, PlayerKills = 9, HitsTakenEnemies = 10, Tree = 11, BossKills = 12, BossLastHits = 13
}
