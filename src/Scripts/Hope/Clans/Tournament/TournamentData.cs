/*
 * Lists tournament phases, with None as the zero default, and the notification events named around
 * tournament and round start and end.
 */
namespace TaltaTix.Hope.Clans.Tournament
{
    public enum TournamentPhase
    {
        None,
        WaitingRegistration,
        Registration,
        WaitingTournament,
        RoundBattle,
        RoundProcessing,
        TournamentEnd
    }

    public enum TournamentNotificationEvent
    {
        AboutToStart,
        Started,
        RoundAboutToEnd,
        Ended,
        RoundEnded
    }
}
