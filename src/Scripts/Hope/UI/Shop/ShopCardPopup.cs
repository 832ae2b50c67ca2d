/*
 * Popup showing one player card. Name, rarity and description are colored by the card's rarity
 * color, the type and the given title are set as plain text, a CardHolder is spawned to render the
 * card, and OK closes the popup.
 */
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Localization;

namespace TaltaTix.Hope.UI.Shop
{
    public class ShopCardPopup : BaseShopPopup
    {
        [SerializeField]
        private Text cardNameText = null;
        [SerializeField]
        private Text titleText = null;
        [SerializeField]
        private Text rarityText = null;
        [SerializeField]
        private Text typeText = null;
        [SerializeField]
        private CardHolder cardHolderPrefab = null;
        [SerializeField]
        private RectTransform cardContainer = null;
        [SerializeField]
        private Text cardDescriptionText = null;
        [SerializeField]
        private HopeButton okButton = null;

        private CardHolder cardHolder = null;

        public void Init(PlayerCard card, string title)
        {
			// Each Init call spawns another CardHolder and adds another OK handler, so calling it
			// twice doubles both.
			GameDataCard gameDataData = card.GetGameData();
			var color = gameDataData.Rarity.GetColor();
			SetCardNameText(card.GetItemName(), color);
			SetRarityText(card.GetGameData().Rarity.GetName(), color);
			// The description shown is the one for the card's current Level.
			SetDescriptionText(card.GetGameData().GetDescriptionAtLevel(card.Level), color);
			titleText.text = title;
			typeText.text = card.GetGameData().CardType.GetName();

			cardHolder = Instantiate(cardHolderPrefab, cardContainer);
            cardHolder.SetCard(card);

            okButton.ButtonClicked += OnOkClicked;
        }

        private void SetCardNameText(string text, Color fontColor)
        {
            cardNameText.text = text;
            cardNameText.color = fontColor;
        }

        private void SetRarityText(string text, Color fontColor)
        {
            rarityText.text = text;
            rarityText.color = fontColor;
        }

        private void SetDescriptionText(string text, Color fontColor)
        {
            // The description's color placeholder becomes the rarity color as "#" plus RGBA hex,
            // so opaque red gives "#FF0000FF". The result then fills {0} of the localized
            // next-level string.
            text = text.Replace(GameDataCardDescriptionProcessor.ReplaceColorKeyword, string.Format("#{0}", ColorUtility.ToHtmlStringRGBA(fontColor)));
            cardDescriptionText.text = string.Format("shop/card-popup/next-level".Get(), text);
        }

        private void OnOkClicked()
        {
            Close();
        }
    }
}
