/*
 * Presents one reward slot on a loot-box results screen as a card, an equipment item, a loot box
 * or a currency amount. Each Init method switches the matching containers and labels on and the
 * rest off. The card and equipment views are created from prefab placeholders the first time they
 * are needed and reused on later inits. Their click events open the same info dialogs as clicking
 * the slot itself. Animations run through the Animator, and the public Raise methods fire the
 * events that let an outside controller sequence several items. For cards, PlayAnimationReward
 * counts the progress bar up from the pre-reward amount to the current amount, unless
 * ConvertToCurrency has marked the item, in which case SwitchUIRewardToCurrency later redraws it
 * as currency.
 */
using System;
using System.Collections;
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Equipment;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.UI;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Assertions;
using TaltaTix.Hope.LootBox;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.CardManagement;
using TaltaTix.Utilities.Inspector;
using TaltaTix.UI.CardManagement;

namespace TaltaTix.Hope.UI.LootBox
{
    public class RewardItem : HopeButton
    {
        #region Constant
        /// <summary>
        /// Duration in seconds of the card count-up in AnimateCardAmount. It is measured with
        /// realtimeSinceStartup, so Time.timeScale does not stretch it.
        /// </summary>
        private const float animationCardAmountBarTimer = 1f;
        #endregion

        #region Inspector
        [Header("Common")]
        [SerializeField] private Animator rewardItemAnimator;
        /// <summary>
        /// Hidden in Awake and activated by PlayAnimation, so the item stays invisible until its
        /// first animation starts.
        /// </summary>
        [SerializeField] private Transform rootAnimationTransform;
        [SerializeField] private Text itemName;
        [SerializeField] private Text rarity;
        [SerializeField] private Text amount;
        /// <summary>
        /// Swapped onto fillProgressBar by ShowReadyToUpgrade: this sprite while the card is short
        /// of its level requirement, maxFillBarSprite once it is reached.
        /// </summary>
        [SerializeField] private Sprite fillBarSprite;
        [SerializeField] private Sprite maxFillBarSprite;
        [SerializeField] private Image fillProgressBar;
        [SerializeField] private Color currencyRewardColor;
        [SerializeField] private Color lootboxRewardColor;

        [SerializeField] private Transform tutorialArrowLeft;
        [SerializeField] private Transform tutorialArrowRight;
        [SerializeField] private GameObject newIcon;

        [Space]
        [Header("Card Reward")]
        [SerializeField] private Text cardLevel;
        [SerializeField] private Text cardAmount;
        [SerializeField] private Text receivedCardAmount;
        /// <summary>
        /// Shown by ShowMaxCardState when the card count has hit the duplicate cap for its rarity.
        /// </summary>
        [SerializeField] private Text maxCardDuplicate;
        [SerializeField] private Text cardReadyToUpgrade;
        /// <summary>
        /// The front bar starts at the pre-reward count and is animated, while cardProgressBehind
        /// is set to the post-reward count at once, so the gap between them shows what was gained.
        /// </summary>
        [SerializeField] private TAProgressBar cardProgress;
        [SerializeField] private TAProgressBar cardProgressBehind;
        [SerializeField] private GameObject cardHolderContainter;
        [SerializeField] private PrefabPlaceholder cardPrefabHolder;
        #endregion

        #region Inspector
        [Space]
        [Header("Equipment Reward")]
        [SerializeField] private GameObject equipmentHolderContainer;
        [SerializeField] private Image itemIcon;
        [SerializeField] private Image lootboxIcon;
        [SerializeField] private Sprite sliderFillNormal;
        [SerializeField] private Sprite sliderFillMax;
        
        [SerializeField] private PrefabPlaceholder equipmentPrefabHolder;
        #endregion
        #region Private data
        private Sprite itemSprite;
        private EquipmentHolder equipmentHolder;
        private CardHolder cardHolder;
        /// <summary>
        /// Last value passed to SetRewardAmount. AnimateCardAmount treats it as the number of cards
        /// just received, so no other Init may run between ShowCard and the animation.
        /// </summary>
        private long itemAmount;
        /// <summary>
        /// Duplicate cap for the shown card's rarity, read from GameConfig.CardsMaxLimit in
        /// ShowCard and compared with bar values to switch to the max state.
        /// </summary>
        private int maxCard;
        
        /// <summary>
        /// Held between ConvertToCurrency and SwitchUIRewardToCurrency, which replays them through
        /// InitCurrency.
        /// </summary>
        private long amountConvertedCurrency;
        private CurrencyID convertedCurrencyID;
        #endregion
        
        #region Animation
        /// <summary>
        /// Hashed once so Animator.Play does not hash the state names on every call.
        /// </summary>
        private readonly int animationStateConverting = Animator.StringToHash("Convert");
        private readonly int animationStateShowUp = Animator.StringToHash("ShowUp");
        
        /// <summary>
        /// Fired by RaiseAnimationRewardFinished, either straight from PlayAnimationReward or at
        /// the end of the card count-up.
        /// </summary>
        public event System.Action<RewardItem> RewardAnimationFinished;
        public event System.Action<RewardItem> ShowUpAnimationFinished;
        #endregion

        public event System.Action ConvertingToCurrencyAnimationFinished;

        /// <summary>
        /// Set only by ConvertToCurrency and never cleared here. While it is true,
        /// PlayAnimationReward skips the count-up for cards.
        /// </summary>
        public bool IsConvertedToCurrency { get; private set; }
        
        #region Accessor
        /// <summary>
        /// Set by ShowEquipment. InitRewardItem sets one of PlayerEquipment and PlayerCard and
        /// clears the other, InitCurrency clears both, and InitLootbox leaves both as they were.
        /// OnClicked uses them to pick the dialog.
        /// </summary>
        public PlayerEquipment PlayerEquipment { get; private set; } = null;

        public PlayerCard PlayerCard { get; private set; } = null;
        #endregion

        #region Overrides HopeButton
        protected override void Awake()
        {
            base.Awake();

            rootAnimationTransform.gameObject.SetActive(false);
        }

        #endregion

        #region API
        /// <summary>
        /// amount matters only for cards. A non-card reward is cast to PlayerEquipment with as, so
        /// any other type leaves the equipment view hidden.
        /// </summary>
        public void InitRewardItem(IRewardable rewardData, int amount = 1)
        {
            cardHolderContainter.SetActive(rewardData.IsCard());
            equipmentHolderContainer.SetActive(!rewardData.IsCard());

            if (rewardData.IsCard())
            {
                // The card comes from the player's inventory, so its Amount already includes this
                // reward. ShowCard subtracts amount to find where the bar starts.
                ShowCard(PlayerManagement.CurrentPlayer.CardManager.Inventory.GetCard(rewardData.GetItemGameDataID()), amount);
                ShowEquipment(null);
            }
            else
            {
                ShowEquipment(rewardData as PlayerEquipment);
                ShowCard(null, 0);
            }

            // The amount label is hidden for cards and equipment even though ShowCard writes into
            // it.
            itemIcon.gameObject.SetActive(false);

            if (lootboxIcon != null)
                lootboxIcon.gameObject.SetActive(false);

            this.amount.gameObject.SetActive(false);
            SetRewardItemName(rewardData.GetItemName(), rewardData.GetItemRarity().GetColor());
            rarity.text = rewardData.GetItemRarity().GetName();
            rarity.color = rewardData.GetItemRarity().GetColor();
        }
        
        /// <summary>
        /// Hides the card and equipment containers but does not reset PlayerCard or
        /// PlayerEquipment. lootboxIcon may be unassigned, hence the null check.
        /// </summary>
        public void InitLootbox(GameDataLootbox lootboxData, int amount)
        {
            newIcon.SetActive(false);
            cardHolderContainter.SetActive(false);
            equipmentHolderContainer.SetActive(false);
            maxCardDuplicate.gameObject.SetActive(false);
            itemIcon.gameObject.SetActive(false);
            
            if (lootboxIcon != null)
            {
                lootboxIcon.gameObject.SetActive(true);
                lootboxIcon.sprite = lootboxData.GetItemSprite();
            }
            
            rarity.gameObject.SetActive(false);
            SetRewardAmount(amount);
            SetRewardItemName(lootboxData.LocalizationName.Get(), lootboxRewardColor);
            this.amount.gameObject.SetActive(true);
        }
        
        /// <summary>
        /// Looks up the currency with a linear search over GameData.Currencies by ID, uses its
        /// loot-box sprite, and builds the name from a localized format string.
        /// </summary>
        public void InitCurrency(long currencyAmount, CurrencyID currencyID)
        {
            newIcon.SetActive(false);
            cardHolderContainter.SetActive(false);
            equipmentHolderContainer.SetActive(false);
            maxCardDuplicate.gameObject.SetActive(false);
            itemIcon.gameObject.SetActive(true);
            
            if (lootboxIcon != null)
                lootboxIcon.gameObject.SetActive(false);
            
            rarity.gameObject.SetActive(false);
            SetRewardAmount(currencyAmount);

            var gameDataCurrency = Array.Find(Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.Currencies, item => item.CurrencyID == currencyID);
            Debug.Assert(gameDataCurrency != null, "Currency not found");
            itemIcon.sprite = gameDataCurrency.GetLootBoxCurrencySprite();
            string message = string.Format("common/misc/received".Get(), gameDataCurrency.LocalizationName.Get());
            SetRewardItemName(message, currencyRewardColor);
            // Clears both views so that a slot first drawn as a card stops opening card info once
            // it is shown as currency.
            ShowEquipment(null);
            ShowCard(null, 0);
            amount.gameObject.SetActive(true);
        }
        
        /// <summary>
        /// Only records the conversion. Nothing is redrawn until SwitchUIRewardToCurrency, so the
        /// card can still animate first.
        /// </summary>
        public void ConvertToCurrency(long amount, CurrencyID currencyID)
        {
            IsConvertedToCurrency = true;
            
            amountConvertedCurrency = amount;
            convertedCurrencyID = currencyID;
        }

        /// <summary>
        /// If ConvertToCurrency was never called, this draws an amount of 0 with the default
        /// CurrencyID.
        /// </summary>
        public void SwitchUIRewardToCurrency()
        {
            InitCurrency(amountConvertedCurrency, convertedCurrencyID);
        }

        public Transform GetTutorialArrowRightTransform()
        {
            return tutorialArrowRight;
        }

        public Transform GetTutorialArrowLeftTransform()
        {
            return tutorialArrowLeft;
        }
        
        public void SetNewIcon(bool isShow)
        {
            newIcon.SetActive(isShow);
        }

        public void SetCardDetail(bool isShow)
        {
            cardProgress.gameObject.SetActive(isShow);
            cardProgressBehind.gameObject.SetActive(isShow);
        }
        
        public void PlayAnimationConvertedToCurrency()
        {
            PlayAnimation(animationStateConverting);
        }

        /// <summary>
        /// Public so that whatever detects the end of the Convert clip can signal it. Nothing in
        /// this class calls it.
        /// </summary>
        public void RaiseConvertingToCurrencyAnimationFinished()
        {
            ConvertingToCurrencyAnimationFinished?.Invoke();
        }
        #endregion
        
        #region Animation
        /// <summary>
        /// Handles three cases: a card converted to currency snaps its bar to the cap and finishes
        /// at once; any other card starts the count-up coroutine, which needs this GameObject to be
        /// active; non-card items finish at once.
        /// </summary>
        public void PlayAnimationReward()
        {
            if (PlayerCard != null)
            {
                if (IsConvertedToCurrency)
                {
                    // Passing exactly maxCard takes the max-state branch of SetCardAmountBar.
                    SetCardAmountBar(maxCard);
                    RaiseAnimationRewardFinished();
                }
                else
                {
                    StartCoroutine(AnimateCardAmount());
                }
            }
            else
            {
                RaiseAnimationRewardFinished();
            }
        }

        public void RaiseAnimationRewardFinished()
        {
            RewardAnimationFinished?.Invoke(this);
        }
        
        public void PlayAnimationShowUp()
        {
            PlayAnimation(animationStateShowUp);
        }
        
        public void RaiseShowUpAnimationFinished()
        {
            ShowUpAnimationFinished?.Invoke(this);
        }
        
        /// <summary>
        /// Activates the root before playing because the Animator does not play on an inactive
        /// object. Layer 0 with normalizedTime 0 restarts the state from its start, even if it is
        /// already playing.
        /// </summary>
        private void PlayAnimation(int animationState)
        {
            rootAnimationTransform.gameObject.SetActive(true);
            Debug.Assert(rewardItemAnimator != null, "Animator of reward item not found");
            rewardItemAnimator.Play(animationState, 0, 0f);
        }
        #endregion

        #region Data Presenter
        /// <summary>
        /// The holder is created only once, and its click handler is subscribed only at creation,
        /// so later inits do not stack duplicate handlers.
        /// </summary>
        private void ShowEquipment(PlayerEquipment equipment)
        {
            var isActive = equipment != null;
            PlayerEquipment = equipment;

            if (isActive && equipmentHolder == null)
            {
                equipmentHolder = equipmentPrefabHolder.Instantiate<EquipmentHolder>();

                // bind listener
                equipmentHolder.EquipmentClicked += OnClickEquipmentHolder;
            }

            if (isActive)
            {
                equipmentHolder.SetPlayerEquipment(PlayerEquipment);
                equipmentHolder.gameObject.SetActive(true);
                equipmentHolder.SetEquipmentVFX(true);
            }
            else if (!isActive && equipmentHolder != null)
            {
                equipmentHolder.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Example: Amount 12, reward 5, CardRequired 10, cap 50. The front bar starts at 7 of 10
        /// and the behind bar is set to 12. The label reads 7/10 until the count-up reaches 10,
        /// where the ready-to-upgrade state replaces the level and count labels.
        /// </summary>
        private void ShowCard(PlayerCard card, int rewardAmount)
        {
            bool isActive = card != null;
            PlayerCard = card;

            if (isActive && cardHolder == null)
            {
                cardHolder = cardPrefabHolder.Instantiate<CardHolder>();

                // bind listener
                cardHolder.CardClicked += OnClickCardHolder;
            }

            if (isActive)
            {
                cardHolder.SetCard(PlayerCard);
                cardHolder.SetCardState(CardHolder.CardHolderStates.Normal);
                cardHolder.HideCardDetail();
                cardHolder.HideNewIcon();
                cardHolder.DisplayWeaponTypeIcon(true);
                cardHolder.gameObject.SetActive(true);

                var rarity = PlayerCard.GetGameData().Rarity;

                cardHolder.SetRewardCardHolderVFX(true, rarity);

                // CardsMaxLimit is indexed by the rarity's RarityLevel.
                maxCard = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.CardsMaxLimit[rarity.RarityLevel];
            
                var gameDataCardLevel = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetCardLevelByLevelAndRarity(PlayerCard.GetGameData().Rarity, PlayerCard.Level);
                
                cardProgress.Init(PlayerCard.Amount - rewardAmount, 0, gameDataCardLevel.CardRequired);
                cardProgressBehind.Init(PlayerCard.Amount, 0, gameDataCardLevel.CardRequired);
                cardLevel.text = string.Format("lootbox/item-reward/card-level".Get(), 
                    PlayerCard.Level);
                SetRewardAmount(rewardAmount);
                
                // Hidden here, shown only while AnimateCardAmount runs; its text "+N" is set
                // below.
                receivedCardAmount.gameObject.SetActive(false);
                
                // At or above the cap, the max state is shown at once instead of the pre-reward
                // bar value.
                if (PlayerCard.Amount < maxCard)
                {
                    SetCardAmountBar(PlayerCard.Amount - rewardAmount);
                }
                else
                {
                    ShowMaxCardState();
                }
                
                receivedCardAmount.text = $"+{rewardAmount}";
                receivedCardAmount.color = rarity.GetColor();
            }
            else if (cardHolder != null)
            {
                cardHolder.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// "N0" formats with the current culture's group separators and no decimals; for example
        /// 12500 becomes "12,500" in en-US.
        /// </summary>
        private void SetRewardAmount(long value)
        {
            itemAmount = value;
            amount.text = $"{value.ToString("N0")}";
        }
        
        /// <summary>
        /// Only a value exactly equal to maxCard shows the max state. Below that, readiness is
        /// current &gt;= cardProgress.maxValue, which is CardRequired from ShowCard; for example 10
        /// of 10 is ready.
        /// </summary>
        private void SetCardAmountBar(long current)
        {
            if (current == maxCard)
            {
                ShowMaxCardState();
            }
            else
            {
                maxCardDuplicate.gameObject.SetActive(false);
                cardProgress.value = current;
                ShowReadyToUpgrade(current >= cardProgress.maxValue);
                cardAmount.text = $"{current}/{cardProgress.maxValue}";
            }
        }

        /// <summary>
        /// Readiness here comes from the real inventory amount, not from the animated bar value.
        /// </summary>
        private void ShowMaxCardState()
        {
            var gameDataCardLevel = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetCardLevelByLevelAndRarity(PlayerCard.GetGameData().Rarity, PlayerCard.Level);
           ShowReadyToUpgrade(gameDataCardLevel.CardRequired <= PlayerCard.Amount);
           maxCardDuplicate.gameObject.SetActive(true);
           maxCardDuplicate.text = "inventory/card/max-duplicate".Get();
        }

        /// <summary>
        /// The ready label and the level and count labels are mutually exclusive.
        /// </summary>
        private void ShowReadyToUpgrade(bool isShow)
        {
            fillProgressBar.sprite = isShow ? maxFillBarSprite : fillBarSprite;
            cardReadyToUpgrade.gameObject.SetActive(isShow);
            cardLevel.gameObject.SetActive(!isShow);
            cardAmount.gameObject.SetActive(!isShow);
        }
        
        private void SetRewardItemName(string name, Color color)
        {
            itemName.text = name;
            itemName.color = color;
            itemName.FitHeight();
        }
        #endregion

        #region Animation
        /// <summary>
        /// Moves the bar from Amount minus itemAmount toward Amount. The int cast truncates; for
        /// example 7 to 12 at half time gives 9.5, shown as 9.
        /// </summary>
        private IEnumerator AnimateCardAmount()
        {
            receivedCardAmount.gameObject.SetActive(true);
            
            var startAmount = PlayerCard.Amount - itemAmount;
            var targetAmount = PlayerCard.Amount;
            
            var time = 0.0f;
            var timeDiff = Time.realtimeSinceStartup;
            
            // The last frame can push time past 1 before the target is drawn, so the assignment
            // after the loop sets the final value.
            while (time <= animationCardAmountBarTimer)
            {
                var amount = (int)Mathf.Lerp(startAmount, targetAmount, time / animationCardAmountBarTimer);
                SetCardAmountBar(amount);

                // Stops as soon as the cap is reached so later frames do not redraw over the max
                // state.
                if (amount == maxCard)
                    break;
                
                // Adds the wall-clock time since the previous frame. The first pass adds about
                // zero because timeDiff was just sampled.
                time += (Time.realtimeSinceStartup - timeDiff);
                timeDiff = Time.realtimeSinceStartup;
                yield return null;
            }
            
            // Puts the bar at the true total whether the loop ended by time or by the cap.
            SetCardAmountBar(targetAmount);
            receivedCardAmount.gameObject.SetActive(false);
            
            RaiseAnimationRewardFinished();
        }
        #endregion

        #region Listeners
        /// <summary>
        /// When both could be set, equipment takes priority over the card.
        /// </summary>
        protected override void OnClicked()
        {
            if (PlayerEquipment != null)
            {
                OpenEquipmentInfo();
            }
            else if (PlayerCard != null)
            {
                OpenCardInfo();
            }
        }

        private void OpenEquipmentInfo()
        {
            var dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<EquipmentInfoDialog>();
            dialog.SetEquipmentInfo(PlayerEquipment, PlayerManagement.CurrentPlayer.PresetManager.ActivePresetID);
            dialog.SetShowBottomBar(false);
            MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
        }
        
        private void OpenCardInfo()
        {
            var dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<CardInfoDialog>();
            dialog.Init(PlayerCard, PlayerCard.GetGameData(), false, null);
            dialog.SetShowBottomBar(false);
            MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
        }

        /// <summary>
        /// Clicks on the inner holder are ignored while this button is not interactable, so
        /// disabling the slot also disables its holders.
        /// </summary>
        private void OnClickCardHolder(CardHolder cardHolder)
        {
            if (!interactable)
            {
                return;
            }

            Debug.Assert(PlayerCard != null, "Player Card from reward should not be null");
            OpenCardInfo();
        }

        private void OnClickEquipmentHolder(PlayerEquipment playerEquipment, EquipmentSlotType slotType)
        {
            if (!interactable)
            {
                return;
            }

            Debug.Assert(PlayerEquipment != null, "Player Equipment from reward should not be null");
            OpenEquipmentInfo();
        }
        #endregion
    }
}
