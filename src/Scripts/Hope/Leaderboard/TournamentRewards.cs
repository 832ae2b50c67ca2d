/*
 * Declares whether leaderboard data is per player or per clan, and which tab is meant.
 */
namespace TaltaTix.Hope.Leaderboard
{
    public enum LeaderboardDataType
    {
        Player,
        Clan
    }

    public enum LeaderboardTabType
    {
        PVP,
        Tournament
    }
}
