/*
 * Numbers the tournament UI tabs explicitly, from Overview at 0 to Leaderboard at 4.
 */
namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public enum TournamentTabType
    {
        Overview = 0,
        Rewards = 1,
        Rules = 2,
        Summary = 3,
        Leaderboard = 4
    }
}
