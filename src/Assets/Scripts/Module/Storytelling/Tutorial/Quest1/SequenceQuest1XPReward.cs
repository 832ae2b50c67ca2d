/*
 * Sub-checkpoint that waits for the quest XP reward dialog to appear and then for it to close. The
 * DialogClosed subscription made in OnStart updates isClosed on every close and is removed once
 * the wait ends.
 */
using System.Collections;
using TaltaTix.Dialog;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.UI.MainMenu;
using TaltaTix.Hope.UI.QuestManagement;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Tutorial
{
	public class SequenceQuest1XPReward : TutorialSequence
	{
		private bool isClosed;
		
		public SequenceQuest1XPReward(ITutorialEventHandler handler) : base(handler) {}

		public override bool IsSubCheckpoint => true;

		public override TutorialCheckpoint Checkpoint => TutorialCheckpoint.XPRewardAnimation1;

		protected override void OnStart()
		{
			DialogManager.Instance.DialogClosed += HandleOnDialogClosed;
		}

        protected override IEnumerator OnWaitDialogToDisplayRoutine()
        {
            yield return new UnityEngine.WaitUntil(()=> tutorialEventHandler.UIHandler.CurrentShowingDialog 
                                                        is QuestClaimXPRewardDialog);
		}

		protected override IEnumerator OnUpdateRoutine()
		{
			// Cleared right before waiting, so only a close seen after this point ends the wait.
			isClosed = false;
			yield return new UnityEngine.WaitUntil(()=>isClosed);
            DialogManager.Instance.DialogClosed -= HandleOnDialogClosed;
		}
        
        protected void HandleOnDialogClosed(BaseDialog dialog)
        {
            // Overwrites rather than accumulates: closing the XP reward dialog sets the flag to
            // true, and closing any other dialog sets it to false.
            isClosed = dialog is QuestClaimXPRewardDialog;
        }
	}
}
