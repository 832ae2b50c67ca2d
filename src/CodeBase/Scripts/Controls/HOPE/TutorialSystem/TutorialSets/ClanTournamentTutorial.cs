/*
 * Tutorial set for clan tournaments, with a single sequence for the tournament unlock checkpoint.
 */
namespace TaltaTix.Hope.Tutorial
{
    using System.Collections.Generic;
    using TaltaTix.Hope.UserAuthentication;

    /// <summary>
    /// Plays tutorials for clan tournament.
    /// </summary>
    public class ClanTournamentTutorial : TutorialSet
    {
        public ClanTournamentTutorial(TutorialManager tutorialManager, TutorialSetType set, List<TutorialCheckpointData> checkpoints)
            : base(tutorialManager, set, checkpoints)
        {
            sequences = new Dictionary<TutorialCheckpoint, TutorialSequence>()
            {
                { TutorialCheckpoint.TournamentTapAnywhere, new SequenceJoinTournament(this) },
            };

            // Called after sequences is assigned here, so validation sees the filled dictionary.
            ValidateSequences();
        }
    }
}
