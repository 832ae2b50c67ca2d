/*
 * On-hit condition that passes only on the final hit of an attack, and only if that hit
 * interrupted successfully.
 */
using TaltaTix.Hope.Battle;

namespace TaltaTix.Hope.MainGameplay.Perk
{
    public class PerkConditionInterruptSuccess : PerkConditionOnHitBase
    {
        public override bool IsConditionValid(PlayerPerk perk,  BattleHitInfo hitInfo, bool isLastHit)
        {
            if (!isLastHit)
            {
                return false;
            }

            return hitInfo.IsInterruptSuccess;
        }
    }
}
