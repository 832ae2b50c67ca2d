/*
 * Keeps running totals of the perk bonuses a player carries. Each Modify method adds a signed
 * change, so passing the negated value undoes an earlier one. The max HP, base damage and base
 * defense totals also feed a combined PlayerStats, which is rebuilt whenever one of those three
 * changes. A separate timestamp records the last uninterrupted attack.
 */
using TaltaTix.Hope.MainGameplay.PlayerStatusEffect;
using TaltaTix.Hope.MainGameplay.Extension;
using TrueSync;
using UnityEngine;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.MainGameplay.Controller;

namespace TaltaTix.Hope.MainGameplay.Perk
{
	public class PerkEffectValues
	{
		public FP ExtraForwardMovementSpeed { get; private set; }
		public FP FinalDamageReduction { get; private set; }
		public FP FinalDamageIncrease { get; private set; }
		public FP BaseDefenseIncrease { get; private set; }
		public FP BaseDamageIncrease { get; private set; }
		public FP MaxHPIncrease { get; private set; }
		public PlayerStats ExtraPlayerStats { get; private set; }
		public FP CurseDamageIncrease { get; private set; }
		public FP HealEffectivenessIncrease { get; private set; }
		public FP BlockBreakChanceIncrease { get; private set; }
		/// <summary>
		/// Holds the time of the last uninterrupted attack, or FP.MinValue when none is recorded;
		/// only values above zero count as a recorded attack.
		/// </summary>
		public FP LastUninterruptedAttackTime { get; private set; }

		public bool IsLastAttackUninterrupted
		{
			get
			{
				return LastUninterruptedAttackTime > FP.Zero;
			}
		}

		public PerkEffectValues()
		{
			ExtraForwardMovementSpeed = FP.Zero;
			FinalDamageReduction = FP.Zero;
			FinalDamageIncrease = FP.Zero;
			BaseDefenseIncrease = FP.Zero;
			BaseDamageIncrease = FP.Zero;
			ExtraPlayerStats = PlayerStats.Zero;
			CurseDamageIncrease = FP.Zero;

			BlockBreakChanceIncrease = FP.Zero;

			LastUninterruptedAttackTime = FP.MinValue;

		}
		public void ModifyExtraForwardMovementSpeed(FP change)
		{
			FP old = ExtraForwardMovementSpeed;
			ExtraForwardMovementSpeed += change;
		}

		public void ModifyFinalDamageReduction(FP change)
		{
			FP old = FinalDamageReduction;
			FinalDamageReduction += change;
		}

		public void ModifyFinalDamageIncrease(FP change)
		{
			FP old = FinalDamageIncrease;
			FinalDamageIncrease += change;
		}

		public void ModifyBaseDamageIncrease(FP change)
		{
			FP old = BaseDamageIncrease;
			BaseDamageIncrease += change;
			// Keeps ExtraPlayerStats in step with the totals; for example, a max HP total of 50
			// changed by 20 gives stats built from 70, with damage and defense unchanged.
			UpdateExtraPlayerStats();
		}

		public void ModifyBaseDefenseIncrease(FP change)
		{
			FP old = BaseDefenseIncrease;
			BaseDefenseIncrease += change;
			UpdateExtraPlayerStats();
		}

		public void ModifyMaxHPIncrease(FP change)
		{
			FP old = MaxHPIncrease;
			MaxHPIncrease += change;
			UpdateExtraPlayerStats();
		}

		public void ModifyCurseDamageIncrease(FP change)
		{
			FP old = CurseDamageIncrease;
			CurseDamageIncrease += change;
		}

		public void ModifyBlockBreakChanceIncrease(FP change)
		{
			FP old = BlockBreakChanceIncrease;
			BlockBreakChanceIncrease += change;
		}

		public void ModifyHealEffectivenessIncrease(FP change)
		{
			FP old = HealEffectivenessIncrease;
			HealEffectivenessIncrease += change;
		}

		/// <summary>
		/// Callers stamp the attack time here, and ResetUninterruptedAttackTime puts back the
		/// FP.MinValue marker, which turns IsLastAttackUninterrupted false.
		/// </summary>
		public void SetUninterruptedAttackTime(FP time)
		{
			LastUninterruptedAttackTime = time;
		}

		public void ResetUninterruptedAttackTime()
		{
			LastUninterruptedAttackTime = FP.MinValue;
		}

		/// <summary>
		/// Builds a fresh PlayerStats from the three totals, in the order max HP, base damage, base
		/// defense, instead of adjusting the previous instance.
		/// </summary>
		void UpdateExtraPlayerStats()
		{
			ExtraPlayerStats = new PlayerStats(MaxHPIncrease, BaseDamageIncrease, BaseDefenseIncrease);
		}
	}
}
