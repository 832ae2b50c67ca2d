/*
 * Base lifecycle for player status effects that run out by time or by attacks. Init binds the
 * effect to a player, card and configured effect, resets its age and sets IsActive through
 * ShouldApply. Subclasses call base.Init first and then set their duration with SetMaxAge. Each
 * Update adds deltaTime to the age and runs UpdateLogic only while the duration has not run out,
 * while OnAttack counts down the attacks the effect may survive. Helpers heal or damage the bound
 * player and read the tournament support efficiency multiplier.
 */
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using TrueSync;
using UnityEngine;

namespace TaltaTix.Hope.MainGameplay.PlayerStatusEffect
{
	public abstract class StatusEffect
	{
		public abstract bool IsNegative { get; }

		public PlayerController Player { get; private set; }
		public PlayerBattleCard Card { get; private set; }
		public abstract StatusEffectType StatusEffectType { get; }
		public ConfiguredCardEffect Config;

		/// <summary>
		/// A zero configured trigger set means nothing was configured, so the subclass default is
		/// used.
		/// </summary>
		public virtual StatusEffectExpirationTrigger ExpirationTriggers =>
			Config.ExpirationTriggers == 0 ? DefaultExpirationTriggers : Config.ExpirationTriggers;

		public CardEffectType CardEffectType => Config.CardEffectType;
		public int RemainingAttackCount { get; protected set; }
		public FP MaxAge { get; private set; }
		public bool IsActive { get; private set; }
		protected virtual StatusEffectExpirationTrigger DefaultExpirationTriggers => StatusEffectExpirationTrigger.None;

		protected FP Age { get; private set; }

		protected StatusEffect()
		{
		}

		public virtual void Init(PlayerController player, PlayerBattleCard card, ConfiguredCardEffect configuredEffect)
		{
			this.Player = player;
			this.Card = card;
			this.Config = configuredEffect;
			this.Age = 0;
			MaxAge = 0;
			// This runs before a subclass finishes its own Init, so a ShouldApply override can
			// only rely on Player, Card and Config.
			IsActive = ShouldApply();

			// An attack-triggered effect always gets at least one attack, and a count already
			// above zero is kept. Without the Attack trigger the count is cleared.
			if (ExpirationTriggers.HasFlags(StatusEffectExpirationTrigger.Attack) && RemainingAttackCount < 1)
			{
				RemainingAttackCount = 1;
			}
			else if (!ExpirationTriggers.HasFlags(StatusEffectExpirationTrigger.Attack))
			{
				RemainingAttackCount = 0;
			}
		}

		public void Update(FP deltaTime)
		{
			UpdateAge(deltaTime);
			if (!IsDurationExpired())
			{
				UpdateLogic(deltaTime);
			}
		}

		/// <summary>
		/// Effects without the Duration trigger never expire by time. MaxAge is 0 until SetMaxAge
		/// runs, so an effect with the trigger but no duration set counts as expired at once.
		/// </summary>
		public bool IsDurationExpired()
		{
			if (!ExpirationTriggers.HasFlags(StatusEffectExpirationTrigger.Duration))
			{
				return false;
			}

			return Age >= MaxAge;
		}

		public void OnAttack()
		{
			if (RemainingAttackCount > 0)
			{
				RemainingAttackCount--;
			}
		}

		public bool IsTriggerMatched(StatusEffectExpirationTrigger trigger)
		{
			return ExpirationTriggers.HasFlags(trigger);
		}

		public virtual bool ShouldApply()
		{
			return true;
		}

		public virtual void OnRemoved()
		{
			IsActive = false;
		}

		protected virtual void UpdateLogic(FP deltaTime)
		{
		}

		/// <summary>
		/// Takes milliseconds and stores seconds: 2500 becomes 2.5, which is compared against Age
		/// as summed from deltaTime.
		/// </summary>
		protected void SetMaxAge(FP milliseconds)
		{
			MaxAge = milliseconds / 1000;
		}

		/// <summary>
		/// percentOfMaxHP is a fraction: 0.2 of 500 max HP heals 100. Returns the computed amount,
		/// or 0 without healing when the player is dead.
		/// </summary>
		protected FP HealPlayer(FP percentOfMaxHP, bool checkMaxHP)
		{
			if (Player.BattleController.IsDead)
			{
				return 0;
			}
			FP maxHP = Player.BattleController.MaxHP;
			FP heal = maxHP * percentOfMaxHP;
			Player.BattleController.AddHP(heal, BattleTransactionSource.StatusEffect, checkMaxHP);
			return heal;
		}

		protected void DamagePlayer(FP damage)
		{
			if (Player.BattleController.IsDead)
			{
				return;
			}
			Player.BattleController.ReduceHP(damage, BattleTransactionSource.StatusEffect);
		}

		/// <summary>
		/// Returns 1 for non-support cards or when there is no card; support cards take the
		/// tournament mode's multiplier.
		/// </summary>
		protected FP GetEfficiencyMultiplier()
		{
			var efficiencyMultiplier = FP.One;
			if (Card != null && Card.GameData.CardType == CardType.Support)
			{
				efficiencyMultiplier = MonoSingleton<MainGameplayManager>.Instance.TourSpecialMode
					.SupportEfficiencyMultiplier;
			}

			return efficiencyMultiplier;
		}

		private void UpdateAge(FP deltaTime)
		{
			Age += deltaTime;
		}
	}
}
