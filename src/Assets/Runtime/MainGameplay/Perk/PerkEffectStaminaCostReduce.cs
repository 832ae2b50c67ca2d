/*
 * Checks whether a card qualifies for a stamina cost reduction and supplies the reduction amount,
 * which is the perk's equipment value.
 */
using TaltaTix.Hope.MainGameplay.Extension;
using TaltaTix.Hope.MainGameplay.Model;
using TrueSync;
using UnityEngine;

namespace TaltaTix.Hope.MainGameplay.Perk
{
	public class PerkEffectStaminaCostReduce : PerkEffectBase
	{
		public PerkEffectStaminaCostReduce()
		{
		}

		public override ExecutionType Execution
		{
			get { return ExecutionType.StaminaCost; }
		}

		/// <summary>
		/// A card qualifies when its stamina cost is at least the value from GetMinorEffect1FP;
		/// with 2 there, cards costing 2 or 3 pass and one costing 1 fails.
		/// </summary>
		public virtual bool IsValid(PlayerPerk perk, PlayerBattleCard card)
		{
			FP minCost = GetMinorEffect1FP(perk);
			FP cardCost = (FP)card.GameData.StaminaCost;

			return cardCost >= minCost;
		}

		public FP GetStaminaReduction(PlayerPerk perk)
		{
			return perk.EquipmentPerkValue;
		}


	}
}
