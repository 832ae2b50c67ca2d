/*
 * One clickable reward tile that shows either a currency icon or a loot box, with a formatted
 * amount and an optional multiplier badge. InitCurrency and InitLootBox switch which visual is
 * active. They record what the tile holds in IsCurrency, CurrencyID or LootBoxData, and add any
 * click callback to ButtonClicked. The multiplier texts start hidden and appear only after
 * SetMultiply.
 */
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.LootBox;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using System;
using TaltaTix.Localization;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentRewardItem : HopeButton
    {
        [SerializeField] private Text amountText;
        [SerializeField] private Image currencyIcon;
        [SerializeField] private LootBoxHolder lootBoxHolder;
        [SerializeField] private Text multiplyAmount;
        [SerializeField] private Text multiplyMessage;
        [SerializeField] private ImageGrayscaler grayscaler;

        public bool IsCurrency { get; private set; }
        public CurrencyID CurrencyID { get; private set; }
        public GameDataLootbox LootBoxData { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            multiplyAmount.gameObject.SetActive(false);
            multiplyMessage.gameObject.SetActive(false);
        }

        public void InitCurrency(CurrencyID currenyID, long amount, bool isMVP, Action OnClickCallback = null)
        {
            var currencyData = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataCurrencyByID(currenyID);
            currencyIcon.sprite = currencyData.GetTournamentRewardCurrencySprite();
            SetAmount(amount, isMVP);

            lootBoxHolder.gameObject.SetActive(false);
            currencyIcon.gameObject.SetActive(true);

            IsCurrency = true;
            CurrencyID = currenyID;
            if (OnClickCallback != null)
            {
                // Handlers are added, not replaced, so each call with a callback adds one more
                // handler.
                ButtonClicked += OnClickCallback;
            }
        }

        public void InitLootBox(GameDataLootbox lootBoxData, long amount, Action OnClickCallback = null)
        {
            lootBoxHolder.Init(lootBoxData);
            // Loot box amounts always use the plain number format, never the MVP text.
            SetAmount(amount, false);

            lootBoxHolder.gameObject.SetActive(true);
            currencyIcon.gameObject.SetActive(false);

            IsCurrency = false;
            LootBoxData = lootBoxData;
            if (OnClickCallback != null)
            {
                ButtonClicked += OnClickCallback;
            }
        }

        public void SetGrayscale(bool isGrayscale)
        {
            // The grayscaler is initialised on every call, so grayscale can be set without a
            // separate setup step.
            grayscaler.Init();
            grayscaler.SetGrayscaleAmount(isGrayscale ? 1 : 0);
        }

        public void SetMultiply(int multiplier, string message)
        {
            multiplyAmount.gameObject.SetActive(true);
            multiplyMessage.gameObject.SetActive(true);
            // For a multiplier of 3 this shows X3.
            multiplyAmount.text = string.Format("X{0}", multiplier);
            multiplyMessage.text = message;
        }

        private void SetAmount(long amount, bool isMVP)
        {
            // displaying MVP reward text
            if (isMVP)
            {
                // The localized MVP text is a format string that receives the amount. For 5000,
                // the {0} slot gets 5,000 in a culture that groups with commas.
                amountText.text = string.Format("tournament/rewards/mvp-bonus".Get(), amount.ToString("N0"));
            }
            else
            {
                amountText.text = amount.ToString("N0");
            }
        }
    }
}
