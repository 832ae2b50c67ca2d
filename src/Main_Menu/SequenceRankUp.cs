/*
 * Registers the rank-up dialog tutorial. PVPRankUpTutorial maps the RankUpDialog checkpoint to
 * SequenceRankUp, whose routine waits a single frame and shows no tutorial UI of its own.
 */
using System.Collections;

namespace TaltaTix.Hope.Tutorial
{
    public class PVPRankUpTutorial : TutorialSet
    {
        public PVPRankUpTutorial(TutorialManager tutorialManager, TutorialSetType set,
          System.Collections.Generic.List<UserAuthentication.TutorialCheckpointData> checkpoints)
          : base(tutorialManager, set, checkpoints)
        {
            sequences = new System.Collections.Generic.Dictionary<TutorialCheckpoint, TutorialSequence>()
            {
                { TutorialCheckpoint.RankUpDialog, new SequenceRankUp(this) },
            };

            ValidateSequences();
        }
    }

    public class SequenceRankUp : TutorialSequence
    {
        public SequenceRankUp(ITutorialEventHandler handler) : base(handler)
        {

        }

        public override TutorialCheckpoint Checkpoint => TutorialCheckpoint.RankUpDialog;

        protected override void OnStart()
        {

        }

        protected override IEnumerator OnUpdateRoutine()
        {
            // A single null yield lets the coroutine complete on the next frame.
            yield return null;
        }
    }
}
