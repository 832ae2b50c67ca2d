/*
 * Declares tutorial callbacks: a recovery-checkpoint flag, a sequence-finished notification and
 * access to the UI handler.
 */
namespace TaltaTix.Hope.Tutorial
{
    public interface ITutorialEventHandler
    {
        bool IsRecoveryCheckpoint { get; }

        void OnSequenceFinished(TutorialSequence sequence);

        TutorialUIHandler UIHandler { get; }
    }
}
