/*
 * Runs a computer opponent in battle. AIController hooks the round start and end events, deals a
 * five-card hand and, on each frame of an active round, picks a behaviour by the opponent's HP
 * percentage, advances the timers and lets that behaviour play at most one card. BehaviourData is
 * one state object shared by the controller and all four behaviours, so the hand, timers and force
 * flags carry over when the selected level changes. BaseBehaviour supplies the checks each level
 * combines: stamina and force gating, opponent-state tests, a weighted random card type, and
 * cooldown and lethal-damage filters. Initialize must run before a round starts.
 */
using System;
using UnityEngine;

namespace TaltaTix.Hope.Battle.AI
{
    using TrueSync;

    using TaltaTix.Hope.MainGameplay;
    using TaltaTix.Hope.MainGameplay.Controller;
    using TaltaTix.Hope.MainGameplay.Manager;
    using TaltaTix.Hope.MainGameplay.Model;
    using TaltaTix.Hope.UserAuthentication;
    using TaltaTix.UserAuthentication;
    using TaltaTix.Utilities;

    public class AIController : MonoBehaviour
	{
        private const int cardsAmount = 5;

        private PlayerController player;

        private BaseBehaviour[] behaviours;
        private BaseBehaviour currentBehaviour;

        private bool activeRound;

        private BehaviourData data;

        /// <summary>
        /// AIConfig needs at least four entries, because entry i configures the behaviour at index
        /// i.
        /// </summary>
        public void Initialize(PlayerController currentPlayerCtrl)
        {
            player = currentPlayerCtrl;

            MainGameplayManager.Instance.RoundStart += OnStartRound;
            MainGameplayManager.Instance.RoundEnded += OnEndRound;

            data = new BehaviourData()
            {
                opponentActionTimeout = 0f,
                cards = new System.Collections.Generic.Dictionary<string, PlayerBattleCard>(cardsAmount),
            };
            AIConfig[] cfg = GameAuthentication<PlayerData, GameData>.Instance.GameData.AIConfig;
            behaviours = new BaseBehaviour[]
            {
                new BehavourLevel1(data, cfg[0]),
                new BehavourLevel2(data, cfg[1]),
                new BehavourLevel3(data, cfg[2]),
                new BehavourLevel4(data, cfg[3]),
            };
            currentBehaviour = null;
        }

        /// <summary>
        /// The flag stays set until Preprocess manages to play a card. A null or absent card name
        /// lets any attack card in hand be used.
        /// </summary>
        public void ForceAttack(string preferredCard)
        {
            data.forceAttack = true;
            data.forceAttackCard = preferredCard;
        }

        /// <summary>
        /// While this is set, no card is played, but the timers keep advancing and a pending forced
        /// attack still goes through, because Preprocess checks forceAttack first.
        /// </summary>
        public void PauseActions(bool status)
        {
            data.forceStop = status;
        }

        /// <summary>
        /// Seeds UnityEngine.Random with the whole seconds since level load, then deals the hand
        /// and listens for the opponent's cards. All three type timers and the stamina start from
        /// AIConfig entry 0, whichever level runs later.
        /// </summary>
        private void OnStartRound()
        {
            // Setup
            UnityEngine.Random.InitState((int)Time.timeSinceLevelLoad);
            data.deck = player.Deck;
            data.player = player;

            for (int i = 0; i < cardsAmount; ++i)
            {
                PlayerBattleCard card = GenerateCard(data.deck);
                // Add throws on a repeated key, so GameDataIDs must be distinct and the hand must
                // start empty; OnEndRound empties it.
                data.cards.Add(card.GameDataID, card);
            }

            player.Other.CardUseStarted += OnOpponentCardUsed;

            Debug.Assert(GameAuthentication<PlayerData, GameData>.Instance.GameData.AIConfig[0].InitCooldown.HasValue, "Initial cooldown not set!");
            long initialCooldown = GameAuthentication<PlayerData, GameData>.Instance.GameData.AIConfig[0].InitCooldown.Value;
            // The timers count seconds since a type was last used, so InitCooldown shortens the
            // first wait. With AttackCooldown 3 and InitCooldown 1, the first attack passes
            // IsCooldowned just after 2 seconds.
            data.attackCooldown = initialCooldown;
            data.defenseCooldown = initialCooldown;
            data.supportCooldown = initialCooldown;

            Debug.Assert(GameAuthentication<PlayerData, GameData>.Instance.GameData.AIConfig[0].InitStamina.HasValue, "Initial stamina not set!");
            player.BattleController.SetStamina(GameAuthentication<PlayerData, GameData>.Instance.GameData.AIConfig[0].InitStamina.Value);

            activeRound = true;
        }

        private void OnEndRound(BattleRoundResult result)
        {
            // Without this, the next OnStartRound would add a second opponent handler and deal
            // cards on top of the old hand.
            player.Other.CardUseStarted -= OnOpponentCardUsed;
            data.cards.Clear();

            activeRound = false;
        }

        private void OnOpponentCardUsed(PlayerBattleCard card)
        {
            data.opponentActionTimeout = 0f;
            data.opponentLastCard = card;
        }

        private void Update()
        {
            if (!activeRound)
            {
                return;
            }

            // The behaviour is reselected every frame, so a new level takes over as soon as the
            // opponent's HP crosses a configured bound.
            SelectBehaviour();

            data.UpdateCooldown(Time.deltaTime);
            currentBehaviour.Process();
        }

        /// <summary>
        /// Takes the first behaviour, in Level1 to Level4 order, whose inclusive HpMin..HpMax range
        /// holds the percentage, so overlapping ranges favour the lower level. The ranges must
        /// cover 1 to 100 for the assert to hold.
        /// </summary>
        private void SelectBehaviour()
        {
            int hpPercent = GetOpponentHPRatio();
            currentBehaviour = null;
            for (int i = 0; i < behaviours.Length; ++i)
            {
                if (behaviours[i].IsValid(hpPercent))
                {
                    currentBehaviour = behaviours[i];
                    break;
                }
            }
            Debug.Assert(currentBehaviour != null, "No behaviour selected!");
        }

        /// <summary>
        /// Divides in TrueSync fixed point, scales to percent, truncates and clamps to 1..100. For
        /// example, 37.5 of 100 HP gives 37, and 0 HP gives 1.
        /// </summary>
        private int GetOpponentHPRatio()
        {
            return Mathf.Clamp((int)((player.Other.BattleController.CurrentHP / player.Other.BattleController.MaxHP).AsFloat() * 100.0f), 1, 100);
        }

        private void OnDestroy()
        {
            if (MainGameplayManager.HasInstance)
            {
                MainGameplayManager.Instance.RoundStart -= OnStartRound;
                MainGameplayManager.Instance.RoundEnded -= OnEndRound;
            }
        }

        public static PlayerBattleCard GenerateCard(DeckBase deck)
        {
            return deck.GenerateCard();
        }
    }

    public class BehaviourData
    {
        public System.Collections.Generic.Dictionary<string, PlayerBattleCard> cards;

        public PlayerController player;

        public DeckBase deck;

        public PlayerBattleCard opponentLastCard;

        public float opponentActionTimeout;

        /// <summary>
        /// These hold the elapsed seconds since the AI last played each type, not the time
        /// remaining.
        /// </summary>
        public float attackCooldown;
        public float defenseCooldown;
        public float supportCooldown;

        public string forceAttackCard;
        public bool forceAttack;

        public bool forceStop;

        public void UpdateCooldown(float delta)
        {
            opponentActionTimeout += delta;
            attackCooldown += delta;
            defenseCooldown += delta;
            supportCooldown += delta;
        }
    }

    public abstract class BaseBehaviour
    {
        protected BehaviourData data;

        protected AIConfig config;

        /// <summary>
        /// Required elapsed seconds per card type, read from this level's config.
        /// </summary>
        protected System.Collections.Generic.Dictionary<CardType, float> cooldowns;

        private readonly FP defaultDamageBuffTheshold = (FP)1.8d;

        public abstract BehaviourLevel Level { get; }

        public abstract void Process();

        public BaseBehaviour(BehaviourData behaviourData, AIConfig cfg)
        {
            data = behaviourData;
            config = cfg;
            cooldowns = new System.Collections.Generic.Dictionary<CardType, float>()
            {
                { CardType.Attack, (float)config.AttackCooldown },
                { CardType.Defense, (float)config.DefenseCooldown },
                { CardType.Support, (float)config.SupportCooldown },
            };
        }

        public bool IsValid(int opponentHPPercent)
        {
            return opponentHPPercent >= config.HpMin && opponentHPPercent <= config.HpMax;
        }

        /// <summary>
        /// Plays the card, swaps it in the hand for a newly generated one and zeroes the timer of
        /// its type, which blocks that type again for the level's cooldown.
        /// </summary>
        public void UseCard(PlayerBattleCard card)
        {
            data.player.SendCard(card);
            data.deck.OnUsedCard(card.GameDataID);

            // refresh players cards
            PlayerBattleCard newCard = AIController.GenerateCard(data.deck);
            data.cards.Remove(card.GameDataID);
            data.cards.Add(newCard.GameDataID, newCard);

            if (card.GameData.CardType == CardType.Attack)
            {
                data.attackCooldown = 0f;
            }
            else if (card.GameData.CardType == CardType.Defense)
            {
                data.defenseCooldown = 0f;
            }
            else if (card.GameData.CardType == CardType.Support)
            {
                data.supportCooldown = 0f;
            }
        }

        /// <summary>
        /// Each Process calls this first. A pending forced attack overrides the attack cooldown
        /// with float.MaxValue and is tried, and the frame ends there whether it succeeds or not.
        /// Otherwise a pause ends the frame, and play needs stamina of at least MinStamina.
        /// </summary>
        protected bool Preprocess()
        {
            if (data.forceAttack)
            {
                data.attackCooldown = float.MaxValue;
                if (UseAvailableCard(CardType.Attack, data.forceAttackCard))
                {
                    data.forceAttack = false;
                    data.forceAttackCard = null;
                }
                return false;
            }

            if (data.forceStop)
            {
                return false;
            }

            return (GetStamina() >= config.MinStamina);
        }

        protected float GetStamina()
        {
            return data.player.BattleController.CurrentStamina.AsFloat();
        }

        /// <summary>
        /// The opponent counts as attacking only when their attack phase is not Idle and the
        /// players are closer than BattleRange.BlockRange.
        /// </summary>
        protected bool IsOpponentAttacking()
        {
            bool attackPhase = data.player.Other.PlayerBattleState.AttackState.CurrentPhase != AttackState.Phase.Idle;
            bool inBlockRange = MainGameplayManager.Instance.BattleRange.GetPlayersDistance() < BattleRange.BlockRange;
            return attackPhase && inBlockRange;
        }

        protected bool IsOpponentDefending()
        {
            return data.player.Other.PlayerBattleState.DefenseState.IsBlockActive;
        }

        protected bool IsOpponentSupporting()
        {
            return data.player.Other.PlayerBattleState.SupportState.IsRunning;
        }

        /// <summary>
        /// Normalises the weights and picks a type with a uniform draw in 0..1. With weights 1, 2,
        /// 0, attack covers values below 0.333, so a draw of 0.5 gives Defense. The weights must
        /// not all be zero.
        /// </summary>
        protected CardType CalculateChance(float attack, float defense, float support)
        {
            float sum = attack + defense + support;
            float attackRatio = attack / sum;
            float defenseRatio = defense / sum;
            float supportRatio = support / sum;
            Debug.Assert(Math.Abs(attackRatio + defenseRatio + supportRatio - 1) < 0.01f, $"attackRatio + defenseRatio + supportRatio == {attackRatio + defenseRatio + supportRatio - 1}");

            float offset = UnityEngine.Random.Range(0f, 1f);
            if (offset < attackRatio)
            {
                return CardType.Attack;
            }
            else if (offset < attackRatio + defenseRatio)
            {
                return CardType.Defense;
            }
            else
            {
                return CardType.Support;
            }
        }

        /// <summary>
        /// The cost must be strictly below current stamina. Unless allowDeadlyAttack is true,
        /// attack cards that IsDeadlyAttack predicts would finish the opponent are refused.
        /// </summary>
        protected bool CanUseCard(PlayerBattleCard card, bool allowDeadlyAttack)
        {
            bool result = (data.player.PlayerBattleState.IsReadyForInput) && (card.BattleStaminaCost < data.player.BattleController.CurrentStamina);
            if (!result || card.GameData.CardType != CardType.Attack || allowDeadlyAttack)
            {
                return result;
            }

            Debug.Assert(result && card.GameData.CardType == CardType.Attack && !allowDeadlyAttack);
            return !IsDeadlyAttack(card);
        }

        private bool IsCooldowned(CardType type, float cooldown)
        {
            return (type == CardType.Attack && data.attackCooldown > cooldown)
                        || (type == CardType.Defense && data.defenseCooldown > cooldown)
                        || (type == CardType.Support && data.supportCooldown > cooldown);
        }

        /// <summary>
        /// Scales one hit's final damage on the opponent by the buff threshold and the hit count
        /// (at least 1). With 10 damage, a threshold of 1.8 and 3 hits, the chain comes to 54, so
        /// an opponent at 50 HP makes the card deadly.
        /// </summary>
        private bool IsDeadlyAttack(PlayerBattleCard card)
        {
            BattleHitInfo playerCardHitInfo = data.player.BattleController.CalculateBattleHitInfo(card, false);
            if (playerCardHitInfo.SpecialDamageMultiplier > playerCardHitInfo.NormalDamageMultiplier)
            {
                playerCardHitInfo.SetIsSpecialAttack(true);
            }
            FP _;
            FP opponentDamageOnAttack = data.player.Other.BattleController.GetFinalDamage(playerCardHitInfo, out _);

            FP buffThreshold = config.DamageBuffThreshold != FP.Zero ? config.DamageBuffThreshold : defaultDamageBuffTheshold;
            opponentDamageOnAttack *= buffThreshold;

            int n_hits = Mathf.Max(card.ActionsConfig.GetHitDistanceRatios.Length, 1);
            FP damagePerChain = opponentDamageOnAttack * n_hits;

            return damagePerChain >= data.player.Other.BattleController.CurrentHP;
        }

        /// <summary>
        /// A forced card that is in the hand is tried alone; otherwise the first matching card that
        /// passes every check is played. Both paths pass allowDeadlyAttack false.
        /// </summary>
        protected bool UseAvailableCard(CardType type, string forcedCard = null)
        {
            if (!string.IsNullOrEmpty(forcedCard) && data.cards.ContainsKey(forcedCard))
            {
                PlayerBattleCard card = data.cards[forcedCard];
                if (CanUseCard(card, false) && IsCooldowned(type, cooldowns[type]))
                {
                    UseCard(card);
                    return true;
                }
                return false;
            }

            foreach (var card in data.cards.Values)
            {
                if (card.GameData.CardType == type && CanUseCard(card, false) && IsCooldowned(type, cooldowns[type]))
                {
                    // The method must return right after UseCard, because UseCard changes
                    // data.cards and the enumeration cannot continue over it.
                    UseCard(card);
                    return true;
                }
            }
            return false;
        }
    }
}
