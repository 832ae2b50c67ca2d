/*
 * Shows one reward row in the loot box info dialog. The row has a title, an icon and an optional
 * rarity label, plus either an amount description or a panel of four rarity rates. Init sets the
 * title, the icon and the rarity label. SetAmountRange and SetRarityRate each show their own panel
 * and hide the other, so whichever runs last decides what the row shows.
 */
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.LootBox
{
    public class LootBoxInfoItem : MonoBehaviour
    {
        [SerializeField]
        Text titleText;

        [SerializeField]
        Text rarityText;

        [SerializeField]
        Text descriptionText;

        [SerializeField]
        Image itemIcon;

        [SerializeField]
        Image currencyIcon;

        [SerializeField]
        Transform randomRatePanel;

        [SerializeField]
        Text commonRateText;

        [SerializeField]
        Text uncommonRateText;

        [SerializeField]
        Text rareRateText;

        [SerializeField]
        Text legendaryRateText;

        public void Init(Sprite icon, bool isCurrencySprite, string title, string rarityName)
        {
            SetTitle(title);
            SetIcon(icon, isCurrencySprite);
            SetRarity(rarityName);
        }

        public void SetRarityRate(string commonRate, string uncommonRate, string rareRate, string legendaryRate)
        {
            randomRatePanel.gameObject.SetActive(true);
            descriptionText.gameObject.SetActive(false);
            commonRateText.text = commonRate;
            uncommonRateText.text = uncommonRate;
            rareRateText.text = rareRate;
            legendaryRateText.text = legendaryRate;
        }

        public void SetAmountRange(long min, long max)
        {
            // Equal bounds print one number, such as 5; otherwise a dash range, such as 10 and 50
            // giving "10-50".
            if (min == max)
            {
                SetDescription(string.Format("{0}", min));

            }
            else
            {
                SetDescription(string.Format("{0}-{1}", min, max));
            }
        }

        void SetTitle(string title)
        {
            titleText.text = title;
        }

        void SetDescription(string message)
        {
            // Hides the rate panel so that an amount row never shows both.
            randomRatePanel.gameObject.SetActive(false);
            descriptionText.gameObject.SetActive(true);
            descriptionText.text = message;
        }

        void SetRarity(string rarity)
        {
            // A null or empty rarity, as currency rows pass, hides the label entirely.
            rarityText.gameObject.SetActive(string.IsNullOrEmpty(rarity) == false);
            rarityText.text = rarity;
        }

        void SetIcon(Sprite icon, bool isCurrency)
        {
            // Exactly one of the two images is active; the sprite goes only to the visible one.
            currencyIcon.gameObject.SetActive(isCurrency);
            itemIcon.gameObject.SetActive(isCurrency == false);

            if (isCurrency)
            {
                currencyIcon.sprite = icon;
            }
            else
            {
                itemIcon.sprite = icon;
            }
        }

    }
}
