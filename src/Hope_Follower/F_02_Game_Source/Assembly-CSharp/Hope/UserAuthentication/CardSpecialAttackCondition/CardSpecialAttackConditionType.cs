/*
 * Defines a fixed set of conditions under which a card's attack counts as special. Each condition
 * pairs a string value with a check on the opposing player and the moment in an attack when that
 * check applies. Callers pass the current timing to IsSpecialAttack, and a condition can only
 * return true at its own timing.
 */
using TaltaTix.Utilities;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.MainGameplay;
using PlayerStatusEffect = TaltaTix.Hope.MainGameplay.PlayerStatusEffect;

namespace TaltaTix.Hope.UserAuthentication
{
	public class CardSpecialAttackConditionType : TAStringEnum<CardSpecialAttackConditionType>
	{
		/// <summary>
		/// Only EnemyIdle and EnemyMidAir are checked when the hit lands; the other three use the
		/// constructor's default, OnPrepareAttack.
		/// </summary>
		public static readonly CardSpecialAttackConditionType EnemyIdle = new CardSpecialAttackConditionType("enemy_idle", IsEnemyIdle, ConditionTimeType.OnHit);
		public static readonly CardSpecialAttackConditionType EnemyMidAir = new CardSpecialAttackConditionType("enemy_mid_air", IsEnemyMidAir, ConditionTimeType.OnHit);
		public static readonly CardSpecialAttackConditionType EnemyStamina = new CardSpecialAttackConditionType("enemy_stamina", IsEnemyLowStamina);
		public static readonly CardSpecialAttackConditionType EnemyOnGround = new CardSpecialAttackConditionType("enemy_on_ground", IsEnemyOnGround);
		public static readonly CardSpecialAttackConditionType EnemyCurse = new CardSpecialAttackConditionType("enemy_curse", IsEnemyCursed);
		
		private readonly ConditionCheckingHandler conditionHandler;
		private readonly ConditionTimeType ConditionTime;
		
		private CardSpecialAttackConditionType(string value, ConditionCheckingHandler conditionHandler, ConditionTimeType conditionTime = ConditionTimeType.OnPrepareAttack) : base(value)
		{
			this.conditionHandler = conditionHandler;
			ConditionTime = conditionTime;
		}

		/// <summary>
		/// Timing is compared first, so the handler is not called at all for a mismatched moment; a
		/// matching timing with a failing check still returns false.
		/// </summary>
		public bool IsSpecialAttack(PlayerController attacker, PlayerBattleCard card, ConditionTimeType timing) => ConditionTime == timing && conditionHandler(attacker, card);

		#region Conditions

		private static bool IsEnemyIdle(PlayerController attacker, PlayerBattleCard card)
		{
			PlayerBattleStateController state = attacker.Other.PlayerBattleState;
			
			// The opponent counts as open while idle, while reeling from a hit, or while in the
			// defense state without its defense being active.
			return state.IdleState.IsRunning ||
				   state.GetHitState.IsRunning ||
				   (state.DefenseState.IsRunning && !state.DefenseState.IsDefenseActive);
		}

		private static bool IsEnemyMidAir(PlayerController attacker, PlayerBattleCard card) => attacker.Other.BattleController.IsMidAir;

		private static bool IsEnemyOnGround(PlayerController attacker, PlayerBattleCard card) => attacker.Other.BattleController.IsKnockedDown;

		/// <summary>
		/// Uses strict less-than against the card's own threshold: with EnemyStamina 20, an
		/// opponent at 19 qualifies and one at 20 does not.
		/// </summary>
		private static bool IsEnemyLowStamina(PlayerController attacker, PlayerBattleCard card) => attacker.Other.BattleController.CurrentStamina < card.AttackParams.EnemyStamina;

		/// <summary>
		/// Any Curse effect on the opponent satisfies this condition, whatever its strength or
		/// remaining time.
		/// </summary>
		private static bool IsEnemyCursed(PlayerController attacker, PlayerBattleCard card) => attacker.Other.StatusEffectController.GetEffect<PlayerStatusEffect.Curse>() != null;
		#endregion
		
		public delegate bool ConditionCheckingHandler(PlayerController player, PlayerBattleCard card);
	}
}
