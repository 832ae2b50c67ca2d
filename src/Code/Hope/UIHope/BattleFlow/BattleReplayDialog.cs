/*
 * A replay dialog that shows the opponent's hand. It passes deck setup, selections and consumed
 * cards to a CardPanel built from the enemy deck, and a hide button toggles that panel.
 * InitCardDeck has to run before SelectCard or OnCardConsumed, because both act on the panel's
 * holders.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.UI.BattleFlow.Battle;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UI.BattleFlow
{
	public class BattleReplayDialog : BaseDialog
    {
        [SerializeField] private CardPanel opponentCardPanel;
		[SerializeField] private ReplayControllerPanel replayPanel;
		[SerializeField] private HopeButton hideDeckButton;


		public override DialogLayer GetDialogLayer => DialogLayer.Normal;

		public void ShowOpponentCardPanel()
		{
			hideDeckButton.gameObject.SetActive(true);
			this.opponentCardPanel.gameObject.SetActive(true);
		}

		public void CloseOpponentCardPanel()
		{
			hideDeckButton.gameObject.SetActive(false);
			this.opponentCardPanel.gameObject.SetActive(false);
		}

		public void OnCardConsumed(PlayerBattleCard card)
		{
			opponentCardPanel.OnCardConsumed(card);
		}

		public void InitCardDeck()
		{
			opponentCardPanel.InitCards(MonoSingleton<MainGameplayManager>.Instance.PlayerDeckContainer.EnemyDeck, false);
		}

		public void SelectCard(string cardID)
		{
			opponentCardPanel.SelectByCardID(cardID);
		}

		void Start()
		{
			hideDeckButton.ButtonClicked += () =>
			{
				// Toggles only the card panel and leaves the hide button visible, whereas Show and
				// Close set both.
				bool status = this.opponentCardPanel.gameObject.activeSelf;
				this.opponentCardPanel.gameObject.SetActive(!status);
			};
		}
    }
}
