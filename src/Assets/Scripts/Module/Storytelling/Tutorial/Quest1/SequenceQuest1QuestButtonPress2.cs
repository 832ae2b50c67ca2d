/*
 * Configures the shared quest-button-press step for the second press. It turns on the base class's
 * info panel with a fixed English title and a two-line message about claiming quest rewards.
 */
using TaltaTix.Hope.UI.Tutorial;

namespace TaltaTix.Hope.Tutorial
{
    public class SequenceQuest1QuestButtonPress2 : BaseSequenceQuestButtonPress
    {
        public SequenceQuest1QuestButtonPress2(ITutorialEventHandler handler) : base(handler) {}

        public override TutorialCheckpoint Checkpoint => TutorialCheckpoint.Quest1ButtonPress2;

        protected override bool ShouldDisplayInfoPanel => true;

        protected override string InfoTitle => "CLAIM REWARDS!";
        protected override string InfoMessage => "When you completed a quest \n you can claim your rewards here";
    }
}
