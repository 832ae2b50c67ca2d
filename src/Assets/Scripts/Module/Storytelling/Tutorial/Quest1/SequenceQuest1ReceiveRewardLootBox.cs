/*
 * Runs the reward part of the first quest once the loot box reward dialog is showing. It waits in
 * two stages on the same trigger. The first stage waits for the dialog's reward animation to
 * finish; after a reset, the second waits for the player to press the highlighted Done button.
 * Each handler unsubscribes itself before finishing the trigger.
 */
using System.Collections;
using TaltaTix.Hope.QuestManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.LootBox;
using static TaltaTix.Hope.UI.Tutorial.TutorialPanel;
using Debug = UnityEngine.Debug;

namespace TaltaTix.Hope.Tutorial
{
	public class SequenceQuest1ReceiveRewardLootBox : TutorialSequence
	{
		private LootBoxRewardDialog rewardDialog;
		private HopeButton doneButton = default;

		public SequenceQuest1ReceiveRewardLootBox(ITutorialEventHandler handler) : base(handler) { }

		public override TutorialCheckpoint Checkpoint => TutorialCheckpoint.Quest1ReceiveReward;

		/// <summary>
		/// Marked as a sub-checkpoint; SequenceQuest1OpenLootBox reports this checkpoint as its
		/// SubCheckpoint when the tutorial loot box exists.
		/// </summary>
		public override bool IsSubCheckpoint => true;

		protected override void OnStart() { }

		protected override IEnumerator OnWaitDialogToDisplayRoutine()
		{
			yield return new UnityEngine.WaitUntil(() => tutorialEventHandler.UIHandler.CurrentShowingDialog 
						   is LootBoxRewardDialog);
		}

		protected override IEnumerator OnUpdateRoutine()
		{
			trigger.Reset(float.MaxValue);
			rewardDialog = CreateTutorialPanel<LootBoxRewardDialog>();
			Debug.Assert(rewardDialog != null, "Current showing dialog not LootBoxReward dialog");

			HideBlackCurtain(true);

			rewardDialog.RewardAnimationFinish += OnRewardAnimationFinish;
		    // The Done button is fetched now but only wired up in ExplainDoneButton, after the
		    // animation stage.
		    doneButton = rewardDialog.GetDoneButton();
        
			yield return trigger;

			// The animation handler has already finished the trigger, so it is reset before it
			// gates the Done-button stage.
			trigger.Reset(float.MaxValue);

		    yield return ExplainDoneButton();

            // Pairs with HideBlackCurtain(true) set before the animation stage.
            HideBlackCurtain(false);
		}

		private void OnRewardAnimationFinish()
		{
			rewardDialog.RewardAnimationFinish -= OnRewardAnimationFinish;
			trigger.Finish();
		}

		private IEnumerator ExplainDoneButton()
		{
            SetActiveParentLayoutGroup(doneButton.transform, false);
            HighlightElement(doneButton.transform, true);
            tutorialPanel.SetArrow(tutorialPanel.FindArrowDummy(doneButton.transform));
            
            doneButton.ButtonClicked += OnClickDoneButton;

			yield return trigger;
		}

		private void OnClickDoneButton()
		{
            UnHighlightAll();
            tutorialPanel.HideArrow();
            tutorialPanel.Disable();
        
			doneButton.ButtonClicked -= OnClickDoneButton;

            trigger.Finish();
        }
	}
}
