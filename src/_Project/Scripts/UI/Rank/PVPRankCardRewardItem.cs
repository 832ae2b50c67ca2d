/*
 * Reward item that shows a single card. It places a CardHolder into the placeholder, hides the
 * card's detail, and then registers with the base item for selection. Its popup offers one button
 * that opens the card info dialog.
 */
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common.QuickMenu;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UI.CardManagement;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.Rank
{
    public class PVPRankCardRewardItem: BasePVPRankRewardItem
    {
        private Common.CardHolder cardHolder;
        
        public void Init(GameDataCard card, PVPRankRewardInfoPanel rewardPanel)
        {
            cardHolder = prefabPlaceholder.Instantiate<Common.CardHolder>();
            cardHolder.SetCard(card);
            cardHolder.HideCardDetail();
            Init(cardHolder, rewardPanel);
        }

        protected override ButtonData[] GetButtonsData()
        {
            var buttons = new ButtonData[1];
            buttons[0] = new ButtonData(ButtonType.Normal, LocalizationKeyExtension.Get("pvp-rank-info/popup/button/more-info"), () =>
            {
                var cardInfoDialog = MonoSingleton<Dialog.DialogManager>.Instance.Factory.Create<CardInfoDialog>();
                // Passes the player's inventory entry for the card's ID together with the card's
                // game data.
                cardInfoDialog.Init(CurrentPlayer.CardManager.Inventory.GetCard(cardHolder.DataCard.ID), cardHolder.DataCard, false);
                MonoSingleton<Dialog.DialogManager>.Instance.ShowDialog(cardInfoDialog);
            });

            return buttons;
        }

        protected override string GetItemName()
        {
            // The popup title comes from the card data, so Init must have run first.
            return cardHolder.DataCard.CardName;
        }
    }
}
