/*
 * Narrows the base stamina cost reduction: the base check must pass, and the card must be an
 * attack card whose config lists more than one hit-distance ratio, so single-hit attacks get no
 * reduction.
 */
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.MainGameplay.Perk
{
    public class PerkEffectMultiHitStaminaCostReduce : PerkEffectStaminaCostReduce
    {
        public override bool IsValid(PlayerPerk perk, PlayerBattleCard card)
        {
            bool isAttackType = card.GameData.CardType == CardType.Attack;
            bool isMultiHit = isAttackType && card.ActionsConfig.GetHitDistanceRatios.Length > 1;
            return base.IsValid(perk, card) && isAttackType && isMultiHit;
        }
    }
}
