/*
 * Per-player battle object into which an update controller, live or replay, is plugged.
 * SetUpdateController chooses local or remote battle data, builds the avatar and all per-player
 * sub-controllers, and subscribes to SyncedStart; that handler places the player on the master or
 * slave side, registers it with the manager and picks its deck. Init resets these pieces and
 * clears card callbacks between rounds. UpdateTransactionalLogic takes a step's time and card
 * input (input is consumed, then the state is updated, then stamina regenerates), while
 * UpdateNormalLogic advances animation, status effects and FX. Card input flows through
 * ConsumeInput into PlayerBattleState, and UseCard charges stamina and raises the card-use events.
 */
namespace TaltaTix.Hope.MainGameplay.Controller
{
    using System;
    using Battle.AI; 
    using Avatar;
    using Battle;  
    using Manager;
    using Model;
    using Perk;
    using PlayerStatusEffect;
    using UserAuthentication;
    using global::TaltaTix.Utilities;
    using TrueSync;
    using UnityEngine;
    using UserAuthenticationManager = global::TaltaTix.UserAuthentication.GameAuthentication<global::TaltaTix.Hope.UserAuthentication.PlayerData, global::TaltaTix.Hope.UserAuthentication.GameData>;


    public class PlayerController : MonoBehaviour
    {
        /// <summary>
        /// Empty string marks a step with no card; ConsumeInput compares against it with ordinary
        /// string equality.
        /// </summary>
        private const string NO_CARD_USED = "";
        private static readonly TSQuaternion masterInitRotation = TSQuaternion.identity;
        /// <summary>
        /// The slave is turned 180 degrees about Y so that the two players face each other.
        /// </summary>
        private static readonly TSQuaternion slaveInitRotation = TSQuaternion.Euler(0f, 180f, 0f);
        private bool isStartAnimEvents = false;

        private IPlayerUpdateController updateController;
        private PlayerController otherPlayerController;
        private AIController aiController;

        public delegate void CardUseEndedHandler(PlayerBattleCard card, bool interrupted, bool isSuccessDefense);
        
        public event Action<PlayerBattleCard> CardUseStarting;
        public event Action<PlayerBattleCard> CardUseStarted;
        public event CardUseEndedHandler CardUseEnded;
        public event Action<string> CardCancelled;

        public PlayerController Other
        {
            get
            {
                // Resolved once from the manager and cached for later calls.
                if (otherPlayerController == null)
                {
                    otherPlayerController =
                        MainGameplayManager.Instance.GetOtherPlayerController(this);
                }

                return otherPlayerController;
            }
        }

        public bool IsAI => aiController != null;

        public PlayerBattleData PlayerBattleData { get; private set; }

        public PlayerBattleController BattleController { get; private set; }

        public PlayerBattleStateController PlayerBattleState { get; private set; }

        public LayeredAnimationController LayeredAnimationController { get; private set; }

        public AnimationController AnimationController { get; private set; }
        public PlayerBattleCard LatestCard { get; private set; }

        public AvatarController Avatar { get; private set; }

        public PlayerBattleStatistic RoundStatistic { get; private set; }

        public DeckBase Deck { get; private set; }

        public PlayerStatusEffectController StatusEffectController { get; private set; }

        public PlayerPerkController PerkController { get; private set; }

        public BattleFXController BattleFx { get; private set; }

        private TSVector GetMasterInitialPosition()
        {
            // The master starts at +PlayerOffsetX and -BlockRange on Z, and the slave mirrors it
            // at -PlayerOffsetX and +BlockRange, so the two are 2 * BlockRange apart on Z.
            return new TSVector(
                UserAuthenticationManager.Instance.GameData.GameConfig.PlayerOffsetX,
                0,
                -BattleRange.BlockRange);
        }

        private TSVector GetSlaveInitialPosition()
        {
            return new TSVector(
                -UserAuthenticationManager.Instance.GameData.GameConfig.PlayerOffsetX,
                0,
                BattleRange.BlockRange);
        }

        public void SendStartRoundSignal()
        {
            this.updateController.SendStartRoundSignal();
        }

        public bool IsMyController()
        {
            return this.updateController.IsLocalController();
        }

        /// <summary>
        /// Must run before SetUpdateController, since that is where a present AI controller gets
        /// initialized.
        /// </summary>
        public void EnableAI()
        {
            aiController = gameObject.AddComponent<AIController>();
        }

        public void SetUpdateController(IPlayerUpdateController updateController)
        {
            // Assigned first because IsMyController, ResetPosition and the SyncedStart hookup all
            // read it.
            this.updateController = updateController;
            bool isMine = IsMyController();

            // Subscribed here, before the replay controller's Initialize raises SyncedStart right
            // after this method returns.
            this.updateController.SyncedStart += OnNetworkSyncedStart;

            AvatarOptions opts = new AvatarOptions();
            if (isMine)
            {
                PlayerBattleData = MainGameplayManager.Instance.BattleDataManager.LocalBattleData;
            } 
            else
            {
                PlayerBattleData = MainGameplayManager.Instance.BattleDataManager.RemoteBattleData;
                // An opponent whose gender string is "minion" gets an avatar without armor.
                if (PlayerBattleData.Player.Gender == "minion")
                    opts.CreateArmor = false;
            }

            // Initialize Avatar
            Avatar = AvatarManager.Instance.Create(
                PlayerBattleData.Player.Gender,
                PlayerBattleData.Equipments.Equipments,
                opts
            );
            Avatar.transform.parent = transform;

            // Initialize components
            AnimationController = Avatar.GetComponent<AnimationController>();
            AnimationController.InitializeForBattle();
            // ResetPosition needs both the AnimationController just fetched and the update
            // controller set above.
            ResetPosition();

            LayeredAnimationController = new LayeredAnimationController(AnimationController);

            PlayerBattleState = new PlayerBattleStateController(this);

            PerkController = new PlayerPerkController(this);

            StatusEffectController = new PlayerStatusEffectController(this);

            BattleController = new PlayerBattleController(this);

            // The FX controller is told whether this player is the local one.
            BattleFx = new BattleFXController(this, isMine);

            Avatar.GetComponent<AnimationSoundPlayer>().Init(this);

            if (aiController != null)
            {
                aiController.Initialize(this);
            }
        }

        /// <summary>
        /// Per-round reset; it relies on every component built in SetUpdateController, so it may
        /// only run after that.
        /// </summary>
        public void Init()
        {
            BattleController.Reset();
            ResetPosition();

            LayeredAnimationController.Clear();
            AnimationController.InitializeForBattle();

            StatusEffectController.Init();
            PlayerBattleState.Init();
            BattleFx.ClearVFX();

            // Reset Card Use Callbacks
            CardUseStarting = null;
            CardUseStarted = null;
            CardUseEnded = null;

            RoundStatistic = new PlayerBattleStatistic(this);

            foreach (PlayerBattleCard card in PlayerBattleData.Cards)
            {
                card.Reset();
            }

            PerkController.Init();
        }

        public void PlayRoundEndAnimation()
        {
            PlayerBattleState.OnRoundEnded();
        }

        public void RemoveVFX()
        {
            BattleFx.RemoveVFX();
        }

        public void PlayEmote(string emoteName)
        {
            LayeredAnimationController.Clear();
            AnimationController.PlayEmote(
                emoteName,
                0,
                MainGameplayManager.Instance.GetCameraAnimator(),
                false
            );
        }

        public void PlayExecution(string executionName)
        {
            LayeredAnimationController.Clear();

            AnimationWeaponSet animWeaponSet = AnimationController.WeaponSet;
            // Executions blend with the default state params' blending time, converted to float
            // for the animator.
            float blendTime = AnimStateParams.Default.BlendingTime.AsFloat();
            Animator cameraAnimator = MainGameplayManager.Instance.GetCameraAnimator();
            AnimationController.PlayExecution(
                executionName,
                blendTime,
                cameraAnimator,
                animWeaponSet,
                true
            );

            // The other player plays the same execution with the same weapon set, blend time and
            // camera; only the last argument differs, true here and false for the other.
            Other.AnimationController.PlayExecution(
                executionName,
                blendTime,
                cameraAnimator,
                animWeaponSet,
                false
            );
        }

        public string GetOwnerString()
        {
            return IsMyController() ? "ME" : "OTHER";
        }
        /// <summary>
        /// Same placement as OnNetworkSyncedStart but without registering with the manager; used
        /// when building and between rounds.
        /// </summary>
        private void ResetPosition()
        {
            if (this.updateController.IsMasterClient()) {
                AnimationController.SetPosition(GetMasterInitialPosition());
                AnimationController.SetRotation(masterInitRotation);
            } else {
                AnimationController.SetPosition(GetSlaveInitialPosition());
                AnimationController.SetRotation(slaveInitRotation);
            }
        }

        public void OnNetworkSyncedStart() {
            if (this.updateController.IsMasterClient()) {
                AnimationController.SetPosition(GetMasterInitialPosition());
                AnimationController.SetRotation(masterInitRotation);
                MainGameplayManager.Instance.RegisterMasterClient(this);
            } else {
                AnimationController.SetPosition(GetSlaveInitialPosition());
                AnimationController.SetRotation(slaveInitRotation);
                MainGameplayManager.Instance.RegisterSlaveClient(this);
            }

            // The local side takes the container's player deck, the other side its enemy deck;
            // Deck is unset until this runs, and ConsumeInput reads it.
            if (this.updateController.IsLocalController()) {
                Deck = MainGameplayManager.Instance.PlayerDeckContainer.PlayerDeck;
            } else {
                Deck = MainGameplayManager.Instance.PlayerDeckContainer.EnemyDeck;
            }
        }

        public void UpdateTransactionalLogic(FP deltaTime, string input)
        {
            // Handle input
            ConsumeInput(input);

            // Update State
            PlayerBattleState.Update(deltaTime);

            // Handle RegenStamina
            RegenStamina(deltaTime);
        }

        public void UpdateNormalLogic(FP deltaTime)
        {
            // Update Avatar
            AnimationController.UpdateNetworkTime(deltaTime);

            // Update status effect component
            StatusEffectController.UpdateEffects(deltaTime);

            // Update BattleFX
            BattleFx.Update(deltaTime);
        }

        public void UpdateCardsInteractability()
        {
            // Only meaningful for the local player's controller while the battle dialog exists.
            Debug.Assert(this == MainGameplayManager.Instance.MyController &&
                MainGameplayManager.Instance.BattleDialog != null);

            MainGameplayManager.Instance.BattleDialog.SetCardsInteractable(
                PlayerBattleState.IsReadyForInput);
        }

        public void SendCard(PlayerBattleCard cardInfo)
        {
            // Only the card id is forwarded to the update controller; the card takes effect once
            // it comes back as input, and the replay controller ignores it.
            updateController.UseCard(cardInfo.GameDataID);
        }

        public void UseCard(PlayerBattleCard card)
        {
            // CardUseStarting is raised before LatestCard is updated, so its listeners still see
            // the previous card there.
            CardUseStarting.InvokeIfNotNull(card);
            LatestCard = card;

            FP staminaToRemove = card.BattleStaminaCost;
            // The stamina check is a Debug.Assert, so the reduction below runs whether or not it
            // holds.
            Debug.Assert(
                staminaToRemove <= BattleController.CurrentStamina,
                "not enough stamina, Cost: " + staminaToRemove + ", " +
                "Actual: " + BattleController.CurrentStamina);

            BattleController.ReduceStamina(staminaToRemove, BattleTransactionSource.CardUsage);

            RoundStatistic.OnCardUsed(card.GameDataID);
            
            CardUseStarted.InvokeIfNotNull(card);
        }

        public void CancelCard(PlayerBattleCard card)
        {
            CardCancelled.InvokeIfNotNull(card.GameDataID);
        }

        public void OnCardUseEnded(PlayerBattleCard card, bool interrupted, bool isSuccessDefense)
        {
            CardUseEnded?.Invoke(card, interrupted, isSuccessDefense);
        }

        private void RegenStamina(FP deltaTime)
        {
            // Dead players do not regenerate stamina.
            if (this.BattleController.IsDead) {
                return;
            }

            // Stamina Regen
            GameConfig gameConfig = UserAuthenticationManager.Instance.GameData.GameConfig;
            // Regen = StaminaRatioFP x manager multiplier x deltaTime x status-effect multiplier;
            // for example 10 x 1 x 0.1 x 0.5 = 0.5 stamina on that step.
            FP staminaRegenBase = gameConfig.StaminaRatioFP *
                                  MainGameplayManager.Instance.GetStaminaRegenMultiplier();
            FP staminaRegen = staminaRegenBase * deltaTime * StatusEffectController.GetStaminaMultiplier();
            this.BattleController.AddStamina(staminaRegen, BattleTransactionSource.StaminaRegen);
        }
        
        // Pass GameDataCardID == NO_CARD_USED for no inputs.
        private void ConsumeInput(string GameDataCardID)
        {
            if (GameDataCardID != NO_CARD_USED)
            {
                // When the state is not ready, the card is reported as cancelled and never looked
                // up in the deck.
                if (!PlayerBattleState.IsReadyForInput)
                {
                    CardCancelled.InvokeIfNotNull(GameDataCardID);
                    return;
                }

                PlayerBattleCard card = Deck.GetCardById(GameDataCardID);

                PlayerBattleState.OnCardInput(card);
            }
        }

        private void OnDestroy()
        {
            // BattleFx is null if SetUpdateController never ran on this object.
            if (BattleFx != null) {
                BattleFx.OnDestroy();
            }
        }

        public string GetName() {
            return this.updateController.IsMasterClient() ? "Master Object" : "Slave Object";
        }

        public void OnLose() {
        }

        public void OnWin() {
        }

        public void OnDraw() {
        }
    }
}
