/*
 * Shows the quest-screen storytelling text once the quest dialog is initialized, rebuilding the
 * quest dialog first when the sequence runs in recovery. The tutorial panel is created on the
 * quest dialog before the localized text is shown.
 */
using System.Collections;
using TaltaTix.Hope.UI.QuestManagement;
using TaltaTix.Hope.UI.Tutorial;
using TaltaTix.Hope.UserAuthentication;
using static TaltaTix.Hope.UI.Tutorial.TutorialPanel;

namespace TaltaTix.Hope.Tutorial
{
	public class SequenceQuest1TextQuest : TutorialSequence
	{
		public SequenceQuest1TextQuest(ITutorialEventHandler handler) : base(handler) {}

		public override TutorialCheckpoint Checkpoint => TutorialCheckpoint.Quest1TextQuest;

		protected override void OnStart() {}

		protected override IEnumerator OnWaitDialogToDisplayRoutine()
		{
			if(IsRecovery)
			{
				yield return SequenceHelper.RecoverQuestDialog();
			}
			yield return SequenceHelper.WaitUntilQuestDialogInitialized();
		}

		protected override IEnumerator OnUpdateRoutine()
		{
			QuestDialog panel = CreateTutorialPanel<QuestDialog>();
			yield return ShowStorytellingDialog(LocalizationKeyExtension.Get("tutorial/storytelling/story-alysha-quest-screen", null, true), 
				false);
		}
	}
}
