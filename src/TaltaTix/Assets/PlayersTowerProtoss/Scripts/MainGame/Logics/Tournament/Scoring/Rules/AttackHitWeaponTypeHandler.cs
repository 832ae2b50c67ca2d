/*
 * Scores for each unblocked hit on the opponent, but only when the player's equipped weapon type
 * matches the rule's Param1. The match is decided once, at Init.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
namespace TaltaTix.Hope.MainGameplay.Tournament.ScoringHandlers
{
    public class AttackHitWeaponTypeHandler :BaseScoringHandler
    {
        /// <summary>
        /// Remembers whether Init subscribed, so cleanup removes only a handler that was added.
        /// </summary>
        private bool weaponMatched;

        public AttackHitWeaponTypeHandler()
        {
        }

        protected override void OnInitialized()
        {
            // Param1 is parsed as a WeaponType key and compared with the weapon in the Weapon
            // slot. With no match, the handler never listens and never scores.
            WeaponType desiredType = TAStringEnum<WeaponType>.FromString(Rule.Param1);
            PlayerEquipment equipment = Player.PlayerBattleData.Equipments.GetEquipmentBySlot(EquipmentSlotType.Weapon);
            GameDataEquipmentWeapon weapon = equipment.GetGameData<GameDataEquipmentWeapon>();
            weaponMatched = weapon.WeaponType == desiredType;
            if (weaponMatched)
            {
                Player.Other.PlayerBattleState.GotHit += OnOtherGotHit;
            }
        }

        protected override void OnCleaningUp()
        {
            if (weaponMatched)
            {
                Player.Other.PlayerBattleState.GotHit -= OnOtherGotHit;
            }
        }

        private void OnOtherGotHit(BattleHitInfo hitInfo)
        {
            if (hitInfo.BlockResult != BattleHitInfo.BlockResultType.Blocked)
            {
                RewardScore();
            }
        }
    } 
}
