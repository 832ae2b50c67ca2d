/*
 * Shows one cell of an offer: either a lootbox icon with an "x" count or a currency icon with a
 * plain amount. Each Init overload hides the icon the other one uses, so a cell shows only one
 * icon.
 */
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;
using GameAuthentication = TaltaTix.UserAuthentication.GameAuthentication<TaltaTix.Hope.UserAuthentication.PlayerData, TaltaTix.Hope.UserAuthentication.GameData>;

namespace TaltaTix.Hope.UI.Shop
{
    public class OfferItemHolder : MonoBehaviour
    {
        [SerializeField]
        private Text amountText;

        [SerializeField]
        private Image lootBoxIcon;

        [SerializeField]
        private Image currencyIcon;

        public void Init(string LootboxId, int amount)
        {
            var gameDataLootbox = GameAuthentication.Instance.GameData.GetGameDataLootBoxByID(LootboxId);
            // Example: an amount of 3 displays "x3".
            amountText.text = "x" + amount;
            lootBoxIcon.sprite = gameDataLootbox.GetItemSprite();

            currencyIcon.gameObject.SetActive(false);
        }

        public void Init(CurrencyID currencyId, int amount)
        {
            currencyIcon.sprite = GameAuthentication.Instance.GameData.GetGameDataCurrencyByID(currencyId).GetLootBoxCurrencySprite();
            // Currency amounts show as a bare number, e.g. 500, with no group separators or
            // prefix.
            amountText.text = amount.ToString();

            lootBoxIcon.gameObject.SetActive(false);
        }
    }
}
