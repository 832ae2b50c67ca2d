/*
 * Waits for the first quest battle to end. OnStart samples whether the first quest is already
 * completed and keeps that flag current through QuestManager's status event. The wait finishes
 * when the quest is completed or the battle controller reaches the BattleResult state, and then
 * the event subscription is removed.
 */
using System.Collections;
using TaltaTix.Dialog;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.QuestManagement;
using TaltaTix.Hope.UI;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.LootBox;
using TaltaTix.Hope.UI.MainMenu;
using TaltaTix.Hope.UI.QuestManagement;
using TaltaTix.Hope.UI.Tutorial;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.Tutorial
{
	public class SequenceQuest1BattleComplete : TutorialSequence
	{
		private const int questElementIndex = 0;
		private bool isQuestComplete;
		
		public SequenceQuest1BattleComplete(ITutorialEventHandler handler) : base(handler) {}

		public override TutorialCheckpoint Checkpoint => TutorialCheckpoint.Quest1CompleteBattle;

		protected override void OnStart()
		{
			// Index 0 reads the first quest, so the quest list needs at least one entry.
			isQuestComplete = QuestManager.Instance.Quests[questElementIndex].IsCompleted();
			QuestManager.Instance.QuestsStatusChanged += HandleOnQuestStatusChanged;
		}

		protected override IEnumerator OnUpdateRoutine()
		{
			if(IsRecovery)
			{
				// When recovering, the singleplayer battle flow is started again before waiting.
				BattleController.Instance.StartSingleplayerFlow();
			}
			yield return new WaitUntil(()=>
			{
				return isQuestComplete || BattleController.Instance.CurrentStateType == StateType.BattleResult;
			});
			QuestManager.Instance.QuestsStatusChanged -= HandleOnQuestStatusChanged;
		}

		protected void HandleOnQuestStatusChanged()
		{
			// Re-reads the same first quest on every status change, so the flag also turns false
			// again if that quest reports not completed.
			isQuestComplete = QuestManager.Instance.Quests[questElementIndex].IsCompleted();
		}
	}
}
