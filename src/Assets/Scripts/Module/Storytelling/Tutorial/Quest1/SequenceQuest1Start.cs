/*
 * Opens the first quest tutorial: waits until the main menu dialog is showing, then plays the
 * localized opening storytelling dialog and ends when that routine completes.
 */
using System.Collections;
using TaltaTix.Hope.UI.MainMenu;

namespace TaltaTix.Hope.Tutorial
{
	public class SequenceQuest1Start : TutorialSequence
	{
		public SequenceQuest1Start(ITutorialEventHandler handler) : base(handler) {}

		public override TutorialCheckpoint Checkpoint => TutorialCheckpoint.Quest1Start;

		protected override void OnStart() {}

		protected override IEnumerator OnWaitDialogToDisplayRoutine()
		{
			yield return new UnityEngine.WaitUntil(() => tutorialEventHandler.UIHandler.CurrentShowingDialog 
						   is MainMenuDialog);
		}

		protected override IEnumerator OnUpdateRoutine()
		{
			yield return ShowStorytellingDialog(
				LocalizationKeyExtension.Get("tutorial/storytelling/story-alysha-tutorial-dialog-start", null, true), true);
		}
	}
}
