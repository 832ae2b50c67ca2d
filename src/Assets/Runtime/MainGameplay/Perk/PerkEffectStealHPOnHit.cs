/*
 * On each hit, heals the effect target by the hit's final damage times the perk's equipment value;
 * for example, 40 damage at 0.25 heals 10.
 */
using UnityEngine;

namespace TaltaTix.Hope.MainGameplay.Perk
{
	public class PerkEffectStealHPOnHit : PerkEffectOnHitBase
	{
		public PerkEffectStealHPOnHit(): base()
		{
		}

		protected override void OnExecute(PlayerPerk perk, BattleHitInfo hitInfo, bool isLastHit)
		{
			var healAmount = hitInfo.FinalDamage * perk.EquipmentPerkValue;
			perk.EffectTarget.BattleController.AddHP(healAmount, BattleTransactionSource.Battle, true);
		}
	}
}
