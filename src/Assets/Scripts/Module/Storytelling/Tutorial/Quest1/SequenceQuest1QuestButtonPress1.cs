/*
 * Configures the shared quest-button-press step for the first press: the base class is told not to
 * show its info panel, and the title and message are left empty.
 */
using TaltaTix.Hope.UI.Tutorial;

namespace TaltaTix.Hope.Tutorial
{
    public class SequenceQuest1QuestButtonPress1 : BaseSequenceQuestButtonPress
    {
        public SequenceQuest1QuestButtonPress1(ITutorialEventHandler handler) : base(handler) {}

        public override TutorialCheckpoint Checkpoint => TutorialCheckpoint.Quest1ButtonPress1;

        protected override bool ShouldDisplayInfoPanel => false;

        protected override string InfoTitle => string.Empty;
        protected override string InfoMessage => string.Empty;
    }
}
