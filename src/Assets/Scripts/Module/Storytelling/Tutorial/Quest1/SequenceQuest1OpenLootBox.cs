/*
 * Guides the player to open the tutorial loot box earned from the first quest. The tutorial quest
 * at order 0 names a loot box ID. If the player owns no loot box with that ID, both routines end
 * at once and no sub-checkpoint is reported. Otherwise the received-loot-box dialog is shown when
 * needed and its Open Now button is highlighted with an arrow. Clicking the button tears down the
 * tutorial panel and finishes the trigger that ends the sequence.
 */
using System.Collections;
using System.Collections.Generic;
using TaltaTix.Dialog;
using TaltaTix.Hope.LootBox;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.LootBox;
using TaltaTix.Hope.UI.MainMenu;
using TaltaTix.Hope.UI.Tutorial;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using static TaltaTix.Hope.UI.Tutorial.TutorialPanel;
using Debug = UnityEngine.Debug;

namespace TaltaTix.Hope.Tutorial
{
	public class SequenceQuest1OpenLootBox : TutorialSequence
	{
		private ReceivedLootBoxDialog receivedDialog = default;
		private HopeButton openNowButton;

		private bool hasTutorialLootBox;

		private const int tutorialQuestOrder = 0;
		
		public SequenceQuest1OpenLootBox(ITutorialEventHandler handler) : base(handler) { }

		public override TutorialCheckpoint Checkpoint => TutorialCheckpoint.Quest1OpenLootbox;

		/// <summary>
		/// Reports Quest1ReceiveReward as the follow-up only when the tutorial loot box was found;
		/// hasTutorialLootBox is set in OnWaitDialogToDisplayRoutine.
		/// </summary>
		public override TutorialCheckpoint SubCheckpoint => hasTutorialLootBox ? 
			TutorialCheckpoint.Quest1ReceiveReward : TutorialCheckpoint.None;

		protected override void OnStart() {}

		protected override IEnumerator OnWaitDialogToDisplayRoutine()
		{
			string tutorialLootBoxID = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataTutorialQuestByOrder(
				tutorialQuestOrder).LootBoxID;
			hasTutorialLootBox = 
				Singleton<LootBoxManager>.Instance.PlayerLootBoxes.Exists(x => x.LootBoxGameDataID == tutorialLootBoxID);
			if(!hasTutorialLootBox)
			{
				yield break;
			}

			// The dialog is built here only when recovering or when the main menu is on top. It is
			// initialized with every owned loot box matching the tutorial ID; two matching boxes
			// give a two-item array.
			if (IsRecovery || DialogManager.Instance.GetTopDialog() is MainMenuDialog)
			{
				receivedDialog = DialogManager.Instance.Factory.Create<ReceivedLootBoxDialog>();
				List<PlayerLootBox> playerLootBoxes = Singleton<LootBoxManager>.Instance.PlayerLootBoxes.FindAll(x=> x.LootBoxGameDataID == tutorialLootBoxID ) ;

				receivedDialog.Init(playerLootBoxes.ToArray());
				DialogManager.Instance.ShowDialog(receivedDialog);
				yield return new WaitAllDialogTransitionEnded();
			}
			
			// In either case the routine ends only once the UI handler reports a
			// ReceivedLootBoxDialog as showing.
			yield return new UnityEngine.WaitUntil(()=> tutorialEventHandler.UIHandler.CurrentShowingDialog is ReceivedLootBoxDialog);
		}

		protected override IEnumerator OnUpdateRoutine()
		{
			if(!hasTutorialLootBox)
			{
				yield break;
			}
			
			// Reset before the button handler is attached, so its Finish ends the wait in
			// ExplainOpenNowButton.
			trigger.Reset(float.MaxValue);

			receivedDialog = tutorialEventHandler.UIHandler.CurrentShowingDialog as ReceivedLootBoxDialog;
			Debug.Assert(receivedDialog != null, "Current showing dialog not ReceivedLootBox dialog");

			openNowButton = receivedDialog.GetOpenNowButton();

			yield return ExplainOpenNowButton();

			HideBlackCurtain(false);
		}

		private IEnumerator ExplainOpenNowButton()
		{
			CreateTutorialPanel<ReceivedLootBoxDialog>();
			SetActiveParentLayoutGroup(openNowButton.transform, false);
		    HighlightElement(openNowButton.transform, true);
            tutorialPanel.SetArrow(tutorialPanel.FindArrowDummy(openNowButton.transform));
            
			// Paired with HideBlackCurtain(false) at the end of OnUpdateRoutine, after the click.
			HideBlackCurtain(true);

			openNowButton.ButtonClicked += OnClickOpenNowButton;

			yield return trigger;
		}

		private void OnClickOpenNowButton() 
		{
			UnHighlightAll();
			tutorialPanel.HideArrow();
			tutorialPanel.Disable();

			// The handler unsubscribes itself before finishing, so it runs for one click only.
			openNowButton.ButtonClicked -= OnClickOpenNowButton;
            
			trigger.Finish();
		}
		
	}
}
