/*
 * Shows one card's name, rarity, type, level-based description and price, for either an owned
 * PlayerCard or a bare GameDataCard. When it is opened from the card inventory with an owned card
 * and a preset, it also drives the equip and upgrade buttons and edits the preset:
 * DisplayCardEquipDialog opens a CardEquipDialog, which calls back into AddCardToPreset or
 * ReplaceCardInPreset. Preset changes close this dialog, and card updates refresh its text. The
 * other Init, used without an inventory dialog, shows a read-only view with an optional shop buy
 * button. On close it logs a card preview to analytics together with the frame-rate sample
 * collected since creation.
 */
namespace TaltaTix.UI.CardManagement
{
    using System;
    using System.Collections;
    using TaltaTix.Dialog;
    using TaltaTix.Hope.Analytics;
    using TaltaTix.Hope.CardManagement;
    using TaltaTix.Hope.EquipmentManagement;
    using TaltaTix.Hope.PlayerManagement;
    using TaltaTix.Hope.UI.CardManagement;
    using TaltaTix.Hope.UI.Common;
    using TaltaTix.Hope.UI.Shop;
    using TaltaTix.Hope.UserAuthentication;
    using TaltaTix.Hope.Utilities;
    using TaltaTix.Sound;
    using TaltaTix.Sound.Enum;
    using TaltaTix.Utilities;
    using TaltaTix.Utilities.Inspector;
    using TaltaTix.Utilities.Performance;
    using UnityEngine;
    using UnityEngine.UI;

    public class CardInfoDialog : BaseDialog
    {
        [SerializeField]
        [NotNull]
        private Text cardNameText;

        [SerializeField]
        [NotNull]
        private Text rarityText;

        [SerializeField]
        [NotNull]
        private Text typeText;

        [SerializeField]
        [NotNull]
        private Text cardDescriptionText;

        [SerializeField]
        [NotNull]
        private Transform cardHolderContainer;

        [SerializeField]
        [NotNull]
        private CardAvatarAnimationContainer cardAvatarAnimationContainer;

        [SerializeField]
        [NotNull]
        private CardHolder cardHolderPrefab;

        [SerializeField]
        [NotNull]
        private AddCardButton addCardButton;

        [SerializeField]
        [NotNull]
        private Text addCardButtonText;

        [SerializeField]
        [NotNull]
        private ShopBuyButton shopBuyButton;

        [SerializeField]
        [NotNull]
        private RectTransform bottomBar;

        [SerializeField]
        [NotNull]
        private HopeButton infoButton;

        [SerializeField]
        [NotNull]
        private HopeButton upgradeButton;

        [SerializeField]
        [NotNull]
        private HopeButton equipButton;

        [SerializeField]
        [NotNull]
        private Text upgradeButtonText;

        [SerializeField]
        private Color upgradeTextColor;

        [SerializeField]
        private Color buttonTextColor;

        [SerializeField]
        private Color buttonDisableTextColor;

        [SerializeField]
        [NotNull]
        private CardUIConfig cardUIConfig;

        [SerializeField]
        [NotNull]
        private RectTransform infoPanel;

        [SerializeField]
        [NotNull]
        private PrefabPlaceholder topBarPlaceholder;

        [SerializeField]
        [NotNull]
        private Animator infoPanelTransitionAnimator;

        [SerializeField]
        [NotNull]
        private GameObject bottomLine;

        [SerializeField]
        [NotNull]
        private FPSCollector fpsCollector;

        private Action buyButtonCallback;

        private PlayerCard playerCard;
        private GameDataCard gameDataCardToDisplay;
        private CardPreset cardPreset;
        private CardHolder cardHolder;
        private CardInventoryDialog cardInventoryDialog;
        private bool canPurchase;

        private bool playedCardAnimation;
        private Coroutine playCardAnimationCoroutine;

        public override DialogLayer GetDialogLayer
        {
            get { return DialogLayer.Normal; }
        }

        /// <summary>
        /// Inventory entry point. At least one of the two cards must be given, and an owned card
        /// needs a preset. The preset is dropped when playerCard is null, so later preset logic is
        /// skipped for unowned cards. The purchase state is reset, because this path never offers
        /// buying. The displayed game data falls back to the owned card's own data when
        /// gameDataCard is null.
        /// </summary>
        public void Init(CardInventoryDialog dialog, PlayerCard playerCard, GameDataCard gameDataCard, CardPreset cardPreset)
        {
            Debug.Assert(dialog != null);
            Debug.Assert(playerCard != null || gameDataCard != null, "PlayerCard and GameDataCard cannot be null at the same time");
            Debug.Assert((playerCard != null && cardPreset != null) || gameDataCard != null, "PlayerCard and CardPreset cannot be null at the same time while GameDataCard is null");

            this.playerCard = playerCard;
            this.cardPreset = playerCard != null ? cardPreset : null;

            if (this.cardPreset != null)
            {
                this.cardPreset.PresetUpdated += this.OnPresetUpdated;
            }

            this.buyButtonCallback = null;
            this.canPurchase = false;
            this.cardInventoryDialog = dialog;
            this.gameDataCardToDisplay = gameDataCard != null ? gameDataCard : playerCard.GetGameData();

            this.cardAvatarAnimationContainer.Init(this.gameDataCardToDisplay);

            // Each Init creates a new CardHolder under the container, so Init is expected to run
            // once per dialog instance.
            this.cardHolder = Instantiate(this.cardHolderPrefab, this.cardHolderContainer);
            if (this.playerCard != null)
            {
                this.playerCard.CardUpdated += this.UpdateCardInfo;
            }

            this.SetupShopBuyButton();
            this.SetupInfoButton();
            this.SetupUpgradeButton();
            this.name = this.gameDataCardToDisplay.ID;
        }

        /// <summary>
        /// Entry point with no inventory dialog, such as from the shop. No preset is stored and no
        /// upgrade handler is attached, so UpdateDialog always takes its read-only branch here.
        /// buyButtonCallback is optional and runs after the dialog closes from the buy button.
        /// </summary>
        public void Init(PlayerCard playerCard, GameDataCard gameDataCard, bool canPurchase, Action buyButtonCallback = null)
        {
            Debug.Assert(playerCard != null || gameDataCard != null, "PlayerCard and GameDataCard cannot be null at the same time");

            this.playerCard = playerCard;
            this.canPurchase = canPurchase;
            this.buyButtonCallback = buyButtonCallback;

            this.gameDataCardToDisplay = gameDataCard != null ? gameDataCard : playerCard.GetGameData();

            this.cardHolder = Instantiate(this.cardHolderPrefab, this.cardHolderContainer);
            this.cardAvatarAnimationContainer.Init(this.gameDataCardToDisplay);
            this.SetupShopBuyButton();
            this.SetupInfoButton();
            this.name = this.gameDataCardToDisplay.ID;
        }

        /// <summary>
        /// Points the dialog at a different owned card and redraws at once. The CardUpdated
        /// subscription made in Init is not moved to the new card.
        /// </summary>
        public void SetCard(PlayerCard playerCard)
        {
            Debug.Assert(playerCard != null);
            this.playerCard = playerCard;

            this.UpdateDialog();
        }

        /// <summary>
        /// removingCard must already be in the preset. Swap exchanges it with the card this dialog
        /// shows, for example when the preset is full and the player picked a slot in
        /// CardEquipDialog.
        /// </summary>
        public void ReplaceCardInPreset(PlayerCard removingCard)
        {
            Debug.Assert(this.cardPreset.Cards.Contains(removingCard), "Removing card is not in preset");
            this.cardPreset.Swap(this.playerCard, removingCard);
        }

        /// <summary>
        /// Requires an owned card and a preset from the inventory Init; the equip dialog receives
        /// this dialog so it can call back into the preset methods.
        /// </summary>
        public void DisplayCardEquipDialog()
        {
            Debug.Assert(this.playerCard != null, "PlayerCard should not be null, when trying to equip a card");
            var dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<CardEquipDialog>();
            dialog.Init(this, this.cardPreset.CardPresetID);
            MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
        }

        /// <summary>
        /// The add only happens while the preset has fewer than CardPreset.MaxCardsInPreset cards;
        /// when it is full, nothing changes and replacement has to go through ReplaceCardInPreset.
        /// The buttons are refreshed either way.
        /// </summary>
        public void AddCardToPreset()
        {
            Debug.Assert(this.playerCard != null && this.cardPreset != null);
            Debug.Assert(this.CanAddCard(this.playerCard));

            if (this.cardPreset.Cards.Count < CardPreset.MaxCardsInPreset)
            {
                this.cardPreset.Add(this.playerCard);
            }

            this.UpdateButtons();
        }

        public RectTransform GetInfoPanel()
        {
            return this.infoPanel;
        }

        public AddCardButton GetEquipButton()
        {
            return this.addCardButton;
        }

        public HopeButton GetCardUpgradeButton()
        {
            return this.upgradeButton;
        }

        public CardAvatarAnimationContainer GetCardAvatarAnimationContainer()
        {
            return this.cardAvatarAnimationContainer;
        }

        public void SetShowBottomBar(bool isShow)
        {
            this.bottomBar.gameObject.SetActive(isShow);
        }

        protected override void OnCreated()
        {
            base.OnCreated();
            // The counter runs from creation until OnClosed stops it, so the analytics sample
            // covers the dialog's whole lifetime.
            this.fpsCollector.StartCounter(0.5f);
        }

        /// <summary>
        /// The avatar is hidden before the intro animation coroutine starts; playedCardAnimation
        /// limits that coroutine to one start per dialog instance.
        /// </summary>
        protected override void OnActive()
        {
            this.cardAvatarAnimationContainer.HideAvatar();
            this.UpdateDialog();

            if (!this.playedCardAnimation)
            {
                this.playCardAnimationCoroutine = this.StartCoroutine(this.PlayCardAnimationRoutine());
            }
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            this.cardAvatarAnimationContainer.ResetAnimationState();
            if (this.playerCard != null)
            {
                this.playerCard.CardUpdated -= this.UpdateCardInfo;
            }
            // The analytics id comes from the owned card when there is one, otherwise from the
            // displayed game data. The counter is stopped before it is passed to the logger.
            EquipmentPreset equipmentPreset = CurrentPlayer.EquipmentManager.GetEquipmentPreset(this.cardAvatarAnimationContainer.AvatarPresetID);
            string id = this.playerCard != null ? this.playerCard.GameDataID : this.gameDataCardToDisplay.ID;
            this.fpsCollector.StopCounter();
            MonoSingleton<HopeAnalytics>.Instance.Shop.LogCardPreview(id, equipmentPreset, this.fpsCollector);
        }

        /// <summary>
        /// Deactivation resets and hides the avatar, stops a pending intro animation and silences
        /// battle-effect sounds started by the preview. The animation is not replayed on the next
        /// activation, because playedCardAnimation was set when the coroutine began.
        /// </summary>
        protected override void OnInactive()
        {
            base.OnInactive();
            this.cardAvatarAnimationContainer.ResetAnimationState();
            this.cardAvatarAnimationContainer.HideAvatar(true);
            if (this.playCardAnimationCoroutine != null)
            {
                this.StopCoroutine(this.playCardAnimationCoroutine);
                this.playCardAnimationCoroutine = null;
            }

            Singleton<SoundManager>.Instance.Stop(SoundTypeID.BattleEffect);
        }

        private void SetupShopBuyButton()
        {
            // The button is shown only when canPurchase is true, which is always false for the
            // inventory Init.
            this.shopBuyButton.gameObject.SetActive(this.canPurchase);
            this.shopBuyButton.ButtonClicked += this.HandleOnShopBuyButtonClicked;
        }

        private void SetupUpgradeButton()
        {
            this.upgradeButton.ButtonClicked += this.DisplayCardUpgradeDialog;
        }

        private void DisplayCardUpgradeDialog()
        {
            Debug.Assert(this.playerCard != null);
            var dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<CardUpgradeDialog>();
            dialog.Init(this.playerCard);
            MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
        }

        private void SetupInfoButton()
        {
            // The info button is hidden on setup in both Init paths.
            this.infoButton.gameObject.SetActive(false);
        }

        private void HandleOnShopBuyButtonClicked()
        {
            // Back and the optional purchase callback run only after the close has finished,
            // inside CloseWithCallback.
            this.CloseWithCallback(() =>
            {
                this.Back();
                this.buyButtonCallback.InvokeIfNotNull();
            });
        }

        private void HandleOnInfoButtonClicked()
        {
        }

        /// <summary>
        /// The full refresh, including the equip and upgrade buttons, needs both an owned card and
        /// the inventory dialog. In the else branch that condition is false, so the bottom bar is
        /// always hidden there and only the text and the buy button are refreshed.
        /// </summary>
        private void UpdateDialog()
        {
            if (this.playerCard != null && this.cardInventoryDialog != null)
            {
                this.UpdateCardInfo();
                this.UpdateButtons();
            }
            else
            {
                this.bottomBar.gameObject.SetActive(this.cardInventoryDialog != null && this.playerCard != null);
                this.shopBuyButton.gameObject.SetActive(this.canPurchase);
                this.UpdateCardInfo();
            }
        }

        private void UpdateCardInfo()
        {
            Debug.Assert(this.cardHolder != null);

            // Unowned cards are described at level 1. Owned cards use their current level and hide
            // the holder's new-card marker; unowned ones show the default amount progress instead.
            int cardLevel = 1;
            if (this.playerCard != null)
            {
                cardLevel = this.playerCard.Level;
                this.cardHolder.SetCard(playerCard);
                this.cardHolder.HideNewIcon();
            }
            else
            {
                this.cardHolder.SetCard(this.gameDataCardToDisplay);
                this.cardHolder.SetDefaultAmountProgress();
            }

            // Name, rarity and description all use the rarity's color. The price always comes from
            // the soft-currency price of the displayed game data.
            Color color = this.gameDataCardToDisplay.Rarity.GetColor();
            this.SetCardNameText(this.gameDataCardToDisplay.CardName, color);
            this.SetRarityText(this.gameDataCardToDisplay.Rarity.GetName(), color);
            this.SetTypeText(this.gameDataCardToDisplay.CardType.GetName());
            this.SetDescriptionText(this.gameDataCardToDisplay.GetDescriptionAtLevel(cardLevel), color);

            this.shopBuyButton.SetPrice(this.gameDataCardToDisplay.PriceSoftCurrency, CurrencyID.SoftCurrency);
        }

        private void SetCardNameText(string text, Color color)
        {
            this.cardNameText.text = text;
            this.cardNameText.color = color;
        }

        private void SetDescriptionText(string text, Color color)
        {
            // The color keyword in the description becomes an HTML hex color with a leading '#';
            // for example, opaque pure red gives "#FF0000FF".
            text = text.Replace(GameDataCardDescriptionProcessor.ReplaceColorKeyword, string.Format("#{0}", ColorUtility.ToHtmlStringRGBA(color)));
            this.cardDescriptionText.text = text;
        }

        private void SetTypeText(string text)
        {
            this.typeText.text = text;
        }

        private void SetRarityText(string text, Color fontColor)
        {
            this.rarityText.text = text;
            this.rarityText.color = fontColor;
        }

        /// <summary>
        /// Requires playerCard and cardPreset, which only the inventory Init with an owned card
        /// provides. Disabled buttons get buttonDisableTextColor on their labels.
        /// </summary>
        private void UpdateButtons()
        {
            bool canAddCard = this.CanAddCard(playerCard);
            this.addCardButton.interactable = canAddCard;
            this.addCardButtonText.color = canAddCard ? this.buttonTextColor : this.buttonDisableTextColor;

            bool canUpgradeCard = this.playerCard.IsUpgradable();
            this.upgradeButton.interactable = canUpgradeCard;
            this.upgradeButtonText.color = canUpgradeCard ? this.upgradeTextColor : this.buttonDisableTextColor;
        }

        /// <summary>
        /// True when the dialog's own card is not yet in the preset and the preset reports the
        /// given card as compatible.
        /// </summary>
        private bool CanAddCard(PlayerCard card)
        {
            return !this.cardPreset.Cards.Contains(this.playerCard) && this.cardPreset.IsCardCompatible(card);
        }

        private void OnPresetUpdated(CardPreset preset)
        {
            this.Close();
        }

        /// <summary>
        /// The flag is set before waiting, so a coroutine stopped by OnInactive still counts as
        /// played. The avatar animation starts only after the info panel's transition animation
        /// ends.
        /// </summary>
        private IEnumerator PlayCardAnimationRoutine()
        {
            this.playedCardAnimation = true;
            yield return new WaitAnimationEnd(this.infoPanelTransitionAnimator);
            this.cardAvatarAnimationContainer.PlayAnimation();
        }

        private void Awake()
        {
            this.topBarPlaceholder.Instantiate<TopBar>();
        }

        /// <summary>
        /// Removes the preset handler added in the inventory Init, so later preset changes do not
        /// reach a destroyed dialog.
        /// </summary>
        private void OnDestroy()
        {
            if (this.cardPreset != null)
            {
                this.cardPreset.PresetUpdated -= this.OnPresetUpdated;
            }
        }
    }
}
