/*
 * Builds the second quest's tutorial set with a single sequence, mapping Quest2Start to
 * SequenceQuest2Start with the set itself as event handler, then validates the map.
 */
using System.Collections.Generic;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.Tutorial
{
    public class Quest2Tutorial : TutorialSet
    {
        public Quest2Tutorial(TutorialManager tutorialManager, TutorialSetType set, List<TutorialCheckpointData> checkpoints) : base(tutorialManager, set, checkpoints)
        {
            sequences = new Dictionary<TutorialCheckpoint, TutorialSequence>
            {
                {TutorialCheckpoint.Quest2Start,         new SequenceQuest2Start(this)}, 
            };
            ValidateSequences();
        }
    }
}
