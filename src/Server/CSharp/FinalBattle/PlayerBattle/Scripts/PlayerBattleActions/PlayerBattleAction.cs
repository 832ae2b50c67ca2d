/*
 * Base for every battle action run by a player battle state. Init binds the action to its state,
 * casts that state to attack, defense, get-hit and support, and caches the player controller. The
 * state then calls Start, Update on each frame and EndAction, with asserts guarding the running
 * flag. Subclasses hook into OnStart, OnUpdate, OnEnd and OnAnimationEvent, and call NextAction to
 * hand control back. Helpers play animations on the primary or secondary layer, choose get-hit
 * animations and decide killing blows from the round counts.
 */
using System.Diagnostics;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.MainGameplay.PlayerBattleStates;
using TrueSync;
using Debug = UnityEngine.Debug;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.MainGameplay
{
    public abstract class PlayerBattleAction
    {
        protected PlayerBattleController BattleController
        {
            get { return PlayerController.BattleController; }
        }

        protected PlayerBattleCard CurrentCard
        {
            get { return BattleState.CurrentCard; }
        }

        protected PlayerController PlayerController { get; private set; }

        protected PlayerBattleState BattleState { get; private set; }

        protected PlayerStateAttack AttackState { get; private set; }

        protected PlayerStateDefense DefenseState { get; private set; }

        protected PlayerStateGetHit GetHitState { get; private set; }

        protected PlayerStateSupport SupportState { get; private set; }

        protected string ActionName { get; private set; }

        public abstract bool ShouldPerformAction();

        public void Init(PlayerBattleState playerBattleState)
        {
            BattleState = playerBattleState;

            // Each cast yields null when the state is not of that type, so only the accessors
            // matching the bound state are usable.
            AttackState = playerBattleState as PlayerStateAttack;
            DefenseState = playerBattleState as PlayerStateDefense;
            GetHitState = playerBattleState as PlayerStateGetHit;
            SupportState = playerBattleState as PlayerStateSupport;

            PlayerController = playerBattleState.PlayerBattleStateController.PlayerController;
            ActionName = GetType().Name;

            OnInitialized();
        }

        public void Start()
        {
            Debug.Assert(!isRunning, "Action is already running");

            isRunning = true;
            OnStart();
        }

        public void EndAction()
        {
            Debug.Assert(isRunning, "Action is not running");

            isRunning = false;
            OnEnd();
        }

        public virtual void OnAnimationEvent(AnimationEvent animationEvent)
        {
        }

        public void Update(FP deltaTime)
        {
            Debug.Assert(isRunning, "Action is not running: " + ActionName);

            OnUpdate(deltaTime);
        }

        public override string ToString()
        {
            return ActionName;
        }

        protected virtual void OnInitialized()
        {
        }

        protected abstract void OnStart();

        protected virtual void OnUpdate(FP deltaTime)
        {
        }

        protected virtual void OnEnd()
        {
        }

        protected virtual void NextAction()
        {
            // The end hook runs before the state is asked for the next action, so this action's
            // cleanup comes first.
            OnEnd();
            BattleState.PerformNextAction();
        }

        protected void PlayAnimation(AnimationState animationTrigger, AnimStateParams stateParams = null)
        {
            // The layer follows the owning state, so secondary-state actions do not replace the
            // primary animation.
            var animationLayer = BattleState.IsPrimaryState ? AnimationLayer.Primary : AnimationLayer.Secondary;

            PlayerController.LayeredAnimationController.PlayAnimation(animationLayer, animationTrigger, stateParams);
        }

        protected void PlayGetHitAnimation(BattleHitInfo hitInfo, bool isBlocking, bool defenseBreaking)
        {
            var strength = hitInfo.GetHitType.Strength;

            var enemyHasKick = PlayerController.Other.PlayerBattleState.AttackState.IsAttackHasKick();

            // A killing blow needs a last hit, no kick in the enemy's attack and IsKillingBlow;
            // blocking is also set whenever the defense is breaking.
            var stateParams = new AnimStateParams
            {
                Direction = hitInfo.AttackDirection,
                Strength = strength,
                IsDefenseBreaking = defenseBreaking,
                IsKillingBlow = hitInfo.IsLastHit && !enemyHasKick && IsKillingBlow(),
                IsBlocking = defenseBreaking || isBlocking,
                DistanceRatio = hitInfo.GetHitDistanceRatio
            };

            var animationState = AnimationState.GetHit;

            // The hit type's own animation replaces GetHit unless it is None.
            if (hitInfo.GetHitType.Animation != AnimationState.None)
            {
                animationState = hitInfo.GetHitType.Animation;
            }

            // A stun animation plays only when a Stun effect is active and the blow is not
            // killing; otherwise it falls back to GetHit.
            if (animationState == AnimationState.Stun)
            {
                if (!IsStunned() || IsKillingBlow())
                {
                    animationState = AnimationState.GetHit;
                }
            }

            PlayAnimation(animationState, stateParams);

            // The chosen parameters are stored on the hit info after playing.
            hitInfo.SetGetHitAnimStateParams(stateParams);
        }

        private bool IsStunned()
        {
            return PlayerController.StatusEffectController
                .HasEffect<PlayerStatusEffect.Stun>();
        }

        protected bool IsKillingBlow()
        {
            // Death is checked first, which IsBattleEnding asserts.
            return PlayerController.BattleController.IsDead && IsBattleEnding();
        }

        protected bool IsBattleEnding()
        {
            Debug.Assert(PlayerController.BattleController.IsDead, "This should be called only when this player is get hit and dead");

            // Draws count as losses here.
            var loseCount = GetPlayerLostCount() + MainGameplayManager.Instance.BattleDataManager.RoundsDraw;

            // For example, with one lost round and no draws, 1 >= 1 ends the battle while a round
            // is active, but 1 > 1 does not outside an active round.
            var battleEnded = MainGameplayManager.Instance.IsRoundActive
                ? loseCount >= 1
                : loseCount > 1;

            return battleEnded;
        }

        protected void PlayGetHitAnimation(HitStrength strength, bool isKillingBlow = false)
        {
            var stateParams = new AnimStateParams
            {
                Strength = strength,
                IsKillingBlow = isKillingBlow
            };

            PlayAnimation(AnimationState.GetHit, stateParams);
        }

        protected bool IsInDistance(FP stopDistance)
        {
            var battleRange = MainGameplayManager.Instance.BattleRange;
            return battleRange.IsInAttackRange(stopDistance, BattleRange.DefaultRange);
        }

        private bool isRunning;

        private int GetPlayerLostCount()
        {
            // For the other player's controller, this side's wins are that player's losses.
            return PlayerController.IsMyController()
                ? MainGameplayManager.Instance.BattleDataManager.RoundsLost
                : MainGameplayManager.Instance.BattleDataManager.RoundWin;
        }
    }
}
