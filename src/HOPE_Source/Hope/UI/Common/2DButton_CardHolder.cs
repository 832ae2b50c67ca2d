/*
 * A clickable card slot that shows a player-owned card, a battle card or bare game data, drawing
 * its level, amount progress, stamina cost, image, rarity aura and a state overlay. Each setter
 * drops the event hooks of the previous card, stores the new source and resets the FX controller,
 * then redraws through OnCardUpdated or UpdateVisual. UpdateVisual fills in the card details and
 * then calls UpdateCardStateVisual, which decides from currentState which panels show and whether
 * the card is grayed. Separately, Update eases currCoolDown toward targetCoolDown each frame and
 * writes it to the card material. The battle swap coroutines suppress that write while they run,
 * and a shake coroutine wobbles the holder until stopped.
 */
using System;
using System.Collections;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.CardManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Pooling;
using TaltaTix.UI.CardManagement;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Common
{
    public class CardHolder : HopeButton
    {
        /// <summary>
        /// Shader property names written on cardImage.material: cooldown shading and grayscale.
        /// </summary>
        private const string cdAmount = "_cdAmount";
        private const string grayAmount = "_grayAmount";
        /// <summary>
        /// HTML colors parsed in SetStaminaTextColor; the locked one is used while the PVP lock
        /// panel is shown.
        /// </summary>
        private const string activeTextColor = "#FFFFFFFF";
        private const string lockedTextColor = "#707070FF";

        /// <summary>
        /// Used when there is no player card: the level text shows level 1, and
        /// SetDefaultAmountProgress shows 0 against the level-1 requirement.
        /// </summary>
        private const int defaultCardLevel = 1;
        private const int defaultCardAmount = 0;

        /// <summary>
        /// Raised by OnCardUpdated, and raised directly by SetBattleCard when it skips the redraw.
        /// </summary>
        public event Action CardUpdated;
        /// <summary>
        /// Raised with this holder on click; ClearListeners removes every handler.
        /// </summary>
        public event Action<CardHolder> CardClicked;
        /// <summary>
        /// Raised at the end of every UpdateVisual, after all display elements are set.
        /// </summary>
        public event Action<CardHolder> VisualUpdated;

        /// <summary>
        /// PlayerCard is null for data-only and undiscovered cards; DataCard then holds the game
        /// data to display.
        /// </summary>
        public PlayerCard PlayerCard { get; private set; }
        public PlayerBattleCard PlayerBattleCard { get; private set; }
        public GameDataCard DataCard { get; private set; }

        /// <summary>
        /// UpdateCardStateVisual reads these: only Normal is drawn without gray-out, and Empty
        /// swaps in the empty-slot sprite and hides the card details.
        /// </summary>
        public enum CardHolderStates
        {
            Normal,
            WeaponIncompatible,
            PVPRatingLocked,
            Undiscovered,
            Empty
        }

        [Header("Image Object")]
        [SerializeField]
        [NotNull]
        private Image cardImage;
        [SerializeField] [NotNull] private Image updagradableArrowImage;
        [SerializeField] [NotNull] private Image cardTypeIcon;
        [SerializeField] [NotNull] private GameObject rootCardTypeIcon;

        [Header("Text Object")]
        [SerializeField] [NotNull] private Text levelText;
        [SerializeField] private Color levelTextColor;
        [SerializeField] [NotNull] private Text staminaText;
        [SerializeField] [NotNull] private Text amountProgressText;
        [SerializeField] private Color amountProgressTextColor;
        [SerializeField] [NotNull] private Text pvpLockedText;

        [Header("Etc Object")]
        [SerializeField] [NotNull] private GameObject levelPanel;
        [SerializeField] [NotNull] private GameObject pvpLockedPanel;
        [SerializeField] [NotNull] private CardProgressBarController progressBarController;
        [SerializeField] [NotNull] private CardUIConfig cardUIconfig;
        [SerializeField] [NotNull] private RectTransform arrowDummyContainerLeft;
        [SerializeField] [NotNull] private RectTransform arrowDummyContainerRight;
        [SerializeField] [NotNull] private GameObject newCardIcon;
        [SerializeField] [NotNull] private Text emptySlotText;
        [SerializeField] private Color emptySlotTextColor;
        [SerializeField] [NotNull] private CardFXController cardFXController;
        [SerializeField] private Color maxCardColor;
        [SerializeField] float inactiveGrayAmount;
        [SerializeField] private CardSpriteSize spriteSize;

        /// <summary>
        /// Multiplied by Time.deltaTime to give the SmoothStep step in Update.
        /// </summary>
        [SerializeField] private float coolDownSpeed = 10;

        [SerializeField] private Animator cardHolderAnimator;

        private bool cardSetted;
        /// <summary>
        /// Set by ShakeCoroutine when it starts; StopShake clears it, which ends the coroutine's
        /// loop.
        /// </summary>
        private bool cardShaking;
        /// <summary>
        /// While true, ApplyCoolDownEffect leaves the material's cooldown value alone so the
        /// use-card animation is not shaded.
        /// </summary>
        private bool avoidCoolDownEffect;

        /// <summary>
        /// Starts as Normal, the enum's zero value.
        /// </summary>
        private CardHolderStates currentState;

        /// <summary>
        /// Both run from 0 to 1, where 1 means no cooldown shading; ApplyCoolDownEffect inverts
        /// them before writing to the material.
        /// </summary>
        private float targetCoolDown;
        private float currCoolDown;

        /// <summary>
        /// The one swap coroutine allowed to drive the animator; starting a new swap or forcing a
        /// normal state stops it.
        /// </summary>
        private Coroutine battleCardAnimation;

        /// <summary>
        /// State and trigger names are hashed once so Play and SetTrigger skip string lookups.
        /// </summary>
        readonly int animatorIntroState = Animator.StringToHash("Intro");
        readonly int animatorBattleState = Animator.StringToHash("Card_BattleIntro");
        readonly int animatorCardReplaceState = Animator.StringToHash("Card_Replace");
        readonly int animatorCardNormalState = Animator.StringToHash("Card_Normal");

        readonly int animatorNextCardInState = Animator.StringToHash("NextCard_In");
        readonly int animatorNextCardNormalState = Animator.StringToHash("NextCard_Normal");

        readonly int animatorUseCardTrigger = Animator.StringToHash("Card_Use");
        readonly int animatorNextCardOutTrigger = Animator.StringToHash("NextCard_Out");
        
        /// <summary>
        /// Switches the holder to a battle card. The old hooks are dropped before
        /// BattleStaminaChanged is hooked, so a previous battle card no longer rewrites the stamina
        /// text. With isUpdateVisual false, only CardUpdated is raised and nothing is redrawn.
        /// HideCardDetail runs last, so the level panel, progress bar and upgrade arrow stay hidden
        /// even after a redraw showed them.
        /// </summary>
        public void SetBattleCard(PlayerBattleCard playerBattleCard, bool isUpdateVisual)
        {
            UnsubscribeEvent();

            PlayerBattleCard = playerBattleCard;
            PlayerBattleCard.BattleStaminaChanged += UpdateCardStaminaCost;

            DataCard = playerBattleCard.GameData;

            InitCardEffect();
            DisplayCardCollectionAmountProgressBar(false);

            if (isUpdateVisual)
            {
                OnCardUpdated();
            }
            else
            {
                CardUpdated?.Invoke();
            }

            HideCardDetail();
        }

        /// <summary>
        /// Returns early only if a card is already flagged as set and the same card is passed.
        /// markSeen affects only cards the player owns. A null card clears PlayerCard and DataCard
        /// and shows the progress bar, but nothing is redrawn.
        /// </summary>
        public void SetCard(PlayerCard playerCard, bool markSeen = false)
        {
            if (cardSetted && PlayerCard == playerCard)
            {
                // set same card return
                return;
            }

            if (markSeen && playerCard != null && playerCard.IsPlayerOwnCard())
            {
                CurrentPlayer.CardManager.MarkCardsAsSeen(playerCard);
            }

            // The FX controller is reset and the old PlayerCard is unhooked before the field is
            // replaced, so the old card's CardUpdated can no longer trigger a redraw.
            InitCardEffect();
            UnsubscribeEvent();

            PlayerCard = playerCard;
            DataCard = PlayerCard != null ? PlayerCard.GetGameData() : null;

            DisplayCardCollectionAmountProgressBar(true);
            // Hooks the new card's CardUpdated so later changes to it (level, amount, new flag)
            // redraw this holder.
            SubscribeEvent();

            if (playerCard != null)
            {
                OnCardUpdated();
            }
        }

        /// <summary>
        /// Shows a card from game data alone. It calls UpdateVisual directly, so CardUpdated is not
        /// raised, and currentState is kept as it was.
        /// </summary>
        public void SetCard(GameDataCard gameDataCard)
        {
            UnsubscribeEvent();
            PlayerCard = null;
            DataCard = gameDataCard;

            InitCardEffect();
            UpdateVisual();
        }

        /// <summary>
        /// The state is assigned directly rather than through SetCardState, so no extra redraw
        /// happens. The single redraw from OnCardUpdated then applies Undiscovered: grayed out, no
        /// progress bar, no level panel, and the max-level shine is not applied.
        /// </summary>
        public void SetUndiscoveredCard(GameDataCard gamedata)
        {
            InitCardEffect();
            UnsubscribeEvent();

            PlayerCard = null;

            DataCard = gamedata;
            this.progressBarController.Hide();
            this.currentState = CardHolderStates.Undiscovered;
            this.OnCardUpdated();
        }

        
        /// <summary>
        /// Called when the holder goes back to the pool, so a reused holder does not fire old click
        /// handlers or keep shaking.
        /// </summary>
        public void ClearListeners()
        {
            CardClicked = null;
            StopShake();
        }
        
        /// <summary>
        /// StartCoroutine runs ShakeCoroutine up to its first yield at once, and that sets
        /// cardShaking, so a second call cannot start a second wobble.
        /// </summary>
        public void StartShake()
        {
            if (!cardShaking)
            {
                StartCoroutine(ShakeCoroutine());
            }
        }

        public void StopShake()
        {
            cardShaking = false;
        }

        /// <summary>
        /// Setting the same state again does nothing, so it does not redraw.
        /// </summary>
        public void SetCardState(CardHolderStates state)
        {
            if (currentState == state)
            {
                return;
            }

            currentState = state;
            UpdateCardStateVisual();
        }
        
        public void HideCardDetail()
        {
            DisplayLevelPanel(false);
            progressBarController.Hide();
            DisplayUpgradableArrow(false);
        }

        public void HideNewIcon()
        {
            newCardIcon.SetActive(false);
        }
        
        /// <summary>
        /// true sets the target to 0, which becomes a cdAmount of 1 (fully shaded); false sets 1,
        /// giving 0. Snapping currCoolDown to the target stops Update from easing back over later
        /// frames.
        /// </summary>
        public void SetGrayOut(bool value)
        {
            targetCoolDown = value ? 0 : 1;
            currCoolDown = targetCoolDown;

            ApplyCoolDownEffect(targetCoolDown);
        }

        /// <summary>
        /// The only place in this class that writes _grayAmount.
        /// </summary>
        public void SetGrayscale()
        {
            cardImage.material.SetFloat(grayAmount, 1);
        }
        
        /// <summary>
        /// Lowering the ratio takes effect at once, while raising it only moves the target, and
        /// Update then eases toward it. Example: with currCoolDown at 0.8, SetCoolDown(0.2) jumps
        /// to 0.2; a later SetCoolDown(0.6) climbs gradually.
        /// </summary>
        public void SetCoolDown(float ratio)
        {
            targetCoolDown = Mathf.Clamp01(ratio);

            if (currCoolDown > targetCoolDown)
            {
                currCoolDown = targetCoolDown;
            }
        }

        private void ApplyCoolDownEffect(float ratio)
        {
            // The value is inverted: a ratio of 0.25 writes a cdAmount of 0.75.
            ratio = Mathf.Clamp01(1 - ratio);

            if (!avoidCoolDownEffect)
            {
                cardImage.material.SetFloat(cdAmount, ratio);
            }
        }

        /// <summary>
        /// Runs every frame. SmoothStep clamps its step to 0..1 and eases it. At 60 fps with speed
        /// 10 the step is about 0.167, which eases to about 0.074, so currCoolDown covers roughly
        /// 7% of the remaining gap each frame.
        /// </summary>
        private void Update()
        {
            currCoolDown = Mathf.SmoothStep(currCoolDown, targetCoolDown, Time.deltaTime * coolDownSpeed);
            ApplyCoolDownEffect(currCoolDown);
        }

        public RectTransform GetArrowDummyContainerLeft()
        {
            return arrowDummyContainerLeft;
        }

        public RectTransform GetArrowDummyContainerRight()
        {
            return arrowDummyContainerRight;
        }

        /// <summary>
        /// Width over height of the empty-slot sprite rect; a 200 by 300 sprite gives about 0.667.
        /// </summary>
        public float GetCardHolderSizeRatio()
        {
            Vector2 size = cardUIconfig.GetEmptyCardSprite(spriteSize).rect.size;
            
            return (size.x / size.y);
        }

        public void DisplayEmptySlotMessage(bool isShow)
        {
            emptySlotText.gameObject.SetActive(isShow);
        }

        /// <summary>
        /// Needs DataCard to be set; it reads the level-1 requirement for that card's rarity.
        /// </summary>
        public void SetDefaultAmountProgress()
        {
            var textFormat = "{0}/{1}";
            var levelandamount = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetCardLevelByLevelAndRarity(DataCard.Rarity, defaultCardLevel);
            amountProgressText.text = string.Format(textFormat, defaultCardAmount, levelandamount.CardRequired);
            progressBarController.SetProgressBar(defaultCardAmount);
        }

        /// <summary>
        /// Restarts Intro on layer 0 from normalized time 0, even if it is already playing.
        /// </summary>
        public void TriggerFadeInAnimation()
        {
            if (cardHolderAnimator == null)
                return;
            
            cardHolderAnimator.Play(animatorIntroState, 0, 0);
        }

        public void DisplayWeaponTypeIcon(bool isShow)
        {
            rootCardTypeIcon.gameObject.SetActive(isShow);
        }

        public void SetAnimatorBattleCard()
        {
            if (cardHolderAnimator == null)
                return;

            cardHolderAnimator.Play(animatorBattleState);
        }

        public void SetAnimatorNextCard()
        {
            if (cardHolderAnimator == null)
                return;

            cardHolderAnimator.Play(animatorNextCardInState);
        }

        /// <summary>
        /// Stops any running swap first, so only one coroutine is driving the animator.
        /// </summary>
        public void PlaySwapNextCardAnimation()
        {
            if (battleCardAnimation != null)
            {
                StopCoroutine(battleCardAnimation);
            }

            battleCardAnimation = StartCoroutine(PlayChangeNextCardAnimation());
        }

        public void PlaySwapCardAnimation()
        {
            if (battleCardAnimation != null)
            {
                StopCoroutine(battleCardAnimation);
            }
            
            battleCardAnimation = StartCoroutine(PlayUseCardAnimation());
        }

        /// <summary>
        /// The pending NextCard_Out trigger is reset so it cannot fire after the jump to the normal
        /// state.
        /// </summary>
        public void ForcePlayNextCardNormalState()
        {
            if (battleCardAnimation != null)
            {
                StopCoroutine(battleCardAnimation);
            }

            if (cardHolderAnimator != null)
            {
                cardHolderAnimator.ResetTrigger(animatorNextCardOutTrigger);
            }

            if (cardHolderAnimator != null)
            {
                cardHolderAnimator.Play(animatorNextCardNormalState);
            }

            UpdateVisual();
            HideCardDetail();
        }

        /// <summary>
        /// Same as ForcePlayNextCardNormalState, but it clears the Card_Use trigger and jumps to
        /// Card_Normal.
        /// </summary>
        public void ForcePlayNormalState()
        {
            if (battleCardAnimation != null)
            {
                StopCoroutine(battleCardAnimation);
            }

            if (cardHolderAnimator != null)
            {
                cardHolderAnimator.ResetTrigger(animatorUseCardTrigger);
            }

            if (cardHolderAnimator != null)
            {
                cardHolderAnimator.Play(animatorCardNormalState);
            }

            UpdateVisual();
            HideCardDetail();
        }

        /// <summary>
        /// Turns the cooldown shading off and fires Card_Use, then waits for the animation to end.
        /// It plays Card_Replace, turns cooldown writes back on and redraws, so the card set during
        /// the wait appears as the replacement.
        /// </summary>
        private IEnumerator PlayUseCardAnimation()
        {
            avoidCoolDownEffect = true;
            
            cardImage.material.SetFloat(cdAmount, 0);

            if (cardHolderAnimator != null)
            {
                cardHolderAnimator.SetTrigger(animatorUseCardTrigger);
            }

            // Waiting until the end of the frame gives the animator an update with the new trigger
            // before WaitAnimationEnd starts watching it.
            yield return new WaitForEndOfFrame();

            yield return new WaitAnimationEnd(cardHolderAnimator);

            if (cardHolderAnimator != null)
            {
                cardHolderAnimator.Play(animatorCardReplaceState);
            }

            avoidCoolDownEffect = false;
            
            UpdateVisual();
            HideCardDetail();
        }

        /// <summary>
        /// Fires NextCard_Out, waits for the animation to end, then plays NextCard_In and redraws
        /// with the current card data.
        /// </summary>
        private IEnumerator PlayChangeNextCardAnimation()
        {
            if (cardHolderAnimator != null)
            {
                cardHolderAnimator.SetTrigger(animatorNextCardOutTrigger);
            }

            yield return new WaitForEndOfFrame();

            yield return new WaitAnimationEnd(cardHolderAnimator);

            if (cardHolderAnimator != null)
            {
                cardHolderAnimator.Play(animatorNextCardInState);
            }

            UpdateVisual();
            HideCardDetail();
        }

        protected override void OnClicked()
        {
            CardClicked?.Invoke(this);
        }

        /// <summary>
        /// The empty-slot text color is applied once here; later calls only toggle the text's
        /// visibility.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            emptySlotText.color = emptySlotTextColor;
        }
        
        /// <summary>
        /// Init runs on every call before the bar is hidden or shown.
        /// </summary>
        private void DisplayCardCollectionAmountProgressBar(bool display)
        {
            progressBarController.Init();
            progressBarController.Hide(!display);
        }

        private void InitCardEffect()
        {
            cardFXController.Init(cardImage);
        }

        /// <summary>
        /// t cycles from 0 to 1 every 0.3 s, and the tilt is sin(2πt) times 5 degrees about z;
        /// 0.075 s in, t is 0.25, giving +5°. Rotation is reset before each Rotate so the tilt does
        /// not build up, and it is reset once more when the loop ends.
        /// </summary>
        private IEnumerator ShakeCoroutine()
        {
            cardShaking = true;
            float circle = Mathf.PI * 2;
            float duration = 0.3f;
            float magnitude = 5f;
            float startTime = Time.time;

            while (cardShaking)
            {
                float t = ((Time.time - startTime) % duration) / duration;
                float sinVal = Mathf.Sin(t * circle);
                gameObject.transform.rotation = Quaternion.identity;
                gameObject.transform.Rotate(Vector3.forward, sinVal * magnitude);

                yield return null;
            }

            gameObject.transform.rotation = Quaternion.identity;
        }

        private void SubscribeEvent()
        {
            if (PlayerCard != null)
            {
                PlayerCard.CardUpdated += OnCardUpdated;
            }
        }
        
        /// <summary>
        /// Rarity comes from the player card's game data if there is one, otherwise from DataCard.
        /// Debug.Assert only logs. The rarity config picks the aura, useEmptyFrame picks the shine,
        /// and the upgrade arrow shows only for an upgradable player card.
        /// </summary>
        private void SetCardFrame(bool useEmptyFrame = false)
        {
            Rarity rarity = null;

            if (PlayerCard != null)
            {
                rarity = PlayerCard.GetGameData().Rarity;
            }
            else if (PlayerCard == null && DataCard != null)
            {
                rarity = DataCard.Rarity;
            }

            Debug.Assert(rarity != null);
            Debug.Assert(cardUIconfig != null, "CardUIConfig cannot be null");
            Debug.Assert(updagradableArrowImage != null, "UpagradeableArrowImage cannot be null");
            CardUIConfig.UIConfig cardUIConfig = cardUIconfig.GetCardUIConfigByRarity(rarity);
            cardFXController.SetAura(cardUIConfig.AuraConfig);
            SetImageShader(useEmptyFrame);
            DisplayUpgradableArrow(PlayerCard != null && PlayerCard.IsUpgradable());
        }

        private void DisplayUpgradableArrow(bool display)
        {
            updagradableArrowImage.gameObject.SetActive(display);
        }

        /// <summary>
        /// Only a player card at maximum level counts; data-only cards never get the outer frame.
        /// </summary>
        private bool ShouldDisplayOuterFrame()
        {
            return PlayerCard != null && PlayerCard.IsMaximumLevel();
        }

        /// <summary>
        /// When passed true (an undiscovered card), the shine set earlier by SetCardFrame is left
        /// as it is.
        /// </summary>
        private void ShowOuterFrameFX(bool isDisplayFrameAura)
        {
            if (!isDisplayFrameAura)
            {
                SetImageShader(ShouldDisplayOuterFrame());
            }
        }

        /// <summary>
        /// A max-level card gets shiny amount 0; every other card gets 1.
        /// </summary>
        private void SetImageShader(bool isMaxLevel)
        {
            float shinyAmount = isMaxLevel ? 0 : 1;
            cardFXController.SetShinyAmount(shinyAmount);
        }

        /// <summary>
        /// Drops both hooks, skipping any source that is null; OnDestroy and every setter rely on
        /// it.
        /// </summary>
        private void UnsubscribeEvent()
        {
            if (PlayerCard != null)
            {
                PlayerCard.CardUpdated -= OnCardUpdated;
            }
            if (PlayerBattleCard != null)
            {
                PlayerBattleCard.BattleStaminaChanged -= UpdateCardStaminaCost;
            }
        }

        /// <summary>
        /// Listeners hear CardUpdated before the holder redraws.
        /// </summary>
        private void OnCardUpdated()
        {
            CardUpdated?.Invoke();
            UpdateVisual();
        }

        /// <summary>
        /// Chooses full info for a player card, default-level info for a data-only card, or clears
        /// the slot, then applies the state overlay. The type icon sprite is refreshed, but
        /// UpdateCardStateVisual has already hidden its root.
        /// </summary>
        private void UpdateVisual()
        {
            if (PlayerCard != null)
            {
                UpdateCardInformation(true);
            }
            else if (PlayerCard == null && DataCard != null)
            {
                UpdateCardInformation(false);
            }
            else
            {
                ClearInformation();
            }

            UpdateCardStateVisual();

            cardTypeIcon.sprite = cardUIconfig.GetCardTypeIcon(DataCard.WeaponType);

            VisualUpdated?.Invoke(this);
        }

        /// <summary>
        /// hasCard false shows level 1 and leaves the amount text unchanged. The level panel set
        /// here is overridden straight after by UpdateCardStateVisual according to currentState.
        /// </summary>
        private void UpdateCardInformation(bool hasCard)
        {
            DisplayLevelPanel(hasCard);
            SetCardLevelText(hasCard);
            SetCardAmountProgress(hasCard);
            UpdateCardStaminaCost();
            UpdateCardImage();
            UpdateNewIcon();
        }

        private void UpdateNewIcon()
        {
            bool isNewPlayerCard = PlayerCard != null && PlayerCard.IsPlayerOwnCard() && PlayerCard.IsNew;
            newCardIcon.SetActive(isNewPlayerCard);
        }

        private void DisplayLevelPanel(bool display)
        {
            levelPanel.SetActive(display);
        }

        /// <summary>
        /// A max-level card gets its text wrapped in a rich-text color tag built from maxCardColor;
        /// pure red yields "&lt;color=#FF0000&gt;…&lt;/color&gt;". Other cards reset the Text
        /// color, which a max-level card never set.
        /// </summary>
        private void SetCardLevelText(bool hasCard)
        {
            int currentLevel = hasCard ? PlayerCard.Level : defaultCardLevel;
            var rawLevelText = string.Format(LocalizationKeyExtension.Get("inventory/card/lv", null, true), currentLevel);

            if (hasCard && PlayerCard.IsMaximumLevel())
            {
                levelText.text = string.Format("<color=#{0}>{1}</color>",
                    ColorUtility.ToHtmlStringRGB(maxCardColor), rawLevelText);
            }
            else
            {
                levelText.text = rawLevelText;
                levelText.color = levelTextColor;
            }
        }

        /// <summary>
        /// Shows owned amount over the count needed at the current level and rarity, such as
        /// "7/10"; at maximum level it shows the localized max label in maxCardColor instead.
        /// </summary>
        private void SetCardAmountProgress(bool hascard)
        {
            if (!hascard)
            {
                return;
            }
            
            var textFormat = "{0}/{1}";
            var levelandamount = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData
                                                    .GetCardLevelByLevelAndRarity(DataCard.Rarity, PlayerCard.Level);

            if (PlayerCard.IsMaximumLevel())
            {
                amountProgressText.text = string.Format("<color=#{0}>{1}</color>",
                    ColorUtility.ToHtmlStringRGB(maxCardColor), LocalizationKeyExtension.Get("common/misc/max", null, true));
            }
            else
            {
                amountProgressText.text = string.Format(textFormat, PlayerCard.Amount, levelandamount.CardRequired);
                amountProgressText.color = amountProgressTextColor;
            }
        }

        /// <summary>
        /// A battle card's live stamina cost takes priority over the static cost in the game data.
        /// </summary>
        private void UpdateCardStaminaCost()
        {
            int stamina = PlayerBattleCard != null ? PlayerBattleCard.BattleStaminaCost : DataCard.StaminaCost;
            staminaText.text = stamina.ToString();
        }

        private void UpdateCardImage()
        {
            cardImage.sprite = DataCard.GetItemSprite(spriteSize);
            cardImage.gameObject.SetActive(true);
        }

        private void ClearInformation()
        {
            levelText.text = string.Empty;
            DisplayLevelPanel(false);
            cardImage.gameObject.SetActive(false);
        }

        /// <summary>
        /// Level panel shows only for Normal and WeaponIncompatible, the PVP panel only for
        /// PVPRatingLocked and the empty message only for Empty. Every state except Empty redraws
        /// frame, image, stamina and new icon; Empty shows the empty sprite instead.
        /// </summary>
        private void UpdateCardStateVisual()
        {
            DisplayLevelPanel(currentState == CardHolderStates.Normal || currentState ==
                CardHolderStates.WeaponIncompatible);

            DisplayPVPLockedPanel(currentState == CardHolderStates.PVPRatingLocked);

            DisplayEmptySlotMessage(currentState == CardHolderStates.Empty);

            DisplayWeaponTypeIcon(false);

            if (currentState != CardHolderStates.Empty)
            {
                SetCardFrame();
                UpdateCardImage();
                DisplayStaminaText(true);
                UpdateNewIcon();
            }
            else
            {
                HideCardDetail();
                DisplayStaminaText(false);
                cardImage.gameObject.SetActive(true);
                cardImage.sprite = cardUIconfig.GetEmptyCardSprite(spriteSize);
                newCardIcon.SetActive(false);
            }

            // The progress bar is therefore visible only in Normal and WeaponIncompatible.
            bool canDisplayCollectionAmount = currentState != CardHolderStates.Undiscovered &&
                                              currentState != CardHolderStates.PVPRatingLocked &&
                                              currentState != CardHolderStates.Empty;
            DisplayCardCollectionAmountProgressBar(canDisplayCollectionAmount);

            // Every state other than Normal is grayed out at once, with no easing.
            SetGrayOut();

            ShowOuterFrameFX(currentState == CardHolderStates.Undiscovered);
        }

        /// <summary>
        /// The lock text is filled only when shown, from the PVP rank matching the card's
        /// UnlockRank; the stamina text is darkened while the panel is up.
        /// </summary>
        private void DisplayPVPLockedPanel(bool display)
        {
            if (display)
            {
                var pvpRank = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetPVPRankByValue(DataCard.UnlockRank);
                pvpLockedText.text = pvpRank.RankName;
            }
            
            SetStaminaTextColor(display);
            pvpLockedPanel.SetActive(display);
        }

        private void SetStaminaTextColor(bool isDark)
        {
            // Both inputs are fixed "#RRGGBBAA" strings, so the parse result is not checked.
            ColorUtility.TryParseHtmlString(isDark ? lockedTextColor : activeTextColor, out Color color);
            staminaText.color = color;
        }

        private void DisplayStaminaText(bool display)
        {
            staminaText.gameObject.SetActive(display);
        }

        private void SetGrayOut()
        {
            SetGrayOut(currentState != CardHolderStates.Normal);
        }

        /// <summary>
        /// Unhooking here stops a card that outlives this holder from calling into it after it is
        /// destroyed.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            UnsubscribeEvent();
        }

        /// <summary>
        /// Toggles the reward effect and passes the rarity to the FX controller.
        /// </summary>
        public void SetRewardCardHolderVFX(bool visible, Rarity rarity)
        {
            cardFXController.SetRewardCardHolderVFX(visible);
            cardFXController.SetRarity(rarity);
        }
    }
}
