/*
 * While active, raises the level of each of the effect target's cards that the effect parameters
 * match, by the perk value rounded up to an integer; deactivation repeats the same match and
 * subtracts the same amount.
 */
using TaltaTix.Hope.MainGameplay.Model;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.Perk
{
    public class PerkEffectIncreaseCardLevelByType : PerkEffectBase
    {
        public override ExecutionType Execution => ExecutionType.None;

        protected override void OnActivated(PlayerPerk perk)
        {
            base.OnActivated(perk);
            
            // Ceiling rounds any fraction up, so 1.2 gives 2 and 2.0 gives 2.
            int levelModification = TrueSync.FP.Ceiling(perk.EquipmentPerkValue).AsInt();

            foreach (PlayerBattleCard card in perk.EffectTarget.PlayerBattleData.Cards)
            {
                if (perk.Effect.Parameters.IsCardMatched(card))
                {
                    card.AddPerkLevelModification(levelModification);
                }
            }
        }

        protected override void OnDeactivated(PlayerPerk perk)
        {
            base.OnDeactivated(perk);
            
            // The undo balances only if the perk value and the set of matched cards are the same
            // as at activation.
            int levelModification = TrueSync.FP.Ceiling(perk.EquipmentPerkValue).AsInt();
            
            foreach (PlayerBattleCard card in perk.EffectTarget.PlayerBattleData.Cards)
            {
                if (perk.Effect.Parameters.IsCardMatched(card))
                {
                    card.AddPerkLevelModification(-levelModification);
                }
            }
        }
    }
}
